/*
 * Maps a Facebook Graph profile JSON onto FacebookProfile and its nested types, and wraps the
 * sign-in steps around it. GetFacebookClient builds the Xamarin.Auth authenticator. When that
 * completes, GetFacebookAccessToken reads the user token, and ValidateFacebookAccount asks the
 * Graph debug_token endpoint whether the token is valid, first calling GetFBAppAccessToken for an
 * app token. Both network calls are synchronous WebClient downloads that block the calling thread.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using Xamarin.Auth;

namespace BelnoVel.Classes
{
    public class FacebookProfile
    {
        public string Name { get; set; }
        public Picture Picture { get; set; }
        public string Locale { get; set; }
        public string Link { get; set; }
        public Cover Cover { get; set; }

        /// <summary>
        /// JsonProperty maps snake_case JSON keys onto these properties, while properties without
        /// the attribute rely on Json.NET's case-insensitive name matching.
        /// </summary>
        [JsonProperty("age_range")]
        public AgeRange AgeRange { get; set; }

        public Device[] Devices { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }
        public string Gender { get; set; }
        public bool IsVerified { get; set; }
        public string Id { get; set; }

        [JsonProperty("updated_time")]
        public DateTime LastUpdate { get; set; }
        public string Location { get; set; }
        public DateTime Birthday { get; set; }
        public int Timezone { get; set; }

        /// <summary>
        /// This is a public field, not a property, but Json.NET binds public fields too.
        /// </summary>
        public Friends Friends;
        public string Email { get; set; }

        public OAuth2Authenticator GetFacebookClient()
        {
            return new OAuth2Authenticator(
                clientId:"YOUR_FACEBOOK_APP_ID",
                scope:"",
                authorizeUrl:new Uri("https://m.facebook.com/dialog/oauth/"),
                redirectUrl:new Uri("http://www.facebook.com/connect/login_success.html"));
        }

        public string GetFacebookAccessToken(AuthenticatorCompletedEventArgs e)
        {
            string accessToken;
            // If the account has no access_token entry, TryGetValue leaves accessToken null, so
            // the caller gets null instead of an exception.
            e.Account.Properties.TryGetValue("access_token", out accessToken);

            return accessToken;
        }


        public bool ValidateFacebookAccount(string IdToken)
        {
            string fbUrl = "https://graph.facebook.com/v2.7/";
            
            WebClient wc = new WebClient();
            wc.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; "
               + "Windows NT 5.2; .NET CLR 1.0.3705;)");

            string AppToken = GetFBAppAccessToken();

            // Sends the user token as input_token and the app token as access_token. An HTTP error
            // status makes DownloadString throw WebException.
            var JsonResponse = wc.DownloadString(fbUrl + "debug_token?input_token=" + IdToken
                 + "&access_token=" + AppToken);

            JObject myObject = JObject.Parse(JsonResponse);

            Dictionary<string, object> jsondData =
               myObject.ToObject<Dictionary<string, object>>();

            // The token facts sit under data, so that object is turned back into text and parsed
            // again. A missing data or is_valid key throws KeyNotFoundException.
            Dictionary<string, object> tokenData = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsondData["data"].ToString());
            
            return (bool)tokenData["is_valid"];
        }

        public string GetFBAppAccessToken()
        {
            string fbUrl = "https://graph.facebook.com/oauth/access_token";

            WebClient wc = new WebClient();
            wc.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; "
                   + "Windows NT 5.2; .NET CLR 1.0.3705;)");

            // Uses the client_credentials grant to get an app access token. A reply without
            // access_token makes the indexer return null, and ToString then throws
            // NullReferenceException.
            var JsonResponse =  wc.DownloadString(fbUrl + "?client_id=" + "YOUR_FACEBOOK_APP_ID"
                + "&client_secret=" + "YOUR_FACEBOOK_APP_SECRET" + "&grant_type=client_credentials");

            JObject myObject = JObject.Parse(JsonResponse);
            string FBAppAccessToken = myObject["access_token"].ToString();
            return FBAppAccessToken;
        }



    }

    /// <summary>
    /// These nested types follow the profile JSON shapes: picture data, cover, age range, devices,
    /// and a friends list with its total_count summary.
    /// </summary>
    public class Picture
    {
        public Data Data { get; set; }
    }

    public class Data
    {
        public bool IsSilhouette { get; set; }
        public string Url { get; set; }
    }

    public class Cover
    {
        public string Id { get; set; }
        public int OffsetY { get; set; }
        public string Source { get; set; }
    }

    public class AgeRange
    {
        public int Min { get; set; }
    }

    public class Device
    {
        public string Os { get; set; }
    }

  public class Summary
    {
        public int total_count;
    }

    public class Friends
    {
        public object[] data;
        public Summary summary;
    }
}
