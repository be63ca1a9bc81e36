/*
 * Holds a Google user profile whose lowercase property names match the JSON keys, and wraps the
 * Google sign-in steps. GetGoogleClient builds the Xamarin.Auth authenticator with the configured
 * client ID and the profile, email and contacts scopes. GetGoogleAccessToken reads the token once
 * authentication completes, and ValidateGoogleAccount checks that token against Google's tokeninfo
 * endpoint.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Xamarin.Auth;

namespace BelnoVel.Classes
{
    public class GoogleInfo
    {
        public string id { get; set; }
        public string email { get; set; }
        public bool verified_email { get; set; }
        public string name { get; set; }
        public string given_name { get; set; }
        public string family_name { get; set; }
        public string link { get; set; }
        public string picture { get; set; }
        public string gender { get; set; }
        public string locale { get; set; }


        public OAuth2Authenticator GetGoogleClient()
        {
            return new OAuth2Authenticator(
                    clientId: ZalraNor.AppSettings.GoogleClientID,
                    scope: "profile email https://www.googleapis.com/auth/contacts.readonly https://www.googleapis.com/auth/userinfo.profile",
                    authorizeUrl: new Uri("https://accounts.google.com/o/oauth2/auth"),
                    redirectUrl: new Uri("http://localhost"));
        }

        public string GetGoogleAccessToken(AuthenticatorCompletedEventArgs e)
        {
            string accessToken;
            // Returns null when the account has no access_token property.
            e.Account.Properties.TryGetValue("access_token", out accessToken);

            return accessToken;
        }

        public bool ValidateGoogleAccount(string IdToken)
        {
            string serviceUrl = "https://www.googleapis.com/oauth2/v3/tokeninfo";

            WebClient wc = new WebClient();
			wc.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; "
				   + "Windows NT 5.2; .NET CLR 1.0.3705;)");

            string constructURL = serviceUrl + "?access_token=" + IdToken;

            // This is a synchronous download that blocks the calling thread. An HTTP error status
            // makes it throw WebException.
            var JsonResponse = wc.DownloadString(constructURL);

            Dictionary<string, string> postDataDictionary =
                   Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonResponse);

            // The token counts as valid only when its aud value equals this app's Google client
            // ID, so tokens issued for other clients are rejected. A reply with no aud key throws
            // KeyNotFoundException.
            if (postDataDictionary["aud"] == ZalraNor.AppSettings.GoogleClientID)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }
}
