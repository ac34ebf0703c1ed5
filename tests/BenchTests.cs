/*
 * Exercises the PleaseW bench screen, whose buttons run small utilities and write their results to
 * the Unity log; the tests check them through Scene.Logs. The cases cover string search, edit
 * distance, phone formatting and country lookup, AES contact encryption, and a postcode lookup.
 * They also cover place ids read from a saved JSON reply, a revenue page search that must write
 * nothing to standard error, and a chat request that must finish when it fails and must log the
 * reply once one is served.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Xunit;

public class BenchTests
{
    [Fact]
    public void BenchLogsItsSearchDistancePhoneAndCountry()
    {
        using (Scene scene = new Scene())
        {
            scene.Load<PleaseW>();
            scene.Do("press StringSearchFast");
            Assert.True(scene.Logged("0"));
            scene.Do("press FastenshteinTest");
            Assert.True(scene.Logged("1"));
            scene.Do("press PhoneFormatter");
            Assert.True(scene.Logged("ISVALID True"));
            Assert.True(scene.Logged("INTERNATIONAL +82 10-1234-5678"));
            Assert.True(scene.Logged("RFC3966 tel:+82-10-1234-5678"));
            scene.Do("press TwoLetterCountry");
            Assert.True(scene.Logged("kr"));
        }
    }

    [Fact]
    public void ContactEncryptionIsAes256OfTheSha256Key()
    {
        using (Scene scene = new Scene())
        {
            scene.Load<PleaseW>();
            scene.Do("press EncryptAndEncode");
            // Hashing with SHA-256 always yields 32 bytes, so the key selects AES-256; the IV
            // passed alongside it is 16 zero bytes.
            byte[] key = SHA256.HashData(Encoding.ASCII.GetBytes(string.Empty));
            string cipher = PleaseW.EncryptStringContact("01012345678", key, new byte[16]);
            // The 11-byte plaintext pads to one 16-byte block, and Base64 of 16 bytes takes
            // ceil(16/3)*4 = 24 characters.
            Assert.Equal(24, cipher.Length);
            // The logged value is URL-encoded, because Base64 text can hold '+', '/' and '='; a
            // 16-byte block always ends in "==".
            Assert.True(scene.Logged(HttpUtility.UrlEncode(cipher)));
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                // DecryptCbc removes PKCS7 padding by default, so the round trip gives back
                // exactly the 11 original characters.
                Assert.Equal("01012345678", Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipher), new byte[16])));
            }
        }
    }

    [Fact]
    public void PostCodeLogsTheRowsHoldingTheValue()
    {
        using (Scene scene = new Scene())
        {
            scene.Load<PleaseW>();
            scene.Do("press PostCode");
            // The wait targets the last expected row; after it, exactly these two PostCode lines
            // must appear, in this order.
            scene.WaitFor(() => scene.Logged("PostCode 04526"));
            Assert.Equal(new[] { "PostCode 04522", "PostCode 04526" }, scene.Logs.FindAll(l => l.StartsWith("PostCode")));
        }
    }

    [Fact]
    public void PlaceIdsAreReadFromTheSavedReply()
    {
        using (Scene scene = new Scene())
        {
            string folder = Environment.CurrentDirectory;
            // TestGm reads s.json from the working directory, so the test points it at a folder
            // under the data path and restores it in finally, keeping later tests unaffected.
            Environment.CurrentDirectory = Directory.CreateDirectory(scene.DataPath + "gm").FullName;
            try
            {
                File.WriteAllText("s.json", "[{\"place_id\":\"ChIJ1\",\"name\":\"a\"},{\"place_id\":\"ChIJ2\"}]");
                scene.Load<PleaseW>();
                scene.Do("press TestGm");
                // Only lines starting with "ChIJ" are compared, so the first object's name field
                // does not take part.
                Assert.Equal(new[] { "ChIJ1", "ChIJ2" }, scene.Logs.FindAll(l => l.StartsWith("ChIJ")));
            }
            finally
            {
                Environment.CurrentDirectory = folder;
            }
        }
    }

    [Fact]
    public void RevenuePageIsSearchedForItsTablesWithoutAnError()
    {
        using (Scene scene = new Scene())
        {
            TextWriter stderr = Console.Error;
            StringWriter errors = new StringWriter();
            // Standard error is captured so that any error the request writes can be compared
            // against the empty string.
            Console.SetError(errors);
            try
            {
                scene.Load<PleaseW>();
                scene.Do("press SendRevenue2 https://scraping-practice.example/practice/2-5-1-css-sel-query SD");
                scene.WaitFor(() => scene.Logs.Exists(l => l.StartsWith("Response:")));
                // One extra second after the Response line lets late processing finish, so errors
                // written after the response are still caught.
                scene.Do("wait 1");
                Assert.Equal(string.Empty, errors.ToString());
            }
            finally
            {
                Console.SetError(stderr);
            }
        }
    }

    [Fact]
    public async Task ChatRequestEndsWhenItFailsAndLogsTheReply()
    {
        using (Scene scene = new Scene())
        {
            PleaseW bench = scene.Load<PleaseW>();
            // The web stand-in serves no chat endpoint, so this request fails.
            Task<string> answer = bench.ChatGPT2("zero pad issue", "smaple text");
            // Racing the task against a 20-second delay makes a hanging request fail Assert.Same
            // rather than stall the whole run.
            Assert.Same(answer, await Task.WhenAny(answer, Task.Delay(TimeSpan.FromSeconds(20))));
            Assert.Null(await answer);
            string reply = "function pad(n) { return ('0' + n).slice(-2); }";
            string site = Path.Combine(Environment.GetEnvironmentVariable("WEBSTUB_DATA"), "sites", "api.openai.com");
            Directory.CreateDirectory(Path.Combine(site, "v1", "chat"));
            try
            {
                // The file holds a chat-completions body with one choice, and the ChatGPT button
                // must log that choice's message content.
                File.WriteAllText(Path.Combine(site, "v1", "chat", "completions"), "{\"choices\":[{\"message\":{\"role\":\"assistant\",\"content\":\"" + reply + "\"}}]}");
                scene.Do("press ChatGPT");
                scene.WaitFor(() => scene.Logged(reply));
            }
            finally
            {
                // Deleting the site folder in finally stops the served reply from reaching later
                // tests.
                Directory.Delete(site, true);
            }
        }
    }
}
