/*
 * Holds one entry of the JSON-LD employee list and formats it as a name followed by the job title
 * in brackets.
 */
using Newtonsoft.Json;

namespace JsonParser1.Models
{
    public class BBBEmployee
    {
        #region JSON Elements

        private string _type;
        [JsonProperty("@type")]
        public string BBBType { get => _type; set => _type = value; }

        private string _honorificPrefix;
        [JsonProperty("honorificPrefix")]
        public string BBBHonorificPrefix { get => _honorificPrefix; set => _honorificPrefix = value; }

        private string _givenName;
        [JsonProperty("givenName")]
        public string BBBGivenName { get => _givenName; set => _givenName = value; }

        private string _familyName;
        [JsonProperty("familyName")]
        public string BBBFamilyName { get => _familyName; set => _familyName = value; }

        private string _jobTitle;
        [JsonProperty("jobTitle")]
        public string BBBJobTitle { get => _jobTitle; set => _jobTitle = value; }
        #endregion

        public override string ToString()
        {
            // Concatenation turns nulls into empty text, so "Mr.", "Ann", "Lee", "CEO" gives "Mr.
            // Ann Lee(CEO)", and a missing prefix leaves a leading space.
            return BBBHonorificPrefix + " " + BBBGivenName + " " + BBBFamilyName + "(" + BBBJobTitle + ")";
        }
    }
}
