/*
 * Fetches, decodes and updates a user's bookings through POST calls to a REST service. Each call
 * serializes a request to JSON, runs WCFRESTService.Instance.WCFRESTServiceCall on a pool thread
 * and blocks on Wait until the reply arrives. Replies arrive with their string fields encrypted,
 * and the two Decrypt overloads turn them into new BookingsVM objects with plain text. RateService
 * encrypts this object's BookingID and UserEmail before sending, so it expects them in the plain
 * form that Decrypt produces. CancelBooking and TwilioCall use only their arguments, not the
 * object's fields.
 */
using System.Collections.Generic;
using ZalraNor;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BelnoVel.Classes;

namespace BelnoVel.ViewModels
{
    public class BookingsVM
        {

        /// <summary>
        /// Stored as given by the Email constructor, with no encryption, and sent in that form by
        /// GetUserBookings and GetBookingDetails.
        /// </summary>
        public string UserEmail { get; set; }

        public string BookingID { get; set; }

        public string BookingDate { get; set; }

        public string ServiceCategoryID { get; set; }

        public string ServiceSubTypeID { get; set; }

        public string ServiceSubTypeDescription { get; set; }

        public string ServiceTypeID { get; set; }

        public string ServiceTypeDescription { get; set; }

        public string AddressAlias { get; set; }

        public string AddressFirstLine { get; set; }

        public string AddressSecondLine { get; set; }

        /// <summary>
        /// Not decrypted by either Decrypt overload; the single-item overload copies the list
        /// reference as received.
        /// </summary>
        public List<ServiceDetailModel> Details { get; set; }

        public List<ServiceDetailModel> Extras { get; set; }

        public string ClientComment { get; set; }

        /// <summary>
        /// Held as text here, while RateService sends the rating as a decimal.
        /// </summary>
        public string ClientRating { get; set; }

        public string ServiceStatusID { get; set; }

        public string Hours { get; set; }

        public string Amount { get; set; }

        public string Tax { get; set; }

        public string BookingAddress { get; set; } 

        public string BookingAddressDetail { get; set; } 

        public string BookingAddressZipCode { get; set; } 

        public string SupplierExtraPrice { get; set; } 

        public string PaymentTypeID { get; set; } 

        public string CreditCardNumber { get; set; } 

        public string ExpiritionDate { get; set; } 

        public string BankEntity { get; set; } 

        public string BankReference { get; set; } 

        public string PayPalRedirect { get; set; } 

        public string PaymentStatus { get; set; }
        public string FrequencyDescription { get; set; }
        public string AvailableHours { get; set; }



        #region METHODS

        public BookingsVM()
        {

        }

        /// <summary>
        /// Unlike the LoginViewModel constructors, this keeps the email exactly as passed in.
        /// </summary>
        public BookingsVM(string Email)
        {
            UserEmail = Email;  
        }

        /// <summary>
        /// Sends the whole object, so every public property goes into the request body, null ones
        /// included. Wait blocks the calling thread, and a failed call surfaces from Wait as an
        /// AggregateException.
        /// </summary>
        public List<BookingsVM> GetUserBookings()
        {
            var JsonVMObj = JsonConvert.SerializeObject(this);

            var JsonResponse = Task.Run(() => WCFRESTService.Instance.WCFRESTServiceCall("POST", "GetUserBookings", JsonVMObj));
            JsonResponse.Wait();

            if(JsonResponse != null)
            {
                List<BookingsVM> ResponseModel = JsonConvert.DeserializeObject<List<BookingsVM>>(JsonResponse.Result);

                // The list overload is chosen here because ResponseModel is a List<BookingsVM>.
                return Decrypt(ResponseModel);
            }

            return new List<BookingsVM>();
        }

