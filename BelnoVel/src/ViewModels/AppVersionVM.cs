/*
 * Asks the REST service whether an update exists for the app version, platform and app kind held
 * in this instance. CheckAppVersion serializes the whole instance, posts it to GetAppVersion and
 * stores the reply in UpdateAvailable. A failed call is rethrown to the caller and leaves
 * UpdateAvailable unchanged.
 */
namespace BelnoVel.ViewModels
{
    using Newtonsoft.Json;
    using System;
    using System.Threading.Tasks;

    public class AppVersionVM
    {
        #region Propriedades

        public string VersionNumber { get; set; }
        public string VersionName { get; set; }
        public bool IsAndroid { get; set; }
        public bool IsClient { get; set; }
        public bool UpdateAvailable { get; set; }

        #endregion

        #region Construtores

        public AppVersionVM()
        {
        }

        public AppVersionVM(string VNumber, string VName, bool Android, bool Client)
        {
            this.VersionNumber = VNumber;
            this.VersionName = VName;
            this.IsAndroid = Android;
            this.IsClient = Client;
        }

        #endregion


        #region Methods

        public async Task CheckAppVersion()
        {
            string Parameters = JsonConvert.SerializeObject(this);
            string JsonResponse;
            try
            {
                JsonResponse = await Classes.WCFRESTService.Instance.WCFRESTServiceCall("POST", "GetAppVersion", Parameters);
            }
            catch (Exception)
            {
                throw;
            }

            // The reply is read as a JSON boolean and becomes UpdateAvailable directly. A null
            // reply string skips this step and keeps the previous value.
            if (JsonResponse != null)
            {
                bool ResponseModel = JsonConvert.DeserializeObject<bool>(JsonResponse);
                this.UpdateAvailable = ResponseModel;
            }

        }

        #endregion
    }
}
