/*
 * Plays a starting area to full progress and checks what follows. That includes the completion
 * event and banner, whirlpools opening near the player, and Area Clear once enemies and food are
 * gone. It also covers diving to the next area with a save, progress carried over after kills,
 * cinematic mode held by two objects, and the order of areas, levels and environments. FinishArea
 * builds the state the whirlpool tests start from.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace SiphoTests
{
    // An area played to full progress, the whirlpools that open then, and the dive to the next area.
    public class ProgressAreaTests : GameTest
    {
        private static WhirlpoolTeleport[] Whirlpools() => Object.FindObjectsOfType<WhirlpoolTeleport>();

        // The loaded environment and area (the level variant is picked at random).
        private static int[] EnvironmentAndArea() => GameSceneManager.GetLoadedSceneIndices().Where((index, i) => i != 1).ToArray();

        // A run whose area is at full progress: eating raises it with the progress cue, then nutrition to spare.
        private static Siphonophore FinishArea()
        {
            Siphonophore player = StartRun();
            // Single fails unless exactly one audio source is named Progress Made.
            AudioSource cue = Object.FindObjectsOfType<AudioSource>().Single(a => a.name == "Progress Made");
            GameParameters.Instance.foodPrefabTriple.Create(player.Head.transform.position + new Vector3(0.8f, 0f, 0f), Quaternion.identity);
            Play("frames 10");
            // One triple food lifts whole-game progress above 0.05 but keeps it below 0.5.
            Assert.InRange(ProgressManager.Instance.FullGameProgress, 0.05f, 0.5f);
            Assert.True(cue.isPlaying);

            // 50 spare nutrition, with the second argument true, should finish the area within 60
            // frames.
            player.AddNutrition(50, true);
            Play("frames 60");
            return player;
        }

        [Fact]
        public void FullProgressShowsFinishThemOpensWhirlpoolsRoundThePlayerAndAnEmptiedAreaIsClear()
        {
            int completions = 0;
            // The event is static, so the listener is kept in a variable and the same delegate is
            // removed in finally.
            System.Action listener = () => completions++;
            ProgressManager.onProgressComplete += listener;
            try
            {
                Siphonophore player = FinishArea();
                // Completion must fire exactly once, although both the food and the added
                // nutrition raise progress.
                Assert.Equal(1, completions);
                Assert.True(ProgressManager.Instance.ProgressComplete);
                Assert.Contains("Finish Them", Look());
                Assert.NotEmpty(Whirlpools());
                // Every whirlpool must lie 2 to 45 units from the player, and none is ready until
                // the player is inside one.
                Assert.All(Whirlpools(), w => Assert.InRange(((Vector2)w.transform.position - player.Position).magnitude, 2f, 45f));
                Assert.False(WhirlpoolTeleport.TeleportReady);

                // With every enemy destroyed and every food deinstantiated, the area counts as
                // complete and shows Area Clear.
                foreach (Enemy enemy in Object.FindObjectsOfType<Enemy>()) Object.Destroy(enemy.gameObject);
                foreach (Consumable food in Object.FindObjectsOfType<Consumable>()) food.Deinstantiate();
                Play("frames 5");
                Assert.True(ProgressManager.Instance.LevelComplete);
                Assert.Contains("Area Clear", Look());
            }
            finally
            {
                ProgressManager.onProgressComplete -= listener;
            }
        }

        [Fact]
        public void HoldingReturnInAWhirlpoolDivesToTheNextAreaAtTheOriginAndSaves()
        {
            Siphonophore player = FinishArea();
            // The player is teleported onto the nearest whirlpool. Ordering by squared distance
            // gives the same order as by distance, without a square root.
            player.TeleportTo(Whirlpools().OrderBy(w => ((Vector2)w.transform.position - player.Position).sqrMagnitude).First().transform.position);
            Play("frames 2");
            Assert.True(WhirlpoolTeleport.TeleportReady);
            Assert.Contains("Hold Return to dive", Look());
            Analytics.sent.Clear();

            // Return is held 20 frames to dive, and then 240 frames let the next area load.
            Play("hold Return\nframes 20\nrelease Return\nframes 240");

            Assert.Equal(new[] { 0, 2 }, EnvironmentAndArea());
            Assert.Contains("The Drop-off", Look());
            Assert.DoesNotContain("Hold Return to dive", Look());
            // Single also asserts that the dive sends exactly one analytics event since the clear.
            Assert.Equal("levelEnded", Analytics.sent.Single().name);
            Assert.True(player.Position.magnitude < 1f, "at " + player.Position);
            // Area progress restarts in the new area, while whole-game progress stays under 0.5.
            Assert.False(ProgressManager.Instance.ProgressComplete);
            Assert.InRange(ProgressManager.Instance.FullGameProgress, 0f, 0.5f);
            Assert.True(File.Exists(Path.Combine(dataPath, "dat1.sav")));
            GameSave save = JsonUtility.FromJson<GameSave>(GameFile.ReadFile("dat1.sav"));
            // The save holds all three loaded indices, the level variant included.
            Assert.Equal(GameSceneManager.GetLoadedSceneIndices(), save.sceneIndices);
        }

        [Fact]
        public void AnAreaFinishedByKillsLeavesNoNutritionOrWealthOwedToTheNext()
        {
            Siphonophore player = StartRun();
            // Five kills alone complete the area, with no food eaten.
            player.Statistics.KilledSiphos += 5;
            Play("frames 5");
            Assert.True(ProgressManager.Instance.ProgressComplete);

            GameSceneManager.LoadNextAreaScene();
            // PreviousProgress must equal the run's own totals at the moment the next area loads.
            Assert.Equal(player.Statistics.NutritionCollected, ProgressManager.PreviousProgress.NutritionCollected);
            Assert.Equal(player.Statistics.Wealth, ProgressManager.PreviousProgress.Wealth);
        }

        [Fact]
        public void TwoCinematicsBegunInOneFrameHideTheHudAndLockTheControlsUntilBothEnd()
        {
            StartRun();
            GameUIManager ui = GameUIManager.Instance;
            GameObject first = new GameObject("First"), second = new GameObject("Second");
            CinematicManager.EnterCinematicMode(first);
            CinematicManager.EnterCinematicMode(second);
            // Both entries happen before any frame runs, and the HUD and controls must be off
            // while either holds cinematic mode.
            Play("frames 2");
            Assert.False(PlayerControls.ControlsEnabled || ui.gameObject.activeSelf);

            CinematicManager.AllowLeaveCinematicMode(first);
            CinematicManager.AllowLeaveCinematicMode(second);
            // Only after both objects have allowed leaving do the controls and HUD come back.
            Play("frames 2");
            Assert.True(PlayerControls.ControlsEnabled && ui.gameObject.activeSelf);
        }

        [Fact]
        public void AfterTheLastAreaOfAnEnvironmentComesTheNextAndAfterTheLastEnvironmentTheFirst()
        {
            StartRun();
            // The run starts in environment 0, area 1, so the next area is 2.
            GameSceneManager.LoadNextAreaScene();
            Play("frames 240");
            Assert.Equal(new[] { 0, 2 }, EnvironmentAndArea());

            // The level's boss lair, then the next environment.
            GameplaySceneLoader.Instance.GoToNextLevel();
            Play("frames 240");
            Assert.Equal(new[] { 0, 3 }, EnvironmentAndArea());
            Assert.Single(Object.FindObjectsOfType<BossBattleManager>());
            GameplaySceneLoader.Instance.GoToNextLevel();
            Play("frames 240");
            Assert.Equal(new[] { 1, 0 }, EnvironmentAndArea());
            Assert.Contains("The Twilight Deep", Look());
            // After crossing into a new environment, exactly one ProgressManager remains.
            Assert.Single(Object.FindObjectsOfType<ProgressManager>());

            // The abyss scrambles the inventory: as many zooids, drawn afresh.
            List<string> inventory = MainSiphonophore.Instance.GetInventory().GetAvailableZooidIDs().ToList();
            GameplaySceneLoader.Instance.GoToNextLevel();
            Play("frames 240");
            Assert.Equal(new[] { 1, 1 }, EnvironmentAndArea());
            List<string> scrambled = MainSiphonophore.Instance.GetInventory().GetAvailableZooidIDs().ToList();
            Assert.Equal(inventory.Count, scrambled.Count);
            // The counts match but the sorted ID lists differ. Sorting makes the check ignore
            // position, so only a real redraw fails it.
            Assert.NotEqual(inventory.OrderBy(id => id), scrambled.OrderBy(id => id));

            GameplaySceneLoader.Instance.GoToNextLevel();
            Play("frames 240");
            Assert.Equal(new[] { 1, 2 }, EnvironmentAndArea());
            GameplaySceneLoader.Instance.GoToNextLevel();
            Play("frames 240");
            // After area 2 of environment 1 the run wraps to environment 0, area 1, the same area
            // the run started in.
            Assert.Equal(new[] { 0, 1 }, EnvironmentAndArea());
            Assert.Contains("The Shallows", Look());
            Assert.Contains("scenes: Main (active), Env0_Level0_Area1", Look());
        }
    }
}
