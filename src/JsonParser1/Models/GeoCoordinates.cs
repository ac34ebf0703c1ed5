/*
 * Holds a latitude and longitude pair from JSON-LD and prints them separated by a space.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace JsonParser1.Models
{
    public class GeoCoordinates
    {
        #region JSON Elements

        private string _type;
        [JsonProperty("@type")]
        public string BBBType { get => _type; set => _type = value; }

        /// <summary>
        /// A double defaults to 0 when the JSON omits a coordinate, so a missing value prints as 0
        /// rather than as empty text.
        /// </summary>
        private double _latitude;
        [JsonProperty("latitude")]
        public double BBBLatitude { get => _latitude; set => _latitude = value; }

        private double _longitude;
        [JsonProperty("longitude")]
        public double BBBLongitude { get => _longitude; set => _longitude = value; }
        #endregion

        public override string ToString()
        {
            // The numbers are formatted with the current culture, so some cultures print a comma
            // as the decimal separator.
            return String.Join(" ", new object[] { BBBLatitude, BBBLongitude });
        }
    }
}
