using Newtonsoft.Json;

namespace JsonParser1.Models
{
    public class SnovTokenItem
    {
        [JsonProperty("access_token")]
        public string SnovTokenAccessToken { get; set; }

        [JsonProperty("token_type")]
        public string SnovTokenTokenType { get; set; }

        [JsonProperty("expires_in")]
        public int SnovTokenExpiresIn { get; set; }

        public override string ToString()
        {
            // Builds an HTML-like text with bold labels and <br> breaks, plus a newline after each
            // of the first two entries.
            string s = "<b>access_token</b>: " + "<br>" + SnovTokenAccessToken + "<br>" + System.Environment.NewLine;
            s += "<b>token_type</b>: " + "<br>" + SnovTokenTokenType + "<br>" + System.Environment.NewLine;
            // Expires_in is the raw integer with no trailing break or unit.
            s += "<b>expires_in</b>: " + SnovTokenExpiresIn;
            return s;
        }
    }
}
