using UnityEngine;

public static class DebugUtils
{
    // Shows what happens to circles etc.
    public static float duration = 3f;

    private static Vector3[] circlePoints;
    private static Vector3[] GetCirclePoints()
    {
        if (circlePoints == null)
        {
            if (circlePoints == null)
            {
                circlePoints = new Vector3[12];
                for (int i = 0; i < 12; i++)
                {
                    float angle = 2 * Mathf.PI / 12 * i;
                    Vector2 point;
                    point.x = Mathf.Cos(angle);
                    point.y = Mathf.Sin(angle);
                    circlePoints[i] = new Vector3(point.x, point.y, 0);
                }
            }
        }

        return circlePoints;
    }

    public static void DrawCircle(Vector3 point, float radius, float duration = 0.001f)
    {
        DrawCircle(point, radius, Color.white, duration);
    }

    public static void DrawCircle(Vector3 point, float radius, Color color, float duration = 0.001f)
    {
#if UNITY_EDITOR
        Vector3 prevPoint = GetCirclePoints()[11] * radius + point;
        for (int i = 0; i < 12; i++)
        {
            Vector3 thisPoint = GetCirclePoints()[i] * radius + point;
            Debug.DrawLine(prevPoint, thisPoint, color, duration);
            prevPoint = thisPoint;
        }
#endif
    }

    public static void DrawCross(Vector3 point, float size)
    {
        DrawCross(point, size, Color.white);
    }

    public static void DrawCross(Vector3 point, float size, Color color)
    {
#if UNITY_EDITOR
        Debug.DrawLine(point + Vector3.up * size, point - Vector3.up * size, color, duration: duration);
        Debug.DrawLine(point + Vector3.right * size, point - Vector3.right * size, color, duration: duration);
#endif
    }
}
