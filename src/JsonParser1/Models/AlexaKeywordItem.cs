/*
 * Holds one title and value pair read by Json.NET; AlexaJsonParser reads only the value.
 */
using Newtonsoft.Json;

namespace JsonParser1.Models
{
    public class AlexaKeywordItem
    {
        #region JSON Elements 

        private string _title;
        [JsonProperty("title")]
        public string AlexaTitle { get => _title; set => _title = value; }

        private string _value;
        [JsonProperty("value")]
        public string AlexaValue { get => _value; set => _value = value; }

        #endregion
    }
}
