// Stand-in for the Google Analytics for Unity v4 plug-in (the GoogleAnalyticsV4 component): nothing
// is sent; each call is recorded in GoogleAnalyticsV4.calls, in order, as a line of text
// ("LogEvent Level start|Level 1|Character Frog|2") for the tests to read.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public static readonly List<string> calls = new List<string>();

    public void StartSession()
    {
        calls.Add("StartSession");
    }

    public void LogScreen(string title)
    {
        calls.Add("LogScreen " + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        calls.Add("LogEvent " + eventCategory + "|" + eventAction + "|" + eventLabel + "|" + value);
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        calls.Add("LogTiming " + timingCategory + "|" + timingInterval + "|" + timingName + "|" + timingLabel);
    }

    internal static void Reset() { calls.Clear(); }
}
