/*
 * Maps a JSON-LD postal address object onto string properties through Json.NET property names, and
 * prints it on one line.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace JsonParser1.Models
{
    public class BBBAddress
    {
        #region JSON Elements

        private string _type;
        /// <summary>
        /// Read from the JSON but not used by ToString.
        /// </summary>
        [JsonProperty("@type")]
        public string BBBType { get => _type; set => _type = value; }

        private string _addressCountry;
        [JsonProperty("addressCountry")]
        public string BBBAddressCountry { get => _addressCountry; set => _addressCountry = value; }

        private string _streetAddress;
        [JsonProperty("streetAddress")]
        public string BBBStreetAddress { get => _streetAddress; set => _streetAddress = value; }

        private string _addressLocality;
        [JsonProperty("addressLocality")]
        public string BBBAddressLocality { get => _addressLocality; set => _addressLocality = value; }

        private string _addressRegion;
        [JsonProperty("addressRegion")]
        public string BBBAddressRegion { get => _addressRegion; set => _addressRegion = value; }

        private string _postalCode;
        [JsonProperty("postalCode")]
        public string BBBPostalCode { get => _postalCode; set => _postalCode = value; }

        #endregion

        public override string ToString()
        {
            // Joins street, locality, region and "country postcode" with single spaces.
            // String.Join turns a null entry into empty text, so a missing part leaves a doubled
            // space: "1 Main St", null, "CA", "US 90210" gives "1 Main St  CA US 90210".
            return String.Join(" ", new String[] { BBBStreetAddress, BBBAddressLocality, BBBAddressRegion, BBBAddressCountry + " " + BBBPostalCode });
        }
    }
}
