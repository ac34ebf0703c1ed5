// A small working replacement for the asset-store library BestHTTP, written from the scripts'
// calls over System.Net.Http. It is not the real library and holds only the members the scripts
// call. Send returns at once; the request runs in the background, and the callbacks of finished
// requests run one at a time, under one lock, on one background thread (as they would on the
// engine's single main thread).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get, Head, Post
    }

    // Initial is the state of a request that has not finished yet.
    public enum HTTPRequestStates
    {
        Initial, Finished, Error, Aborted, ConnectionTimedOut, TimedOut
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public static class HTTPManager
    {
        // At most this many requests to one host:port are in flight at once.
        public static int MaxConnectionPerServer = 6;

        // The Timeout of a request that sets none.
        public static TimeSpan RequestTimeout = TimeSpan.FromSeconds(60);

        public static bool UseAlternateSSLDefaultValue = false;

        public static void Setup()
        {
            // Nothing to prepare: clients are made on first use.
        }
    }

    public class HTTPProxy
    {
        internal readonly Uri Address;
        internal readonly Authentication.Credentials Credentials;

        // isTransparent and sendWholeUri have no effect: System.Net.Http tunnels HTTPS with
        // CONNECT and sends the whole URI for plain HTTP.
        public HTTPProxy(Uri address, Authentication.Credentials credentials, bool isTransparent = true, bool sendWholeUri = false)
        {
            Address = address;
            Credentials = credentials;
        }
    }

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public string Message { get; internal set; }
        public string DataAsText { get; internal set; }
        /// <summary>
        /// Unlike this stub, BestHTTP's IsSuccess also counts 304 (Not Modified) as success; here
        /// only 200 to 299 do.
        /// </summary>
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
    }

    public class HTTPRequest
    {
        private static readonly object CallbackLock = new object();
        private static readonly BlockingCollection<Action> Callbacks = new BlockingCollection<Action>();
        private static readonly Dictionary<string, HttpClient> Clients = new Dictionary<string, HttpClient>();
        private static readonly Dictionary<string, int> InFlight = new Dictionary<string, int>();
        private static readonly Dictionary<string, Queue<TaskCompletionSource<bool>>> Waiting = new Dictionary<string, Queue<TaskCompletionSource<bool>>>();
        private static readonly HttpRequestOptionsKey<TimeSpan> ConnectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("ConnectTimeout");

        private readonly Uri uri;
        private readonly HTTPMethods method;
        private readonly OnRequestFinishedDelegate callback;
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        private TimeSpan? timeout;

        static HTTPRequest()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            new Thread(RunCallbacks) { IsBackground = true, Name = "BestHTTP callbacks" }.Start();
        }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
            : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.method = method;
            this.callback = callback;
            UseAlternateSSL = HTTPManager.UseAlternateSSLDefaultValue;
        }

        public HTTPProxy Proxy { get; set; }
        /// <summary>
        /// Stored but never read in this stub: the connection always uses the platform's TLS. In
        /// BestHTTP, true switches the request to the library's own bundled TLS implementation.
        /// </summary>
        public bool UseAlternateSSL { get; set; }
        public bool IsCookiesEnabled { get; set; } = true;
        public List<Cookies.Cookie> Cookies { get; } = new List<Cookies.Cookie>();
        public byte[] RawData { get; set; }
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }

        public TimeSpan Timeout
        {
            get { return timeout ?? HTTPManager.RequestTimeout; }
            set { timeout = value; }
        }

        // A form field; the fields are sent as an application/x-www-form-urlencoded body.
        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void SetHeader(string name, string value)
        {
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void AddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public HTTPRequest Send()
        {
            Task.Run(ProcessAsync);
            return this;
        }

        private async Task ProcessAsync()
        {
            HTTPResponse response = null;
            string server = uri.Host + ":" + uri.Port;
            await AcquireAsync(server);
            // The Timeout counts from when the request may go, not from Send.
            using (var cts = new CancellationTokenSource(Timeout))
            {
                try
                {
                    using (HttpRequestMessage message = BuildMessage())
                    using (HttpResponseMessage reply = await GetClient().SendAsync(message, cts.Token))
                    {
                        if (IsCookiesEnabled && reply.Headers.TryGetValues("Set-Cookie", out IEnumerable<string> setCookies))
                        {
                            BestHTTP.Cookies.CookieJar.Store(uri, setCookies);
                        }
                        byte[] data = await reply.Content.ReadAsByteArrayAsync(cts.Token);
                        response = new HTTPResponse { StatusCode = (int)reply.StatusCode, Message = reply.ReasonPhrase ?? string.Empty, DataAsText = Decode(data, reply.Content.Headers.ContentType?.CharSet) };
                    }
                    State = HTTPRequestStates.Finished;
                }
                catch (Exception e)
                {
                    response = null;
                    bool connectTimedOut = false;
                    for (Exception inner = e; inner != null; inner = inner.InnerException)
                    {
                        connectTimedOut |= inner is ConnectTimeoutException;
                    }
                    State = connectTimedOut ? HTTPRequestStates.ConnectionTimedOut : e is OperationCanceledException && cts.IsCancellationRequested ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
                    Exception = State == HTTPRequestStates.Error ? e : null;
                }
                finally
                {
                    Release(server);
                }
            }
            Callbacks.Add(() => callback?.Invoke(this, response));
        }

        private static void RunCallbacks()
        {
            foreach (Action invoke in Callbacks.GetConsumingEnumerable())
            {
                lock (CallbackLock)
                {
                    try
                    {
                        invoke();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("BestHTTP: a request's callback threw: " + e);
                    }
                }
            }
        }

        private HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : method == HTTPMethods.Head ? HttpMethod.Head : HttpMethod.Get, uri);
            message.Options.Set(ConnectTimeoutKey, ConnectTimeout);
            message.Content = RawData != null ? new ByteArrayContent(RawData) : fields.Count > 0 ? new FormUrlEncodedContent(fields) : null;
            var replaced = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, string> header in headers)
            {
                // A content header (Content-Type, ...) goes on the body, replacing the body's own;
                // without a body there is nowhere to put it.
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    if (replaced.Add(header.Key))
                    {
                        message.Content.Headers.Remove(header.Key);
                    }
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            var cookies = new List<string>();
            string stored = IsCookiesEnabled ? BestHTTP.Cookies.CookieJar.HeaderFor(uri) : string.Empty;
            if (!string.IsNullOrEmpty(stored))
            {
                cookies.Add(stored);
            }
            cookies.AddRange(Cookies.ConvertAll(c => c.Name + "=" + c.Value));
            if (cookies.Count > 0)
            {
                message.Headers.TryAddWithoutValidation("Cookie", string.Join("; ", cookies));
            }
            return message;
        }

        // The body as text in the reply's charset (UTF-8 when it names none or an unknown one).
        private static string Decode(byte[] data, string charset)
        {
            Encoding encoding = Encoding.UTF8;
            try
            {
                encoding = string.IsNullOrWhiteSpace(charset) ? encoding : Encoding.GetEncoding(charset.Trim().Trim('"'));
            }
            catch (ArgumentException)
            {
            }
            using (var reader = new StreamReader(new MemoryStream(data), encoding, true))
            {
                return reader.ReadToEnd();
            }
        }

        // One shared client for the process's default proxy (HttpClient.DefaultProxy, from
        // HTTP_PROXY/HTTPS_PROXY), and one per explicit proxy setting.
        private HttpClient GetClient()
        {
            Authentication.Credentials credentials = Proxy?.Credentials;
            string key = Proxy == null ? string.Empty : Proxy.Address + "|" + credentials?.UserName + "|" + credentials?.Password;
            lock (Clients)
            {
                if (!Clients.TryGetValue(key, out HttpClient client))
                {
                    var handler = new SocketsHttpHandler { UseCookies = false, AutomaticDecompression = DecompressionMethods.All, ConnectCallback = ConnectAsync };
                    if (Proxy != null)
                    {
                        handler.Proxy = new WebProxy(Proxy.Address) { Credentials = credentials == null ? null : new NetworkCredential(credentials.UserName, credentials.Password) };
                    }
                    // No client-wide timeout: each request's Timeout cancels it.
                    client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
                    Clients[key] = client;
                }
                return client;
            }
        }

        // Opens the TCP connection (to the server or the proxy) within the request's ConnectTimeout.
        private static async ValueTask<Stream> ConnectAsync(SocketsHttpConnectionContext context, CancellationToken token)
        {
            TimeSpan limit = context.InitialRequestMessage.Options.TryGetValue(ConnectTimeoutKey, out TimeSpan set) ? set : TimeSpan.FromSeconds(20);
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                cts.CancelAfter(limit);
                try
                {
                    await socket.ConnectAsync(context.DnsEndPoint, cts.Token);
                    return new NetworkStream(socket, true);
                }
                catch (Exception e)
                {
                    socket.Dispose();
                    if (e is OperationCanceledException && !token.IsCancellationRequested)
                    {
                        throw new ConnectTimeoutException(context.DnsEndPoint.Host + ":" + context.DnsEndPoint.Port + " did not accept a connection within " + limit);
                    }
                    throw;
                }
            }
        }

        // Waits until fewer than HTTPManager.MaxConnectionPerServer requests to the server are in flight.
        private static Task AcquireAsync(string server)
        {
            lock (InFlight)
            {
                InFlight.TryGetValue(server, out int count);
                if (count < Math.Max(1, HTTPManager.MaxConnectionPerServer))
                {
                    InFlight[server] = count + 1;
                    return Task.CompletedTask;
                }
                if (!Waiting.TryGetValue(server, out Queue<TaskCompletionSource<bool>> queue))
                {
                    Waiting[server] = queue = new Queue<TaskCompletionSource<bool>>();
                }
                var waiter = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                queue.Enqueue(waiter);
                return waiter.Task;
            }
        }

        private static void Release(string server)
        {
            lock (InFlight)
            {
                int count = InFlight[server] - 1;
                Waiting.TryGetValue(server, out Queue<TaskCompletionSource<bool>> queue);
                for (; queue != null && queue.Count > 0 && count < Math.Max(1, HTTPManager.MaxConnectionPerServer); count++)
                {
                    queue.Dequeue().SetResult(true);
                }
                InFlight[server] = count;
            }
        }

        private class ConnectTimeoutException : Exception
        {
            public ConnectTimeoutException(string message)
                : base(message)
            {
            }
        }
    }
}

namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Basic
    }

    // Proxy credentials; the proxy is answered with Basic authentication.
    public class Credentials
    {
        internal readonly string UserName;
        internal readonly string Password;

        public Credentials(string userName, string password)
            : this(AuthenticationTypes.Basic, userName, password)
        {
        }

        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            UserName = userName;
            Password = password;
        }
    }
}

namespace BestHTTP.Caching
{
    public static class HTTPCacheService
    {
        // Nothing is cached, so there is nothing to clear.
        public static void BeginClear()
        {
        }
    }
}

namespace BestHTTP.Cookies
{
    public class Cookie
    {
        internal readonly string Name;
        internal readonly string Value;

        public Cookie(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    // The cookies that replies set, shared by every request with IsCookiesEnabled.
    public static class CookieJar
    {
        private static readonly object Sync = new object();
        /// <summary>
        /// The cookies live only in memory for the life of the process. BestHTTP's CookieJar can
        /// also save them to a file and load them again.
        /// </summary>
        private static CookieContainer container = new CookieContainer();

        public static void Clear()
        {
            lock (Sync)
            {
                container = new CookieContainer();
            }
        }

        internal static string HeaderFor(Uri uri)
        {
            lock (Sync)
            {
                return container.GetCookieHeader(uri);
            }
        }

        internal static void Store(Uri uri, IEnumerable<string> setCookies)
        {
            lock (Sync)
            {
                foreach (string setCookie in setCookies)
                {
                    try
                    {
                        container.SetCookies(uri, setCookie);
                    }
                    catch (CookieException)
                    {
                        // A malformed Set-Cookie is skipped.
                    }
                }
            }
        }
    }
}
