/*
 * On each enable, shakes the camera when a CameraFollow instance exists, and optionally triggers
 * one slow-motion shot.
 */
using UnityEngine;

public class ScreenShakeOnEnable : MonoBehaviour
{
    public float duration;
    public float force;
    public bool timeSlowdown;

    private void OnEnable()
    {
        if (CameraFollow.Instance)
        {
            CameraFollow.Instance.ScreenShake(duration, force);
        }

        if (timeSlowdown)
        {
            TimeMaster.DoSlowMotionOneShot();
        }
    }
}
