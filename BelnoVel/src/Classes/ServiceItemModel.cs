namespace BelnoVel.Classes
{
    /// <summary>
    /// A service category or service as the booking service lists it; Available is false where
    /// it is not offered yet.
    /// </summary>
    public class ServiceItemModel
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public bool Available { get; set; }
    }
}
