/*
 * Holds the per-zooid stats as Stat values and combines two sets by adding or subtracting each
 * field's base and multiplier.
 */
using System;

[Serializable]
public class ZooidStats
{
    public Stat movementForce;
    public Stat movementBurstForce;
    public Stat foodPull;
    public Stat maxHealth;
    public Stat regenerationSpeed;
    public Stat rangedDamage;
    public Stat meleeDamage;
    public Stat stunned;
    public Stat energyCapacity;
    public Stat energyRegeneration;

    /// <summary>
    /// The left object is modified and returned rather than copied, so any holder of that reference
    /// sees the change. Each Stat field is a struct and is replaced by the combined value.
    /// </summary>
    public static ZooidStats operator +(ZooidStats left, ZooidStats right)
    {
        left.movementForce += right.movementForce;
        left.movementBurstForce += right.movementBurstForce;
        left.foodPull += right.foodPull;
        left.maxHealth += right.maxHealth;
        left.regenerationSpeed += right.regenerationSpeed;
        left.rangedDamage += right.rangedDamage;
        left.meleeDamage += right.meleeDamage;
        left.stunned += right.stunned;
        left.energyCapacity += right.energyCapacity;
        left.energyRegeneration += right.energyRegeneration;

        return left;
    }

    /// <summary>
    /// Subtracting a set that was added earlier brings each base and multiplier back, up to float
    /// rounding.
    /// </summary>
    public static ZooidStats operator -(ZooidStats left, ZooidStats right)
    {
        left.movementForce -= right.movementForce;
        left.movementBurstForce -= right.movementBurstForce;
        left.foodPull -= right.foodPull;
        left.maxHealth -= right.maxHealth;
        left.regenerationSpeed -= right.regenerationSpeed;
        left.rangedDamage -= right.rangedDamage;
        left.meleeDamage -= right.meleeDamage;
        left.stunned -= right.stunned;
        left.energyCapacity -= right.energyCapacity;
        left.energyRegeneration -= right.energyRegeneration;

        return left;
    }
}
