/*
 * Drives Time.timeScale and Time.fixedDeltaTime, creating its own GameObject on first static use.
 * Pausing is counted, so each PauseGame(true) needs a matching PauseGame(false) before time
 * resumes. Every frame, the pause level eases toward 0 or 1 over half a second, and a one-shot
 * slow-motion level recovers toward 1 over a second. The lower of the two drives both time values.
 * It also publishes unscaled time to shaders and restores normal time when disabled.
 */
using UnityEngine;

public class TimeMaster : MonoBehaviour {
    private static TimeMaster instance;
    private int pauseRequests;

    private static readonly int unscaledTimeID = Shader.PropertyToID("_UnscaledTime");

    private const float originalTimeScale = 1;
    private const float originalFixedDeltaTime = 0.02f;
    private const float durationTimeLerp = 0.5f;
    private const float durationSlowMotion = 1f;

    private float currentTime = 1f;
    private float currentSlowmoTime = 1f;

    private void Update() {
        float targetTime = GamePaused ? 0 : 1;

        // Unscaled delta keeps the easing moving while timeScale is 0. For example, after
        // DoSlowMotionOneShot the level climbs from 0.1 back to 1 in 0.9 seconds.
        currentTime = Mathf.MoveTowards(currentTime, targetTime, Time.unscaledDeltaTime / durationTimeLerp);
        currentSlowmoTime = Mathf.MoveTowards(currentSlowmoTime, 1, Time.unscaledDeltaTime / durationSlowMotion);

        float effectiveTime = Mathf.Min(currentTime, currentSlowmoTime);
        effectiveTime = Mathf.Clamp01(effectiveTime);
        Time.timeScale = originalTimeScale * effectiveTime;
        // Physics steps shrink with the time scale, e.g. 0.02 becomes 0.01 at half speed, so fixed
        // updates keep 50 steps per real second.
        Time.fixedDeltaTime = originalFixedDeltaTime * effectiveTime;

        float unscaledTime = Time.unscaledTime;
        // The components are unscaled time divided by 20, and unscaled time times 1, 2 and 3.
        Shader.SetGlobalVector(unscaledTimeID, new Vector4(unscaledTime / 20f, unscaledTime, unscaledTime * 2, unscaledTime * 3));
    }

    private static TimeMaster GetInstance() {
        if (instance == null) {
            GameObject go = new GameObject();
            go.name = "TimeMaster";
            instance = go.AddComponent<TimeMaster>();
        }
        return instance;
    }

    public static bool GamePaused => GetInstance().pauseRequests > 0;

    public static void PauseGame(bool pause) {
        GetInstance().pauseRequests += pause ? 1 : -1;
    }

    public static void DoSlowMotionOneShot() {
        GetInstance().currentSlowmoTime = 0.1f;
    }

    private void OnDisable() {
        Time.timeScale = 1;
        Time.fixedDeltaTime = originalFixedDeltaTime;
    }
}
