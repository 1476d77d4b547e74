/*
 * Builds the graphics options menu in three labelled sections: interface scale, screen settings
 * and image effects. Each slider or enum selector starts from the current static setting and
 * writes every change straight back to it through its callback, so there is no separate apply
 * step. Enum selectors report the selected index as an int, which is cast back to the setting's
 * enum type.
 */
using UnityEngine;


public class OptionsMenuGraphicsUI : MenuUI {
    protected override void Initialize() {
        CreateLabel("Graphics Options", 1.5f);

        CreateFlexibleSpace();

        CreateLabel("Interface");
        // The scale slider spans 0.5 to 2, and the "{0:P0}" format shows a value of 1.5 as 150
        // percent.
        CreateSlider("Gameplay UI Scale", "{0:P0}", 0.5f, 2.0f, ScaleControlUI.UIScale, (x) => {
            ScaleControlUI.UIScale = x;
        });

        CreateLabel("Screen");
        CreateEnumUI(typeof(ScreenSettings.FullscreenOptions), "Window Mode", (int)ScreenSettings.FullscreenOption, (x) => {
            ScreenSettings.FullscreenOption = (ScreenSettings.FullscreenOptions)x;
        });
        CreateEnumUI(typeof(ScreenSettings.VSyncOptions), "VSync", (int)ScreenSettings.VSync, (x) => {
            ScreenSettings.VSync = (ScreenSettings.VSyncOptions)x;
        });
        // Brightness spans -1 to 1, so its percent label runs from -100% through 0 to 100%.
        CreateSlider("Brightness", "{0:P0}", -1, 1, EffectSettings.Brightness, (x) => {
            EffectSettings.Brightness = x;
        });


        CreateLabel("Image Effects");
        CreateEnumUI(typeof(EffectSettings.EffectOption), "Bloom", (int)EffectSettings.BloomEffectOption, (x) => {
            EffectSettings.BloomEffectOption = (EffectSettings.EffectOption)x;
        });
        CreateEnumUI(typeof(EffectSettings.EffectOption), "Eye Adaptation", (int)EffectSettings.EyeAdaptationEffectOption, (x) => {
            EffectSettings.EyeAdaptationEffectOption = (EffectSettings.EffectOption)x;
        });
        CreateEnumUI(typeof(EffectSettings.EffectOption), "Color Grading", (int)EffectSettings.ColorGradingEffectOption, (x) => {
            EffectSettings.ColorGradingEffectOption = (EffectSettings.EffectOption)x;
        });
        // The Environment Color Shift entry is bound to the LUT effect option.
        CreateEnumUI(typeof(EffectSettings.EffectOption), "Environment Color Shift", (int)EffectSettings.LUTEffectOption, (x) => {
            EffectSettings.LUTEffectOption = (EffectSettings.EffectOption)x;
        });
        CreateEnumUI(typeof(EffectSettings.EffectOption), "Vignette", (int)EffectSettings.VignetteEffectOption, (x) => {
            EffectSettings.VignetteEffectOption = (EffectSettings.EffectOption)x;
        });

        CreateFlexibleSpace(2);
        CreateButton("Back", HideCurrent);
    }
}
