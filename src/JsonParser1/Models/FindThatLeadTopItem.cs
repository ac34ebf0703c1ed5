using Newtonsoft.Json;

namespace JsonParser1.Models
{
    /// <summary>
    /// The reply to an email search; its first line is the email found.
    /// </summary>
    public class FindThatLeadTopItem
    {
        [JsonProperty("email")]
        public string FindThatLeadEmail { get; set; }

        public override string ToString()
        {
            return FindThatLeadEmail;
        }
    }
}
