/*
 * Holds a user's account details for the account screens and exchanges them, mostly encrypted,
 * with the REST service. A request object is built through the constructors or by setting
 * properties. A method then serializes either an email or the whole instance, posts it to a named
 * service operation, reads the reply into a second instance, and copies fields back through
 * Decrypt, DecryptUser or DecryptUserCredits, each covering a different subset. Some of these
 * methods await the call, others block on it with Wait. Col is the key and value pair of
 * HourlyAvailability, and fnDownloadString fetches a URL as text.
 */
namespace BelnoVel.ViewModels
{
    using Classes;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;

    public class AccountEditMobileVM
    {
        #region Properties
        public long UID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string MobileNumber { get; set; }

        /// <summary>
        /// Decrypt copies Credits as received, but DecryptUser and DecryptUserCredits decrypt it,
        /// so its form depends on which reload ran last.
        /// </summary>
        public string Credits { get; set; }

        public string CurrentPassword { get; set; }

        public string NewPassword { get; set; }

        public string RepeatNewPassword { get; set; }

        public string CurrencyCode { get; set; }
        public bool ChangedEmail { get; set; }
        public string CompanyAddress { get; set; }
        public List<string> ZoneAvailability { get; set; }
        public List<Col> HourlyAvailability { get; set; }
        public bool UpdatePasswordSuccessfully { get; set; }
        public string ReferralCode { get; set; }
        public bool UsedReferral { get; set; }
        public List<UserAddressesVM> UserAddresses { get; set; }
        public List<PaymentMethodsVM> PaymentMethods { get; set; }
        public bool AllowedNotifications { get; set; }

        #endregion
        public string MemberErrorName { get; set; }
        public string ErrorMessage { get; set; }

        public bool Success { get; set; }
        public string ProfilePicture { get; set; }
        public string UploadProfilePicture { get; set; }
        public string VatNumber { get; set; }

        #region ViewConstructors
        /// <summary>
        /// Constructor to create model to load page content.
        /// </summary>
        public AccountEditMobileVM()
        {
        }

        /// <summary>
        /// Despite the parameter name, this overload encrypts the value, so it takes a plain
        /// address. The two overloads below store EncodedEmail unchanged.
        /// </summary>
        public AccountEditMobileVM(string EncodedEmail)
        {
            this.Email = Encription.Instance.StringEncrypt(EncodedEmail);
        }

        /// <summary>
        /// EncodedEmail is stored as given, while NewPassword is encrypted.
        /// </summary>
        public AccountEditMobileVM(string EncodedEmail, string NewPassword)
        {
            this.Email = EncodedEmail;
            this.NewPassword = Encription.Instance.StringEncrypt(NewPassword);
        }

        /// <summary>
        /// UploadProfilePicture is stored without encryption. The bool parameter gives this
        /// overload a signature distinct from the (string, string) one.
        /// </summary>
        public AccountEditMobileVM(string EncodedEmail, string UploadProfilePicture, bool Upload)
        {
            this.Email = EncodedEmail;
            this.UploadProfilePicture = UploadProfilePicture;
        }

        /// <summary>
        /// Builds a new-account request with every value encrypted. RepeatNewPassword is filled
        /// from the same NewPassword so the pair always matches, and MobileNumber gets a fixed
        /// encrypted value.
        /// </summary>
        public AccountEditMobileVM(string FName, string LName, string Email, string NewPassword)
        {
            this.FirstName = Encription.Instance.StringEncrypt(FName);
            this.LastName = Encription.Instance.StringEncrypt(LName);
            this.Email = Encription.Instance.StringEncrypt(Email);
            this.NewPassword = Encription.Instance.StringEncrypt(NewPassword);
            this.RepeatNewPassword = Encription.Instance.StringEncrypt(NewPassword);
            this.MobileNumber = Encription.Instance.StringEncrypt("999999999");
        }
        #endregion

        #region Methods

