/*
 * Drives the email-validation and website-contact screens through the Scene harness: each test
 * seeds the databases, loads a screen, presses its controls, waits for the done panel and then
 * checks stored rows, exported text files and AppConfig flags. AppConfig fields and
 * HTTPManager.RequestTimeout are static, so their values outlive each Scene and must be set before
 * the press that starts requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BestHTTP;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class VerificationTests
{
    /// <summary>
    /// Seeds four addresses, each with a second column of 0 in saveemails, so any row later read
    /// with websiteknown = 1 was set by a validation run.
    /// </summary>
    const string Emails = "insert into emailcontacts(email) values ('someone@bluepeak.example'), ('anna.berg@northwind.example'), ('nobody@northwind.example'), ('nils.eklund@quietharbor.example');"
        + "insert into saveemails values ('someone@bluepeak.example', 0), ('anna.berg@northwind.example', 0), ('nobody@northwind.example', 0), ('nils.eklund@quietharbor.example', 0);";

    /// <summary>
    /// Connects the ZeroBounce key on its screen, then goes to the test screen and validates the emails.
    /// </summary>
    static List<string> ValidateEmails(Scene scene, TimeSpan requestTimeout)
    {
        scene.Load<Zerobouncedetails>();
        scene.Do("type mainInputField zb-test-key-2222");
        scene.Do("press UpdateKey");
        // Waiting for callsLeft to fill in holds the test on the key screen until the key update
        // has answered, before the test screen is loaded.
        scene.WaitFor(() => scene.Text("callsLeft") != string.Empty);
        scene.Load<Zerobouncetest>();
        // Set before the press so the whole run uses it; TimeSpan.Zero makes every request time
        // out.
        HTTPManager.RequestTimeout = requestTimeout;
        scene.Do("press TestZeroBounce");
        scene.WaitFor(() => scene.Find<Canvas>("donepanel").enabled);
        // Ordered by address, so callers can compare against a sorted array.
        return scene.Rows("emailcontacts", "select website from saveemails where websiteknown = 1 order by website");
    }

    [Fact]
    public void ZeroBounceTestCountsTheEmailsAndMarksTheCollectedOnes()
    {
        using (Scene scene = new Scene())
        {
            scene.CreateDatabases(Emails);
            scene.Load<Zerobouncetest>();
            Assert.Equal("Found 4 emails to test", scene.Text("emailstotest"));
            // The screen exports one line per address to emails-all.txt.
            Assert.Equal(4, File.ReadAllLines(scene.DataPath + "emails-all.txt").Length);

            List<string> marked = ValidateEmails(scene, TimeSpan.FromSeconds(30));
            // Two of the four seeded addresses come back marked in this run.
            Assert.Equal(new[] { "nils.eklund@quietharbor.example", "someone@bluepeak.example" }, marked);
            Assert.True(AppConfig.ZEROBOUNCETOUCHED);
        }
    }

    [Fact]
    public void ZeroBounceTestWithNoEmailsGoesToOptions()
    {
        using (Scene scene = new Scene())
        {
            scene.CreateDatabases(string.Empty);
            // Making ZeroBounceTest the active scene first means the later name check shows that
            // loading the screen with no emails switched it to options.
            SceneManager.LoadScene("ZeroBounceTest");
            scene.Load<Zerobouncetest>();
            Assert.Equal("options", SceneManager.GetActiveScene().name);
            // With nothing to test, no export file is written.
            Assert.False(File.Exists(scene.DataPath + "emails-all.txt"));
        }
    }

    [Fact]
    public void CollectedStatusesFollowOnlyVerifiedAndTimeouts()
    {
        try
        {
            using (Scene scene = new Scene())
            {
                scene.CreateDatabases(Emails);
                // Only-verified mode marks three of the four addresses.
                AppConfig.onlyverified = true;
                Assert.Equal(new[] { "anna.berg@northwind.example", "nils.eklund@quietharbor.example", "someone@bluepeak.example" }, ValidateEmails(scene, TimeSpan.FromSeconds(30)));
            }
            using (Scene scene = new Scene())
            {
                scene.CreateDatabases(Emails);
                AppConfig.onlyverified = false;
                // With every request timed out and onlyverified off, all four addresses still end
                // up marked.
                Assert.Equal(4, ValidateEmails(scene, TimeSpan.Zero).Count);
            }
        }
        finally
        {
            // Reset because the flag is static and would otherwise leak into later tests.
            AppConfig.onlyverified = false;
        }
    }

    [Fact]
    public void HunterTestListsTheWebsitesAndStoresTheContactsFound()
    {
        using (Scene scene = new Scene())
        {
            // The duplicate website is inserted on purpose: the count and export list each site
            // once, in the order first inserted.
            scene.CreateDatabases("insert into websites values ('northwind.example'), ('bluepeak.example'), ('northwind.example');");
            scene.Load<Voilanorberttest>();
            Assert.Equal("Found 2 websites to test", scene.Text("websitestotest"));
            Assert.Equal(new[] { "northwind.example", "bluepeak.example" }, File.ReadAllLines(scene.DataPath + "website-all.txt"));

            AppConfig.hunterapi = "hunter-test-key-3333";
            scene.Do("press TestHunterio");
            scene.WaitFor(() => scene.Find<Canvas>("donepanel").enabled);

            // Each row comes back as one string with its fields joined by "|".
            List<string> contacts = scene.Rows("emailcontacts", "select email, fullname, webaddress, source from emailcontacts order by email");
            Assert.Equal(8, contacts.Count);
            Assert.Contains("anna.berg@northwind.example|Anna Berg||northwind.example|Hunter", contacts);
            // A contact found without a name keeps an empty name field.
            Assert.Contains("okafor@northwind.example||northwind.example|Hunter", contacts);
            Assert.Contains("elena.rossi@bluepeak.example|Elena Rossi||bluepeak.example|Hunter", contacts);
            Assert.Contains("bluepeak.example|Elena Rossi||elena.rossi@bluepeak.example|IT|Hunter", scene.Rows("savedcontacts", "select * from websitecontacts"));
            // Both databases end up with one row per found contact, eight in each.
            Assert.Equal(8, scene.Rows("savedcontacts", "select * from websitecontacts").Count);
            Assert.True(AppConfig.HUNTERTOUCHED);
        }
    }

    [Fact]
    public void FailedHunterRequestsStillFinish()
    {
        using (Scene scene = new Scene())
        {
            scene.CreateDatabases("insert into websites values ('northwind.example'), ('bluepeak.example');");
            scene.Load<Voilanorberttest>();
            AppConfig.hunterapi = "hunter-test-key-3333";
            // A zero timeout makes both lookups fail.
            HTTPManager.RequestTimeout = TimeSpan.Zero;
            scene.Do("press TestHunterio");
            scene.WaitFor(() => scene.Find<Canvas>("donepanel").enabled);
            Assert.Empty(scene.Rows("emailcontacts", "select * from emailcontacts"));
            // Progress still counts every website even though each request failed.
            Assert.Equal("Tested Website: 2 of 2", scene.Text("pleasewait"));
        }
    }
}
