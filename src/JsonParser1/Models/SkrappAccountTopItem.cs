using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace JsonParser1.Models
{
    public class SkrappAccountTopItem
    {
        /// <summary>
        /// Your first name
        /// </summary>
        [JsonProperty("name")]
        public string SkrappAccountName { get; set; }

        /// <summary>
        /// Your email
        /// </summary>
        [JsonProperty("email")]
        public string SkrappAccountEmail { get; set; }

        /// <summary>
        /// Your current package
        /// </summary>
        [JsonProperty("package")]
        public string SkrappAccountPackage { get; set; }

        /// <summary>
        /// Package renewal date
        /// </summary>
        [JsonProperty("packageRDate")]
        public long SkrappAccountPackageRDate { get; set; }

        /// <summary>
        /// Your credit status
        /// </summary>
        [JsonProperty("credit")]
        public SkrappAccountCreditItem SkrappAccountCredit { get; set; }

        /// <summary>
        /// Your credit options
        /// </summary>
        [JsonProperty("options")]
        public SkrappAccountOptionsItem SkrappAccountOptions { get; set; }

        /// <summary>
        /// Your list of dynamic credits
        /// </summary>
        [JsonProperty("lists")]
        public List<SkrappAccountListItem> SkrappAccountLists { get; set; }

        
        public override string ToString()
        {
            // Throws if "lists" was absent or null in the JSON, since Select is called on the list
            // without a check. An empty list gives an empty last field.
            var list = string.Join(" | ", SkrappAccountLists.Select(a => a.ToString()));
            // Fields are joined with "#" and the list items with " | ", so a name or email holding
            // either character will shift fields on parsing. Credit and options use their own
            // ToString; null ones become empty fields.
            return string.Join("#", new object[]{
                SkrappAccountName, SkrappAccountEmail, SkrappAccountPackage, SkrappAccountPackageRDate, SkrappAccountCredit, SkrappAccountOptions, list
            });
        }
    }
}
