// The stand-in booking service: the in-memory store loaded from Seed.json.
namespace BelnoVel.Server;

/// <summary>The in-memory store: the seed's catalogue and accounts, quotes and phone checks.</summary>
public class Store
{
    public int CurrentAppVersion;
    public string CurrencyCode;
    public decimal TaxRate, ReferralCreditValue, FriendCreditValue;
    public List<FrequencyRecord> Frequencies = new();
    public List<PromoCodeRecord> PromoCodes = new();
    public List<CategoryRecord> Categories = new();
    public List<UserRecord> Users = new();
    public List<QuoteRecord> Quotes = new();
    /// <summary>What the app asked to be kept: notify-me requests, feedback and SOS messages.</summary>
    public List<(string ZipCode, int CategoryID, string Email)> LocationRequests = new();
    public List<(string Kind, string Email, string Text)> Messages = new();
    public Dictionary<UserRecord, (string Country, string Number, string Code)> PhoneChecks = new();

    /// <summary>Reads the seed, fills in picker values and dates the bookings from today.</summary>
    public static Store Load(string SeedPath)
    {
        Store store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(SeedPath));
        foreach (DetailRecord detail in store.Categories.SelectMany(c => c.Services).SelectMany(s => s.SDetails).Where(d => d.DetailTypeID == 4))
        {
            detail.Values = Enumerable.Range(detail.Min, detail.Max - detail.Min + 1)
                .Select(n => new DetailValueRecord(detail.ServiceDetailID * 1000L + n, n.ToString(), n == detail.DefaultValue))
                .ToList();
        }
        foreach (UserRecord user in store.Users)
        {
            foreach (BookingRecord booking in user.Bookings)
            {
                booking.Date = DateTime.Today.AddDays(booking.DaysFromToday).Add(TimeSpan.Parse(booking.StartTime));
                booking.Address = user.Addresses.First(a => a.ID == booking.AddressID);
                booking.Card = user.Cards.FirstOrDefault(c => c.ID == booking.CardID);
            }
        }
        return store;
    }

    public ServiceRecord FindService(long ServiceID) => Categories.SelectMany(c => c.Services).FirstOrDefault(s => s.ID == ServiceID);

    public CategoryRecord CategoryOf(ServiceRecord Service) => Categories.First(c => c.Services.Contains(Service));

    public UserRecord FindUser(string Email) => Users.FirstOrDefault(u => string.Equals(u.Email, Email?.Trim(), StringComparison.OrdinalIgnoreCase));
}

/// <summary>A main-page category and its groups of services.</summary>
public class CategoryRecord
{
    public int ID;
    public string Description;
    public bool Available;
    public List<ServiceTypeRecord> ServiceTypes = new();

    public IEnumerable<ServiceRecord> Services => ServiceTypes.SelectMany(t => t.LServices);
}

/// <summary>Key, like a service's, is a Global resource name.</summary>
public class ServiceTypeRecord
{
    public int ID;
    public string Description, Key;
    public List<ServiceRecord> LServices = new();
}

/// <summary>Zones are the zip code prefixes served.</summary>
public class ServiceRecord
{
    public int ID;
    public string Description, Key;
    public bool Available, AvailableHours, HasFrequency, PostWork;
    public decimal HourlyPrice;
    public List<string> Zones = new(), StartTimes = new();
    public List<decimal> Hours = new();
    public List<ExtraRecord> Extras = new();
    public List<DetailRecord> SDetails = new();

    public bool Serves(string ZipCode) => Available && Zones.Any(z => ZipCode.StartsWith(z, StringComparison.Ordinal));
}

/// <summary>DetailTypeID 1 text, 3 spinner, 4 picker from Min to Max, 6 number; Time: minutes per unit.</summary>
public class DetailRecord
{
    public int ServiceDetailID, DetailTypeID, Time, Min, Max, DefaultValue;
    public string Description;
    public List<DetailValueRecord> Values = new();
}

public record DetailValueRecord(long ServiceDetailValueID, string Description, bool Default);

/// <summary>An extra task; Multiple false makes the extras one choice.</summary>
public record ExtraRecord(long Value, string Description, string Key, int Minutes, bool Multiple);

/// <summary>Factor multiplies the price.</summary>
public record FrequencyRecord(long Value, string Description, decimal Factor);

/// <summary>A fixed Amount off, or else Percent of the price.</summary>
public record PromoCodeRecord(string Code, decimal Amount, decimal Percent);

public class UserRecord
{
    public long UID;
    public string Email, Password, FirstName, LastName, CountryCode, MobileNumber, ReferralCode, VatNumber, ProfilePicture;
    public bool PhoneValidated, UsedReferral, AllowedNotifications;
    public int EntityUserType;
    public decimal Credits;
    public List<AddressRecord> Addresses = new();
    public List<CardRecord> Cards = new();
    public List<ReferralRecord> Referrals = new();
    public List<BookingRecord> Bookings = new();
    public List<string> Devices = new(), SocialProviders = new();

    public string FullName => (FirstName + " " + LastName).Trim();
}

public class AddressRecord
{
    public long ID;
    public string Name, Street, AptNumber, ZipCode, City;
}

/// <summary>A saved card's ID is the SwitchInstrumentID.</summary>
public class CardRecord
{
    public long ID;
    public string Brand, LastFourDigits, ExpirationMonth, ExpirationYear;

    public string Description => Brand + " **** " + LastFourDigits;

    public string Masked => "**** **** **** " + LastFourDigits;

    public string Expiry => ExpirationMonth + "/" + ExpirationYear;
}

public record ReferralRecord(string Email, bool Successful);

/// <summary>StatusID 1 new, 4 cancelled, 5 assigned, 8 done; Load sets a seeded one's Date, Address, Card.</summary>
public class BookingRecord
{
    public long BookingID, AddressID, CardID;
    public int ServiceID, StatusID, DaysFromToday, PaymentTypeID;
    public string StartTime, BankEntity, BankReference, PaymentStatus, FrequencyDescription, ClientComment;
    public DateTime Date;
    public decimal Hours, Amount, SupplierExtraPrice;
    public decimal? ClientRating;
    public AddressRecord Address;
    public CardRecord Card;
    public List<DetailLineRecord> Details = new(), Extras = new();
}

/// <summary>A line of a booking's details or extras.</summary>
public record DetailLineRecord(string Description, string Value);

/// <summary>BookingID is set once booked.</summary>
public class QuoteRecord
{
    public long QID, BookingID;
    public UserRecord User;
    public ServiceRecord Service;
    public string ZipCode, Details;
    public DateTime Date;
    public TimeSpan StartTime;
    public decimal Duration;
}
