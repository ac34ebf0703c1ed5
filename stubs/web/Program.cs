// Stand-in for the outside web services (NOT the real services): a local HTTP proxy and HTTPS
// proxy (CONNECT) on 127.0.0.1 that answers every request itself, so nothing leaves the machine.
// It does the services' work on a data folder (accounts.json, domains.json, people.json, sites/):
// NeverBounce account info, ZeroBounce validation, Hunter domain search, the vendor's two key
// checks at service.example, and any other host from sites/HOST/PATH. For CONNECT it answers with
// a certificate for the asked host, signed by a CA that it makes at start.
// Usage: WebStub [OUTDIR]. It writes OUTDIR/ca.pem, then OUTDIR/port once it listens.
// Environment: WEBSTUB_DATA (data folder, default ../data beside the program's folder),
// WEBSTUB_PORT (port, default a free one), WEBSTUB_LOG (if set, log each request to stderr).
// Spent credits and calls are kept in memory while it runs; the data files are not rewritten.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

static class WebStub
{
    sealed record Req(string Method, string Target, string Version, Dictionary<string, string> Headers, byte[] Body);
    sealed record Reply(int Code, string Type, byte[] Body);

    static readonly object Gate = new();
    static readonly JsonSerializerOptions Out = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly Regex Syntax = new(@"^[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*@([A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z]{2,}$");
    static string dataDir;
    static JsonObject accounts, domains, people;
    static bool log;

