using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using BestHTTP;
using Microsoft.Data.Sqlite;

/// <summary>
/// The members that the scraping engine's handlers call and that are not in these sources: its start
/// (which opens the connections), its record store and queue (whose tables and SQL are hidden strings)
/// and the site parsers that the response handler dispatches to. What is absent throws.
/// </summary>
public partial class TestScraping
{
    SqliteConnection MainDbConnection;
    SqliteConnection DataDbConnection;
    SqliteConnection LogDbConnection;

    readonly object lockGate = new object();

    RNGCryptoServiceProvider RandomProvider = new RNGCryptoServiceProvider();

    internal class Coordinate
    {
        public string Lat;
        public string Lon;
    }

    internal class AllPeoplePerson
    {
        public string Name;
        public string Location;
        public string Role;
        public List<string> LEmail;
    }

    internal static bool IsAllDigits(string text)
    {
        foreach (char c in text)
        {
            if (!char.IsDigit(c))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The address of a mailto link, without its query.
    /// </summary>
    internal static string ExtractEmail(string href)
    {
        string address = href.Trim();
        if (address.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
        {
            address = address.Substring("mailto:".Length);
        }
        int query = address.IndexOf('?');
        return (query < 0 ? address : address.Substring(0, query)).Trim();
    }

    static NotSupportedException Absent(string what)
    {
        return new NotSupportedException("The scraping engine's " + what + " is not in these sources.");
    }

    // the record store
    internal void InsertData(string record)
    {
        throw Absent("record store");
    }

    internal void ExecuteQuery(string query)
    {
        throw Absent("record store");
    }

    internal void ExecuteSecondaryQuery(string query)
    {
        throw Absent("record store");
    }

    internal void ScrappedCount(string sql)
    {
        throw Absent("record store");
    }

    internal void WriteLog(string kind, string entry)
    {
        throw Absent("log store");
    }

    // the queue
    internal void UpdateRecordStatus(string id, string status)
    {
        throw Absent("queue");
    }

    internal void MarkNotFound(string id)
    {
        throw Absent("queue");
    }

    internal void MarkBlocked(string id)
    {
        throw Absent("queue");
    }

    internal void UpdateRecord(string id)
    {
        throw Absent("queue");
    }

    internal void UpdateRecordIntoScraptag(string id)
    {
        throw Absent("queue");
    }

    internal void UnableToLoadWebsite(string id)
    {
        throw Absent("queue");
    }

    // the dispatched site parsers
    internal void ScrapeContactDetails(string html, string id, HTTPRequest request, HTTPResponse response)
    {
        throw Absent("contact details parser");
    }

    internal void Barkew(string html, string id)
    {
        throw Absent("Barkew parser");
    }

    internal void Clutch(string html, string id)
    {
        throw Absent("Clutch parser");
    }

    internal void ProcessDomainRecord(string html, string id)
    {
        throw Absent("domain record parser");
    }

    internal void Kompass(string html, string id)
    {
        throw Absent("Kompass parser");
    }

    internal void Google(string html, string id)
    {
        throw Absent("Google parser");
    }

    internal void FirmenABC(string html, string id)
    {
        throw Absent("FirmenABC parser");
    }

}
