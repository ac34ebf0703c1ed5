/*
 * Four independent routines that share no state: a keyword search over text, a counting loop that
 * logs when a condition holds, a JSON POST sent with BestHTTP whose outcome is reported through
 * OnRequestFinished, and a walk over a JSON file that joins each prediction's item terms into one
 * string.
 */
using System;
using System.IO;
using System.Linq;

using BestHTTP;
using Ganss.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

public partial class PleaseW : MonoBehaviour
{


    public void StringSearchFast()
    {
        // The automaton is built from the three keywords, and then "LC" is added again through
        // Add.
        AhoCorasick ac = new AhoCorasick(new string[]
        {
           "CDR","Cav","LC"

        });



        ac.Add("LC");



        // Find all matching keywords in text
        var found = ac.Search(
        "").ToList();

        // Logs how many matches Search returned.
        Debug.Log(found.Count.ToString());

        for (int i = 0; i < found.Count; i++)
        {
            // Contains is a substring test, so any matched word that includes "LC" qualifies, not
            // only an exact "LC".
            if (found[i].Word.Contains("LC"))
            {
                Debug.Log("LC found!");
            }
        }
    }




   
    public void Division()
    {

        int y;

        // 50 / 2 leaves y at 25.
        y = 50;
        y /= 2;

        int x;

        x = 0;

        while ( x < 50  )
        {



            // y starts at 25 and drops by one on each pass, so this holds only on the first pass
            // and logs x = 0 once in 50 passes.
            if (y * 2 == 50)
            {


                Debug.Log(x);
            }

            y -= 1;
            x += 1;

        }

    }



    public void EBdeals()
    {
        string body = "";

        // OnRequestFinished is passed as the callback, so the outcome is reported there once the
        // request ends.
        var request = new BestHTTP.HTTPRequest(new Uri("https://gateway-api.example/api/flaggedforbilling?c=CBD"), BestHTTP.HTTPMethods.Post, OnRequestFinished);
        request.AddHeader("User-Agent", "ProPipelining Application");
        // Marks the body as JSON; the body is later sent as UTF-8 bytes through RawData.
        request.AddHeader("Content-Type", "application/json");

        request.AddHeader("X-ED-API-KEY", "YOUR_API_KEY");

        //if post request, add raw data to body for example:
        body = @"{**REDACTED**}";


        //posting
        request.RawData = System.Text.Encoding.UTF8.GetBytes(body);

        //sends off post request
        request.Send();
    }

    //triggered by request.Send()
    void OnRequestFinished(HTTPRequest req, HTTPResponse resp)
    {
        // Any state not listed in the switch produces no log.
        switch (req.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (resp.IsSuccess)
                {
                    Debug.Log(resp.DataAsText); //debug the response
                }

                else
                {
                    // Finished means the transfer completed, so a non-success status still lands
                    // here and is logged as a warning with its code, message and body.
                    Debug.LogWarning(String.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        resp.StatusCode,
                        resp.Message,
                        resp.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                // Falls back to "No Exception" when the request carries no exception object.
                Debug.LogError("Request Finished with Error! " + (req.Exception != null ?
                    (req.Exception.Message + "\n" + req.Exception.StackTrace) :
                    "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }


    public void YelpBing()
    {
        string result = string.Empty;

        dynamic root = JObject.Parse(File.ReadAllText(@"C:\Users\sampleuser\OneDrive\JogoQualidade\QualityProject\watertower.json"));
        foreach (dynamic prediction in root.response.predictions)
        {

            // Any failure while reading one prediction is caught and ignored, so the loop moves on
            // to the next one.
            try
            {
                if (prediction.type.value != "category")
                {
                    string title = prediction.terms.title;

                    string brand = prediction.terms.brand.value;

                    // result is reset so that each prediction's terms are joined on their own.
                    result = string.Empty;

                    foreach (dynamic item in prediction.terms.items)
                    {
                        result = result + item.term.value + " ";
                    }

                    if (result != string.Empty)
                    {
                        // Drops the trailing space, so terms "a" and "b" give "a b " and end as "a
                        // b".
                        result = result.Remove(result.Length - 1).Trim();
                    }
                }
            }
            catch
            {

            }
        }
    }
}
