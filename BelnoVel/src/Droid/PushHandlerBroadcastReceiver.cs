/*
 * Receives GCM intents through the receiver's two intent filters and passes them to
 * PushHandlerService, which GcmServiceBase calls back on registration and on each message.
 * Registration hands the device's id to the notification hub; each message becomes a notification
 * whose tap opens MainActivity with four routing extras copied from the push and whose text is the
 * push's "message" extra.
 */
using Android.App;
using Android.Content;
using Gcm.Client;
using Microsoft.WindowsAzure.MobileServices;
using BelnoVel.Classes;

namespace BelnoVel.Droid
{
    /// <summary>
    /// The app's GCM broadcast receiver; senderIDs are the GCM projects the app registers with.
    /// </summary>
    [BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
    [IntentFilter(new string[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new string[] { "com.belnovel.droid" })]
    [IntentFilter(new string[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new string[] { "com.belnovel.droid" })]
    public class PushHandlerBroadcastReceiver : GcmBroadcastReceiverBase<PushHandlerService>
    {
        // Passed to GcmServiceBase by PushHandlerService's constructor, so the receiver and the
        // service use the same ids.
        public static string[] senderIDs = new string[] { "318523411097" };
    }

    /// <summary>
    /// The GCM service: registers the device's id with the notification hub and turns each push
    /// message into a notification that opens MainActivity with the message's routing extras.
    /// </summary>
    [Service]
    public class PushHandlerService : GcmServiceBase
    {
        public PushHandlerService() : base(PushHandlerBroadcastReceiver.senderIDs)
        {
        }

        protected override void OnRegistered(Context context, string registrationId)
        {
            // The registration id GCM issues is given to the hub through the client that
            // HubNotificationManager shares.
            HubNotificationManager.DefaultManager.CurrentClient.GetPush().RegisterAsync(registrationId);
        }

        protected override void OnMessage(Context context, Intent intent)
        {
            var Extras = intent.Extras;
            var MainIntent = new Intent(context, typeof(MainActivity));
            // ClearTop brings an already open MainActivity to the top of its task instead of
            // stacking a new one over it.
            MainIntent.AddFlags(ActivityFlags.ClearTop);
            // Only these four extras reach MainActivity; a key the push lacks is copied as null.
            foreach (string Key in new string[] { "TargetPage", "ServicePageType", "Email", "BookingID" })
            {
                MainIntent.PutExtra(Key, Extras.GetString(Key));
            }
            var PIntent = PendingIntent.GetActivity(context, 0, MainIntent, PendingIntentFlags.OneShot);
            var Notification = new Notification.Builder(context)
                .SetSmallIcon(Resource.Drawable.ElriroIconWhite50)
                .SetContentTitle(ZalraNor.Global.NotificationTitle)
                .SetContentText(Extras.GetString("message"))
                .SetAutoCancel(true)
                .SetContentIntent(PIntent)
                .Build();
            var Manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            // With the fixed id 1, each new message replaces the notification shown before it
            // instead of adding another.
            Manager.Notify(1, Notification);
        }

        protected override void OnUnRegistered(Context context, string registrationId)
        {
        }

        protected override void OnError(Context context, string errorId)
        {
        }
    }
}
