/*
 * Keeps a canvas scaler's scale factor in step with a UI scale stored in PlayerPrefs, which
 * defaults to 1. Setting UIScale saves the value and notifies every enabled instance through
 * onUIScaleChange.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScaleControlUI : MonoBehaviour {
    const string UIScaleKey = "UIScale";

    public static Action<float> onUIScaleChange;
    public static float UIScale {
        get {
            return PlayerPrefs.GetFloat(UIScaleKey, 1.0f);
        }
        set {
            PlayerPrefs.SetFloat(UIScaleKey, value);
            PlayerPrefs.Save();
            if (onUIScaleChange != null) {
                onUIScaleChange(value);
            }
        }
    }

    CanvasScaler canvasScaler;

    void OnEnable() {
        canvasScaler = GetComponent<CanvasScaler>();
        onUIScaleChange += SetScale;
        // Applies the stored value on enable, since changes made while disabled were not received.
        SetScale(UIScale);
    }

    void OnDisable() {
        onUIScaleChange -= SetScale;
    }

    void SetScale(float scale) {
        canvasScaler.scaleFactor = scale;
    }
}
