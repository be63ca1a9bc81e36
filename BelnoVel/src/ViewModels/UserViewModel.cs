/*
 * Registers the current Android device for a user with the remote service. UpdateUsersDevices
 * reads the device serial and the platform, posts them with the registration ID, user type, email,
 * tags and installation ID to UpdateDeviceIdentification, and stores the boolean reply in
 * SuccessfulUpdateUserDeviceRegistrationId.
 */
using Android.OS;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalraNor;
using BelnoVel.Classes;
using BelnoVel.ViewModels;

namespace BelnoVel.ViewModels
{
    public class UserViewModel
    {
        public long UserId { get; set; }
        public string Email { get; set; }
        public string ClientUserName { get; set; }
        public EmunsWhiteList.EntityUserType EntityUserType { get; set; }
        public string DeviceRegistrationId { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string Tags { get; set; }
        public string Platform { get; set; }
        public bool SuccessfulUpdateUserDeviceRegistrationId {get;set;}
        public string ClientInstallationID { get; set; }

        public UserViewModel() { }

        /// <summary>
        /// Update Users devices
        /// </summary>
        /// <param name="DeviceRegistrationId">User device registration</param>
        /// <param name="EntityUserType">User Type</param>
        /// <param name="Email">User Email</param>
        /// <param name="Tags">Tags</param>
        public async Task UpdateUsersDevices(string DeviceRegistrationId, EmunsWhiteList.EntityUserType EntityUserType, string Email, string Tags, string ClientInstallationID)
        {
            // The serial and platform are kept on this instance as well as sent.
            DeviceSerialNumber = Build.Serial;
            Platform = AppSettings.PlatformANDROID;   

            // The other fields come from the parameters, not from this instance, so UserId,
            // ClientUserName and the instance's own DeviceRegistrationId are not sent.
            // EntityUserType is written as its enum number.
            var model = new
            {
                DeviceRegistrationId = DeviceRegistrationId,
                EntityUserType = EntityUserType,
                Email = Email,
                DeviceSerialNumber = DeviceSerialNumber,
                Tags = Tags,
                Platform = Platform,
                ClientInstallationID = ClientInstallationID
            };

            string JsonVMObj = JsonConvert.SerializeObject(model);

            var JsonResponse = Task.Run<string>(() =>
            {
                return WCFRESTService.Instance.WCFRESTServiceCall("POST", "UpdateDeviceIdentification", JsonVMObj);
            });
            // Awaiting does not block the caller, and once the task has finished, reading Result
            // returns at once.
            await JsonResponse;

            if (JsonResponse != null)
            {
                SuccessfulUpdateUserDeviceRegistrationId = JsonConvert.DeserializeObject<bool>(JsonResponse.Result);
            }
        }
    }
}
