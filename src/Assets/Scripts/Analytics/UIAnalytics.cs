using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public static class UIAnalytics
{
    // Sent when a menu opens a web page, before the page is opened.
    public static void OnOpenURL(string url)
    {
        try
        {
            Analytics.CustomEvent("urlOpened", new Dictionary<string, object>
            {
                { "url", url }
            });
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(string.Format("Failed to send the open URL analytics event: {0}", e.Message));
        }
    }
}
