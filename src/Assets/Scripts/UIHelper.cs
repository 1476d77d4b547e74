/*
 * Gives the scale that maps canvas units to world units under the main orthographic camera. For
 * example, orthographic size 5 with scale factor 1 gives 0.1 on each axis.
 */
using UnityEngine;

public class UIHelper {
    public static Vector3 GetWorldSpaceScale(Canvas canvas) {
        Camera camera = Camera.main;
        return Vector3.one / (camera.orthographicSize * 2f) / canvas.scaleFactor;
    }
}
