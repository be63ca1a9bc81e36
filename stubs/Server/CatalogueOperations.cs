// The stand-in booking service: the service catalogue, zip code availability and notify-me requests.
namespace BelnoVel.Server;

/// <summary>Categories, services, zip codes and detail questions.</summary>
internal partial class Operations
{
    /// <summary>The service whose detail answers count in tens, as in the app.</summary>
    private const int ScaledServiceID = 10;

    public JToken GetServices(JToken Body) => Json(new { ServicesCategory = Store.Categories.Select(c => new { c.ID, c.Description, c.Available }) });

    public JToken GetServicesSubTypesMobile(JToken Body)
    {
        long.TryParse(PlainBody(Body), NumberStyles.Integer, Inv, out long id);
        return Json(new
        {
            ServiceCategoryID = id,
            ServiceTypes = Store.Categories.Where(c => c.ID == id).SelectMany(c => c.ServiceTypes)
                .Select(t => new { t.ID, t.Description, LServices = t.LServices.Select(s => new { s.ID, s.Description, s.Available }) }),
        });
    }

    /// <summary>Whether the service, or else any of the category's, serves the zip code.</summary>
    public JToken ValidateServiceByZipCode(JToken Body)
    {
        string sent = Plain(Body, "ZipCode"), zip = Zip(sent);
        long categoryId = Integer(Body, "ServiceCategoryID"), serviceId = Integer(Body, "ServiceSubTypeID");
        bool available = zip != null && (serviceId > 0
            ? Store.FindService(serviceId)?.Serves(zip) == true
            : Store.Categories.Any(c => c.ID == categoryId && c.Available && c.Services.Any(s => s.Serves(zip))));
        return Json(new { ZipCode = zip ?? sent, ServiceCategoryID = categoryId, ServiceSubTypeID = serviceId, Available = available });
    }

    public JToken GetServiceInformation(JToken Body)
    {
        ServiceRecord service = Store.FindService(Integer(Body, "ServiceSubTypeID"));
        if (service == null)
        {
            return new JObject { ["ErrorMessage"] = "Serviço desconhecido.", ["SDetails"] = new JArray(), ["HoursToBook"] = new JArray(), ["LTime"] = new JArray() };
        }
        string ranges = Json(service.SDetails.Select(d => new { PropertyID = d.ServiceDetailID, Value = StartingAnswer(d), MinValue = d.DetailTypeID == 4 ? Text(d.Min) : "0" }))
            .ToString(Formatting.None);
        decimal recommended = RecommendedHours(service, ranges);
        return Json(new
        {
            ServiceCategoryID = Store.CategoryOf(service).ID,
            ServiceSubTypeID = service.ID,
            ZipCode = Zip(Plain(Body, "ZipCode")),
            Details = ranges,
            SDetails = service.SDetails.Select(d => new { d.ServiceDetailID, d.Description, d.DetailTypeID, d.Time, ServiceDetailValue = d.Values }),
            RecommendedHours = recommended,
            HoursToBook = service.Hours.Select(h => new { Value = h, Description = Comma(h, "0.##") + (h == 1 ? " hora" : " horas"), Selected = h == recommended }),
            service.AvailableHours,
            LTime = service.StartTimes.Select(t => new
            {
                Value = (long)TimeSpan.Parse(t, Inv).TotalMinutes, Description = t, Selected = false, TPerc = (string)null, Multiple = false,
            }),
            DateBook = DateTime.Today.AddDays(1),
            service.HasFrequency,
        });
    }

    private static string StartingAnswer(DetailRecord Detail) => Detail.DetailTypeID == 4 ? Text(Detail.DefaultValue)
        : Detail.DetailTypeID == 3 && Detail.Values.Count > 0 ? Text(Detail.Values[0].ServiceDetailValueID) : "";

    /// <summary>Hours the numeric answers call for, as a bookable option; 0 if none.</summary>
    private static decimal RecommendedHours(ServiceRecord Service, string DetailsJson)
    {
        decimal total = 0;
        foreach ((DetailRecord detail, string answer) in Answers(Service, DetailsJson))
        {
            if (detail.DetailTypeID != 3 && decimal.TryParse(answer, NumberStyles.Number, Inv, out decimal value))
            {
                total += (Service.ID == ScaledServiceID ? value / 10 : value) * detail.Time / 60;
            }
        }
        return total == 0 || Service.Hours.Count == 0 ? 0 : Service.Hours.Where(h => h >= total).DefaultIfEmpty(Service.Hours.Max()).Min();
    }

    /// <summary>A Details JSON array's answers with their details; none if not an array.</summary>
    private static List<(DetailRecord Detail, string Answer)> Answers(ServiceRecord Service, string DetailsJson)
    {
        JArray ranges;
        try
        {
            ranges = Parse(DetailsJson) as JArray;
        }
        catch (JsonException)
        {
            ranges = null;
        }
        return (ranges ?? new JArray())
            .Select(r => (Detail: Service.SDetails.FirstOrDefault(d => d.ServiceDetailID == (int)Integer(r, "PropertyID")), Answer: Text(r, "Value")))
            .Where(a => a.Detail != null)
            .ToList();
    }

    /// <summary>True for a valid zip code and a known category.</summary>
    public JToken LocationNotification(JToken Body)
    {
        int categoryId = (int)Integer(Body, "ServiceCategoryID");
        string zip = Zip(Plain(Body, "ZipCode"));
        if (zip == null || !Store.Categories.Any(c => c.ID == categoryId))
        {
            return false;
        }
        Store.LocationRequests.Add((zip, categoryId, Plain(Body, "Email")));
        return true;
    }
}
