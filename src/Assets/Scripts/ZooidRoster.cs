/*
 * Lazily loads every Zooid asset under the Resources folder Zooids on first use and indexes them
 * by info.ID. If an ID appears twice, the last one loaded is kept. Every static method shares that
 * one lazily built instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZooidRoster {
    static ZooidRoster instance;

    Dictionary<string, Zooid> zooids;
    Zooid[] defaultZooids;
    List<Zooid> currentInventory;

    private ZooidRoster() {
        zooids = new Dictionary<string, Zooid>();
        Zooid[] loadedZooids = Resources.LoadAll<Zooid>("Zooids");
        foreach (Zooid zooid in loadedZooids) {
            string zoidId = GetZooidID(zooid);
            zooids[zoidId] = zooid;
        }
    }

    public static string GetZooidID(Zooid zooid) {
        return zooid.info.ID;
    }

    public static Zooid GetZooidFromID(string id) {
        Zooid result = null;
        // An unknown ID gives null rather than throwing.
        GetInstance().zooids.TryGetValue(id, out result);
        return result;
    }

    public static Zooid[] GetAllZoidsOfType(ZooidType t) {
        List<Zooid> result = new List<Zooid>();
        ZooidRoster roster = GetInstance();
        foreach (KeyValuePair<string, Zooid> entry in roster.zooids) {
            if (entry.Value.zooidType == t) {
                result.Add(entry.Value);
            }
        }
        return result.ToArray();
    }

    public static Zooid[] GetAllZooids() {
        return GetInstance().zooids.Values.ToArray();
    }

    public static Zooid GetRandomUnownedZooid(Inventory inventory) {
        Zooid[] ownedZooids = inventory.GetAvailableZooids();
        ZooidRoster roster = GetInstance();
        // Candidates exclude heads and anything already in the inventory; if none remain, the
        // method returns null.
        var unlockedZooidPairs = roster.zooids.Where(x => x.Value.zooidType != ZooidType.Head && !ownedZooids.Contains(x.Value)).ToArray();
        if (unlockedZooidPairs.Length == 0) {
            return null;
        }

        return unlockedZooidPairs[Random.Range(0, unlockedZooidPairs.Length)].Value;
    }

    public static ZooidInfo GetBreedZooidInfo(ZooidInfo.ZooidBreed targetBreed) {
        ZooidRoster roster = GetInstance();
        // Picks the first head zooid of that breed in dictionary order. First throws if there is
        // no such head.
        var first = roster.zooids.First(x => x.Value.zooidType == ZooidType.Head && x.Value.info.Breed == targetBreed);
        return first.Value.info;
    }

    private static ZooidRoster GetInstance() {
        if (instance == null) {
            instance = new ZooidRoster();
        }
        return instance;
    }
}