        /// <summary>
        /// Builds new objects and copies only ten fields, UserEmail through AddressFirstLine,
        /// running each through StringDecrypt. All other fields stay null in the result. For
        /// example, a reply item with Amount, Tax and AddressSecondLine set comes back with all
        /// three null. The input list is not changed.
        /// </summary>
        public List<BookingsVM> Decrypt(List<BookingsVM> ResponseModel)
        {
            List<BookingsVM> returnVM = new List<BookingsVM>();

            foreach(BookingsVM item in ResponseModel)
            {
                BookingsVM decryptedItem = new BookingsVM()
                {
                    UserEmail = Encription.Instance.StringDecrypt(item.UserEmail),
                    BookingID = Encription.Instance.StringDecrypt(item.BookingID),
                    BookingDate = Encription.Instance.StringDecrypt(item.BookingDate),
                    ServiceCategoryID = Encription.Instance.StringDecrypt(item.ServiceCategoryID),
                    ServiceSubTypeID = Encription.Instance.StringDecrypt(item.ServiceSubTypeID),
                    ServiceSubTypeDescription = Encription.Instance.StringDecrypt(item.ServiceSubTypeDescription),
                    ServiceTypeID = Encription.Instance.StringDecrypt(item.ServiceTypeID),
                    ServiceTypeDescription = Encription.Instance.StringDecrypt(item.ServiceTypeDescription),
                    AddressAlias = Encription.Instance.StringDecrypt(item.AddressAlias),
                    AddressFirstLine = Encription.Instance.StringDecrypt(item.AddressFirstLine),
                };
                returnVM.Add(decryptedItem);
            }

            return returnVM;
        }

        /// <summary>
        /// The request body is only UserEmail as a JSON string: a value x is sent as "x", quotes
        /// included. No other field of this object is sent.
        /// </summary>
        public BookingsVM GetBookingDetails()
        {
            BookingsVM ResponseModel = null;
            var JsonVMObj = JsonConvert.SerializeObject(UserEmail);

            var JsonResponse = Task.Run(() => WCFRESTService.Instance.WCFRESTServiceCall("POST", "GetBookingDetails", JsonVMObj));
            JsonResponse.Wait();

            if (JsonResponse != null)
            {
                ResponseModel = JsonConvert.DeserializeObject<BookingsVM>(JsonResponse.Result);
            }

            // A reply body of null deserializes to a null model, and the method then returns an
            // empty BookingsVM instead.
            if (ResponseModel != null)
            {
                return Decrypt(ResponseModel);
            }

            return new BookingsVM();
        }

        /// <summary>
        /// Decrypts every string field into a new object and leaves ResponseModel unchanged.
        /// Details and Extras are shared with the input rather than copied, so changing those lists
        /// in the result also changes them in the input.
        /// </summary>
        public BookingsVM Decrypt(BookingsVM ResponseModel)
        {
            BookingsVM returnVM = new BookingsVM()
            {
                UserEmail = Encription.Instance.StringDecrypt(ResponseModel.UserEmail),
                BookingID = Encription.Instance.StringDecrypt(ResponseModel.BookingID),
                BookingDate = Encription.Instance.StringDecrypt(ResponseModel.BookingDate), 
                ServiceCategoryID = Encription.Instance.StringDecrypt(ResponseModel.ServiceCategoryID),
                ServiceSubTypeID = Encription.Instance.StringDecrypt(ResponseModel.ServiceSubTypeID),
                ServiceSubTypeDescription = Encription.Instance.StringDecrypt(ResponseModel.ServiceSubTypeDescription),
                ServiceTypeID = Encription.Instance.StringDecrypt(ResponseModel.ServiceTypeID),
                ServiceTypeDescription = Encription.Instance.StringDecrypt(ResponseModel.ServiceTypeDescription),
                AddressAlias = Encription.Instance.StringDecrypt(ResponseModel.AddressAlias),
                AddressFirstLine = Encription.Instance.StringDecrypt(ResponseModel.AddressFirstLine),
                AddressSecondLine = Encription.Instance.StringDecrypt(ResponseModel.AddressSecondLine),
                ClientComment = Encription.Instance.StringDecrypt(ResponseModel.ClientComment),
                ClientRating = Encription.Instance.StringDecrypt(ResponseModel.ClientRating),
                ServiceStatusID = Encription.Instance.StringDecrypt(ResponseModel.ServiceStatusID),
                Details = ResponseModel.Details,
                Extras = ResponseModel.Extras,
                Amount = Encription.Instance.StringDecrypt(ResponseModel.Amount),
                Hours = Encription.Instance.StringDecrypt(ResponseModel.Hours),      
                Tax= Encription.Instance.StringDecrypt(ResponseModel.Tax),      
                BookingAddress= Encription.Instance.StringDecrypt(ResponseModel.BookingAddress),      
                BookingAddressDetail= Encription.Instance.StringDecrypt(ResponseModel.BookingAddressDetail),      
                BookingAddressZipCode= Encription.Instance.StringDecrypt(ResponseModel.BookingAddressZipCode),      
                SupplierExtraPrice= Encription.Instance.StringDecrypt(ResponseModel.SupplierExtraPrice),      
                PaymentTypeID= Encription.Instance.StringDecrypt(ResponseModel.PaymentTypeID),      
                CreditCardNumber= Encription.Instance.StringDecrypt(ResponseModel.CreditCardNumber),      
                ExpiritionDate= Encription.Instance.StringDecrypt(ResponseModel.ExpiritionDate),      
                BankEntity= Encription.Instance.StringDecrypt(ResponseModel.BankEntity),      
                BankReference= Encription.Instance.StringDecrypt(ResponseModel.BankReference),      
                PayPalRedirect= Encription.Instance.StringDecrypt(ResponseModel.PayPalRedirect),      
                PaymentStatus= Encription.Instance.StringDecrypt(ResponseModel.PaymentStatus),
                FrequencyDescription = Encription.Instance.StringDecrypt(ResponseModel.FrequencyDescription),
                AvailableHours = Encription.Instance.StringDecrypt(ResponseModel.AvailableHours)
            };

            return returnVM;
        }

