/*
 * Holds a JSON-LD location with coordinates, a nested address and a telephone number, and prints
 * them on one space-separated line.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace JsonParser1.Models
{
    public class BBBLocation
    {
        #region JSON Elements

        private string _type;
        [JsonProperty("@type")]
        public string BBBType { get => _type; set => _type = value; }

        /// <summary>
        /// Stays null when the JSON has no geo key, which is why ToString uses the null-conditional
        /// call.
        /// </summary>
        private GeoCoordinates _geo;
        [JsonProperty("geo")]
        public GeoCoordinates Geo { get => _geo; set => _geo = value; }

        private BBBAddress _address;
        /// <summary>
        /// Uses the same BBBAddress model as the top-level address.
        /// </summary>
        [JsonProperty("address")]
        public BBBAddress BBBAddress { get => _address; set => _address = value; }

        private string _telephone;
        [JsonProperty("telephone")]
        public string BBBTelephone { get => _telephone; set => _telephone = value; }

        #endregion

        public override string ToString()
        {
            // Geo, address and telephone may be null; a missing part prints as empty.
            return String.Join(" ", new string[] { this.Geo?.ToString(), this.BBBAddress?.ToString(), BBBTelephone });
        }
    }
}
