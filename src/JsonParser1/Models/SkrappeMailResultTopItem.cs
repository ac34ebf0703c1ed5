/*
 * Maps one email check result (email, accuracy and nested quality) from JSON and flattens it into
 * a single '#'-separated line, with the quality rendered by its own ToString.
 */
using Newtonsoft.Json;

namespace JsonParser1.Models
{
    public class SkrappeMailResultTopItem
    {
        /// <summary>
        /// Checked email
        /// </summary>
        [JsonProperty("email")] 
        public string SkrappeMailResultEmail { get; set; }

        /// <summary>
        /// Accuracy of estimation
        /// </summary>
        [JsonProperty("accuracy")] 
        public int SkrappeMailResultAccuracy { get; set; }

        /// <summary>
        /// Estimated quality
        /// </summary>
        [JsonProperty("quality")] 
        public SkrappeMailResultQualityItem SkrappeMailResultQuality { get; set; }

        public override string ToString()
        {
            return string.Join("#", new object[]{
                SkrappeMailResultEmail, SkrappeMailResultAccuracy, SkrappeMailResultQuality.ToString()
            });
        }
    }
}
