// Stand-in for Xamarin.Facebook (the Facebook Android SDK binding: Xamarin.Facebook,
// Xamarin.Facebook.Login, Xamarin.Facebook.Login.Widget) and for the Facebook C# SDK (Facebook:
// FacebookClient, JsonObject). Sign-in is not rebuilt: a login completes with the account the
// host set on the device (Phone.FacebookAccount).

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.StandIn;
using Xamarin.Facebook.Login;

namespace Xamarin.Facebook
{
    /// <summary>Stands in for com.facebook.FacebookSdk.</summary>
    public static class FacebookSdk
    {
        public static void SdkInitialize(Context applicationContext) { }
    }

    /// <summary>Stands in for com.facebook.AccessToken.</summary>
    public class AccessToken : Java.Lang.Object
    {
        internal AccessToken(FacebookAccount account) => (Token, UserId) = (global::Facebook.FacebookClient.TokenOf(account), account.Id);

        /// <summary>The token of the signed-in user, or null.</summary>
        public static AccessToken CurrentAccessToken { get; set; }
        public string Token { get; }
        public string UserId { get; }
    }

    /// <summary>Stands in for com.facebook.Profile; setting CurrentProfile tells the tracking
    /// ProfileTrackers (on the UI thread).</summary>
    public class Profile : Java.Lang.Object
    {
        private static Profile current;

        internal Profile(FacebookAccount account) => (Id, Name) = (account.Id, account.Name);

        public static Profile CurrentProfile
        {
            get => current;
            set
            {
                var old = current;
                current = value;
                if (old != value)
                {
                    ProfileTracker.Broadcast(old, value);
                }
            }
        }

        public string Id { get; }
        public string Name { get; }
    }

    /// <summary>Stands in for com.facebook.ProfileTracker; it starts tracking when created.</summary>
    public abstract class ProfileTracker : Java.Lang.Object
    {
        private static readonly List<ProfileTracker> Tracking = new List<ProfileTracker>();

        protected ProfileTracker() => StartTracking();

        public void StartTracking()
        {
            lock (Tracking)
            {
                Tracking.Remove(this);
                Tracking.Add(this);
            }
        }

        public void StopTracking()
        {
            lock (Tracking)
            {
                Tracking.Remove(this);
            }
        }

        protected abstract void OnCurrentProfileChanged(Profile oldProfile, Profile currentProfile);

        internal static void Broadcast(Profile oldProfile, Profile currentProfile) => MainLooper.Post(() =>
        {
            List<ProfileTracker> trackers;
            lock (Tracking)
            {
                trackers = Tracking.ToList();
            }
            trackers.ForEach(tracker => tracker.OnCurrentProfileChanged(oldProfile, currentProfile));
        });

        internal static void StopAll()
        {
            lock (Tracking)
            {
                Tracking.Clear();
            }
        }
    }

    /// <summary>Stands in for com.facebook.CallbackManager: hands a login's activity result to the
    /// registered callback.</summary>
    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    /// <summary>Stands in for com.facebook.CallbackManager.Factory.</summary>
    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManagerImpl();
    }

    /// <summary>Stands in for com.facebook.FacebookCallback of a login; OnSuccess gets a LoginResult.</summary>
    public interface IFacebookCallback
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }

    /// <summary>Stands in for com.facebook.FacebookException.</summary>
    public class FacebookException(string message) : Java.Lang.RuntimeException(message);

    /// <summary>Stands in for com.facebook.GraphRequest (only its callback interface is used).</summary>
    public class GraphRequest : Java.Lang.Object
    {
        private GraphRequest() { }

        /// <summary>Stands in for GraphRequest.GraphJSONObjectCallback.</summary>
        public interface IGraphJSONObjectCallback
        {
            void OnCompleted(Org.Json.JSONObject @object, GraphResponse response);
        }
    }

    /// <summary>Stands in for com.facebook.GraphResponse.</summary>
    public class GraphResponse : Java.Lang.Object { private GraphResponse() { } }

    /// <summary>Holds the callback and the login's outcome until OnActivityResult hands it over.</summary>
    internal sealed class CallbackManagerImpl : Java.Lang.Object, ICallbackManager
    {
        /// <summary>The request code of a Facebook login's activity result.</summary>
        internal const int LoginRequestCode = 64206;
        internal IFacebookCallback Callback;
        internal Action<IFacebookCallback> Pending;

        public bool OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            if (requestCode != LoginRequestCode)
            {
                return false;
            }
            var outcome = Pending;
            Pending = null;
            if (Callback != null)
            {
                outcome?.Invoke(Callback);
            }
            return true;
        }
    }
}

