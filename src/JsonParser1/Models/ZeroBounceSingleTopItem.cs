using Newtonsoft.Json;

namespace JsonParser1.Models
{
    /// <summary>
    /// The reply to a single email validation.
    /// </summary>
    public class ZeroBounceSingleTopItem
    {
        [JsonProperty("address")]
        public string ZeroBounceSingleAddress { get; set; }

        [JsonProperty("status")]
        public string ZeroBounceSingleStatus { get; set; }

        [JsonProperty("sub_status")]
        public string ZeroBounceSingleSubStatus { get; set; }

        public override string ToString()
        {
            return string.Join("#", new string[] { ZeroBounceSingleAddress, ZeroBounceSingleStatus, ZeroBounceSingleSubStatus });
        }
    }
}
