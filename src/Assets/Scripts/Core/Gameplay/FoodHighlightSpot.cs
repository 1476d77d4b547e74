/*
 * While this tutorial spot is active, each consumable present at activation is marked by an
 * instance of the highlight prefab, and deactivation destroys those instances.
 */
using System.Collections.Generic;
using UnityEngine;
    
public class FoodHighlightSpot : TutorialSpot
{
    public GameObject highlight;
    private List<GameObject> activeHighlights;
    
    protected override void OnActivated()
    {
        base.OnActivated();
        activeHighlights = new List<GameObject>();
        // Only consumables that exist now are found, and FindObjectsOfType skips inactive objects.
        Consumable[] consumables = FindObjectsOfType<Consumable>();
        
        foreach (Consumable consumable in consumables)
        {
            GameObject instantiatedHighlight = Instantiate(highlight, consumable.transform.position, Quaternion.identity);
            
            activeHighlights.Add(instantiatedHighlight);
        }
    }
    protected override void OnDeactivated()
    {
        base.OnDeactivated();
        // Null until the first activation.
        if(activeHighlights != null)
        {
            foreach(GameObject highlight in activeHighlights)
            {
                Destroy(highlight);
            }
        }
    }
}
