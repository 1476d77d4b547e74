/*
 * Serializable min–max float range with interpolation helpers, plus an attribute that carries
 * slider bounds for such ranges.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct FloatMinMax
{
    public float min;

    public float max;

    public FloatMinMax(float min, float max)
    {
        this.min = min;
        this.max = max;
    }

    public float Lerp(float t)
    {
        return Mathf.Lerp(min, max, t);
    }

    /// <summary>
    /// Returns the position of t between min and max as a fraction, which Mathf.InverseLerp clamps
    /// to 0..1.
    /// </summary>
    public float InverseLerp(float t)
    {
        return Mathf.InverseLerp(min, max, t);
    }

    /// <summary>
    /// Both bounds are excluded: for (0, 1), 0.5 is included, while 0 and 1 are not.
    /// </summary>
    public bool Includes(float value)
    {
        return value > min && value < max;
    }

    public static FloatMinMax One
    {
        get
        {
            return new FloatMinMax { min = 1, max = 1 };
        }
    }

    /// <summary>
    /// Maps x to min and y to max.
    /// </summary>
    public static implicit operator FloatMinMax(Vector2 v)
    {
        return new FloatMinMax(v.x, v.y);
    }
}

public class FloatMinMaxSliderAttribute : PropertyAttribute
{
    public float min;
    public float max;
    public bool roundToInt;

    public FloatMinMaxSliderAttribute(float min, float max, bool roundToInt = false)
    {
        this.min = min;
        this.max = max;
        this.roundToInt = roundToInt;
    }
}
