/*
 * Sends a user's social-network profile to the REST service to create an account, using either the
 * FB set or the GPlus set of fields. Each non-default constructor passes every value it stores
 * through Encription.Instance.StringEncrypt, so the object already holds ciphertext when
 * CreateClientSocialNetworkAccount serializes the whole instance and posts it to
 * CreateSocialNetworkAccount. The reply is read into a second instance. Its error text and member
 * name are decrypted and copied back here along with the success flag.
 */
using Newtonsoft;
using Newtonsoft.Json;
using System.Threading.Tasks;
using BelnoVel.Classes;

namespace BelnoVel.ViewModels
{
    public class AccountEditMobileSocialNetworkVM
    {
        //Common
        public string UserID { get; set; }
        /// <summary>
        /// Success, ErrorMessage and MemberErrorName are filled only from the reply. After that the
        /// two strings hold decrypted text, while the profile fields keep their encrypted values.
        /// </summary>
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public string MemberErrorName { get; set; }
        public string Provider { get; set; }
        //FB
        public string FBId { get; set; }
        public string FBBirthday { get; set; }
        public string FBFirstName { get; set; }
        public string FBGender { get; set; }
        public string FBLastName { get; set; }
        public string FBLastUpdate { get; set; }
        public string FBLink { get; set; }
        public string FBLocale { get; set; }
        public string FBPicture { get; set; }
        public string FBTimezone { get; set; }
        public string FBVerified { get; set; }
        public string FBLocation { get; set; }
        public string FBAgeRange { get; set; }
        public string FBEmail { get; set; }

        //GPLUS
        public string GPlusName { get; set; }
        public string GPlusGivenName { get; set; }
        public string GPlusFamilyName { get; set; }
        public string GPlusLocale { get; set; }
        public string GPlusPicture { get; set; }
        public string GPlusEmailVerified { get; set; }
        public string GPlusEmail { get; set; }

        /// <summary>
        /// JsonConvert uses this constructor when reading the reply, so the reply's values are kept
        /// as received instead of being encrypted again.
        /// </summary>
        public AccountEditMobileSocialNetworkVM() { }

        /// <summary>
        /// Every argument is encrypted before it is stored, and the GPlus properties stay null, so
        /// the serialized request carries them as null.
        /// </summary>
        public AccountEditMobileSocialNetworkVM(string UserID, string FBId, string FBBirthday, string FBFirstName, string FBLastName, string FBGender, string FBLastUpdate, string FBLink, string FBLocale, string FBPicture, string FBTimezone, string FBVerified, string FBLocation, string FBAgeRange, string FBEmail, string Provider)
        {
            this.UserID = Encription.Instance.StringEncrypt(UserID);
            this.FBId = Encription.Instance.StringEncrypt(FBId);
            this.FBBirthday = Encription.Instance.StringEncrypt(FBBirthday);
            this.FBFirstName = Encription.Instance.StringEncrypt(FBFirstName);
            this.FBLastName = Encription.Instance.StringEncrypt(FBLastName);
            this.FBGender = Encription.Instance.StringEncrypt(FBGender);
            this.FBLastUpdate = Encription.Instance.StringEncrypt(FBLastUpdate);
            this.FBLink = Encription.Instance.StringEncrypt(FBLink);
            this.FBLocale = Encription.Instance.StringEncrypt(FBLocale);
            this.FBLink = Encription.Instance.StringEncrypt(FBLink);
            this.FBPicture = Encription.Instance.StringEncrypt(FBPicture);
            this.FBTimezone = Encription.Instance.StringEncrypt(FBTimezone);
            this.FBVerified = Encription.Instance.StringEncrypt(FBVerified);
            this.FBLocation = Encription.Instance.StringEncrypt(FBLocation);
            this.FBAgeRange = Encription.Instance.StringEncrypt(FBAgeRange);
            this.FBEmail = Encription.Instance.StringEncrypt(FBEmail);
            this.Provider = Encription.Instance.StringEncrypt(Provider);
        }

        /// <summary>
        /// Provider comes before GPlusEmail here but last in the FB overload. Both are strings, so
        /// swapped arguments still compile and are sent under the wrong property.
        /// </summary>
        public AccountEditMobileSocialNetworkVM(string UserID, string GPlusName, string GPlusGivenName, string GPlusFamilyName, string GPlusLocale, string GPlusPicture, string GPlusEmailVerified, string Provider, string GPlusEmail)
        {
            this.UserID = Encription.Instance.StringEncrypt(UserID);
            this.GPlusEmailVerified = Encription.Instance.StringEncrypt(GPlusEmailVerified);
            this.GPlusFamilyName = Encription.Instance.StringEncrypt(GPlusFamilyName);
            this.GPlusGivenName = Encription.Instance.StringEncrypt(GPlusGivenName);
            this.GPlusLocale = Encription.Instance.StringEncrypt(GPlusLocale);
            this.GPlusName = Encription.Instance.StringEncrypt(GPlusName);
            this.GPlusPicture = Encription.Instance.StringEncrypt(GPlusPicture);
            this.GPlusEmail = Encription.Instance.StringEncrypt(GPlusEmail);            
            this.Provider = Encription.Instance.StringEncrypt(Provider);
        }       

        /// <summary>
        /// The call runs on the thread pool and Wait blocks the caller until the reply string is
        /// ready. A failed call is not caught here and surfaces from Wait as an AggregateException.
        /// </summary>
        public void CreateClientSocialNetworkAccount()
        {
            string JsonVMObj = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            Task<string> CreateSocialNetworkAccountMethod = Task.Run<string>(() => { return BelnoVel.Classes.WCFRESTService.Instance.WCFRESTServiceCall("POST", "CreateSocialNetworkAccount", JsonVMObj); });
            CreateSocialNetworkAccountMethod.Wait();

            if (CreateSocialNetworkAccountMethod != null)
            {
                // The reply has the same JSON shape as this class, so the same type is used to
                // read it.
                AccountEditMobileSocialNetworkVM ResultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<AccountEditMobileSocialNetworkVM>(CreateSocialNetworkAccountMethod.Result);

                this.ErrorMessage = Classes.Encription.Instance.StringDecrypt(ResultModel.ErrorMessage);
                this.MemberErrorName = Classes.Encription.Instance.StringDecrypt(ResultModel.MemberErrorName);
                this.Success = ResultModel.Success;
            }
        }

    }
}
