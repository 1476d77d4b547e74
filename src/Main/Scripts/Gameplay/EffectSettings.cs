/*
 * Stores the player's post-processing choices in PlayerPrefs and tells listeners when any of them
 * changes. Each effect is an Off/On value kept as an int under its own key, and it reads as On
 * when nothing is stored. Brightness is a float that reads as 0 by default. Every setter writes
 * its value, saves PlayerPrefs at once and then raises onProfileSettingsChanged, which
 * GraphicsSettings uses to rebuild its profile.
 */
using UnityEngine;

public static class EffectSettings
{
    /// <summary>
    /// Raised after every setter saves, even when the new value equals the stored one; listeners
    /// then read the properties back.
    /// </summary>
    public static event System.Action onProfileSettingsChanged;

    public const string BloomEffectOptionKey = "BloomEffectOption";
    public const string EyeAdaptationEffectOptionKey = "EyeAdaptationEffectOption";
    public const string ColorGradingEffectOptionKey = "ColorGradingEffectOption";
    public const string BrightnessKey = "BrightnessOption";
    public const string LUTEffectOptionKey = "LUTEffectOption";
    public const string VignetteEffectOptionKey = "VignetteEffectOption";


    /// <summary>
    /// Off is 0 and On is 1, the ints written to PlayerPrefs.
    /// </summary>
    public enum EffectOption
    {
        Off,
        On
    }

    public static EffectOption BloomEffectOption
    {
        get { return (EffectOption)PlayerPrefs.GetInt(BloomEffectOptionKey, (int)EffectOption.On); }
        set
        {
            PlayerPrefs.SetInt(BloomEffectOptionKey, (int)value);
            PlayerPrefs.Save(); // Needed for web build
            if (onProfileSettingsChanged != null)
                onProfileSettingsChanged();
        }
    }

    public static EffectOption EyeAdaptationEffectOption
    {
        get { return (EffectOption)PlayerPrefs.GetInt(EyeAdaptationEffectOptionKey, (int)EffectOption.On); }
        set
        {
            PlayerPrefs.SetInt(EyeAdaptationEffectOptionKey, (int)value);
            PlayerPrefs.Save(); // Needed for web build
            if (onProfileSettingsChanged != null)
                onProfileSettingsChanged();
        }
    }

    public static EffectOption ColorGradingEffectOption
    {
        get { return (EffectOption)PlayerPrefs.GetInt(ColorGradingEffectOptionKey, (int)EffectOption.On); }
        set
        {
            PlayerPrefs.SetInt(ColorGradingEffectOptionKey, (int)value);
            PlayerPrefs.Save(); // Needed for web build
            if (onProfileSettingsChanged != null)
                onProfileSettingsChanged();
        }
    }

    /// <summary>
    /// A nonzero brightness also keeps color grading enabled in GraphicsSettings, which sets post
    /// exposure to five times this value.
    /// </summary>
    public static float Brightness
    {
        get { return PlayerPrefs.GetFloat(BrightnessKey, 0); }
        set
        {
            // Round brightness to nearest 0.01
            float roundedValue = Mathf.RoundToInt(value * 100) * 0.01f;

            // With 0.237, RoundToInt(23.7) gives 24, and 24 * 0.01 stores about 0.24; the getter
            // returns this stored value, not the input.
            PlayerPrefs.SetFloat(BrightnessKey, roundedValue);
            PlayerPrefs.Save(); // Needed for web build
            if (onProfileSettingsChanged != null)
                onProfileSettingsChanged();
        }
    }

    public static EffectOption LUTEffectOption
    {
        get { return (EffectOption)PlayerPrefs.GetInt(LUTEffectOptionKey, (int)EffectOption.On); }
        set
        {
            PlayerPrefs.SetInt(LUTEffectOptionKey, (int)value);
            PlayerPrefs.Save(); // Needed for web build
            if (onProfileSettingsChanged != null)
                onProfileSettingsChanged();
        }
    }

    public static EffectOption VignetteEffectOption
    {
        get { return (EffectOption)PlayerPrefs.GetInt(VignetteEffectOptionKey, (int)EffectOption.On); }
        set
        {
            PlayerPrefs.SetInt(VignetteEffectOptionKey, (int)value);
            PlayerPrefs.Save(); // Needed for web build
            if (onProfileSettingsChanged != null)
                onProfileSettingsChanged();
        }
    }
}
