/*
 * Tutorial spot that, while active, marks each destructible obstacle present at activation with an
 * instance of a highlight prefab, and destroys those instances on deactivation.
 */
using System.Collections.Generic;
using UnityEngine;
    
public class DestructibleHighlightSpot : TutorialSpot
{
    public GameObject highlight;
    private List<GameObject> activeHighlights;
    protected override void OnActivated()
    {
        base.OnActivated();
        // A fresh list is made on each activation, and obstacles spawned afterwards get no
        // highlight.
        activeHighlights = new List<GameObject>();
        DestructibleObstacle[] destructibleObstacles = FindObjectsOfType<DestructibleObstacle>();
        
        foreach (DestructibleObstacle obstacle in destructibleObstacles)
        {
            GameObject instantiatedHighlight = Instantiate(highlight, obstacle.transform.position, Quaternion.identity);
            
            activeHighlights.Add(instantiatedHighlight);
        }
    }
    protected override void OnDeactivated()
    {
        base.OnDeactivated();
        // Null when deactivation comes before any activation.
        if(activeHighlights != null)
        {
            foreach(GameObject highlight in activeHighlights)
            {
                Destroy(highlight);
            }
        }
    }
}
