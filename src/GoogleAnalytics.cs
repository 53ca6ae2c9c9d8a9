using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sends events as tracking-pixel requests; Initalize must be called before LogEvent.
/// </summary>
public class GoogleAnalytics {
    private static string accountid;
    private static string domain;

    protected static GoogleAnalytics instance;
    protected GoogleAnalytics(string accountId, string domain) {
        accountid = accountId;
        GoogleAnalytics.domain = domain;
    }

    /// <summary>
    /// Shared across calls and cleared at the start of each LogEvent.
    /// </summary>
    private static Hashtable requestParams = new Hashtable();

    /**
     * Create a new instance of GoogleAnalytics. Call this before logging events, for example in Awake
     * 
     * @param   accountId   Google analytics account id
     * @param   domain      Domain name
     */
    public static void Initalize(string accountId, string domain) {
        instance = new GoogleAnalytics(accountId, domain);
    }

    // Category: typically the object that was interacted with (button)

    // Action: the type of interaction/event (press)

    // Label: useful for categorizing events (ie nav buttons)

    // Value: values must be non-negative. Useful to pass counts (ie 4 times)

    /**
     * Logs an event
     */
    public static void LogEvent(string page, string category, string action, string opt_label, int opt_value) {
        
        if (instance == null) {
            // Throws instead of dropping the event when Initalize has not run.
            throw new Exception("Analytics is not yet initalized");
        }

        // Random values stand for the visitor and cookie ids, so every event looks like a new
        // visitor.
        var utmn = UnityEngine.Random.Range(10000000, 99999999);
        var hid = UnityEngine.Random.Range(1000000000, 2000000000);
        var time = GetEpochTime();
        var equals = "%3D";
        var pipe = "%7C";

        // UTMA Cookie Parameters:
        string utma = string.Empty +
            utmn + "." +
            hid + "." +
            time + "." +
            time + "." +
            time + ".2" + WWW.EscapeURL(";") +
            WWW.EscapeURL("+");

        string campaign =
            "utmcsr" + equals + "(direct)" + pipe +   // Campaign Source
            "utmccn" + equals + "(direct)" + pipe +   // Campaign Name
            "utmcmd" + equals + "(none)" + WWW.EscapeURL(";");   // Campaign Medium

        // utmz Cookie Parameters:
        string utmz = utmn + "." +                  //< Source: utmn
            time + ".2.2.2." +                      //< Timestamp, visits and campaign number
            campaign;

        // An empty page name falls back to the currently loaded scene name.
        if (page.Length == 0) {
            page = Application.loadedLevelName;
        }

        // Set up properties
        requestParams.Clear();
        requestParams.Add("utmwv", "4.6.5");            // Tracking code version
        requestParams.Add("utmn", hid.ToString());      // Unique Cookie ID
        requestParams.Add("utmhn", WWW.EscapeURL(domain));   // Source
        requestParams.Add("utmcs", "ISO-8859-1");       // Character Encoding
        requestParams.Add("utmsr", Screen.currentResolution.width + "x" + Screen.currentResolution.height); // Resolution
        requestParams.Add("utmsc", "24-bit");           // Color quality
        requestParams.Add("utmul", "nl"); // Language
        requestParams.Add("utmje", "0");
        requestParams.Add("utmfl", "-");
        requestParams.Add("utmdt", WWW.EscapeURL(page));   // Page Title
        requestParams.Add("utmhid", hid.ToString());    // Fixed key
        requestParams.Add("utmr", "-");                 // URL of the referring site
        requestParams.Add("utmp", WWW.EscapeURL(page)); // Page / Domain
        requestParams.Add("utmac", WWW.EscapeURL(accountid)); // Account string
        requestParams.Add("utmcc", "__utma" + equals + utma + "__utmz" + equals + utmz);             // Cookie

        // Specific for event logging
        // Only log an event if we have category and action.
        if (category.Length > 0 && action.Length > 0)
        {
            // value.action*opt_label*opt_value
            var utme =  "5(" + WWW.EscapeURL(category) + "*" + WWW.EscapeURL(action);

            // The value is only attached when a label is present; with no label, opt_value is
            // dropped.
            if(opt_label.Length > 0)
            {
                utme += ("*" + WWW.EscapeURL(opt_label) + ")" + "(" + opt_value.ToString() + ")");
            }
            else
            {
                utme += ")";
            }
            requestParams.Add("utme", utme);
            requestParams.Add("utmt", "event");
        }

        // Build the url
        var paramsList = new ArrayList();
        // Hashtable order is unspecified, so parameter order in the query varies.
        foreach (string key in requestParams.Keys)
        {
            paramsList.Add(key + "=" + requestParams[key]);
        }
        var url = "http://www.google-analytics.com/__utm.gif?" + String.Join("&", (string[])paramsList.ToArray(typeof(string)));

        // Send it
        Debug.Log("[Google URL]" + url);
        // Fire-and-forget; the response is never read and failures go unnoticed.
        new WWW(url);
    }

    private static long GetEpochTime()
    {
        System.DateTime now = System.DateTime.UtcNow;
        // Both in UTC, so the result is the same in every culture and time zone.
        System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        System.TimeSpan epochTime;

        epochTime = now.Subtract(epochStart);
        // Whole seconds since the epoch, e.g. 1 day, 2 h, 3 min, 4 s gives 93784.
        long ep = ((((epochTime.Days * 24) + epochTime.Hours) * 60) + epochTime.Minutes) * 60 + epochTime.Seconds;
        return ep;
    }
}
