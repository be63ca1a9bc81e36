// The stand-in booking service: quotes, prices, promotional codes and completed bookings.
namespace BelnoVel.Server;

/// <summary>Quotes, prices, promo codes and booking; errors go back plain.</summary>
internal partial class Operations
{
    /// <summary>A quote's price.</summary>
    private class PriceResult
    {
        public decimal Duration, ServicePrice, DiscountPrice, CreditsValue, TaxesPrice, TotalPrice;
        public string ErrorMessage;
        public FrequencyRecord Frequency;
        public List<ExtraRecord> Extras;
    }

    public JToken CreateQuote(JToken Body)
    {
        UserRecord user = UserOf(Body);
        ServiceRecord service = Store.FindService(Integer(Body, "ServiceSubTypeID"));
        string zip = Zip(Plain(Body, "ZipCode"));
        decimal duration = Number(Body, "Duration");
        bool dateRead = DateTime.TryParse(Plain(Body, "DateBook"), Inv, DateTimeStyles.None, out DateTime date);
        bool startRead = TimeSpan.TryParse(Plain(Body, "StartTimeBook"), Inv, out TimeSpan start);
        string error = user == null ? NoAccount
            : service == null || !service.Available ? "O serviço escolhido não existe."
            : zip == null || !service.Serves(zip) ? "O serviço não está disponível neste código postal."
            : !dateRead || date.Date < DateTime.Today ? "Escolha uma data a partir de hoje."
            : !startRead || !service.StartTimes.Any(t => TimeSpan.Parse(t, Inv) == start) ? "Escolha uma das horas de início disponíveis."
            : duration <= 0 ? "Escolha a duração do serviço." : null;
        if (error != null)
        {
            return new JObject { ["QID"] = 0, ["HasFrequency"] = false, ["ErrorMessage"] = error, ["MemberErrorName"] = null };
        }
        QuoteRecord quote = new()
        {
            QID = Store.Quotes.Select(q => q.QID).DefaultIfEmpty(7000).Max() + 1,
            User = user, Service = service, ZipCode = zip, Date = date.Date, StartTime = start, Duration = duration, Details = Plain(Body, "Details"),
        };
        Store.Quotes.Add(quote);
        return Json(new { quote.QID, Email = Encrypt(user.Email), service.HasFrequency, ErrorMessage = (string)null, MemberErrorName = (string)null });
    }

    private QuoteRecord QuoteOf(JToken Body) => Store.Quotes.FirstOrDefault(q => q.QID == Integer(Body, "QID"));

    public JToken GetServicePrice(JToken Body) => PriceQuote(Body, false);

    public JToken GetServicePriceUpdated(JToken Body) => PriceQuote(Body, true);

    /// <summary>The quote's checkout: its bare price, or Updated for the sent Duration, choices and credits.</summary>
    private JToken PriceQuote(JToken Body, bool Updated)
    {
        QuoteRecord quote = QuoteOf(Body);
        if (quote == null)
        {
            return new JObject { ["ErrorMessage"] = NoQuote };
        }
        UserRecord user = UserOf(Body) ?? quote.User;
        decimal duration = Updated ? Number(Body, "Duration") : 0;
        return Checkout(quote, user, Price(quote.Service, Updated ? user : null, duration > 0 ? duration : quote.Duration, Updated ? Body : null));
    }

    public JToken ValidatePromoCode(JToken Body)
    {
        QuoteRecord quote = QuoteOf(Body);
        PromoCodeRecord code = FindPromoCode(Plain(Body, "PCode"));
        if (quote == null || code == null)
        {
            return new JObject { ["DiscountPrice"] = 0m, ["ErrorMessage"] = quote == null ? NoQuote : BadPromo };
        }
        return new JObject { ["QID"] = quote.QID, ["DiscountPrice"] = Discount(code, Round(quote.Service.HourlyPrice * quote.Duration)), ["ErrorMessage"] = null };
    }

