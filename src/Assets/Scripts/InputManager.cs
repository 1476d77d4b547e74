/*
 * Maps each abstract GameKey to a Unity KeyCode and answers input queries through that mapping.
 * One shared Instance holds the bindings. The static GetKey, GetKeyDown, GetKeyUp and axis helpers
 * read Unity's Input with whatever key that instance currently binds. Bindings change one at a
 * time or are reset to defaults, and each change raises onBindingsChanged. They are saved with
 * ToJson and restored with LoadInputManager, which puts the loaded object into Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

public class InputManager {
    /// <summary>
    /// Indexed by a GameKey cast to int. It is serialized so that JsonUtility writes and reads it
    /// in ToJson and LoadInputManager.
    /// </summary>
    [SerializeField]
    private KeyCode[] currentBindings;

    /// <summary>
    /// Raised by SetKeyBinding and ResetToDefaults. LoadInputManager puts a different object into
    /// Instance without raising it.
    /// </summary>
    public Action onBindingsChanged;

    /// <summary>
    /// Starts with default bindings, so queries work before any load.
    /// </summary>
    public static InputManager Instance { get; set; } = new InputManager();

    private InputManager() {
        currentBindings = GetDefaultBindings();
    }

    /// <summary>
    /// Builds a fresh array on each call, sized by the count of GameKey names. Strafe and
    /// GrowthUngrow both default to LeftShift.
    /// </summary>
    public static KeyCode[] GetDefaultBindings() {
        KeyCode[] bindings = new KeyCode[Enum.GetNames(typeof(GameKey)).Length];
        bindings[(int)GameKey.Up] = KeyCode.W;
        bindings[(int)GameKey.Down] = KeyCode.S;
        bindings[(int)GameKey.Left] = KeyCode.A;
        bindings[(int)GameKey.Right] = KeyCode.D;
        bindings[(int)GameKey.GrowthToggle] = KeyCode.Space;
        bindings[(int)GameKey.Strafe] = KeyCode.LeftShift;
        bindings[(int)GameKey.GrowthStructureZooids] = KeyCode.Alpha1;
        bindings[(int)GameKey.GrowthMovementZooids] = KeyCode.Alpha2;
        bindings[(int)GameKey.GrowthCombatZooids] = KeyCode.Alpha3;
        bindings[(int)GameKey.GrowthUtilityZooids] = KeyCode.Alpha4;
        bindings[(int)GameKey.GrowthPickZooidToGrow] = KeyCode.Q;
        bindings[(int)GameKey.GrowthUngrow] = KeyCode.LeftShift;
        bindings[(int)GameKey.Confirm] = KeyCode.Return;
        return bindings;
    }

    /// <summary>
    /// Three fixed groups: movement and confirm keys, growth-mode controls, and the four zooid-type
    /// selectors.
    /// </summary>
    public static GameKey[][] GetGameKeyGroups() {
        List<GameKey[]> groups = new List<GameKey[]>();
        groups.Add(new GameKey[]{GameKey.Up, GameKey.Down, GameKey.Left, GameKey.Right,
            GameKey.Strafe, GameKey.Confirm});
        groups.Add(new GameKey[]{GameKey.GrowthToggle, GameKey.GrowthPickZooidToGrow,
            GameKey.GrowthUngrow});
        groups.Add(new GameKey[]{GameKey.GrowthStructureZooids, GameKey.GrowthMovementZooids,
            GameKey.GrowthCombatZooids, GameKey.GrowthUtilityZooids});
        return groups.ToArray();
    }

    /// <summary>
    /// Keys without a custom label fall back to the enum name with a space before each inner
    /// capital, via StringBeautifier.
    /// </summary>
    public static string GetGameKeyName(GameKey key) {
        switch (key) {
            case GameKey.GrowthPickZooidToGrow: return "Grown Zooid Pipette";
            case GameKey.GrowthCombatZooids: return "Select Combat Zooid To Grow";
            case GameKey.GrowthMovementZooids: return "Select Movement Zooid To Grow";
            case GameKey.GrowthStructureZooids: return "Select Structure Zooid To Grow";
            case GameKey.GrowthUtilityZooids: return "Select Utility Zooid To Grow";
            case GameKey.GrowthToggle: return "Toggle Growth Mode";
            case GameKey.GrowthUngrow: return "Ungrow Zooid";
            default: return StringBeautifier.SpaceCapitalLetters(key.ToString());
        }
    }

    public KeyCode GetBoundKey(GameKey target) {
        return currentBindings[(int)target];
    }

    public void SetKeyBinding(GameKey target, KeyCode value) {
        currentBindings[(int)target] = value;
        onBindingsChanged?.Invoke();
    }

    public void ResetToDefaults() {
        currentBindings = GetDefaultBindings();
        onBindingsChanged?.Invoke();
    }

    /// <summary>
    /// If parsing throws or gives null, a fresh default instance is installed and returned instead.
    /// </summary>
    public static InputManager LoadInputManager(string json) {
        InputManager loadedInput;
        try {
            loadedInput = JsonUtility.FromJson<InputManager>(json);
            if (loadedInput == null) {
                throw new Exception("Failed to load input manager from json");
            }
        } catch {
            Instance = new InputManager();
            return Instance;
        }
        // resize the list of inputs if there are new ones
        KeyCode[] defaults = InputManager.GetDefaultBindings();
        KeyCode[] loaded = loadedInput.currentBindings;
        // If the save has fewer entries than there are keys, the saved entries are copied over the
        // front of the defaults. For example, 11 saved and 13 defaults keep indices 0 to 10 from
        // the save and leave 11 and 12 at default. A saved array of equal or greater length is
        // kept as it is.
        if (defaults.Length > loaded.Length) {
            for (int i = 0; i < loaded.Length; i++) {
                defaults[i] = loaded[i];
            }
            loadedInput.currentBindings = defaults;
        }
        Instance = loadedInput;
        return loadedInput;
    }

    public string ToJson() {
        return JsonUtility.ToJson(this, true);
    }

    public static bool GetKeyDown(GameKey target) {
        return Input.GetKeyDown(Instance.GetBoundKey(target));
    }

    public static bool GetKeyUp(GameKey target) {
        return Input.GetKeyUp(Instance.GetBoundKey(target));
    }

    public static bool GetKey(GameKey target) {
        return Input.GetKey(Instance.GetBoundKey(target));
    }

    public static float GetHorizontalAxis() {
        return GetAxis(GameKey.Right, GameKey.Left);
    }

    public static float GetVerticalAxis() {
        return GetAxis(GameKey.Up, GameKey.Down);
    }

    /// <summary>
    /// Yields only 1, -1 or 0. The positive key wins when both are held, so holding Right and Left
    /// gives 1.
    /// </summary>
    public static float GetAxis(GameKey positive, GameKey negative) {
        return GetKey(positive) ? 1 : GetKey(negative) ? -1 : 0;
    }
}
