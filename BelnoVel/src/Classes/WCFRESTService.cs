/*
 * Sends JSON HTTP requests to the configured service base URL, and fetches Google OAuth2 user info
 * for an access token, returning each response body as a string. Both calls return null on any
 * exception, so callers check for null instead of catching. A single lazily created instance is
 * reached through Instance.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using ZalraNor;

namespace BelnoVel.Classes
{
    public class WCFRESTService
    {
        private static WCFRESTService instance;

        private WCFRESTService()
        {
        }

        public static WCFRESTService Instance
        {
            get
            {
                // The instance is created on first access and reused afterward.
                if (instance == null)
                {
                    instance = new WCFRESTService();
                }
                return instance;
            }
        }

        public async Task<string> WCFRESTServiceCall(string MethodRequestType, string MethodName, string JsonObj)
        {
            // The URL is a plain concatenation, so any separator between base URL and MethodName
            // must come from one of the two strings.
            var request = (HttpWebRequest)WebRequest.Create(new Uri(AppSettings.ServiceAppURL + MethodName));
            request.Method = MethodRequestType;
            request.ContentType = "application/json; charset=utf-8";
            request.Proxy = null;

            try
            {
                // Only non-GET requests carry a body, and it must be written before GetResponse
                // sends the request.
                if (MethodRequestType != "GET")
                {
                    using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        streamWriter.Write(JsonObj);
                        streamWriter.Flush();
                    }
                }

                using (WebResponse response = request.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        StreamReader Reader = new StreamReader(stream);
                        // GetResponse above blocks the caller; only reading the body runs on a
                        // thread-pool task.
                        return await Task.Run(() => Reader.ReadToEnd());
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }        
        }
                

        public async Task<string> WCFRESTGoogleServiceCall(string MethodRequestType, string AccessToken)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri("https://www.googleapis.com/oauth2/v1/userinfo?access_token=" + AccessToken));
            request.Method = MethodRequestType;

            try
            {
                // If the request fails, t.Result rethrows inside the continuation, faulting the
                // awaited task so the catch below returns null.
                return await Task<WebResponse>.Factory.FromAsync(
                       request.BeginGetResponse, asyncResult => request.EndGetResponse(asyncResult), null)
                       .ContinueWith(t => ReadStreamFromResponse(t.Result));
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Disposing the reader and stream closes the response body.
        /// </summary>
        private static string ReadStreamFromResponse(WebResponse response)
        {
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(responseStream))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
