/*
 * Tests the People screen. Removing an uploaded file must clear both inputs, reset
 * AppConfig.frDomainsUploaded and move UploadCanvas down to y -2000. The helpers must strip the
 * scheme, "www" and the path from domains, count words, and map a country name to its two-letter
 * code.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PeopleTests
{
    [Fact]
    public void RemovingTheUploadedFileClearsTheFieldsAndHidesTheUpload()
    {
        using (Scene scene = new Scene())
        {
            scene.Load<People>();
            scene.Do("type locationInput Berlin");
            scene.Do("type businessTypeInput dentist");
            // Setting the count to 1 makes the zero assert prove that OnRemoveFile reset it.
            AppConfig.frDomainsUploaded = 1;
            scene.Do("press OnRemoveFile");
            Assert.Equal(string.Empty, scene.Find<InputField>("locationInput").text);
            Assert.Equal(string.Empty, scene.Find<InputField>("businessTypeInput").text);
            Assert.Equal(0, AppConfig.frDomainsUploaded);
            Assert.Equal(new Vector3(55f, -2000, 0), GameObject.Find("UploadCanvas").transform.localPosition);
        }
    }

    [Fact]
    public void PlainHelpersCleanDomainsCountWordsAndFindCountryCodes()
    {
        using (Scene scene = new Scene())
        {
            People people = scene.Load<People>();
            Assert.Equal("example.com", people.Cleadomain("https://www.example.com/about"));
            // An upper-case "WWW" and mixed case still give a lower-case bare domain.
            Assert.Equal("example.com", people.Cleadomain("WWW.Example.com/"));
            // A double space does not add a word, and empty input counts as zero.
            Assert.Equal(3, people.wordcounter("one two  three"));
            Assert.Equal(0, people.wordcounter(string.Empty));
            Assert.Equal("DE", people.ReturnCountryCode("Germany"));
        }
    }
}
