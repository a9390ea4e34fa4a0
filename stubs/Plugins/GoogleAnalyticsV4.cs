// Stand-in for the Google Analytics for Unity plugin (GoogleAnalyticsV4 component).
// Nothing is sent anywhere: each call is reported with Debug.Log. The instance set in Awake is
// the one TrackingEvents reaches through GoogleAnalyticsV4.instance.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public enum DebugMode
    {
        ERROR,
        WARNING,
        INFO,
        VERBOSE
    }

    public static GoogleAnalyticsV4 instance;

    public string androidTrackingCode;
    public string IOSTrackingCode;
    public string otherTrackingCode;
    public string productName;
    public string bundleIdentifier;
    public string bundleVersion;
    /// <summary>
    /// Nothing in this stub reads the tracking codes, product fields or logLevel, and every call is
    /// logged. The real plugin uses the tracking code to choose where hits go and logLevel to
    /// filter its own logging.
    /// </summary>
    public DebugMode logLevel = DebugMode.WARNING;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public void StartSession()
    {
        report("StartSession");
    }

    public void StopSession()
    {
        report("StopSession");
    }

    public void LogScreen(string title)
    {
        report("LogScreen title=" + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        report("LogEvent category=" + eventCategory + " action=" + eventAction + " label=" + eventLabel + " value=" + value);
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
        report("LogException description=" + exceptionDescription + " fatal=" + isFatal);
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        report("LogTiming category=" + timingCategory + " interval=" + timingInterval + " name=" + timingName + " label=" + timingLabel);
    }

    public void LogSocial(string socialNetwork, string socialAction, string socialTarget)
    {
        report("LogSocial network=" + socialNetwork + " action=" + socialAction + " target=" + socialTarget);
    }

    public void LogItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode)
    {
        report("LogItem transID=" + transID + " name=" + name + " sku=" + sku + " category=" + category + " price=" + price + " quantity=" + quantity + " currency=" + currencyCode);
    }

    static void report(string what)
    {
        Debug.Log("[GoogleAnalyticsV4] " + what);
    }
}
