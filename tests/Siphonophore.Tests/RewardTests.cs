/*
 * Drives whole runs through scripted input with Play and reads the on-screen text with Look. It
 * checks the inventory, breed progress, Steam achievements, analytics events and buffs that a run
 * produces. Feed drops a pickup against the head, so the colony picks it up during the frames
 * played next. Before the step under test, several tests clear Analytics.sent or a Steam
 * achievement so the asserts see only what that step produced.
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using Breed = ZooidInfo.ZooidBreed;

namespace SiphoTests
{
    // What a run gains: zooid pickups, DNA towards locked breeds, powerups, and what the next run keeps.
    public class RewardTests : GameTest
    {
        // Drops a pickup where the player's head touches it.
        private static T Feed<T>(Siphonophore player, T prefab) where T : Consumable
        {
            // 0.8 units to the right of the head. The caller sets up the returned pickup before
            // the next Play lets it be touched.
            T pickup = (T)prefab.Create(player.Head.transform.position + new Vector3(0.8f, 0f, 0f), Quaternion.identity);
            return pickup;
        }

        /// <summary>
        /// Single throws unless exactly one zooid asset has the ID.
        /// </summary>
        private static Zooid Prefab(string id) => ZooidAssets.allZooids.Single(z => z.info.ID == id);

        [Fact]
        public void AZooidPickupJoinsTheInventoryAndTheNextRunMayKeepIt()
        {
            // Picked up outside build mode, after the build panel was built once.
            Siphonophore player = StartRun();
            // Build mode is opened and closed once, so the build panel exists before the pickup
            // arrives.
            Play("tap Space\nframes 40\ntap Space\nframes 40");
            // Reads the private onNutritionChanged delegate by reflection and counts its
            // subscribers. A rebuild that subscribed the panel's elements a second time would
            // raise the count.
            System.Func<int> costHandlers = () => ((System.Delegate)typeof(Siphonophore).GetField("onNutritionChanged",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(player)).GetInvocationList().Length;
            int handlers = costHandlers();
            // Initialize chooses the zooid that the pickup gives before any frame lets it be
            // touched.
            Feed(player, EnemyAssets.zooidPickup).Initialize(Prefab("bug_spike"));
            Play("frames 10");
            // The build panel rebuilt for it, its cost handlers not added again.
            Assert.Equal(handlers, costHandlers());

            Assert.Contains("bug_spike", player.GetInventory().GetAvailableZooidIDs());
            Assert.Contains("Zooid Added! / <color=Orange>Saw Spike</color>", Look());
            Play("tap Space\nframes 40");
            // The build panel shows exactly the inventory's zooid IDs. Both sides are sorted, so
            // only the contents are compared.
            Assert.Equal(player.GetInventory().GetAvailableZooidIDs().OrderBy(id => id),
                Object.FindObjectsOfType<BuildElementUI>().Select(e => e.ZooidPrefab.info.ID).OrderBy(id => id));

            // Quit, and a new run: head selection offers to keep it, and the run starts with it.
            Play("tap Space\nframes 40\ntap Escape\nframes 40\nclick QUIT\nframes 3\nclick NEW GAME\nframes 5");
            Assert.Contains("Keep: Saw Spike", Look());
            // Cleared so that only this new game's newGameStarted event is matched.
            Analytics.sent.Clear();
            // Writes the auto-property's backing field directly, so the new run begins with
            // IsAreaSceneLoaded false.
            SetStatic(typeof(GameSceneManager), "<IsAreaSceneLoaded>k__BackingField", false);
            // Return confirms the head selection, keeping the offered zooid; the 240 frames let
            // the area load.
            Play("tap Return\nframes 240");
            Assert.Contains("bug_spike", MainSiphonophore.Instance.GetInventory().GetAvailableZooidIDs());
            // The kept zooid's ID is reported in the event's extraZooid entry.
            Assert.Equal("bug_spike", Analytics.sent.Single(e => e.name == "newGameStarted").data["extraZooid"]);
        }

        [Fact]
        public void DnaOfALockedBreedShowsItsProgressAndAtOneHundredUnlocksItOnSteam()
        {
            Siphonophore player = StartRun();
            ProgressConsumable dna = Feed(player, EnemyAssets.progressPickup);
            // The target breed and amount are set on the spawned pickup before any frame lets it
            // be eaten.
            dna.targetBreed = Breed.Bone;
            dna.progressAmount = 60;
            Play("frames 60");
            Assert.Equal(60, LongtermProgress.GetProgressTowards(Breed.Bone));
            // The screen shows progress as "DNA collected: n/100"; the regex does not fix n.
            Assert.Matches(@"DNA collected: \d+/100", Look());

            dna = Feed(player, EnemyAssets.progressPickup);
            dna.targetBreed = Breed.Bone;
            dna.progressAmount = 60;
            // 60 + 60 = 120 passes 100 and unlocks Bone, which must also set
            // ACH_BONE_BREED_UNLOCKED on Steam.
            Play("frames 60");

            Assert.True(LongtermProgress.IsUnlocked(Breed.Bone));
            SteamUserStats.GetAchievement("ACH_BONE_BREED_UNLOCKED", out bool achieved);
            Assert.True(achieved);
        }

        [Fact]
        public void APowerupBuffsTheZooidsOfItsTypesUntilItWearsOff()
        {
            Siphonophore player = StartRun();
            float force = player.Head.stats.movementForce.Value;
            Feed(player, EnemyAssets.powerupPickup);
            Play("frames 10");
            // The head's movement force rises by the powerup buff's base value, compared to three
            // decimals because these are floats.
            Assert.Equal(force + SkillAssets.powerupBuff.stats.movementForce.valueBase, player.Head.stats.movementForce.Value, 3);

            // 600 frames later the buff has worn off and the force is back where it started.
            Play("frames 600");
            Assert.Equal(force, player.Head.stats.movementForce.Value, 3);
        }

        [Fact]
        public void ClearingAchievementsAtStartUpReachesSteam()
        {
            // Set before Boot, so there is an earned achievement for the clear to remove.
            SteamUserStats.SetAchievement("ACH_PACIFIST_LEVEL");
            Boot();
            // The 10 frames after the clear give it time to reach Steam before the achievement is
            // read.
            SteamAchievements.GetInstance().ClearAllAchievements();
            Play("frames 10");
            SteamUserStats.GetAchievement("ACH_PACIFIST_LEVEL", out bool achieved);
            Assert.False(achieved);
        }

        [Fact]
        public void ACaptureObjectiveFillsWhileThePlayerStaysInItAndDrawsMinions()
        {
            Siphonophore player = StartRun();
            // Created on the colony's centre of mass, so the player starts inside it.
            CaptureObjective objective = EnemyAssets.CreateCaptureObjective(player.CenterOfMass);
            Transform bar = objective.transform.Find("Bar");
            Play("frames 120");
            // After 120 frames inside, the bar's x scale is expected between 0.15 and 0.25, and
            // Bone Minion colonies have appeared.
            Assert.InRange(bar.localScale.x, 0.15f, 0.25f);
            Assert.Contains(Object.FindObjectsOfType<Siphonophore>(), s => s.name.StartsWith("Bone Minion"));

            // Moved 20 units away, the objective no longer holds the player. After 60 frames the
            // bar is down to 0.05–0.15, so it drains when left.
            objective.transform.position = player.CenterOfMass + new Vector2(20f, 0f);
            Play("frames 60");
            Assert.InRange(bar.localScale.x, 0.05f, 0.15f);
        }

        [Fact]
        public void LeavingAnAreaReportsTheLevelAndIsPacifistOnlyWithoutKills()
        {
            Siphonophore player = StartRun();
            // Cleared so that the achievement's state comes only from the levels played here.
            SteamUserStats.ClearAchievement("ACH_PACIFIST_LEVEL");
            // Two kills in the first area, so leaving it must not count as pacifist.
            player.Statistics.KilledZooids = 2;
            Analytics.sent.Clear();
            GameplaySceneLoader.Instance.GoToNextLevel();
            Play("frames 150");
            var levelEnded = Analytics.sent.Single(e => e.name == "levelEnded").data;
            Assert.Equal(2, levelEnded["kills"]);
            // The colony is only its head, so zooidCount is 1.
            Assert.Equal(1, levelEnded["zooidCount"]);
            SteamUserStats.GetAchievement("ACH_PACIFIST_LEVEL", out bool pacifist);
            Assert.False(pacifist);

            // No kills are made in the second area, and leaving it earns the achievement.
            GameplaySceneLoader.Instance.GoToNextLevel();
            Play("frames 150");
            SteamUserStats.GetAchievement("ACH_PACIFIST_LEVEL", out pacifist);
            Assert.True(pacifist);
        }
    }
}
