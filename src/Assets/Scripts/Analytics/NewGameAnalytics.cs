using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public static class NewGameAnalytics
{
    // Sent once per confirmed run, with the chosen head and the extra starting zooid ("none" when there is none).
    public static void NewGameStarted(Zooid head, Zooid extra)
    {
        try
        {
            Analytics.CustomEvent("newGameStarted", new Dictionary<string, object>
            {
                { "head", head != null ? ZooidRoster.GetZooidID(head) : "none" },
                { "extraZooid", extra != null ? ZooidRoster.GetZooidID(extra) : "none" }
            });
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(string.Format("Failed to send the new game analytics event: {0}", e.Message));
        }
    }
}