    /// <summary>Checks the address, phone, VAT number, promo code and payment; books in state 1.</summary>
    public JToken CompleteBooking(JToken Body)
    {
        QuoteRecord quote = QuoteOf(Body);
        if (quote == null || quote.BookingID != 0)
        {
            return BookingError(quote == null ? NoQuote : "Este orçamento já foi reservado.", "QID");
        }
        UserRecord user = UserOf(Body) ?? quote.User;
        ServiceRecord service = quote.Service;
        long addressId = Integer(Body, "UserAdressID");
        addressId = addressId > 0 ? addressId : Integer(Body, "AddressID");
        string apartment = Plain(Body, "ApartNumber"), vat = Plain(Body, "VATNumber");
        AddressRecord address = addressId > 0 ? user.Addresses.FirstOrDefault(a => a.ID == addressId) : new AddressRecord
        {
            Name = Plain(Body, "AddressName") ?? "", Street = Plain(Body, "StreetAddress"), ZipCode = quote.ZipCode, City = "",
            AptNumber = string.IsNullOrEmpty(apartment) ? Plain(Body, "StreetAddressDetail") ?? "" : apartment,
        };
        (string Message, string Member) error = address == null ? ("A morada escolhida não existe.", "UserAdressID")
            : !service.Serves(address.ZipCode) ? ("O serviço não está disponível na morada escolhida.", "UserAdressID")
            : string.IsNullOrEmpty(address.Street) ? ("Indique a morada do serviço.", "StreetAddress")
            : Digits(Plain(Body, "Phone")).Length < 6 ? ("Indique um número de telefone válido.", "Phone")
            : !string.IsNullOrEmpty(vat) && !ValidNif(vat) ? (BadNif, "VATNumber") : default;
        if (error.Message != null)
        {
            return BookingError(error.Message, error.Member);
        }
        PriceResult price = Price(service, user, quote.Duration, Body);
        BookingRecord booking = new()
        {
            BookingID = Store.Users.SelectMany(u => u.Bookings).Max(b => b.BookingID) + 1,
            ServiceID = service.ID, StatusID = 1, Date = quote.Date.Add(quote.StartTime), Hours = price.Duration, Address = address,
            Details = DetailLines(service, quote.Details),
            Extras = price.Extras.Select(e => new DetailLineRecord(e.Key, Text(e.Minutes))).ToList(),
            Amount = price.TotalPrice, FrequencyDescription = (price.Frequency ?? Store.Frequencies.First()).Description, ClientComment = "",
        };
        error = price.ErrorMessage != null ? (price.ErrorMessage, "PromoCode") : (Pay(Body, user, price, booking), "PaymentTypeID");
        if (error.Message != null)
        {
            return BookingError(error.Message, error.Member);
        }
        if (addressId <= 0 && Flag(Body, "SaveAddress"))
        {
            address.ID = Store.Users.SelectMany(u => u.Addresses).Max(a => a.ID) + 1;
            user.Addresses.Add(address);
        }
        user.VatNumber = string.IsNullOrEmpty(vat) ? user.VatNumber : vat;
        user.Credits -= price.CreditsValue;
        user.Bookings.Add(booking);
        quote.BookingID = booking.BookingID;
        return Json(new { BookingID = Text(booking.BookingID), ErrorMessage = (string)null, MemberErrorName = (string)null });
    }

    private static JToken BookingError(string Message, string Member) => new JObject { ["BookingID"] = null, ["ErrorMessage"] = Message, ["MemberErrorName"] = Member };

    /// <summary>Takes payment type 1 (card), 2 and 3 (reference) or 4 (credits); the error or null.</summary>
    private static string Pay(JToken Body, UserRecord User, PriceResult Price, BookingRecord Booking)
    {
        int type = (int)Integer(Body, "PaymentTypeID");
        Booking.PaymentTypeID = type = type <= 0 && Price.TotalPrice == 0 ? 4 : type;
        string saved = Plain(Body, "SwitchPaymentID");
        if (type < 1 || type > 4)
        {
            return "Escolha um método de pagamento.";
        }
        if (type == 4 && Price.TotalPrice != 0)
        {
            return "Os créditos não cobrem o valor do serviço.";
        }
        if (type == 1 && !string.IsNullOrEmpty(saved) && saved != "-1")
        {
            Booking.Card = User.Cards.FirstOrDefault(c => Text(c.ID) == saved);
            if (Booking.Card == null)
            {
                return "O cartão escolhido não existe.";
            }
        }
        else if (type == 1)
        {
            string number = Digits(Plain(Body, "CreditCardNumber")), code = Digits(Plain(Body, "SecurityCode"));
            Booking.Card = CardExpiry(Plain(Body, "ExpiritionDate"));
            if (!ValidCardNumber(number) || Booking.Card == null || code.Length < 3 || code.Length > 4)
            {
                return "Os dados do cartão não são válidos.";
            }
            Booking.Card.LastFourDigits = number.Substring(number.Length - 4);
        }
        else if (type != 4)
        {
            Booking.BankEntity = type == 2 ? "11249" : "";
            Booking.BankReference = Random.Shared.Next(100000000, 999999999).ToString("000 000 000", Inv);
        }
        Booking.PaymentStatus = type == 2 || type == 3 ? "Pendente" : "Pago";
        return null;
    }

    /// <summary>A card expiring MM/YY or MM/YYYY, or null if past or invalid.</summary>
    private static CardRecord CardExpiry(string Expiry)
    {
        string[] parts = (Expiry ?? "").Split('/');
        if (parts.Length != 2 || !int.TryParse(parts[0], out int month) || !int.TryParse(parts[1], out int year) || month < 1 || month > 12)
        {
            return null;
        }
        year += year < 100 ? 2000 : 0;
        bool past = new DateTime(year, month, 1).AddMonths(1) <= DateTime.Today;
        return past ? null : new CardRecord { ExpirationMonth = month.ToString("00", Inv), ExpirationYear = Text(year) };
    }

