/*
 * Turns fetched response text for a record id into text records passed to InsertData, and sets
 * that id's status through UpdateRecordStatus, MarkNotFound or MarkBlocked. Most methods first
 * test the response for a marker string that ends the method with a status call, then pull values
 * out with HtmlAgilityPack, AngleSharp XPath, Newtonsoft JSON, regular expressions or pipe
 * splitting. Many extraction steps swallow exceptions, so a failed step usually leaves an empty,
 * null or zero field rather than stopping the method. Status "4" is written on most finishing
 * paths, and getBetween is a static helper used by ScrapeListings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using AngleSharp.XPath;

public partial class TestScraping : MonoBehaviour
{
    /// <summary>
    /// Finds the first script whose text mentions google.maps.LatLng, turns the text after that
    /// marker into a JSON object, and inserts one record for the first argument that has both Lat
    /// and Lon. If no script matches, jsArrayScript stays null and the second try catches the
    /// resulting exception, so nothing is inserted and the status is left unchanged.
    /// </summary>
    internal void ParseCoordinatesFromHtml(string responseText, string id)
    {
        // A response containing this domain is marked not found before any parsing.
        if (responseText.Contains("globalrwa.org"))
        {
            MarkNotFound(id);
            return;
        }

        HtmlNode jsArrayScript = null;
        try
        {
            HtmlDocument document = new HtmlDocument();
            MemoryStream memoryStream = new MemoryStream(System.Text.Encoding.Default.GetBytes(responseText));

            document.Load(memoryStream);
            memoryStream.Close();
            // In HtmlAgilityPack, SelectNodes returns null when nothing matches, so Where then
            // throws; First throws when no script contains the marker. Either way the catch leaves
            // jsArrayScript null.
            var jsArray = document.DocumentNode.SelectNodes("//script");
            jsArrayScript = jsArray.Where(x => x.InnerHtml.Contains(@"google.maps.LatLng")).First();


        }
        catch (Exception)
        { }
        string js = null;
        Coordinate coordinate = null;

        try
        {
            int index = jsArrayScript.InnerHtml.IndexOf(@"google.maps.LatLng");

            // The marker is 18 characters long, so adding 24 to its start makes js begin 6
            // characters past the end of the marker.
            index = index + 24;
            js = jsArrayScript.InnerHtml.Substring(index);

            // Takes the last ");" in the remaining script and removes only its ')'; if none
            // exists, end is -1 and Remove throws, which the outer catch absorbs.
            int end = js.LastIndexOf(@");");
            js = js.Remove(end, 1);//remove ) at the end
            // Wraps the remainder in braces after a "type" property so JObject.Parse can read it;
            // the parsed object must have an "arguments" member whose children map to Coordinate.
            js = @"{""type"":""LatLng""," + js + @"}";

            var jarray = JObject.Parse(js)["arguments"].Children();
            var jarraylist = jarray.ToList();
            // Only the first argument with non-empty Lat and Lon produces a record; break stops
            // the loop after it.
            foreach (var item in jarraylist)
            {
                coordinate = item.ToObject<Coordinate>();

                if (!String.IsNullOrEmpty(coordinate.Lat) && !String.IsNullOrEmpty(coordinate.Lon))
                {
                    string Lat = coordinate.Lat;
                    string Lon = coordinate.Lon;

                    string record = StringTable.Get(177029705) + Lat + StringTable.Get(177133287) + Lon
                            + StringTable.Get(177029668) + id + StringTable.Get(177155891);
                    InsertData(record);

                    // Reached only when a coordinate was found, so a page without one keeps its
                    // previous status.
                    UpdateRecordStatus(id, "4");
                    break;
                }
            }

        }
        catch { }
    }

    /// <summary>
    /// Walks every p element in the body as one profile, sorts its child fields by their class
    /// attribute into name, location, role or an email link, and inserts one record per paragraph,
    /// even when every field stayed empty. Status "4" is set after the loop whether or not an
    /// exception ended it early.
    /// </summary>
    internal void ScrapePeople(string responseText, string id)
    {
        string fieldClass;

        if (responseText.Contains("doctorswithoutborders.org"))
        {
            MarkBlocked(id);
            return;
        }
        try
        {
            var nodes = new HtmlParser().ParseDocument(responseText).Body.SelectNodes("//p", true);
            foreach (IElement profile in nodes)
            {
                AllPeoplePerson person = new AllPeoplePerson();
                person.LEmail = new List<string>();
                string name = string.Empty;
                string role = string.Empty;
                string email = string.Empty;
                string location = string.Empty;
                foreach (IElement field in profile.SelectNodes(StringTable.Get(177088823), true))
                {
                    // Reset for each field so a field with no class attribute is treated as having
                    // an empty class.
                    fieldClass = string.Empty;
                    IAttr attribute = field.Attributes.FirstOrDefault(c => c.Name == "class");
                    if (attribute != null)
                    {
                        fieldClass = attribute.Value;
                    }
                    if (fieldClass == StringTable.Get(177088779))
                    {
                        person.Name = field.Text().Trim();
                        name = field.Text().Trim();
                    }
                    // This starts a new if chain, so it is tested even for a field already taken
                    // as the name.
                    if (fieldClass == StringTable.Get(177088790))
                    {
                        person.Location = field.Text().Trim();
                        location = field.Text().Trim();
                    }
                    else if (fieldClass == StringTable.Get(177088225))
                    {
                        // Unlike name and location, the role text is stored untrimmed.
                        person.Role = field.Text();
                        role = field.Text();
                    }
                    else if (fieldClass == string.Empty)
                    {
                        INode link = field.SelectSingleNode(StringTable.Get(177088247), true);
                        if (link != null)
                        {
                            // If the link has no href, FirstOrDefault yields null and .Value
                            // throws, which ends the whole loop through the outer catch; records
                            // already inserted remain. email always takes the first collected
                            // address, so later links grow LEmail but not the record.
                            person.LEmail.Add(ExtractEmail(((IElement)link).Attributes.FirstOrDefault(c => c.Name == "href").Value));
                            email = person.LEmail[0];
                        }
                    }
                }
                // The record uses the local strings, not person, joined by the same separator in
                // the order name, role, email, location.
                string record = String.Concat(new string[] { StringTable.Get(177030082), name, StringTable.Get(177158814), role, StringTable.Get(177158814), email, StringTable.Get(177158814), location, StringTable.Get(177158800) });
                InsertData(record);
            }
        }
        catch { }
        UpdateRecordStatus(id, "4");
    }

    /// <summary>
    /// Splits the response into rows on a separator string and each row into pipe-delimited fields;
    /// first name, last name and email go through DynamicInvoker evaluation, then all text fields
    /// are title-cased. Rows with an empty email are skipped, and rows whose location contains the
    /// configured country insert two records: a full person record and a domain/email pair.
    /// </summary>
    internal void ParseEmailRecords(string responseText, string id)
    {
        if (responseText.Contains(StringTable.Get(177030036)))
        {
            MarkNotFound(id);
            return;
        }
        // Set before parsing so that a later exception still leaves the id complete; it is set
        // again at the end.
        UpdateRecordStatus(id, "4");
        if (responseText.Contains(StringTable.Get(177203654)))
        {
            responseText = responseText.Replace(StringTable.Get(177203654), string.Empty);
        }
        string firstName = string.Empty;
        string lastName = string.Empty;
        string jobTitle = string.Empty;
        string email = string.Empty;
        string city = string.Empty;
        string location = string.Empty;
        string source = string.Empty;
        string domain = string.Empty;
        string record;

        string country = AppConfig.country;
        // When the configured country contains the table string, only its first space-separated
        // word is kept, e.g. "United Kingdom" becomes "United", which then has to appear in the
        // location.
        if (country.Contains(StringTable.Get(177149554)))
        {
            country = country.Split(' ')[0];
        }
        string[] rows = responseText.Split(new string[] { StringTable.Get(177178407) }, StringSplitOptions.None);
        try
        {
            // The final piece after the last separator is not processed; e.g. text ending in the
            // separator splits into rows plus one trailing empty piece, which is skipped.
            for (int row = 0; row < rows.Length - 1; row++)
            {
                try
                {
                    // Every inserted person record carries the constant status "4".
                    string status = "4";
                    // A row with fewer than seven fields throws on indexing; the inner catch skips
                    // only that row.
                    string[] fields = rows[row].Split('|');
                    string rawFirstName = fields[0];
                    string rawLastName = fields[1];
                    jobTitle = fields[2];
                    string rawEmail = fields[3];
                    city = fields[4];
                    location = fields[5];
                    source = fields[6];

                    firstName = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", new object[] { rawFirstName });
                    lastName = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", new object[] { rawLastName });
                    email = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", new object[] { rawEmail });

                    // Lowering first matters because ToTitleCase leaves all-uppercase words alone;
                    // e.g. "JOHN" becomes "john" and then "John". The current thread's culture
                    // decides the casing rules.
                    firstName = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(firstName.ToLower());
                    lastName = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(lastName.ToLower());
                    jobTitle = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(jobTitle.ToLower());
                    city = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(city.ToLower());
                    location = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(location.ToLower());

                    if (email == string.Empty)
                        continue;

                    // An email with no '@' makes index 1 throw, and the row is skipped by the
                    // inner catch.
                    domain = email.Split('@')[1];
                    // Case-sensitive test against the title-cased location, so the country text
                    // must match that casing.
                    if (location.Contains(country))
                    {
                        record = String.Concat(new string[] { StringTable.Get(177030013), firstName, StringTable.Get(177158814), lastName, StringTable.Get(177158814), jobTitle, StringTable.Get(177158814), email, StringTable.Get(177158814), city, StringTable.Get(177158814), location, StringTable.Get(177158814), source, StringTable.Get(177158814), status, StringTable.Get(177158814), domain, StringTable.Get(177158800) });
                        InsertData(record);
                        // Second record pairs the email's domain with the email itself.
                        record = String.Concat(new string[] { StringTable.Get(177022383), domain, StringTable.Get(177158814), email, StringTable.Get(177022314) });
                        InsertData(record);
                    }
                }
                catch { }
            }
        }
        catch { }
        UpdateRecordStatus(id, "4");
    }

    /// <summary>
    /// Treats the whole response as one pipe-delimited line and builds a JSON-like fragment from
    /// fields 1, 2, 10 and 11, with Location fixed to a single space. JsonConvert.ToString quotes
    /// and escapes each value.
    /// </summary>
    internal void ParsePipeRecord(string responseText, string id)
    {
        if (responseText.Contains(StringTable.Get(177203654)))
        {
            MarkBlocked(id);
            return;
        }
        // Status is set before the field-count check; a short response then goes on to
        // MarkNotFound.
        UpdateRecordStatus(id, "4");
        string title, job;
        title = string.Empty;
        job = string.Empty;
        // Index 11 needs at least 12 pieces; e.g. "a|b|c" splits into 3 and is marked not found.
        if (responseText.Split('|').Length < 12)
        {
            MarkNotFound(id);
            return;
        }
        title = responseText.Split('|')[1].Trim();
        job = responseText.Split('|')[2].Trim();
        string url = responseText.Split('|')[10].Trim();
        string contactInfo = responseText.Split('|')[11].Trim();
        // The fragment starts with a comma, so it is not a standalone JSON value.
        string record = String.Concat(new string[] { ",{\"Title\":", JsonConvert.ToString(title), ",\"Job\":", JsonConvert.ToString(job), ",\"Location\":\" \",\"Url\":", JsonConvert.ToString(url), ",\"ContactInfo\":", JsonConvert.ToString(contactInfo), "}" });

        InsertData(record);
    }

    /// <summary>
    /// Reads content.lat, content.lon and content.zoom from a JSON response and blanks any that are
    /// not decimals. There is no try block, so invalid JSON or a missing "content" object throws to
    /// the caller before any insert or status change.
    /// </summary>
    internal void ParseJsonNumbers(string responseText, string id)
    {
        var values = Newtonsoft.Json.Linq.JObject.Parse(responseText);
        string latitude = (string)values["content"]["lat"];
        decimal d;

        // A value that fails TryParse becomes null, and null concatenates as an empty string,
        // giving "Latitude":"" in the record.
        if (!decimal.TryParse(latitude, out d))
        {
            latitude = null;
        }

        string longitude = (string)values["content"]["lon"];
        if (!decimal.TryParse(longitude, out d))
        {
            longitude = null;
        }

        string zoom = (string)values["content"]["zoom"];
        if (!decimal.TryParse(zoom, out d))
        {
            zoom = null;
        }

        // LocationType is always written as "1"; the id goes in as SubmissionIDRef.
        string record = "{\"SubmissionIDRef\":\"" + id + "\",\"Latitude\":\"" + latitude + "\",\"Longitude\":\""
                   + longitude + "\",\"LocationType\":\"1\"}";
        InsertData(record);

        UpdateRecordStatus(id, "4");// update complete status
    }

    /// <summary>
    /// Reads three texts, from the first h2 and two table XPaths, removes fixed substrings, and
    /// parses each as an int. Each lookup has its own try, so one missing or failing node does not
    /// affect the others; the record is inserted and the status set in every case that returns
    /// normally.
    /// </summary>
    internal void ParseHtmlNumbers(string responseText, string id)
    {
        var document = new HtmlParser().ParseDocument(responseText);
        string first = string.Empty;
        string second = string.Empty;
        string third = string.Empty;

        try
        {
            INode headingNode = document.Body.SelectSingleNode("//h2", true);
            if (headingNode != null)
            {
                first = headingNode.Text().Trim();
                first = first.Replace(StringTable.Get(177029143), string.Empty);
            }
        }
        catch { }
        try
        {
            INode node = document.Body.SelectSingleNode(StringTable.Get(177029607), true);
            if (node != null)
            {
                second = node.Text().Trim();
                second = second.Replace(StringTable.Get(177029597), string.Empty);
            }
        }
        catch { }
        try
        {
            INode node = document.Body.SelectSingleNode(StringTable.Get(177029549), true);
            if (node != null)
            {
                third = node.Text().Trim();
                third = third.Replace(StringTable.Get(177029515), string.Empty);
            }
        }
        catch { }

        first = first.Replace(StringTable.Get(177155200), string.Empty);
        first = first.Replace(StringTable.Get(177146124), StringTable.Get(177029528));
        // TryParse leaves 0 on failure, so an empty or non-integer text such as "12.5" contributes
        // 0 to the record.
        int.TryParse(first, out int firstValue);
        second = second.Replace(StringTable.Get(177155200), string.Empty);
        second = second.Replace(StringTable.Get(177146124), StringTable.Get(177029528));
        int.TryParse(second, out int secondValue);
        third = third.Replace(StringTable.Get(177155200), string.Empty);
        third = third.Replace(StringTable.Get(177146124), StringTable.Get(177029528));
        int.TryParse(third, out int thirdValue);

        string record = StringTable.Get(177029522) + firstValue.ToString() + StringTable.Get(177126108) + secondValue.ToString()
                + StringTable.Get(177126059) + thirdValue.ToString() + StringTable.Get(177029448) + id + StringTable.Get(177155891);
        InsertData(record);
        UpdateRecordStatus(id, "4");
    }

    /// <summary>
    /// Works like ParseHtmlNumbers, but first checks that the page heading equals the part of the
    /// id after its first '|', ignoring case, and keeps each number only if it parses as an
    /// invariant-culture decimal.
    /// </summary>
    internal void ParseCountsWithCheck(string responseText, string id)
    {
        if (responseText.Contains(StringTable.Get(177029420)))
        {
            MarkNotFound(id);
            return;
        }
        var document = new HtmlParser().ParseDocument(responseText);
        string first = string.Empty;
        string second = string.Empty;
        string third = string.Empty;
        // An id without '|' throws here, outside any try, so the exception reaches the caller;
        // e.g. "123|Acme" expects the heading "Acme".
        string expected = id.Split('|')[1];
        decimal d;

        try
        {
            string heading = string.Empty;
            INode headingNode = document.Body.SelectSingleNode(StringTable.Get(177029389), true);
            if (headingNode != null)
            {
                heading = headingNode.Text().Trim();
            }
            heading = heading.Replace(StringTable.Get(177198094), string.Empty);
            // A missing heading stays empty and so differs from any non-empty expected value,
            // marking the id not found. If an exception occurs in this block, the check is skipped
            // and parsing continues.
            if (string.Compare(heading, expected, StringComparison.OrdinalIgnoreCase) != 0)
            {
                MarkNotFound(id);
                return;
            }
        }
        catch { }
        try
        {
            INode node = document.Body.SelectSingleNode(StringTable.Get(177037052), true);
            if (node != null)
            {
                first = node.Text().Trim();
                // NumberStyles.Number with the invariant culture accepts group commas and a
                // decimal point; e.g. "1,234" passes, becomes "1234" below and parses to 1234,
                // while "1,234.5" passes here but fails int.TryParse later and gives 0.
                if (!decimal.TryParse(first, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                {
                    first = string.Empty;
                }
            }
        }
        catch { }
        try
        {
            INode node = document.Body.SelectSingleNode(StringTable.Get(177037019), true);
            if (node != null)
            {
                second = node.Text().Trim();
                if (!decimal.TryParse(second, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                {
                    second = string.Empty;
                }
            }
        }
        catch { }
        try
        {
            INode node = document.Body.SelectSingleNode(StringTable.Get(177036978), true);
            if (node != null)
            {
                third = node.Text().Trim();
                if (!decimal.TryParse(third, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                {
                    third = string.Empty;
                }
            }
        }
        catch { }

        first = first.Replace(",", string.Empty);
        first = first.Replace(StringTable.Get(177146124), StringTable.Get(177029528));
        int.TryParse(first, out int firstValue);
        second = second.Replace(",", string.Empty);
        second = second.Replace(StringTable.Get(177146124), StringTable.Get(177029528));
        int.TryParse(second, out int secondValue);
        third = third.Replace(",", string.Empty);
        third = third.Replace(StringTable.Get(177146124), StringTable.Get(177029528));
        int.TryParse(third, out int thirdValue);

        // Same layout as ParseHtmlNumbers; the full id, including the expected part, goes into the
        // record.
        string record = StringTable.Get(177029522) + firstValue.ToString() + StringTable.Get(177126108) + secondValue.ToString()
                + StringTable.Get(177126059) + thirdValue.ToString() + StringTable.Get(177029448) + id + StringTable.Get(177155891);
        InsertData(record);
        UpdateRecordStatus(id, "4");
    }

    /// <summary>
    /// Reads Title, Region and three more cells from each row node and inserts one record for the
    /// id. The first two markers set status "NA" and the third marks not found, all before parsing.
    /// </summary>
    internal void ScrapeAddresses(string responseText, string id)
    {
        if (responseText.Contains(StringTable.Get(177036905)))
        {
            UpdateRecordStatus(id, "NA");
            return;
        }
        if (responseText.Contains(StringTable.Get(177036921)))
        {
            UpdateRecordStatus(id, "NA");
            return;
        }
        if (responseText.Contains(StringTable.Get(177036883)))
        {
            MarkNotFound(id);
            return;
        }

        string title, region, cellText;
        title = string.Empty;
        region = string.Empty;
        cellText = string.Empty;

        var nodes = new HtmlParser().ParseDocument(responseText).DocumentElement.SelectNodes(StringTable.Get(177086920), true);
        if (nodes != null)
        {
            foreach (IElement row in nodes)
            {
                // title and region are overwritten for every row that has the cell, so the record
                // holds the last such row's values.
                INode titleCell = row.SelectSingleNode(".//td[@data-title='Title']", true);

                if (titleCell != null)
                {
                    title = titleCell.Text();
                    title = title.Trim();
                }

                INode regionCell = row.SelectSingleNode(".//td[@data-title='Region']", true);

                if (regionCell != null)
                {
                    region = regionCell.Text();
                    region = region.Trim();
                }

                INode cell = row.SelectSingleNode(".//td[@data-title='Date']", true);

                if (cell != null)
                {
                    // cellText is not reset between rows, so it gathers text from every row; e.g.
                    // cells "x", "y", "z" give ",x,y,z", then "x,y,z" after the leading comma is
                    // dropped, then "xyz".
                    cellText = cellText + "," + cell.Text();
                    cellText = cellText.Trim();
                }

                cell = row.SelectSingleNode(StringTable.Get(177037194), true);

                if (cell != null)
                {
                    cellText = cellText + "," + cell.Text();
                    cellText = cellText.Trim();
                }

                cell = row.SelectSingleNode(StringTable.Get(177037061), true);

                if (cell != null)
                {
                    cellText = cellText + "," + cell.Text();
                    cellText = cellText.Trim();
                }

                // The emptiness check comes first so indexing [0] cannot fail on an empty string.
                if (!string.IsNullOrEmpty(cellText) && cellText[0] == ',')
                    cellText = cellText.Remove(0, 1);
                if (cellText.Contains(","))
                {
                    cellText = cellText.Replace(",", string.Empty);
                }
                cellText = cellText.Replace("\r\n", string.Empty);


            }

        }

        // Defaults to "NA" when no row had a Title cell.
        if (title == string.Empty || title == null)
            title = "NA";
        if (region == string.Empty || region == null)
            region = "NA";
        // The id is inserted unquoted-escaped as LocationType, and the record ends with a comma.
        string value = String.Concat(new string[] { "{\"SubmissionIDRef\":", JsonConvert.ToString(title), ",\"CompetitorSubsidiaryRef\":", JsonConvert.ToString(region), ",\"SubordinateIDRef\":", JsonConvert.ToString(cellText), ",\"LocationType\":\"", id, "\"}," });

        InsertData(value);

        UpdateRecordStatus(id, "4");//update complete status
    }

    /// <summary>
    /// Reads a title and a contact text from each image-list div, with the last listing winning,
    /// and two more values found between text markers in the raw response. Each of the four must
    /// parse as a decimal or it becomes null, and null concatenates as an empty string. The whole
    /// body sits in one try, so an exception skips both the insert and the status update.
    /// </summary>
    internal void ScrapeListings(string responseText, string id)
    {
        if (responseText.Contains(StringTable.Get(177036905)))
        {
            UpdateRecordStatus(id, "NA");
            return;
        }
        if (responseText.Contains(StringTable.Get(177036362)))
        {
            UpdateRecordStatus(id, "NA");
            return;
        }
        string title = "NA";
        string title_email = "NA";
        string title_email1, title_email2;

        var document = new HtmlParser().ParseDocument(responseText);
        try
        {
            var nodes = document.DocumentElement.SelectNodes("//div[@class='image-list']", true);
            if (nodes != null)
            {
                foreach (IElement listing in nodes)
                {
                    INode titleNode = listing.SelectSingleNode(".//div[@class='image-list-content']/h3", true);
                    // Falls back to a second XPath when the primary heading path finds nothing.
                    if (titleNode == null)
                        titleNode = listing.SelectSingleNode(StringTable.Get(177086823), true);

                    if (titleNode != null)
                    {

                        title = titleNode.Text();
                        title = title.Replace(",", string.Empty);
                        title = title.Trim();

                    }
                    INode title_phone1 = listing.SelectSingleNode(".//li[@class='and']", true);

                    if (title_phone1 != null)
                    {
                        title_email = title_phone1.Text();
                        title_email = title_email.Replace(",", string.Empty);
                        title_email = title_email.Trim();

                    }
                }

            }
            // Takes the text between the first mailto href and the next comma, or empty if either
            // is absent.
            title_email1 = getBetween(responseText, @"href=""mailto:", @",");
            title_email2 = getBetween(responseText, StringTable.Get(177094291), ",");

            if (title == string.Empty)
                title = null;
            if (title_email == string.Empty)
                title_email = null;
            if (title_email1 == string.Empty)
                title_email1 = null;
            if (title_email2 == string.Empty)
                title_email2 = null;
            if (string.IsNullOrEmpty(title))
                title = null;

            decimal d;
            // decimal.TryParse fails for null and for non-numeric text, so a title such as a name
            // ends up null and is written as "".
            if (!decimal.TryParse(title, out d))
                title = null;
            if (!decimal.TryParse(title_email, out d))
                title_email = null;
            if (!decimal.TryParse(title_email1, out d))
                title_email1 = null;
            if (!decimal.TryParse(title_email2, out d))
                title_email2 = null;

            string value = String.Concat(new string[] { "{\"SubmissionIDRef\":\"", title, "\",\"CompetitorSubsidiaryRef\":\"", title_email, "\",\"CompetitorBusinessAreaRef\":\"", title_email1, "\",\"CompetitorSaLesUnitRef\":\"", title_email2 , "\",\"LocationType\":\"", id, "\"}," });
            InsertData(value);
            UpdateRecordStatus(id, "4");//update complete status
        }
        catch { }
    }

    /// <summary>
    /// Returns the text between the first occurrence of strStart and the next strEnd after it. For
    /// example, getBetween("a[b]c", "[", "]") gives Start 2 and End 3, so the result is "b". If
    /// strEnd occurs only before strStart, End is -1 and the result is empty.
    /// </summary>
    public static string getBetween(string strSource, string strStart, string strEnd)
    {
        if (strSource.Contains(strStart) && strSource.Contains(strEnd))
        {
            int Start = strSource.IndexOf(strStart, 0) + strStart.Length;
            int End = strSource.IndexOf(strEnd, Start);

            return End < 0 ? string.Empty : strSource.Substring(Start, End - Start);
        }
        else
            return string.Empty;

    }

    /// <summary>
    /// Runs three regular expressions and parses group 1 of each as an int. With no match, the
    /// group value is empty, int.Parse throws and the catch leaves 0; an out-of-range number also
    /// leaves 0. The record is inserted and the status set in every case.
    /// </summary>
    internal void ParseRegexCounts(string responseText, string id)
    {
        int first = 0;
        int second = 0;
        int third = 0;
        try
        {
            first = int.Parse(new Regex(StringTable.Get(177035994)).Match(responseText).Groups[1].Value);
        }
        catch { }
        try
        {
            second = int.Parse(new Regex(StringTable.Get(177035962)).Match(responseText).Groups[1].Value);
        }
        catch { }
        try
        {
            third = int.Parse(new Regex(StringTable.Get(177035928)).Match(responseText).Groups[1].Value);
        }
        catch { }

        string record = StringTable.Get(177035872) + first.ToString() + StringTable.Get(177124875) + second.ToString()
                + StringTable.Get(177124883) + third.ToString() + StringTable.Get(177035869) + id + StringTable.Get(177155891);
        InsertData(record);
        UpdateRecordStatus(id, "4");
    }

    /// <summary>
    /// Inserts two fixed records for the id only when the whole response exactly equals a table
    /// string; the status is set to "4" either way.
    /// </summary>
    internal void EmitFixedMessages(string responseText, string id)
    {
        if (responseText == StringTable.Get(177208337))
        {
            string record = StringTable.Get(177035836) + id + StringTable.Get(177155891);
            InsertData(record);
            record = StringTable.Get(177036260) + id + StringTable.Get(177155891);
            InsertData(record);
        }
        UpdateRecordStatus(id, "4");
    }
}
