/*
 * Drives the development window with the same player commands a person would use: pressing keys,
 * moving the mouse to the positions look prints for each IMGUI control, and clicking points in the
 * world. OpenDevelopmentMenu starts a run, enables the window's toggle and presses F2, and every
 * test after the first starts from it. At turns a control's printed label into a mouse position,
 * ClickWorld clicks at a world point, and Format writes numbers culture-invariantly so the
 * commands parse the same on any machine. Each test opens a submenu by its button text, runs an
 * action and checks the game state that action changes.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;
using Xunit;
using Breed = ZooidInfo.ZooidBreed;

namespace SiphoTests
{
    // The development window in Main (F2 with -bikinibottom), driven through its IMGUI controls as the player shows them.
    public class DevelopmentMenuTests : GameTest
    {
        [Fact]
        public void F2ShowsAndHidesTheWindowOnlyWhenThePlayerIsStartedWithBikinibottom()
        {
            // The player runs twice, once with no argument and once with -bikinibottom, and only
            // the second run should show the window.
            foreach (string argument in new[] { "", "-bikinibottom" })
            {
                string player = Path.Combine(System.AppContext.BaseDirectory, "UnityPlayer.dll");
                // The player assembly is started as a separate dotnet process so the argument
                // really reaches its command line. Input and output are redirected so commands can
                // be written in and printed text read back.
                ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + player + "\" " + argument)
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false
                };
                // Each run gets its own data directory under this test's dataPath, named "run"
                // plus the argument, so the two runs never share a save.
                start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Directory.CreateDirectory(Path.Combine(dataPath, "run" + argument)).FullName;
                using (Process process = Process.Start(start))
                {
                    // The script starts a new game, lets the area load for 240 frames, then
                    // presses F2 and looks, and presses F2 again and looks again.
                    process.StandardInput.Write("frames 5\nclick NEW GAME\nframes 2\ntap Return\nframes 240\ntap F2\nframes 2\nlook\ntap F2\nframes 2\nlook\n");
                    // Closing input ends the command stream so the player can exit. Output is read
                    // to the end before WaitForExit, so a full output pipe cannot block the
                    // process.
                    process.StandardInput.Close();
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    // This confirms the run got as far as the player's colony before F2 was
                    // pressed.
                    Assert.Contains("siphonophore Player", output);
                    // Shown after the first F2, hidden after the second.
                    Assert.Equal(argument.Length > 0 ? 1 : 0, Regex.Matches(output, "Development Menu at").Count);
                }
            }
        }

        [Fact]
        public void DraggingTheTitleMovesTheWindowAndANewStartOpensItThere()
        {
            OpenDevelopmentMenu();
            // The title's position before the drag is the reference for both assertions.
            Vector2 title = At("Development Menu");
            // The drag presses on the title, moves 3 pixels, then moves to a total offset of (400,
            // -200) and releases. The window's title must end up at exactly that offset.
            Play(Format("mouse {0} {1}\nhold Mouse0\nframes 1\nmouse {2} {3}\nframes 1\nmouse {4} {5}\nframes 1\nrelease Mouse0\nframes 2",
                title.x, title.y, title.x + 3f, title.y - 3f, title.x + 400f, title.y - 200f));
            Assert.Equal(title + new Vector2(400f, -200f), At("Development Menu"));

            // Restart clears the statics a new start clears, yet the window reopens at the dragged
            // place, so the moved position survives that reset.
            Restart();
            OpenDevelopmentMenu();
            Assert.Equal(title + new Vector2(400f, -200f), At("Development Menu"));
        }

        [Fact]
        public void XHidesTheWindowAndTheNextF2ShowsItAgain()
        {
            OpenDevelopmentMenu();
            // X hides the window without disabling its toggle, which is why the next F2 shows it
            // again.
            Play("click X\nframes 2");
            Assert.DoesNotContain("Development Menu at", Look());
            Play("tap F2\nframes 2");
            Assert.Contains("Development Menu at", Look());
        }

        [Fact]
        public void GeneralDamagesAndKillsWhatIsUnderTheClickUntilARightClickClearsTheAction()
        {
            Siphonophore player = OpenDevelopmentMenu();
            Siphonophore target = Colony("Target", new Vector2(-4f, 3f), ZooidAssets.heads[Breed.Bug]);
            // With "Deal 1 Damage On Click" chosen, one click on the target head must lower its
            // health by exactly one.
            Play("click General Menu\nframes 2\nclick Deal 1 Damage On Click\nframes 2");
            ClickWorld(target.Head.transform.position);
            Assert.Equal(target.Head.MaxHealth - 1, target.Head.Health);

            // A right click clears the chosen action, so the next click leaves health unchanged.
            Play("tap Mouse1\nframes 2");
            ClickWorld(target.Head.transform.position);
            Assert.Equal(target.Head.MaxHealth - 1, target.Head.Health);

            Play("click Kill On Click\nframes 2");
            ClickWorld(target.Head.transform.position);
            Assert.False(target.Head.IsAlive());

            // The player is moved away first, so finding it within 0.2 of the origin afterwards
            // proves the reset button moved it.
            player.TeleportTo(new Vector2(6f, -2f));
            Play("click Unlimited Player Nutrition\nframes 2\nclick Reset Main Sipho position\nframes 2");
            Assert.True(player.debugUnlimitedNutrition);
            Assert.InRange(player.Position.magnitude, 0f, 0.2f);
        }

        [Fact]
        public void PoolableDestroysThePooledInstancesOfItsFirstPool()
        {
            OpenDevelopmentMenu();
            Play("click Poolable Menu\nframes 2");
            // The first pool listed, with an instance of it back in its queue.
            var pool = Poolable.pool.First();
            // One instance is taken and returned so the first pool's queue is not empty when
            // Destroy is clicked.
            pool.Key.GetInstanceFromPool(Vector3.zero).Deinstantiate();
            // The instance count is recorded after that return, as the baseline for the drop
            // checked below.
            int instances = Poolable.instanceCounts[pool.Key];
            Play("click Destroy");
            Assert.Empty(pool.Value);
            // Destroy must empty the queue and lower the count by at least one.
            Assert.InRange(Poolable.instanceCounts[pool.Key], 0, instances - 1);
        }

        [Fact]
        public void AreaLoadsTheChosenAreaAndUnloadsIt()
        {
            OpenDevelopmentMenu();
            // After the load, the loaded-scene index list must be exactly this one, and the area
            // scene must be found by its path.
            Play("click Area Menu\nframes 2\nclick Env1_Level0_Area0\nframes 2");
            Assert.Equal(new[] { 1, 0, 0 }, GameSceneManager.GetLoadedSceneIndices());
            Assert.True(SceneManager.GetSceneByPath("Assets/Scenes/Gameplay/Areas/Env1_Level0_Area0.unity").IsValid());

            // Unloading is confirmed both by the manager's flag and by the scene no longer being
            // found.
            Play("click Unload Loaded Area\nframes 2");
            Assert.False(GameSceneManager.IsAreaSceneLoaded);
            Assert.False(SceneManager.GetSceneByPath("Assets/Scenes/Gameplay/Areas/Env1_Level0_Area0.unity").IsValid());
        }

        [Fact]
        public void SpawnPlacesItsCountOfThePrefabAtTheClickWithItsScale()
        {
            OpenDevelopmentMenu();
            Play("click Spawn Menu\nframes 2");
            // Scale 2 of 0-5 and Count 3 of 1-100 on the 100-pixel sliders.
            Vector2 scale = At("slider 1 (0-5)"), count = At("slider 1 (1-100)");
            // On a 100-pixel slider the centre stands for the range's midpoint. Clicking 10 pixels
            // left of the 0-5 slider's centre gives 2.5 - 10 × 5/100 = 2. Clicking 47.9 pixels
            // left of the 1-100 slider gives 50.5 - 47.9 × 99/100 ≈ 3.08, which fits the count of
            // 3 asserted below.
            Play(Format("mouse {0} {1}\ntap Mouse0\nframes 2\nmouse {2} {3}\ntap Mouse0\nframes 2", scale.x - 10f, scale.y, count.x - 47.9f, count.y));
            Play("click Spawn Destructible Obstacle\nframes 2");
            ClickWorld(new Vector2(-5f, 4f));

            // Only obstacles within 1.5 of the click are counted, so scenery already in the area
            // is left out.
            var spawned = Object.FindObjectsOfType<DestructibleObstacle>().Where(o => ((Vector2)o.transform.position - new Vector2(-5f, 4f)).magnitude < 1.5f).ToList();
            Assert.Equal(3, spawned.Count);
            // The largest x scale must equal the prefab's x scale times 2, to three decimal
            // places.
            Assert.Equal(EnvironmentAssets.obstacle.transform.localScale.x * 2f, spawned.Max(o => o.transform.localScale.x), 3);
        }

        [Fact]
        public void SpawnEnemySpawnsABlueprintAndAPlayerCloneWithTheChosenFactionAndSettings()
        {
            Siphonophore player = OpenDevelopmentMenu();
            // Choosing Player sets the faction that the spawned colony must share, checked below.
            Play("click Spawn Enemy Menu\nframes 2\nclick Player\nframes 2\nclick Spawn Bug Colony 1\nframes 2");
            ClickWorld(new Vector2(-5f, 4f));
            Siphonophore bug = Siphonophore.instances.Single(s => (s.Position - new Vector2(-5f, 4f)).magnitude < 1.5f);
            Assert.Equal(player.Faction, bug.Faction);
            Assert.Equal(50f, bug.GetComponent<Enemy>().enemySettings.aggroRange);
            // Grown from the blueprint (its other zooids are of the types the entries name, picked from its inventory).
            Assert.Equal(Resources.Load<SiphonophoreBlueprintAsset>("Blueprints/Bug Colony 1").blueprint.entries[0].id, bug.Head.info.ID);
            // More than one zooid shows the colony grew beyond its head from the blueprint.
            Assert.True(bug.zooids.Count > 1);

            // The clone grows the player's blueprint, which its growth keeps: a stem grown beside the head.
            player.Nutrition = 20;
            // Twenty nutrition pays for a stem grown 1.1 right of the head, so the player has more
            // than a head for the clone to copy.
            player.growth.GrowPrefab(ZooidAssets.structureZooids[Breed.Sea], player.Head.transform.position + new Vector3(1.1f, 0f, 0f));
            Play("click Clone Player\nframes 2");
            ClickWorld(new Vector2(-5f, -4f));
            Siphonophore clone = Siphonophore.instances.Single(s => (s.Position - new Vector2(-5f, -4f)).magnitude < 1.5f);
            // Both ID lists are sorted before comparing, so only which zooids exist matters, not
            // their order.
            Assert.Equal(player.zooids.Select(z => z.info.ID).OrderBy(id => id), clone.zooids.Select(z => z.info.ID).OrderBy(id => id));
            Assert.Equal(player.Faction, clone.Faction);
            // The clone's nutrition must fall between 15 and 20.
            Assert.InRange(clone.Nutrition, 15, 20);
        }

        [Fact]
        public void LoadoutDropsAZooidPickupAtTheClickAndClearsTheInventory()
        {
            Siphonophore player = OpenDevelopmentMenu();
            Play("click Loadout Menu\nframes 2\nclick Xeno Spitter\nframes 2");
            ClickWorld(new Vector2(-3f, -3f));
            // Exactly one zooid pickup must lie within 0.5 of the click.
            ZooidPickupConsumable pickup = Object.FindObjectsOfType<ZooidPickupConsumable>().Single(p => ((Vector2)p.transform.position - new Vector2(-3f, -3f)).magnitude < 0.5f);

            // Teleporting onto the pickup lets the colony collect it within the next 10 frames.
            player.TeleportTo(pickup.transform.position);
            Play("frames 10");
            Assert.Contains(player.GetInventory().availableZooids, z => z.name == "Xeno Spitter");

            // A right click first clears the loadout's click action, then Clear Inventory empties
            // the player's available zooids.
            Play("tap Mouse1\nframes 2\nclick Clear Inventory\nframes 2");
            Assert.Empty(player.GetInventory().availableZooids);
        }

        [Fact]
        public void HeadSelectionUnlocksEveryBreedDeletesProgressAndClearsTheAchievements()
        {
            OpenDevelopmentMenu();
            Play("click Head Selection Menu\nframes 2\nclick Unlock All Breeds\nframes 2");
            Assert.True(LongtermProgress.IsUnlocked(Breed.Bone));
            // The achievement is read back from SteamUserStats to see whether unlocking all breeds
            // also set it.
            SteamUserStats.GetAchievement("ACH_BONE_BREED_UNLOCKED", out bool achieved);
            Assert.True(achieved);

            // Deleting the achievements and the progress must undo both the achievement and the
            // Bone unlock.
            Play("click Delete all achievements\nframes 2\nclick Delete All Progress\nframes 2");
            SteamUserStats.GetAchievement("ACH_BONE_BREED_UNLOCKED", out achieved);
            Assert.False(achieved);
            Assert.False(LongtermProgress.IsUnlocked(Breed.Bone));
        }

        [Fact]
        public void SaveLoadsBackWhereItSavedAndDeleteRemovesTheSave()
        {
            Siphonophore player = OpenDevelopmentMenu();
            // Nutrition is set to 9 before saving. Then the player is moved 7 units and set to 2,
            // so the load must restore both values.
            player.Nutrition = 9;
            Play("click Save Menu\nframes 2\nclick Save\nframes 2");
            Vector2 saved = player.Position;
            player.TeleportTo(saved + new Vector2(7f, 0f));
            player.Nutrition = 2;

            Play("click Load\nframes 5");
            // Position and nutrition are checked on the instance MainSiphonophore.Instance holds
            // after the load.
            player = MainSiphonophore.Instance;
            Assert.InRange((player.Position - saved).magnitude, 0f, 0.2f);
            Assert.Equal(9, player.Nutrition);
            // The first loaded index must be 0 and the last must be 1; the middle one is only
            // compared with itself.
            Assert.Equal(new[] { 0, GameSceneManager.GetLoadedSceneIndices()[1], 1 }, GameSceneManager.GetLoadedSceneIndices());

            // The toggle is enabled again before F2 is pressed, as OpenDevelopmentMenu does at the
            // start.
            Object.FindObjectOfType<DevelopmentMenu.DevelopmentMenuToggle>().enabled = true;
            Play("tap F2\nframes 2\nclick Save Menu\nframes 2\nclick Delete\nframes 2");
            Assert.False(File.Exists(Path.Combine(dataPath, "dat1.sav")));
        }

        // A new run with the window opened by F2, its toggle left on as -bikinibottom leaves it (the test host has no such argument).
        private static Siphonophore OpenDevelopmentMenu()
        {
            Siphonophore player = StartRun();
            GameObject.Find("Development Menu").GetComponent<DevelopmentMenu.DevelopmentMenuToggle>().enabled = true;
            // Two frames after F2 let the window draw before any look or click.
            Play("tap F2\nframes 2");
            return player;
        }

        private static void ClickWorld(Vector2 point)
        {
            // mouseworld puts the pointer over a world point, and two frames after the tap let the
            // click take effect.
            Play(Format("mouseworld {0} {1}\ntap Mouse0\nframes 2", point.x, point.y));
        }

        // The centre of the IMGUI control shown with this text, in mouse coordinates, as `look` prints it.
        private static Vector2 At(string text)
        {
            // The pattern matches a look line that starts with two spaces, the escaped label, and
            // " at (x, y)" with optionally negative integers. Multiline lets ^ match at every
            // line. Escaping keeps labels such as "slider 1 (0-5)" literal, so "  slider 1 (0-5)
            // at (120, -40)" gives (120, -40).
            Match match = Regex.Match(Look(), "^  " + Regex.Escape(text) + " at \\((-?\\d+), (-?\\d+)\\)", RegexOptions.Multiline);
            Assert.True(match.Success, text + " is not shown");
            // The numbers are parsed with the invariant culture, matching how look prints them.
            return new Vector2(float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The invariant culture writes a value such as 2.5 with a dot on any machine, so the
        /// player's command parser reads it back.
        /// </summary>
        private static string Format(string format, params object[] values) => string.Format(CultureInfo.InvariantCulture, format, values);
    }
}
