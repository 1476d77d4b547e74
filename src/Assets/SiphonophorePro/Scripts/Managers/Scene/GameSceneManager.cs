/*
 * Static scene controller for a run. The static constructor loads the GameScenes resource,
 * flattens every area path into areaScenes, records the first area that is already open and
 * collects the gameplay scene paths. Starting gameplay loads the first gameplay scene alone, adds
 * the rest, then adds one area. The current indices identify the open area and are -1 when there
 * is none. LoadNextAreaScene unloads the current area, loads the next one and saves. When the
 * scene named Main loads, it becomes active and GameSetup receives the PlayerSetup stored by
 * NextSceneOrStartGame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameSceneManager
{
    private const string gameplayScenesPath = "Scenes/Gameplay";
    private const string mainGameplaySceneName = "Main.unity";
    private const string gameplayExitScene = "Assets/Scenes/MainMenu.unity";

    /// <summary>
    /// Gameplay scenes that are stable across the game.
    /// Main scene + whatever is in Managers and SystemsLoader
    /// </summary>
    private static List<string> gameplayScenes = new List<string>();

    public static GameScenes gameScenes;

    private static List<string> areaScenes = new List<string>();
    /// <summary>
    /// -1 in all three indices means no area is loaded; LoadArea sets them and
    /// UnloadLoadedAreaScene resets them.
    /// </summary>
    private static int currentEnvironmentIndex = -1;
    private static int currentLevelIndex = -1;
    private static int currentAreaSceneIndex = -1;

    /// <summary>
    /// Stored by NextSceneOrStartGame and handed to GameSetup when Main finishes loading; it may be
    /// null.
    /// </summary>
    private static PlayerSetup playerSetup;

    /// <summary>
    /// Any area scene is currently loaded.
    /// </summary>
    public static bool IsAreaSceneLoaded { get; private set; }

    /// <summary>
    /// All gameplay scenes are loaded.
    /// </summary>
    public static bool AreGameplayScenesLoaded { get; private set; }

    /// <summary>
    /// Invoked when an area scene has been unloaded.
    /// </summary>
    public static event Action onAreaUnloaded;

    /// <summary>
    /// Invoked when an area scene has been loaded.
    /// </summary>
    public static event Action<int, int, int> onAreaLoaded;

    public static List<string> AreaScenes => areaScenes;

    /// <summary>
    /// Valid only while an area is loaded, because the -1 indices make the array access throw.
    /// </summary>
    public static SceneField CurrentArea => gameScenes.environments[currentEnvironmentIndex].levels[currentLevelIndex].areas[currentAreaSceneIndex];

    public static int CurrentEnvironmentIndex => currentEnvironmentIndex;
    public static int CurrentAreaIndex => currentAreaSceneIndex;

    /// <summary>
    /// Zero-based count across environments, using only level 0's area count for each earlier
    /// environment. Example: earlier environment with 3 areas, now at environment 1, area 2, gives
    /// 2 + 3 = 5. The current level index is ignored.
    /// </summary>
    public static int CurrentLevelNumber
    {
        get
        {
            int number = CurrentAreaIndex;
            int numberOfPreviousEnvironments = CurrentEnvironmentIndex;
            for (int i = 0; i < numberOfPreviousEnvironments; i++)
            {
                number += gameScenes.environments[i].levels[0].areas.Length;
            }

            return number;
        }
    }

    /// <summary>
    /// Runs on first access to the class, so the sceneLoaded handler is registered exactly once.
    /// The GameScenes asset must be loadable from Resources.
    /// </summary>
    static GameSceneManager()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        gameScenes = Resources.Load<GameScenes>("GameScenes");

        for (int environmentIndex = 0; environmentIndex < gameScenes.environments.Length; environmentIndex++)
        {
            GameScenes.Environment environment = gameScenes.environments[environmentIndex];
            for (int levelIndex = 0; levelIndex < environment.levels.Length; levelIndex++)
            {
                GameScenes.Level level = environment.levels[levelIndex];
                for (int areaIndex = 0; areaIndex < level.areas.Length; areaIndex++)
                {
                    SceneField area = level.areas[areaIndex];

                    // Paths are stored in environment, level, area order, and duplicates are kept.
                    areaScenes.Add(area);

                    // Only the first area found already open sets the current indices.
                    if (!IsAreaSceneLoaded)
                    {
                        if (SceneManager.GetSceneByPath(area).IsValid())
                        {
                            currentEnvironmentIndex = environmentIndex;
                            currentLevelIndex = levelIndex;
                            currentAreaSceneIndex = areaIndex;
                            IsAreaSceneLoaded = true;
                        }
                    }
                }
            }
        }

        foreach (SceneField gameplayScene in gameScenes.gameplayScenes)
        {
            gameplayScenes.Add(gameplayScene);
        }
    }

    /// <summary>
    /// Exact string match against the stored gameplay scene paths.
    /// </summary>
    public static bool IsGameplayScene(string path)
    {
        return gameplayScenes.Contains(path);
    }

    public static bool IsAreaScene(string path)
    {
        return areaScenes.Contains(path);
    }

    /// <summary>
    /// Adds only the gameplay scenes that GetSceneByPath does not already report as valid.
    /// </summary>
    public static void EnsureGameplayScenesAreLoaded()
    {
        foreach (string scene in gameplayScenes)
        {
            if (!SceneManager.GetSceneByPath(scene).IsValid())
            {
                SceneManager.LoadScene(scene, LoadSceneMode.Additive);
            }
        }

        AreGameplayScenesLoaded = true;
    }

    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Matched by scene name, not path. Making Main active makes it the target scene for
        // objects created afterwards.
        if (scene.name == "Main")
        {
            SceneManager.SetActiveScene(scene);
            GameSetup setup = GameObject.FindObjectOfType<GameSetup>();
            if (setup != null)
            {
                setup.Initialize(playerSetup);
            }
        }
    }

    public static void LoadArea(int environmentIndex, int levelIndex, int areaIndex)
    {
        // Negative indices are only logged and rejected; indices past the array ends throw on the
        // next line.
        if (environmentIndex < 0 || levelIndex < 0 || areaIndex < 0)
        {
            Debug.LogError(
                $"Loading with bad scene indices: environmentIndex={environmentIndex} levelIndex={levelIndex} areaIndex={areaIndex}"
            );
            return;
        }

        SceneField area = gameScenes.environments[environmentIndex].levels[levelIndex].areas[areaIndex];

        // Only one area may be open; callers must unload first, as LoadNextAreaScene does.
        if (IsAreaSceneLoaded)
        {
            SceneField loadedArea = CurrentArea;
            Debug.LogErrorFormat("Area scene '{0}' is loaded. Can't load '{1}'", loadedArea, area);
            return;
        }

        currentEnvironmentIndex = environmentIndex;
        currentLevelIndex = levelIndex;
        currentAreaSceneIndex = areaIndex;

        // Additive, so the gameplay scenes stay loaded alongside the area.
        SceneManager.LoadScene(area, LoadSceneMode.Additive);
        Debug.LogFormat("Area '{0}' loaded.", area);

        IsAreaSceneLoaded = true;
        onAreaLoaded?.Invoke(environmentIndex, levelIndex, areaIndex);
    }

    public static void UnloadLoadedAreaScene()
    {
        if (!IsAreaSceneLoaded)
        {
            Debug.LogWarning("Can't unload area scene - no area scene is currently loaded");
            return;
        }

        SceneField area = CurrentArea;
        Debug.LogFormat("Unloading area '{0}'", area);
        // Unloading is asynchronous, but the indices and flag are reset immediately and listeners
        // are notified before it completes.
        SceneManager.UnloadSceneAsync(area);

        currentEnvironmentIndex = -1;
        currentLevelIndex = -1;
        currentAreaSceneIndex = -1;
        IsAreaSceneLoaded = false;

        onAreaUnloaded?.Invoke();

        // Every area exit also clears pooled objects and forces a garbage collection.
        Poolable.CleanupPoolablesOnLevelEnd();
        GC.Collect();
    }

    public static void NextSceneOrStartGame(PlayerSetup playerSetup = null)
    {
        if (IsAreaSceneLoaded)
        {
            Debug.LogWarning("Starting game while gameplay scene is already loaded");
        }

        GameSceneManager.playerSetup = playerSetup;

        Scene currentScene = SceneManager.GetActiveScene();
        // Steps through the build list by index until the next scene is a gameplay scene, then
        // switches to the full gameplay load.
        int nextBuildIndex = currentScene.buildIndex + 1;
        string nextScenePath = SceneUtility.GetScenePathByBuildIndex(nextBuildIndex);
        if (IsGameplayScene(nextScenePath))
        {
            // Reached Main - time to set up the rest of the gameplay scenes and start the game
            LoadGameplay();
        }
        else
        {
            // Not Main yet - only load the next scene.
            SceneManager.LoadScene(nextBuildIndex);
        }
    }

    public static void LoadGameplay()
    {
        GameScenes.Environment[] environments = gameScenes.environments;
        int environmentIndex = 0;
        GameScenes.Level[] levels = environments[environmentIndex].levels;
        // The integer Random.Range excludes the upper bound, so the level is 0..Length-1; a new
        // run always starts in environment 0, area 0.
        int levelIndex = UnityEngine.Random.Range(0, levels.Length);
        LoadGameplay(environmentIndex, levelIndex, 0);
        AreGameplayScenesLoaded = true;
    }

    public static void LoadGameplay(int environmentIndex, int levelIndex, int areaIndex)
    {
        // Single mode replaces every open scene, so this must run before the additive loads. It
        // requires at least one gameplay scene.
        SceneManager.LoadScene(gameplayScenes[0]);
        EnsureGameplayScenesAreLoaded();
        LoadArea(environmentIndex, levelIndex, areaIndex);
    }

    public static void ExitGameplay(bool showHeadSelection = false)
    {
        // Warns and continues if no area is open; the main menu is then loaded in single mode,
        // replacing the gameplay scenes.
        UnloadLoadedAreaScene();
        SceneManager.LoadScene(gameplayExitScene);
        MainMenuUI.showHeadSelection = showHeadSelection;
        AreGameplayScenesLoaded = false;
    }

    public static void LoadNextAreaScene()
    {
        if (MainSiphonophore.Instance != null)
        {
            LevelEndAnalytics.OnLevelEnd(MainSiphonophore.Instance);
        }
        
        // With no area open, this gives environment 0, level 0 and area -1 + 1 = 0. Example: in a
        // 3-area level at area 2, areaIndex becomes 3, which moves to the next environment (or
        // back to 0 after the last), picks a random level variant and restarts at area 0.
        int envIndex = Mathf.Max(0, currentEnvironmentIndex);
        int levelIndex = Mathf.Max(0, currentLevelIndex);
        int areaIndex = currentAreaSceneIndex + 1;
        GameScenes.Environment[] environments = gameScenes.environments;

        if (IsAreaSceneLoaded)
        {
            GameScenes.Level currentLevel = environments[envIndex].levels[levelIndex];
            // Advance to next level - unload current
            if (areaIndex >= currentLevel.areas.Length)
            {
                // Reached the end of the current Environment - advance to next
                envIndex++;

                // If last environment reached - start from the first again
                if (envIndex >= environments.Length)
                {
                    Debug.Log("End of environments reached. Looping around");
                    envIndex = 0;
                }

                levelIndex = UnityEngine.Random.Range(0, environments[envIndex].levels.Length);
                Debug.LogFormat("Entering environment: {0}, Level variant: {1}", envIndex, levelIndex);
                
                // Reset area index
                areaIndex = 0;
            }

            // Must happen before LoadArea, which refuses while an area is still flagged as loaded.
            UnloadLoadedAreaScene();
        }

        LoadArea(envIndex, levelIndex, areaIndex);
        // Progress and the save are written after the new area has been requested.
        if (ProgressManager.Instance != null)
        {
            ProgressManager.Instance.UpdatePreviousLevelProgress();
        }
        GameSave.SaveGame();
    }

    /// <summary>
    /// Returns { -1, -1, -1 } when no area is loaded.
    /// </summary>
    public static int[] GetLoadedSceneIndices()
    {
        return new int[] { currentEnvironmentIndex, currentLevelIndex, currentAreaSceneIndex }; 
    }
}
