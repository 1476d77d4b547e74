using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Siphonophore.Tests
{
    // Each test gets its own persistentDataPath, and the game's static state as a fresh start has it.
    public abstract class GameTest : IDisposable
    {
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "sipho-test-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Directory.CreateDirectory(dataPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
            Restart();
        }

        // What a new start of the game clears: the statics its classes load once.
        protected static void Restart()
        {
            SetStatic(typeof(GlobalSavedSettings), "settings", null);
            SetStatic(typeof(SystemsLoader), "loaded", false);
            SetStatic(typeof(LongtermProgress), "currentProgression", null);
            SetStatic(typeof(MenuUI), "menuStack", new Stack<MenuUI>());
            GameSave.currentSave = null;
        }

        // Boots the game as the player does, into the main menu.
        protected static void Boot()
        {
            PlayerLoop.Boot(typeof(MainMenuUI).Assembly);
        }

        // Plays player commands (one a line) and returns what the player printed.
        protected static string Play(string commands)
        {
            StringWriter output = new StringWriter();
            foreach (string line in commands.Split('\n')) UnityPlayer.Player.Execute(line.Trim(), output);
            return output.ToString();
        }

        protected static string Look() => UnityPlayer.Player.Look();

        protected static void SetStatic(Type type, string field, object value)
        {
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
        }

        // The engine runs [RuntimeInitializeOnLoadMethod] methods at start-up.
        protected static void RunStartupMethods()
        {
            typeof(SystemsLoader).GetMethod("LoadEverything", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            Directory.Delete(dataPath, true);
        }
    }
}
