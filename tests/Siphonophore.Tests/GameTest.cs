using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SiphoTests
{
    // Each test gets its own persistentDataPath, and the game's static state as a fresh start has it.
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// A GUID per test instance keeps each test's saves apart.
        /// </summary>
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "sipho-test-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Directory.CreateDirectory(dataPath);
            // The player reads this variable as persistentDataPath.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
            PlayerLoop.Reset();
            Restart();
        }

        // What a new start of the game clears: the statics its classes load once.
        protected static void Restart()
        {
            // Fields are set by name. A renamed field makes GetField return null, and SetValue
            // then throws.
            SetStatic(typeof(GlobalSavedSettings), "settings", null);
            SetStatic(typeof(SystemsLoader), "loaded", false);
            SetStatic(typeof(LongtermProgress), "currentProgression", null);
            SetStatic(typeof(MenuUI), "menuStack", new Stack<MenuUI>());
            GameSave.currentSave = null;
            GameSave.allowSaving = true;
            SetStatic(typeof(PlayerControls), "lockers", new HashSet<UnityEngine.Object>());
            SetStatic(typeof(PlayerControls), "invalidLockers", new HashSet<UnityEngine.Object>());
            // This is the compiler's backing field name for the ActiveUIElement auto-property.
            SetStatic(typeof(BuildUIManager), "<ActiveUIElement>k__BackingField", null);
        }

        // Boots the game as the player does, into the main menu.
        protected static void Boot()
        {
            PlayerLoop.Boot(typeof(MainMenuUI).Assembly);
        }

        // A new run with the first breed's head, its area faded in; the tutorial off unless asked for. The random
        // state is fixed, as UNITY_RANDOM_SEED fixes it for the player, so an area's critters and colonies are the same
        // each time (a wandering critter at the spot where a test grows a zooid blocks it).
        protected static Siphonophore StartRun(bool playTutorial = false)
        {
            Boot();
            // Seed 2 makes every run place the same critters and colonies.
            UnityEngine.Random.InitState(2);
            GlobalSavedSettings.PlayTutorial = playTutorial;
            // No area is loaded at a new start (GameSceneManager is set up once, after the start content registers).
            SetStatic(typeof(GameSceneManager), "<IsAreaSceneLoaded>k__BackingField", false);
            // 3 frames for the menu, NEW GAME, Return, then 240 frames for the area to fade in.
            Play("frames 3\nclick NEW GAME\nframes 2\ntap Return\nframes 240");
            return MainSiphonophore.Instance;
        }

        // Plays player commands (one a line) and returns what the player printed.
        protected static string Play(string commands)
        {
            StringWriter output = new StringWriter();
            // Trim drops the indentation and any \r, so "frames 2\r" still parses. An empty line
            // is passed on as is.
            foreach (string line in commands.Split('\n')) UnityPlayer.Player.Execute(line.Trim(), output);
            return output.ToString();
        }

        protected static string Look() => UnityPlayer.Player.Look();

        // A siphonophore as a scene would hold one, grown from a head prefab.
        protected static Siphonophore Colony(string name, Vector2 position, Zooid head)
        {
            GameObject go = new GameObject(name);
            go.transform.position = position;
            // Left inactive, the object holds off its components' Awake until SetActive(true), by
            // which time stats are set.
            go.SetActive(false);
            Siphonophore siphonophore = go.AddComponent<Siphonophore>();
            siphonophore.stats = new SiphonophoreStats { zooidStats = new ZooidStats() };
            // A base of 1 leaves cost, regeneration and cooldown unscaled.
            siphonophore.stats.zooidCostEfficiency.valueBase = 1f;
            siphonophore.stats.regenerationPerNutrition.valueBase = 1f;
            siphonophore.stats.cooldownSpeed.valueBase = 1f;
            go.SetActive(true);
            siphonophore.ProvideHead(head);
            return siphonophore;
        }

        protected static void SetStatic(Type type, string field, object value)
        {
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
        }

        // The engine runs [RuntimeInitializeOnLoadMethod] methods at start-up.
        protected static void RunStartupMethods()
        {
            // LoadEverything is private and is called by name.
            typeof(SystemsLoader).GetMethod("LoadEverything", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            // The recursive delete also removes saves written during the test.
            Directory.Delete(dataPath, true);
        }
    }
}
