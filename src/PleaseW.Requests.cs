/*
 * Runs a set of standalone MonoBehaviour entry points, each starting one self-contained job:
 * BestHTTP requests whose completion callbacks parse and log the reply, AES encryption and
 * decryption, phone-number formatting, SQLite batch updates, and ChatGPT and translation calls.
 * Some flows chain through callbacks. SendRevenue posts a body, HandleJsonResponse reads a token
 * from the JSON reply, SendRevenue2 fetches the page that token names, and ExtractMatchingNodes
 * scans that page's tables, with the username carried through closures rather than fields. The
 * only shared state is sqliteConnection, written by Pipedrive, and parameters, whose apiKey both
 * ChatGPT methods overwrite before each request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using AiToolbox;
using BestHTTP;
using BestHTTP.Authentication;
using Fastenshtein;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using PhoneNumbers;
using UnityEngine;
using Debug = UnityEngine.Debug;
using TMPro;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using System.Web;
using AngleSharp.Dom;
using AngleSharp.XPath;

public partial class PleaseW : MonoBehaviour
{
    /// <summary>
    /// Assigned and opened by Pipedrive, then disposed at the end of that method, so after
    /// Pipedrive returns it refers to a disposed connection.
    /// </summary>
    private SqliteConnection sqliteConnection;
    /// <summary>
    /// Passed to every AiToolbox.ChatGpt.Request call here. ChatGPT2OLD and ChatGPT2 write its
    /// apiKey, so it must be non-null before either runs, or the assignment throws a
    /// NullReferenceException.
    /// </summary>
    public Parameters parameters;
    public void SendPostTest()
    {
        string Url = "https://maps.search.naver.com/set";
        HTTPMethods method = HTTPMethods.Post;
        // Sends a POST whose values are added with AddField, so they travel as form fields in the
        // body. The response goes to OnRequestFinished, and the proxy is given Basic credentials.
        HTTPRequest request = new HTTPRequest(new Uri(Url), method, OnRequestFinished)
        {
            Proxy = new HTTPProxy(new Uri("PROXY ADRESS GOES HERE, IP:PORT"),
                new Credentials(AuthenticationTypes.Basic, "USERNAME GOES HERE", "PASSWORD GOES HERE"))
        };
        // "authority" and "cache-control" go out as form fields, not headers; only origin and
        // referer, set below, are sent as headers.
        request.AddField("authority", "maps.search.naver.com");
        request.AddField("cache-control", "no-cache");
        request.AddField("key", string.Empty);
        request.AddField("auth_key", string.Empty);
        request.AddField("version", string.Empty);
        request.AddField("rr", "5");
        request.AddField("wr", "5");
        request.AddField("ix", "5");
        request.AddField("ix2", "5");
        request.AddField("mcd", "5");
        request.AddField("sl", "5");
        // la and lo carry a latitude and longitude in decimal degrees. uq repeats the same pair,
        // separated by a semicolon, followed by three further numbers.
        request.AddField("la", "37.3518219");
        request.AddField("lo", "127.1076437");
        request.AddField("uq", "37.3518219;127.1076437;4;20;1743599309749");
        request.AddField("svc", "html");
        request.AddField("vm", Url);
        // With cookies enabled, BestHTTP keeps cookies set by responses and sends them back on
        // later requests to the same host.
        request.IsCookiesEnabled = true;
        request.SetHeader("origin", "https://m.search.naver.com");
        request.SetHeader("referer", "https://m.search.naver.com/");
        // Keeps the platform's default TLS handling instead of BestHTTP's alternate TLS
        // implementation.
        request.UseAlternateSSL = false;
        request.Send();
    }

    public void TestGm()
    {
        // Reads s.json from the working directory. It must hold a top-level JSON array, and each
        // element is re-serialized and parsed as an object, so an element that is not an object
        // makes JObject.Parse throw. A missing place_id logs null.
        JArray places = JArray.Parse(File.ReadAllText("s.json"));
        int count = places.Count();
        for (int i = 0; i < count; i++)
        {
            var placeJson = places[i].ToString();
            dynamic place = JObject.Parse(placeJson);
            Debug.Log((string)place["place_id"]);
        }
    }

    void HandleGmResponse(HTTPRequest req, HTTPResponse res)
    {
        Debug.Log("Response:               " + res.DataAsText);
        // JArray.Parse throws when the body is not a JSON array, and places[0] throws when the
        // array is empty.
        JArray places = JArray.Parse(res.DataAsText);
        JObject firstPlace = JObject.Parse(places[0].ToString());
    }
    public void ReadGmString(string g)
    {
        Debug.Log(DecryptString("ENCRYPTED_PAYLOAD_PLACEHOLDER"));
    }
    public void Gmaps()
    {

        // Sends a GET, BestHTTP's default method, to the same endpoint SendPostTest posts to.
        // ConnectTimeout (100 s) limits connection setup; Timeout (500 s) limits the whole
        // request.
        HTTPRequest r = new HTTPRequest(new Uri("https://maps.search.naver.com/set"), HandleGmResponse)
        {
            UseAlternateSSL = false,
            ConnectTimeout = TimeSpan.FromSeconds(100),
            Timeout = TimeSpan.FromSeconds(500)
        }.Send();
    }
    /// <summary>
    /// Base64-decodes the input and AES-CBC-decrypts it with a fixed key and IV. Each ASCII
    /// character becomes one byte, so the key string's length is the key size in bytes and must be
    /// 16, 24 or 32, and the IV string must be exactly 16 characters, one AES block. Input that is
    /// not Base64 throws FormatException.
    /// </summary>
    internal string DecryptString(string cipherText)
    {
        string key = "REPLACE_WITH_32_CHARACTER_KEY___";
        string iv = "REPLACE_16_CH_IV";
        byte[] keyBytes = Encoding.ASCII.GetBytes(key);
        byte[] ivBytes = Encoding.ASCII.GetBytes(iv);
        using (var rijAlg = new RijndaelManaged())
        {
            // Key and IV are assigned before BlockSize and KeySize are set. In this library,
            // setting KeySize afterwards can replace the assigned key. The decryptor is built with
            // the explicit key and IV, so the values used for decryption come from keyBytes and
            // ivBytes either way.
            rijAlg.Key = keyBytes;
            rijAlg.IV = ivBytes;
            rijAlg.Mode = CipherMode.CBC;
            rijAlg.BlockSize = 128;
            rijAlg.KeySize = 256;
            using (var mem = new MemoryStream(Convert.FromBase64String(cipherText)))
            {
                using (var decryptStream = new CryptoStream(mem, rijAlg.CreateDecryptor(keyBytes, ivBytes), CryptoStreamMode.Read))
                {
                    // StreamReader decodes as UTF-8 by default. ReadToEnd pulls every block
                    // through the decryptor, and padding is checked at the last block, so a wrong
                    // key or corrupted data usually surfaces here as a CryptographicException.
                    return new StreamReader(decryptStream).ReadToEnd();
                }
            }
        }
    }

    public void GeoCode()
    {

        // x carries the longitude and y the latitude, both in WGS84 as input_coord states; the
        // reply is only logged.
        HTTPRequest r = new HTTPRequest(new Uri("https://dapi.kakao.com/v2/local/geo/coord2address?x=127.2981872345131&y=37.46427641024777&input_coord=WGS84"), HandleGeoCodeResponse)
        {
            UseAlternateSSL = false
        }.Send();

    }

    void HandleGeoCodeResponse(HTTPRequest req, HTTPResponse res)
    {
        string dataAsText = res.DataAsText;

        Debug.Log("Response:               " + dataAsText);
    }
    public void PostCode()
    {

        HTTPRequest r = new HTTPRequest(new Uri("https://scraping-practice.example/practice/2-5-1-css-sel-query"), ParseHtmlResults)
        {
            UseAlternateSSL = false
        }.Send();

    }
    void ParseHtmlResults(HTTPRequest req, HTTPResponse res)
    {
        string html = res.DataAsText;

        //Pass the source to the parser, so we can work with it
        IHtmlParser parser = new HtmlParser();
        IHtmlDocument document = parser.ParseDocument(html);

        string span1Text = string.Empty;
        string span2Text = string.Empty;
        string span4Text = string.Empty;
        // A row is kept when its second or fourth span contains this text. string.Contains is
        // ordinal and case-sensitive, so "texto" would not match.
        string value = "Texto";

        int i = 0;
        // Rows are read from every second child div. Over the five passes divIndex is 2, 4, 6, 8
        // and 10, so the XPath visits div[2] through div[10] under the body's first div.
        int divIndex = 2;
        var buscar = new List<string>(5);
        for (; i < 5; i++)
        {
            var span1 = document.Body.SelectSingleNode("./div[1]/div[" + divIndex + "]/span[1]", true);
            // span2Text and span4Text are cleared for each row, so a missing span reads as empty and
            // not as the previous row's text.
            if (span1 is not null)
            {
                span1Text = span1.Text();
                span2Text = string.Empty;
                span4Text = string.Empty;
                var span2 = document.Body.SelectSingleNode("./div[1]/div[" + divIndex + "]/span[2]", true);
                if (span2 is not null)
                {
                    span2Text = span2.Text();
                }
                var span4 = document.Body.SelectSingleNode("./div[1]/div[" + divIndex + "]/span[4]", true);
                if (span4 is not null)
                {
                    span4Text = span4.Text();
                }

                // Example: span2 "Texto A" with span4 empty adds that row's span1 text; when span1
                // is missing the whole row is skipped.
                if (span2Text.Contains(value) || span4Text.Contains(value))
                {
                    buscar.Add(span1Text);
                }
            }
            divIndex = divIndex + 2;
        }
        // Logs the collected span1 texts in row order, removing each from the front, so buscar is
        // empty afterwards.
        int m = buscar.Count;
        while (m > 0)
        {

            //get the first line of table and remove it
            Debug.Log(buscar[0]);
            buscar.RemoveAt(0);
            m = buscar.Count;


        }
    }
    public void TwoLetterCountry()
    {
        // FirstOrDefault returns null when no culture has the region, and then ToString throws.
        Debug.Log(CultureInfo.GetCultures(CultureTypes.SpecificCultures).Select(S => new RegionInfo(S.Name)).FirstOrDefault(R => R.TwoLetterISORegionName.ToLower().Equals("KR", StringComparison.InvariantCultureIgnoreCase)).ToString().ToLower());


    }
    public void Revenue()
    {

        SendRevenue();
    }
    public void SendRevenue()
    {
        var resource = "parallel/count.aspx?w=place";
        var username = string.Empty;

        // The username captured here travels through HandleJsonResponse and SendRevenue2 into
        // ExtractMatchingNodes. An empty username matches every table there, because Contains("")
        // is always true.
        HTTPRequest request = new HTTPRequest(new Uri("https://revenue.example/f.aspx"),
            HTTPMethods.Post, (req, resp) => HandleJsonResponse(req, resp, username));

        request.AddHeader("origin", "https://revenue.example");
        request.AddHeader("accept-language", "en-GB,en-US;q=0.9,en;q=0.8");
        request.AddHeader("content-type", "application/json");
        request.AddHeader("user-agent", "okhttp/3.2.0");
        request.AddHeader("referer", "https://revenue.example:/tdg/f.aspx");
        var body = "loadRevenueEndpoint";


        // Replace swaps each TPS marker for the username and each PST marker for the resource
        // path. A template holding neither marker is sent unchanged.
        body = body.Replace("TPS", username);
        body = body.Replace("PST", resource);
        request.RawData = Encoding.UTF8.GetBytes(body);
        request.Send();
    }
    void HandleJsonResponse(HTTPRequest req, HTTPResponse res, string uname)
    {
        // JObject.Parse throws if the body is not a JSON object. A missing token casts to null, so
        // the URL ends at the slash.
        var token = (string)JObject.Parse(res.DataAsText)["token"];
        var pageUrl = "https://revenue.example/" + token;
        Debug.Log(pageUrl);
        SendRevenue2(pageUrl, uname);
    }
    public void SendRevenue2(string url, string username)
    {
        // Sends a GET with no extra headers; the username goes only to the callback.
        new HTTPRequest(new Uri(url), (req, res) => ExtractMatchingNodes(req, res, username))
            .Send();

    }
    public void FastenshteinTest()
    {
        // Logs 1: deleting the '1' turns "ab1c" into "abc".
        Debug.Log(Levenshtein.Distance("ab1c", "abc"));
    }
    public void PhoneFormatter()
    {
        var regionCode = "KR";
        // A number without a leading '+' is read as a national number for the given region. Text
        // that cannot be parsed throws NumberParseException.
        var phone = PhoneNumberUtil.GetInstance().Parse("01012345678", regionCode);
        var phoneUtil = PhoneNumberUtil.GetInstance();
        var isValid = phoneUtil.IsValidNumber(phone);
        Debug.Log("ISVALID " + isValid.ToString());
        var phoneType = phoneUtil.GetNumberType(phone);
        Debug.Log("Number type " + phoneType.ToString());

        // NATIONAL keeps the domestic layout, INTERNATIONAL adds the +82 country code, and RFC3966
        // produces a tel: URI with hyphen separators.
        var nF = phoneUtil.Format(phone, PhoneNumberFormat.NATIONAL);
        Debug.Log("NATIONAL " + nF);
        var iF = phoneUtil.Format(phone, PhoneNumberFormat.INTERNATIONAL);
        Debug.Log("INTERNATIONAL " + iF);
        var rF = phoneUtil.Format(phone, PhoneNumberFormat.RFC3966);
        Debug.Log("RFC3966 " + rF);

    }
    void ExtractMatchingNodes(HTTPRequest req, HTTPResponse res, string uname)
    {
        Debug.Log("Response:               " + res.DataAsText);
        var dataAsText = res.DataAsText;
        IHtmlParser parser = new HtmlParser();
        IHtmlDocument document = parser.ParseDocument(dataAsText);
        var selector = "loadRevenueUsernameSelector";
        // A table qualifies only when its full text contains both uname and "SD". "SD" also
        // matches inside "USD", so any table showing a USD amount passes that second test.
        foreach (IElement div in document.Body.QuerySelectorAll(".vc-archive-table"))
        {

            var tableText = div.TextContent;

            if (tableText.Contains(uname) && tableText.Contains("SD"))
            {
                // The selector is evaluated as XPath relative to the matching table element, not
                // the document.
                var amountNode = div.SelectSingleNode(selector, true);
                if (amountNode is not null)
                {
                    string amount = amountNode.TextContent;
                    // Dropping newlines joins an amount split across lines, e.g. "1,234\n USD"
                    // becomes "1,234 USD", and splitting on spaces then yields "1,234".
                    amount = System.Text.RegularExpressions.Regex.Replace(amount, "\n", "");
                    if (amount.Contains(" USD"))
                    {
                        var rmcomma = amount.Split(' ')[0];
                    }

                }

            }
        }
    }
    public void EncryptAndEncode()
    {
        var text = "01012345678";
        // The key is the SHA-256 hash of the password's ASCII bytes. SHA-256 always yields 32
        // bytes, so the copy below uses the whole hash as an AES-256 key.
        string pass = AppConfig.KeyProvider.GetPass();

        // A new 16-byte array, identical on every call, so the same password and text always
        // produce the same ciphertext.
        byte[] iv = new byte[16];
        SHA256 sha = SHA256.Create();
        byte[] hash = sha.ComputeHash(Encoding.ASCII.GetBytes(pass));



        string cipherText;
        Aes aesAlg = null;
        MemoryStream msEncrypt = null;
        byte[] aesIV = null;
        byte[] aesKey = null;
        byte[] encrypted = null;
        ICryptoTransform encryptor = null;
        aesAlg = Aes.Create();
        aesAlg.Mode = CipherMode.CBC;
        aesIV = iv;
        aesKey = new byte[32];
        Array.Copy(hash, 0, aesKey, 0, 32);
        aesAlg.Key = aesKey;
        aesAlg.IV = aesIV;
        msEncrypt = new MemoryStream();
        encryptor = aesAlg.CreateEncryptor();
        CryptoStream cs = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
        encrypted = Encoding.UTF8.GetBytes(text);
        cs.Write(encrypted, 0, encrypted.Length);

        // FlushFinalBlock writes the padded last block. ToArray must come after it, or the output
        // would lack that block. Example: the 11-byte text pads to 16 bytes, which Base64 turns
        // into 24 characters ending in "==".
        cs.FlushFinalBlock();
        encrypted = msEncrypt.ToArray();
        msEncrypt.Close();
        cs.Close();

        cipherText = Convert.ToBase64String(encrypted, 0, encrypted.Length);

        // Base64 output can contain '+', '/' and '=', which UrlEncode escapes (e.g. '+' becomes
        // %2b) so the value can sit in a query string.
        Debug.Log(HttpUtility.UrlEncode(cipherText));

    }

    /// <summary>
    /// hash must be at least 32 bytes long and iv exactly 16; any other length throws. The
    /// transform and Aes instance are not disposed here.
    /// </summary>
    public static string EncryptStringContact(string text, byte[] hash, byte[] iv)
    {
        string cipherText;

        Aes aesAlg = null;
        MemoryStream msEncrypt = null;
        byte[] aesIV = null;
        byte[] aesKey = null;
        byte[] encrypted = null;
        ICryptoTransform encryptor = null;
        aesAlg = Aes.Create();
        aesAlg.Mode = CipherMode.CBC;
        aesIV = iv;
        aesKey = new byte[32];
        // Only the first 32 bytes of hash are copied, so a longer hash is truncated to an AES-256
        // key and a shorter one throws.
        Array.Copy(hash, 0, aesKey, 0, 32);
        aesAlg.Key = aesKey;
        aesAlg.IV = aesIV;
        msEncrypt = new MemoryStream();
        encryptor = aesAlg.CreateEncryptor();
        CryptoStream cs = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
        encrypted = Encoding.UTF8.GetBytes(text);
        cs.Write(encrypted, 0, encrypted.Length);

        // The last, padded block is written only here, so the stream must be flushed before
        // ToArray reads the result.
        cs.FlushFinalBlock();
        encrypted = msEncrypt.ToArray();
        msEncrypt.Close();
        cs.Close();

        cipherText = Convert.ToBase64String(encrypted, 0, encrypted.Length);
        return cipherText;

    }
    public void CallLuminati()
    {
        SendLuminatiRequest();
    }
    private void SendLuminatiRequest()
    {
        //This uses BestHTTP 
        HTTPRequest r = new HTTPRequest(new Uri("https://ip.oxylabs.io/location"), HandleLuminatiState)
        {
            Proxy = new HTTPProxy(new Uri("http://pr.oxylabs.io:7777"), new Credentials(AuthenticationTypes.Basic, "PROXY_USERNAME", "PROXY_PASSWORD"), true, false)
        }.Send();
    }
    void HandleLuminatiState(HTTPRequest req, HTTPResponse res)
    {
        // Only the Finished branch reads res; the other branches use only req. States not listed
        // here are ignored without logging.
        switch (req.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (!res.IsSuccess)
                    Debug.LogWarning(string.Format("Request finished with an error! Code: {0}\n{1}    {2}", res.StatusCode, res.Message, res.DataAsText));
                break;

            case HTTPRequestStates.Error:
                Debug.LogError("Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception"));
                break;

            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }
    /// <summary>
    /// Marks up to 100 rows whose state is below 4 as state 4, one UPDATE per row, keyed by id and
    /// server. The updates run without a transaction, so rows updated before a failure stay
    /// updated. Updated rows no longer match state &lt; 4, so the next call picks up the next
    /// batch.
    /// </summary>
    public void Pipedrive()
    {

        using SqliteConnection pipe = sqliteConnection = new SqliteConnection(
        "loadRevenuePipe");
        sqliteConnection.Open();

        using SqliteCommand selectCommand = new SqliteCommand("select * from table1 where state < 4 limit 100", sqliteConnection);

        using SqliteDataReader reader = selectCommand.ExecuteReader();
        string id = string.Empty;
        string server = string.Empty;
        while (reader.Read())
        {

            id = reader["id"].ToString();
            server = reader["server"].ToString();
            var updateSql = "update table1 set state = 4 where id = @id and server = @server";
            using SqliteCommand command = sqliteConnection.CreateCommand();
            command.CommandText = updateSql;
            command.Parameters.AddWithValue("@id", id);
            command.Parameters.AddWithValue("@server", server);
            command.ExecuteNonQuery();
        }
        // The using declarations also release the reader, select command and connection when the
        // query or an update throws.
        sqliteConnection.Close();
        sqliteConnection.Dispose();
    }
    public void ChatGPT()
    {
        ChatGPT2OLD("zero pad issue", "smaple text");
    }
    public void ChatGPT2OLD(string issue, string code)
    {
        // The issue and code are joined by plain concatenation. The request is asynchronous, so
        // this method returns before either callback logs the reply or the error.
        string content = "To fix the javascript issue below return the whole code with minimal changes:" + issue + " Code as follows: " + code + "";
        parameters.apiKey = "YOUR_OPENAI_API_KEY";
        AiToolbox.ChatGpt.Request(content, parameters, (v) => Debug.Log(v),
                         (e, v) => Debug.LogError(v),
                         null);

    }
    private void OnDestroy()
    {
        // Cancels every pending AiToolbox ChatGPT request when this component is destroyed,
        // including those started by ChatGPT2.
        AiToolbox.ChatGpt.CancelAllRequests();
    }
    public void CityTranlate()
    {
        // The returned Task is discarded, so an exception thrown inside CityTranslateAsync is not
        // observed here.
        _ = CityTranslateAsync();
    }
    public async Task CityTranslateAsync()
    {
        string language = "KR";

        string text = "HELLO";
        string translation = await StartTranslation(text, language);
        Debug.Log("topic " + translation);

    }

    public async Task<string> StartTranslation(string modifiedText, string language)
    {

        // UrlEncode turns spaces into '+' and escapes other reserved characters before the text
        // goes into the query.
        string q = HttpUtility.UrlEncode(modifiedText);

        string url = $"https://translate.googleapis.com/translate_a/t?client=dict-chrome-ex&sl=en&tl={language}&q={q}";

        string value = "";

        using (HttpClient httpClient = new HttpClient())
        {
            HttpResponseMessage response = await httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                string text = await response.Content.ReadAsStringAsync();
                // Strips double quotes and square brackets from the reply, so a reply of ["abc"]
                // becomes abc.
                value = System.Text.RegularExpressions.Regex.Replace(text, "[\"\"\\[\\]]", "");
                // For zh-CN and pt the second request uses tl=zh and tl=pt-BR; for any other
                // language it repeats the first URL.
                if (language == "zh-CN")
                {
                    url = $"https://translate.googleapis.com/translate_a/t?client=dict-chrome-ex&sl=en&tl=zh&q={q}";
                }
                else if (language == "pt")
                {
                    url = $"https://translate.googleapis.com/translate_a/t?client=dict-chrome-ex&sl=en&tl=pt-BR&q={q}";
                }

                HttpResponseMessage secondResponse = await httpClient.GetAsync(url);
                if (secondResponse.IsSuccessStatusCode)
                {
                    string secondText = await secondResponse.Content.ReadAsStringAsync();
                    var secondValue = System.Text.RegularExpressions.Regex.Replace(secondText, "[\"\"\\[\\]]", "");
                    if (value != secondValue)
                    {
                        // This message check has the word HELLO embedded, so it can only match
                        // when that is the text being translated.
                        if (secondValue == $"{language} translations are not available for 'HELLO'.")
                        {
                            Debug.Log(value);
                        }
                        else
                        {

                            Debug.Log($"{value} -- {secondValue}");

                        }
                    }
                }
            }
            // Returns the cleaned first reply, or an empty string when the first request did not
            // succeed; the second reply is only logged.
            return value;

        }
    }
    public async Task<string> ChatGPT2(string issue, string code)
    {
        string content = $"To fix the javascript issue below return the whole code with minimal changes:{issue} Code as follows: {code}";
        parameters.apiKey = "YOUR_OPENAI_API_KEY";

        // Turns the callback API into a Task by polling on a thread-pool worker. An empty-string
        // reply also ends the loop, because only null keeps it waiting. If neither callback ever
        // runs, the task never completes.
        return await Task.Run(() =>
        {
            string result = null;
            bool failed = false;

            AiToolbox.ChatGpt.Request(content, parameters, v => result = v, (e, v) => { Debug.LogError(v); failed = true; }, null);

            // This worker thread polls every 100 ms until a callback ends the request: the success
            // callback sets a result; if the request fails, the error callback sets failed and the
            // task returns null.
            while (result == null && !failed)
            {
                Thread.Sleep(100);
            }

            return result;
        });
    }
    public void UpdateFullnames()
    {
        // Runs in one transaction: it reads up to 250 rows with state below 3, computes a new name
        // for each and writes it back with state 0. Rows set to 0 still satisfy state < 3, so a
        // later call can select them again.
        using (var connection = new SqliteConnection(
        "loadRevenuePipe"))
        {
            try
            {
                connection.Open();
                if (connection.State != System.Data.ConnectionState.Open)
                {
                    Debug.LogError("Connection is closed and we could not reopen");
                    return;
                }
                using (var transaction = connection.BeginTransaction())
                {
                    using (var command1 = new SqliteCommand(
                        "select * from table1 where state < 3 limit 250",
                        connection, transaction))
                    {
                        using (var reader = command1.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Column 0 is read as a 64-bit id and column 1 as a string, so
                                // table1's column order matters, and GetString throws on a NULL
                                // name.
                                long id = reader.GetInt64(0);
                                var name = reader.GetString(1);
                                // The null target works only if iJEJMNJrq2 is static. GetMethod
                                // returns null when no such method exists, and exceptions thrown
                                // inside the call arrive wrapped in TargetInvocationException; the
                                // catch below handles both.
                                var kname = (string)typeof(PleaseW).GetMethod("iJEJMNJrq2", BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new System.Object[] { name });
                                using (var command = new SqliteCommand(
                               "UPDATE table1 SET name = @name, state = 0 WHERE id = @id",
                               connection, transaction))
                                {
                                    command.Parameters.AddWithValue("@name", kname);
                                    command.Parameters.AddWithValue("@id", id);
                                    command.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    // Commit is reached only if every row succeeds. Any exception skips it, the
                    // transaction is rolled back when disposed, and no row changes.
                    transaction.Commit();
                }


            }
            catch (Exception e)
            {
                // Only the message is logged, so for a reflection failure this shows the wrapper's
                // text rather than the inner exception's.
                Debug.LogError("Error executing UPDATE statement: " + e.Message);

            }
            finally
            {
                if (connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }

        }
    }
}
