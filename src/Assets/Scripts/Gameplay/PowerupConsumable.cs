using UnityEngine;

public class PowerupConsumable : Consumable
{
    public Buff buff;

    public override void Consume(Siphonophore consumer)
    {
        // The buff goes to every zooid of each affected type that the consumer has right now,
        // before base rewards apply.
        foreach (ZooidType zooidType in buff.affectedZooidTypes)
        {
            foreach (Zooid ownedZooid in consumer.zooidsByType[zooidType])
            {
                //For each zooid of the matching type, the buff is applied
                ownedZooid.BuffManager.AddBuff(buff);
            }
        }

        base.Consume(consumer);
    }

    public override bool CanConsume(Siphonophore consumer)
    {
        // Always consumable, regardless of nutrition room.
        return true;
    }
}
