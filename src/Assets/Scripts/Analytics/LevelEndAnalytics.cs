using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public static class LevelEndAnalytics
{
    // Sent when the player leaves an area for the next one, before the level indices move on.
    public static void OnLevelEnd(Siphonophore siphonophore)
    {
        SendRunStatistics("levelEnded", siphonophore);
    }

    // The level and the siphonophore's statistics, as one event. It never throws: DeathAnalytics sends it
    // from inside Siphonophore.onDeath.
    public static void SendRunStatistics(string eventName, Siphonophore siphonophore)
    {
        try
        {
            SiphoStatistics statistics = siphonophore.Statistics;
            Analytics.CustomEvent(eventName, new Dictionary<string, object>
            {
                { "level", GameSceneManager.CurrentLevelNumber },
                { "nutritionCollected", statistics.NutritionCollected },
                { "kills", statistics.KilledZooids },
                { "lifetime", statistics.Lifetime },
                { "zooidCount", siphonophore.ZooidCount }
            });
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(string.Format("Failed to send the {0} analytics event: {1}", eventName, e.Message));
        }
    }
}
