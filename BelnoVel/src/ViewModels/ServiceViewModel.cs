/*
 * Drives the service booking flow against the remote service. Each method serializes a request,
 * posts it through WCFRESTService.Instance, blocks until the reply arrives, and copies chosen
 * fields of the reply, parsed as a ServiceViewModel, back onto this instance. GetServiceSubTypes
 * needs ServiceCategoryID set. CalculateTotalRecommendHours relies on the SDetails, HoursToBook
 * and HasRecommendHours values that GetServiceInfo fills, and on Details holding a JSON list of
 * ranges. CreateQuote leaves its results on ErrorMessage, MemberErrorName, QID and HasFrequency.
 */
using System;
using BelnoVel.Classes;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BelnoVel.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Android.Util;

namespace BelnoVel.ViewModels
{
    public class ServiceViewModel
    {
        public string Email { get; set; }
        public List<ServiceItemModel> ServicesCategory { get; set; }
        public List<ServiceSubTypeModel> ServiceTypes { get; set; }
        public int ServiceCategoryID { get; set; }
        public int ServiceSubTypeID { get; set; }
        public string ZipCode { get; set; }
        public decimal Duration { get; set; }
        public DateTime DateBook { get; set; }
        public TimeSpan? StartTimeBook { get; set; }
        public List<HoursBookModel> HoursToBook { get; set;}
        public decimal RecommendedHours { get; set; }
        public string Details { get; set; }
        public string ErrorMessage { get; set; }
        public string ReferralCode { get; set; }
        public List<DropdownModel> LTime { get; set; }
        public List<ServiceDetails> SDetails { get; set; }
        public bool HasRecommendHours { get; set; }


        public string MemberErrorName { get; set; }
        public long QID { get; set; }
        public bool HasFrequency { get; set; }

        public string UAID { get; set; }
        public bool Available { get; set; }
        public bool AvailableHours { get; set; }

        /// <summary>
        /// Starts both IDs at -1 and LTime as an empty list, so LTime is not null before the first
        /// GetServiceInfo reply replaces it.
        /// </summary>
        public ServiceViewModel()
        {
            ServiceCategoryID = -1;
            ServiceSubTypeID = -1;
            HasRecommendHours = false;

            HasFrequency = false;
            UAID = null;
            LTime = new List<DropdownModel>();
        }

        /// <summary>
        /// Get services and it return all services
        /// </summary>
        public void GetServices()
        {
            // The body carries no model data; only the reply's ServicesCategory list is kept.
            string JsonVMObj = JsonConvert.SerializeObject("");

            var JsonResponse = Task.Run<string>(() =>
            {
                return WCFRESTService.Instance.WCFRESTServiceCall("POST", "GetServices", JsonVMObj);
            });
            // Wait blocks the calling thread until the call ends. A failed call surfaces here as
            // an AggregateException.
            JsonResponse.Wait();

            if (JsonResponse != null)
            {
                ServiceViewModel ResponseModel = JsonConvert.DeserializeObject<ServiceViewModel>(JsonResponse.Result);

                ServicesCategory = ResponseModel.ServicesCategory;
            }
        }

        /// <summary>
        /// Get Type of Services by ID
        /// </summary>
        public void GetServiceSubTypes()
        {
            // Sends only the category ID, as a bare JSON number. The reply's ServiceTypes replaces
            // the current list.
            string JsonVMObj = JsonConvert.SerializeObject(ServiceCategoryID);

            var JsonResponse = Task.Run<string>(() =>
            {
                return WCFRESTService.Instance.WCFRESTServiceCall("POST", "GetServicesSubTypesMobile", JsonVMObj);
            });
            JsonResponse.Wait();

            if (JsonResponse != null)
            {
                ServiceViewModel ResponseModel = JsonConvert.DeserializeObject<ServiceViewModel>(JsonResponse.Result);

                ServiceTypes = ResponseModel.ServiceTypes;
            }
        }

        /// <summary>
        /// Validate Service Availability
        /// </summary>
        public void ValidateServiceAvailability()
        {
            // Sends the whole model. The reply's ZipCode overwrites the one sent, and Available
            // records the outcome.
            string JsonVMObj = JsonConvert.SerializeObject(this);

            var JsonResponse = Task.Run<string>(() =>
            {
                return WCFRESTService.Instance.WCFRESTServiceCall("POST", "ValidateServiceByZipCode", JsonVMObj);
            });
            JsonResponse.Wait();

            if (JsonResponse != null)
            {
                ServiceViewModel ResponseModel = JsonConvert.DeserializeObject<ServiceViewModel>(JsonResponse.Result);

                ZipCode = ResponseModel.ZipCode;
                Available = ResponseModel.Available;
            }
        }

