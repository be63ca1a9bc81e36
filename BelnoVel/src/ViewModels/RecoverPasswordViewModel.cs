/*
 * Requests a password reset for an email. The constructor encrypts the email and the user type
 * before RecoverPassword sends them. Recovered is copied from the reply as given, while
 * ErrorMessage is decrypted only when it is non-blank.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BelnoVel.Classes;
using static BelnoVel.Classes.EmunsWhiteList;

namespace BelnoVel.ViewModels
{
    public class RecoverPasswordViewModel
    {
        public string Email { get; set; }
        public string ErrorMessage { get; set; }
        public bool Recovered { get; set; }
        public string UserType { get; set; }

        public RecoverPasswordViewModel()
        {
        }

 
        public RecoverPasswordViewModel(string InputEmail, string UserType)
        {
            Email = Encription.Instance.StringEncrypt(InputEmail);

            this.UserType = Encription.Instance.StringEncrypt(UserType);
            
        }


        public async Task RecoverPassword()
        {

            string JsonVMObj = JsonConvert.SerializeObject(this);

            // Unlike the other view models, this awaits the call directly instead of blocking on
            // Wait. An exception from the call propagates to the caller.
            string JsonResponse = await WCFRESTService.Instance.WCFRESTServiceCall("POST", "PasswordRecovery", JsonVMObj);

            RecoverPasswordViewModel ResponseModel = JsonConvert.DeserializeObject<RecoverPasswordViewModel>(JsonResponse);
            ErrorMessage = ResponseModel.ErrorMessage;
            Recovered = ResponseModel.Recovered;

            // A blank or null ErrorMessage is kept exactly as received.
            if (!String.IsNullOrWhiteSpace(ResponseModel.ErrorMessage))
            {


                this.ErrorMessage = Encription.Instance.StringDecrypt(ResponseModel.ErrorMessage);
            }
            
        }

    }
}
