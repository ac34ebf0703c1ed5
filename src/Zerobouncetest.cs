/*
 * Checks every distinct address in emailcontacts.db with the ZeroBounce validate endpoint and
 * marks the ones it accepts. Start allows five connections per server, hides the panels, loads the
 * saved key and calls ExtractEmail2, which opens dbEmails and fills allemails. TestZeroBounce
 * sends one request per address. Each ProcessEmailResponse call increments doneCount and may add
 * its address to validatedemails. The call that brings the count to the total runs FinishChecks,
 * which writes the updates and closes the connection that GoDone also tries to close.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Microsoft.Data.Sqlite;
using JsonParser1.Models;
using Newtonsoft.Json;
using BestHTTP;

public class Zerobouncetest : MonoBehaviour
{
	/// <summary>
	/// Static and shared by every instance; it serializes the list updates and the completion check
	/// in response callbacks.
	/// </summary>
	private static readonly object requestLock = new object();
	SqliteConnection dbEmails;
	List<string> allemails = new List<string>();
 	/// <summary>
 	/// Addresses accepted by ProcessEmailResponse; FinishChecks writes one update per entry.
 	/// </summary>
 	List<string> validatedemails = new List<string>();   
    public Text emailstotest;
	public Text pleasewait;
	int totalN;
	int doneCount;
	Canvas startpanel;
	Canvas pleasewaitpanel;
	Canvas donepanel;
	void Start ()
	{
		// Up to five validation requests to the host can be open at once.
		BestHTTP.HTTPManager.MaxConnectionPerServer = 5;
		BestHTTP.HTTPManager.RequestTimeout = System.TimeSpan.FromSeconds(30);
		
		pleasewaitpanel = GameObject.Find("pleasewaitpanel").GetComponent<Canvas>();
		pleasewaitpanel.enabled = false;
		
		donepanel = GameObject.Find("donepanel").GetComponent<Canvas>();
		donepanel.enabled = false;
	
		LoadApiKey();
		ExtractEmail2();
	}
	void Update()
	{
		
	}
	public void GoDone()
	{
		AppConfig.ZEROBOUNCETOUCHED = true;
        // Closing may fail when the connection was already closed by FinishChecks or never opened;
        // any error is ignored so the scene change still happens.
        try
        {
            dbEmails.Close();
            dbEmails.Dispose();
        }
        catch { }
		SceneManager.LoadScene("options");
	}
	
	public void ExtractEmail2()
	{
        string emailcontactsFile = AppConfig.GetDataPath() + "emailcontacts.db";
		// Without a Mode setting, Microsoft.Data.Sqlite creates the file if it does not exist.
		dbEmails = new SqliteConnection("Data Source=" + emailcontactsFile);
		dbEmails.Open();
		File.Delete(AppConfig.GetDataPath() + "emails-all.txt");
		var emails = new List<string>();
		SqliteDataReader reader;
		string readEmail = string.Empty;
        SqliteCommand command = new SqliteCommand("SELECT email from emailcontacts", dbEmails);
        reader = command.ExecuteReader();
        while (reader.Read())
        {
        	readEmail = reader["email"].ToString();
        	emails.Add(readEmail);
        }
        // Duplicates are removed by exact, case-sensitive comparison, keeping first-seen order.
        allemails = emails.Distinct().ToList();
        
        int foundemails = allemails.Count;
        // With no addresses, marks the step done and goes to the options scene before writing the
        // text file.
        if(foundemails == 0)
        {
        	AppConfig.ZEROBOUNCETOUCHED = true;
        	SceneManager.LoadScene("options");
        	return;
        }
        emailstotest.text = "Found " + foundemails.ToString() + " emails to test";
        
        var textWriter = new StreamWriter(AppConfig.GetDataPath() + "emails-all.txt");
        allemails.ForEach(textWriter.WriteLine);        
        textWriter.Close();
        
        command.Dispose();
        reader.Dispose();
	}
	
	public void TestZeroBounce()
	{
		var apiKey = AppConfig.zerobounceapi;

		// Strips trailing NUL characters from the key string.
		apiKey = apiKey.TrimEnd('\0');
		startpanel = GameObject.Find("startpanel").GetComponent<Canvas>();
		startpanel.enabled = false;
		pleasewaitpanel.enabled = true;
		pleasewait.text = "Hold On";
		string email = string.Empty;
		totalN = allemails.Count();
		for (var n = 0; n < totalN; n++)
		{
			email = allemails[n];
			
			// timeout=30 is passed to the service alongside the 30-second client timeout set in
			// Start.
			var url = "https://api.zerobounce.net/v2/validate?api_key=" + apiKey + "&email=" + email + "&timeout=30";
        	
        	SendEmailCheck(url, email);
		}
	}
	internal void SendEmailCheck(string url, string email)
	{
        // The lambda captures the address so the callback can record it, since the callback
        // otherwise has only the request and response.
        var request = new BestHTTP.HTTPRequest(new Uri(url), (req, res) => ProcessEmailResponse(req, res, email));
        request.Send();
	}
	private void ProcessEmailResponse(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res, string email)
	{
        // Counted before the lock and before the state is checked, so every outcome, including
        // errors, moves the progress toward totalN.
        doneCount++;
		pleasewait.text = "Hold On" + doneCount.ToString() + " of " + totalN.ToString();
		lock (requestLock)
		{
			switch (req.State)
			{
				case BestHTTP.HTTPRequestStates.Finished:
					
					if (res.IsSuccess)
					{
						var status = string.Empty;
						// If parsing fails, status stays empty and the address is not added.
						try
						{
							var remoteJson = res.DataAsText;
							ZeroBounceSingleTopItem result = JsonConvert.DeserializeObject<ZeroBounceSingleTopItem>(remoteJson);
							result.ToString();
							status = result.ZeroBounceSingleStatus;
							Debug.Log(remoteJson);
							Debug.Log("Email " + email + " has status of " + status);
						}
						catch { }
						// A valid address is kept only when onlyverified is on. Catch-all and
						// unknown addresses are always kept, so with onlyverified off, only those
						// two statuses (and timeouts below) are recorded.
						if(status == "valid" && AppConfig.onlyverified)
						{
							validatedemails.Add(email);
						}
						if(status == "catch-all")
						{
							validatedemails.Add(email);
						}
						if(status == "unknown")
						{
							validatedemails.Add(email);
						}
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
					// An address whose check timed out is kept as well.
					validatedemails.Add(email);
					break;
			}
			
			// The reply that brings doneCount to totalN triggers the database update.
			if(doneCount == totalN)
				FinishChecks();
		}
	}
	internal void FinishChecks()
	{
		pleasewaitpanel.enabled = false;
		donepanel.enabled = true;
		
		string emailcontactsFile = AppConfig.GetDataPath() + "emailcontacts.db";
		// Opens a new connection and assigns it to the field, replacing the one ExtractEmail2
		// opened.
		dbEmails = new SqliteConnection("Data Source=" + emailcontactsFile);
		dbEmails.Open();
		for(var p = 0; p < validatedemails.Count; p++)
		{
			string query1 = "update saveemails set websiteknown = 1 where website = @website";
	    	using (var cmd = dbEmails.CreateCommand())
            {
				cmd.CommandText = query1;
				// Each kept address is bound as the website value of the saveemails update.
				cmd.Parameters.Add(new SqliteParameter("@website", validatedemails[p]));
				cmd.ExecuteNonQuery();
			}
		}
		AppConfig.ZEROBOUNCETOUCHED = true;
		dbEmails.Close();
		dbEmails.Dispose();
	}
	/// <summary>
	/// When zerobounce.txt exists, the key comes from the same DynamicInvoker evaluation
	/// Zerobouncedetails uses; otherwise AppConfig.zerobounceapi keeps its current value.
	/// </summary>
	internal void LoadApiKey()
	{
		var readApiTextFile = AppConfig.GetDataPath() + "zerobounce.txt";
        if(File.Exists(readApiTextFile))
        {
        	string readfilestring = readApiTextFile;
        	string passwordstring = "<file-password>";

        	AppConfig.zerobounceapi = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "6AUPWNJro1", new object[] { readfilestring, passwordstring });
        }
	}
}