        /// <summary>
        /// Reload used after ManageAccount and ManageAccountUpdate. Most text fields are decrypted
        /// from the reply, and each ZoneAvailability entry is decrypted in order into a new list. A
        /// null list in the reply makes Count() throw.
        /// </summary>
        public void Decrypt(AccountEditMobileVM ResponseModel)
        {
            //Basic information
            this.FirstName = Encription.Instance.StringDecrypt(ResponseModel.FirstName);
            this.LastName = Encription.Instance.StringDecrypt(ResponseModel.LastName);
            this.Email = Encription.Instance.StringDecrypt(ResponseModel.Email);
            this.MobileNumber = Encription.Instance.StringDecrypt(ResponseModel.MobileNumber);
            this.CurrentPassword = Encription.Instance.StringDecrypt(ResponseModel.CurrentPassword);

            this.CurrencyCode = Encription.Instance.StringDecrypt(ResponseModel.CurrencyCode);

            this.CompanyAddress = Encription.Instance.StringDecrypt(ResponseModel.CompanyAddress);

            List<string> ZoneAv = new List<string>();
            for (int i = 0; i < ResponseModel.ZoneAvailability.Count(); i++)
            {
                ZoneAv.Add(Encription.Instance.StringDecrypt(ResponseModel.ZoneAvailability[i]));
            }
            this.ZoneAvailability = ZoneAv;

            List<Col> HourlyAvailability = new List<Col>();
            for (int i = 0; i < ResponseModel.HourlyAvailability.Count(); i++)
            {
                // New Col objects are built so that Key stays as received and only Value is
                // decrypted.
                HourlyAvailability.Add(new Col { Key = ResponseModel.HourlyAvailability[i].Key, Value = Encription.Instance.StringDecrypt(ResponseModel.HourlyAvailability[i].Value) });
            }
            this.HourlyAvailability = HourlyAvailability;
            this.Credits = ResponseModel.Credits;



        }

        /// <summary>
        /// The email is serialized as a JSON string and sent as given, with no encryption here. The
        /// awaited reply is loaded through Decrypt.
        /// </summary>
        public async Task BindPageContent(string EncodedEmail)
        {
            string Parameters = Newtonsoft.Json.JsonConvert.SerializeObject(EncodedEmail);
            AccountEditMobileVM ResponseModel = JsonConvert.DeserializeObject<AccountEditMobileVM>(await Classes.WCFRESTService.Instance.WCFRESTServiceCall("POST", "ManageAccount", Parameters));

            this.Decrypt(ResponseModel);
        }

        /// <summary>
        /// Posts the whole instance, password fields included, and reloads it through Decrypt, so
        /// both availability lists are replaced by the server's decrypted values.
        /// </summary>
        public async Task ManageAccountUpdate()
        {
            string Parameters = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            AccountEditMobileVM ResponseModel = JsonConvert.DeserializeObject<AccountEditMobileVM>(await Classes.WCFRESTService.Instance.WCFRESTServiceCall("POST", "ManageAccountUpdate", Parameters));
            this.Decrypt(ResponseModel);
        }

        /// <summary>
        /// These three update calls differ only in the operation name. Each posts the whole
        /// instance and reloads it through DecryptUser, which leaves the availability lists and
        /// CompanyAddress as they were.
        /// </summary>
        public async Task ManageAccountUserUpdateAlowedNotifications()
        {
            string Parameters = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            AccountEditMobileVM ResponseModel = JsonConvert.DeserializeObject<AccountEditMobileVM>(await Classes.WCFRESTService.Instance.WCFRESTServiceCall("POST", "ManageAccountUserUpdateAlowedNotifications", Parameters));
            this.DecryptUser(ResponseModel);
        }

        public async Task ManageAccountUserUpdate()
        {
            string Parameters = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            AccountEditMobileVM ResponseModel = JsonConvert.DeserializeObject<AccountEditMobileVM>(await Classes.WCFRESTService.Instance.WCFRESTServiceCall("POST", "ManageAccountUpdateUser", Parameters));
            this.DecryptUser(ResponseModel);
        }

        public async Task ManageAccountUpdateProfilePhoto()
        {
            string Parameters = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            AccountEditMobileVM ResponseModel = JsonConvert.DeserializeObject<AccountEditMobileVM>(await Classes.WCFRESTService.Instance.WCFRESTServiceCall("POST", "ManageAccountUpdateProfilePhoto", Parameters));
            this.DecryptUser(ResponseModel);
        }

        /// <summary>
        /// Reload used by BindUserCredits. It decrypts the contact fields, Credits and
        /// ProfilePicture, but unlike DecryptUser it leaves CurrencyCode, ReferralCode and both
        /// flags untouched.
        /// </summary>
        public void DecryptUserCredits(AccountEditMobileVM ResponseModel)
        {
            this.FirstName = Encription.Instance.StringDecrypt(ResponseModel.FirstName);
            this.LastName = Encription.Instance.StringDecrypt(ResponseModel.LastName);
            this.Email = Encription.Instance.StringDecrypt(ResponseModel.Email);
            this.MobileNumber = Encription.Instance.StringDecrypt(ResponseModel.MobileNumber);
            this.Credits = Encription.Instance.StringDecrypt(ResponseModel.Credits);
            this.ProfilePicture = Encription.Instance.StringDecrypt(ResponseModel.ProfilePicture);
            // VatNumber is copied without decryption, and a null or empty value becomes
            // string.Empty.
            this.VatNumber = string.IsNullOrEmpty(ResponseModel.VatNumber) ? string.Empty : ResponseModel.VatNumber;
        }

