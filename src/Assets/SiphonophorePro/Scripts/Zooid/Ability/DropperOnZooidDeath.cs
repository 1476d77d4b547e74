/*
 * When the Siphonophore on this object removes a zooid, drop tables are rolled in order, and the
 * first one that yields a consumable adds it to that zooid's DropPrefabs.
 */
using System;
using UnityEngine;

public class DropperOnZooidDeath : MonoBehaviour
{
    public ConsumableDropTable[] dropTables;
    
    private Siphonophore siphonophore;

    private void Awake()
    {
        siphonophore = GetComponent<Siphonophore>();
    }

    private void OnEnable()
    {
        siphonophore.onZooidRemoved += ZooidRemoved;
    }

    private void OnDisable()
    {
        siphonophore.onZooidRemoved -= ZooidRemoved;
    }

    private void ZooidRemoved(Zooid zooid)
    {
        Consumable drop = null;
        // The roll happens in the increment, so tables are tried in order until one returns a
        // drop; an empty array gives no drop.
        for (int i = 0; i < dropTables.Length && drop == null; drop = dropTables[i].GetDrop(), i++) ;

        if (drop != null)
        {
            zooid.DropPrefabs.Add(drop);
        }
    }

    [System.Serializable]
    public struct ConsumableDropTable
    {
        public Consumable[] drops;
        [Range(0, 1)] public float chanceToDrop;

        public Consumable GetDrop()
        {
            // An empty drops array or chanceToDrop 0 never drops; the int Random.Range below picks
            // uniformly among all entries.
            if (drops.Length > 0 && UnityEngine.Random.value < chanceToDrop)
            {
                return drops[UnityEngine.Random.Range(0, drops.Length)]; 
            }
            return null;
        }
    }
}
