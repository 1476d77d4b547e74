/*
 * Checks the options pages. A setting changed on each page must survive a restart and be applied
 * at once, and a rebind made from the pause menu must work in play and then reset to the defaults.
 * The follow-mouse camera mode must keep the camera on the colony. SliderLabelled finds a slider
 * by the trimmed text of its first child Text, which is how the Music and Gameplay UI Scale
 * sliders are reached.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

namespace SiphoTests
{
    // The options pages from the main menu and the pause menu, kept over a restart of the game.
    public class OptionsTests : GameTest
    {
        /// <summary>
        /// Single throws unless exactly one slider in the scene carries the label, so each label
        /// must be unique among the sliders.
        /// </summary>
        private static Slider SliderLabelled(string label) =>
            Object.FindObjectsOfType<Slider>().Single(s => s.GetComponentsInChildren<Text>()[0].text.Trim() == label);

        [Fact]
        public void AnOptionOfEachPageIsKeptOverARestartAndApplied()
        {
            Boot();
            // Movement Type is clicked once, and TwinStickRelative is what must be read back after
            // the restart.
            Play("frames 3\nclick OPTIONS\nclick Gameplay\nclick Movement Type\nclick Back\nclick Audio");
            SliderLabelled("Music").value = 0.5f;
            // This is the expected mixer level for a slider value of 0.5, which the test offsets
            // to 0.51: log10(0.51) × 40 ≈ -0.292 × 40 ≈ -11.70 dB.
            float musicDb = Mathf.Log10(0.51f) * 40f;
            // Bloom and Window Mode are each clicked once, which should leave bloom off and the
            // window mode Windowed.
            Play("click Back\nclick Graphics\nclick Bloom\nclick Window Mode");
            PostProcessingProfile profile = Camera.main.GetComponent<PostProcessingBehaviour>().profile;
            Assert.False(profile.bloom.enabled);

            // A new start of the game loads the assets afresh: the mixer at 0 dB, the profile's bloom on.
            GameParameters.Instance.audioMixer.SetFloat("MusicVolume", 0f);
            profile.bloom.enabled = true;
            Restart();
            Boot();
            Play("frames 3");

            // The mixer and the profile were reset by hand before the restart, so each value below
            // can only come from the saved settings.
            Assert.Equal(PlayerControls.MovementControlType.TwinStickRelative, PlayerControls.ControlType);
            Assert.True(GameParameters.Instance.audioMixer.GetFloat("MusicVolume", out float db));
            Assert.Equal(musicDb, db, 3);
            Assert.False(profile.bloom.enabled);
            Assert.False(Screen.fullScreen);
            Play("click OPTIONS\nclick Graphics");
            Assert.Contains("[Bloom] < Off >", Look());
            Assert.Contains("[Window Mode] < Windowed >", Look());

            // The hint over head selection: E cycles the movement type on from the kept one.
            Play("click Back\nclick Back\nclick NEW GAME\nframes 2\ntap E\nframes 1");
            // One tap of E steps from the kept TwinStickRelative to AutoTurn, and the hint text
            // shows the new name.
            Assert.Equal(PlayerControls.MovementControlType.AutoTurn, PlayerControls.ControlType);
            Assert.Contains("Current movement type: / <color=orange>Auto Turn</color>", Look());
        }

        [Fact]
        public void ARebindFromThePauseMenuDrivesTheColonyAndResetRestoresTheDefaults()
        {
            Siphonophore player = StartRun();
            Play("tap Escape\nframes 40\nclick OPTIONS\nclick Graphics");
            // The slider value is set directly. Every ScaleControlUI canvas takes the new factor,
            // and the in-game HUD's canvas is among them.
            SliderLabelled("Gameplay UI Scale").value = 1.5f;
            Assert.All(Object.FindObjectsOfType<ScaleControlUI>(), s => Assert.Equal(1.5f, s.GetComponent<CanvasScaler>().scaleFactor));
            Assert.Contains(Object.FindObjectsOfType<ScaleControlUI>(), s => s.GetComponent<GameUIManager>() != null);

            // Escape cancels a rebind and leaves the page open; the next key pressed is taken.
            Play("click Back\nclick Gameplay\nclick Up\ntap Escape\nframes 2");
            Assert.Equal(KeyCode.W, InputManager.Instance.GetBoundKey(GameKey.Up));
            Assert.Contains("[Up] [ W ]", Look());
            Play("click Up\ntap I\nframes 2");
            Assert.Contains("[Up] [ I ]", Look());
            // The saved file is expected to hold 105, the numeric key code of I, which shows the
            // rebind was written.
            Assert.Contains("105", File.ReadAllText(Path.Combine(dataPath, "globalSettings")));

            // Three Escapes back out of the Gameplay page, the options page and the pause menu.
            // The 60 frames let play resume before the starting position is taken.
            Play("tap Escape\nframes 2\ntap Escape\nframes 2\ntap Escape\nframes 60");
            Vector2 start = player.CenterOfMass;
            Play("hold I\nframes 120\nrelease I");
            Assert.True(player.CenterOfMass.y - start.y > 1f);

            Play("tap Escape\nframes 40\nclick OPTIONS\nclick Gameplay\nclick Reset to defaults");
            Assert.Contains("[Up] [ W ]", Look());
            // Reset restores every key, not only Up. GrowthToggle is checked at Space.
            Assert.Equal(KeyCode.Space, InputManager.Instance.GetBoundKey(GameKey.GrowthToggle));
            // After the reset the file is expected to hold 119, the numeric key code of W.
            Assert.Contains("119", File.ReadAllText(Path.Combine(dataPath, "globalSettings")));
            Play("tap Escape\nframes 2\ntap Escape\nframes 2\ntap Escape\nframes 2");
            // Backing out the same way after the reset must leave the controls enabled.
            Assert.True(PlayerControls.ControlsEnabled);
        }

        [Fact]
        public void FollowMouseKeepsTheCameraOnTheColonyWhileTheMouseIsCentred()
        {
            Siphonophore player = StartRun();
            try
            {
                Play("tap Escape\nframes 40\nclick OPTIONS\nclick Gameplay\nclick Camera Offset Method\ntap Escape\nframes 2\ntap Escape\nframes 2\ntap Escape\nframes 2");
                Assert.Equal(CameraFollow.Settings.ViewOffsetMethodType.Follow_Mouse, CameraFollow.Settings.ViewOffsetMethod);
                // 960, 540 is the centre of a 1920 by 1080 screen, so the mouse adds no offset and
                // the camera should stay within one unit of the colony.
                Play("mouse 960 540\nframes 180");
                Assert.InRange(Camera.main.transform.position.x - player.CenterOfMass.x, -1f, 1f);
            }
            finally
            {
                // The view offset method is a static setting, so it is put back here or it would
                // carry into later tests.
                CameraFollow.Settings.ViewOffsetMethod = CameraFollow.Settings.ViewOffsetMethodType.Follow_Velocity;
            }
        }
    }
}