namespace Xamarin.Facebook.Login
{
    /// <summary>Stands in for com.facebook.login.LoginManager.</summary>
    public class LoginManager : Java.Lang.Object
    {
        private LoginManager() { }
        public static LoginManager Instance { get; } = new LoginManager();

        /// <summary>Signs out: clears the access token and the profile.</summary>
        public void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Profile.CurrentProfile = null;
        }
    }

    /// <summary>Stands in for com.facebook.login.LoginResult.</summary>
    public class LoginResult : Java.Lang.Object
    {
        internal LoginResult(AccessToken accessToken) => AccessToken = accessToken;
        public AccessToken AccessToken { get; }
    }
}

namespace Xamarin.Facebook.Login.Widget
{
    /// <summary>Stands in for com.facebook.login.widget.LoginButton. A click raises Click, then logs in
    /// with the device's Facebook account: sets AccessToken.CurrentAccessToken, returns through the
    /// activity's OnActivityResult(64206, Ok) (whose callback manager reaches OnSuccess), then sets the
    /// profile. With no account it returns Canceled (OnCancel).</summary>
    public class LoginButton(Context context) : Android.Widget.Button(context)
    {
        private CallbackManagerImpl callbackManager;

        public void SetReadPermissions(IList<string> permissions) { }

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
        {
            this.callbackManager = callbackManager as CallbackManagerImpl;
            this.callbackManager?.Callback = callback;
        }

        public override bool PerformClick()
        {
            base.PerformClick();
            MainLooper.Post(CompleteLogin);
            return true;
        }

        private void CompleteLogin()
        {
            var account = Phone.FacebookAccount;
            var activity = Context as Activity;
            if (account == null)
            {
                callbackManager?.Pending = c => c.OnCancel();
                activity?.DispatchActivityResult(CallbackManagerImpl.LoginRequestCode, Result.Canceled, new Intent());
                return;
            }
            var token = AccessToken.CurrentAccessToken = new AccessToken(account);
            callbackManager?.Pending = c => c.OnSuccess(new LoginResult(token));
            activity?.DispatchActivityResult(CallbackManagerImpl.LoginRequestCode, Result.Ok, new Intent());
            Profile.CurrentProfile = new Profile(account);
        }
    }
}

namespace Facebook
{
    /// <summary>Stands in for the Facebook C# SDK's FacebookClient: a "me" Graph request answers with the
    /// device's Facebook account.</summary>
    public class FacebookClient(string accessToken)
    {
        public string AccessToken { get; set; } = accessToken;

        /// <summary>A Graph GET of "me" (any fields asked): the account's id, names, email, picture and age
        /// range as a JsonObject. Fails without the account's token, or for other paths.</summary>
        public Task<object> GetTaskAsync(string path)
        {
            var account = Phone.FacebookAccount;
            if (account == null || AccessToken != TokenOf(account) || path.Split('?')[0].Trim('/') != "me")
            {
                return Task.FromException<object>(new FacebookApiException("(OAuthException - #190) Invalid OAuth access token or request."));
            }
            return Task.FromResult<object>(new JsonObject
            {
                ["id"] = account.Id,
                ["name"] = account.Name,
                ["first_name"] = account.FirstName,
                ["last_name"] = account.LastName,
                ["email"] = account.Email,
                ["picture"] = new JsonObject { ["data"] = new JsonObject { ["url"] = "https://graph.facebook.com/" + account.Id + "/picture?type=normal" } },
                ["age_range"] = new JsonObject { ["min"] = 21 }
            });
        }

        internal static string TokenOf(FacebookAccount account) => "EAAStandIn" + account.Id;
    }

    /// <summary>Stands in for the Facebook C# SDK's JsonObject: a dictionary whose ToString is its JSON.</summary>
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString() => JsonSerializer.Serialize<Dictionary<string, object>>(this);
    }

    /// <summary>Stands in for the Facebook C# SDK's FacebookApiException.</summary>
    public class FacebookApiException(string message) : Exception(message);
}
