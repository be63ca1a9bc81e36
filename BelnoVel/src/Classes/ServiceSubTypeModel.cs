using System.Collections.Generic;

namespace BelnoVel.Classes
{
    /// <summary>
    /// A group of services of one category.
    /// </summary>
    public class ServiceSubTypeModel
    {
        public List<ServiceItemModel> LServices { get; set; }
    }
}
