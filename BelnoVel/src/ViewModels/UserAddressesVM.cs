/*
 * Loads and saves a user's addresses through the remote service. IDs pass through
 * Encription.Instance.StringEncrypt before they are sent, and every address field in a reply
 * passes through StringDecrypt. ManageAccountGetUserAddress expects a reply object holding a
 * UserAddresses list, while ManageAccountUpdateUserAddresses expects a bare list. Each hands its
 * reply to the matching Decrypt overload, which rebuilds UserAddresses from new instances. Both
 * calls block the calling thread until the service replies.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelnoVel.Classes;
using Newtonsoft.Json;
using Android.Util;

namespace BelnoVel.ViewModels
{
    public class UserAddressesVM
    {
        public string UserID { get; set; }
        public string UserAddressID { get; set; }
        public string AddressName { get; set; }
        public string StreetAddress { get; set; }
        public string AptNumber { get; set; }
        public string City { get; set; }
        public string MobileNumber { get; set; }
        public string Deleted { get; set; }

        /// <summary>
        /// Holds the decoded list after either call; it is replaced as a whole, never appended to.
        /// </summary>
        public List<UserAddressesVM> UserAddresses { get; set; }


        public UserAddressesVM() { }

        /// <summary>
        /// Sets only UserID, from the email. The other fields stay null and are serialized as null.
        /// </summary>
        public UserAddressesVM(string Email)
        {
            UserID = Encription.Instance.StringEncrypt(Email);
        }

        /// <summary>
        /// Both IDs are stored only in their StringEncrypt form; the values passed in are not kept.
        /// </summary>
        public UserAddressesVM(string UserID, string UserAddressID)
        {
            this.UserAddressID = Encription.Instance.StringEncrypt(UserAddressID);
            this.UserID = Encription.Instance.StringEncrypt(UserID);
        }

        public void ManageAccountGetUserAddress ()
        {
            // Serializes the whole instance, including any UserAddresses list loaded by an earlier
            // call.
            string JsonVMObj = JsonConvert.SerializeObject(this);

            var JsonResponse = Task.Run<string>(() =>
            {
                return WCFRESTService.Instance.WCFRESTServiceCall("POST", "ManageAccountGetUserAddresses", JsonVMObj);
            });
            JsonResponse.Wait();

            if (JsonResponse != null)
            {
                UserAddressesVM ResponseModel = JsonConvert.DeserializeObject<UserAddressesVM>(JsonResponse.Result);

                //From Encrypt to Decrypt
                Decrypt(ResponseModel);
            }
        }

        public void ManageAccountUpdateUserAddresses()
        {
            // Sends the current fields as the update. The reply is a plain JSON array of
            // addresses, not a wrapper object, so the list overload of Decrypt is used.
            string JsonVMObj = JsonConvert.SerializeObject(this);

            var JsonResponse = Task.Run<string>(() =>
            {
                return WCFRESTService.Instance.WCFRESTServiceCall("POST", "ManageAccountUpdateUserAddresses", JsonVMObj);
            });
            JsonResponse.Wait();

            if (JsonResponse != null)
            {
                List<UserAddressesVM> ResponseModel = JsonConvert.DeserializeObject<List<UserAddressesVM>>(JsonResponse.Result);

                Decrypt(ResponseModel);
            }
        }

        public void Decrypt(UserAddressesVM ResponseModel)
        {
            List<UserAddressesVM> userResponse = new List<UserAddressesVM>();
            // Each entry's fields are decoded into a new instance, and the reply objects are left
            // unchanged. A null UserAddresses in the reply throws NullReferenceException, and an
            // empty list leaves UserAddresses empty.
            foreach (UserAddressesVM entity in ResponseModel.UserAddresses)
            {
                UserAddressesVM userAddressEntity = new UserAddressesVM
                {
                    UserID = Encription.Instance.StringDecrypt(entity.UserID),
                    UserAddressID = Encription.Instance.StringDecrypt(entity.UserAddressID),
                    AddressName = Encription.Instance.StringDecrypt(entity.AddressName),
                    AptNumber = Encription.Instance.StringDecrypt(entity.AptNumber),
                    City = Encription.Instance.StringDecrypt(entity.City),
                    MobileNumber = Encription.Instance.StringDecrypt(entity.MobileNumber),
                    StreetAddress = Encription.Instance.StringDecrypt(entity.StreetAddress),
                    Deleted = Encription.Instance.StringDecrypt(entity.Deleted)
                };

                userResponse.Add(userAddressEntity);
            }

            UserAddresses = userResponse;
        }

        public void Decrypt(List<UserAddressesVM> ResponseModel)
        {
            List<UserAddressesVM> userResponse = new List<UserAddressesVM>();
            // Decodes the same way as the overload above, for a reply that is the list itself. A
            // null list throws NullReferenceException.
            foreach (UserAddressesVM entity in ResponseModel)
            {
                UserAddressesVM userAddressEntity = new UserAddressesVM
                {
                    UserID = Encription.Instance.StringDecrypt(entity.UserID),
                    UserAddressID = Encription.Instance.StringDecrypt(entity.UserAddressID),
                    AddressName = Encription.Instance.StringDecrypt(entity.AddressName),
                    AptNumber = Encription.Instance.StringDecrypt(entity.AptNumber),
                    City = Encription.Instance.StringDecrypt(entity.City),
                    MobileNumber = Encription.Instance.StringDecrypt(entity.MobileNumber),
                    StreetAddress = Encription.Instance.StringDecrypt(entity.StreetAddress),
                    Deleted = Encription.Instance.StringDecrypt(entity.Deleted)
                };

                userResponse.Add(userAddressEntity);
            }

            UserAddresses = userResponse;
        }
    }
}