    /// <summary>The non-empty answers, a spinner's as its value's Global text.</summary>
    private static List<DetailLineRecord> DetailLines(ServiceRecord Service, string DetailsJson)
    {
        List<DetailLineRecord> lines = new();
        foreach ((DetailRecord detail, string answer) in Answers(Service, DetailsJson).Where(a => !string.IsNullOrWhiteSpace(a.Answer)))
        {
            DetailValueRecord chosen = detail.DetailTypeID == 3 ? detail.Values.FirstOrDefault(v => Text(v.ServiceDetailValueID) == answer) : null;
            string value = chosen == null ? answer : ZalraNor.Global.ResourceManager.GetString(chosen.Description) ?? chosen.Description;
            lines.Add(new DetailLineRecord(detail.Description, value));
        }
        return lines;
    }

    /// <summary>SExtras if a JSON array, else the LExtras Selected.</summary>
    private static List<long> SelectedExtras(JToken Body)
    {
        List<long> values = new();
        try
        {
            if (Parse(Plain(Body, "SExtras")) is JArray array)
            {
                values.AddRange(array.Select(v => (long)v));
                return values;
            }
        }
        catch (Exception)
        {
            // Not an array of numbers: LExtras then.
        }
        values.AddRange((Field(Body, "LExtras") as JArray ?? new JArray()).Where(e => Flag(e, "Selected")).Select(e => Integer(e, "Value")));
        return values;
    }

    private PromoCodeRecord FindPromoCode(string Code) => Store.PromoCodes.FirstOrDefault(p => string.Equals(p.Code, Code?.Trim(), StringComparison.OrdinalIgnoreCase));

    private static decimal Discount(PromoCodeRecord Code, decimal Price) => Math.Min(Code.Amount > 0 ? Code.Amount : Round(Price * Code.Percent / 100), Price);

    /// <summary>Prices hours plus extras at the frequency's factor, less promo and credits, plus tax; null Choices for none.</summary>
    private PriceResult Price(ServiceRecord Service, UserRecord Payer, decimal Duration, JToken Choices)
    {
        List<long> chosen = SelectedExtras(Choices);
        long frequency = Integer(Choices, "SSTypeFrequencyID");
        frequency = frequency > 0 ? frequency : Integer(Choices, "FID");
        string promo = Plain(Choices, "PromoCode");
        PriceResult price = new() { Extras = Service.Extras.Where(e => chosen.Contains(e.Value)).ToList() };
        price.Duration = Duration + price.Extras.Sum(e => (decimal)e.Minutes) / 60;
        price.Frequency = Service.HasFrequency ? Store.Frequencies.FirstOrDefault(f => f.Value == frequency) : null;
        price.ServicePrice = Round(Service.HourlyPrice * price.Duration * (price.Frequency?.Factor ?? 1));
        if (Flag(Choices, "ApplyPromoCode") && !string.IsNullOrWhiteSpace(promo))
        {
            PromoCodeRecord code = FindPromoCode(promo);
            price.ErrorMessage = code == null ? BadPromo : null;
            price.DiscountPrice = code == null ? 0 : Discount(code, price.ServicePrice);
        }
        price.CreditsValue = Math.Max(0, Math.Min(Payer?.Credits ?? 0, price.ServicePrice - price.DiscountPrice));
        decimal net = price.ServicePrice - price.DiscountPrice - price.CreditsValue;
        price.TaxesPrice = Round(net * Store.TaxRate / 100);
        price.TotalPrice = net + price.TaxesPrice;
        return price;
    }

    /// <summary>The checkout answer, plain but for the cards' ids.</summary>
    private JToken Checkout(QuoteRecord Quote, UserRecord User, PriceResult Price)
    {
        ServiceRecord service = Quote.Service;
        long frequency = (Price.Frequency ?? Store.Frequencies.First()).Value;
        return Json(new
        {
            Quote.QID, ServiceSubTypeID = service.ID, ServiceCategoryID = Store.CategoryOf(service).ID, Quote.ZipCode, Price.Duration,
            Price.ServicePrice, Store.CurrencyCode, Price.TaxesPrice, TaxPercentage = Store.TaxRate.ToString("0.##", Inv) + "%",
            Price.TotalPrice, Price.DiscountPrice, CreditsValueAux = Price.CreditsValue, SupplierExtraPrice = 0m,
            LFrequencies = Store.Frequencies.Where(f => service.HasFrequency)
                .Select(f => new { f.Value, f.Description, Selected = f.Value == frequency, TPerc = f.Factor.ToString(Inv), Multiple = false }),
            LExtras = service.Extras.Select(e => new { e.Value, e.Description, Selected = Price.Extras.Contains(e), TPerc = Text(e.Minutes), e.Multiple }),
            User.FirstName, User.LastName, PhoneIsoCode = User.CountryCode, Phone = User.MobileNumber, VATNumber = User.VatNumber,
            Payments = User.Cards.Select(c => new { Value = Encrypt(Text(c.ID)), Description = c.Description + " (" + c.Expiry + ")", Selected = false, TPerc = (string)null }),
            UserCredits = User.Credits, service.AvailableHours, service.PostWork, Price.ErrorMessage,
        });
    }
}
