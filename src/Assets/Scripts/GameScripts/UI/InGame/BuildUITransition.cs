/*
 * Switches build mode on and off and slides the build panels in and out. The static targetState (0
 * or 1) holds the mode. Toggle flips it, saves, raises onBuildModeEnter, changes the audio
 * snapshot, plays a clip and calls TimeMaster.PauseGame with the new mode. Update eases
 * currentState toward targetState and maps it through lerpCurve into transitionState. UpdatePanels
 * then positions the panels and sets a global shader value from that.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class BuildUITransition : MonoBehaviour {
    public RectTransform[] panels;

    public float lerpDuration;
    public AnimationCurve lerpCurve;

    float currentState;
    public static float transitionState;
    /// <summary>
    /// Static so InBuildMode reports the same mode to every class.
    /// </summary>
    static int targetState = 0;

    float lastSaveTime;

    public static event Action<bool> onBuildModeEnter;

    public UnityEngine.Audio.AudioMixerSnapshot regularSnapshot;
    public UnityEngine.Audio.AudioMixerSnapshot growthSnapshot;

    AudioSource audioSource;
    public AudioClip growthEnterClip, growthLeaveClip;

    public static bool InBuildMode { get { return targetState == 1; } }

    private void Awake() {
        audioSource = GetComponent<AudioSource>();
        transitionState = 0;
        UpdatePanels(transitionState);
        regularSnapshot.TransitionTo(0f);
    }

    void Start() {
        if (MainSiphonophore.Instance != null)
            MainSiphonophore.Instance.onDeath += HandleSiphoDeath;
    }

    void OnDestroy() {
        if (MainSiphonophore.Instance != null)
            MainSiphonophore.Instance.onDeath -= HandleSiphoDeath;
    }

    /// <summary>
    /// Resets the mode and transition value without raising onBuildModeEnter or touching the audio.
    /// </summary>
    void OnDisable() {
        targetState = 0;
        transitionState = 0;
        UpdatePanels(transitionState);
    }

    public void Toggle() {
        if (MainSiphonophore.Instance == null) {
            return;
        }
        // XOR with 1 flips between 0 and 1.
        targetState ^= 1;
        SaveGame();
        if (onBuildModeEnter != null) {
            onBuildModeEnter(targetState == 1);
        }

        // Override fade in and fade out times
        AudioMixerSnapshot toTransitionTo = InBuildMode ? growthSnapshot : regularSnapshot;
        toTransitionTo.TransitionTo(lerpDuration);

        AudioClip playOnEnter = InBuildMode ? growthEnterClip : growthLeaveClip;
        audioSource.PlayOneShot(playOnEnter);

        TimeMaster.PauseGame(targetState == 1);
    }
    void Update() {

        if (MainSiphonophore.Instance == null) {
            targetState = 0;
        }

        if (currentState != targetState) {
            // Steps by unscaled time, so the slide runs even while the game is paused; a
            // lerpDuration of 0.5 covers the full range in half a second.
            currentState = Mathf.MoveTowards(currentState, targetState, Time.unscaledDeltaTime / lerpDuration);
            transitionState = lerpCurve.Evaluate(currentState);
            UpdatePanels(transitionState);
        }
    }

    void UpdatePanels(float transitionProgress) {
        foreach (var p in panels) {
            // Panels stay active until a closing transition has fully finished.
            var shouldBeEnabled = !(targetState == 0 && currentState == targetState);
            if (p.gameObject.activeSelf != shouldBeEnabled) {
                p.gameObject.SetActive(shouldBeEnabled);
            }
            UpdateTransition(transitionProgress, p);
        }

        Shader.SetGlobalFloat("_BackgroundFade", transitionProgress);
    }

    void UpdateTransition(float transitionProgress, RectTransform panel) {
        var anchoredPosition = panel.anchoredPosition;
        // The offset is size × (1 − 2 × pivot) × (t − 1). At t = 1 the panel sits at its anchor.
        // At t = 0, a 200-wide panel with pivot x 0 sits at −200, one with pivot 1 sits at +200,
        // and one with pivot 0.5 does not move on that axis.
        anchoredPosition = Vector2.Scale(panel.rect.size, (Vector2.one - panel.pivot * 2f) * (transitionProgress - 1));
        panel.anchoredPosition = anchoredPosition;
    }


    void HandleSiphoDeath() {
        // Leaves build mode through Toggle, and only when it is open.
        if (targetState == 1) {
            Toggle(); // Does the same as hitting the "exit growth mode" button
        }
    }

    void SaveGame() {
        if (MainSiphonophore.Instance != null) {
            GameSave.SaveGame();
        }
    }
}
