// The stand-in booking service: the HTTP listener on AppSettings.ServiceAppURL.
using System.Net;
using System.Text;
using ZalraNor;

namespace BelnoVel.Server;

/// <summary>Serves POST BASE + OperationName (JSON in, JSON out; 404 if unknown) one request at a time.</summary>
public static class BookingServer
{
    private static readonly object StartLock = new(), LogLock = new();
    private static HttpListener Listener;
    private static Thread ListenThread;

    /// <summary>Where the SMS, mail and call stand-ins write their line; null for none.</summary>
    public static TextWriter Log { get; set; } = Console.Out;

    public static bool IsRunning => Listener != null;

    /// <summary>Loads a fresh store from Seed.json and listens, unless running.</summary>
    public static void Start()
    {
        lock (StartLock)
        {
            if (Listener != null)
            {
                return;
            }
            Operations handlers = new(Store.Load(Path.Combine(AppContext.BaseDirectory, "Seed.json")));
            HttpListener listener = new();
            listener.Prefixes.Add(BaseUrl());
            listener.Start();
            Listener = listener;
            ListenThread = new Thread(() => Listen(listener, handlers)) { IsBackground = true, Name = "BookingServer" };
            ListenThread.Start();
        }
    }

    public static void Stop()
    {
        lock (StartLock)
        {
            if (Listener == null)
            {
                return;
            }
            Listener.Close();
            ListenThread.Join(5000);
            Listener = null;
            ListenThread = null;
        }
    }

    internal static void WriteLog(string Line)
    {
        lock (LogLock)
        {
            TextWriter log = Log;
            log?.WriteLine(Line);
            log?.Flush();
        }
    }

    internal static string BaseUrl()
    {
        string url = AppSettings.ServiceAppURL;
        return url.EndsWith("/") ? url : url + "/";
    }

    private static void Listen(HttpListener Listener, Operations Handlers)
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = Listener.GetContext();
            }
            catch (Exception)
            {
                return; // Closed: the server is stopping.
            }
            Serve(context, Handlers);
        }
    }

    /// <summary>Answers a request: 400 if its body is not JSON, 500 if it fails.</summary>
    private static void Serve(HttpListenerContext Context, Operations Handlers)
    {
        int status;
        string answer;
        try
        {
            string basePath = new Uri(BaseUrl()).AbsolutePath, path = Context.Request.Url.AbsolutePath;
            string name = path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) ? path.Substring(basePath.Length).Trim('/') : "";
            using StreamReader reader = new(Context.Request.InputStream, Encoding.UTF8);
            string body = reader.ReadToEnd();
            status = Handlers.Has(name) ? 200 : 404;
            answer = status == 200 ? Handlers.Run(name, Parse(body)).ToString(Formatting.None) : JsonConvert.SerializeObject("Unknown operation: " + name);
        }
        catch (Exception ex)
        {
            status = ex is JsonException ? 400 : 500;
            answer = JsonConvert.SerializeObject(ex.Message);
        }
        try
        {
            HttpListenerResponse response = Context.Response;
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
        catch (Exception)
        {
            // The client went away.
        }
    }
}
