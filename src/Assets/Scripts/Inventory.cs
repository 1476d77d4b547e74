/*
 * Keeps the player's owned zooids as a list plus a per-type index of the same objects. OnEnable
 * rebuilds the index from the list. Anything that replaces the list, as LoadInventory does from
 * saved IDs resolved through ZooidRoster, must call it afterwards. AddZoidToInventory updates both
 * together and raises onZooidAdded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Inventory : MonoBehaviour {
    public List<Zooid> availableZooids;

    private Dictionary<ZooidType, List<Zooid>> availableZooidsPerType;

    public delegate void InventoryChangeDelegate(Zooid zooid);
    public event InventoryChangeDelegate onZooidAdded;

    private void OnEnable() {
        availableZooidsPerType = new Dictionary<ZooidType, List<Zooid>>();
        // Every ZooidType gets a list, so lookups by type succeed even when nothing of that type
        // is owned.
        foreach (ZooidType type in Enum.GetValues(typeof(ZooidType))) {
            availableZooidsPerType[type] = new List<Zooid>();
        }
        foreach (Zooid zooid in availableZooids) {
            availableZooidsPerType[zooid.zooidType].Add(zooid);
        }
    }

    public Zooid[] GetAvailableZooids() {
        return availableZooids.ToArray();
    }

    public string[] GetAvailableZooidIDs() {
        Zooid[] availableZooids = GetAvailableZooids();
        string[] results = new string[availableZooids.Length];
        for (int i = 0; i < availableZooids.Length; i++) {
            results[i] = availableZooids[i].info.ID;
        }
        return results;
    }

    public void LoadInventory(GameSave save) {
        // A missing or empty saved inventory leaves the current list untouched.
        if (save.inventory != null && save.inventory.Length > 0) {
            string[] zooidIDs = save.inventory;
            availableZooids = new List<Zooid>();
            for (int i = 0; i < zooidIDs.Length; i++) {
                availableZooids.Add(ZooidRoster.GetZooidFromID(zooidIDs[i]));
            }
            OnEnable();
        }
    }

    public List<Zooid> GetAvailableZooidsOfType(ZooidType t) {
        // Returns the live index list rather than a copy, so later additions show up in it.
        return availableZooidsPerType[t];
    }

    public void AddZoidToInventory(Zooid target) {
        // Head zooids and ones already owned are ignored, so the event fires only for genuinely
        // new additions.
        if (target.zooidType == ZooidType.Head) {
            return;
        }
        if (!availableZooids.Contains(target)) {
            availableZooids.Add(target);
            availableZooidsPerType[target.zooidType].Add(target);
            onZooidAdded?.Invoke(target);
        }
    }
}
