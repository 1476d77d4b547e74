/*
 * Checks that key bindings persist through the globalSettings file. A rebind writes the file, and
 * a restart reads it back. An older bindings array fills the keys it lacks with their defaults,
 * and unreadable bindings text leaves every checked key at its default. Each test calls
 * RunStartupMethods before it reads InputManager.Instance.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace SiphoTests
{
    public class KeyBindingTests : GameTest
    {
        [Fact]
        public void RebindingIsSavedAndReadBackAtTheNextStart()
        {
            RunStartupMethods();
            Assert.Equal(KeyCode.W, InputManager.Instance.GetBoundKey(GameKey.Up));
            Assert.Equal(KeyCode.Return, InputManager.Instance.GetBoundKey(GameKey.Confirm));

            // Setting one binding should write globalSettings at once, with no separate save call.
            InputManager.Instance.SetKeyBinding(GameKey.Up, KeyCode.I);
            Assert.True(File.Exists(Path.Combine(dataPath, "globalSettings")));

            Restart();
            RunStartupMethods();
            Assert.Equal(KeyCode.I, InputManager.Instance.GetBoundKey(GameKey.Up));
            // Down was never rebound, so after the reload it still has its default.
            Assert.Equal(KeyCode.S, InputManager.Instance.GetBoundKey(GameKey.Down));
        }

        [Fact]
        public void BindingsSavedBeforeNewKeysExistedKeepTheirValuesAndGainTheDefaults()
        {
            // The bindings JSON sits as an escaped string inside the settings JSON. Its array
            // holds only two key codes, and the asserts read them as UpArrow and S.
            string oldBindings = "{\\\"currentBindings\\\":[273,115]}";
            File.WriteAllText(Path.Combine(dataPath, "globalSettings"), "{\"playTutorial\":false,\"inputManager\":\"" + oldBindings + "\"}");

            RunStartupMethods();

            Assert.Equal(KeyCode.UpArrow, InputManager.Instance.GetBoundKey(GameKey.Up));
            Assert.Equal(KeyCode.S, InputManager.Instance.GetBoundKey(GameKey.Down));
            // Confirm lies past the two saved entries, so it takes its default.
            Assert.Equal(KeyCode.Return, InputManager.Instance.GetBoundKey(GameKey.Confirm));
            // The other field of the same file is still read, even though the bindings in it are
            // short.
            Assert.False(GlobalSavedSettings.PlayTutorial);
        }

        [Fact]
        public void UnreadableSavedBindingsFallBackToTheDefaults()
        {
            File.WriteAllText(Path.Combine(dataPath, "globalSettings"), "{\"playTutorial\":true,\"inputManager\":\"not json\"}");

            RunStartupMethods();

            Assert.Equal(KeyCode.W, InputManager.Instance.GetBoundKey(GameKey.Up));
            Assert.Equal(KeyCode.LeftShift, InputManager.Instance.GetBoundKey(GameKey.Strafe));
        }
    }
}
