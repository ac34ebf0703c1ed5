/*
 * Checks the text that the JSON models produce. BBBJsonParser must turn the ld+json script in an
 * HTML page into newline-separated profile lines. AlexaJsonParser must join keyword rows, and the
 * Snov, Skrapp and BBB model types each have a fixed ToString layout. The culture is set to
 * invariant so that doubles print with a dot.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JsonParser1.Models;
using Xunit;

public class ModelTests
{
    /// <summary>
    /// One ld+json LocalBusiness whose location has geo, address and telephone parts, so each part
    /// of the profile can be removed and checked on its own.
    /// </summary>
    const string ProfilePage = "<html><head><script type=\"application/ld+json\">{\"@type\":\"LocalBusiness\",\"name\":\"Acme\",\"legalName\":\"Acme Ltd\","
        + "\"address\":{\"streetAddress\":\"1 Main St\",\"addressLocality\":\"Springfield\",\"addressRegion\":\"IL\",\"addressCountry\":\"US\",\"postalCode\":\"62701\"},"
        + "\"foundingDate\":\"1999\",\"employee\":[{\"honorificPrefix\":\"Mr\",\"givenName\":\"John\",\"familyName\":\"Smith\",\"jobTitle\":\"CEO\"}],"
        + "\"location\":{\"geo\":{\"latitude\":1.5,\"longitude\":-2.25},\"address\":{\"streetAddress\":\"2 Side St\"},\"telephone\":\"555\"},\"telephone\":\"555-1\"}</script></head><body></body></html>";

    [Fact]
    public void CompanyProfilePageGivesItsProfileLines()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Lines in order: name, legal name, space-joined address, founding date, employees,
        // location, telephone.
        Assert.Equal("Acme\nAcme Ltd\n1 Main St Springfield IL US 62701\n1999\nMr John Smith(CEO)\n1.5 -2.25 2 Side St     555\n555-1", BBBJsonParser.ParseJsonFromHtml(ProfilePage).ToString());
        // Removing geo and the location address leaves only separators ahead of the location
        // telephone.
        string noGeoNorAddress = ProfilePage.Replace("\"geo\":{\"latitude\":1.5,\"longitude\":-2.25},\"address\":{\"streetAddress\":\"2 Side St\"},", string.Empty);
        Assert.Equal("Acme\nAcme Ltd\n1 Main St Springfield IL US 62701\n1999\nMr John Smith(CEO)\n  555\n555-1", BBBJsonParser.ParseJsonFromHtml(noGeoNorAddress).ToString());
        // With only a name, the six remaining lines are empty, which leaves six newlines after
        // "Acme".
        Assert.Equal("Acme\n\n\n\n\n\n", BBBJsonParser.ParseJsonFromHtml("<html><head><script type=\"application/ld+json\">{\"name\":\"Acme\"}</script></head></html>").ToString());
        // A page without the ld+json script must throw a plain Exception carrying this message.
        Exception missing = Assert.Throws<Exception>(() => BBBJsonParser.ParseJsonFromHtml("<html><body><p>no data</p></body></html>"));
        Assert.Equal("Unable to parse Alexa JSON", missing.Message);
    }

    [Fact]
    public void KeywordBlockGivesItsKeywordLine()
    {
        // Only the "keywords" rows reach the output: each row's first value, then its second value
        // in parentheses, with rows joined by a space.
        string block = "{\"spothspheat112-dd66666\":[[{\"value\":\"drop\"},{\"value\":\"0\"}]],\"keywords\":[[{\"title\":\"k\",\"value\":\"shoes\"},{\"title\":\"s\",\"value\":\"12\"}],[{\"value\":\"boots\"},{\"value\":\"7\"}]]}";
        Assert.Equal("shoes(12) boots(7)", AlexaJsonParser.ParseJson(block));
        Assert.ThrowsAny<Exception>(() => AlexaJsonParser.ParseJsonFromHtml("<html><body><p>no data</p></body></html>"));
    }

    [Fact]
    public void ModelLinesFollowTheirFieldOrder()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Fields are joined by '#': domain, email, first and last name separated by a space,
        // position, source page.
        SnovDomainEmailsTopItem snov = new SnovDomainEmailsTopItem { SnovDomainEmailsDomain = "d.example", SnovDomainEmailsEmails = new List<SnovDomainEmailsEmailItem> { new SnovDomainEmailsEmailItem { SnovDomainEmailsEmail = "a@d.example", SnovDomainEmailsFirstName = "Ann", SnovDomainEmailsLastName = "Lee", SnovDomainEmailsPosition = "CTO", SnovDomainEmailsSourcePage = "p" } } };
        Assert.Equal("d.example#a@d.example#Ann Lee#CTO#p", snov.ToString());
        // With no emails, the email fields are empty, but all four '#' separators are still
        // written.
        Assert.Equal("d.example####", new SnovDomainEmailsTopItem { SnovDomainEmailsDomain = "d.example" }.ToString());
        Assert.Equal("d.example#42", new SnovDomainCountItem { SnovDomainCountDomain = "d.example", SnovDomainCountResult = 42 }.ToString());
        // The status comes from the nested quality item, not from the top item.
        Assert.Equal("a@d.example#90#valid", new SkrappeMailResultTopItem { SkrappeMailResultEmail = "a@d.example", SkrappeMailResultAccuracy = 90, SkrappeMailResultQuality = new SkrappeMailResultQualityItem { SkrappeMailResultStatus = "valid" } }.ToString());
        Assert.Equal("Mr John Smith(CEO)", new BBBEmployee { BBBHonorificPrefix = "Mr", BBBGivenName = "John", BBBFamilyName = "Smith", BBBJobTitle = "CEO" }.ToString());
        Assert.Equal("1.5 -2.25", new GeoCoordinates { BBBLatitude = 1.5, BBBLongitude = -2.25 }.ToString());
    }
}
