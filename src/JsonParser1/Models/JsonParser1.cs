/*
 * Plain classes that Newtonsoft.Json fills from JSON by matching each JsonProperty name to an
 * object key; keys missing from the input leave properties at their defaults (0, false or null).
 * Each ToString flattens its object into one line, joining values with the separator returned by
 * StringTable.Get(177162149), in the order the properties are declared.
 */
using System;
using Newtonsoft.Json;

namespace JsonParser1.Models
{
    /// <summary>
    /// Ten integer counters; ToString emits them in declaration order, so reordering these
    /// properties changes the output column order.
    /// </summary>
    public class NeverBounceStatusTotalItem
    {
        [JsonProperty("records")]
        public int NeverBounceStatusRecords { get; set; }
        [JsonProperty("billable")]
        public int NeverBounceStatusBillable { get; set; }
        [JsonProperty("processed")]
        public int NeverBounceStatusProcessed { get; set; }
        [JsonProperty("valid")]
        public int NeverBounceStatusValid { get; set; }
        [JsonProperty("invalid")]
        public int NeverBounceStatusInvalid { get; set; }
        [JsonProperty("catchall")]
        public int NeverBounceStatusCatchAll { get; set; }
        [JsonProperty("disposable")]
        public int NeverBounceStatusDisposiable { get; set; }
        [JsonProperty("unknown")]
        public int NeverBounceStatusUnknown { get; set; }
        [JsonProperty("duplicates")]
        public int NeverBounceStatusDuplicates { get; set; }
        [JsonProperty("bad_syntax")]
        public int NeverBounceStatusBadSyntax { get; set; }

        public override string ToString()
        {
            // The object array boxes each int and String.Join calls ToString on each, so a record
            // with every count at zero prints ten zeros between nine separators.
            return String.Join(StringTable.Get(177162149), new object[] {NeverBounceStatusRecords, NeverBounceStatusBillable, NeverBounceStatusProcessed, NeverBounceStatusValid, NeverBounceStatusInvalid, NeverBounceStatusCatchAll, NeverBounceStatusDisposiable, NeverBounceStatusUnknown, NeverBounceStatusDuplicates, NeverBounceStatusBadSyntax});
        }
    }
    public class SkrappAccountCreditEmailItem
    {
        [JsonProperty("quota")]
        public string SkrappAccountCreditQuota { get; set; }
        [JsonProperty("used")]
        public string SkrappAccountCreditUsed { get; set; }
        public override string ToString()
        {
            // String concatenation treats a null quota or used value as empty, leaving just the
            // separator.
            return SkrappAccountCreditQuota + StringTable.Get(177162149) + SkrappAccountCreditUsed;
        }
    }
    public class SkrappAccountCreditItem
    {
        [JsonProperty("email")]
        public SkrappAccountCreditEmailItem SkrappAccountCreditEmail { get; set; }
        public override string ToString()
        {
            // Requires the email object to be present in the parsed JSON; if it is absent the
            // property stays null and this call throws.
            return SkrappAccountCreditEmail.ToString();
        }
    }
    public class SkrappAccountListItem
    {
        [JsonProperty("id")]
        public string SkrappAccountCreditCSVID { get; set; }
        [JsonProperty("name")]
        public string SkrappAccountCreditCSVName { get; set; }
        [JsonProperty("path")]
        public string SkrappAccountCreditCSVPath { get; set; }

        public override string ToString()
        {
            // Join renders a null id, name or path as empty, so the output always has three
            // fields.
            return String.Join(StringTable.Get(177162149), new[] { SkrappAccountCreditCSVID, SkrappAccountCreditCSVName, SkrappAccountCreditCSVPath });
        }

    }
    public class SkrappAccountOptionsItem
    {
        [JsonProperty("csv_import")]
        public bool SkrappAccountCreditCSVImport { get; set; }
        public override string ToString()
        {
            // Yields the framework's "True" or "False" text.
            return SkrappAccountCreditCSVImport.ToString();
        }
    }
}
