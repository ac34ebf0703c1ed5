/*
 * Runs a people search in Unity: it checks the inputs, rebuilds a local SQLite database, sends
 * BestHTTP requests and turns the replies into person rows that it lists and exports. StartSearch
 * picks a path by ScrapingType, then SearchPeopleBing or SearchPeopleDomain queues the first
 * request and starts two repeating callbacks, and ReDownloadList sends queued rows through
 * SendRequest. Each reply enters downloadHTMLxmlpeople, which routes it by action to a parser that
 * stores rows and queues the next step. CheckStatus walks the tick stages to FinishScraping, whose
 * CompleteSearch then either continues with the next pending phrase or posts stats and shows the
 * results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using BestHTTP;
using BestHTTP.Authentication;
using BestHTTP.Cookies;
using Crosstales.Common.Util;
using Crosstales.FB;
using I2.Loc;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using UI.Dialogs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class People : MonoBehaviour
{

    /// <summary>
    /// Together with ToggleByDomain this picks the search mode; both toggles' listeners run
    /// ToggleByJob_ValueChanged, which reads the isOn of each toggle.
    /// </summary>
    public Toggle ToggleByJob;

    public Toggle ToggleByDomain;

    public ToggleGroup ToggleGroup;

    /// <summary>
    /// Resolved by name on each mode change. Canvases in this class are shown and hidden only by
    /// changing localPosition, not by enabling or disabling them.
    /// </summary>
    Canvas PeopleJobTitleLocationCanvas;
    Canvas PeopleDomainCanvas;
    /// <summary>
    /// Scratch reference that each repositioning step reassigns, so its value only matters for the
    /// line right after each GameObject.Find.
    /// </summary>
    Canvas activeCanvas;
    Canvas PeopleHeadingCanvas;
    Canvas PeopleCanvas;
    Canvas PeopleStatusCanvas;

    public Text status;
    public Text citystatus;
    public Text noResults;

    /// <summary>
    /// Both counts appear after the slash in citystatus; domainCount is set from the number of
    /// domains inserted by SearchPeopleDomain.
    /// </summary>
    string bingCount;
    string domainCount;

    public InputField businessTypeInput;

    public InputField domainTypeInput;
    public InputField domainTypeInput2;
    public InputField locationInput;
    public Dropdown countryDropdown;

    /// <summary>
    /// m_dbCon is replaced by CreatePeopleDb on every StartSearch and closed when the scene is
    /// left; m_dbConBackup is open only inside the using block in ImportPreviousData.
    /// </summary>
    SqliteConnection m_dbConBackup;
    SqliteConnection m_dbCon;
    SqliteConnection m_dbConUpdate;
    /// <summary>
    /// Shared command field; each method that uses it creates a new command and disposes it, so no
    /// command outlives the method that made it.
    /// </summary>
    SqliteCommand cmd;

    /// <summary>
    /// Works as a guard and as a result: CompleteSearch sets it true on entry, returns at once if
    /// it already was, and sets it false only when another pending phrase is found. StartSearch
    /// resets it to false.
    /// </summary>
    bool RepeatSearch;
    /// <summary>
    /// When true in job-title mode, ImportPreviousData and PostSearchStats replace searchPhrase
    /// with a StringTable value; PostSearchStats clears it.
    /// </summary>
    bool RepeatFirstSearch;
    /// <summary>
    /// Set once a domains file passes the checks in OnUploadDomainsFile; it makes
    /// ImportPreviousData and PostSearchStats store a fixed searchPhrase1, and PostSearchStats
    /// clears it again.
    /// </summary>
    bool fileLoaded;

    [SerializeField]
    public UIWidgets.ProgressbarDeterminateBase Bar;

    /// <summary>
    /// Stage counter for CheckStatus: stages 1 to 3 each wait for their query to return no rows,
    /// and 4 means finished. StartSearch and ContinueSearch set it back to 1.
    /// </summary>
    int tick;
    int tick2;
    /// <summary>
    /// True while a search runs. It blocks mode changes and the Return-key start, and while it is
    /// false ReDownloadList and CheckStatus return at once.
    /// </summary>
    bool busy2;
    /// <summary>
    /// False for a fresh StartSearch and true when ContinueSearch resumes; SearchPeopleDomain uses
    /// it to decide whether NotFoundDomain is emptied and refilled.
    /// </summary>
    bool manualMode;
    /// <summary>
    /// Both are used as 0/1 flags: response handlers set them to 1, DisplayRes reads them to show
    /// extra canvases, and StartSearch resets them to 0.
    /// </summary>
    int catchAllFound;
    int done2;

    /// <summary>
    /// List View component.
    /// </summary>
    [SerializeField]
    UIWidgets.Examples.LVInputFields ListView;

    /// <summary>
    /// Cache behind the List property, filled on the first read.
    /// </summary>
    UIWidgets.Examples.LVInputFields myListView;

    public Text vers;

    string buildType;

    /// <summary>
    /// Cryptographic random source used only by LocalRandGen.
    /// </summary>
    RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

    String DownloadedFilePath = String.Empty;
    string domainTotal = string.Empty;
    string backupDbPath = string.Empty;
    string backupConnString = string.Empty;
    string exportFileName = string.Empty;

    /// <summary>
    /// Holds one of two mode strings; every mode check in this class compares against these exact
    /// literals, so adding a mode means updating each comparison.
    /// </summary>
    string ScrapingType = "LinkedinJobTitleLocation";

    /// <summary>
    /// Set by ParseSearchResult together with lastSearchPhrase, and reset at the start of each
    /// SearchPeopleBing pass.
    /// </summary>
    string lastCompanyName = string.Empty;
    string lastSearchPhrase = string.Empty;

    /// <summary>
    /// Domains2 holds uploaded or typed domains until SearchPeopleDomain copies them into
    /// NotFoundDomain and empties the list.
    /// </summary>
    List<string> qurls = new List<string>();
    List<string> Domains2 = new List<string>();

    /// <summary>
    /// Static, so every People instance shares it; ExecuteSql and ExecuteSqlOnBackup hold it around
    /// each write, while the readers in this class run without it.
    /// </summary>
    static readonly object dbLock = new object();


    /// <summary>
    /// Unity start-up: hands the component to the DynamicInvoker program, wires the toggles,
    /// configures BestHTTP, fills empty scraping credentials, parks the result canvases off screen
    /// and restores the saved country.
    /// </summary>
    void Start()
    {
        if (AppConfig.isDebug == true)
        {
            Debug.Log("Counting People Records in DB :" + AppConfig.VerifyEmails.ToString());
        }

        AppConfig.savedListFilename = StringTable.Get(177160628);

        DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "", new object[] { this });

        ToggleByJob.onValueChanged.AddListener(OnToggleByJobChanged);
        ToggleByDomain.onValueChanged.AddListener(OnToggleByDomainChanged);

        BestHTTP.HTTPManager.Setup();

        BestHTTP.Caching.HTTPCacheService.BeginClear();

        // Allows at most 15 parallel connections per host; ReDownloadList also sizes each batch as
        // 15 minus a pending count.
        BestHTTP.HTTPManager.MaxConnectionPerServer = 15;
        BestHTTP.HTTPManager.UseAlternateSSLDefaultValue = false;

        // Empty or null credentials get StringTable defaults, so the header SendRequest sets from
        // ScrapingUser always has a value.
        if (AppConfig.ScrapingUser == string.Empty || AppConfig.ScrapingUser == null)
        {
            AppConfig.ScrapingUser = StringTable.Get(177180996);
        }
        if (AppConfig.ScrapingPass == string.Empty || AppConfig.ScrapingPass == null)
        {
            AppConfig.ScrapingPass = StringTable.Get(177204978);
        }

        // y = -1085 and -1000 put these canvases below the visible area; StartSearch and
        // DisplayRes move them back to 0 or near it when needed.
        activeCanvas = GameObject.Find("PeopleHeadingCanvas").GetComponent<Canvas>();
        activeCanvas.transform.localPosition = new Vector3(0, -1085, 0);

        activeCanvas = GameObject.Find("PeopleCanvas").GetComponent<Canvas>();
        activeCanvas.transform.localPosition = new Vector3(0, -1085, 0);

        activeCanvas = GameObject.Find(StringTable.Get(177204777)).GetComponent<Canvas>();
        activeCanvas.transform.localPosition = new Vector3(0, -1085, 0);

        activeCanvas = GameObject.Find(StringTable.Get(177204789)).GetComponent<Canvas>();
        activeCanvas.transform.localPosition = new Vector3(0, -1000, 0);

        Bar.Value = 0;

        // Index saved by StartSearch; PlayerPrefs.GetInt returns 0 when nothing was saved, which
        // selects the first option.
        int currentCountry = PlayerPrefs.GetInt("currentCountry");
        countryDropdown.value = currentCountry;
    }


    /// <summary>
    /// Copies the visible country caption into AppConfig.country every frame, so LinkedinUrl,
    /// CleanLkUrl and PostSearchStats always read the current choice.
    /// </summary>
    void Update()
    {
        AppConfig.country = countryDropdown.captionText.text;

        // Return starts a search only in domain mode and only while no search is running.
        if (ScrapingType == "LinkedinDomain")
        {
            if (Input.GetKeyDown(KeyCode.Return) && busy2 == false)
            {
                ScrapingType = "LinkedinDomain";
                StartSearch();
            }
        }
    }


    /// <summary>
    /// Switches the form between the two modes by moving canvases, clearing inputs and setting
    /// ScrapingType. It does nothing while busy2 is set, so a running search keeps its mode, and
    /// because it reads both toggles' isOn it doesn't matter which toggle fired.
    /// </summary>
    void ToggleByJob_ValueChanged(Toggle change)
    {
        if (busy2 == true)
            return;

        // Queued urls and uploaded domains belong to the previous mode, so both lists are emptied
        // first.
        qurls.Clear();
        Domains2.Clear();

        if (ToggleByJob.isOn == true)
        {
            PeopleJobTitleLocationCanvas = GameObject.Find("PeopleJobTitleLocationCanvas").GetComponent<Canvas>();
            PeopleDomainCanvas = GameObject.Find("PeopleDomainCanvas").GetComponent<Canvas>();

            // y = 0 puts a canvas on screen and y = -2000 hides it.
            PeopleJobTitleLocationCanvas.transform.localPosition = new Vector3(0, 0, 0);

            PeopleDomainCanvas.transform.localPosition = new Vector3(0, -2000, 0);

            activeCanvas = GameObject.Find("PeopleHeadingCanvas").GetComponent<Canvas>();
            activeCanvas.transform.localPosition = new Vector3(0, -1085, 0);

            businessTypeInput.text = string.Empty;
            locationInput.text = string.Empty;

            ScrapingType = "LinkedinJobTitleLocation";
        }

        if (ToggleByDomain.isOn == true)
        {
            PeopleJobTitleLocationCanvas = GameObject.Find("PeopleJobTitleLocationCanvas").GetComponent<Canvas>();
            PeopleDomainCanvas = GameObject.Find("PeopleDomainCanvas").GetComponent<Canvas>();

            PeopleJobTitleLocationCanvas.transform.localPosition = new Vector3(0, -2000, 0);

            PeopleDomainCanvas.transform.localPosition = new Vector3(0, 100, 0);

            activeCanvas = GameObject.Find("PeopleHeadingCanvas").GetComponent<Canvas>();
            activeCanvas.transform.localPosition = new Vector3(0, -1085, 0);

            domainTypeInput.text = string.Empty;

            ScrapingType = "LinkedinDomain";
        }
    }


    /// <summary>
    /// Close throws when no search ran and m_dbCon is still null; the empty catch absorbs that.
    /// </summary>
    void OnApplicationQuit()
    {
        try
        {
            m_dbCon.Close();
        }
        catch
        {
        }
    }


    /// <summary>
    /// Adds a new LVInputFieldsTest component on each call and appends one row through it;
    /// DisplayRes calls this once per stored person.
    /// </summary>
    public void AddMine(string name, string Title, string email, string phone)
    {
        UIWidgets.Examples.LVInputFieldsTest test = ListView.gameObject.AddComponent<UIWidgets.Examples.LVInputFieldsTest>();

        test.Add(name, Title, email, phone);
    }


    /// <summary>
    /// Gets the list view component.
    /// </summary>
    public UIWidgets.Examples.LVInputFields List
    {
        get
        {
            if (myListView == null)
            {
                myListView = GetComponent<UIWidgets.Examples.LVInputFields>();
            }

            return myListView;
        }
    }

    #region selecting
    public void PrintLead()
    {
        string siteUrl = ListView.SelectedItem.Text4;

        string website = string.Empty;

        // SqlEscape doubles the quotes in the url so it can sit inside the quoted literal of the
        // query.
        SqliteCommand mycommand = new SqliteCommand(StringTable.Get(177205200) + SqlEscape(siteUrl) + StringTable.Get(177155891), m_dbCon);

        using (mycommand)
        {
            using (SqliteDataReader reader = mycommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    website = reader[StringTable.Get(177205145)].ToString();
                }
            }
        }

        if (website.Contains(StringTable.Get(177205099)) == false)
        {
            website = "http://" + website;
        }

        Application.OpenURL(website);
    }

    /// <summary>
    /// File.WriteAllText replaces the file each time, so only the latest debug dump is kept.
    /// </summary>
    public void Save()
    {
        File.WriteAllText(StringTable.Get(177205118), List.GetDebugInfo());
    }

    #endregion


    /// <summary>
    /// Entry point for a new search: checks the inputs for the current mode, showing a dialog and
    /// returning on the first failure, then resets counters, rebuilds the database, clears the list
    /// and hands off to SearchPeopleBing or SearchPeopleDomain.
    /// </summary>
    public void StartSearch()
    {
        RepeatSearch = false;

        if (ScrapingType == "LinkedinJobTitleLocation")
        {
            if (businessTypeInput.text == string.Empty)
            {
                uDialog d = uDialog.NewDialog(StringTable.Get(177145016), null)
                    .SetTitleText("Dialogs/Titles/InformationTitleText", false)
                    .SetDimensions(400, 300)
                    .SetContentText("Dialogs/Content/BINGEmptyBusinessTypeText");

                // set the button textes
                foreach (Localize localize in d.AddButton(StringTable.Get(177144911), dialog => { }, true, false).GetComponentsInChildren<Localize>())
                {
                    localize.Term = localize.GetComponent<Text>().text;
                }

                return;
            }

            // Titles of one or two characters are rejected: "HR" stops here while "CFO" passes.
            if (businessTypeInput.text.Length <= 2)
            {
                uDialog d = uDialog.NewDialog(StringTable.Get(177145016), null)
                    .SetTitleText("Dialogs/Titles/InformationTitleText", false)
                    .SetDimensions(400, 300)
                    .SetContentText("Dialogs/Content/BINGBusinessTypeMultipleCharText");

                // set the button textes
                foreach (Localize localize in d.AddButton(StringTable.Get(177144911), dialog => { }, true, false).GetComponentsInChildren<Localize>())
                {
                    localize.Term = localize.GetComponent<Text>().text;
                }

                return;
            }

            if (locationInput.text == string.Empty)
            {
                uDialog d = uDialog.NewDialog(StringTable.Get(177145016), null)
                    .SetTitleText("Dialogs/Titles/InformationTitleText", false)
                    .SetDimensions(400, 300)
                    .SetContentText("Dialogs/Content/BINGEmptyLocationText");

                // set the button textes
                foreach (Localize localize in d.AddButton(StringTable.Get(177144911), dialog => { }, true, false).GetComponentsInChildren<Localize>())
                {
                    localize.Term = localize.GetComponent<Text>().text;
                }

                return;
            }
        }


        if (ScrapingType == "LinkedinDomain")
        {
            if (domainTypeInput.text == string.Empty)
            {
                uDialog d = uDialog.NewDialog(StringTable.Get(177145016), null)
                    .SetTitleText("Dialogs/Titles/InformationTitleText", false)
                    .SetDimensions(400, 300)
                    .SetContentText("Dialogs/Content/BINGEmptyDomainError");

                // set the button textes
                foreach (Localize localize in d.AddButton(StringTable.Get(177144911), dialog => { }, true, false).GetComponentsInChildren<Localize>())
                {
                    localize.Term = localize.GetComponent<Text>().text;
                }

                return;
            }

            // The check is an ordinal, case-sensitive Contains, so "LinkedIn.com" fails it and
            // only "linkedin.com" passes.
            if (domainTypeInput.text.Contains("linkedin.com") == false)
            {
                uDialog d = uDialog.NewDialog(StringTable.Get(177145016), null)
                    .SetTitleText("Dialogs/Titles/InformationTitleText", false)
                    .SetDimensions(400, 300)
                    .SetContentText("Dialogs/Content/BINGNotLinkedinError");

                // set the button textes
                foreach (Localize localize in d.AddButton(StringTable.Get(177144911), dialog => { }, true, false).GetComponentsInChildren<Localize>())
                {
                    localize.Term = localize.GetComponent<Text>().text;
                }

                return;
            }
        }

        Bar.Value = 0;

        // Saves the country index that Start reads back on the next load.
        PlayerPrefs.SetInt("currentCountry", countryDropdown.value);

        noResults.transform.localPosition = new Vector3(-120, 1000, 0);

        // BestHTTP runs completion callbacks from its update loop, so ParseDomainList runs after
        // this method returns and writes into the connection CreatePeopleDb opens next.
        CheckVersion();
        CreatePeopleDb();

        catchAllFound = 0;
        done2 = 0;

        // tick 1 makes CheckStatus begin again at its first stage.
        tick = 1;

        status.text = StringTable.Get(177204361);

        ListView.Clear();

        ListView.gameObject.AddComponent<UIWidgets.Examples.LVInputFieldsTest>().Clear();

        // busy2 is raised before the Person count check; an empty table lowers it again and leaves
        // the result canvases hidden.
        busy2 = true;
        manualMode = false;

        if (ScrapingType == "LinkedinJobTitleLocation")
        {
            StopContinue();

            // In job-title mode the search needs rows in Person; if the count is "0" it stops here
            // without moving any panel.
            string q = "SELECT COUNT(*) AS Count FROM Person";
            string count = string.Empty;

            using (SqliteCommand command = new SqliteCommand(q, m_dbCon))
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        count = reader["Count"].ToString();
                    }
                }
            }

            if (count == "0")
            {
                busy2 = false;
                return;
            }
        }

        activeCanvas = GameObject.Find("PeopleHeadingCanvas").GetComponent<Canvas>();
        activeCanvas.transform.localPosition = new Vector3(0, -1085, 0);

        activeCanvas = GameObject.Find("PeopleCanvas").GetComponent<Canvas>();
        activeCanvas.transform.localPosition = new Vector3(0, 0, 0);

        activeCanvas = GameObject.Find(StringTable.Get(177204789)).GetComponent<Canvas>();
        activeCanvas.transform.localPosition = new Vector3(0, -1000, 0);

        activeCanvas = GameObject.Find(StringTable.Get(177204293)).GetComponent<Canvas>();
        activeCanvas.transform.localPosition = new Vector3(0, -1000, 0);

        activeCanvas = GameObject.Find(StringTable.Get(177204266)).GetComponent<Canvas>();
        activeCanvas.transform.localPosition = new Vector3(0, -1000, 0);

        // companyUrl takes the location text in both modes; PostSearchStats may overwrite it
        // later.
        AppConfig.companyUrl = locationInput.text;

        if (ScrapingType == "LinkedinJobTitleLocation")
        {
            // Brings the matching control group on screen; CompleteSearch and AbortScraping park
            // both groups at y = -1000 again.
            GameObject.Find("ContToggleGroup").transform.localPosition = new Vector3(107.0f, 430, 0);
            SearchPeopleBing();
        }

        if (ScrapingType == "LinkedinDomain")
        {
            GameObject.Find("ContToggleGroup2").transform.localPosition = new Vector3(-79f, 1248f, 0);
            SearchPeopleDomain();
        }
    }


    //////////////////////////////////////////
    //    Continue SCRAPING                //
    ////////////////////////////////////////

    public void ContinueSearch()
    {
        // Resumes with the next pending phrase without rebuilding the database: manualMode = true
        // tells SearchPeopleDomain to keep its NotFoundDomain rows, and tick 1 restarts
        // CheckStatus. CompleteSearch calls this right after CreateQueueTables.
        Bar.Value = 0;
        manualMode = true;

        activeCanvas = GameObject.Find("PeopleHeadingCanvas").GetComponent<Canvas>();
        activeCanvas.transform.localPosition = new Vector3(0, -1085, 0);

        activeCanvas = GameObject.Find("PeopleCanvas").GetComponent<Canvas>();
        activeCanvas.transform.localPosition = new Vector3(0, 0, 0);

        tick = 1;

        status.text = StringTable.Get(177204361);

        busy2 = true;

        if (ScrapingType == "LinkedinJobTitleLocation")
            SearchPeopleBing();

        if (ScrapingType == "LinkedinDomain")
            SearchPeopleDomain();
    }


    public string Cleadomain(string url)
    {
        string finalurl = String.Empty;

        try
        {
            Uri myUri = new Uri(url);
            finalurl = myUri.Host;
        }
        catch
        {
            finalurl = url.ToLower();
        }

        finalurl = finalurl.Replace("www.", string.Empty);

        finalurl = finalurl.Replace("https://", string.Empty);

        finalurl = finalurl.Replace("http://", string.Empty);

        if (finalurl.EndsWith("/") == true)
        {
            finalurl = finalurl.Remove(finalurl.Length - 1);
        }

        return finalurl;
    }


    /// <summary>
    /// Starts or resumes a domain search. On a fresh start it empties NotFoundDomain and inserts
    /// one cleaned domain per uploaded line, or the typed domain when nothing was uploaded; it then
    /// reads the current phrase and count, sends the lookup and starts the two repeating callbacks.
    /// </summary>
    public void SearchPeopleDomain()
    {
        string searchPhraseCountry = string.Empty;
        string countPeople = string.Empty;

        if (manualMode == false)
        {
            using (cmd = new SqliteCommand("DELETE FROM NotFoundDomain", m_dbCon))
            {
                cmd.ExecuteNonQuery();
            }

            if (Domains2.Count == 0)
            {
                string typedDomain = Cleadomain(domainTypeInput.text.ToLower());
                Domains2.Add(typedDomain);
            }

            foreach (string listedDomain in Domains2)
            {
                string lowerDomain = listedDomain.ToLower();

                string finalurl = Cleadomain(lowerDomain);

                // Keeps the raw text when cleaning yields nothing, so no non-empty entry is
                // dropped.
                if (finalurl == string.Empty && lowerDomain != string.Empty)
                {
                    finalurl = lowerDomain;
                }

                string query = @"INSERT INTO NotFoundDomain(website) VALUES('" + SqlEscape(finalurl) + @"')";

                ExecuteSql(query);
            }

            // domainTotal keeps the first run's total for the status line, because later
            // ContinueSearch passes skip this block and find Domains2 already empty.
            domainCount = Domains2.Count().ToString();
            domainTotal = domainCount;
            Domains2.Clear();
        }

        using (SqliteCommand mycommand = new SqliteCommand(StringTable.Get(177204621), m_dbCon))
        {
            using (SqliteDataReader reader = mycommand.ExecuteReader())
            {
                // With several rows the last one read wins; with none, searchPhraseCountry stays
                // empty and the typed domain is used below.
                while (reader.Read())
                {
                    searchPhraseCountry = reader[StringTable.Get(177204544)].ToString();

                    countPeople = reader[StringTable.Get(177186597)].ToString();
                }
            }
        }

        AppConfig.searchPhrase = searchPhraseCountry;

        if (AppConfig.searchPhrase == string.Empty)
        {
            AppConfig.searchPhrase = domainTypeInput.text;
        }

        citystatus.text = searchPhraseCountry + StringTable.Get(177204571) + countPeople + "/" + domainTotal + StringTable.Get(177155216);

        SendDomainLookup(AppConfig.searchPhrase);

        // Starts two callbacks by name, each first after 1 s and then every 4 s and 5 s.
        // FinishScraping cancels both with the same names before CompleteSearch can call
        // ContinueSearch, so they never stack up.
        InvokeRepeating(StringTable.Get(177204525), 1, 4);
        InvokeRepeating(StringTable.Get(177204538), 1, 5);
    }


    /// <summary>
    /// Prepares the next job-title pass: reads the current location and people count, swaps two
    /// spellings of the chief-executive title for StringTable values, updates the status line and
    /// queues the first search action rather than sending it.
    /// </summary>
    public void SearchPeopleBing()
    {
        string companyLocation = string.Empty;
        string countPeople = string.Empty;

        lastCompanyName = string.Empty;

        using (SqliteCommand ncommand = new SqliteCommand(StringTable.Get(177204484), m_dbCon))
        {
            using (SqliteDataReader nreader = ncommand.ExecuteReader())
            {
                while (nreader.Read())
                {
                    companyLocation = nreader[StringTable.Get(177204544)].ToString();
                    countPeople = nreader[StringTable.Get(177186597)].ToString();
                }
            }
        }

        AppConfig.searchPhrase = companyLocation;

        string jobTitle = businessTypeInput.text;

        string lowerJobTitle = jobTitle.ToLower();

        // Only the shown text and searchPhrase1 change; SendRequest still sends the lower-cased
        // raw text of businessTypeInput.
        if (lowerJobTitle == "ceo")
        {
            jobTitle = StringTable.Get(177203920);
        }
        if (lowerJobTitle == "chief executive officer")
        {
            jobTitle = StringTable.Get(177203848);
        }

        AppConfig.searchPhrase1 = jobTitle;

        citystatus.text = jobTitle + StringTable.Get(177150810) + AppConfig.searchPhrase + StringTable.Get(177204571) + countPeople + "/" + bingCount + StringTable.Get(177155216);

        // This action and url pair is the one SendRequest's first branch expects, so the request
        // goes out when ReDownloadList dispatches the queued row.
        QueueStatusUpdate(StringTable.Get(177203726), StringTable.Get(177203741));

        InvokeRepeating(StringTable.Get(177204525), 1, 4);
        // Unlike the domain path, the second callback first runs after 5 s rather than 1 s.
        InvokeRepeating(StringTable.Get(177204538), 5, 5);
    }


    /// <summary>
    /// Shared completion callback for every request built with a lambda here; action and url are
    /// captured when the request is made and choose the handler. A successful reply goes to its
    /// parser, while a failed status, an error or a timeout writes "0" for the url, the same value
    /// ReDownloadList writes for rows from its second query. Other states are ignored.
    /// </summary>
    void downloadHTMLxmlpeople(HTTPRequest request, HTTPResponse response, string action, string url)
    {
        switch (request.State)
        {
            case HTTPRequestStates.Finished:
                if (response.IsSuccess)
                {
                    String responseText = response.DataAsText;

                    // Replies for urls containing this StringTable string go through the
                    // DynamicInvoker program first; if it throws, a fixed StringTable string
                    // replaces the body so the parser still gets text. SendRequest gives the same
                    // urls longer timeouts.
                    if (url.Contains(StringTable.Get(177204166)))
                    {
                        try
                        {
                            object[] parameters = new object[] { responseText };
                            responseText = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", parameters);
                        }
                        catch
                        {
                            responseText = StringTable.Get(177181751);
                        }
                    }

                    // Separate ifs rather than else-if; two actions share ParseBusinessRows, and
                    // the rest each have their own handler.
                    if (action == StringTable.Get(177204139))
                    {
                        ExtractBing(url, responseText);
                    }
                    if (action == StringTable.Get(177203726))
                    {
                        ParseBusinessRows(url, responseText);
                    }
                    if (action == StringTable.Get(177204148))
                    {
                        ParseBusinessRows(url, responseText);
                    }
                    if (action == StringTable.Get(177204097))
                    {
                        HandleStatusCode(url, responseText);
                    }
                    if (action == StringTable.Get(177204076))
                    {
                        ParseProfileResults(url, responseText);
                    }
                    if (action == StringTable.Get(177204066))
                    {
                        ParseJsonStatus(url, responseText);
                    }
                    if (action == StringTable.Get(177204047))
                    {
                        ParseSearchResult(url, responseText);
                    }
                    if (action == StringTable.Get(177204057))
                    {
                        HandleEmailFound(url, responseText);
                    }
                    return;
                }

                LogStatusMessage(url, "0");
                return;

            case HTTPRequestStates.Error:
                LogStatusMessage(url, "0");
                return;

            case HTTPRequestStates.ConnectionTimedOut:
                LogStatusMessage(url, "0");
                return;

            case HTTPRequestStates.TimedOut:
                LogStatusMessage(url, "0");
                return;

            default:
                return;
        }
    }


    /// <summary>
    /// Stores person rows from a search reply. A body containing the end string only marks the url
    /// done. Otherwise it is split by a StringTable separator into rows, and each row by '|' into
    /// first name, last name, title, raw email, company, location and profile url; names and email
    /// go through the DynamicInvoker program, text is title-cased, and one INSERT runs per row.
    /// </summary>
    internal void ParseBusinessRows(string url, string raw)
    {
        if (raw.Contains(StringTable.Get(177203654)))
        {
            LogSearchDone(url);
            return;
        }

        LogStatusMessage(url, StringTable.Get(177149940));

        string firstName = string.Empty;
        string firstNameRaw = string.Empty;
        string lastName = string.Empty;
        string lastNameRaw = string.Empty;
        string jobTitle = string.Empty;
        string emailRaw = string.Empty;
        string email = string.Empty;
        string companyName = string.Empty;
        string location = string.Empty;
        string profileUrl = string.Empty;

        string[] rows = raw.Split(new string[] { StringTable.Get(177178407) }, StringSplitOptions.None);

        try
        {
            // Stops one short of the last piece, so text after the final separator is never
            // parsed.
            for (int i = 0; i < rows.Length - 1; i++)
            {
                // Per-row try: a row with fewer than seven '|' fields, an email the DynamicInvoker
                // program rejects, or an email without '@' throws here and is skipped without
                // affecting the others.
                try
                {
                    firstName = string.Empty;
                    firstNameRaw = string.Empty;
                    lastName = string.Empty;
                    lastNameRaw = string.Empty;
                    jobTitle = string.Empty;
                    emailRaw = string.Empty;
                    email = string.Empty;
                    companyName = string.Empty;
                    location = string.Empty;
                    profileUrl = string.Empty;

                    string flag = StringTable.Get(177149940);

                    firstNameRaw = rows[i].Split('|')[0];
                    lastNameRaw = rows[i].Split('|')[1];
                    jobTitle = rows[i].Split('|')[2];
                    emailRaw = rows[i].Split('|')[3];
                    companyName = rows[i].Split('|')[4];
                    location = rows[i].Split('|')[5];
                    profileUrl = rows[i].Split('|')[6];

                    // If evaluating a name throws, that name stays empty and the row goes on; the
                    // email evaluation below has no such guard.
                    try
                    {
                        firstName = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", new object[] { firstNameRaw });
                    }
                    catch
                    {
                    }

                    try
                    {
                        lastName = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", new object[] { lastNameRaw });
                    }
                    catch
                    {
                    }

                    email = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", new object[] { emailRaw });

                    // Lower-casing first matters: ToTitleCase leaves all-capital words alone, so
                    // "JOHN" would stay "JOHN", while "john" becomes "John".
                    firstName = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(firstName.ToLower());
                    lastName = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(lastName.ToLower());
                    jobTitle = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(jobTitle.ToLower());
                    companyName = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(companyName.ToLower());
                    location = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(location.ToLower());

                    if (email == string.Empty)
                    {
                        continue;
                    }

                    // Removes every occurrence of a StringTable string from the email before the
                    // '@' check.
                    if (email.Contains(StringTable.Get(177203670)))
                    {
                        email = email.Replace(StringTable.Get(177203670), string.Empty);
                    }

                    // rows without a domain part are skipped
                    _ = email.Split('@')[1];

                    // The INSERT is assembled from a prefix, the seven escaped values joined by
                    // one separator string, the status flag and a closing string.
                    string separator = StringTable.Get(177158814);

                    string query = string.Concat(new string[] { StringTable.Get(177203630), SqlEscape(firstName), separator, SqlEscape(lastName), separator, SqlEscape(jobTitle), separator, SqlEscape(email), separator, SqlEscape(companyName), separator, SqlEscape(location), separator, SqlEscape(profileUrl), separator, flag, StringTable.Get(177158800) });

                    ExecuteSql(query);
                }
                catch
                {
                }
            }
        }
        catch
        {
        }

        // The url's status is written with the success value once more after the loop, whatever
        // happened to individual rows.
        LogStatusMessage(url, StringTable.Get(177149940));
    }


    /// <summary>
    /// Handles a company lookup reply: on the end string it marks the url done; otherwise it takes
    /// the first '|' field through the DynamicInvoker program as lastCompanyName. Both paths queue
    /// the same follow-up action and url.
    /// </summary>
    internal void ParseSearchResult(string url, string raw)
    {
        if (raw.Contains(StringTable.Get(177203654)))
        {
            LogSearchDone(url);
            QueueStatusUpdate(StringTable.Get(177204148), StringTable.Get(177203529));
            return;
        }

        LogStatusMessage(url, StringTable.Get(177149940));

        // Only the first '|' field is used; a body without '|' gives the whole body.
        lastCompanyName = raw.Split('|')[0];

        lastCompanyName = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", new object[] { lastCompanyName });

        lastSearchPhrase = AppConfig.searchPhrase;

        // A name containing the string DisplayRes puts between first and last name is cut to its
        // first space-separated word.
        if (lastCompanyName.Contains(StringTable.Get(177149554)))
        {
            lastCompanyName = lastCompanyName.Split(' ')[0];
        }

        QueueStatusUpdate(StringTable.Get(177204148), StringTable.Get(177203529));
    }


    /// <summary>
    /// Switches to the results view and refills the list from the database. Trial licences first
    /// export to fixed files; the export canvas appears only for other licences, and the two extra
    /// canvases appear when catchAllFound or done2 is 1 and the matching setting is on.
    /// </summary>
    public void DisplayRes()
    {
        if (AppConfig.LicenseType.GetValue() == AppConfig.LicenseTrial.GetValue())
        {
            ExportDataFiles();
        }

        activeCanvas = GameObject.Find("PeopleHeadingCanvas").GetComponent<Canvas>();
        activeCanvas.transform.localPosition = new Vector3(0, -90, 0);

        activeCanvas = GameObject.Find("PeopleCanvas").GetComponent<Canvas>();
        activeCanvas.transform.localPosition = new Vector3(0, -1085, 0);

        if (AppConfig.LicenseType.GetValue() != AppConfig.LicenseTrial.GetValue())
        {
            activeCanvas = GameObject.Find(StringTable.Get(177204789)).GetComponent<Canvas>();
            activeCanvas.transform.localPosition = new Vector3(0, 0, 0);
        }

        if (catchAllFound == 1 && AppConfig.AcceptCatchAll)
        {
            activeCanvas = GameObject.Find(StringTable.Get(177204293)).GetComponent<Canvas>();
            activeCanvas.transform.localPosition = new Vector3(0, -97, 0);
        }

        if (done2 == 1 && AppConfig.VerifyEmails)
        {
            activeCanvas = GameObject.Find(StringTable.Get(177204266)).GetComponent<Canvas>();
            activeCanvas.transform.localPosition = new Vector3(0, -97, 0);
        }

        string q = StringTable.Get(177203506);
        string count = string.Empty;

        using (SqliteCommand command = new SqliteCommand(q, m_dbCon))
        {
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    count = reader["Count"].ToString();
                }
            }
        }

        // An empty count puts the no-results text at y = 0; otherwise it is parked at y = 1000.
        if (count == "0")
        {
            noResults.transform.localPosition = new Vector3(-120, 0, 0);
        }
        else
        {
            noResults.transform.localPosition = new Vector3(-120, 1000, 0);
        }

        ListView.Clear();

        ListView.gameObject.AddComponent<UIWidgets.Examples.LVInputFieldsTest>().Clear();

        using (SqliteCommand command = new SqliteCommand(StringTable.Get(177202913), m_dbCon))
        {
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                // One list row per person, with the display name made of first and last name
                // joined by a StringTable string.
                while (reader.Read())
                {
                    string first_name = reader[StringTable.Get(177202881)].ToString();
                    string last_name = reader[StringTable.Get(177202900)].ToString();
                    string name = first_name + StringTable.Get(177149554) + last_name;
                    string job_title = reader[StringTable.Get(177202858)].ToString();
                    string email = reader[StringTable.Get(177177919)].ToString();
                    string company = reader[StringTable.Get(177202878)].ToString();

                    AddMine(name, job_title, company, email);
                }
            }
        }
    }


    /// <summary>
    /// Replaces m_dbCon with a freshly opened connection and runs seven StringTable statements in
    /// the order written. On the first call m_dbCon is null, and the empty catch absorbs the
    /// exception from Close.
    /// </summary>
    public void CreatePeopleDb()
    {
        try
        {
            m_dbCon.Close();
            m_dbCon.Dispose();
        }
        catch
        {
        }

        AppConfig.GetDataPath();

        m_dbCon = new SqliteConnection(StringTable.Get(177202828));
        m_dbCon.Open();

        cmd = new SqliteCommand(StringTable.Get(177174772), m_dbCon);
        cmd.ExecuteNonQuery();
        cmd.Dispose();

        string query = StringTable.Get(177202785);
        using (cmd = new SqliteCommand(query, m_dbCon))
        {
            cmd.ExecuteNonQuery();
        }

        query = StringTable.Get(177203088);
        using (cmd = new SqliteCommand(query, m_dbCon))
        {
            cmd.ExecuteNonQuery();
        }

        query = StringTable.Get(177202383);
        using (cmd = new SqliteCommand(query, m_dbCon))
        {
            cmd.ExecuteNonQuery();
        }

        query = StringTable.Get(177173337);
        using (cmd = new SqliteCommand(query, m_dbCon))
        {
            cmd.ExecuteNonQuery();
        }

        query = StringTable.Get(177202211);
        using (cmd = new SqliteCommand(query, m_dbCon))
        {
            cmd.ExecuteNonQuery();
        }

        query = StringTable.Get(177202644);
        using (cmd = new SqliteCommand(query, m_dbCon))
        {
            cmd.ExecuteNonQuery();
        }
    }


    /// <summary>
    /// Closes the database and loads another scene; Close on a null connection throws and is
    /// ignored.
    /// </summary>
    public void GoMainBtn()
    {
        try
        {
            m_dbCon.Close();
        }
        catch
        {
        }

        SceneManager.LoadScene(StringTable.Get(177143810));
    }


    /// <summary>
    /// Queues a request by writing its url and action into the database for ReDownloadList to send.
    /// Empty urls are dropped; urls containing a certain StringTable string have it and two others
    /// replaced by one substitute before escaping. Any failure is swallowed, so a url that can't be
    /// queued is lost without notice.
    /// </summary>
    internal void QueueStatusUpdate(string action, string url)
    {
        if (url == string.Empty)
        {
            return;
        }

        try
        {
            if (url.Contains(StringTable.Get(177155891)))
            {
                url = url.Replace(StringTable.Get(177155891), StringTable.Get(177203986));
                url = url.Replace(StringTable.Get(177202553), StringTable.Get(177203986));
                url = url.Replace(StringTable.Get(177202508), StringTable.Get(177203986));
            }

            string query = StringTable.Get(177202502) + SqlEscape(url) + StringTable.Get(177201896) + SqlEscape(action) + StringTable.Get(177201891);

            ExecuteSql(query);
        }
        catch
        {
        }
    }


    /// <summary>
    /// Runs one write statement on m_dbCon while holding dbLock. Every exception, a null connection
    /// included, is swallowed, so callers get no signal when a statement fails.
    /// </summary>
    internal void ExecuteSql(string query)
    {
        lock (dbLock)
        {
            try
            {
                using (SqliteCommand command = m_dbCon.CreateCommand())
                {
                    command.CommandText = query;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
            }
        }
    }


    /// <summary>
    /// Sends the request for one queued action. Four actions have their own branch, and one of
    /// those sends nothing; every other action becomes a GET to payload as the url through an
    /// authenticated proxy.
    /// </summary>
    internal void SendRequest(string action, string payload)
    {
        if (action == StringTable.Get(177203726))
        {
            string lastWord = string.Empty;
            string state = string.Empty;

            // For one dropdown entry the last word of the phrase is treated as a state: "Austin
            // Texas" gives "Texas" for GetState. GetState throws when it finds no match, and that
            // exception leaves SendRequest; ReDownloadList's try catches it.
            if (countryDropdown.captionText.text == StringTable.Get(177161640))
            {
                lastWord = AppConfig.searchPhrase.Split(' ').Last();
                state = GetState(lastWord).ToLower();
            }

            string country = countryDropdown.captionText.text.ToLower();
            string jobTitle = businessTypeInput.text.ToLower();
            string location = AppConfig.searchPhrase.ToLower();

            string searchAction = StringTable.Get(177203726);
            string searchUrl = StringTable.Get(177203741);

            // The lambda captures searchAction and searchUrl, so downloadHTMLxmlpeople routes the
            // reply as this action for this url.
            HTTPRequest searchRequest = new HTTPRequest(new Uri(searchUrl), HTTPMethods.Post, (req, resp) => downloadHTMLxmlpeople(req, resp, searchAction, searchUrl));

            searchRequest.AddField(StringTable.Get(177202858), jobTitle);

            if (countryDropdown.captionText.text == StringTable.Get(177161640))
            {
                lastWord = lastWord.ToLower();
                // The state word is removed from the lower-cased location, so only the place name
                // goes in that field: "austin texas" becomes "austin".
                location = location.Replace(lastWord, string.Empty).Trim();
                searchRequest.AddField(StringTable.Get(177204544), location);
                searchRequest.AddField(StringTable.Get(177206801), state);
                searchRequest.AddField(StringTable.Get(177149799), country);
            }
            else
            {
                searchRequest.AddField(StringTable.Get(177204544), location);
                searchRequest.AddField(StringTable.Get(177149799), country);
            }

            // A trial licence on the pro plan sends the trial key; every other licence and plan
            // combination sends the main key.
            if (AppConfig.LicenseType.GetValue() == AppConfig.LicenseTrial.GetValue() && AppConfig.LicensePlan.GetValue() == AppConfig.PlanPro.GetValue())
            {
                searchRequest.AddField(StringTable.Get(177185292), AppConfig.TrialApiKey.GetText());
            }
            else
            {
                searchRequest.AddField(StringTable.Get(177185292), AppConfig.ApiKey.GetText());
            }

            searchRequest.UseAlternateSSL = false;
            searchRequest.Send();
            return;
        }

        if (action == StringTable.Get(177204148))
        {
            string phrase = AppConfig.searchPhrase;

            string cityAction = StringTable.Get(177204148);
            string cityUrl = StringTable.Get(177203529);

            // Posts the current phrase to a fixed url; that url is the one ParseSearchResult
            // queues under this action, so the callback key matches the queued row.
            HTTPRequest cityRequest = new HTTPRequest(new Uri(cityUrl), HTTPMethods.Post, (req, resp) => downloadHTMLxmlpeople(req, resp, cityAction, cityUrl));

            cityRequest.SetHeader(StringTable.Get(177149884), StringTable.Get(177207270));
            cityRequest.AddField(StringTable.Get(177150228), phrase);

            if (AppConfig.LicenseType.GetValue() == AppConfig.LicenseTrial.GetValue() && AppConfig.LicensePlan.GetValue() == AppConfig.PlanPro.GetValue())
            {
                cityRequest.AddField(StringTable.Get(177185292), AppConfig.TrialApiKey.GetText());
            }
            else
            {
                cityRequest.AddField(StringTable.Get(177185292), AppConfig.ApiKey.GetText());
            }

            cityRequest.UseAlternateSSL = false;
            cityRequest.Send();
            return;
        }

        if (action == StringTable.Get(177204076))
        {
            SendCountryRequest(payload);
            return;
        }

        // SendDomainLookup both queues this action and sends its request directly, so a
        // re-dispatch from ReDownloadList sends nothing more.
        if (action == StringTable.Get(177204047))
        {
            return;
        }

        if (action == StringTable.Get(177204057))
        {
            SendDomainRequest(payload, action);
            return;
        }

        // Default branch: payload is the full url and also the key passed back to the callback.
        HTTPRequest request = new HTTPRequest(new Uri(payload), (req, resp) => downloadHTMLxmlpeople(req, resp, action, payload));

        // Urls containing this StringTable string use one proxy plus an extra header and cookie;
        // all others use a second proxy. Both proxies authenticate with AppConfig.ProxyPassword.
        if (payload.Contains(StringTable.Get(177201871)))
        {
            request.Proxy = new HTTPProxy(new Uri(StringTable.Get(177201886)), new Credentials(AuthenticationTypes.Basic, StringTable.Get(177201804), AppConfig.ProxyPassword), true, false);
            request.SetHeader(StringTable.Get(177157565), StringTable.Get(177201813));
            request.Cookies.Add(new Cookie(StringTable.Get(177201785), StringTable.Get(177201738)));
        }
        else
        {
            request.Proxy = new HTTPProxy(new Uri(StringTable.Get(177201753)), new Credentials(AuthenticationTypes.Basic, StringTable.Get(177201677), AppConfig.ProxyPassword), true, false);
        }

        request.SetHeader(StringTable.Get(177149884), AppConfig.ScrapingUser);
        request.SetHeader(StringTable.Get(177201667), StringTable.Get(177202153));

        request.UseAlternateSSL = false;

        // These urls get 20 s to connect and 40 s overall; they are the same urls whose replies
        // downloadHTMLxmlpeople passes through the DynamicInvoker program.
        if (payload.Contains(StringTable.Get(177204166)))
        {
            request.ConnectTimeout = TimeSpan.FromSeconds(20);
            request.Timeout = TimeSpan.FromSeconds(40);
        }

        request.Send();
    }


    /// <summary>
    /// Writes a status value for one url; failures pass "0", and the parsers pass one shared
    /// StringTable value on success.
    /// </summary>
    internal void LogStatusMessage(string url, string cacheResult)
    {
        string query = StringTable.Get(177202166) + SqlEscape(cacheResult) + StringTable.Get(177202095) + SqlEscape(url) + StringTable.Get(177155891);

        ExecuteSql(query);
    }


    /// <summary>
    /// Sends the next batch of queued requests while a search runs. It first writes "0" for the
    /// urls its second query returns, then reads a pending count and requests at most 15 minus that
    /// many rows, raising each row's attempt count before sending it. With 12 pending, the limit is
    /// 3.
    /// </summary>
    internal void ReDownloadList()
    {
        if (busy2 == false)
        {
            return;
        }

        string query = StringTable.Get(177202061);
        string url = string.Empty;

        using (SqliteCommand command = new SqliteCommand(query, m_dbCon))
        {
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    reader[StringTable.Get(177202018)].ToString();
                }
            }
        }

        query = StringTable.Get(177202039);

        using (SqliteCommand command = new SqliteCommand(query, m_dbCon))
        {
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    url = reader[StringTable.Get(177201946)].ToString();
                    LogStatusMessage(url, "0");
                }
            }
        }

        string pending = string.Empty;
        query = StringTable.Get(177201318);

        using (SqliteCommand command = new SqliteCommand(query, m_dbCon))
        {
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    pending = reader[StringTable.Get(177201278)].ToString();
                }
            }
        }

        int pendingCount = int.Parse(pending);
        string limit = (15 - pendingCount).ToString();
        string action = string.Empty;

        query = StringTable.Get(177201229) + limit;

        using (SqliteCommand command = new SqliteCommand(query, m_dbCon))
        {
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                url = string.Empty;
                int attempts = 0;

                while (reader.Read())
                {
                    url = reader[StringTable.Get(177201946)].ToString();
                    action = reader[StringTable.Get(177201643)].ToString();
                    // Stored attempts plus one: stored 0, 1 or 2 become 1 to 3 and are sent;
                    // stored 3 becomes 4, reaches maxAttempts, and the url is marked done instead.
                    attempts = int.Parse(reader[StringTable.Get(177201656)].ToString());
                    attempts++;

                    int maxAttempts = 4;

                    try
                    {
                        if (attempts < maxAttempts && url != string.Empty)
                        {
                            // The new count is written before sending, so a request that never
                            // calls back still counts toward the limit.
                            query = StringTable.Get(177201614) + attempts.ToString() + StringTable.Get(177201573) + SqlEscape(url) + StringTable.Get(177155891);
                            ExecuteSql(query);
                            SendRequest(action, url);
                        }
                        else
                        {
                            LogSearchDone(url);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
    }


    /// <summary>
    /// Polled stage machine for a running search. It refreshes the progress bar from two counts,
    /// then for the current tick runs a query and advances only when it returns no rows. The blocks
    /// aren't exclusive, so a finished stage lets the next be checked in the same call, and one
    /// call can go all the way to FinishScraping.
    /// </summary>
    internal void CheckStatus()
    {
        if (busy2 == false)
        {
            return;
        }

        string total = "0";
        string finished = "0";

        using (SqliteCommand command = new SqliteCommand(StringTable.Get(177201510), m_dbCon))
        {
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    total = reader["Count"].ToString();
                }
            }
        }

        using (SqliteCommand command = new SqliteCommand(StringTable.Get(177201490), m_dbCon))
        {
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    finished = reader[StringTable.Get(177209084)].ToString();
                }
            }
        }

        try
        {
            // Percentage is finished / total × 100, rounded: 5 of 20 gives 25. With total 0 the
            // division gives infinity or NaN, Convert.ToInt32 throws, and the bar keeps its value.
            float result = int.Parse(total);

            int percentage = Convert.ToInt32((int.Parse(finished) / result) * 100f);

            Bar.Value = percentage;
        }
        catch
        {
        }

        if (tick == 1)
        {
            bool Isdone = true;

            // Any row returned keeps Isdone false; only an empty result advances the stage.
            string query = StringTable.Get(177209078);

            using (SqliteCommand command = new SqliteCommand(query, m_dbCon))
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Isdone = false;
                    }
                }
            }

            if (Isdone == true)
            {
                // Stage 1 done. With verification on, NotifyPendingEmails queues one request per
                // email; otherwise a StringTable statement runs and the DynamicInvoker program is
                // run with a StringTable argument.
                tick = 2;

                if (AppConfig.VerifyEmails)
                {
                    NotifyPendingEmails();
                }
                else
                {
                    query = StringTable.Get(177208892);
                    ExecuteSql(query);

                    DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "", new object[] { this, StringTable.Get(177208853) });
                }
            }
        }

        if (tick == 2)
        {
            status.text = StringTable.Get(177209326);

            bool Isdone = true;

            using (SqliteCommand command = new SqliteCommand(StringTable.Get(177209333), m_dbCon))
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Isdone = false;
                    }
                }
            }

            // Stage 2 done; with verification on, NotifyScrapedUsers queues the status checks that
            // stage 3 then waits for.
            if (Isdone == true)
            {
                if (AppConfig.VerifyEmails)
                {
                    NotifyScrapedUsers();
                }

                tick = 3;
            }
        }

        if (tick == 3)
        {
            status.text = StringTable.Get(177209326);

            bool Isdone = true;

            using (SqliteCommand command = new SqliteCommand(StringTable.Get(177209245), m_dbCon))
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Isdone = false;
                    }
                }
            }

            // Stage 3 done; tick 4 matches none of the blocks, so later calls only refresh the
            // bar.
            if (Isdone == true)
            {
                status.text = StringTable.Get(177209092);
                tick = 4;
                FinishScraping();
            }
        }
    }


    /// <summary>
    /// For each email returned, builds a check url from a prefix, the raw email and one of two
    /// suffixes picked by AcceptCatchAll, stores that url against the email, and queues it under
    /// the action downloadHTMLxmlpeople routes to HandleStatusCode.
    /// </summary>
    internal void NotifyScrapedUsers()
    {
        string email = string.Empty;
        string query = StringTable.Get(177209113);

        using (SqliteCommand command = new SqliteCommand(query, m_dbCon))
        {
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    email = reader[StringTable.Get(177177919)].ToString();

                    string checkUrl = StringTable.Get(177208522) + email + StringTable.Get(177208452);

                    if (AppConfig.AcceptCatchAll)
                    {
                        checkUrl = StringTable.Get(177208522) + email + StringTable.Get(177208418);
                    }

                    // Storing the url with the email lets HandleStatusCode find the email again
                    // from the url alone.
                    query = StringTable.Get(177208408) + SqlEscape(checkUrl) + StringTable.Get(177208331) + SqlEscape(email) + StringTable.Get(177155891);
                    ExecuteSql(query);

                    QueueStatusUpdate(StringTable.Get(177204097), checkUrl);
                }
            }
        }
    }


    /// <summary>
    /// Handles the per-email reply from SendDomainRequest, whose url key is the email itself. When
    /// the body equals a StringTable value the url is flagged by a StringTable statement; either
    /// way its status is set to the success value.
    /// </summary>
    internal void HandleEmailFound(string url, string cacheResult)
    {
        if (cacheResult == StringTable.Get(177208337))
        {
            string query = StringTable.Get(177208811) + SqlEscape(url) + StringTable.Get(177155891);
            ExecuteSql(query);

            if (AppConfig.isDebug)
            {
                Debug.Log(StringTable.Get(177208790) + url);
            }
        }

        LogStatusMessage(url, StringTable.Get(177149940));
    }


    /// <summary>
    /// Acts on a status-code reply for a check url. One code is promoted to a second code when
    /// catch-alls are accepted in domain mode, setting catchAllFound. The second code flags the url
    /// and runs the DynamicInvoker program. A third code either ends the domain flow, setting
    /// done2, or records the url's email and queues a follow-up that ParseJsonStatus handles.
    /// </summary>
    internal void HandleStatusCode(string url, string code)
    {
        LogStatusMessage(url, StringTable.Get(177149940));

        if (code == StringTable.Get(177208766))
        {
            if (AppConfig.AcceptCatchAll && ScrapingType == "LinkedinDomain")
            {
                code = StringTable.Get(177208717);
                catchAllFound = 1;
            }
        }

        if (code == StringTable.Get(177208717))
        {
            string query = string.Concat(StringTable.Get(177208704), SqlEscape(url), StringTable.Get(177155891));
            ExecuteSql(query);

            DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "", new object[] { this, url });
        }

        string email = string.Empty;

        // In domain mode the third code ends here with return, so the email lookup below runs only
        // in job-title mode.
        if (code == StringTable.Get(177208670) && ScrapingType == "LinkedinDomain")
        {
            done2 = 1;
            ExecuteSql(StringTable.Get(177208892));

            DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "", new object[] { this, url });
            return;
        }

        if (code == StringTable.Get(177208670))
        {
            using (SqliteCommand command = new SqliteCommand(string.Concat(StringTable.Get(177208620), SqlEscape(url), StringTable.Get(177155891)), m_dbCon))
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        email = reader[StringTable.Get(177177919)].ToString();
                    }
                }
            }

            string query = string.Concat(new string[] { StringTable.Get(177208044), SqlEscape(email), StringTable.Get(177207985), SqlEscape(url), StringTable.Get(177155891) });
            ExecuteSql(query);

            string nextUrl = string.Concat(StringTable.Get(177207911), email);
            QueueStatusUpdate(StringTable.Get(177204066), nextUrl);
        }
    }


    /// <summary>
    /// Reads a JSON object wrapped in extra text: everything before the first '{' and the final
    /// character are removed, so "cb({\"a\":1})" leaves "{\"a\":1}". The body must contain '{' and
    /// end with one extra character; otherwise Remove or JObject.Parse throws.
    /// </summary>
    internal void ParseJsonStatus(string url, string raw)
    {
        LogStatusMessage(url, StringTable.Get(177149940));

        int start = raw.IndexOf('{');
        string json = raw.Remove(0, start);

        JObject jsonObject = JObject.Parse(json.Remove(json.Length - 1));

        string reason = (string)jsonObject[StringTable.Get(177207895)];
        string result = (string)jsonObject[StringTable.Get(177207844)];

        // Catch-all rules: without AcceptCatchAll that result is treated as the second one; with
        // it, domain mode also converts it and sets catchAllFound, so only job-title mode keeps it
        // unchanged.
        if (result == StringTable.Get(177144596))
        {
            if (!AppConfig.AcceptCatchAll)
            {
                result = StringTable.Get(177207865);
            }
        }

        if (result == StringTable.Get(177144596) && AppConfig.AcceptCatchAll && ScrapingType == "LinkedinDomain")
        {
            result = StringTable.Get(177207865);
            catchAllFound = 1;
        }

        // Only the converted result together with a matching reason flags the url and runs the
        // DynamicInvoker program.
        if (result == StringTable.Get(177207865) && reason == StringTable.Get(177207821))
        {
            string query = string.Concat(StringTable.Get(177207811), SqlEscape(url), StringTable.Get(177155891));
            ExecuteSql(query);

            DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "", new object[] { this, url });
        }
    }


    /// <summary>
    /// Reads result and sub-result from one nested object; the url is flagged when the result
    /// equals the StringTable code, unless AcceptCatchAll is on and the sub-result equals that same
    /// code.
    /// </summary>
    internal void ParseJsonCheck(string url, string raw)
    {
        LogStatusMessage(url, StringTable.Get(177149940));

        JObject jsonObject = JObject.Parse(raw);

        string result = (string)jsonObject[StringTable.Get(177155764)][StringTable.Get(177208283)];
        string subResult = (string)jsonObject[StringTable.Get(177155764)][StringTable.Get(177181240)];

        bool invalid = false;

        if (result == StringTable.Get(177208717))
        {
            invalid = true;
        }

        if (AppConfig.AcceptCatchAll && subResult == StringTable.Get(177208717))
        {
            invalid = false;
        }

        if (invalid)
        {
            string query = string.Concat(StringTable.Get(177207811), SqlEscape(url), StringTable.Get(177155891));
            ExecuteSql(query);

            DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "", new object[] { this, url });
        }
    }


    /// <summary>
    /// Marks a url finished with one StringTable statement; ReDownloadList also uses it to retire
    /// urls that have used up their attempts.
    /// </summary>
    internal void LogSearchDone(string url)
    {
        string query = StringTable.Get(177208229) + SqlEscape(url) + StringTable.Get(177155891);
        ExecuteSql(query);
    }


    /// <summary>
    /// Each of these four hands this component to the DynamicInvoker program under its own fixed
    /// key; they differ only in that key and in access level.
    /// </summary>
    public void InvokeDispatchA()
    {
        DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "[tos\"NJrp(", new object[] { this });
    }

    internal void InvokeDispatchB()
    {
        DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "S;<)\\NJror", new object[] { this });
    }

    internal void InvokeDispatchC()
    {
        DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "iJEJMNJrpR", new object[] { this });
    }

    internal void InvokeDispatchD()
    {
        DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "VML.fNJrop", new object[] { this });
    }


    /// <summary>
    /// Parks the export canvas off screen once an export has finished.
    /// </summary>
    internal void HideExport()
    {
        activeCanvas = GameObject.Find(StringTable.Get(177204777)).GetComponent<Canvas>();
        activeCanvas.transform.localPosition = new Vector3(0, -1085, 0);
    }


    //#####EXCEL OPEN######
    internal void ExportExcel()
    {
        // Builds a default file name from the two inputs, asks for a save path, and writes every
        // row of the ERROR table into a copy of the template workbook. After the space step,
        // "Sales Manager" and "Boston" give "Sales-Manager-near-Boston".
        string result = string.Empty;

        if (businessTypeInput.text != string.Empty && locationInput.text != string.Empty)
        {
            result = businessTypeInput.text + " near " + locationInput.text;

            result = result.Replace(' ', '-').Trim();

            result = result.Replace(@"][", string.Empty).Trim();

            result = result.Replace('/', '-').Trim();

            result = result.Replace(StringTable.Get(177156636), " near ").Trim();

            if (result.Contains(@"\") == true)
            {
                result = result.Split('\\').Last();
            }

            if (result.Contains(@"/") == true)
            {
                result = result.Split('\\').Last();
            }

            result = result.Replace(@"$", string.Empty);

            AppConfig.GrabtxtSearchPhrase = result;
        }
        else
        {
            result = StringTable.Get(177162120);

            AppConfig.GrabtxtSearchPhrase = result;
        }

        exportFileName = Singleton<FileBrowser>.Instance.SaveFile(StringTable.Get(177162138), string.Empty, result, new string[] { StringTable.Get(177207532) });

        // A cancelled save dialog returns null or empty, and then nothing is written and no dialog
        // appears.
        if (exportFileName != string.Empty && exportFileName != null)
        {
            string sql = "SELECT * FROM ERROR";

            try
            {
                using (SqliteCommand command = new SqliteCommand(sql, m_dbCon))
                {
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        // Export runs only when ERROR has rows; any failure is swallowed, and the
                        // confirmation dialog with the chosen path appears either way.
                        if (reader.HasRows)
                        {
                            var ds = new DataSet();

                            using (var dt = new DataTable())
                            {
                                ds.Tables.Add(dt);
                                ds.EnforceConstraints = false;
                                dt.Load(reader);

                                SmartXLS.WorkBook workbook = new SmartXLS.WorkBook();

                                // The data goes into the loaded template starting at row index 1
                                // and column 0, across every column of the table.
                                workbook.readXLSX(AppConfig.GetDataPath() + StringTable.Get(177162975));

                                workbook.ImportDataTable(dt, false, 1, 0, -1, dt.Columns.Count);

                                workbook.writeXLSX(exportFileName);

                                workbook.Dispose();

                                dt.Clear();
                                dt.Dispose();
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            HideExport();

            uDialog d = uDialog.NewDialog(StringTable.Get(177145016), null)
                .SetTitleText(StringTable.Get(177207479), false)
                .SetDimensions(400, 300)
                .SetContentText(StringTable.Get(177207452) + exportFileName);

            // set the button textes
            foreach (Localize localize in d.AddButton(StringTable.Get(177144911), dialog => { }, true, false).GetComponentsInChildren<Localize>())
            {
                localize.Term = localize.GetComponent<Text>().text;
            }
        }
    }


    internal void ExportCsv()
    {
        // Same naming, query and dialog as ExportExcel, but with no template and CSV output, and
        // AppConfig.GrabtxtSearchPhrase isn't updated here.
        string result = string.Empty;

        if (businessTypeInput.text != string.Empty && locationInput.text != string.Empty)
        {
            result = businessTypeInput.text + " near " + locationInput.text;

            result = result.Replace(' ', '-').Trim();

            result = result.Replace(@"][", string.Empty).Trim();

            result = result.Replace('/', '-').Trim();

            result = result.Replace(StringTable.Get(177156636), " near ").Trim();

            if (result.Contains(@"\") == true)
            {
                result = result.Split('\\').Last();
            }

            if (result.Contains(@"/") == true)
            {
                result = result.Split('\\').Last();
            }

            result = result.Replace(@"$", string.Empty);
        }
        else
        {
            result = StringTable.Get(177162120);
        }

        exportFileName = Singleton<FileBrowser>.Instance.SaveFile(StringTable.Get(177162138), string.Empty, result, new string[] { StringTable.Get(177162090) });

        if (exportFileName != string.Empty && exportFileName != null)
        {
            string sql = "SELECT * FROM ERROR";

            try
            {
                using (SqliteCommand command = new SqliteCommand(sql, m_dbCon))
                {
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            var ds = new DataSet();

                            using (var dt = new DataTable())
                            {
                                ds.Tables.Add(dt);
                                ds.EnforceConstraints = false;
                                dt.Load(reader);

                                SmartXLS.WorkBook workbook = new SmartXLS.WorkBook();

                                workbook.ImportDataTable(dt, false, 1, 0, -1, dt.Columns.Count);

                                workbook.writeCSV(exportFileName);

                                workbook.Dispose();

                                dt.Clear();
                                dt.Dispose();
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            HideExport();

            uDialog d = uDialog.NewDialog(StringTable.Get(177145016), null)
                .SetTitleText("Dialogs/Titles/InformationTitleText", false)
                .SetDimensions(400, 300)
                .SetContentText(StringTable.Get(177207452) + exportFileName);

            // set the button textes
            foreach (Localize localize in d.AddButton(StringTable.Get(177144911), dialog => { }, true, false).GetComponentsInChildren<Localize>())
            {
                localize.Term = localize.GetComponent<Text>().text;
            }
        }
    }


    internal void ExportDataFiles()
    {
        // Writes the ERROR rows to a fixed CSV and XLSX under persistentDataPath, starting from a
        // second template, then ImportPreviousData moves them into a per-search folder and records
        // the search. DisplayRes calls it only for trial licences.
        string csvPath = Application.persistentDataPath + StringTable.Get(177207401);
        string xlsxPath = Application.persistentDataPath + StringTable.Get(177207417);

        if (csvPath != string.Empty && csvPath != null)
        {
            string sql = "SELECT * FROM ERROR";

            try
            {
                using (SqliteCommand command = new SqliteCommand(sql, m_dbCon))
                {
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            var ds = new DataSet();

                            using (var dt = new DataTable())
                            {
                                ds.Tables.Add(dt);
                                ds.EnforceConstraints = false;
                                dt.Load(reader);

                                SmartXLS.WorkBook workbook = new SmartXLS.WorkBook();

                                workbook.readXLSX(AppConfig.GetDataPath() + StringTable.Get(177207370));

                                workbook.ImportDataTable(dt, false, 1, 0, -1, dt.Columns.Count);

                                workbook.writeCSV(csvPath);
                                workbook.writeXLSX(xlsxPath);

                                workbook.Dispose();

                                dt.Clear();
                                dt.Dispose();
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            ImportPreviousData();
        }
    }


    public string LinkedinUrl()
    {
        // Maps AppConfig.country to a url through independent ifs; the last match wins and an
        // unlisted country gives an empty string.
        string url = string.Empty;

        if (AppConfig.country == StringTable.Get(177161640)) url = StringTable.Get(177207342);
        if (AppConfig.country == StringTable.Get(177167366)) url = StringTable.Get(177207309);
        if (AppConfig.country == StringTable.Get(177167847)) url = StringTable.Get(177207315);
        if (AppConfig.country == StringTable.Get(177167810)) url = StringTable.Get(177207793);
        if (AppConfig.country == StringTable.Get(177161652)) url = StringTable.Get(177207767);
        if (AppConfig.country == StringTable.Get(177167651)) url = StringTable.Get(177207733);
        if (AppConfig.country == StringTable.Get(177167647)) url = StringTable.Get(177207707);
        if (AppConfig.country == StringTable.Get(177167089)) url = StringTable.Get(177207673);
        if (AppConfig.country == StringTable.Get(177167023)) url = StringTable.Get(177207647);
        if (AppConfig.country == StringTable.Get(177166953)) url = StringTable.Get(177207613);
        if (AppConfig.country == StringTable.Get(177166975)) url = StringTable.Get(177207555);
        if (AppConfig.country == StringTable.Get(177166850)) url = StringTable.Get(177207009);
        if (AppConfig.country == StringTable.Get(177167348)) url = StringTable.Get(177206983);
        if (AppConfig.country == StringTable.Get(177167276)) url = StringTable.Get(177206949);
        if (AppConfig.country == StringTable.Get(177167223)) url = StringTable.Get(177206923);
        if (AppConfig.country == StringTable.Get(177167135)) url = StringTable.Get(177206889);
        if (AppConfig.country == StringTable.Get(177166537)) url = StringTable.Get(177206863);
        if (AppConfig.country == StringTable.Get(177166505)) url = StringTable.Get(177206829);
        if (AppConfig.country == StringTable.Get(177166380)) url = StringTable.Get(177206835);

        return url;
    }


    /// <summary>
    /// Posts the lower-cased country and the payload to a fixed url. The callback is keyed on
    /// payload rather than on the request url, so ParseProfileResults and LogStatusMessage record
    /// status under the queued payload.
    /// </summary>
    internal void SendCountryRequest(string payload)
    {
        string action = StringTable.Get(177204076);
        string country = countryDropdown.captionText.text.ToLower();

        HTTPRequest request = new HTTPRequest(new Uri(StringTable.Get(177207148)), HTTPMethods.Post, (req, resp) => downloadHTMLxmlpeople(req, resp, action, payload));

        request.AddField(StringTable.Get(177149799), country);
        request.AddField(StringTable.Get(177207126), payload);
        request.UseAlternateSSL = false;
        request.Send();
    }


    /// <summary>
    /// Stores one person from a single '|' record with six fields. Unlike ParseBusinessRows there
    /// is no location, the profile url is cleared of the row separator string, and the INSERT runs
    /// directly rather than through ExecuteSql, outside dbLock. A missing field, an evaluation
    /// error or an email without '@' abandons the record.
    /// </summary>
    internal void ParseProfileResults(string url, string raw)
    {
        if (raw.Contains(StringTable.Get(177203654)))
        {
            LogSearchDone(url);
            return;
        }

        LogStatusMessage(url, StringTable.Get(177149940));

        string firstName = string.Empty;
        string lastName = string.Empty;
        string firstNameRaw = string.Empty;
        string jobTitle = string.Empty;
        string lastNameRaw = string.Empty;
        string emailRaw = string.Empty;
        string email = string.Empty;
        string companyName = string.Empty;
        string profileUrl = string.Empty;

        try
        {
            firstNameRaw = raw.Split('|')[0];
            lastNameRaw = raw.Split('|')[1];
            jobTitle = raw.Split('|')[2];
            emailRaw = raw.Split('|')[3];
            companyName = raw.Split('|')[4];
            profileUrl = raw.Split('|')[5];

            profileUrl = profileUrl.Replace(StringTable.Get(177178407), string.Empty);

            firstName = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", new object[] { firstNameRaw });
            lastName = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", new object[] { lastNameRaw });
            email = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", new object[] { emailRaw });

            firstName = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(firstName.ToLower());
            lastName = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(lastName.ToLower());
            jobTitle = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(jobTitle.ToLower());
            companyName = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(companyName.ToLower());

            // results without a domain part are skipped
            _ = email.Split('@')[1];

            string query = string.Concat(new string[] { StringTable.Get(177207082), SqlEscape(firstName), StringTable.Get(177207046), SqlEscape(lastName), StringTable.Get(177207058), SqlEscape(jobTitle), StringTable.Get(177206524), SqlEscape(email), StringTable.Get(177206478), SqlEscape(companyName), StringTable.Get(177206490), StringTable.Get(177149940), StringTable.Get(177206436), SqlEscape(profileUrl), StringTable.Get(177159010) });

            using (SqliteCommand command = m_dbCon.CreateCommand())
            {
                command.CommandText = query;
                command.ExecuteNonQuery();
            }
        }
        catch
        {
        }
    }


    /// <summary>
    /// Returns the value paired with state from a fixed list, checked in order with a return on the
    /// first match; null or an unlisted value throws, and SendRequest passes that exception on to
    /// its caller.
    /// </summary>
    public string GetState(string state)
    {
        if (state != null)
        {
            if (state == StringTable.Get(177206405)) return StringTable.Get(177205919);
            if (state == StringTable.Get(177206430)) return StringTable.Get(177205869);
            if (state == StringTable.Get(177206423)) return StringTable.Get(177205858);
            if (state == StringTable.Get(177206376)) return StringTable.Get(177205839);
            if (state == StringTable.Get(177206369)) return StringTable.Get(177205853);
            if (state == StringTable.Get(177206394)) return StringTable.Get(177205804);
            if (state == StringTable.Get(177206387)) return StringTable.Get(177205821);
            if (state == StringTable.Get(177206340)) return StringTable.Get(177205772);
            if (state == StringTable.Get(177206365)) return StringTable.Get(177205790);
            if (state == StringTable.Get(177206358)) return StringTable.Get(177206253);
            if (state == StringTable.Get(177206319)) return StringTable.Get(177206256);
            if (state == StringTable.Get(177206304)) return StringTable.Get(177206189);
            if (state == StringTable.Get(177206329)) return StringTable.Get(177206179);
            if (state == StringTable.Get(177206322)) return StringTable.Get(177206193);
            if (state == StringTable.Get(177206283)) return StringTable.Get(177206148);
            if (state == StringTable.Get(177206300)) return StringTable.Get(177206169);
            if (state == StringTable.Get(177206293)) return StringTable.Get(177206125);
            if (state == StringTable.Get(177206766)) return StringTable.Get(177206140);
            if (state == StringTable.Get(177206759)) return StringTable.Get(177206130);
            if (state == StringTable.Get(177206776)) return StringTable.Get(177206085);
            if (state == StringTable.Get(177206769)) return StringTable.Get(177206106);
            if (state == StringTable.Get(177206730)) return StringTable.Get(177206057);
            if (state == StringTable.Get(177206723)) return StringTable.Get(177206073);
            if (state == StringTable.Get(177206740)) return StringTable.Get(177206029);
            if (state == StringTable.Get(177206701)) return StringTable.Get(177206036);
            if (state == StringTable.Get(177206694)) return StringTable.Get(177205483);
            if (state == StringTable.Get(177206719)) return StringTable.Get(177205495);
            if (state == StringTable.Get(177206704)) return StringTable.Get(177205446);
            if (state == StringTable.Get(177206665)) return StringTable.Get(177205462);
            if (state == StringTable.Get(177206658)) return StringTable.Get(177205408);
            if (state == StringTable.Get(177206683)) return StringTable.Get(177205431);
            if (state == StringTable.Get(177206636)) return StringTable.Get(177205381);
            if (state == StringTable.Get(177206629)) return StringTable.Get(177205396);
            if (state == StringTable.Get(177206654)) return StringTable.Get(177205353);
            if (state == StringTable.Get(177206647)) return StringTable.Get(177205365);
            if (state == StringTable.Get(177206600)) return StringTable.Get(177205318);
            if (state == StringTable.Get(177206593)) return StringTable.Get(177205335);
            if (state == StringTable.Get(177206618)) return StringTable.Get(177205286);
            if (state == StringTable.Get(177206611)) return StringTable.Get(177205299);
            if (state == StringTable.Get(177206564)) return StringTable.Get(177205278);
            if (state == StringTable.Get(177206589)) return StringTable.Get(177205757);
            if (state == StringTable.Get(177144911)) return StringTable.Get(177205744);
            if (state == StringTable.Get(177206582)) return StringTable.Get(177205703);
            if (state == StringTable.Get(177206543)) return StringTable.Get(177205716);
            if (state == StringTable.Get(177206528)) return StringTable.Get(177205672);
            if (state == StringTable.Get(177206553)) return StringTable.Get(177166355);
            if (state == StringTable.Get(177206546)) return StringTable.Get(177205691);
            if (state == StringTable.Get(177205995)) return StringTable.Get(177205638);
            if (state == StringTable.Get(177206012)) return StringTable.Get(177205651);
            if (state == StringTable.Get(177206005)) return StringTable.Get(177205630);
            if (state == StringTable.Get(177205966)) return StringTable.Get(177205582);
            if (state == StringTable.Get(177205959)) return StringTable.Get(177205570);
            if (state == StringTable.Get(177205976)) return StringTable.Get(177205589);
            if (state == StringTable.Get(177205969)) return StringTable.Get(177205547);
            if (state == StringTable.Get(177205930)) return StringTable.Get(177205552);
            if (state == StringTable.Get(177205923)) return StringTable.Get(177205511);
            if (state == StringTable.Get(177205940)) return StringTable.Get(177205520);
            if (state == StringTable.Get(177205901)) return StringTable.Get(177196796);
            if (state == StringTable.Get(177205894)) return StringTable.Get(177196748);
        }

        throw new Exception(StringTable.Get(177196738));
    }


    /// <summary>
    /// Sends the phrase, transformed by the DynamicInvoker program, to a fixed url and queues that
    /// same url under its action; SendRequest skips this action, so the queued row is never sent a
    /// second time.
    /// </summary>
    internal void SendDomainLookup(string phrase)
    {
        string action = StringTable.Get(177204047);

        string encoded = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", new object[] { phrase });

        string url = StringTable.Get(177196718);

        QueueStatusUpdate(StringTable.Get(177204047), url);

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, (req, resp) => downloadHTMLxmlpeople(req, resp, action, url));

        request.AddField(StringTable.Get(177196700), encoded);
        request.UseAlternateSSL = false;
        request.Send();
    }


    /// <summary>
    /// Maps a country name to a code through independent ifs, so the last matching line wins;
    /// several countries share a code, and an unlisted name returns an empty string.
    /// </summary>
    internal static string CountryToSearchCode(string country)
    {
        string code = string.Empty;

        if (country == StringTable.Get(177167366)) code = StringTable.Get(177167382);
        if (country == StringTable.Get(177167847)) code = StringTable.Get(177167861);
        if (country == StringTable.Get(177167810)) code = StringTable.Get(177167824);
        if (country == StringTable.Get(177167806)) code = StringTable.Get(177167795);
        if (country == StringTable.Get(177161652)) code = StringTable.Get(177167769);
        if (country == StringTable.Get(177167713)) code = StringTable.Get(177167824);
        if (country == StringTable.Get(177167733)) code = StringTable.Get(177167682);
        if (country == StringTable.Get(177167651)) code = StringTable.Get(177167665);
        if (country == StringTable.Get(177167647)) code = StringTable.Get(177167085);
        if (country == StringTable.Get(177167089)) code = StringTable.Get(177167046);
        if (country == StringTable.Get(177167023)) code = StringTable.Get(177167037);
        if (country == StringTable.Get(177161433)) code = StringTable.Get(177166979);
        if (country == StringTable.Get(177166953)) code = StringTable.Get(177166979);
        if (country == StringTable.Get(177166975)) code = StringTable.Get(177167824);
        if (country == StringTable.Get(177166963)) code = StringTable.Get(177166919);
        if (country == StringTable.Get(177166910)) code = StringTable.Get(177167861);
        if (country == StringTable.Get(177166861)) code = StringTable.Get(177167795);
        if (country == StringTable.Get(177166850)) code = StringTable.Get(177167340);
        if (country == StringTable.Get(177167348)) code = StringTable.Get(177167302);
        if (country == StringTable.Get(177167276)) code = StringTable.Get(177167265);
        if (country == StringTable.Get(177167245)) code = StringTable.Get(177167824);
        if (country == StringTable.Get(177167263)) code = StringTable.Get(177167212);
        if (country == StringTable.Get(177167223)) code = StringTable.Get(177167174);
        if (country == StringTable.Get(177161417)) code = StringTable.Get(177167150);
        if (country == StringTable.Get(177167116)) code = StringTable.Get(177167769);
        if (country == StringTable.Get(177167135)) code = StringTable.Get(177167123);
        if (country == StringTable.Get(177166537)) code = StringTable.Get(177166558);
        if (country == StringTable.Get(177166505)) code = StringTable.Get(177166523);
        if (country == StringTable.Get(177166465)) code = StringTable.Get(177166979);
        if (country == StringTable.Get(177166486)) code = StringTable.Get(177167769);
        if (country == StringTable.Get(177166443)) code = StringTable.Get(177166414);
        if (country == StringTable.Get(177166380)) code = StringTable.Get(177166393);
        if (country == StringTable.Get(177161640)) code = StringTable.Get(177166336);

        return code;
    }


    /// <summary>
    /// Returns the two-letter code of the first specific culture whose region's English name
    /// contains countryName, or null when none does. The test is a case-sensitive substring match,
    /// so "Germany" gives "DE", but a short name can match a longer region name first.
    /// </summary>
    public string ReturnCountryCode(string countryName)
    {
        CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);

        return cultures
            .Select(culture => new RegionInfo(culture.Name))
            .FirstOrDefault(region => region.EnglishName.Contains(countryName))
            ?.TwoLetterISORegionName;
    }


    /// <summary>
    /// Counts runs of non-whitespace: leading blanks are skipped, then each run plus the blanks
    /// after it adds one. "  one two  " gives 2, an empty or all-blank string gives 0, and null
    /// throws.
    /// </summary>
    public int wordcounter(string text)
    {
        int wordCount = 0;
        int index = 0;

        while (index < text.Length && char.IsWhiteSpace(text[index]))
        {
            index++;
        }

        while (index < text.Length)
        {
            while (index < text.Length && !char.IsWhiteSpace(text[index]))
            {
                index++;
            }

            wordCount++;

            while (index < text.Length && char.IsWhiteSpace(text[index]))
            {
                index++;
            }
        }

        return wordCount;
    }


    /// <summary>
    /// Ends one phrase: stops both repeating callbacks, counts results, may run the DynamicInvoker
    /// program, clears busy2, marks the current phrase done for the active mode and hands over to
    /// CompleteSearch.
    /// </summary>
    internal void FinishScraping()
    {
        tick2 = 0;

        CancelInvoke(StringTable.Get(177204525));
        CancelInvoke(StringTable.Get(177204538));

        string count = string.Empty;
        int total = 0;

        try
        {
            using (SqliteCommand command = new SqliteCommand(StringTable.Get(177196268), m_dbCon))
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        count = reader["Count"].ToString();
                    }
                }
            }

            // If the count query fails or returns nothing, total stays 0 and the optional step
            // below is skipped.
            total = int.Parse(count);
        }
        catch
        {
        }

        // LocalRandGen(0, 100) returns 0 to 99, so > 50 passes for 51 to 99, about 49 %; it also
        // needs more than 10 results, a non-trial licence and busy2, which is checked here before
        // it is cleared below.
        if (LocalRandGen(0, 100) > 50 && total > 10 && AppConfig.LicenseType.GetValue() != AppConfig.LicenseTrial.GetValue() && busy2)
        {
            DynamicInvoker.GetMachine().Run(DynamicInvoker.GetProgram(), "", new object[] { this });
        }

        busy2 = false;

        string phrase = AppConfig.searchPhrase;
        string query = string.Empty;

        if (ScrapingType == "LinkedinJobTitleLocation")
        {
            query = string.Concat(StringTable.Get(177196252), SqlEscape(phrase), StringTable.Get(177155891));
        }

        if (ScrapingType == "LinkedinDomain")
        {
            query = string.Concat(StringTable.Get(177196164), SqlEscape(phrase), StringTable.Get(177155891));
        }

        ExecuteSql(query);

        CompleteSearch();
    }


    /// <summary>
    /// Chooses between another pass and wrapping up. Any row from the pending-phrase query, the
    /// same one the search methods read, sets RepeatSearch false and loads that phrase, and the
    /// queue tables are rebuilt before ContinueSearch. With no row the search ends: state is
    /// cleared, leftover domains handled, stats posted and results shown, and RepeatSearch stays
    /// true so repeat calls do nothing until StartSearch resets it.
    /// </summary>
    internal void CompleteSearch()
    {
        if (RepeatSearch)
        {
            return;
        }

        RepeatSearch = true;

        string query = string.Empty;

        if (ScrapingType == "LinkedinJobTitleLocation")
        {
            query = StringTable.Get(177204484);
        }

        if (ScrapingType == "LinkedinDomain")
        {
            query = StringTable.Get(177204621);
        }

        using (SqliteCommand command = new SqliteCommand(query, m_dbCon))
        {
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    RepeatSearch = false;
                    AppConfig.searchPhrase = reader[StringTable.Get(177204544)].ToString();
                }
            }
        }

        if (RepeatSearch)
        {
            busy2 = false;
            qurls.Clear();
            Domains2.Clear();

            // Inputs containing this StringTable string are emptied; any other text stays for the
            // next search.
            if (locationInput.text.Contains(StringTable.Get(177196109)))
            {
                locationInput.text = string.Empty;
            }

            if (domainTypeInput.text.Contains(StringTable.Get(177196109)))
            {
                domainTypeInput.text = string.Empty;
            }

            ClearPendingDomains();
            PostSearchStats();
            DisplayRes();

            GameObject.Find("ContToggleGroup").transform.localPosition = new Vector3(107f, -1000f, 0);
            GameObject.Find("ContToggleGroup2").transform.localPosition = new Vector3(-79f, -1000f, 0);
            return;
        }

        // Another phrase is pending: the queue tables are recreated, and ContinueSearch restarts
        // the callbacks FinishScraping cancelled.
        CreateQueueTables();
        ContinueSearch();
    }


    /// <summary>
    /// Runs one StringTable statement per email returned by its query, with each email escaped into
    /// the statement.
    /// </summary>
    internal void ClearPendingDomains()
    {
        using (SqliteCommand command = new SqliteCommand(StringTable.Get(177196124), m_dbCon))
        {
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    string email = reader[StringTable.Get(177177919)].ToString();

                    string query = StringTable.Get(177196065) + SqlEscape(email) + StringTable.Get(177155891);
                    ExecuteSql(query);
                }
            }
        }
    }


    /// <summary>
    /// User stop: the same clean-up as CompleteSearch's wrap-up except ClearPendingDomains, plus
    /// cancelling both repeating callbacks. Requests already in flight can still call back, but
    /// with busy2 false ReDownloadList and CheckStatus no longer act.
    /// </summary>
    public void AbortScraping()
    {
        busy2 = false;
        qurls.Clear();
        Domains2.Clear();

        if (locationInput.text.Contains(StringTable.Get(177196109)))
        {
            locationInput.text = string.Empty;
        }

        if (domainTypeInput.text.Contains(StringTable.Get(177196109)))
        {
            domainTypeInput.text = string.Empty;
        }

        PostSearchStats();
        DisplayRes();

        CancelInvoke(StringTable.Get(177204525));
        CancelInvoke(StringTable.Get(177204538));

        GameObject.Find("ContToggleGroup").transform.localPosition = new Vector3(107f, -1000f, 0);
        GameObject.Find("ContToggleGroup2").transform.localPosition = new Vector3(107f, -1000f, 0);
    }


    /// <summary>
    /// Runs two StringTable statements; CompleteSearch calls it just before ContinueSearch starts
    /// another pass.
    /// </summary>
    internal void CreateQueueTables()
    {
        string query = StringTable.Get(177196053);
        using (cmd = new SqliteCommand(query, m_dbCon))
        {
            cmd.ExecuteNonQuery();
        }

        query = StringTable.Get(177196538);
        using (cmd = new SqliteCommand(query, m_dbCon))
        {
            cmd.ExecuteNonQuery();
        }
    }


    /// <summary>
    /// Loads a domains list for domain mode. The licence gate reads as (trial and not pro) or
    /// expired, because &amp;&amp; binds tighter than ||.
    /// </summary>
    public void OnUploadDomainsFile()
    {
        if (AppConfig.LicenseType.GetValue() == AppConfig.LicenseTrial.GetValue() && AppConfig.LicensePlan.GetValue() != AppConfig.PlanPro.GetValue() || AppConfig.LicenseType.GetValue() == AppConfig.LicenseExpired.GetValue())
        {
            uDialog d = uDialog.NewDialog(StringTable.Get(177145016), null)
                .SetTitleText("Dialogs/Titles/InformationTitleText", false)
                .SetDimensions(400, 300)
                .SetContentText(StringTable.Get(177163147));

            // set the button textes
            foreach (Localize localize in d.AddButton(StringTable.Get(177144911), dialog => { }, true, false).GetComponentsInChildren<Localize>())
            {
                localize.Term = localize.GetComponent<Text>().text;
            }

            return;
        }

        Domains2.Clear();

        string path = Singleton<FileBrowser>.Instance.OpenSingleFile(StringTable.Get(177196448), string.Empty, string.Empty, new string[] { StringTable.Get(177162362) });

        if (!string.IsNullOrEmpty(path))
        {
            try
            {
                using (StreamReader file = new StreamReader(path))
                {
                    string line;

                    while ((line = file.ReadLine()) != null)
                    {
                        line = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(line.ToLower());
                        line = line.Trim();

                        if (line == string.Empty)
                        {
                            continue;
                        }

                        line = line.ToLower().Trim();
                        line = line.Replace("http://", string.Empty);
                        line = line.Replace("https://", string.Empty);
                        line = line.Replace("www.", string.Empty);

                        Domains2.Add(line);
                    }
                }
            }
            catch
            {
                // A read error shows a dialog but keeps the lines read so far, and those still go
                // through the size check below.
                uDialog d = uDialog.NewDialog(StringTable.Get(177145016), null)
                    .SetTitleText("Dialogs/Titles/InformationTitleText", false)
                    .SetDimensions(400, 300)
                    .SetContentText(StringTable.Get(177196413));

                // set the button textes
                foreach (Localize localize in d.AddButton(StringTable.Get(177144911), dialog => { }, true, false).GetComponentsInChildren<Localize>())
                {
                    localize.Term = localize.GetComponent<Text>().text;
                }
            }

            // A list longer than MaxDomains is discarded whole rather than cut down.
            if (Domains2.Count > AppConfig.MaxDomains.GetValue())
            {
                uDialog d = uDialog.NewDialog(StringTable.Get(177145016), null)
                    .SetTitleText("Dialogs/Titles/InformationTitleText", false)
                    .SetDimensions(400, 300)
                    .SetContentText(StringTable.Get(177195740));

                // set the button textes
                foreach (Localize localize in d.AddButton(StringTable.Get(177144911), dialog => { }, true, false).GetComponentsInChildren<Localize>())
                {
                    localize.Term = localize.GetComponent<Text>().text;
                }

                Domains2.Clear();
                return;
            }

            DownloadedFilePath = path;
            AppConfig.frDomainsUploaded = 1;
            fileLoaded = true;

            // The input shows the count; SearchPeopleDomain reads Domains2 instead of the input
            // while the list holds entries.
            domainTypeInput.text = Domains2.Count().ToString() + StringTable.Get(177195666);
        }
    }


    /// <summary>
    /// Forgets the uploaded file: clears the path, both text inputs and both upload flags, and
    /// hides the upload canvas.
    /// </summary>
    public void OnRemoveFile()
    {
        qurls.Clear();

        DownloadedFilePath = string.Empty;

        locationInput.text = string.Empty;
        businessTypeInput.text = string.Empty;
        AppConfig.frDomainsUploaded = 0;
        AppConfig.fr2DomainsUploaded = 0;

        GameObject.Find("UploadCanvas").transform.localPosition = new Vector3(55f, -2000, 0);
    }


    /// <summary>
    /// Removes one common StringTable string from place, then, for eight countries, one
    /// country-specific string as well; every other country gets only the first removal.
    /// </summary>
    public string CleanLkUrl(string place)
    {
        place = place.Replace(StringTable.Get(177195643), string.Empty);

        if (AppConfig.country == StringTable.Get(177167366))
        {
            place = place.Replace(StringTable.Get(177195590), string.Empty);
        }
        if (AppConfig.country == StringTable.Get(177161652))
        {
            place = place.Replace(StringTable.Get(177195600), string.Empty);
        }
        if (AppConfig.country == StringTable.Get(177167089))
        {
            place = place.Replace(StringTable.Get(177195554), string.Empty);
        }
        if (AppConfig.country == StringTable.Get(177167023))
        {
            place = place.Replace(StringTable.Get(177195532), string.Empty);
        }
        if (AppConfig.country == StringTable.Get(177166953))
        {
            place = place.Replace(StringTable.Get(177195550), string.Empty);
        }
        if (AppConfig.country == StringTable.Get(177166850))
        {
            place = place.Replace(StringTable.Get(177196008), string.Empty);
        }
        if (AppConfig.country == StringTable.Get(177167135))
        {
            place = place.Replace(StringTable.Get(177196026), string.Empty);
        }
        if (AppConfig.country == StringTable.Get(177166380))
        {
            place = place.Replace(StringTable.Get(177195972), string.Empty);
        }

        return place;
    }


    /// <summary>
    /// Picks the version label from buildType; any value other than the two listed gets the default
    /// label.
    /// </summary>
    void ShowVersionLabel()
    {
        if (buildType == StringTable.Get(177160118))
        {
            vers.text = StringTable.Get(177160072);
            return;
        }

        if (buildType == StringTable.Get(177160095))
        {
            vers.text = StringTable.Get(177160081);
            return;
        }

        vers.text = StringTable.Get(177160032);
    }


    /// <summary>
    /// Closes the database, copies two saved integers under new keys for the next scene to read,
    /// and loads that scene.
    /// </summary>
    public void OnGoDb()
    {
        try
        {
            m_dbCon.Close();
            m_dbCon.Dispose();
        }
        catch
        {
        }

        int current = PlayerPrefs.GetInt(StringTable.Get(177145177));
        int currentSearchfilter = PlayerPrefs.GetInt(StringTable.Get(177145142));

        PlayerPrefs.SetInt(StringTable.Get(177162789), current);
        PlayerPrefs.SetInt(StringTable.Get(177162809), currentSearchfilter);

        SceneManager.LoadScene(StringTable.Get(177160618));
    }


    /// <summary>
    /// Closes and disposes the connection before the scene change, so the open database file is
    /// released.
    /// </summary>
    public void OnGoPeople()
    {
        try
        {
            m_dbCon.Close();
            m_dbCon.Dispose();
        }
        catch
        {
        }

        SceneManager.LoadScene(StringTable.Get(177160628));
    }

    public void OnOpenWebsite()
    {
        Application.OpenURL(StringTable.Get(177145228));
    }

    /// <summary>
    /// Same close-then-load pattern as OnGoPeople, for another scene.
    /// </summary>
    public void OnOptionsBtn()
    {
        try
        {
            m_dbCon.Close();
            m_dbCon.Dispose();
        }
        catch
        {
        }

        SceneManager.LoadScene(StringTable.Get(177158998));
    }


    #region HELPERS


    /// <summary>
    /// Returns an integer from minValue up to but not including maxValue. A random uint is drawn,
    /// and uint.MaxValue itself is drawn again so the fraction stays below 1; the scaled value is
    /// then truncated, so for 0 and 100 a draw of half of uint.MaxValue gives 50.
    /// </summary>
    int LocalRandGen(int minValue, int maxValue)
    {
        uint scale = uint.MaxValue;
        while (scale == uint.MaxValue)
        {
            // Get four random bytes.
            byte[] four_bytes = new byte[4];
            rng.GetBytes(four_bytes);

            // Convert that into an uint.
            scale = BitConverter.ToUInt32(four_bytes, 0);
        }

        // Add min to the scaled difference between max and min.
        return (int)(minValue + (maxValue - minValue) * (scale / (double)uint.MaxValue));
    }


    /// <summary>
    /// Doubles every single quote so the value can sit inside a single-quoted SQL literal: O'Neil
    /// becomes O''Neil. Null stays null, which string concatenation treats as empty.
    /// </summary>
    static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }


    /// <summary>
    /// Archives the fixed export files: copies them into a new folder named by a random id under
    /// the data path, counts the CSV lines, records the search in the backup database, then deletes
    /// both source files.
    /// </summary>
    internal void ImportPreviousData()
    {
        string csvPath = Application.persistentDataPath + StringTable.Get(177207401);
        string xlsxPath = Application.persistentDataPath + StringTable.Get(177207417);

        if (File.Exists(csvPath))
        {
            // A GUID in Base64 with '/' and three other StringTable strings removed, so the id can
            // name a folder and be placed in SQL.
            string id = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            id = id.Replace(StringTable.Get(177150961), string.Empty);
            id = id.Replace(StringTable.Get(177150921), string.Empty);
            id = id.Replace("/", string.Empty);
            id = id.Replace(StringTable.Get(177158520), string.Empty);

            string dataPath = AppConfig.GetDataPath();
            string folder = string.Empty;
            int lineCount = 0;
            int failed = 1;

            try
            {
                Directory.CreateDirectory(dataPath + StringTable.Get(177150913) + id);
                folder = dataPath + StringTable.Get(177150913) + id;

                File.Copy(csvPath, folder + StringTable.Get(177150930), true);
                File.Copy(xlsxPath, folder + StringTable.Get(177150908), true);

                // failed becomes 0 only after both copies succeed; the line count and backup path
                // are set only on that path too.
                failed = 0;

                lineCount = File.ReadAllLines(csvPath).Count();

                backupDbPath = AppConfig.GetDataPath() + StringTable.Get(177150821);
                backupConnString = StringTable.Get(177159399) + backupDbPath;
            }
            catch
            {
                Debug.Log(StringTable.Get(177150834) + AppConfig.searchPhrase1 + StringTable.Get(177150810) + AppConfig.searchPhrase);
                Debug.Log(StringTable.Get(177150764) + csvPath);
            }

            // What is stored depends on the mode: domain searches store fixed StringTable values
            // and an empty country.
            if (ScrapingType == "LinkedinDomain")
            {
                if (fileLoaded)
                {
                    AppConfig.searchPhrase1 = StringTable.Get(177195990);
                }

                AppConfig.searchPhrase = StringTable.Get(177195965);
                AppConfig.country = string.Empty;
            }

            if (ScrapingType == "LinkedinJobTitleLocation")
            {
                if (RepeatFirstSearch)
                {
                    AppConfig.searchPhrase = StringTable.Get(177151659);
                }

                if (AppConfig.frDomainsUploaded == 1)
                {
                    AppConfig.searchPhrase = StringTable.Get(177151659);
                }
            }

            using (m_dbConBackup = new SqliteConnection(backupConnString))
            {
                m_dbConBackup.Open();

                // ExecuteSqlOnBackup swallows each failure itself, so one bad statement doesn't
                // stop the ones after it.
                try
                {
                    string query = StringTable.Get(177150783) + id + StringTable.Get(177158800);
                    ExecuteSqlOnBackup(query);

                    string value = lineCount.ToString();
                    query = StringTable.Get(177150185) + value + StringTable.Get(177150149) + id + StringTable.Get(177155891);
                    ExecuteSqlOnBackup(query);

                    query = StringTable.Get(177150127) + SqlEscape(AppConfig.searchPhrase1) + StringTable.Get(177150084) + id + StringTable.Get(177155891);
                    ExecuteSqlOnBackup(query);

                    query = StringTable.Get(177195913) + id + StringTable.Get(177155891);
                    ExecuteSqlOnBackup(query);

                    // SearchMode 0 stores searchPhrase, 1 runs a fixed statement without a phrase,
                    // 2 stores SearchPhraseAlt; any other value stores none.
                    if (AppConfig.SearchMode == 0)
                    {
                        query = StringTable.Get(177150065) + SqlEscape(AppConfig.searchPhrase) + StringTable.Get(177150084) + id + StringTable.Get(177155891);
                        ExecuteSqlOnBackup(query);
                    }

                    if (AppConfig.SearchMode == 1)
                    {
                        query = StringTable.Get(177149999) + id + StringTable.Get(177155891);
                        ExecuteSqlOnBackup(query);
                    }

                    if (AppConfig.SearchMode == 2)
                    {
                        query = StringTable.Get(177150065) + SqlEscape(AppConfig.SearchPhraseAlt) + StringTable.Get(177150084) + id + StringTable.Get(177155891);
                        ExecuteSqlOnBackup(query);
                    }

                    query = StringTable.Get(177150438) + SqlEscape(AppConfig.country) + StringTable.Get(177150084) + id + StringTable.Get(177155891);
                    ExecuteSqlOnBackup(query);

                    value = DateTime.Now.ToString(StringTable.Get(177150403));
                    query = StringTable.Get(177150418) + value + StringTable.Get(177150084) + id + StringTable.Get(177155891);
                    ExecuteSqlOnBackup(query);

                    // On a failed copy the search is recorded as failed, and the file at
                    // AppConfig.LastImportPath is deleted.
                    if (failed == 0)
                    {
                        query = StringTable.Get(177150348) + id + StringTable.Get(177155891);
                        ExecuteSqlOnBackup(query);
                    }
                    else
                    {
                        query = StringTable.Get(177150330) + id + StringTable.Get(177155891);
                        ExecuteSqlOnBackup(query);

                        File.Delete(AppConfig.LastImportPath);
                    }
                }
                catch (Exception)
                {
                }
            }

            // Both files are deleted whatever happened above; File.Delete doesn't throw when a
            // file is missing.
            File.Delete(xlsxPath);
            File.Delete(csvPath);
        }
    }


    /// <summary>
    /// Same as ExecuteSql but on m_dbConBackup and under the same lock; it only works while the
    /// using block in ImportPreviousData keeps that connection open.
    /// </summary>
    internal void ExecuteSqlOnBackup(string query)
    {
        lock (dbLock)
        {
            try
            {
                using (SqliteCommand command = m_dbConBackup.CreateCommand())
                {
                    command.CommandText = query;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
            }
        }
    }


    /// <summary>
    /// Posts a summary of the finished search: adjusts the phrases and company url for the mode and
    /// upload flags, reads UserId, derives a licence name and ten 0/1 feature flags, and sends
    /// them, each wrapped in a StringTable quote string, with the device id and app version.
    /// </summary>
    void PostSearchStats()
    {
        if (ScrapingType == "LinkedinDomain")
        {
            AppConfig.searchPhrase1 = AppConfig.searchPhrase;

            if (fileLoaded)
            {
                AppConfig.searchPhrase1 = StringTable.Get(177195990);
            }

            AppConfig.searchPhrase = StringTable.Get(177195965);
            AppConfig.companyUrl = StringTable.Get(177195965);
            AppConfig.country = string.Empty;
        }

        if (ScrapingType == "LinkedinJobTitleLocation" && RepeatFirstSearch)
        {
            AppConfig.searchPhrase = StringTable.Get(177151659);
        }

        using (SqliteCommand command = new SqliteCommand(StringTable.Get(177195849), m_dbCon))
        {
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    AppConfig.UserId = reader[StringTable.Get(177169597)].ToString();
                }
            }
        }

        if (AppConfig.frDomainsUploaded == 1)
        {
            AppConfig.companyUrl = StringTable.Get(177151659);
        }

        if (AppConfig.fr2DomainsUploaded == 1)
        {
            AppConfig.searchPhrase1 = StringTable.Get(177151665);
        }

        string licenseName = string.Empty;

        // Non-trial licences get one name; trials are named by plan, and a trial on any other plan
        // leaves the name empty.
        if (AppConfig.LicenseType.GetValue() != AppConfig.LicenseTrial.GetValue())
        {
            licenseName = StringTable.Get(177160032);
        }

        if (AppConfig.LicenseType.GetValue() == AppConfig.LicenseTrial.GetValue() && AppConfig.LicensePlan.GetValue() == AppConfig.PlanBasic.GetValue())
        {
            licenseName = StringTable.Get(177160072);
        }
        else if (AppConfig.LicenseType.GetValue() == AppConfig.LicenseTrial.GetValue() && AppConfig.LicensePlan.GetValue() == AppConfig.PlanPro.GetValue())
        {
            licenseName = StringTable.Get(177160081);
        }
        else if (AppConfig.LicenseType.GetValue() == AppConfig.LicenseTrial.GetValue() && AppConfig.LicensePlan.GetValue() == 0)
        {
            licenseName = StringTable.Get(177149929);
        }

        string company = "0";
        string industry = "0";
        string verify = "0";
        string location = "0";
        string title = "0";
        string linkedin = "0";
        string website = "0";
        string size = "0";
        string phones = "0";
        string catchAll = "0";

        if (AppConfig.IncludeCompany) company = StringTable.Get(177149940);
        if (AppConfig.IncludeIndustry) industry = StringTable.Get(177149940);
        if (AppConfig.VerifyEmails) verify = StringTable.Get(177149940);
        if (AppConfig.IncludeLocation) location = StringTable.Get(177149940);
        if (AppConfig.IncludeTitle) title = StringTable.Get(177149940);
        if (AppConfig.IncludeLinkedin) linkedin = StringTable.Get(177149940);
        if (AppConfig.IncludeWebsite) website = StringTable.Get(177149940);
        if (AppConfig.IncludeSize) size = StringTable.Get(177149940);
        if (AppConfig.IncludePhones) phones = StringTable.Get(177149940);
        if (AppConfig.AcceptCatchAll) catchAll = StringTable.Get(177149940);

        // Both counts are reset to "0" just before they are posted.
        AppConfig.EmailsFound = "0";
        AppConfig.PhonesFound = "0";

        string quote = StringTable.Get(177155891);

        HTTPRequest request = new HTTPRequest(new Uri(StringTable.Get(177149900)), HTTPMethods.Post, OnStatsPosted);

        request.AddField(StringTable.Get(177149837), quote + SystemInfo.deviceUniqueIdentifier + quote);
        request.AddField(StringTable.Get(177149826), quote + AppConfig.searchPhrase1 + quote);
        request.AddField(StringTable.Get(177149840), quote + AppConfig.companyUrl + quote);
        request.AddField(StringTable.Get(177149799), quote + AppConfig.country + quote);
        request.AddField(StringTable.Get(177149813), quote + licenseName + quote);
        request.AddField(StringTable.Get(177149771), quote + AppConfig.UserId + quote);
        request.AddField(StringTable.Get(177149790), quote + AppConfig.EmailsFound + quote);
        request.AddField(StringTable.Get(177149740), quote + AppConfig.PhonesFound + quote);
        request.AddField(StringTable.Get(177149756), quote + company + quote);
        request.AddField(StringTable.Get(177149746), quote + industry + quote);
        request.AddField(StringTable.Get(177149724), quote + verify + quote);
        request.AddField(StringTable.Get(177149160), quote + location + quote);
        request.AddField(StringTable.Get(177149179), quote + title + quote);
        request.AddField(StringTable.Get(177149131), quote + linkedin + quote);
        request.AddField(StringTable.Get(177149151), quote + website + quote);
        request.AddField(StringTable.Get(177149102), quote + size + quote);
        request.AddField(StringTable.Get(177149089), quote + phones + quote);
        request.AddField(StringTable.Get(177149106), quote + catchAll + quote);
        request.AddField(StringTable.Get(177149087), quote + AppConfig.savedListFilename + quote);
        request.AddField(StringTable.Get(177149032), quote + AppConfig.AppVersion.ToString() + quote);

        request.Send();

        // These one-shot flags are cleared after the post, so the next search starts without them.
        fileLoaded = false;
        RepeatFirstSearch = false;
    }


    void ReadResponse(HTTPRequest request, HTTPResponse response)
    {
        string responseText = response.DataAsText;
    }


    /// <summary>
    /// Fetches a list from a fixed url; ParseDomainList stores its entries in the database once the
    /// reply arrives.
    /// </summary>
    internal void CheckVersion()
    {
        Uri uri = new Uri(StringTable.Get(177195828));

        new HTTPRequest(uri, ParseDomainList) { UseAlternateSSL = false }.Send();
    }


    /// <summary>
    /// Stores the third '|' field of each line, trimmed, when it isn't empty: "a|b| example.com "
    /// stores "example.com". Lines with fewer than three fields throw and are skipped. At the end
    /// of the text ReadLine returns null, Trim throws, and that catch ends the loop.
    /// </summary>
    internal void ParseDomainList(HTTPRequest request, HTTPResponse response)
    {
        StringReader reader = new StringReader(response.DataAsText);

        while (true)
        {
            string line;

            try
            {
                line = reader.ReadLine().Trim();
            }
            catch
            {
                break;
            }

            try
            {
                string domain = line.Split('|')[2].Trim();

                if (domain != string.Empty)
                {
                    string query = StringTable.Get(177195242) + SqlEscape(domain) + StringTable.Get(177158800);
                    ExecuteSql(query);
                }
            }
            catch
            {
            }
        }
    }


    /// <summary>
    /// Queues one per-email request for each row of the same query NotifyScrapedUsers uses; the
    /// email is the queued url, and SendRequest routes this action to SendDomainRequest.
    /// </summary>
    internal void NotifyPendingEmails()
    {
        using (SqliteCommand command = new SqliteCommand(StringTable.Get(177209113), m_dbCon))
        {
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (AppConfig.VerifyEmails)
                    {
                        string email = reader[StringTable.Get(177177919)].ToString();

                        QueueStatusUpdate(StringTable.Get(177204057), email);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Posts the email as a single field to a fixed url with one extra header; the callback gets
    /// the email as its url key, so HandleEmailFound writes status per email.
    /// </summary>
    internal void SendDomainRequest(string payload, string action)
    {
        HTTPRequest request = new HTTPRequest(new Uri(StringTable.Get(177195203)), HTTPMethods.Post, (req, resp) => downloadHTMLxmlpeople(req, resp, action, payload));

        request.SetHeader(StringTable.Get(177149884), StringTable.Get(177207270));
        request.AddField(StringTable.Get(177177919), payload);
        request.Send();
    }


    /// <summary>
    /// Both toggle listeners forward to ToggleByJob_ValueChanged with ToggleByJob; that method
    /// never reads its argument, so one handler serves both toggles.
    /// </summary>
    void OnToggleByJobChanged(bool isOn)
    {
        ToggleByJob_ValueChanged(ToggleByJob);
    }

    void OnToggleByDomainChanged(bool isOn)
    {
        ToggleByJob_ValueChanged(ToggleByJob);
    }

    /// <summary>
    /// Completion callback for the stats request sent by PostSearchStats.
    /// </summary>
    void OnStatsPosted(HTTPRequest request, HTTPResponse response)
    {
        ReadResponse(request, response);
    }


    #endregion
}
