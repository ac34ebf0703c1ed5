/*
 * Maps a JSON domain search reply with paging values and its email list, and renders it as one
 * line per email for tabular output.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace JsonParser1.Models
{
    public class SnovDomainEmailsTopItem
    {
        [JsonProperty("domain")]
        public string SnovDomainEmailsDomain { get; set; }

        [JsonProperty("webmail")]
        public bool SnovDomainEmailsWebmail { get; set; }

        [JsonProperty("result")]
        public int SnovDomainEmailsResult { get; set; }

        [JsonProperty("limit")]
        public int SnovDomainEmailsLimit { get; set; }

        [JsonProperty("offset")]
        public int SnovDomainEmailsOffset { get; set; }

        [JsonProperty("companyName")]
        public string SnovDomainEmailsCompanyName { get; set; }

        [JsonProperty("emails")]
        public List<SnovDomainEmailsEmailItem> SnovDomainEmailsEmails { get; set; }

        public override string ToString()
        {
            if (SnovDomainEmailsEmails == null || !SnovDomainEmailsEmails.Any())
            {
                // With no emails, returns the domain plus four empty fields, matching the
                // five-field rows produced per email.
                return string.Join("#", new string[] { SnovDomainEmailsDomain, "", "", "", "" });
            }
            // Each email row gets this reply's domain passed in, so every line starts with the
            // same domain.
            var s = SnovDomainEmailsEmails.Select(a => a.ToString(SnovDomainEmailsDomain));
            return string.Join(System.Environment.NewLine, s);
        }
    }
}
