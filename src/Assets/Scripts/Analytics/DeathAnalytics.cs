using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public static class DeathAnalytics
{
    // Called from the main siphonophore's onDeath, before the save is deleted and the game over screen shows.
    // It must never throw: an exception would stop the rest of onDeath and Siphonophore.Die.
    public static void OnSiphoDie(Siphonophore siphonophore)
    {
        try
        {
            SiphoStatistics statistics = siphonophore.Statistics;
            Analytics.CustomEvent("siphoDied", new Dictionary<string, object>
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
            Debug.LogWarning(string.Format("Failed to send the death analytics event: {0}", e.Message));
        }
    }
}
