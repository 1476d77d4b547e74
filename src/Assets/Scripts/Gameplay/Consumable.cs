using UnityEngine;

/// <summary>
/// This class describes the behaviour of consumables, such as nutrition and powerups,
/// when consumable siphonophores collide with it.
/// </summary>
public class Consumable : Poolable
{
    public int NutritionValue { get { return nutritionValue; } private set { nutritionValue = value; } }

    [SerializeField] protected SimpleEffect spawnEffect;
    [SerializeField] protected SimpleEffect destroyEffect;

    // How much nutrition the consumable provides, in practice how many points the siphonophore
    // gains to counter the loss of hp when it creates a new zooid.
    [SerializeField] protected int nutritionValue;

    // Amount of regeneration points (hp) that the siphonophore gains once this piece of nutrition is collected.	
    [SerializeField] protected int energyValue = 0;


    // Additional regeneration points. These are gained over and above what is required to be replaced by a new zooid when the siphonophore gains nutrition.
    [SerializeField] protected int extraRenegenerationPoints = 0;

    /// <summary>
    /// Spawns a pooled instance, which is returned instead of this one. The spawn effect plays at
    /// the new instance's position.
    /// </summary>
    public Consumable Create(Vector3 position, Quaternion rotation)
    {
        Consumable newConsumable = GetInstanceFromPool(position, rotation) as Consumable;
        newConsumable.SpawnInternal();
        return newConsumable;
    }

    private void SpawnInternal()
    {
        if (spawnEffect != null)
        {
            // Effect size follows the scale vector's length; a unit scale gives about 1.73.
            spawnEffect.Create(transform.position, transform.lossyScale.magnitude);
        }
    }

    // Actually consume the nutrition. For now just despawn it but it could also despawn it after a set time.
    public virtual void Consume(Siphonophore consumer)
    {
        // Rewards are applied before the effect plays and the object returns to the pool. The
        // transform is still read afterwards for the angle and effect.
        consumer.AddNutrition(nutritionValue);
        consumer.AddRegenerationPoints(extraRenegenerationPoints);
        consumer.AddEnergy(energyValue);
        float angle = Math2D.AngleBetweenPoints(transform.position, consumer.transform.position);

        if (destroyEffect != null)
        {
            destroyEffect.Create(transform.position, angle, transform.lossyScale.magnitude);
        }
        // Must stay last: everything above reads this object before it goes back to the pool.
        Deinstantiate();
    }

    public virtual bool CanConsume(Siphonophore consumer)
    {
        // By default, a consumable can only be taken if the siphonophore has room for this much
        // nutrition.
        return consumer.CanAddNutrition(nutritionValue);
    }

}
