/*
 * Reads the first JSON-LD script block from a page, either fetched by URL or given as HTML, and
 * deserializes it into a BBBTopItem tree.
 */
using CsQuery;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace JsonParser1.Models
{
    public class BBBJsonParser
    {
        public static BBBTopItem ParseJsonFromUrl(string url)
        {
            return ParseJson(CQ.CreateFromUrl(url));
        }

        public static BBBTopItem ParseJsonFromHtml(string html)
        {
            return ParseJson(CQ.CreateDocument(html));
        }

        public static BBBTopItem ParseJson(CQ document)
        {
            // Only the first matching script block is used. If there is none, the method throws.
            var e = document["script[type=\"application/ld+json\"]"];
            if (e.Any())
            {
                // Trims spaces, newlines and semicolons from the ends before the text goes to
                // Json.NET.
                return ParseJson(e.First().Text().Trim(' ', '\n', ';'));
            }
            throw new Exception("Unable to parse Alexa JSON");
        }

        public static BBBTopItem ParseJson(string json)
        {
            return JsonConvert.DeserializeObject<BBBTopItem>(json);
        }
    }
}
