namespace BelnoVel.Classes
{
    /// <summary>
    /// One answer in the Details JSON of a quote, keyed by the detail's ServiceDetailID.
    /// </summary>
    public class RangeModel
    {
        public int PropertyID { get; set; }
        public string Value { get; set; }
        public string MinValue { get; set; }
    }
}
