/*
 * Newtonsoft.Json fills these three classes from an account details reply: the top item holds the
 * "data" object, which in turn holds the "calls" object. Each ToString hands down to the next and
 * joins with '#', so the whole reply flattens into one line.
 */
using Newtonsoft.Json;

namespace JsonParser1.Models
{
    /// <summary>
    /// The reply to an account details request.
    /// </summary>
    public class HunterDetailsTopItem
    {
        [JsonProperty("data")]
        public HunterDetailsDataItem HunterDetailsData { get; set; }

        public override string ToString()
        {
            return HunterDetailsData.ToString();
        }
    }

    public class HunterDetailsDataItem
    {
        [JsonProperty("first_name")]
        public string HunterDetailsFirstName { get; set; }

        [JsonProperty("last_name")]
        public string HunterDetailsLastName { get; set; }

        [JsonProperty("email")]
        public string HunterDetailsEmail { get; set; }

        [JsonProperty("plan_name")]
        public string HunterDetailsPlanName { get; set; }

        [JsonProperty("reset_date")]
        public string HunterDetailsResetDate { get; set; }

        [JsonProperty("calls")]
        public HunterDetailsCallsItem HunterDetailsCalls { get; set; }

        public override string ToString()
        {
            return string.Join("#", new object[] { HunterDetailsFirstName, HunterDetailsLastName, HunterDetailsEmail, HunterDetailsPlanName, HunterDetailsResetDate, HunterDetailsCalls });
        }
    }

    public class HunterDetailsCallsItem
    {
        /// <summary>
        /// A reply without these counts leaves them at 0.
        /// </summary>
        [JsonProperty("used")]
        public int HunterDetailsCallsUsed { get; set; }

        [JsonProperty("available")]
        public int HunterDetailsCallsAvailable { get; set; }

        public override string ToString()
        {
            return HunterDetailsCallsUsed + "#" + HunterDetailsCallsAvailable;
        }
    }
}
