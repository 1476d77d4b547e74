using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public static class LevelEndAnalytics
{
    // Sent when the player leaves an area for the next one, before the level indices move on.
    public static void OnLevelEnd(Siphonophore siphonophore)
    {
        try
        {
            SiphoStatistics statistics = siphonophore.Statistics;
            Analytics.CustomEvent("levelEnded", new Dictionary<string, object>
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
            Debug.LogWarning(string.Format("Failed to send the level end analytics event: {0}", e.Message));
        }
    }
}
