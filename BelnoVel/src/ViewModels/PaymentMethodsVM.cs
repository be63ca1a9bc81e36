/*
 * Loads and updates a user's saved payment methods through POST calls. The constructors encrypt
 * UserID and SwitchInstrumentID. Each call serializes the whole object and blocks on Wait until
 * the reply arrives. A non-empty reply is deserialized and passed to Decrypt, which replaces this
 * object's PaymentMethods with decrypted copies. The object's own top-level fields are never
 * changed by a reply.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

using BelnoVel.Classes;

namespace BelnoVel.ViewModels
{
    public class PaymentMethodsVM
    {

        public string UserID { get; set; }
        public string SwitchInstrumentID { get; set; }
        public string Description { get; set; }
        public string CBrand { get; set; }
        public string CExpirationMonth { get; set; }
        public string CExpirationYear { get; set; }
        public string CLastFourDigits { get; set; }
        public List<PaymentMethodsVM> PaymentMethods { get; set; }


        #region METHODS

        public PaymentMethodsVM()
        {

        }

        public PaymentMethodsVM(string  Email)
        {
            UserID = Encription.Instance.StringEncrypt(Email);
        }

        /// <summary>
        /// The first parameter is the user id and the second the instrument id. Both are encrypted.
        /// </summary>
        public PaymentMethodsVM(string UserID, string SwitchInstrumentID)
        {
            this.SwitchInstrumentID = Encription.Instance.StringEncrypt(SwitchInstrumentID);
            this.UserID = Encription.Instance.StringEncrypt(UserID);
        }

        public void ManageAccountGetPaymentMethods()
        {
            // PaymentMethods is serialized too, so a list left from an earlier call is sent back
            // in this request.
            string JsonVMObj = JsonConvert.SerializeObject(this);

            Task<string> JsonResponse = Task.Run(() => WCFRESTService.Instance.WCFRESTServiceCall("POST", "ManageAccountGetPaymentMethods", JsonVMObj));

            JsonResponse.Wait();

            // An empty or null reply leaves PaymentMethods unchanged.
            if (!string.IsNullOrEmpty(JsonResponse.Result))
            {
                PaymentMethodsVM ResponseModel = JsonConvert.DeserializeObject<PaymentMethodsVM>(JsonResponse.Result);
                Decrypt(ResponseModel);
            }
        }

        public void ManageAccountUpdateUserPaymentMethods()
        {
            string JsonVMObj = JsonConvert.SerializeObject(this);

            Task<string> JsonResponse = Task.Run(() => WCFRESTService.Instance.WCFRESTServiceCall("POST", "ManageAccountUpdateUserPaymentMethods", JsonVMObj));
            JsonResponse.Wait();

            if (!string.IsNullOrEmpty(JsonResponse.Result))
            {
                PaymentMethodsVM ResponseModel = JsonConvert.DeserializeObject<PaymentMethodsVM>(JsonResponse.Result);
                Decrypt(ResponseModel);
            }
        }

        /// <summary>
        /// Decrypts each item's seven strings into new objects. The nested PaymentMethods of each
        /// item is not copied. A reply whose PaymentMethods is null makes the foreach throw a
        /// NullReferenceException.
        /// </summary>
        public void Decrypt(PaymentMethodsVM ResponseModel)
        {
            List<PaymentMethodsVM> returnModel = new List<PaymentMethodsVM>();
            foreach(PaymentMethodsVM item in ResponseModel.PaymentMethods)
            {
                PaymentMethodsVM decryptedModel = new PaymentMethodsVM()
                {
                    UserID = Encription.Instance.StringDecrypt(item.UserID),
                    SwitchInstrumentID = Encription.Instance.StringDecrypt(item.SwitchInstrumentID),
                    Description = Encription.Instance.StringDecrypt(item.Description),
                    CBrand = Encription.Instance.StringDecrypt(item.CBrand),
                    CExpirationMonth = Encription.Instance.StringDecrypt(item.CExpirationMonth),
                    CExpirationYear = Encription.Instance.StringDecrypt(item.CExpirationYear),
                    CLastFourDigits = Encription.Instance.StringDecrypt(item.CLastFourDigits)
                };
                returnModel.Add(decryptedModel);
            }

            // Replaces the list instead of merging into it, so this holds exactly the methods of
            // the last reply.
            PaymentMethods = returnModel;
        }

        #endregion

    }
}
