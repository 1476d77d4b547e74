/*
 * A stat value built from a base and a signed multiplier, with addition and subtraction done
 * component by component.
 */
using System;
using UnityEngine;

[Serializable]
public struct Stat
{
    public float valueBase;
    public float valueMultiplier;

    [SerializeField, HideInInspector]
    private bool negative;

    public float Value
    {
        get { return GetValue(valueBase, valueMultiplier); }
    }

    /// <summary>
    /// Positive multipliers scale up, and negative ones divide by the same factor: base 10 gives 15
    /// at 0.5 and about 6.67 at -0.5. The divisor is always at least 1.
    /// </summary>
    public static float GetValue(float valueBase, float valueMultiplier)
    {
        if (valueMultiplier >= 0)
        {
            return valueBase * (valueMultiplier + 1);
        }
        else
        {
            return valueBase / (-valueMultiplier + 1);
        }
    }

    public static Stat operator -(Stat left, Stat right)
    {
        left.valueBase -= right.valueBase;
        left.valueMultiplier -= right.valueMultiplier;

        return left;
    }

    public static Stat operator +(Stat left, Stat right)
    {
        left.valueBase += right.valueBase;
        left.valueMultiplier += right.valueMultiplier;

        return left;
    }
}
