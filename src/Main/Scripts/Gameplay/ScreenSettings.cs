/*
 * Keeps the fullscreen and vsync choices in PlayerPrefs and applies them to the screen when they
 * are set. The getters fall back to the current screen state when nothing is stored, and the
 * stored vsync value is applied again at startup.
 */
using UnityEngine;

public static class ScreenSettings
{
    public const string FullscreenOptionKey = "FullscreenOption";
    public enum FullscreenOptions
    {
        Windowed,
        Fullscreen
    }

    public static FullscreenOptions FullscreenOption
    {
        // With no stored value, this reports the current mode as 1 for fullscreen or 0 for
        // windowed, matching the enum order.
        get { return (FullscreenOptions)PlayerPrefs.GetInt(FullscreenOptionKey, Screen.fullScreen ? 1 : 0); }
        set
        {
            PlayerPrefs.SetInt(FullscreenOptionKey, (int)value);
            PlayerPrefs.Save(); // Needed for web build

            Screen.fullScreen = value == FullscreenOptions.Fullscreen;
        }
    }

    public const string VSyncOptionKey = "VSyncOption";
    public enum VSyncOptions
    {
        Off = 0,
        Sync_VBlank = 1,
        Sync_Every_Second_VBlank = 2,
        Sync_Every_Third_VBlank = 3,
        Sync_Every_Fourth_VBlank = 4,
    }

    public static VSyncOptions VSync
    {
        // The stored int maps directly onto QualitySettings.vSyncCount, the number of vertical
        // blanks to wait between frames.
        get { return (VSyncOptions)PlayerPrefs.GetInt(VSyncOptionKey, QualitySettings.vSyncCount); }
        set
        {
            PlayerPrefs.SetInt(VSyncOptionKey, (int)value);
            PlayerPrefs.Save(); // Needed for web build

            QualitySettings.vSyncCount = (int)value;
        }
    }

    /// <summary>
    /// Runs once when the game loads. The getter reads the stored count, or the current one if none
    /// is stored, and the setter then applies it to QualitySettings and saves it.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void Initialize()
    {
        // Force setting since we started saving this elsewhere
        VSync = VSync;
    }

}
