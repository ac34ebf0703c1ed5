/*
 * Maps the JSON "status" field of an email quality estimate and returns that status alone as its
 * text form.
 */
using Newtonsoft.Json;

namespace JsonParser1.Models
{
    public class SkrappeMailResultQualityItem
    {
        /// <summary>
        /// Quality estimation status
        /// </summary>
        [JsonProperty("status")]
        public string SkrappeMailResultStatus { get; set; }

        public override string ToString()
        {
            return SkrappeMailResultStatus;
        }
    }
}
