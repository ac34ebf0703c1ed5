using System.IO;
using UnityEngine;

/// <summary>
/// The program's settings and the state that the screens share while it runs.
/// </summary>
public static class AppConfig
{
    /// <summary>
    /// A licence value. The hidden licence code sets these; it is not in these sources, so they keep
    /// the values they start with.
    /// </summary>
    public sealed class LicenseValue
    {
        readonly int value;

        public LicenseValue(int value)
        {
            this.value = value;
        }

        public int GetValue()
        {
            return value;
        }
    }

    /// <summary>
    /// A licence key, left empty for the same reason.
    /// </summary>
    public sealed class LicenseText
    {
        public string GetText()
        {
            return string.Empty;
        }
    }

    public static class KeyProvider
    {
        public static string GetPass()
        {
            return string.Empty;
        }
    }

    public static class session
    {
        public static string GetToken()
        {
            return string.Empty;
        }
    }

    public static class aso
    {
        public static int azs()
        {
            return 0;
        }
    }

    // licence: the state that the code's own checks refuse
    public static readonly LicenseValue LicenseTrial = new LicenseValue(1);
    public static readonly LicenseValue LicenseExpired = new LicenseValue(2);
    public static readonly LicenseValue LicenseType = LicenseExpired;
    public static readonly LicenseValue PlanBasic = new LicenseValue(1);
    public static readonly LicenseValue PlanPro = new LicenseValue(2);
    public static readonly LicenseValue LicensePlan = new LicenseValue(0);
    public static readonly LicenseValue MaxDomains = new LicenseValue(0);
    public static readonly LicenseText ApiKey = new LicenseText();
    public static readonly LicenseText TrialApiKey = new LicenseText();

    public static string AppVersion = "1.0";
    public static bool isDebug;
    public static bool verboseDebug;

    // options
    public static bool OneContact;
    public static bool OneEmail;
    public static bool RoleMails;
    public static bool AcceptCatchAll;
    public static bool Geo;
    public static bool RemoveNoWebsite;
    public static bool RemoveNoEmail;
    public static bool TargetedCity;
    public static bool VerifyEmails;
    public static bool asi;
    public static bool onlyverified;
    public static bool IncludeCompany;
    public static bool IncludeIndustry;
    public static bool IncludeLocation;
    public static bool IncludeTitle;
    public static bool IncludeLinkedin;
    public static bool IncludeWebsite;
    public static bool IncludeSize;
    public static bool IncludePhones;

    // services: keys and toggles
    public static string neverbounceapi = string.Empty;
    public static string domdetailerapi = string.Empty;
    public static string zerobounceapi = string.Empty;
    public static string hunterapi = string.Empty;
    public static bool NEVERBOUNCEACTIVE;
    public static bool arm;
    public static bool arq;
    public static bool aru;
    public static bool arw;
    public static bool ary;
    public static bool DOMDETAILERACTIVE;
    public static bool ZEROBOUNCEACTIVE;
    public static bool ZEROBOUNCETOUCHED;
    public static bool HUNTERTOUCHED;

    // search state
    public static string country = string.Empty;
    public static string searchPhrase = string.Empty;
    public static string searchPhrase1 = string.Empty;
    public static string SearchPhraseAlt = string.Empty;
    public static int SearchMode;
    public static string companyUrl = string.Empty;
    public static string GrabtxtSearchPhrase = string.Empty;
    public static string savedListFilename = string.Empty;
    public static string LastImportPath = string.Empty;
    public static int frDomainsUploaded;
    public static int fr2DomainsUploaded;
    public static string EmailsFound = "0";
    public static string PhonesFound = "0";
    public static string UserId = string.Empty;
    public static string apg = string.Empty;
    public static string aof = string.Empty;
    public static string aow = string.Empty;

    // scraping accounts and request details
    public static string ScrapingUser = string.Empty;
    public static string ScrapingPass = string.Empty;
    public static string ProxyPassword = string.Empty;
    public static string accountEmail = string.Empty;
    public static string contentType = string.Empty;
    public static string agent = string.Empty;
    public static string agent3 = string.Empty;
    public static string agent4 = string.Empty;
    public static string agent5 = string.Empty;
    public static string dataClient = string.Empty;

    /// <summary>
    /// The data folder, under the engine's persistent data path, ending in a separator; created when missing.
    /// </summary>
    public static string GetDataPath()
    {
        string path = Path.Combine(Application.persistentDataPath, "data") + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>
    /// The folder of the shipped defaults, beside the program, ending in a separator.
    /// </summary>
    public static string GetDefaultsPath()
    {
        return Path.Combine(System.AppContext.BaseDirectory, "Defaults") + Path.DirectorySeparatorChar;
    }
}
