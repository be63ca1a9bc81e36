/*
 * Holds feedback fields that encrypt themselves as they are assigned. Every setter except
 * UserEmail stores StringEncrypt of the value, and the getters return that encrypted form.
 * Serializing the object therefore sends encrypted text. SetFeedback and SetScheduleSOS post the
 * same object to two different operations and return the service's boolean reply.
 */
using Newtonsoft.Json;
using System.Threading.Tasks;
using BelnoVel.Classes;

namespace BelnoVel.ViewModels
{
    public class FeedbackVM
    {
        #region VARIABLES

        /// <summary>
        /// Stored as given, unlike the other four fields.
        /// </summary>
        private string userEmail;
        private string text;
        private string phoneModel;
        private string oSVersion;
        private string factory;

        #endregion

        #region GETTERS SETTERS

        public string Text
        {
            get { return text; }
            // The getter returns ciphertext, so assigning Text back to itself would encrypt the
            // value a second time.
            set { text = Encription.Instance.StringEncrypt(value); }
        }

        public string UserEmail
        {
            get { return userEmail; }
            set { userEmail = value; }
        }

        public string PhoneModel
        {
            get { return phoneModel; }
            set { phoneModel = Encription.Instance.StringEncrypt(value); }
        }

        public string OSVersion
        {
            get { return oSVersion; }
            set { oSVersion = Encription.Instance.StringEncrypt(value); }
        }

        public string Factory
        {
            get { return factory; }
            set { factory = Encription.Instance.StringEncrypt(value); }
        }

        #endregion

        public bool SetFeedback()
        {
            // Serialization reads the getters, so the body carries the encrypted values plus
            // UserEmail as it was set.
            string JsonVMObj = JsonConvert.SerializeObject(this);

            var JsonResponse = Task.Run(() => WCFRESTService.Instance.WCFRESTServiceCall("POST", "SendFeedback", JsonVMObj));
            bool returnValue = false;
            JsonResponse.Wait();

            if (JsonResponse != null)
            {
                // The reply body must be a JSON boolean. The result is false only if the service
                // says so.
                returnValue = JsonConvert.DeserializeObject<bool>(JsonResponse.Result);

            }
            return returnValue;
        }

        public bool SetScheduleSOS()
        {
            // Sends the same payload as SetFeedback, to a different operation.
            string JsonVMObj = JsonConvert.SerializeObject(this);

            var JsonResponse = Task.Run(() => WCFRESTService.Instance.WCFRESTServiceCall("POST", "SendScheduleSOS", JsonVMObj));
            bool returnValue = false;
            JsonResponse.Wait();

            if (JsonResponse != null)
            {
                returnValue = JsonConvert.DeserializeObject<bool>(JsonResponse.Result);

            }
            return returnValue;
        }

    }


}
