/*
 * Looks up contact addresses for every distinct website listed in emailcontacts.db through the
 * Hunter domain-search service and stores what comes back in two SQLite databases. Start sets
 * BestHTTP limits, hides the wait and done panels, loads the stored key and calls ExtractWebsites,
 * which opens both connections and fills the websites list. TestHunterio then sends one request
 * per website, and ProcessWebsiteResponse writes each reply's contacts through those open
 * connections. When the shared counter reaches the total, FinishVerification shows the done panel.
 * ExtractWebsites must therefore run before TestHunterio, and with no websites it leaves for the
 * options scene.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Microsoft.Data.Sqlite;
using JsonParser1.Models;
using Newtonsoft.Json;
using BestHTTP;

public class Voilanorberttest : MonoBehaviour
{
	/// <summary>
	/// Static, so every instance shares it; it serializes the database writes and the completion
	/// check across response callbacks.
	/// </summary>
	private static readonly object requestLock = new object();
	/// <summary>
	/// Connection to savedcontacts.db, opened in ExtractWebsites; receives the websitecontacts
	/// rows.
	/// </summary>
	SqliteConnection dbWebsites;
    /// <summary>
    /// Connection to emailcontacts.db: the website list is read from it and emailcontacts rows are
    /// written to it. FinishVerification replaces it with a new connection.
    /// </summary>
    SqliteConnection dbEmails;
	/// <summary>
	/// Distinct website list; its index order is the order requests are sent in.
	/// </summary>
	List<string> websites = new List<string>();
    List<string> allemails = new List<string>();
    public Text websitestotest;
	public Text pleasewait;
	/// <summary>
	/// Set in TestHunterio before any request goes out, so the completion check compares against
	/// the full count.
	/// </summary>
	int totalN;
	/// <summary>
	/// Incremented once per response callback, whatever the request's final state.
	/// </summary>
	int doneCount;
	Canvas startpanel;
	Canvas pleasewaitpanel;
	Canvas donepanel;
	void Start ()
	{
		// One connection per host makes the domain searches run one after another instead of in
		// parallel.
		BestHTTP.HTTPManager.MaxConnectionPerServer = 1;
		BestHTTP.HTTPManager.RequestTimeout = System.TimeSpan.FromSeconds(30);
		
		// GameObject.Find returns null when no active object has this name, and GetComponent would
		// then throw.
		pleasewaitpanel = GameObject.Find("pleasewaitpanel").GetComponent<Canvas>();
		pleasewaitpanel.enabled = false;
		
		donepanel = GameObject.Find("donepanel").GetComponent<Canvas>();
		donepanel.enabled = false;
		
		LoadApiKey();
		ExtractWebsites();
	}
	void Update()
	{
		
	}
	public void GoDone()
	{
		AppConfig.HUNTERTOUCHED = true;
		SceneManager.LoadScene("options");
	}
	public void ExtractWebsites()
	{
		// Mode=ReadWrite opens an existing file only; a missing database makes Open throw instead
		// of creating an empty one.
		string savedcontactsdbFile = AppConfig.GetDataPath() + "savedcontacts.db";
		dbWebsites = new SqliteConnection("Data Source=" + savedcontactsdbFile + ";Mode=ReadWrite");
		dbWebsites.Open();
        
		string emailcontactsFile = AppConfig.GetDataPath() + "emailcontacts.db";
		dbEmails = new SqliteConnection("Data Source=" + emailcontactsFile + ";Mode=ReadWrite");
		dbEmails.Open();
		
		// File.Delete does nothing when the file is absent, so the first run does not fail here.
		File.Delete(AppConfig.GetDataPath() + "website-all.txt");
		var websiteRows = new List<string>();
		SqliteDataReader reader;
		string readWebsite = string.Empty;
        // Reads the website column of the websites table in emailcontacts.db, not
        // savedcontacts.db.
        SqliteCommand command = new SqliteCommand("SELECT * from websites", dbEmails);
        reader = command.ExecuteReader();
        while (reader.Read())
        {
        	readWebsite = reader["website"].ToString();
        	websiteRows.Add(readWebsite);
        }
        // Distinct keeps first occurrences in order and compares exactly: rows a.com, b.com, a.com
        // give [a.com, b.com], while A.com would stay as a separate entry.
        websites = websiteRows.Distinct().ToList();
        
        int foundwebsites = websites.Count;
        // With nothing to test, marks the step as done and goes to the options scene; the return
        // skips the text file and the label.
        if(foundwebsites == 0)
        {
        	AppConfig.HUNTERTOUCHED = true;
        	SceneManager.LoadScene("options");
        	return;
        }
        websitestotest.text = "Found " + foundwebsites.ToString() + " websites to test";
        
        // Writes one domain per line.
        var textWriter = new StreamWriter(AppConfig.GetDataPath() + "website-all.txt");
        websites.ForEach(textWriter.WriteLine);        
        textWriter.Close();
        
        command.Dispose();
        reader.Dispose();
	}
	public void TestHunterio()
	{
		string apiKey = AppConfig.hunterapi;
		
		// Strips trailing NUL characters left on the key string.
		apiKey = apiKey.TrimEnd('\0');
		startpanel = GameObject.Find("startpanel").GetComponent<Canvas>();
		startpanel.enabled = false;
		pleasewaitpanel.enabled = true;
		pleasewait.text = "Hold On";
		string domain = string.Empty;
		totalN = websites.Count();
		for (var n = 0; n < totalN; n++)
		{
			domain = websites[n];
			
			// limit=5 asks for at most five addresses per domain.
			var url = "https://api.hunter.io/v2/domain-search?domain=" + domain + "&api_key=" + apiKey + "&limit=5";

        	// Requests are fired without waiting; each result arrives later through
        	// ProcessWebsiteResponse.
        	SendWebsiteRequest(url, domain);
		}
	}
	internal void SendWebsiteRequest(string url, string domain)
	{
        // The lambda captures the domain so the callback knows which website its response belongs
        // to.
        var request = new BestHTTP.HTTPRequest(new Uri(url), (req, res) => ProcessWebsiteResponse(req, res, domain));
        request.Send();
	}
	private void ProcessWebsiteResponse(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res, string domain)
	{
		// Blocks the calling thread for one second before each response is handled.
		Thread.Sleep(1000);
		
		doneCount++;
		pleasewait.text = "Tested Website: " + doneCount.ToString() + " of " + totalN.ToString();
		
		lock (requestLock)
		{
			switch (req.State)
			{
				case BestHTTP.HTTPRequestStates.Finished:
					
					if (res.IsSuccess)
					{
						var remoteJson = res.DataAsText;
						Debug.Log(remoteJson);
						// A body without a data section leaves HunterData null, and the next line
						// throws.
						HunterTopItem result = JsonConvert.DeserializeObject<HunterTopItem>(remoteJson);
						result.ToString();
						var howmany = result.HunterData.HunterEmails.Count();
						if (howmany > 0)
                        {
							for (var f = 0; f < howmany; f++)
							{
								var fullName = String.Empty;
								var emaildetails = result.HunterData.HunterEmails[f].ToString();
								var email = emaildetails.Split(',')[0].Trim().ToLower();
								var firstName = emaildetails.Split(',')[1].Trim();
								var lastName = emaildetails.Split(',')[2];
								var countrycode = emaildetails.Split(',')[3];
								// fullName stays empty without a first name; otherwise "Ann" and
								// "Lee" become "Ann Lee|".
								if (firstName != string.Empty)
									fullName = firstName + " " + lastName + "|";

								// When an existing row conflicts on a unique key, SQLite's insert
								// or replace overwrites it, and used is reset to 0.
								string query1i = "insert or replace into emailcontacts(email,fullname,webaddress,source,used) values(@email,@fullname,@website,'Hunter',0)";
                                
								using (var cmd = dbEmails.CreateCommand())
                                {
                                	cmd.CommandText = query1i;
                                	cmd.Parameters.Add(new SqliteParameter("@email", email));
                                	cmd.Parameters.Add(new SqliteParameter("@fullname", fullName));
                                	cmd.Parameters.Add(new SqliteParameter("@website", domain));
                                	cmd.ExecuteNonQuery();
                                }

								string query1 = "insert or replace into websitecontacts(website,fullname,email,countrycode,source) values (@website1,@fname,@email1,@countrycode1,'Hunter')";

						    	// The same contact also goes to websitecontacts in
						    	// savedcontacts.db, keyed to the queried domain.
						    	using (var cmd = dbWebsites.CreateCommand())
                                {
									cmd.CommandText = query1;
									cmd.Parameters.Add(new SqliteParameter("@website1", domain));
									cmd.Parameters.Add(new SqliteParameter("@fname", fullName));
									cmd.Parameters.Add(new SqliteParameter("@email1", email));
									cmd.Parameters.Add(new SqliteParameter("@countrycode1", countrycode));
									cmd.ExecuteNonQuery();
								}
							}
						}
						
					}
					else
					{
						// A non-success status is only logged; the request still counts toward
						// doneCount.
						Debug.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
							res.StatusCode,
							res.Message,
							res.DataAsText));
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
			
			// Checked inside the lock after the writes, so the finish step runs after the reply
			// that brings the count to totalN has been stored.
			if(doneCount == totalN)
				FinishVerification();
		}
	}
	/// <summary>
	/// Swaps the wait panel for the done panel and opens a new connection to emailcontacts.db. For
	/// each entry in allemails it sets websiteknown on saveemails rows whose website matches, then
	/// sets HUNTERTOUCHED as GoDone does.
	/// </summary>
	internal void FinishVerification()
	{
		pleasewaitpanel.enabled = false;
		donepanel.enabled = true;
		
		string emailcontactsFile = AppConfig.GetDataPath() + "emailcontacts.db";
		dbEmails = new SqliteConnection("Data Source=" + emailcontactsFile + ";Mode=ReadWrite");
		dbEmails.Open();
		for(var p = 0; p < allemails.Count; p++)
		{
			string query1 = "update saveemails set websiteknown = 1 where website = @website";
	    	using (var cmd = dbEmails.CreateCommand())
            {
				cmd.CommandText = query1;
				cmd.Parameters.Add(new SqliteParameter("@website", allemails[p]));
				cmd.ExecuteNonQuery();
			}
		}
		AppConfig.HUNTERTOUCHED = true;
	}
	/// <summary>
	/// When hunter-key.txt exists, a DynamicInvoker evaluation gets the key string from the file
	/// path and password. The trimmed key is stored in AppConfig.hunterapi and sent as the k
	/// parameter of a request whose reply goes to OnRequestFinished. Without the file, hunterapi is
	/// left unchanged.
	/// </summary>
	internal void LoadApiKey()
	{
		var readApiTextFile = String.Empty;
		readApiTextFile = AppConfig.GetDataPath() + "hunter-key.txt";
		if(File.Exists(readApiTextFile))
        {
        	string readfilestring = readApiTextFile;
        	string passwordstring = "<file-password>";
        	string readapi = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "6AUPWNJro1", new object[] { readfilestring, passwordstring });
        	readapi = readapi.TrimEnd('\0');
        	AppConfig.hunterapi = readapi;
        	var server = "https://service.example/GCData/s.php?v=r&k=";
        	var url = server + readapi;
        	new BestHTTP.HTTPRequest(new Uri(url), OnRequestFinished).Send();
        }
	}
	/// <summary>
	/// Passes a successful body to ParseDetails; every other outcome is only logged.
	/// </summary>
	void OnRequestFinished(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res)
	{
		switch (req.State)
		{
			case BestHTTP.HTTPRequestStates.Finished:
				
				if (res.IsSuccess)
				{
					ParseDetails(res.DataAsText);
				}
				else
				{
					Debug.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
						res.StatusCode,
						res.Message,
						res.DataAsText));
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
	internal void ParseDetails(string jsonString)
	{
		// Newtonsoft throws on a body that is not valid JSON, and the ToString call throws on a
		// literal null.
		var details = JsonConvert.DeserializeObject<HunterDetailsTopItem>(jsonString).ToString();
	}
}
