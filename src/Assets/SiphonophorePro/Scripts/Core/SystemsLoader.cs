/*
 * At startup, builds the InputManager from the saved settings once and writes its bindings back to
 * settings as JSON whenever they change.
 */
using UnityEngine;

public class SystemsLoader
{
    private static bool loaded = false;

    [RuntimeInitializeOnLoadMethod]
    private static void LoadEverything()
    {
        // The static flag keeps repeated invocations from loading a second manager.
        if (!loaded)
        {
            LoadInputManager();
            loaded = true;
        }
    }

    private static void LoadInputManager()
    {
        InputManager manager = InputManager.LoadInputManager(GlobalSavedSettings.InputManager);
        manager.onBindingsChanged += () =>
        {
            GlobalSavedSettings.InputManager = manager.ToJson();
        };
    }
}