        /// <summary>
        /// Fullest reload for the user screens. Besides the contact fields and ProfilePicture, it
        /// decrypts Credits, CurrencyCode and ReferralCode and copies the two flags as they are.
        /// </summary>
        public void DecryptUser(AccountEditMobileVM ResponseModel)
        {
            this.FirstName = Encription.Instance.StringDecrypt(ResponseModel.FirstName);
            this.LastName = Encription.Instance.StringDecrypt(ResponseModel.LastName);
            this.Email = Encription.Instance.StringDecrypt(ResponseModel.Email);
            this.MobileNumber = Encription.Instance.StringDecrypt(ResponseModel.MobileNumber);
            this.Credits = Encription.Instance.StringDecrypt(ResponseModel.Credits);
            this.CurrencyCode = Encription.Instance.StringDecrypt(ResponseModel.CurrencyCode);
            this.ReferralCode = Encription.Instance.StringDecrypt(ResponseModel.ReferralCode);
            this.UsedReferral = ResponseModel.UsedReferral;
            this.AllowedNotifications = ResponseModel.AllowedNotifications;
            this.ProfilePicture = Encription.Instance.StringDecrypt(ResponseModel.ProfilePicture);
            this.VatNumber = string.IsNullOrEmpty(ResponseModel.VatNumber) ? string.Empty : ResponseModel.VatNumber;

        }

        /// <summary>
        /// Runs the call on the thread pool and blocks on Wait until the reply string is ready, so
        /// a failure surfaces as an AggregateException. The reply is loaded through
        /// DecryptUserCredits.
        /// </summary>
        public void BindUserCredits(string EncodedEmail)
        {
            string Parameters = Newtonsoft.Json.JsonConvert.SerializeObject(EncodedEmail);
            Task<string> UserCreditsMethod = Task.Run<string>(() => { return Classes.WCFRESTService.Instance.WCFRESTServiceCall("POST", "ManageAccountUserCredits", Parameters); });
            UserCreditsMethod.Wait();
            if (UserCreditsMethod != null)
            {
                AccountEditMobileVM ResponseModel = Newtonsoft.Json.JsonConvert.DeserializeObject<AccountEditMobileVM>(UserCreditsMethod.Result);
                this.DecryptUserCredits(ResponseModel);
            }           
        }

        /// <summary>
        /// Same blocking pattern as BindUserCredits, but it posts to ManageAccountUser and reloads
        /// through DecryptUser.
        /// </summary>
        public void BindPageContentUser(string EncodedEmail)
        {
            string JsonVMObj = Newtonsoft.Json.JsonConvert.SerializeObject(EncodedEmail);
            Task<string> UserMethod = Task.Run<string>(() => { return Classes.WCFRESTService.Instance.WCFRESTServiceCall("POST", "ManageAccountUser", JsonVMObj); });
            UserMethod.Wait();
            if (UserMethod != null)
            {
                AccountEditMobileVM ResultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<AccountEditMobileVM>(UserMethod.Result);
                this.DecryptUser(ResultModel);
            }
        }

        /// <summary>
        /// Posts the whole instance and copies back only Success plus the decrypted ErrorMessage
        /// and MemberErrorName.
        /// </summary>
        public void CreateClientAccount()
        {
            string JsonVMObj = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            Task<string> CreateAccountMethod = Task.Run<string>(() => { return Classes.WCFRESTService.Instance.WCFRESTServiceCall("POST", "CreateAccount", JsonVMObj); });
            CreateAccountMethod.Wait();

            if (CreateAccountMethod != null)
            {
                AccountEditMobileVM ResultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<AccountEditMobileVM>(CreateAccountMethod.Result);

                this.ErrorMessage = Classes.Encription.Instance.StringDecrypt(ResultModel.ErrorMessage);
                this.MemberErrorName = Classes.Encription.Instance.StringDecrypt(ResultModel.MemberErrorName);
                this.Success = ResultModel.Success;
            }           
        }

        public bool ValidateNif(string NewVatNumber)
        {
            return Classes.UtilsMobile.ValidateNIF(NewVatNumber);
        }


        /// <summary>
        /// Returns the downloaded text, or the literal string "Exception" when the URI is null or
        /// malformed or the download fails, so callers detect failure by comparing with that text.
        /// The finally block disposes the WebClient on both paths.
        /// </summary>
        public async Task<string> fnDownloadString(string strUri)
        {
            System.Net.WebClient webclient = new System.Net.WebClient();

            try
            {
                return await webclient.DownloadStringTaskAsync(new Uri(strUri));
            }
            catch
            {
                return "Exception";
            }
            finally
            {
                if (webclient != null)
                {
                    webclient.Dispose();
                    webclient = null;
                }
            }
        }
        #endregion
    }



    /// <summary>
    /// Key and value pair for HourlyAvailability. Decrypt treats Key as plain text and Value as
    /// encrypted.
    /// </summary>
    public class Col
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
