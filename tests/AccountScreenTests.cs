/*
 * Drives the NeverBounce and ZeroBounce account screens through Scene. Typing a key and pressing
 * UpdateKey must fill callsLeft with the account's credits and store the key in AppConfig. An
 * unrecognized key, or an auth_failure reply, must instead clear callsLeft and set the screen's
 * error text. A theory checks that each screen's active toggle is kept across a trip to its
 * options scene and is read back into both the toggle and its static AppConfig field.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AccountScreenTests
{
    [Fact]
    public void NeverBounceKeyShowsCreditsAndAnUnknownKeyDisconnects()
    {
        using (Scene scene = new Scene())
        {
            scene.Load<Neverbouncedetails>();
            scene.Do("type mainInputField nb-test-key-1111");
            scene.Do("press UpdateKey");
            // The key check finishes over later frames, so the asserts that follow would see the
            // still-empty text without this wait.
            scene.WaitFor(() => scene.Text("callsLeft") != string.Empty);
            Assert.Equal("9550", scene.Text("callsLeft"));
            Assert.Equal("nb-test-key-1111", AppConfig.neverbounceapi);

            // The same screen is reused, so callsLeft still holds "9550" here; the final assert
            // only passes if the failed check clears it.
            scene.Do("type mainInputField nb-unknown-key");
            scene.Do("press UpdateKey");
            scene.WaitFor(() => scene.Text("neverbouncewrongk") != string.Empty);
            Assert.Equal("Not Connected", scene.Text("neverbouncewrongk"));
            Assert.Equal(string.Empty, scene.Text("callsLeft"));
        }
    }

    [Fact]
    public void NeverBounceFailedLoginRepliesDisconnect()
    {
        using (Scene scene = new Scene())
        {
            Neverbouncedetails screen = scene.Load<Neverbouncedetails>();
            // Seeding "12" gives the empty-string assert meaning, because it can then only pass if
            // ShowAccountInfo cleared the field.
            scene.Find<Text>("callsLeft").text = "12";
            screen.ShowAccountInfo("{\"status\":\"auth_failure\",\"message\":\"Bad API secret or public key\"}");
            Assert.Equal("Not Connected", scene.Text("neverbouncewrongk"));
            Assert.Equal(string.Empty, scene.Text("callsLeft"));

            scene.Find<Text>("callsLeft").text = "12";
            // With a saved key file present, this case also requires an "Invalid API key" reply to
            // delete that file.
            File.WriteAllText(scene.DataPath + "neverBounceKey.ixralia", "saved");
            screen.ShowAccountInfo("{\"status\":\"auth_failure\",\"message\":\"Invalid API key 'nb-old-key'\"}");
            Assert.Equal("Not Connected", scene.Text("neverbouncewrongk"));
            Assert.Equal(string.Empty, scene.Text("callsLeft"));
            Assert.False(File.Exists(scene.DataPath + "neverBounceKey.ixralia"));
        }
    }

    [Fact]
    public void ZeroBounceKeyShowsCreditsAndAWrongKeyClearsThem()
    {
        using (Scene scene = new Scene())
        {
            scene.Load<Zerobouncedetails>();
            scene.Do("type mainInputField zb-test-key-4444");
            scene.Do("press UpdateKey");
            scene.WaitFor(() => scene.Text("callsLeft") != string.Empty);
            Assert.Equal("40", scene.Text("callsLeft"));
            Assert.Equal("zb-test-key-4444", AppConfig.zerobounceapi);

            scene.Do("type mainInputField zb-wrong-key");
            scene.Do("press UpdateKey");
            scene.WaitFor(() => scene.Text("zerobouncewrongk") != string.Empty);
            // ZeroBounce's error text is matched by substring, while NeverBounce's is matched
            // exactly.
            Assert.Contains("wrong key", scene.Text("zerobouncewrongk"));
            Assert.Equal(string.Empty, scene.Text("callsLeft"));
        }
    }

    [Theory]
    [InlineData("Neverbouncedetails", "neverbounceActive", "Options", "NEVERBOUNCEACTIVE")]
    [InlineData("Zerobouncedetails", "zerobounceActive", "scraper", "ZEROBOUNCEACTIVE")]
    public void ServiceToggleIsKeptAndReadBack(string screen, string toggle, string optionsScene, string setting)
    {
        using (Scene scene = new Scene())
        {
            // Each pass reloads the screen, so both the on and the off state are stored and
            // restored from scratch.
            foreach (bool on in new[] { true, false })
            {
                scene.Load(screen);
                scene.Do("toggle " + toggle + (on ? " on" : " off"));
                scene.Do("press GoOptions");
                Assert.Equal(optionsScene, SceneManager.GetActiveScene().name);

                // Forcing the opposite value into the static field by reflection means the asserts
                // below can only pass if ReadActive restores what GoOptions stored.
                typeof(AppConfig).GetField(setting).SetValue(null, !on);
                scene.Load(screen);
                scene.Do("press ReadActive");
                Assert.Equal(on, scene.Find<Toggle>(toggle).isOn);
                Assert.Equal(on, typeof(AppConfig).GetField(setting).GetValue(null));
            }
        }
    }
}
