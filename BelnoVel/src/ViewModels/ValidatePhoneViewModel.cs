/*
 * Runs a two-step phone check against the remote service. SendSMSToValidatePhoneNumber posts the
 * model to ValidatePhoneNumber and returns the reply as an int. ValidateConfirmationCode posts the
 * same fields, ConfirmationCode included, to ValidateConfirmationCode and returns the reply as a
 * bool.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using BelnoVel.Classes;
using System;

namespace BelnoVel.ViewModels
{
    public class ValidatePhoneViewModel
    {
        public string Email { get; set; }
        public string CountryCode { get; set; }
        public string PhoneNumber { get; set; }
        public string ConfirmationCode { get; set; }

        public ValidatePhoneViewModel()
        { }

        public async Task<int> SendSMSToValidatePhoneNumber()
        {
            // Both calls serialize the whole instance, so all four properties are sent each time.
            string ValidatePhoneModelVM = JsonConvert.SerializeObject(this);

            string JsonResponse;
            try
            {
                JsonResponse = await WCFRESTService.Instance.WCFRESTServiceCall("POST", "ValidatePhoneNumber", ValidatePhoneModelVM);
            }
            catch (Exception)
            {
                throw;
            }

            // A reply that is not a JSON integer makes DeserializeObject throw, and failures of
            // the call itself propagate to the caller.
            return JsonConvert.DeserializeObject<int>(JsonResponse);
        }

        public async Task<bool> ValidateConfirmationCode()
        {
            string ValidatePhoneModelVM = JsonConvert.SerializeObject(this);

            string JsonResponse;
            try
            {
                JsonResponse = await WCFRESTService.Instance.WCFRESTServiceCall("POST", "ValidateConfirmationCode", ValidatePhoneModelVM);
            }
            catch (Exception)
            {
                throw;
            }

            // A reply that is not a JSON boolean makes DeserializeObject throw.
            return JsonConvert.DeserializeObject<bool>(JsonResponse);
        }
    }
}
