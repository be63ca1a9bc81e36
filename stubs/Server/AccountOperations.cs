// The stand-in booking service: accounts, logins, device registration, phone validation and password recovery.
using System.Text;
using System.Text.RegularExpressions;

namespace BelnoVel.Server;

/// <summary>Sign-in, sign-up, phone check, password recovery and app version.</summary>
internal partial class Operations
{
    private const int CustomerCli = 2, UserNotRecognized = 6;

    public JToken Login(JToken Body)
    {
        UserRecord user = UserOf(Body);
        if (user == null || user.Password != Decrypted(Body, "Password"))
        {
            return LoginFailure("O email ou a palavra-passe estão incorretos.", user == null ? "Email" : "Password");
        }
        return LoginSuccess(user);
    }

    public JToken LoginSocialNetwork(JToken Body)
    {
        UserRecord user = UserOf(Body);
        return user == null ? LoginFailure(NoAccount, "Email") : LoginSuccess(user);
    }

    private static JToken LoginSuccess(UserRecord User) =>
        Json(new { Email = Encrypt(User.Email), ClientUserName = User.FullName, User.EntityUserType, User.PhoneValidated, ErrorMessage = (string)null, MemberErrorName = (string)null });

    private static JToken LoginFailure(string Message, string Member) =>
        Encrypted(new { ClientUserName = (string)null, EntityUserType = UserNotRecognized, PhoneValidated = false, ErrorMessage = Message, MemberErrorName = Member });

    /// <summary>A customer with an unvalidated phone and a referral code such as "JOAO2".</summary>
    public JToken CreateAccount(JToken Body)
    {
        string first = Plain(Body, "FirstName"), last = Plain(Body, "LastName"), email = Plain(Body, "Email");
        string password = Decrypted(Body, "NewPassword"), repeat = Decrypted(Body, "RepeatNewPassword");
        (string Message, string Member) error = string.IsNullOrEmpty(first) ? ("Indique o nome e o apelido.", "FirstName")
            : string.IsNullOrEmpty(last) ? ("Indique o nome e o apelido.", "LastName")
            : email == null || !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$") ? ("Indique um email válido.", "Email")
            : Store.FindUser(email) != null ? ("Já existe uma conta com este email.", "Email")
            : string.IsNullOrEmpty(password) || password.Length < 6 ? (ShortPassword, "NewPassword")
            : repeat != null && repeat != password ? (PasswordsDiffer, "RepeatNewPassword") : default;
        if (error.Message != null)
        {
            return Encrypted(new { UID = 0, Success = false, ErrorMessage = error.Message, MemberErrorName = error.Member });
        }
        UserRecord user = new()
        {
            UID = Store.Users.Max(u => u.UID) + 1, Email = email, Password = password, FirstName = first, LastName = last,
            MobileNumber = Digits(Plain(Body, "MobileNumber")), EntityUserType = CustomerCli, VatNumber = "", AllowedNotifications = true, ProfilePicture = "",
        };
        string letters = new string(first.Normalize(NormalizationForm.FormD).Where(c => c < 128 && char.IsLetter(c)).ToArray()).ToUpperInvariant();
        user.ReferralCode = letters.Substring(0, Math.Min(8, letters.Length)) + Text(user.UID);
        Store.Users.Add(user);
        return Json(new { user.UID, Email = Encrypt(user.Email), Success = true, ErrorMessage = (string)null, MemberErrorName = (string)null });
    }

    /// <summary>Finds the account by FBEmail, GPlusEmail or else UserID.</summary>
    public JToken CreateSocialNetworkAccount(JToken Body)
    {
        string email = Plain(Body, "FBEmail");
        UserRecord user = Store.FindUser(string.IsNullOrEmpty(email) ? Plain(Body, "GPlusEmail") : email)
            ?? (long.TryParse(Plain(Body, "UserID"), out long uid) ? Store.Users.FirstOrDefault(u => u.UID == uid) : null);
        if (user == null)
        {
            return Encrypted(new { Success = false, ErrorMessage = "Não existe nenhuma conta para associar a esta rede social.", MemberErrorName = "Email" });
        }
        user.SocialProviders.Add(Plain(Body, "Provider"));
        return Json(new { UserID = Encrypt(Text(user.UID)), Success = true, ErrorMessage = (string)null, MemberErrorName = (string)null });
    }

    public JToken UpdateDeviceIdentification(JToken Body)
    {
        UserRecord user = UserOf(Body);
        user?.Devices.Add(Plain(Body, "ClientInstallationID"));
        return user != null;
    }

    public JToken PasswordRecovery(JToken Body)
    {
        UserRecord user = UserOf(Body);
        if (user == null)
        {
            return Encrypted(new { Recovered = false, ErrorMessage = NoAccount });
        }
        BookingServer.WriteLog("MAIL to " + user.Email + ": password recovery code " + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant());
        return Json(new { Email = Encrypt(user.Email), Recovered = true, ErrorMessage = (string)null });
    }

    /// <summary>Texts a six-digit code (a line on the log): 1 if sent, else 0.</summary>
    public JToken ValidatePhoneNumber(JToken Body)
    {
        UserRecord user = UserOf(Body);
        string country = Digits(Plain(Body, "CountryCode")), number = Digits(Plain(Body, "PhoneNumber"));
        if (user == null || country.Length < 1 || country.Length > 3 || number.Length < 6 || number.Length > 12)
        {
            return 0;
        }
        string code = Random.Shared.Next(0, 1000000).ToString("000000", Inv);
        Store.PhoneChecks[user] = ("+" + country, number, code);
        BookingServer.WriteLog("SMS to +" + country + number + " (" + user.Email + "): confirmation code " + code);
        return 1;
    }

    public JToken ValidateConfirmationCode(JToken Body)
    {
        UserRecord user = UserOf(Body);
        if (user == null || !Store.PhoneChecks.TryGetValue(user, out var check) || Digits(Plain(Body, "ConfirmationCode")) != check.Code)
        {
            return false;
        }
        (user.PhoneValidated, user.CountryCode, user.MobileNumber) = (true, check.Country, check.Number);
        Store.PhoneChecks.Remove(user);
        return true;
    }

    /// <summary>True when VersionNumber (or its major) is below the current version.</summary>
    public JToken GetAppVersion(JToken Body)
    {
        string sent = Plain(Body, "VersionNumber");
        if (int.TryParse(sent, NumberStyles.Integer, Inv, out int number))
        {
            return number < Store.CurrentAppVersion;
        }
        return Version.TryParse(sent, out Version version) && version.Major < Store.CurrentAppVersion;
    }
}