       /// <summary>
       /// BookingID and UserEmail must be in plain form, as Decrypt returns them, because they are
       /// encrypted here. RateValue and Comment are sent as passed in. The anonymous object's
       /// property names become the JSON keys.
       /// </summary>
       public bool RateService(decimal RateValue, string Comment)
        {
            var ServiceRatingModel = new { BookingID = Encription.Instance.StringEncrypt(this.BookingID) , EmailAddress = Encription.Instance.StringEncrypt(this.UserEmail) , ClientRating = RateValue, ClientComment = Comment };

            var JsonVMObj = JsonConvert.SerializeObject(ServiceRatingModel);

            var JsonResponse = Task.Run(() => WCFRESTService.Instance.WCFRESTServiceCall("POST", "SetBookingRating", JsonVMObj));
            JsonResponse.Wait();

            // A null reply counts as false. Any other reply must be a JSON boolean.
            return JsonResponse.Result != null ? JsonConvert.DeserializeObject<bool>(JsonResponse.Result) : false;

        }

        /// <summary>
        /// Uses the argument, not this object's BookingID, and sends it as a JSON string without
        /// encrypting it.
        /// </summary>
        public bool CancelBooking(string BookingID)
        {
            var JsonVMObj = JsonConvert.SerializeObject(BookingID);

            var JsonResponse = Task.Run(() => WCFRESTService.Instance.WCFRESTServiceCall("POST", "BookingCancellation", JsonVMObj));
            JsonResponse.Wait();

            return JsonResponse.Result != null ? JsonConvert.DeserializeObject<bool>(JsonResponse.Result) : false;

        }  
        
        /// <summary>
        /// Both arguments are sent exactly as given, with no StringEncrypt applied, and DoCall is
        /// always true.
        /// </summary>
        public void TwilioCall(string EncodedEmail, string EncodedBookingID)
        {
            var TwilioObj = new { EmailAddress = EncodedEmail, BookingID = EncodedBookingID, DoCall = true};
            var JsonVMObj = JsonConvert.SerializeObject(TwilioObj);

            var JsonResponse = Task.Run(() => WCFRESTService.Instance.WCFRESTServiceCall("POST", "TwilioCall", JsonVMObj));
            // The call is waited on only so that it finishes before returning. The reply is
            // discarded, but a failure still surfaces from Wait.
            JsonResponse.Wait();

            
        }

        #endregion


    }
}
