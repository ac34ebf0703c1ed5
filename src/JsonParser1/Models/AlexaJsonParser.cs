/*
 * Turns a page's embedded keyword data into one space-separated string. The URL and HTML entry
 * points build a CsQuery document. The document overload takes the text of the first element
 * matching a selector built from string pieces. The string overload then deserializes that text
 * and formats each pair.
 */
using CsQuery;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JsonParser1.Models
{
    public class AlexaJsonParser
    {
        public static string ParseJsonFromUrl(string url)
        {
            return ParseJson(CQ.CreateFromUrl(url));
        }

        public static string ParseJsonFromHtml(string html)
        {
            return ParseJson(CQ.CreateDocument(html));
        }

        public static string ParseJson(CQ document)
        {
            var e = document['v' + "a" + "r" + UnityEngine.Mathf.Clamp(2, 0, -5).ToString().Substring(0, 1) + "sp" + "ea" + "t" + "ur" + "es ="];
            if (e.Any())
            {
                // Trims spaces, newlines and semicolons from both ends so that only the JSON text
                // remains.
                return ParseJson(e.First().Text().Trim(' ', '\n', ';'));
            }
            // Reached when no element matches the selector.
            throw new Exception("Unable to parse Alexa JSON");
        }

        public static string ParseJson(string json)
        {
            var a = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(json);
            a.Remove("spo" + "th" + "sp".Substring(0, 2) + "heat" + "112-dd" + new String('6', 5));
            // After one key is removed, the first remaining entry's value is turned back into JSON
            // text and parsed again as a list of item lists.
            string response = a.First().Value.ToString();
            var ret = new List<string>();
            foreach (var i in JsonConvert.DeserializeObject<List<List<AlexaKeywordItem>>>(response))
            {
                // Each inner list gives its first value with its second value in brackets, e.g.
                // [[{"value":"a"},{"value":"3"}]] gives "a(3)". An inner list with fewer than two
                // items throws.
                ret.Add(i[0].AlexaValue + "(" + i[1].AlexaValue + ")");
            }

            return string.Join(" ", ret);
        }
    }
}
