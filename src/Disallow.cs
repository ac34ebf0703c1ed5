using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using BestHTTP;
using Newtonsoft.Json;
using UI.Dialogs;
using I2.Loc;
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member



public class Disallow : MonoBehaviour
{
    public ToggleGroup licenseToggleGroup;
    public Toggle standardToggle;
    public Toggle businessToggle;
    public Toggle  oneEmail;
    public Toggle  oneContact;
    public Toggle  roleMails;
    public Toggle  catchallEmails;
    public Toggle  geo;
    public Toggle  removenowebsite;
    public Toggle  removenoemail;
    public Toggle  targetedcity;	
	public Toggle  peopleeverify;	
	
	
	
    private string gcDisallow;
    private string gcDisallow1;
    private string gcContactsDisallow;
    private string gcContactsDisallow1;
    private string gcSettings;
    private string gcSettings1;
    private string gcSettingsPath;
    private string gcDisallowPath;
    private string gcContactsDisallowPath;
	
	public Text Cname;
	

    public Text vers;
	
    private string vers2;

    public InputField mainInputField;

	private string riInstallFolder = string.Empty;
	
    // Use this for initialization

    void Start()
    {
        standardToggle.isOn = true;
		businessToggle.isOn = false;
		oneEmail.isOn = false;
		oneContact.isOn = false;
		roleMails.isOn = false;
		catchallEmails.isOn = false;
		geo.isOn = false;
		
		
		Cname.text = AppConfig.apg;
		
		roleMails.onValueChanged.AddListener(Rolemailsclick);
		
		
		
		
		
		

        riInstallFolder = AppConfig.GetDataPath();
        gcSettings = riInstallFolder + StringTable.Get(177144409);
        gcSettings1 = riInstallFolder + StringTable.Get(177144383);
        gcDisallow = riInstallFolder + StringTable.Get(177144349);
        gcDisallow1 = riInstallFolder + StringTable.Get(177144811);

        gcContactsDisallow = riInstallFolder + StringTable.Get(177144817);
        gcContactsDisallow1 = riInstallFolder + StringTable.Get(177144794);
        gcSettingsPath = gcSettings;
        gcDisallowPath = gcDisallow;
        gcContactsDisallowPath = gcContactsDisallow;

        

        if (!File.Exists(gcSettingsPath))
        {
            oneEmail.isOn = true;
            oneContact.isOn = true;
            roleMails.isOn = false;
        }
        else
        {

            LoadOpt();

        }

        
        LoadDisallowedMail();


        LoadDisallowedContacts();

        DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "^kdo+NJro." , new object[] { this });
    }

    private void Rolemailsclick(Toggle value)
    {
        if (roleMails.isOn)
        {

            InputField curInputField = GameObject.Find(StringTable.Get(177144739)).GetComponent<InputField>();

            gcDisallowPath = AppConfig.GetDataPath() + StringTable.Get(177144714);
            curInputField.text = File.ReadAllText(gcDisallowPath);
        }

        if (roleMails.isOn == false)
        {

            InputField curInputField = GameObject.Find(StringTable.Get(177144739)).GetComponent<InputField>();

            gcDisallowPath = AppConfig.GetDataPath() + StringTable.Get(177144685);
            curInputField.text = File.ReadAllText(gcDisallowPath);
        }


    }



    void setversion()
    {
        if (vers2 == StringTable.Get(177160118))
        {

            vers.text = StringTable.Get(177160072);
            
			standardToggle.isOn = true;
			return;
        }

        if (vers2 == StringTable.Get(177160095))
        {
            vers.text = StringTable.Get(177160081);
            
			businessToggle.isOn = true;
            return;
        }

        vers.text = StringTable.Get(177160032);
    }


    // Update is called once per frame
    void Update()
    {
        if (AppConfig.aso.azs() == 0x06 && vers.text != StringTable.Get(177160032))
        {
            vers.text = StringTable.Get(177160032);
       
		AppConfig.apg = StringTable.Get(177160010);
		}
    }

    public void LoadDisallowedMail()
    {
		
		InputField curInputField = GameObject.Find(StringTable.Get(177144739)).GetComponent<InputField>();
		
		
		if (roleMails.isOn)
        {
			
			gcDisallowPath = AppConfig.GetDataPath() + StringTable.Get(177144714);
			
		}
		
		if (roleMails.isOn == false)
        {
					
			gcDisallowPath = AppConfig.GetDataPath() + StringTable.Get(177144685);
			
		}
			
			
		curInputField.text = File.ReadAllText(gcDisallowPath);

        
    }

    public void LoadDisallowedContacts()
    {
        InputField curInputField = GameObject.Find(StringTable.Get(177144664)).GetComponent<InputField>();

        curInputField.text = File.ReadAllText(gcContactsDisallowPath);
    }

    public void SaveDisallowedMail()
    {
		InputField curInputField = GameObject.Find(StringTable.Get(177144739)).GetComponent<InputField>();
		
		
		if (roleMails.isOn)
        {
			
			gcDisallowPath = AppConfig.GetDataPath() + StringTable.Get(177144714);
			
		}
		
		if (roleMails.isOn == false)
        {
					
			gcDisallowPath = AppConfig.GetDataPath() + StringTable.Get(177144685);
			
		}
		
        if (File.Exists(gcDisallowPath))
        {
            File.Delete(gcDisallowPath);
        }

        using (StreamWriter outputFile = new StreamWriter(gcDisallowPath, true))
        {
            foreach (var txtLine in curInputField.text.Split(Environment.NewLine.ToCharArray()))
            {
                if (txtLine != string.Empty)
                {
                    outputFile.WriteLine(txtLine);
                }
            }
        }
    }

    public void SaveDisallowedContacts()
    {
        InputField curInputField = GameObject.Find(StringTable.Get(177144664)).GetComponent<InputField>();

        if (File.Exists(gcContactsDisallowPath))
        {
            File.Delete(gcContactsDisallowPath);
        }

        using (StreamWriter outputFile = new StreamWriter(gcContactsDisallowPath, true))
        {
            foreach (var txtLine in curInputField.text.Split(Environment.NewLine.ToCharArray()))
            {
                if (txtLine != string.Empty)
                {
                    outputFile.WriteLine(txtLine);
                }
            }
        }
    }

    public void LoadOpt()
    {
        int oneEmailPref;
        int oneContactPref;
        int roleMailsPref;
        int catchallPref;
        int geoPref;
        int removeNoWebsitePref;
        int removeNoEmailPref;
        int targetedCityPref;
        int verifyEmailsPref;
		
        oneEmailPref = PlayerPrefs.GetInt(StringTable.Get(177144613));
        if (oneEmailPref == 0)
        {
            oneEmailPref = 1;
            PlayerPrefs.SetInt(StringTable.Get(177144613), 1);
        }
        oneContactPref = PlayerPrefs.GetInt(StringTable.Get(177144628));
        if (oneContactPref == 0)
        {
            oneContactPref = 1;
            PlayerPrefs.SetInt(StringTable.Get(177144628), 1);
        }
        roleMailsPref = PlayerPrefs.GetInt(StringTable.Get(177144581));
        if (roleMailsPref == 0)
        {
            roleMailsPref = 2;
            PlayerPrefs.SetInt(StringTable.Get(177144581), 2);
        }
        catchallPref = PlayerPrefs.GetInt(StringTable.Get(177144596));
        if (catchallPref == 0)
        {
            catchallPref = 2;
            PlayerPrefs.SetInt(StringTable.Get(177144596), 2);
        }
        geoPref = PlayerPrefs.GetInt(StringTable.Get(177144043));
        if (geoPref == 0)
        {
            geoPref = 2;
            PlayerPrefs.SetInt(StringTable.Get(177144043), 2);
        }
        removeNoWebsitePref = PlayerPrefs.GetInt(StringTable.Get(177144061));
        if (removeNoWebsitePref == 0)
        {
            removeNoWebsitePref = 2;
            PlayerPrefs.SetInt(StringTable.Get(177144061), 2);
        }
        removeNoEmailPref = PlayerPrefs.GetInt(StringTable.Get(177144011));
        if (removeNoEmailPref == 0)
        {
            removeNoEmailPref = 2;
            PlayerPrefs.SetInt(StringTable.Get(177144011), 2);
        }
        targetedCityPref = PlayerPrefs.GetInt(StringTable.Get(177144023));
        if (targetedCityPref == 0)
        {
            targetedCityPref = 2;
            PlayerPrefs.SetInt(StringTable.Get(177144023), 2);
        }
        verifyEmailsPref = PlayerPrefs.GetInt(StringTable.Get(177143970));
        if (verifyEmailsPref == 0)
        {
            verifyEmailsPref = 2;
            PlayerPrefs.SetInt(StringTable.Get(177143970), 2);
        }
		
		
        if (oneEmailPref == 1)
        {
            oneEmail.isOn = true;
        }
        if (oneContactPref == 1)
        {
            oneContact.isOn = true;
        }
        if (roleMailsPref == 1)
        {
            roleMails.isOn = true;
        }
        if (catchallPref == 1)
        {
            catchallEmails.isOn = true;
        }
        if (geoPref == 1)
        {
            geo.isOn = true;
        }
        if (removeNoWebsitePref == 1)
        {
            removenowebsite.isOn = true;
        }
        if (removeNoEmailPref == 1)
        {
            removenoemail.isOn = true;
        }
        if (targetedCityPref == 1)
        {
            targetedcity.isOn = true;
        }
        if (verifyEmailsPref == 1)
        {
            peopleeverify.isOn = true;
        }
    }

    public void SaveOpt()
    {
        if (roleMails.isOn)
        {
            PlayerPrefs.SetInt(StringTable.Get(177144581), 1);
            AppConfig.RoleMails = true;
        }
        else
        {
            PlayerPrefs.SetInt(StringTable.Get(177144581), 2);
            AppConfig.RoleMails = false;
        }

        if (oneContact.isOn)
        {
            PlayerPrefs.SetInt(StringTable.Get(177144628), 1);
            AppConfig.OneContact = true;
        }
        else
        {
            PlayerPrefs.SetInt(StringTable.Get(177144628), 2);
            AppConfig.OneContact = false;
        }

        if (oneEmail.isOn)
        {
            PlayerPrefs.SetInt(StringTable.Get(177144613), 1);
            AppConfig.OneEmail = true;
        }
        else
        {
            PlayerPrefs.SetInt(StringTable.Get(177144613), 2);
            AppConfig.OneEmail = false;
        }

        if (catchallEmails.isOn)
        {
            PlayerPrefs.SetInt(StringTable.Get(177144596), 1);
            AppConfig.AcceptCatchAll = true;
        }
        else
        {
            PlayerPrefs.SetInt(StringTable.Get(177144596), 2);
            AppConfig.AcceptCatchAll = false;
        }
        if (geo.isOn)
        {
            PlayerPrefs.SetInt(StringTable.Get(177144043), 1);
            AppConfig.Geo = true;
        }
        else
        {
            PlayerPrefs.SetInt(StringTable.Get(177144043), 2);
            AppConfig.Geo = false;
        }
        if (removenowebsite.isOn)
        {
            PlayerPrefs.SetInt(StringTable.Get(177144061), 1);
            AppConfig.RemoveNoWebsite = true;
        }
        else
        {
            PlayerPrefs.SetInt(StringTable.Get(177144061), 2);
            AppConfig.RemoveNoWebsite = false;
        }
        if (removenoemail.isOn)
        {
            PlayerPrefs.SetInt(StringTable.Get(177144011), 1);
            AppConfig.RemoveNoEmail = true;
        }
        else
        {
            PlayerPrefs.SetInt(StringTable.Get(177144011), 2);
            AppConfig.RemoveNoEmail = false;
        }
        if (targetedcity.isOn)
        {
            PlayerPrefs.SetInt(StringTable.Get(177144023), 1);
            AppConfig.TargetedCity = true;
        }
        else
        {
            PlayerPrefs.SetInt(StringTable.Get(177144023), 2);
            AppConfig.TargetedCity = false;
        }
        if (peopleeverify.isOn)
        {
            PlayerPrefs.SetInt(StringTable.Get(177143970), 1);
            AppConfig.VerifyEmails = true;
        }
        else
        {
            PlayerPrefs.SetInt(StringTable.Get(177143970), 2);
            AppConfig.VerifyEmails = false;
        }
		
        if (!File.Exists(AppConfig.GetDataPath() + StringTable.Get(177143950)))
        {
            AppConfig.ary = false;
        }
        if (!File.Exists(AppConfig.GetDataPath() + StringTable.Get(177143963)))
        {
            AppConfig.aru = false;
        }
        if (!File.Exists(AppConfig.GetDataPath() + StringTable.Get(177143910)))
        {
            AppConfig.arw = false;
        }
        if (!File.Exists(AppConfig.GetDataPath() + StringTable.Get(177143923)))
        {
            AppConfig.arq = false;
        }
        if (!File.Exists(AppConfig.GetDataPath() + StringTable.Get(177143895)))
        {
            AppConfig.NEVERBOUNCEACTIVE = false;
        }
        if (!File.Exists(AppConfig.GetDataPath() + StringTable.Get(177143865)))
        {
            AppConfig.arm = false;
        }

        if (AppConfig.arm || AppConfig.NEVERBOUNCEACTIVE || AppConfig.arq)
        {
            PlayerPrefs.SetInt(StringTable.Get(177144613), 1);
            AppConfig.OneEmail = true;
        }

        if (AppConfig.arm)
        {
            AppConfig.NEVERBOUNCEACTIVE = false;
            AppConfig.arq = false;
        }
        if (AppConfig.NEVERBOUNCEACTIVE)
        {
            AppConfig.arm = false;
            AppConfig.arq = false;
        }
        if (AppConfig.arq)
        {
            AppConfig.arm = false;
            AppConfig.NEVERBOUNCEACTIVE = false;
        }
		
		
		
    }


    public void OnBackBtn()
    {
        SaveDisallowedMail();
        SaveDisallowedContacts();
        SaveOpt();
        

        SceneManager.LoadScene(StringTable.Get(177143810));
    }
	
	
	public void OnBackBtn2()
    {
        
        SceneManager.LoadScene(StringTable.Get(177158998));
    }
	
	
	public void OnForwardBtn()
    {
       
        SceneManager.LoadScene(StringTable.Get(177143829));
    }
	
	
	public void OnGoApi()
    {
        SaveOpt();
        SceneManager.LoadScene(StringTable.Get(177160124));
    }
	
	
	
	
	
	
	
	
    public void lslog(string line)
    {
        string logFile;
        logFile = AppConfig.GetDataPath() + StringTable.Get(177144394);

        try
        {
            line = line.Replace(StringTable.Get(177144299), string.Empty);
            using (StreamWriter outputLslog = new StreamWriter(logFile, true))
            {
                outputLslog.WriteLine(line);
            }

        }

        catch (Exception)
        {
        }
    }

	
	public void RemoveLicense()
    {
	     DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "T88D_NJrp\\", new object[] { this });	
	}
	
	
	public void Lsread()
	{		   		
		   		
		   		
           
           DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), ">_n;qNJrq8", new object[] { this });   		
		   		
		  }
		
		
	private IEnumerator  SendSupportMail()
	{
		using (UT.MailMessage curMail = new UT.MailMessage().AddTo(StringTable.Get(177145723)).SetSubject(StringTable.Get(177144896)).SetBody(StringTable.Get(177144875) + UnityEngine.SystemInfo.deviceUniqueIdentifier).SetBodyHtml(true))
		{
		

			UT.Mail.Send(
				curMail,
				StringTable.Get(177145085),
				StringTable.Get(177145034),
				StringTable.Get(177145005),
				false,
				null
				);
		}
		
		
		uDialog curDialog1 = uDialog.NewDialog(StringTable.Get(177145016)).SetTitleText(StringTable.Get(177144966), false).SetDimensions(400f, 300f).SetContentText(StringTable.Get(177144834)).AddButton(StringTable.Get(177144911), null, true, false);
			
			yield return null;
			
            Localize[] componentsInChildren = curDialog1.GetComponentsInChildren<Localize>();

            for (int j = 0; j < componentsInChildren.Length; j++)
            {
                Localize localize = componentsInChildren[j];
                localize.Term = localize.GetComponent<Text>().text;  
				
				
            }
	}
	
	
	private IEnumerator  SendLogMail()
	{
		
        using (UT.MailMessage curMail = new UT.MailMessage().AddTo(StringTable.Get(177145723)).SetSubject(StringTable.Get(177145688)).SetBody(StringTable.Get(177145656) + UnityEngine.SystemInfo.deviceUniqueIdentifier).SetBodyHtml(true).AddAttachment(AppConfig.GetDataPath() + StringTable.Get(177144394)))
        {
			UT.Mail.Send(
				curMail,
				StringTable.Get(177145085),
				StringTable.Get(177145034),
				StringTable.Get(177145005),
				false,
				null
				);
		}
		
		
		uDialog curDialog1 = uDialog.NewDialog(StringTable.Get(177145016)).SetTitleText(StringTable.Get(177144966), false).SetDimensions(400f, 300f).SetContentText(StringTable.Get(177144977)).AddButton(StringTable.Get(177144911), null, true, false);
			
			yield return null;
			
            Localize[] componentsInChildren = curDialog1.GetComponentsInChildren<Localize>();

            for (int j = 0; j < componentsInChildren.Length; j++)
            {
                Localize localize = componentsInChildren[j];
                localize.Term = localize.GetComponent<Text>().text;  
				
				
            }
	}
		
		
		
	void OnApplicationQuit()
	{
		
	}
	
	
	public void ResetDefault()
	{
		riInstallFolder = AppConfig.GetDataPath();
        File.Copy(AppConfig.GetDefaultsPath() + StringTable.Get(177144685), riInstallFolder + StringTable.Get(177144685), overwrite: true);

        File.Copy(AppConfig.GetDefaultsPath() + StringTable.Get(177144714), riInstallFolder + StringTable.Get(177144714), overwrite: true);
        LoadDisallowedMail();
        File.Copy(AppConfig.GetDefaultsPath() + StringTable.Get(177144817), riInstallFolder + StringTable.Get(177144817), overwrite: true);
        LoadDisallowedContacts();
	}

    private void Rolemailsclick(bool value)
    {
        Rolemailsclick(roleMails);
    }
} //	end of class

 



