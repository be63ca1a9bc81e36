// The stand-in booking service: the customer's bookings, their detail, rating, cancellation and the supplier call.
namespace BelnoVel.Server;

/// <summary>The customer's bookings: list, rate, cancel, call the supplier.</summary>
internal partial class Operations
{
    /// <summary>The states in which the app offers cancelling, and calling.</summary>
    private static readonly int[] CancellableStates = { 1, 5, 6, 11, 12, 13 }, CallableStates = { 2, 5, 6, 7 };

    private const int CancelledState = 4, DoneState = 8;

    public JToken GetUserBookings(JToken Body)
    {
        UserRecord user = UserOf(Body, "UserEmail");
        return new JArray((user?.Bookings ?? new()).OrderByDescending(b => b.Date).Select(b => Booking(user, b)));
    }

    public JToken GetBookingDetails(JToken Body)
    {
        BookingRecord booking = FindBooking(PlainBody(Body), out UserRecord owner);
        return booking == null ? JValue.CreateNull() : Booking(owner, booking);
    }

    /// <summary>Rates the owner's done, unrated booking from 1 to 5.</summary>
    public JToken SetBookingRating(JToken Body)
    {
        BookingRecord booking = FindBooking(Plain(Body, "BookingID"), out UserRecord owner);
        decimal rating = Number(Body, "ClientRating");
        string email = Plain(Body, "EmailAddress");
        if (booking == null || booking.StatusID != DoneState || booking.ClientRating != null || rating < 1 || rating > 5
            || (!string.IsNullOrEmpty(email) && Store.FindUser(email) != owner))
        {
            return false;
        }
        booking.ClientRating = rating;
        booking.ClientComment = Plain(Body, "ClientComment") ?? "";
        return true;
    }

    public JToken BookingCancellation(JToken Body)
    {
        BookingRecord booking = FindBooking(PlainBody(Body), out _);
        if (booking == null || !CancellableStates.Contains(booking.StatusID))
        {
            return false;
        }
        booking.StatusID = CancelledState;
        return true;
    }

    public JToken TwilioCall(JToken Body)
    {
        BookingRecord booking = FindBooking(Plain(Body, "BookingID"), out UserRecord owner);
        if (booking == null || UserOf(Body, "EmailAddress") != owner || !CallableStates.Contains(booking.StatusID) || !Flag(Body, "DoCall"))
        {
            return false;
        }
        BookingServer.WriteLog("CALL from " + owner.CountryCode + owner.MobileNumber + " (" + owner.Email + ") to the supplier of booking " + Text(booking.BookingID));
        return true;
    }

    private BookingRecord FindBooking(string BookingID, out UserRecord Owner)
    {
        long.TryParse(BookingID, NumberStyles.Integer, Inv, out long id);
        Owner = Store.Users.FirstOrDefault(u => u.Bookings.Any(b => b.BookingID == id));
        return Owner?.Bookings.First(b => b.BookingID == id);
    }

    /// <summary>A booking, its texts encrypted but Details and Extras.</summary>
    private JObject Booking(UserRecord Owner, BookingRecord Booking)
    {
        ServiceRecord service = Store.FindService(Booking.ServiceID);
        ServiceTypeRecord type = Store.CategoryOf(service).ServiceTypes.First(t => t.LServices.Contains(service));
        AddressRecord address = Booking.Address;
        return Encrypted(new
        {
            UserEmail = Owner.Email, BookingID = Text(Booking.BookingID), BookingDate = Booking.Date.ToString("dd/MM/yyyy HH:mm", Inv),
            ServiceCategoryID = Text(Store.CategoryOf(service).ID), ServiceSubTypeID = Text(service.ID), ServiceSubTypeDescription = service.Key,
            ServiceTypeID = Text(type.ID), ServiceTypeDescription = type.Key,
            AddressAlias = address.Name, AddressFirstLine = address.Street, AddressSecondLine = address.City, Booking.Details, Booking.Extras,
            ClientComment = Booking.ClientComment ?? "",
            ClientRating = Booking.ClientRating == null ? "" : Comma(Booking.ClientRating.Value, "0.0"),
            ServiceStatusID = Text(Booking.StatusID), Hours = Comma(Booking.Hours, "0.##"), Amount = Money(Booking.Amount), Tax = Money(Store.TaxRate),
            BookingAddress = address.Street, BookingAddressDetail = address.AptNumber, BookingAddressZipCode = address.ZipCode,
            SupplierExtraPrice = Money(Booking.SupplierExtraPrice), PaymentTypeID = Text(Booking.PaymentTypeID),
            CreditCardNumber = Booking.Card?.Masked ?? "", ExpiritionDate = Booking.Card?.Expiry ?? "",
            BankEntity = Booking.BankEntity ?? "", BankReference = Booking.BankReference ?? "", PayPalRedirect = "",
            PaymentStatus = Booking.PaymentStatus ?? "", FrequencyDescription = Booking.FrequencyDescription ?? "",
            AvailableHours = service.AvailableHours ? "true" : "false",
        });
    }
}
