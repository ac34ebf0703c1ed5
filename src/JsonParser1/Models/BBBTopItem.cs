/*
 * Root of the object tree that BBBJsonParser fills from a page's JSON-LD block. Plain fields map
 * to strings, while the address, employee list and location map to the nested model classes.
 * ToString prints one field per line in a fixed order and hands each nested part to that class's
 * own ToString.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JsonParser1.Models
{
    public class BBBTopItem
    {
        #region JSON Elements

        private string _context;
        [JsonProperty("@context")]
        public string BBBContext { get => _context; set => _context = value; }

        private string _type;
        [JsonProperty("@type")]
        public string BBBType { get => _type; set => _type = value; }

        private string _name;
        [JsonProperty("name")]
        public string BBBName { get => _name; set => _name = value; }

        private string _legalName;
        [JsonProperty("legalName")]
        public string BBBLegalName { get => _legalName; set => _legalName = value; }

        private BBBAddress _address;
        [JsonProperty("address")]
        public BBBAddress BBBAddress { get => _address; set => _address = value; }

        private string _foundingDate;
        /// <summary>
        /// Kept as raw text and not parsed as a date.
        /// </summary>
        [JsonProperty("foundingDate")]
        public string BBBFoundingDate { get => _foundingDate; set => _foundingDate = value; }

        private List<BBBEmployee> _employee;
        /// <summary>
        /// Null when the JSON has no employee key, which is why ToString checks it before joining.
        /// </summary>
        [JsonProperty("employee")]
        public List<BBBEmployee> BBBEmployee { get => _employee; set => _employee = value; }

        private BBBLocation _location;
        [JsonProperty("location")]
        public BBBLocation BBBLocation { get => _location; set => _location = value; }

        private string _telephone;
        [JsonProperty("telephone")]
        public string BBBTelephone { get => _telephone; set => _telephone = value; }


        #endregion

        public override string ToString()
        {
            // Stays empty when there are no employees. Otherwise all employees share one line,
            // separated by spaces: two employees with no prefix give " Ann Lee(CEO)  Bob
            // Ray(CTO)".
            var employee = string.Empty;
            if (BBBEmployee != null) employee = string.Join(" ",

                BBBEmployee.Select(_ => _.ToString()));

            // Any field may be null and then prints as an empty line.
            return String.Join("\n",    new string[] {  this.BBBName,
                                                        this.BBBLegalName,
                                                        this.BBBAddress?.ToString(),
                                                        this.BBBFoundingDate,
                                                        employee,
                                                        this.BBBLocation?.ToString(),
                                                        this.BBBTelephone});
        }
    }
}