        /// <summary>
        /// Get Service Information 
        /// </summary>
        public void GetServiceInfo()
        {
            string JsonVMObj = JsonConvert.SerializeObject(this);

            var JsonResponse = Task.Run<string>(() =>
            {
                return WCFRESTService.Instance.WCFRESTServiceCall("POST", "GetServiceInformation", JsonVMObj);
            });
            JsonResponse.Wait();

            if (JsonResponse != null)
            {
                // Only these fields are copied from the reply; all other properties of this
                // instance keep their values.
                ServiceViewModel ResponseModel = JsonConvert.DeserializeObject<ServiceViewModel>(JsonResponse.Result);

                Details = ResponseModel.Details;
                SDetails = ResponseModel.SDetails;
                RecommendedHours = ResponseModel.RecommendedHours;
                HoursToBook = ResponseModel.HoursToBook;
                AvailableHours = ResponseModel.AvailableHours;
                LTime = ResponseModel.LTime;
                DateBook = ResponseModel.DateBook;

                // HasRecommendHours follows each reply, so a later reply with zero hours resets it.
                HasRecommendHours = RecommendedHours != 0;
            }
        }

        /// <summary>
        /// Calculate Hour to Book 
        /// </summary>
        public void CalculateTotalRecommendHours()
        {
            // Each RangeModel's PropertyID picks the SDetails entry with the same ServiceDetailID,
            // whose Time divided by 60 gives hours per unit.
            List<RangeModel> LRanges = JsonConvert.DeserializeObject<List<RangeModel>>(Details);

            decimal val = 0;
            for (int i = 0; i < LRanges.Count; i++)
            {
                int SID = LRanges[i].PropertyID;

                // For example, a Time of 30 gives 0.5 hours per unit, so an entry with a Value of
                // 4 adds 2 hours.
                decimal HourPerUnit = (decimal)(
                    SDetails.Where(s => s.ServiceDetailID == SID)
                    .Select(s => s.Time)
                    .FirstOrDefault()) / 60;

                decimal hvalue;
                decimal hminvalue;
                // An entry counts only if both Value and MinValue parse as decimals in the current
                // culture.
                if (decimal.TryParse(LRanges[i].Value, out hvalue) && decimal.TryParse(LRanges[i].MinValue, out hminvalue))
                {
                    // For sub-type 10 the value is first divided by 10, so a Value of 25 counts as
                    // 2.5 units.
                    if(ServiceSubTypeID == 10)
                    {
                        hvalue /= 10;
                    }

                    val += hvalue * HourPerUnit;
                }
            }

            // When HasRecommendHours is set, the sum is clamped between the first and last
            // HoursToBook values, which must be non-empty and ascending. With options 2 to 8, a
            // sum of 1.5 becomes 2 and 9.25 becomes 8. When the flag is false, RecommendedHours is
            // not changed.
            if (HasRecommendHours)
            {
                if(val < HoursToBook[0].Value)
                {
                    val = HoursToBook[0].Value;
                }
                else if(val > HoursToBook[HoursToBook.Count - 1 ].Value)
                {
                    val = HoursToBook[HoursToBook.Count - 1].Value;
                }

                RecommendedHours = val;
            }
        }

        /// <summary>
        /// Create a Quote and it return a Quote ID, Email Destination and ErrorMessage, if it has frequency   
        /// </summary>
        /// <param name="Email">Email user confirmed to pair with the quote</param>
        public void CreateQuote(string Email)
        {
            // Builds an anonymous request instead of serializing this, so only these fields are
            // sent. DateBook is formatted with the invariant culture, and a null StartTimeBook
            // turns into an empty string.
            var model = new
            {
                Email = Email,
                ZipCode = ZipCode,
                DateBook = DateBook.ToString(CultureInfo.InvariantCulture),
                StartTimeBook = StartTimeBook.ToString(),
                Duration = Duration,
                Details = this.Details,
                ServiceSubTypeID = ServiceSubTypeID.ToString(),
                FreqID = "",
                PEmail = "",
                QID = 0,
                HasFrequency = false
            };

            string JsonVMObj = JsonConvert.SerializeObject(model);

            var JsonResponse = Task.Run<string>(() =>
            {
                return WCFRESTService.Instance.WCFRESTServiceCall("POST", "CreateQuote", JsonVMObj);
            });
            JsonResponse.Wait();

            if (JsonResponse != null)
            {
                // The method returns nothing, so the quote ID, error texts and frequency flag are
                // left on these properties.
                ServiceViewModel ResponseModel = JsonConvert.DeserializeObject<ServiceViewModel>(JsonResponse.Result);

                ErrorMessage = ResponseModel.ErrorMessage;
                MemberErrorName = ResponseModel.MemberErrorName;
                QID = ResponseModel.QID;
                HasFrequency = ResponseModel.HasFrequency;
            }

        }
    }
}
