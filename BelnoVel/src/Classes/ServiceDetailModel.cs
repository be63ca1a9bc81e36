namespace BelnoVel.Classes
{
    /// <summary>
    /// A booked detail or extra: Description is a Global key and Value its quantity.
    /// </summary>
    public class ServiceDetailModel
    {
        public string Description { get; set; }
        public string Value { get; set; }
    }
}
