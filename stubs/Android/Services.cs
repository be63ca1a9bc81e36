// Stand-in for Xamarin.Auth (OAuth2Authenticator), Gcm.Client (the GCM client component) and the
// Azure Mobile client (Microsoft.WindowsAzure.MobileServices: MobileServiceClient, Push).

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.StandIn;

namespace Xamarin.Auth
{
    /// <summary>Stands in for Xamarin.Auth.Authenticator: its UI is an activity that ends the sign-in.</summary>
    public abstract class Authenticator
    {
        /// <summary>Raised when the sign-in ends (IsAuthenticated false when it was cancelled).</summary>
        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        /// <summary>An Intent for the sign-in activity; start it to sign in.</summary>
        public Intent GetUI(Context context)
        {
            WebAuthenticatorActivity.Pending = this;
            return new Intent(context, typeof(WebAuthenticatorActivity));
        }

        /// <summary>Ends the sign-in as cancelled: raises Completed with no account.</summary>
        public virtual void OnCancelled() => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(null));
    }

    /// <summary>Stands in for Xamarin.Auth.OAuth2Authenticator (the web sign-in is not rebuilt: it ends cancelled).</summary>
    public class OAuth2Authenticator : Authenticator
    {
        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl) { }
    }

    /// <summary>Stands in for Xamarin.Auth.AuthenticatorCompletedEventArgs.</summary>
    public class AuthenticatorCompletedEventArgs(Account account) : EventArgs
    {
        public bool IsAuthenticated => Account != null;
        public Account Account => account;
    }

    /// <summary>Stands in for Xamarin.Auth.Account.</summary>
    public class Account
    {
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    /// <summary>Stands in for Xamarin.Auth's WebAuthenticatorActivity: finishes at once and ends the sign-in
    /// as cancelled.</summary>
    [Activity(Label = "Web Authenticator")]
    public class WebAuthenticatorActivity : Activity
    {
        internal static Authenticator Pending;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            var authenticator = Pending;
            Pending = null;
            Finish();
            authenticator?.OnCancelled();
        }
    }
}

namespace Gcm.Client
{
    /// <summary>Stands in for Gcm.Client.GcmClient: Register hands the device's registration id to the
    /// app's GCM service (through its GcmBroadcastReceiverBase receiver) on the UI thread.</summary>
    public static class GcmClient
    {
        internal const string MessageAction = "com.google.android.c2dm.intent.RECEIVE";
        internal const string RegistrationAction = "com.google.android.c2dm.intent.REGISTRATION";

        public static void CheckDevice(Context context) { }
        public static void CheckManifest(Context context) { }
        public static void Register(Context context, params string[] senderIds) => MainLooper.Post(() => Deliver(new Intent(RegistrationAction).PutExtra("registration_id", Phone.PushRegistrationId)));

        /// <summary>Hands an intent to the app's GCM receiver.</summary>
        internal static void Deliver(Intent intent)
        {
            var receiver = Phone.AppAssembly?.GetTypes().FirstOrDefault(t => !t.IsAbstract && t.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(GcmBroadcastReceiverBase<>))
                ?? throw new InvalidOperationException("The app has no GcmBroadcastReceiverBase<TService> receiver.");
            ((BroadcastReceiver)Activator.CreateInstance(receiver)).OnReceive(Phone.Application, intent);
        }
    }

    /// <summary>Stands in for Gcm.Client.GcmBroadcastReceiverBase: passes GCM intents to a new TService.</summary>
    public class GcmBroadcastReceiverBase<TService> : BroadcastReceiver where TService : GcmServiceBase, new()
    {
        public override void OnReceive(Context context, Intent intent) => new TService().Handle(intent);
    }

    /// <summary>Stands in for Gcm.Client.GcmServiceBase: a registration intent becomes OnRegistered, a
    /// message intent OnMessage (its data are the extras), with the application context.</summary>
    public abstract class GcmServiceBase : Service
    {
        protected GcmServiceBase(params string[] senderIds) { }
        protected abstract void OnMessage(Context context, Intent intent);
        protected abstract void OnError(Context context, string errorId);
        protected abstract void OnRegistered(Context context, string registrationId);
        protected abstract void OnUnRegistered(Context context, string registrationId);

        internal void Handle(Intent intent)
        {
            if (intent.Action == GcmClient.RegistrationAction)
            {
                OnRegistered(Phone.Application, intent.GetStringExtra("registration_id"));
            }
            else
            {
                OnMessage(Phone.Application, intent);
            }
        }
    }
}

namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>Stands in for the Azure Mobile client's MobileServiceClient.</summary>
    public class MobileServiceClient
    {
        public MobileServiceClient(string mobileAppUri) { }

        /// <summary>The app installation's id on this device (one for every client).</summary>
        public string InstallationId => Phone.InstallationId;
    }

    /// <summary>Stands in for the Android platform's MobileServiceClient extensions.</summary>
    public static class MobileServiceClientExtensions
    {
        public static Push GetPush(this MobileServiceClient client) => new Push();
    }

    /// <summary>Stands in for the Azure Mobile client's Push: registrations are recorded on the device
    /// (Phone.PushRegistrations).</summary>
    public sealed class Push
    {
        internal Push() { }

        public Task RegisterAsync(string registrationId)
        {
            Phone.Record(Phone.RegistrationList, registrationId);
            return Task.CompletedTask;
        }
    }
}
