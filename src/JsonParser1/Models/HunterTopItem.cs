using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace JsonParser1.Models
{
    /// <summary>
    /// The reply to a domain search.
    /// </summary>
    public class HunterTopItem
    {
        [JsonProperty("data")]
        public HunterDataItem HunterData { get; set; }

        public override string ToString()
        {
            return HunterData.ToString();
        }
    }

    public class HunterDataItem
    {
        [JsonProperty("domain")]
        public string HunterDomain { get; set; }

        [JsonProperty("emails")]
        public List<HunterEmailItem> HunterEmails { get; set; }

        /// <summary>
        /// One line per email, each with the domain in front.
        /// </summary>
        public override string ToString()
        {
            return string.Join(System.Environment.NewLine, HunterEmails.Select(a => HunterDomain + "#" + a.ToString()));
        }
    }

    public class HunterEmailItem
    {
        [JsonProperty("value")]
        public string HunterEmailValue { get; set; }

        [JsonProperty("first_name")]
        public string HunterEmailFirstName { get; set; }

        [JsonProperty("last_name")]
        public string HunterEmailLastName { get; set; }

        [JsonProperty("country")]
        public string HunterEmailCountry { get; set; }

        /// <summary>
        /// Four comma-separated fields, e.g. "ann@example.com,Ann,Lee,US"; null ones are empty.
        /// </summary>
        public override string ToString()
        {
            return string.Join(",", new string[] { HunterEmailValue, HunterEmailFirstName, HunterEmailLastName, HunterEmailCountry });
        }
    }
}
