/*
 * Shows a center-screen message that stays fully visible and then fades. ShowText sets a
 * six-second timer that LateUpdate counts down in unscaled time, so it keeps running during pause.
 * Its remainder, capped at 1, is used as alpha: five opaque seconds, then a one-second fade. In
 * cinematic mode the text is hidden and the timer halts. The first instance to wake is kept in
 * instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class CenterTextUI : MonoBehaviour {
    public static CenterTextUI instance;
    private Text text;

    private float alphaTime;

    private void Awake() {
        if (instance == null) {
            instance = this;
        }
        text = GetComponentInChildren<Text>();
    }

    private void LateUpdate() {
        if (alphaTime > 0) {
            float targetAlpha = 0;
            if (!CinematicManager.InCinematicMode) {
                alphaTime -= Time.unscaledDeltaTime;
                targetAlpha = Mathf.Min(alphaTime, 1);
            }
            Color textColor = text.color;
            textColor.a = targetAlpha;
            text.color = textColor;
        }
    }

    public void ShowText(string centerText) {
        text.text = centerText;
        alphaTime = 6;
    }
}
