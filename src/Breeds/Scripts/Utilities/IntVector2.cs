/*
 * Serializable integer 2D vector with value equality, componentwise arithmetic, magnitudes and an
 * implicit conversion to Vector2. Its hash folds each coordinate into a non-negative number and
 * then Cantor-pairs the two results.
 */
using UnityEngine;
using System;
using UnityEngine.Assertions;

[Serializable]
public struct IntVector2 : IEquatable<IntVector2>
{
    public int x;
    public int y;

    public IntVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public override int GetHashCode()
    {
        // For example, (1, -1) maps to 2 and 1; their sum is 3, (9 + 3) / 2 = 6, and adding y
        // gives 7.
        return CantorPair(IntegerToNaturalNumber(x), IntegerToNaturalNumber(y));
    }

    private int IntegerToNaturalNumber(int n)
    {
        // Interleaves signs: 0, -1, 1, -2, 2 map to 0, 1, 2, 3, 4.
        return n >= 0 ? n * 2 : (-n) * 2 - 1;
    }

    private int CantorPair(int x, int y)
    {
        int xysum = x + y;
        // Triangular number of the sum; adding y then makes each pair unique.
        int xysum2 = (xysum * xysum + xysum) / 2;
        return xysum2 + y;
    }

    public int SqrMagnitude
    {
        get
        {
            return x * x + y * y;
        }
    }

    public float Magnitude
    {
        get
        {
            return Mathf.Sqrt(SqrMagnitude);
        }
    }

    public int MagnitudeManhattan
    {
        get
        {
            return Mathf.Abs(x) + Mathf.Abs(y);
        }
    }

    public static bool operator ==(IntVector2 a, IntVector2 b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(IntVector2 a, IntVector2 b)
    {
        return !(a == b);
    }

    public static IntVector2 operator +(IntVector2 a, IntVector2 b)
    {
        // a is a copy of the caller's value, so changing it in place leaves the caller's vector
        // untouched.
        a.x += b.x;
        a.y += b.y;
        return a;
    }

    public static IntVector2 operator -(IntVector2 a, IntVector2 b)
    {
        a.x -= b.x;
        a.y -= b.y;
        return a;
    }

    /// <summary>
    /// Integer division truncates toward zero: (-3, 5) / 2 gives (-1, 2). A divisor of 0 throws.
    /// </summary>
    public static IntVector2 operator /(IntVector2 a, int b)
    {
        a.x /= b;
        a.y /= b;
        return a;
    }

    /// <summary>
    /// Float overload that keeps fractions, returning a Vector2.
    /// </summary>
    public static Vector2 operator /(IntVector2 a, float b)
    {
        return new Vector2(a.x / b, a.y / b);
    }

    public static IntVector2 operator *(IntVector2 a, int b)
    {
        return new IntVector2(a.x * b, a.y * b);
    }

    public static Vector2 operator *(IntVector2 a, float b)
    {
        return new Vector2(a.x * b, a.y * b);
    }

    public static implicit operator Vector2(IntVector2 a)
    {
        return new Vector2(a.x, a.y);
    }

    public bool Equals(IntVector2 other)
    {
        return x == other.x && y == other.y;
    }
}
