/*
 * Creates one MobileServiceClient for AppSettings.ApplicationHubURL in the static initializer and
 * hands it out through DefaultManager.CurrentClient, so PushHandlerService registers devices
 * through this shared client.
 */
using Microsoft.WindowsAzure.MobileServices;
using ZalraNor;

namespace BelnoVel.Classes
{
    /// <summary>
    /// Holds the one mobile service client of the app's notification hub.
    /// </summary>
    public class HubNotificationManager
    {
        /// <summary>
        /// Built eagerly with the class, so every caller of DefaultManager gets the same instance
        /// and client.
        /// </summary>
        private static HubNotificationManager defaultInstance = new HubNotificationManager();

        private MobileServiceClient client;

        private HubNotificationManager()
        {
            client = new MobileServiceClient(AppSettings.ApplicationHubURL);
        }

        public static HubNotificationManager DefaultManager
        {
            get { return defaultInstance; }
        }

        public MobileServiceClient CurrentClient
        {
            get { return client; }
        }
    }
}
