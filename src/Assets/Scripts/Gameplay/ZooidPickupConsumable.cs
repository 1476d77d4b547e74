using UnityEngine;

/// <summary>
/// A zooid pickup instantly gives the player siphonophore a new zooid of the type specified in the pickup.
/// </summary>
public class ZooidPickupConsumable : Consumable
{
    //For this type of consumable it's also sometimes necessary to specify the specific zooid/zooidtype...

    [SerializeField] private Zooid targetZooid;


    /// <summary>
    /// Creates a pooled pickup, then sets its target so the sprite shows the target's UI image.
    /// </summary>
    public Consumable Create(Vector3 position, Quaternion rotation, Zooid target)
    {
        ZooidPickupConsumable newConsumable = Create(position, rotation) as ZooidPickupConsumable;
        newConsumable.Initialize(target);
        return newConsumable;
    }

    public void Initialize(Zooid target)
    {
        this.targetZooid = target;
        // Needs a SpriteRenderer on this object or a child, and a target with info set.
        GetComponentInChildren<SpriteRenderer>().sprite = target.info.UIImage;
    }

    // Only the main siphonophore can pick up zooids
    public override bool CanConsume(Siphonophore consumer)
    {
        return (MainSiphonophore.Instance == consumer);
    }

    public override void Consume(Siphonophore consumer)
    {
        // With no target, only the base rewards apply.
        if (targetZooid != null)
        {
            // Recorded in long-term progress before the zooid goes into the consumer's inventory.
            LongtermProgress.AddAdaptedZooid(targetZooid);
            consumer.GetInventory().AddZoidToInventory(targetZooid);
        }
        base.Consume(consumer);
    }
}
