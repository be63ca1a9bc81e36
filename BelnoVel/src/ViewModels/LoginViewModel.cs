/*
 * Logs a user in and records the service's answer on the same object. The constructors encrypt the
 * email and password, so serializing the object sends them encrypted, along with every other
 * public property, UserVM included. Authenticate and AuthenticateSocialNetwork copy the result
 * fields from the reply and decrypt the two error fields only when one of them is non-blank.
 * UpdateUsersIsDevices and BindUserModel rely on EntityUserType and ClientUserName, so they are
 * meant to run after a login call has filled them.
 */
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using ZalraNor;
using BelnoVel.Classes;
using static BelnoVel.Classes.EmunsWhiteList;

namespace BelnoVel.ViewModels
{
    public class LoginViewModel
    {
        /// <summary>
        /// Holds the encrypted form when set by either constructor that takes an email.
        /// </summary>
        public string Email { get; set; }
        public string Password { get; set; }
        public string ClientUserName { get; set; } 
        public string ErrorMessage { get; set; }
        public string MemberErrorName { get; set; }
        public EntityUserType EntityUserType { get; set; }

        public bool PhoneValidated { get; set; }

        /// <summary>
        /// Created by every constructor, so BindUserModel can assign into it without a null check.
        /// </summary>
        public UserViewModel UserVM { get; set; }

        public LoginViewModel()
        {
            UserVM = new UserViewModel();
        }

        public LoginViewModel(string EmailInput)
        {
            Email = Encription.Instance.StringEncrypt(EmailInput);
            UserVM = new UserViewModel();
        }

        public LoginViewModel(string EmailInput, string PasswordInput)
        {
            Email = Encription.Instance.StringEncrypt(EmailInput);
            Password = Encription.Instance.StringEncrypt(PasswordInput);

            UserVM = new UserViewModel();
        }

        public async Task Authenticate()
        {
            string JsonVMObj = JsonConvert.SerializeObject(this);

            string JsonResponse;
            try
            {
                // The catch block rethrows, so a failed call propagates out of Authenticate
                // unchanged.
                JsonResponse = await WCFRESTService.Instance.WCFRESTServiceCall("POST", "Login", JsonVMObj);
            }
            catch (System.Exception)
            {

                throw;
            }
          
            if (JsonResponse != null)
            {
                LoginViewModel ResponseModel = JsonConvert.DeserializeObject<LoginViewModel>(JsonResponse);
                ErrorMessage = ResponseModel.ErrorMessage;
                MemberErrorName = ResponseModel.MemberErrorName;
                ClientUserName = ResponseModel.ClientUserName;
                EntityUserType = ResponseModel.EntityUserType;
                PhoneValidated = ResponseModel.PhoneValidated;

                // The error fields are decrypted only when at least one of them is non-blank.
                // Otherwise they keep the values copied from the reply, and the other three fields
                // are never decrypted. For example, ErrorMessage "e" with MemberErrorName "" gives
                // a decrypted ErrorMessage and StringDecrypt("") for MemberErrorName.
                if (!String.IsNullOrWhiteSpace(ResponseModel.ErrorMessage) || !String.IsNullOrWhiteSpace(ResponseModel.MemberErrorName))
                {


                    this.ErrorMessage = Encription.Instance.StringDecrypt(ResponseModel.ErrorMessage);
                    this.MemberErrorName = Encription.Instance.StringDecrypt(ResponseModel.MemberErrorName);
                }
            }
            else
            {
                // Global.LoginValidationError is used when the reply is null.
                ErrorMessage = Global.LoginValidationError;
            }
        }


        public async Task AuthenticateSocialNetwork()
        {

            string JsonVMObj = JsonConvert.SerializeObject(this);

            string JsonResponse;
            try
            {
                JsonResponse = await WCFRESTService.Instance.WCFRESTServiceCall("POST", "LoginSocialNetwork", JsonVMObj);
            }
            catch (System.Exception)
            {

                throw;
            }
            // Unlike Authenticate, this line does not check whether the reply is null before
            // deserializing it.
            LoginViewModel ResponseModel = JsonConvert.DeserializeObject<LoginViewModel>(JsonResponse);
            ErrorMessage = ResponseModel.ErrorMessage;
            MemberErrorName = ResponseModel.MemberErrorName;
            ClientUserName = ResponseModel.ClientUserName;
            EntityUserType = ResponseModel.EntityUserType;
            PhoneValidated = ResponseModel.PhoneValidated;

            if (!String.IsNullOrWhiteSpace(ResponseModel.ErrorMessage) || !String.IsNullOrWhiteSpace(ResponseModel.MemberErrorName))
            {       
                    this.ErrorMessage = Encription.Instance.StringDecrypt(ResponseModel.ErrorMessage);
                    this.MemberErrorName = Encription.Instance.StringDecrypt(ResponseModel.MemberErrorName);
                }

        }

        public async Task UpdateUsersIsDevices()
        {

            // Replaces UserVM, which discards anything BindUserModel copied into the old instance.
            // Call BindUserModel after this method if the binding is needed.
            UserVM = new UserViewModel();

            MobileServiceClient client = new MobileServiceClient("http://mobile-backend.example");
            // Both installation ids are encrypted here. Email is passed as stored, which is
            // already encrypted when a constructor set it. EntityUserType is passed both as the
            // enum value and as its name.
            await UserVM.UpdateUsersDevices(Encription.Instance.StringEncrypt(client.InstallationId), EntityUserType, Email, EntityUserType.ToString(), Encription.Instance.StringEncrypt(HubNotificationManager.DefaultManager.CurrentClient.InstallationId));
        
        }


        public void BindUserModel()
        {
            // Copies Email in its stored, encrypted form.
            UserVM.Email = this.Email;
            UserVM.ClientUserName = this.ClientUserName;
            UserVM.EntityUserType = this.EntityUserType;

        }
    }
}
