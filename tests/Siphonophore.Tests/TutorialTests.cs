/*
 * Plays a first run's tutorial area step by step, reading the Current Task text and closing each
 * dialog by its title, then takes the dive that ends it and turns saving back on. Other tests turn
 * the tutorial off in the options, skip it while the player is held back, check the spots' texts
 * and highlights, and use the P+Tab reset. Index 2 of the loaded scene indices tells the area, 0
 * for the tutorial and 1 for The Shallows, as the asserts show.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SiphoTests
{
    // The tutorial area of a first run, its dialogs and spots, its skip, and the presentation reset.
    public class TutorialTests : GameTest
    {
        private static string MouseOver(Vector3 world)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            // Play's mouse command takes screen coordinates, so world points are converted first;
            // InvariantCulture keeps the decimal point.
            return string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", screen.x, screen.y);
        }

        /// <summary>
        /// Single throws unless exactly one Text is named Current Task.
        /// </summary>
        private static string Task() => Object.FindObjectsOfType<UnityEngine.UI.Text>().Single(t => t.name == "Current Task").text;

        // Closes the open dialog with its title, leaving the next queued one (or none) on screen.
        private static void Close(string title)
        {
            // The title is checked before the click and after it, so the click is shown to have
            // closed that dialog.
            Assert.Contains(title, Look());
            Play("click Close\nframes 2");
            Assert.DoesNotContain(title, Look());
        }

        [Fact]
        public void TutorialTeachesGrowthStepByStepAndTheDiveEndsItForGood()
        {
            // Starting with true puts the run in the tutorial area, as the asserts below show.
            Siphonophore player = StartRun(true);
            GameUIManager ui = GameUIManager.Instance;
            Assert.Equal(0, GameSceneManager.GetLoadedSceneIndices()[2]);
            Assert.Contains("The Tutorial", Look());
            // The skill bar and energy orb stay hidden until a combat zooid is grown, and saving
            // is off during the tutorial.
            Assert.False(ui.skillBar.activeSelf || ui.energyOrb.activeSelf);
            Assert.False(GameSave.allowSaving);
            AudioSource chime = Object.FindObjectOfType<TutorialManager>().GetComponent<AudioSource>();

            // 1. Growth mode: two dialogs, the game paused while they are open; only Structure zooids are offered.
            player.Nutrition = 13;
            Play("tap Space\nframes 60");
            Assert.Equal("Current task:\n<color=Orange>Grow a structure zooid</color>", Task());
            // Groups under the Build Panel and HUD are left out, so only the offered zooid groups
            // are compared: Structure alone.
            Assert.Equal(new[] { "Structure" }, Object.FindObjectsOfType<UnityEngine.UI.GridLayoutGroup>()
                .Select(g => g.transform.parent.name).Where(n => n != "Build Panel" && n != "HUD").Distinct());
            Close("Growth Mode");
            Close("Structure Zooids");

            // 2. A stem grown: the chime, then the ungrow lesson.
            Play("tap Alpha1\nframes 2\n" + MouseOver(player.Head.transform.position + new Vector3(1.1f, 0f, 0f)) + "\nframes 3\ntap Mouse0\nframes 3");
            Assert.Equal(2, player.zooids.Count);
            Assert.True(chime.isPlaying);
            Play("frames 30");
            Assert.Equal("Current task:\n<color=Orange>Ungrow a zooid by right-clicking</color>", Task());
            Close("Ungrowing");

            // 3. It ungrown: every kind of zooid now, and the combat lesson.
            Play(MouseOver(player.zooids[1].transform.position) + "\nframes 2\ntap Mouse1\nframes 40");
            Assert.Single(player.zooids);
            Assert.Equal("Current task:\n<color=Orange>Grow a combat zooid</color>", Task());
            Close("Combat Zooids");
            // The Utility group is offered now as well.
            Assert.Contains("Utility", Look());

            // 4. A claw grown: the skill bar and the energy orb come back.
            Play("tap Alpha3\nframes 2\n" + MouseOver(player.Head.transform.position + new Vector3(1.1f, 0f, 0f)) + "\nframes 3\ntap Mouse0\nframes 40");
            Assert.Contains(player.zooids, z => z.zooidType == ZooidType.Combat);
            Assert.True(ui.skillBar.activeSelf && ui.energyOrb.activeSelf);
            Assert.Equal("Current task:\n<color=Orange>Leave growth mode and activate a skill</color>", Task());
            Close("Using your zooids");
            Close("Keys");

            // 5. A skill used out of growth mode (once there is energy for it): the last dialog pauses the game until
            // it is closed.
            Play("tap Space\nframes 150\nmouse 960 900\nhold Mouse0\nframes 3\nrelease Mouse0\nframes 60");
            Assert.Equal("Current task:\n<color=Orange>Reach the end of the level</color>", Task());
            // The time scale is 0 while the last dialog is open and back to 1 once it is closed.
            Assert.Equal(0f, Time.timeScale);
            Close("Skill Slots");
            Play("frames 40");
            Assert.Equal(1f, Time.timeScale);

            // The dive: the tutorial is off for good, saving is back on and the next area is saved.
            player.TeleportTo(Object.FindObjectOfType<WhirlpoolTeleport>().transform.position);
            Play("frames 2\nhold Return\nframes 20\nrelease Return\nframes 240");
            Assert.Equal(1, GameSceneManager.GetLoadedSceneIndices()[2]);
            Assert.Contains("The Shallows", Look());
            Assert.True(GameSave.allowSaving);
            // The dive wrote dat1.sav now that saving is allowed.
            Assert.True(File.Exists(Path.Combine(dataPath, "dat1.sav")));
            Restart();
            // After Restart the tutorial setting still reads off, so it was stored.
            Assert.False(GlobalSavedSettings.PlayTutorial);
        }
        [Fact]
        public void TurnedOffInTheOptionsTheTutorialAreaIsSkippedForItsNutrition()
        {
            Boot();
            Play("frames 3\nclick OPTIONS\nframes 1");
            // The options menu shows the toggle as a checkbox in its text.
            Assert.Contains("[x] [Play Tutorial]", Look());
            Play("click Play Tutorial\nframes 1");
            Assert.Contains("[ ] [Play Tutorial]", Look());
            // The static settings field is set to null, and PlayTutorial still reads false.
            SetStatic(typeof(GlobalSavedSettings), "settings", null);
            Assert.False(GlobalSavedSettings.PlayTutorial);

            Play("click Back\nframes 1");
            Assert.DoesNotContain("Play Tutorial", Look());
            SetStatic(typeof(GameSceneManager), "<IsAreaSceneLoaded>k__BackingField", false);
            // The 240 frames after the head is confirmed let the area load.
            Play("click NEW GAME\nframes 2\ntap Return\nframes 240");
            Assert.Equal(1, GameSceneManager.GetLoadedSceneIndices()[2]);
            Assert.Contains("The Shallows", Look());
            // Skipping the tutorial credits 5 collected nutrition.
            Assert.Equal(5, MainSiphonophore.Instance.Statistics.NutritionCollected);
            Assert.Empty(Object.FindObjectsOfType<TutorialManager>());
        }

        [Fact]
        public void ASkippedTutorialWaitsForThePlayerBeforeItsNutritionAndTheNextArea()
        {
            Siphonophore player = StartRun();
            int level = GameSceneManager.GetLoadedSceneIndices()[1];
            // The area is reloaded while the colony's MainSiphonophore is disabled for 30 frames.
            // Only once it is enabled again does the run move on to area 1, crediting 10
            // nutrition.
            GameSceneManager.UnloadLoadedAreaScene();
            player.GetComponent<MainSiphonophore>().enabled = false;
            GameSceneManager.LoadArea(0, level, 0);
            Play("frames 30");
            player.GetComponent<MainSiphonophore>().enabled = true;
            Play("frames 240");
            Assert.Equal(1, GameSceneManager.GetLoadedSceneIndices()[2]);
            Assert.Equal(10, player.Statistics.NutritionCollected);
        }

        // A spot's text shows while the player's centre is inside it; the highlight spots mark every piece of food
        // or every obstacle meanwhile.
        [Fact]
        public void SpotsShowTheirTextAndHighlightsOnlyWhileThePlayerIsInside()
        {
            Siphonophore player = StartRun(true);
            Assert.Contains("Swim with W A S D", Look());
            int food = Object.FindObjectsOfType<Consumable>().Length;

            // Inside the food spot, whose text replaces the swimming hint.
            player.TeleportTo(new Vector2(4f, 14f));
            Play("frames 30");
            Assert.DoesNotContain("Swim with W A S D", Look());
            Assert.Contains("Swim into the highlighted food", Look());
            // One highlight for each consumable counted before the move.
            Assert.Equal(food, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Highlight(Clone)"));

            // Inside the obstacle spot: a single highlight on the obstacle.
            player.TeleportTo(new Vector2(0f, 38f));
            Play("frames 60");
            Assert.DoesNotContain("Swim into the highlighted food", Look());
            GameObject highlight = Object.FindObjectsOfType<Transform>().Single(t => t.name == "Highlight(Clone)").gameObject;
            Assert.Equal((Vector2)Object.FindObjectOfType<DestructibleObstacle>().transform.position, (Vector2)highlight.transform.position);

            // Outside both spots, no highlight or obstacle text remains.
            player.TeleportTo(new Vector2(20f, 38f));
            Play("frames 60");
            Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "Highlight(Clone)");
            Assert.DoesNotContain("Ram the highlighted obstacle", Look());
        }

        [Fact]
        public void HoldingPAndTabResetsTheGameForTheNextPlayer()
        {
            StartRun();
            // Set away from the default so that the reset can be seen to restore it.
            PlayerControls.ControlType = PlayerControls.MovementControlType.Tank;
            // Entering and leaving build mode writes dat1.sav.
            Play("tap Space\nframes 40\ntap Space\nframes 40");
            Assert.True(File.Exists(Path.Combine(dataPath, "dat1.sav")));

            // Tapping Tab while P is held triggers the reset.
            Play("hold P\ntap Tab\nframes 1\nrelease P\nframes 3");

            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.False(File.Exists(Path.Combine(dataPath, "dat1.sav")));
            // The reset goes back to the main menu, deletes the save and restores
            // TwinStickAbsolute; CONTINUE is no longer offered.
            Assert.Equal(PlayerControls.MovementControlType.TwinStickAbsolute, PlayerControls.ControlType);
            Assert.DoesNotContain("[CONTINUE]", Look());
            Restart();
            // After Restart the tutorial is on again for the next player.
            Assert.True(GlobalSavedSettings.PlayTutorial);
        }
    }
}
