/*
 * Lets the user enter a ZeroBounce key, checks it with a remote service, shows the remaining
 * credits and saves the key to zerobounce.txt. Start runs a DynamicInvoker program with this
 * instance, restores the active toggle from PlayerPrefs and reloads any saved key. A reloaded key
 * goes through UpdateKey again, so it is rechecked on each visit. Replies flow from
 * OnRequestFinished into SaveCredits or ShowInvalidKey, and ShowInvalidKey deletes the saved file.
 * GoOptions stores the toggle and opens the scraper scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using Debug = UnityEngine.Debug;
using UnityEngine.SceneManagement;
using BestHTTP;

public class Zerobouncedetails : MonoBehaviour
{
	public InputField mainInputField;
	public Text fName;
	public Text lName;
	public Text email;
	public Text plan;
	public Text resetDate;
	public Text callsUsed;
	public Text callsLeft;
	public Text zerobouncewrongk;
	
	public Toggle zerobounceActive;
	public Text vers;

	private string versionCode;

	/// <summary>
	/// JsonUtility needs this class to be Serializable, and it maps the JSON key Credits to the
	/// public field of the same name.
	/// </summary>
	[Serializable]
    public class zerobounce0
    {
        public string Credits;
    }
	void Start()
	{
		DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "-&@J:NJroT", new object[] { this });
		zerobouncewrongk.text = string.Empty;
		ReadActive();
		LoadSavedKey();
	}
	public void LoadWebsite()
	{
		Application.OpenURL("https://www.zerobounce.net/members/API");
	}
	public void UpdateKey()
	{
		var key = mainInputField.text.Trim();
		// The key is stored before the check replies, so SaveCredits saves this value.
		AppConfig.zerobounceapi = key;
		new BestHTTP.HTTPRequest(new Uri("https://service.example/GCData/insales/getzerokey.php?k=" + key), OnRequestFinished).Send();
	}
	void OnRequestFinished(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res)
	{
		switch (req.State)
		{
			case BestHTTP.HTTPRequestStates.Finished:
				
				if (res.IsSuccess)
				{
					SaveCredits(res.DataAsText);
				}
				else
				{
					Debug.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
						res.StatusCode,
						res.Message,
						res.DataAsText));
				}
				// Reached even after a failed status. A body containing 999 is treated as a
				// rejected key, which clears the label and deletes the saved file.
				if(res.DataAsText.Contains("999"))
				{
					ShowInvalidKey();
					return;
				}
				break;

			// The request finished with an unexpected error. The request's Exception property may contain more info about the error.
			case BestHTTP.HTTPRequestStates.Error:
				Debug.LogError("Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception"));
				break;

			// The request aborted, initiated by the user.
			case BestHTTP.HTTPRequestStates.Aborted:
				Debug.LogWarning("Request Aborted!");
				break;

			// Connecting to the server is timed out.
			case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
				Debug.LogError("Connection Timed Out!");
				break;

			// The request didn't finished in the given time.
			case BestHTTP.HTTPRequestStates.TimedOut:
				Debug.LogError("Processing the request Timed Out!");
				break;
			}
	}
	internal void SaveCredits(string jsonString)
	{
		zerobouncewrongk.text = string.Empty;

		Stream destination;
		
		// A body containing "wrong" is treated as a rejected key before any parsing happens.
		if(jsonString.Contains("wrong"))
		{
			ShowInvalidKey();
			return;
		}

		zerobounce0 result = UnityEngine.JsonUtility.FromJson<zerobounce0>(jsonString);
		callsLeft.text = result.Credits;
		var keyFilePath = String.Empty;
		var apiKey = AppConfig.zerobounceapi;
		keyFilePath = AppConfig.GetDataPath() + "zerobounce.txt";
		try
		{
			var passwordString = "<file-password>";
			var alAes = false;
			// A DynamicInvoker evaluation turns the key, password and flag into the bytes written
			// to the file. Any failure here or while writing is swallowed, which leaves the key
			// unsaved without notice.
			var encr = (byte[])DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "VML.fNJrpt", new object[] { apiKey, passwordString, alAes });

			using (destination = File.OpenWrite(keyFilePath))
			{
				destination.Write(encr, 0, encr.Length);
			}
		}
		catch (Exception)
		{
		}
	}
	internal void ShowInvalidKey()
	{
		zerobouncewrongk.text = "Sorry, you see nothing hear because you entered the wrong key.";
		callsLeft.text =String.Empty;
		// Deleting the file stops LoadSavedKey from restoring this key next time; a missing file
		// is not an error.
		File.Delete(AppConfig.GetDataPath() + "zerobounce.txt");
	}
	internal void LoadSavedKey()
	{
		var readApiTextFile = String.Empty;
        readApiTextFile = AppConfig.GetDataPath() + "zerobounce.txt";
        if(File.Exists(readApiTextFile))
        {
        	string readfilestring = readApiTextFile;
        	string passwordstring = "<file-password>";
        	// Uses the same evaluation and password that SaveCredits used to write the file.
        	string readapi = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "6AUPWNJro1", new object[] { readfilestring, passwordstring });
        
            mainInputField.text = readapi;
            AppConfig.zerobounceapi = readapi;
            UpdateKey();
        }
	}
	public void GoOptions()
	{
		if (zerobounceActive.isOn) 
    	{ 
    		PlayerPrefs.SetInt("zerobounceactive", 1);
    		AppConfig.ZEROBOUNCEACTIVE = true;
    	} 
    	else 
    	{ 
    		PlayerPrefs.SetInt("zerobounceactive", 0);
    		AppConfig.ZEROBOUNCEACTIVE = false;
    	}
		SceneManager.LoadScene("scraper");
	}
	public void ReadActive()
	{
		// GetInt returns 0 for a missing key, so the toggle starts off until GoOptions has saved
		// it.
		if(PlayerPrefs.GetInt("zerobounceactive") == 1)
        {
            zerobounceActive.isOn = true;
            AppConfig.ZEROBOUNCEACTIVE = true;
            return;
        }
        zerobounceActive.isOn = false;
		AppConfig.ZEROBOUNCEACTIVE = false;
	}
	void SetVers()
	{
		if(versionCode == "61236553958")
		{
			vers.text = "Full 03PR";
		}
		else if(versionCode == "61300879936")
		{
			vers.text = "Free TWJS";
		}
		else
		{
			vers.text = "Not any";
		}
	}
}
