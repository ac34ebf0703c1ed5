using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using Newtonsoft.Json;

public class Neverbouncedetails : MonoBehaviour
{
    public InputField mainInputField;
    public Text fName;
    public Text lName;
    public Text email;
    public Text plan;
    public Text resetDate;
    public Text callsUsed;
    public Text callsLeft;
    public Text neverbouncewrongk;
    public Toggle neverbounceActive;
    public Text vers;

    string vna;

    void VersionCheck()
    {
        if(vna == "Pro")
        {
            vers.text = "Pro Version";
        }
        else if(vna == "Lite")
        {
            vers.text = "Lite Version";
        }
        else
        {
            vers.text = "Unknown Version";
        }
    }
    void Start()
    {
        DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "3/EKMNJrol", new object[] { this });

        //hide wrong k
        neverbouncewrongk.text = string.Empty;

        ReadActive();

        //read saved apikey
        LoadSavedKey();
    }

    public void LoadWebsite()
    {
        Application.OpenURL("https://app.neverbounce.com/apps/download");
    }

    public void UpdateKey()
    {
        //get the main string from the inputfield
        string MainInputValue = mainInputField.text.Trim();

        //set the api key to this
        AppConfig.neverbounceapi = MainInputValue;

        //start the request
        new HTTPRequest( new Uri("https://api.neverbounce.com/v4.1/account/info?key=" + MainInputValue), NeverBounceRequestCallback_OnRequestFinished).Send();
    }

    void NeverBounceRequestCallback_OnRequestFinished(HTTPRequest req, HTTPResponse resp)
    {
        switch (req.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (resp.IsSuccess)
                { // Everything went as expected!
                    ShowAccountInfo(resp.DataAsText);
                }

                // Log error!
                else
                    Debug.LogWarning(string.Format("NeverBounce Request finished Successfully, but the server sent an error. Status Code: {0} Message: {1} Response: {2}\n",
                                                                    resp.StatusCode,
                                                                    resp.Message,
                                                                    resp.DataAsText));

                //check for wrong key
                if (resp.DataAsText.Contains("incorrect_login"))
                {
                    ClearKeyDisplay();
                }
                break;

            case HTTPRequestStates.Error:
                Debug.LogError("NeverBounce Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception"));
                break;

            case HTTPRequestStates.Aborted:
                Debug.LogWarning("NeverBounce Request Aborted!");
                break;

            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("NeverBounce Connection Timed Out!");
                break;

            case HTTPRequestStates.TimedOut:
                Debug.LogError("NeverBounce Processing the request Timed Out!");
                break;
        }
    }

    internal void ShowAccountInfo(string json)
    {
        neverbouncewrongk.text = string.Empty;

        if (json.Contains("Bad API secret or public key"))
        {
            ClearKeyDisplay();
            return;
        }

        //create object from json
        JsonParser1.Models.NeverBounceAccountTopItem neverBounceAccountItem = JsonConvert.DeserializeObject<JsonParser1.Models.NeverBounceAccountTopItem>(json);

        //convert the object to a string for debug purposes
        neverBounceAccountItem.ToString();

        //this is the response of the actual call
        string NeverBounceResponse = neverBounceAccountItem.NeverBounceAccountStatus;

        //a wrong key is answered with an error status and no credits
        if (NeverBounceResponse == "auth_failure")
        {
            ClearKeyDisplay();
            return;
        }

        //free credits remaining
        int TotalRemainingCreditsFree = neverBounceAccountItem.NeverBounceAccountCreditsInfo.NeverBounceAccountFreeCreditsRemaining;

        //paid credits remaining
        int TotalRemainingCreditsPaid = neverBounceAccountItem.NeverBounceAccountCreditsInfo.NeverBounceAccountPaidCreditsRemaining;

        //int to string
        string Final = (TotalRemainingCreditsFree + TotalRemainingCreditsPaid).ToString();

        //set the text
        callsLeft.text = Final;

        //save the key to file
        string keyFilePath = string.Empty;

        string apiKey = AppConfig.neverbounceapi;

        keyFilePath = AppConfig.GetDataPath() + "neverBounceKey.ixralia";

        try
        {
            //encrypt the key to a byte array
            byte[] encryptedBytes = (byte[])DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", new object[] { apiKey, "ENCRYPTION_KEY_PLACEHOLDER", false });

            //create and open the save file
            using (Stream savefileStream = File.Create(keyFilePath))
            {
                //write the encrypted bytes into the save file
                savefileStream.Write(encryptedBytes, 0, encryptedBytes.Length);
            }
        }
        catch (System.Exception)
        {
        }
    }

    internal void ClearKeyDisplay()
    {
        neverbouncewrongk.text = "Not Connected";

        //set the text
        callsLeft.text = String.Empty;

        //delete file
        File.Delete(AppConfig.GetDataPath() + "neverBounceKey.ixralia");
    }

    internal void LoadSavedKey()
    {
        //get the save file path
        string keyFilePath = String.Empty;

        keyFilePath = AppConfig.GetDataPath() + "neverBounceKey.ixralia";

        //make sure the file exists
        if (File.Exists(keyFilePath))
        {
            //saved api key
            string savedKey;

            string str = keyFilePath;
            string str1 = "ENCRYPTION_KEY_PLACEHOLDER";
            object[] l = null;
            l = new object[] { str, str1 };
            savedKey = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", l);

            //display the returned key on screen

            mainInputField.text = savedKey;
            AppConfig.neverbounceapi = savedKey;
            UpdateKey();
        }
    }

    public void GoOptions()
    {
        if (neverbounceActive.isOn == true)
        {
            PlayerPrefs.SetInt("neverbounceActive", 1);
            AppConfig.NEVERBOUNCEACTIVE = true;
        }
        else
        {
            PlayerPrefs.SetInt("neverbounceActive", 0);
            AppConfig.NEVERBOUNCEACTIVE = false;
        }

        UnityEngine.SceneManagement.SceneManager.LoadScene("Options");
    }

    public void ReadActive()
    {
        if (PlayerPrefs.GetInt("neverbounceActive") == 1)
        {
            neverbounceActive.isOn = true;
            AppConfig.NEVERBOUNCEACTIVE = true;
        }
        else
        {
            neverbounceActive.isOn = false;
            AppConfig.NEVERBOUNCEACTIVE = false;
        }
    }
}