public class Domdetailerdetails: MonoBehaviour
{
	public InputField mainInputField;
	public Text rowsleft;
	
	public Text domdetailerwrongk;
	
	public Toggle domdetailerActive;

    public Text vers;

    private string vers2;
	
	void Start ()
	{
		DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "%u?.$NJro&", new object[] { this });
	
		domdetailerwrongk.text = string.Empty;
		
		ReadActive();

        LoadSavedKey();
	}
	
	
	public void UpdateKey()
	{
		String key = mainInputField.text.Trim();
		AppConfig.domdetailerapi = key;

        string url1 = StringTable.Get(177144198);
		url1 = url1 + key;
		
		HTTPRequest request = new HTTPRequest(new Uri(url1), HTTPRequest_OnRequestFinished);
		request.Send();
    }
	
	public void RequestToken()
	{
		Application.OpenURL(StringTable.Get(177152025));
	}
	
	void HTTPRequest_OnRequestFinished(HTTPRequest req, HTTPResponse resp)
    {
        switch (req.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (resp.IsSuccess)// If the response arrived with a status code of 200 - OK, than no error occured
                {
                
					SaveTokenResponse(resp.DataAsText);
                }
                else
                {
                  Debug.LogWarning(string.Format(StringTable.Get(177152320),
						                                resp.StatusCode, resp.Message, resp.DataAsText));
					
                }

				if(resp.DataAsText.Contains(StringTable.Get(177159933)))
				{
					ShowInvalidKey();
					return;
				}
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogError(StringTable.Get(177159873) + (req.Exception != null ?
                                    (req.Exception.Message + StringTable.Get(177159816) + req.Exception.StackTrace) :
                                    StringTable.Get(177159869)));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning(StringTable.Get(177159808));
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError(StringTable.Get(177159791));
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError(StringTable.Get(177159795));
                break;
        }
    }
	
	internal void SaveTokenResponse(string json){
	
	var JSONresultObject = JsonConvert.DeserializeObject<List<string>>(json);
			
			
			
		rowsleft.text = JSONresultObject[1];
			
			
		string keyFilePath;	
		
		
		string apiKey = AppConfig.domdetailerapi;
		
		keyFilePath =  AppConfig.GetDataPath() + StringTable.Get(177144136);
		
		try {
			
			string key1 = StringTable.Get(177159728);	
				
				
			byte[] data = (byte[])DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), string.Empty, new object[] { apiKey, key1, false });				
					
					
			using(FileStream fs = File.Create(keyFilePath))
			{
				fs.Write(data, 0, data.Length);
			}	
					
					
		} catch(System.Exception){
				}
			
	}
	
	
	
	internal void ShowInvalidKey(){
		
		domdetailerwrongk.text = StringTable.Get(177159685);
		
			rowsleft.text = string.Empty;
		    File.Delete(AppConfig.GetDataPath() + StringTable.Get(177144136));
			
		
	}
	
	internal void LoadSavedKey(){
			
			string path;
			path =  AppConfig.GetDataPath() + StringTable.Get(177144136) ;	
						
			
			if (File.Exists(path))
			{ 
				 string key2 = StringTable.Get(177159728);
				
				var savedKey =(string) DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), string.Empty, new object[] { path, key2 });
		mainInputField.text = savedKey;
			   
			 AppConfig.domdetailerapi =  savedKey;
			 UpdateKey();   

			}
		
	}
		
		
		
		
	public void GoOptions()
	{
		
		if(domdetailerActive.isOn)
		 {
			 PlayerPrefs.SetInt(StringTable.Get(177144146), 1);
			 AppConfig.DOMDETAILERACTIVE = true;
		 }
		 
		 else
		{
			 PlayerPrefs.SetInt(StringTable.Get(177144146), 0);
			 AppConfig.DOMDETAILERACTIVE = false;
		}
				
        SceneManager.LoadScene(StringTable.Get(177160124));
    }
	
	
	
	public void ReadActive()
	{
		if(PlayerPrefs.GetInt(StringTable.Get(177144146)) == 1)
		{
			domdetailerActive.isOn = true;
			AppConfig.DOMDETAILERACTIVE = true;
		}
		else
		{
			domdetailerActive.isOn = false;
			AppConfig.DOMDETAILERACTIVE = false;
		}
	}

    private void setversion()
    {
        if (vers2 == StringTable.Get(177160118))
        {
            vers.text = StringTable.Get(177160072);
            return;
        }
        if (vers2 == StringTable.Get(177160095))
        {
            vers.text = StringTable.Get(177160081);
            return;
        }
        vers.text = StringTable.Get(177160032);
    }
	
	
	
	[Serializable]
    public class domdetailer0
    {
        public string UnitsLeft;
        public string UnitsLeftData;
    }
	
} ///	end of class
