/*
 * Serializes itself (email, zip code, category and optional sub-type), posts it to the
 * LocationNotification operation, and returns the reply parsed as a bool.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalraNor;
using BelnoVel.Classes;

namespace BelnoVel.ViewModels
{
    public class ServiceUnavailableViewModel
    {
        public string Email { get; set; }
        public string ZipCode { get; set; }
        public int ServiceCategoryID { get; set; }
        /// <summary>
        /// Because this is nullable, an unset sub-type is sent as null, not 0.
        /// </summary>
        public int? ServiceSubTypeID { get; set; }

        public ServiceUnavailableViewModel()
        { }

        public async Task<bool> NotifyWhenAvailable()
        {
            string LocNotificationModel = JsonConvert.SerializeObject(this);

            string JsonResponse;
            try
            {
                JsonResponse = await WCFRESTService.Instance.WCFRESTServiceCall("POST", "LocationNotification", LocNotificationModel);
            }
            catch (Exception)
            {
                throw;
            }

            // A reply that is not a JSON boolean makes DeserializeObject throw. Failures of the
            // call itself propagate to the caller.
            return JsonConvert.DeserializeObject<bool>(JsonResponse);
        }
    }
}
