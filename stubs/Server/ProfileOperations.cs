// The stand-in booking service: the account profile, addresses, payment methods, referrals and feedback.
namespace BelnoVel.Server;

/// <summary>The account's profile, addresses, cards, referrals and feedback.</summary>
internal partial class Operations
{
    public JToken ManageAccount(JToken Body) => Profile(UserOfEmailBody(Body), false);

    public JToken ManageAccountUser(JToken Body) => Profile(UserOfEmailBody(Body), true);

    public JToken ManageAccountUserCredits(JToken Body) => Profile(UserOfEmailBody(Body), true);

    public JToken ManageAccountUpdate(JToken Body) => UpdateProfile(Body, false);

    public JToken ManageAccountUpdateUser(JToken Body) => UpdateProfile(Body, true);

    public JToken ManageAccountUserUpdateAlowedNotifications(JToken Body)
    {
        UserRecord user = UserOfEmailBody(Body);
        user?.AllowedNotifications = Flag(Body, "AllowedNotifications");
        return Profile(user, true);
    }

    public JToken ManageAccountUpdateProfilePhoto(JToken Body)
    {
        UserRecord user = UserOfEmailBody(Body);
        user?.ProfilePicture = Decrypted(Body, "UploadProfilePicture") ?? "";
        return Profile(user, true);
    }

    private JToken UpdateProfile(JToken Body, bool CreditsEncrypted)
    {
        UserRecord user = UserOfEmailBody(Body);
        if (user == null)
        {
            return Profile(null, CreditsEncrypted);
        }
        string first = Plain(Body, "FirstName"), last = Plain(Body, "LastName"), mobile = Digits(Plain(Body, "MobileNumber")), vat = Plain(Body, "VatNumber");
        string password = Decrypted(Body, "NewPassword"), current = Decrypted(Body, "CurrentPassword"), repeat = Decrypted(Body, "RepeatNewPassword");
        string error = ValidNif(vat) || string.IsNullOrEmpty(vat) ? null : BadNif;
        user.FirstName = string.IsNullOrEmpty(first) ? user.FirstName : first;
        user.LastName = string.IsNullOrEmpty(last) ? user.LastName : last;
        user.MobileNumber = mobile.Length > 0 ? mobile : user.MobileNumber;
        user.VatNumber = ValidNif(vat) ? vat : user.VatNumber;
        string passwordError = string.IsNullOrEmpty(password) ? null
            : !string.IsNullOrEmpty(current) && current != user.Password ? "A palavra-passe atual está incorreta."
            : !string.IsNullOrEmpty(repeat) && repeat != password ? PasswordsDiffer
            : password.Length < 6 ? ShortPassword : null;
        bool passwordChanged = !string.IsNullOrEmpty(password) && passwordError == null;
        user.Password = passwordChanged ? password : user.Password;
        JObject answer = Profile(user, CreditsEncrypted);
        answer["UpdatePasswordSuccessfully"] = passwordChanged;
        answer["Success"] = (passwordError ?? error) == null;
        answer["ErrorMessage"] = Encrypt(passwordError ?? error);
        return answer;
    }

    /// <summary>The profile, encrypted but VatNumber and, unless CreditsEncrypted, Credits.</summary>
    private JObject Profile(UserRecord User, bool CreditsEncrypted)
    {
        if (User == null)
        {
            return Encrypted(new { ZoneAvailability = new JArray(), HourlyAvailability = new JArray(), Success = false, ErrorMessage = NoAccount });
        }
        JObject answer = Encrypted(new
        {
            User.UID, User.FirstName, User.LastName, User.Email, User.MobileNumber, Credits = Money(User.Credits), Store.CurrencyCode,
            CompanyAddress = (string)null, ZoneAvailability = new JArray(), HourlyAvailability = new JArray(), User.ReferralCode,
            User.UsedReferral, User.AllowedNotifications, User.ProfilePicture, User.VatNumber, ChangedEmail = false,
            UpdatePasswordSuccessfully = false, Success = true, ErrorMessage = (string)null, MemberErrorName = (string)null,
        });
        answer["VatNumber"] = User.VatNumber;
        if (!CreditsEncrypted)
        {
            answer["Credits"] = Money(User.Credits);
        }
        return answer;
    }

    private UserRecord UserOfUserID(JToken Body)
    {
        string id = Plain(Body, "UserID");
        return long.TryParse(id, out long uid) ? Store.Users.FirstOrDefault(u => u.UID == uid) : Store.FindUser(id);
    }

    public JToken ManageAccountGetUserAddresses(JToken Body) => new JObject { ["UserAddresses"] = Addresses(UserOfUserID(Body)) };

    public JToken ManageAccountUpdateUserAddresses(JToken Body)
    {
        UserRecord user = UserOfUserID(Body);
        long id = Integer(Body, "UserAddressID");
        user?.Addresses.RemoveAll(a => a.ID == id);
        return Addresses(user);
    }

    private static JArray Addresses(UserRecord User) => new((User?.Addresses ?? new()).Select(a => Encrypted(new
    {
        UserID = User.Email, UserAddressID = Text(a.ID), AddressName = a.Name, StreetAddress = a.Street, a.AptNumber,
        City = (a.ZipCode + " " + a.City).Trim(), User.MobileNumber, Deleted = "false",
    })));

    public JToken ManageAccountGetPaymentMethods(JToken Body) => new JObject { ["PaymentMethods"] = Cards(UserOfUserID(Body)) };

    public JToken ManageAccountUpdateUserPaymentMethods(JToken Body)
    {
        UserRecord user = UserOfUserID(Body);
        long id = Integer(Body, "SwitchInstrumentID");
        user?.Cards.RemoveAll(c => c.ID == id);
        return new JObject { ["PaymentMethods"] = Cards(user) };
    }

    private static JArray Cards(UserRecord User) => new((User?.Cards ?? new()).Select(c => Encrypted(new
    {
        UserID = User.Email, SwitchInstrumentID = Text(c.ID), c.Description, CBrand = c.Brand, CExpirationMonth = c.ExpirationMonth,
        CExpirationYear = c.ExpirationYear, CLastFourDigits = c.LastFourDigits,
    })));

    public JToken GetReferrals(JToken Body)
    {
        UserRecord user = UserOf(Body, "UserEmail");
        List<ReferralRecord> referrals = user?.Referrals ?? new();
        int successful = referrals.Count(r => r.Successful);
        return Encrypted(new
        {
            UserEmail = user?.Email, TotalShares = Text(referrals.Count), SuccessfulReferrals = Text(successful),
            CreditsEarned = Money(successful * Store.ReferralCreditValue), CreditsRemaining = Money(user?.Credits ?? 0),
            LReferrals = referrals.Select(r => new { SuccessfulReferral = r.Successful, r.Email }),
        });
    }

    public JToken GetReferralValues(JToken Body) => Encrypted(new
    {
        ReferalCreditValue = Money(Store.ReferralCreditValue), FriendCreditValue = Money(Store.FriendCreditValue),
        Currency = Store.CurrencyCode, ReferalCode = UserOfEmailBody(Body)?.ReferralCode,
    });

    public JToken SendFeedback(JToken Body) => Keep("Feedback", Body);

    public JToken SendScheduleSOS(JToken Body) => Keep("SOS", Body);

    /// <summary>Keeps a message that has text.</summary>
    private bool Keep(string Kind, JToken Body)
    {
        string text = Plain(Body, "Text");
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        Store.Messages.Add((Kind, Plain(Body, "UserEmail"), text));
        return true;
    }
}
