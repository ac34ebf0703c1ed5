/*
 * Maps one email record from a JSON domain search and renders it as '#'-separated fields,
 * optionally prefixed by a domain supplied by the caller.
 */
using Newtonsoft.Json;

namespace JsonParser1.Models
{
    public class SnovDomainEmailsEmailItem
    {
        [JsonProperty("email")]
        public string SnovDomainEmailsEmail { get; set; }

        [JsonProperty("type")]
        public string SnovDomainEmailsType { get; set; }

        [JsonProperty("status")]
        public string SnovDomainEmailsStatus { get; set; }

        [JsonProperty("firstName")]
        public string SnovDomainEmailsFirstName { get; set; }

        [JsonProperty("lastName")]
        public string SnovDomainEmailsLastName { get; set; }

        [JsonProperty("position")]
        public string SnovDomainEmailsPosition { get; set; }

        [JsonProperty("sourcePage")]
        public string SnovDomainEmailsSourcePage { get; set; }

        /// <summary>
        /// Show nice string
        /// </summary>
        /// <param name="domain">Domain</param>
        /// <returns>string</returns>
        public string ToString(string domain)
        {
            // Prepends the given domain as a fifth field, so each row carries the domain its
            // parent result belongs to.
            return string.Join("#", new string[] { domain, this.ToString() });
        }

        public override string ToString()
        {
            return string.Join("#", new string[] { SnovDomainEmailsEmail, SnovDomainEmailsFirstName + " " + SnovDomainEmailsLastName, SnovDomainEmailsPosition, SnovDomainEmailsSourcePage });
        }
    }
}
