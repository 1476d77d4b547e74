/*
 * Groups a siphonophore's own stats with its zooids' stats, and adds or subtracts whole sets field
 * by field.
 */
using System;

[Serializable]
public class SiphonophoreStats
{
    public Stat zooidCostEfficiency;
    public Stat regenerationPerNutrition;
    public Stat cooldownSpeed;

    public ZooidStats zooidStats;

    /// <summary>
    /// Because this is a class, the left operand is changed in place and returned, so a + b also
    /// alters a, including its ZooidStats.
    /// </summary>
    public static SiphonophoreStats operator +(SiphonophoreStats left, SiphonophoreStats right)
    {
        left.zooidCostEfficiency += right.zooidCostEfficiency;
        left.regenerationPerNutrition += right.regenerationPerNutrition;
        left.cooldownSpeed += right.cooldownSpeed;
        left.zooidStats += right.zooidStats;

        return left;
    }

    public static SiphonophoreStats operator -(SiphonophoreStats left, SiphonophoreStats right)
    {
        left.zooidCostEfficiency -= right.zooidCostEfficiency;
        left.regenerationPerNutrition -= right.regenerationPerNutrition;
        left.cooldownSpeed -= right.cooldownSpeed;
        left.zooidStats -= right.zooidStats;

        return left;
    }
}
