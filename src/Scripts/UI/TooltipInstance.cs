/*
 * Shows one tooltip for the UI object under the mouse. Each frame it raycasts the event system at
 * the mouse position and, when the top hit changes, asks that object's ITooltipProvider for text
 * and position. The tooltip fades in after a short delay, and it is hidden while a build UI
 * element is active or nothing is hit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class TooltipInstance : MonoBehaviour {
    Text text;
    CanvasGroup group;

    bool showTooltip;

    float timer;
    const float timeUntilAppearance = 0.25f;

    static TooltipInstance instance;

    GameObject lastMouseOver;
    PointerEventData eventData;

    List<RaycastResult> raycasts;
    RectTransform rectTransform;

    Vector3 targetPosition;

    private void OnEnable() {
        if (instance == null) {
            instance = this;
        }
        text = GetComponentInChildren<Text>();
        group = GetComponent<CanvasGroup>();
        eventData = new PointerEventData(null);
        raycasts = new List<RaycastResult>();
        rectTransform = GetComponent<RectTransform>();
    }

    void Update() {
        if (BuildUIManager.ActiveUIElement != null) {
            HideTooltip();
            return;
        }

        // This is trash, but Unity specifically says to do this for multiple events with no way to check if other scripts used this result in order to prevent double work
        eventData.position = Input.mousePosition;
        EventSystem.current.RaycastAll(eventData, raycasts);
        // Only the topmost hit counts, and text is fetched only when that hit differs from the
        // last one, so moving within one element does not restart the fade.
        if (raycasts.Count > 0) {
            if (raycasts[0].gameObject != lastMouseOver) {
                HideTooltip();
                lastMouseOver = raycasts[0].gameObject;

                ITooltipProvider provider = lastMouseOver.GetComponent<ITooltipProvider>();
                // An object with no provider, or with empty text, leaves the tooltip hidden.
                string newText = provider != null ? provider.GetTooltipText() : string.Empty;
                if (!string.IsNullOrEmpty(newText)) {
                    Vector2 tooltipPosition = provider.GetTooltipPosition();
                    rectTransform.pivot = CalculateBestPivotForPoint(tooltipPosition);
                    ShowTooltip(newText, (Vector3)tooltipPosition);
                } else {
                    HideTooltip();
                }
            }
        } else {
            HideTooltip();
        }

        // The list is reused every frame, so it is cleared after use.
        raycasts.Clear();

        if (showTooltip) {
            timer += Time.unscaledDeltaTime;
            // After 0.25 seconds of unscaled time, alpha rises by ten times the frame time, so a
            // full fade takes about 0.1 seconds.
            if (timer > timeUntilAppearance && group.alpha < 1) {
                group.alpha += Time.unscaledDeltaTime * 10;
            }

            rectTransform.position = targetPosition;
        }
    }

    Vector2 CalculateBestPivotForPoint(Vector2 screenPos) {
        // Picks the pivot corner nearest the point: at x = 1500 on a 1920-wide screen, 0.78 rounds
        // to 1, so the tooltip extends leftward.
        return new Vector2(Mathf.RoundToInt(screenPos.x / Screen.width), Mathf.RoundToInt(screenPos.y / Screen.height));
    }

    public void ShowTooltip(string message, Vector3 position) {
        text.text = message;
        targetPosition = position;
        showTooltip = true;
    }

    public void HideTooltip() {
        group.alpha = 0;
        timer = 0;
        showTooltip = false;
        lastMouseOver = null;
    }

    public static TooltipInstance GetInstance() {
        return instance;
    }
}
