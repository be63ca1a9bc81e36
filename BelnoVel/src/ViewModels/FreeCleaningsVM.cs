/*
 * Loads referral credit values. Its setters run every incoming value through StringDecrypt. JSON
 * deserialization assigns properties through those setters, so the object returned by
 * GetReferralValues already holds plain text. Any value assigned in code must therefore be in
 * encrypted form.
 */
using Newtonsoft.Json;
using System.Threading.Tasks;


using BelnoVel.Classes;

namespace BelnoVel.ViewModels
{
    public class FreeCleaningsVM
    {
        #region VARIABLES

        private string referalCreditValue;
        private string friendCreditValue;
        private string currency;
        private string referalCode;

        #endregion

        #region GETTERS SETTERS
        public string ReferalCreditValue
        {
            get { return referalCreditValue; }
            // Assigning a plain value here would pass it through StringDecrypt as well, so only
            // encrypted input belongs in these setters.
            set { referalCreditValue = Encription.Instance.StringDecrypt(value); }
        }

        public string FriendCreditValue
        {
            get { return friendCreditValue; }
            set { friendCreditValue = Encription.Instance.StringDecrypt(value); }
        }

        public string Currency
        {
            get { return currency; }
            set { currency = Encription.Instance.StringDecrypt(value); }
        }

        public string ReferalCode
        {
            get { return referalCode; }
            set { referalCode = Encription.Instance.StringDecrypt(value); }
        }

        #endregion

        /// <summary>
        /// Load the referral Values
        /// </summary>
        public FreeCleaningsVM GetReferralValues(string UserEmail)
        {
            // The request is built only from the argument, as a JSON string. This instance's
            // fields play no part.
            var JsonVMObj = JsonConvert.SerializeObject(UserEmail);

            var JsonResponse = Task.Run(() => WCFRESTService.Instance.WCFRESTServiceCall("POST", "GetReferralValues", JsonVMObj));
            // This default object is replaced by the deserialized reply once the call completes.
            FreeCleaningsVM returnObject = new FreeCleaningsVM();
            JsonResponse.Wait();
            if (JsonResponse != null)
            {
                returnObject = JsonConvert.DeserializeObject<FreeCleaningsVM>(JsonResponse.Result);
            }

            return returnObject;
        }
    }
}
