/*
 * Math.Mod gives a modulo that is never negative. Math2D converts between angles in degrees,
 * measured counterclockwise from +x, direction vectors and Z-axis rotations.
 */
using UnityEngine;

public static class Math
{
    public static int Mod(int a, int b)
    {
        // Shifts C#'s signed remainder into [0, b) for positive b: Mod(-1, 4) gives -1 + 4 = 3,
        // and 3 % 4 = 3.
        return ((a % b) + b) % b;
    }
}

public static class Math2D
{
    /// <summary>
    /// Angle of the direction from position toward point.
    /// </summary>
    public static float AngleBetweenPoints(Vector2 position, Vector2 point)
    {
        Vector2 relative = point - position;
        float radians = Mathf.Atan2(relative.y, relative.x);
        return radians * Mathf.Rad2Deg;
    }

    public static Quaternion AngleToRotation(float angle)
    {
        return Quaternion.Euler(0, 0, angle);
    }

    public static float Angle(Vector2 vector)
    {
        return Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Only x and y of point count, since Angle takes a Vector2.
    /// </summary>
    public static Quaternion LookRotation(Vector3 point)
    {
        return AngleToRotation(Angle(point));
    }

    public static Vector2 AngleToVector(float angle)
    {
        float radians = angle * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
    }

    /// <summary>
    /// Standard 2D rotation matrix: 90 degrees turns (1, 0) into roughly (0, 1).
    /// </summary>
    public static Vector2 RotateVector(Vector2 vector, float angle)
    {
        float radians = angle * Mathf.Deg2Rad;
        float cos = Mathf.Cos(radians);
        float sin = Mathf.Sin(radians);
        return new Vector2
        {
            x = (vector.x * cos - vector.y * sin),
            y = (vector.x * sin + vector.y * cos)
        };
    }
}
