/*
 * Keeps settings that apply across runs in a plain JSON file. The file is loaded on first access,
 * and every setter rewrites all of it.
 */
using UnityEngine;

public class GlobalSavedSettings : MonoBehaviour
{
    [System.Serializable]
    private class GlobalSettings
    {
        /// <summary>
        /// Should the tutorial play at the start or not?
        /// </summary>
        [SerializeField]
        public bool playTutorial;

        /// <summary>
        /// The input manager you are currently using (keyboard, controller, etc).
        /// </summary>
        [SerializeField]
        public string inputManager;
    }

    private const string settingsFileName = "globalSettings";
    private static GlobalSettings settings;

    private static GlobalSettings Settings
    {
        get
        {
            // Loads only once. With no file, the tutorial is on and no input manager is set.
            if (settings == null)
            {
                string raw = GameFile.ReadFile(settingsFileName, false);
                if (raw != string.Empty)
                {
                    settings = JsonUtility.FromJson<GlobalSettings>(raw);
                }
                else
                {
                    settings = new GlobalSettings { playTutorial = true };
                }
            }
            return settings;
        }
    }

    /// <summary>
    /// Serializes the cached field directly; both setters go through Settings first, so it is
    /// loaded by then.
    /// </summary>
    private static void SaveSettings()
    {
        string saveFile = JsonUtility.ToJson(settings, true);
        GameFile.WriteFile(settingsFileName, saveFile, false);
    }

    public static bool PlayTutorial
    {
        get => Settings.playTutorial;
        set
        {
            Settings.playTutorial = value;
            SaveSettings();
        }
    }

    public static string InputManager
    {
        get => Settings.inputManager;
        set
        {
            Settings.inputManager = value;
            SaveSettings();
        }
    }
}
