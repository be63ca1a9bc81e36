using System.Collections.Generic;

namespace BelnoVel.Classes
{
    /// <summary>
    /// One question a service asks before booking. Description is a Global key; DetailTypeID
    /// picks the input (1 text, 3 list, 4 number picker, 6 number) and Time is the minutes one
    /// unit of the answer takes.
    /// </summary>
    public class ServiceDetails
    {
        public int ServiceDetailID { get; set; }
        public string Description { get; set; }
        public int DetailTypeID { get; set; }
        public int Time { get; set; }
        public List<ServiceDetailValueModel> ServiceDetailValue { get; set; }
    }

    /// <summary>
    /// One answer a detail offers; Default marks the one first shown.
    /// </summary>
    public class ServiceDetailValueModel
    {
        public long ServiceDetailValueID { get; set; }
        public string Description { get; set; }
        public bool Default { get; set; }
    }
}
