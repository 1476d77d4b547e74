/*
 * Gives sound and camera feedback as game progress rises, and when ProgressManager reports
 * progress or the level complete. Each frame it compares the clamped full-game progress with last
 * frame's value to trigger a shake and a pitched sound. It also eases a global shader float toward
 * a target set by the completion state. The completion events, subscribed only while enabled, show
 * a center message, play the end sound and shake the camera.
 */
using UnityEngine;

public class LevelEndEffect : MonoBehaviour {
    [SerializeField]
    private AudioSource progressMadeAudio;
    [SerializeField]
    private AudioSource levelEndAudio;

    private float currentProgress;
    private float progressUpdateTime;
    /// <summary>
    /// Minimum seconds between two progress cues.
    /// </summary>
    private const float progressUpdateInterval = 1f;

    /// <summary>
    /// Starts at -1 rather than 0 so that the first Update, which writes 0 outside completion,
    /// registers a change and sets the shader global.
    /// </summary>
    private float currentEnvironmentRot = -1;

    private void OnEnable() {
        ProgressManager.onProgressComplete += ProgressComplete;
        ProgressManager.onLevelComplete += LevelComplete;
    }

    private void OnDisable() {
        ProgressManager.onProgressComplete -= ProgressComplete;
        ProgressManager.onLevelComplete -= LevelComplete;
    }

    private void Update() {
        UpdateProgressCue();
        UpdateEnvironmentRot();
    }

    private void UpdateProgressCue() {
        float newProgress = ProgressManager.Instance ? Mathf.Clamp01(ProgressManager.Instance.FullGameProgress) : 0;
        // The rise is measured against the previous frame, so growth under 0.01 per frame never
        // triggers a cue, and cues are spaced at least a second apart. Pitch and shake scale with
        // progress: at 0.5, pitch is 0.5 and shake strength 0.02.
        if (newProgress - currentProgress > 0.01f && Time.time > progressUpdateTime) {
            progressUpdateTime = Time.time + progressUpdateInterval;
            CameraFollow.Instance.ScreenShake(0.1f, Mathf.Lerp(0.01f, 0.03f, currentProgress));
            progressMadeAudio.pitch = Mathf.Lerp(0.2f, 0.8f, currentProgress);
            progressMadeAudio.Play();
        }
        currentProgress = newProgress;
    }

    private void UpdateEnvironmentRot() {
        float oldRot = currentEnvironmentRot;
        // Level completion targets 1 and progress completion targets 0.2, approached at 0.2 per
        // second, so going from 0 to 1 takes five seconds. Outside either state the value snaps
        // back to 0.
        bool boss = ProgressManager.Instance && (ProgressManager.Instance.LevelComplete || ProgressManager.Instance.ProgressComplete);
        if (boss) {
            float targetRot = 0;
            if (ProgressManager.Instance.LevelComplete) {
                targetRot = 1;
            } else if (ProgressManager.Instance.ProgressComplete) {
                targetRot = 0.2f;
            }
            currentEnvironmentRot = Mathf.MoveTowards(
                currentEnvironmentRot,
                targetRot,
                Time.deltaTime * 0.2f);
        } else {
            currentEnvironmentRot = 0;
        }
        // The global is written only when the value actually changed this frame.
        if (oldRot != currentEnvironmentRot) {
            Shader.SetGlobalFloat("_EnvironmentRot", currentEnvironmentRot);
        }
    }

    private void ProgressComplete() {
        if (CenterTextUI.instance != null) {
            CenterTextUI.instance.ShowText("Finish Them");
        }
        levelEndAudio.Play();
        CameraFollow.Instance.ScreenShake(1f, 0.05f);
    }

    private void LevelComplete() {
        if (CenterTextUI.instance != null) {
            CenterTextUI.instance.ShowText("Area Clear");
        }
        levelEndAudio.Play();
        CameraFollow.Instance.ScreenShake(1f, 0.05f);
    }
}