    static async Task Main(string[] args)
    {
        string outDir = args.Length > 0 ? args[0] : Directory.CreateTempSubdirectory("webstub").FullName;
        dataDir = Path.GetFullPath(Environment.GetEnvironmentVariable("WEBSTUB_DATA") is { Length: > 0 } d ? d : Path.Combine(AppContext.BaseDirectory, "..", "data"));
        log = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WEBSTUB_LOG"));
        int.TryParse(Environment.GetEnvironmentVariable("WEBSTUB_PORT"), out int port);
        if (!Directory.Exists(dataDir))
            throw new DirectoryNotFoundException("web stand-in: no data folder " + dataDir);
        accounts = Load("accounts.json");
        domains = Load("domains.json");
        people = Load("people.json");

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start(128);
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        File.WriteAllText(Path.Combine(outDir, "ca.pem"), Certs.Ca.ExportCertificatePem() + "\n");
        File.WriteAllText(Path.Combine(outDir, "port.tmp"), port.ToString());
        File.Move(Path.Combine(outDir, "port.tmp"), Path.Combine(outDir, "port"), true);
        Console.Error.WriteLine($"web stand-in: listening on 127.0.0.1:{port}, data {dataDir}, CA {Path.Combine(outDir, "ca.pem")}");
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Serve(client));
        }
    }

    static JsonObject Load(string name)
    {
        string file = Path.Combine(dataDir, name);
        return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
    }

    // ---- HTTP and CONNECT --------------------------------------------------------------------

    static async Task Serve(TcpClient client)
    {
        using (client)
        {
            Stream s = client.GetStream();
            string tunnel = null;
            try
            {
                while (true)
                {
                    Req req;
                    try { req = await ReadRequest(s); }
                    catch (InvalidDataException e) { await Send(s, Text(400, e.Message), true, false); return; }
                    if (req == null)
                        return;
                    if (req.Method == "CONNECT")
                    {
                        if (tunnel != null) { await Send(s, Text(400, "CONNECT inside a tunnel"), true, false); return; }
                        tunnel = req.Target;
                        string host = new Uri("https://" + req.Target).IdnHost;
                        await s.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
                        var ssl = new SslStream(s, false);
                        await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
                        {
                            ServerCertificateContext = Certs.For(host),
                            ApplicationProtocols = [SslApplicationProtocol.Http11],
                        });
                        s = ssl;
                        continue;
                    }
                    string conn = (Header(req, "Connection") + "," + Header(req, "Proxy-Connection")).ToLowerInvariant();
                    bool close = conn.Contains("close") || (req.Version == "HTTP/1.0" && !conn.Contains("keep-alive"));
                    Uri uri;
                    Reply reply;
                    if (req.Target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || req.Target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                        uri = new Uri(req.Target);
                    else
                        uri = new Uri((tunnel != null ? "https://" : "http://") + (Header(req, "Host") is { Length: > 0 } h ? h : tunnel ?? "localhost") + req.Target);
                    try { reply = Answer(req, uri); }
                    catch (Exception e) { reply = Text(500, "web stand-in error: " + e.Message); }
                    if (log)
                        Console.Error.WriteLine($"web stand-in: {req.Method} {uri} -> {reply.Code}");
                    await Send(s, reply, close, req.Method == "HEAD");
                    if (close)
                        return;
                }
            }
            catch (Exception e)
            {
                if (log)
                    Console.Error.WriteLine("web stand-in: connection ended: " + e.Message);
            }
        }
    }

    static string Header(Req req, string name) => req.Headers.TryGetValue(name, out var v) ? v : string.Empty;

    static async Task<Req> ReadRequest(Stream s)
    {
        string line;
        do
        {
            line = await ReadLine(s);
            if (line == null)
                return null;
        } while (line.Length == 0);
        var parts = line.Split(' ');
        if (parts.Length != 3 || !parts[2].StartsWith("HTTP/"))
            throw new InvalidDataException("bad request line");
        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        while ((line = await ReadLine(s)) is { Length: > 0 })
        {
            int c = line.IndexOf(':');
            if (c > 0)
                headers[line[..c].Trim()] = line[(c + 1)..].Trim();
        }
        if (line == null)
            throw new IOException("connection closed inside the headers");
        var body = new MemoryStream();
        if (headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            await s.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
        if (headers.TryGetValue("Transfer-Encoding", out var te) && te.Contains("chunked", StringComparison.OrdinalIgnoreCase))
        {
            while (true)
            {
                string size = await ReadLine(s) ?? throw new IOException("connection closed inside a chunk");
                int n = Convert.ToInt32(size.Split(';')[0].Trim(), 16);
                if (n == 0)
                {
                    while (await ReadLine(s) is { Length: > 0 }) { }
                    break;
                }
                var chunk = new byte[n];
                await s.ReadExactlyAsync(chunk);
                body.Write(chunk);
                await ReadLine(s);
            }
        }
        else if (headers.TryGetValue("Content-Length", out var cl))
        {
            if (!int.TryParse(cl, out int n) || n < 0)
                throw new InvalidDataException("bad Content-Length");
            var buf = new byte[n];
            await s.ReadExactlyAsync(buf);
            body.Write(buf);
        }
        return new Req(parts[0].ToUpperInvariant(), parts[1], parts[2], headers, body.ToArray());
    }

    // Reads one line (without CR LF) byte by byte, so that nothing past the headers is taken.
    static async Task<string> ReadLine(Stream s)
    {
        var bytes = new List<byte>();
        var one = new byte[1];
        while (true)
        {
            if (await s.ReadAsync(one) == 0)
                return bytes.Count == 0 ? null : throw new IOException("connection closed inside a line");
            if (one[0] == '\n')
                break;
            if (one[0] != '\r')
                bytes.Add(one[0]);
            if (bytes.Count > 65536)
                throw new InvalidDataException("line too long");
        }
        return Encoding.Latin1.GetString(bytes.ToArray());
    }

    static async Task Send(Stream s, Reply r, bool close, bool head)
    {
        string reason = r.Code switch { 200 => "OK", 400 => "Bad Request", 401 => "Unauthorized", 404 => "Not Found", 429 => "Too Many Requests", _ => "Internal Server Error" };
        string head1 = $"HTTP/1.1 {r.Code} {reason}\r\nDate: {DateTime.UtcNow:R}\r\nServer: web-stand-in\r\nContent-Type: {r.Type}\r\n" +
                       $"Content-Length: {r.Body.Length}\r\nConnection: {(close ? "close" : "keep-alive")}\r\n\r\n";
        await s.WriteAsync(Encoding.ASCII.GetBytes(head1));
        if (!head)
            await s.WriteAsync(r.Body);
        await s.FlushAsync();
    }

    static Reply Text(int code, string text) => new(code, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text + "\n"));
    static Reply Json(int code, JsonNode node) => new(code, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(node.ToJsonString(Out)));

    // ---- The services ------------------------------------------------------------------------

    static Reply Answer(Req req, Uri uri)
    {
        var q = new Dictionary<string, string>();
        foreach (var part in uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int e = part.IndexOf('=');
            q.TryAdd(Unescape(e < 0 ? part : part[..e]), e < 0 ? string.Empty : Unescape(part[(e + 1)..]));
        }
        string host = uri.Host.ToLowerInvariant(), path = uri.AbsolutePath;
        return (host, path) switch
        {
            ("api.neverbounce.com", "/v4.1/account/info") => NeverBounce(q),
            ("api.zerobounce.net", "/v2/validate") => ZeroBounce(q),
            ("api.hunter.io", "/v2/domain-search") => DomainSearch(q),
            ("service.example", "/GCData/insales/getzerokey.php") => ZeroKey(q),
            ("service.example", "/GCData/s.php") => HunterAccount(q),
            _ => Site(host, path),
        };
    }

    static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    static string Arg(Dictionary<string, string> q, string name) => q.TryGetValue(name, out var v) ? v : string.Empty;
    static int Num(JsonNode n) => n == null ? 0 : n.GetValue<int>();
    static bool Flag(JsonNode n) => n != null && n.GetValue<bool>();

    static JsonObject Account(string service, string key) =>
        (accounts[service] as JsonArray ?? []).OfType<JsonObject>().FirstOrDefault(a => key.Length > 0 && (string)a["key"] == key);

    static JsonObject Public(JsonObject account)
    {
        var copy = account.DeepClone().AsObject();
        copy.Remove("key");
        return copy;
    }

    static Reply NeverBounce(Dictionary<string, string> q)
    {
        var clock = Stopwatch.StartNew();
        JsonNode credits;
        lock (Gate)
            credits = Account("neverbounce", Arg(q, "key"))?["credits_info"]?.DeepClone();
        if (credits == null)
            return Json(200, new JsonObject
            {
                ["status"] = "auth_failure",
                ["message"] = "We were unable to authenticate your request: incorrect_login (the API key is not known).",
                ["execution_time"] = clock.ElapsedMilliseconds,
            });
        return Json(200, new JsonObject { ["status"] = "success", ["credits_info"] = credits, ["execution_time"] = clock.ElapsedMilliseconds });
    }

    static Reply ZeroBounce(Dictionary<string, string> q)
    {
        lock (Gate)
        {
            var account = Account("zerobounce", Arg(q, "api_key"));
            if (account == null || Num(account["credits"]) <= 0)
                return Json(200, new JsonObject { ["error"] = "Invalid API key or your account ran out of credits" });
            account["credits"] = Num(account["credits"]) - 1;
        }
        string email = Arg(q, "email");
        int at = email.LastIndexOf('@');
        string local = at >= 0 ? email[..at] : email, domain = at >= 0 ? email[(at + 1)..] : string.Empty;
        string lLocal = local.ToLowerInvariant(), lDomain = domain.ToLowerInvariant();
        // Domains come only from domains.json. A domain missing there counts as having no DNS
        // entries, where ZeroBounce looks the domain up.
        var d = Syntax.IsMatch(email) ? domains[lDomain] as JsonObject : null;
        var person = Person(lDomain, email);
        bool Listed(string list) => (d[list] as JsonArray ?? []).Any(m => string.Equals((string)m, lLocal, StringComparison.OrdinalIgnoreCase));
        (string status, string sub) =
            !Syntax.IsMatch(email) ? ("invalid", "failed_syntax_check") :
            d == null ? ("invalid", "no_dns_entries") :
            Flag(d["unreachable"]) ? ("unknown", "mail_server_did_not_respond") :
            Listed("spamtraps") ? ("spamtrap", string.Empty) :
            Listed("roles") ? ("do_not_mail", Flag(d["accept_all"]) ? "role_based_catch_all" : "role_based") :
            Flag(d["accept_all"]) ? ("catch-all", string.Empty) :
            Listed("mailboxes") || person != null ? ("valid", string.Empty) :
            ("invalid", "mailbox_not_found");
        // Here free_email is always false and did_you_mean always null. ZeroBounce flags free mail
        // providers and may suggest a corrected address.
        return Json(200, new JsonObject
        {
            ["address"] = email,
            ["status"] = status,
            ["sub_status"] = sub,
            ["free_email"] = false,
            ["did_you_mean"] = null,
            ["account"] = local,
            ["domain"] = domain,
            ["mx_found"] = d != null ? "true" : "false",
            ["firstname"] = person?["first_name"]?.DeepClone(),
            ["lastname"] = person?["last_name"]?.DeepClone(),
            ["country"] = person?["country"]?.DeepClone(),
            ["processed_at"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff"),
        });
    }

    static JsonObject Person(string domain, string email) =>
        (people[domain] as JsonArray ?? []).OfType<JsonObject>().FirstOrDefault(p => string.Equals((string)p["email"], email, StringComparison.OrdinalIgnoreCase));

    static Reply HunterError(int code, string id, string details) =>
        Json(code, new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["id"] = id, ["code"] = code, ["details"] = details }) });

    static Reply DomainSearch(Dictionary<string, string> q)
    {
        string domain = Regex.Replace(Arg(q, "domain").Trim().ToLowerInvariant(), @"^(https?://)?(www\.)?([^/?#]*).*$", "$3");
        int limit = int.TryParse(Arg(q, "limit"), out int l) ? Math.Clamp(l, 1, 100) : 10;
        int offset = int.TryParse(Arg(q, "offset"), out int o) ? Math.Max(o, 0) : 0;
        lock (Gate)
        {
            var account = Account("hunter", Arg(q, "api_key"));
            if (account == null)
                return HunterError(401, "authentication_failed", "No user found for the API key supplied");
            if (domain.Length == 0)
                return HunterError(400, "wrong_params", "You are missing the domain or company parameter");
            var calls = account["calls"] as JsonObject;
            if (calls == null || Num(calls["used"]) >= Num(calls["available"]))
                return HunterError(429, "too_many_requests", "You have reached the monthly quota of calls of your plan");
            calls["used"] = Num(calls["used"]) + 1;
        }
        var all = (people[domain] as JsonArray ?? []).OfType<JsonObject>().ToList();
        var d = domains[domain] as JsonObject;
        var roles = (d?["roles"] as JsonArray ?? []).Select(r => (string)r).ToList();
        var emails = new JsonArray();
        // Each address carries only value, type, name, position and country. Hunter's entries also
        // carry fields such as confidence and sources.
        foreach (var p in all.Skip(offset).Take(limit))
        {
            string value = (string)p["email"] ?? string.Empty;
            emails.Add(new JsonObject
            {
                ["value"] = value,
                ["type"] = roles.Contains(value.Split('@')[0].ToLowerInvariant()) ? "generic" : "personal",
                ["first_name"] = p["first_name"]?.DeepClone(),
                ["last_name"] = p["last_name"]?.DeepClone(),
                ["position"] = p["position"]?.DeepClone(),
                ["country"] = p["country"]?.DeepClone(),
            });
        }
        return Json(200, new JsonObject
        {
            ["data"] = new JsonObject { ["domain"] = domain, ["accept_all"] = Flag(d?["accept_all"]), ["emails"] = emails },
            ["meta"] = new JsonObject { ["results"] = all.Count, ["limit"] = limit, ["offset"] = offset },
        });
    }

    static Reply ZeroKey(Dictionary<string, string> q)
    {
        lock (Gate)
        {
            var account = Account("zerobounce", Arg(q, "k"));
            if (account == null)
                return Json(200, new JsonObject { ["error"] = "wrong key" });
            return Json(200, new JsonObject { ["Credits"] = Num(account["credits"]).ToString() });
        }
    }

    static Reply HunterAccount(Dictionary<string, string> q)
    {
        if (Arg(q, "v") != "r")
            return Json(400, new JsonObject { ["error"] = "unknown request " + Arg(q, "v") });
        lock (Gate)
        {
            var account = Account("hunter", Arg(q, "k"));
            if (account == null)
                return HunterError(401, "authentication_failed", "No user found for the API key supplied");
            return Json(200, new JsonObject { ["data"] = Public(account) });
        }
    }

    static Reply Site(string host, string path)
    {
        string root = Path.GetFullPath(Path.Combine(dataDir, "sites", host));
        string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(path).TrimStart('/')));
        if (Directory.Exists(file))
            file = Path.Combine(file, "index.html");
        if (host.Length == 0 || host.Contains("..") || !(file + "/").StartsWith(root + "/") || !File.Exists(file))
            return Text(404, "Not found: " + host + path);
        string type = Path.GetExtension(file).ToLowerInvariant() switch
        {
            "" or ".html" or ".htm" => "text/html; charset=utf-8",
            ".json" => "application/json; charset=utf-8",
            ".txt" or ".csv" => "text/plain; charset=utf-8",
            ".css" => "text/css",
            ".js" => "text/javascript",
            ".xml" => "application/xml",
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            _ => "application/octet-stream",
        };
        return new Reply(200, type, File.ReadAllBytes(file));
    }

    // ---- Certificates ------------------------------------------------------------------------

    static class Certs
    {
        static readonly ECDsa CaKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        public static readonly X509Certificate2 Ca = MakeCa();
        static readonly ConcurrentDictionary<string, Lazy<SslStreamCertificateContext>> Leaves = new();

        static X509Certificate2 MakeCa()
        {
            var req = new CertificateRequest("CN=Web stand-in test CA (local only), O=Local stand-in", CaKey, HashAlgorithmName.SHA256);
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, true, 0, true));
            req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
            var now = DateTimeOffset.UtcNow;
            return req.CreateSelfSigned(now.AddDays(-1), now.AddYears(2));
        }

        public static SslStreamCertificateContext For(string host) =>
            Leaves.GetOrAdd(host, h => new Lazy<SslStreamCertificateContext>(() => MakeLeaf(h))).Value;

        static SslStreamCertificateContext MakeLeaf(string host)
        {
            var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var name = new X500DistinguishedNameBuilder();
            name.AddCommonName(host);
            var req = new CertificateRequest(name.Build(), key, HashAlgorithmName.SHA256);
            var san = new SubjectAlternativeNameBuilder();
            if (IPAddress.TryParse(host.Trim('[', ']'), out var ip))
                san.AddIpAddress(ip);
            else
                san.AddDnsName(host);
            req.CertificateExtensions.Add(san.Build());
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
            req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature, true));
            req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
            req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
            req.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(Ca, true, false));
            var serial = RandomNumberGenerator.GetBytes(16);
            serial[0] &= 0x7f;
            var now = DateTimeOffset.UtcNow;
            using var signed = req.Create(Ca, now.AddHours(-1), now.AddYears(1), serial);
            return SslStreamCertificateContext.Create(signed.CopyWithPrivateKey(key), [Ca], offline: true);
        }
    }
}
