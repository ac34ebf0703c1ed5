/*
 * Maps a JSON domain email-count reply, keeping the webmail flag but rendering only domain and
 * count as "domain#count".
 */
using Newtonsoft.Json;

namespace JsonParser1.Models
{
    public class SnovDomainCountItem
    {
        [JsonProperty("domain")]
        public string SnovDomainCountDomain { get; set; }

        [JsonProperty("webmail")]
        public bool SnovDomainCountWebMail { get; set; }

        [JsonProperty("result")]
        public int SnovDomainCountResult { get; set; }

        public override string ToString()
        {
            return SnovDomainCountDomain + "#" + SnovDomainCountResult;
        }
    }
}
