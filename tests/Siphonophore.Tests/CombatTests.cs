/*
 * Plays whole-game scenes through the shared GameTest helpers to check what follows a death and
 * how wild colonies choose what to do. Wild builds an enemy colony from the enemy prefab with a
 * named blueprint and a given aggressiveness. Action reads that colony's private currentAction
 * field, so tests can compare its name after frames are played. Each test starts either a full run
 * with StartRun or a bare Boot with colonies made by hand, advances time with Play, and asserts on
 * the components left in the scene. Live and FoodAround count only objects active in the
 * hierarchy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Xunit;
using Breed = ZooidInfo.ZooidBreed;

namespace SiphoTests
{
    // Death and its consequences, and the wild colonies' choices.
    public class CombatTests : GameTest
    {
        // A wild colony as the area's spawner makes one, grown from a start-content blueprint.
        private static Enemy Wild(string blueprint, EnemySettings.AggresivenessLevel aggressiveness, Vector2 position)
        {
            // The settings are changed right after instantiation and before any Play call advances
            // a frame, so the colony's first update already sees them.
            Enemy enemy = UnityEngine.Object.Instantiate(EnemyAssets.enemyPrefab, position, Quaternion.identity);
            enemy.enemySettings.aggresivenessTowardsOtherBreed = aggressiveness;
            enemy.enemySettings.aggroRange = 2f;
            enemy.enemySettings.foodCheckRange = 8f;
            enemy.Siphonophore.Faction = EnemyAssets.enemyFaction;
            // Single throws when no blueprint, or more than one, has this name, so a misspelt name
            // fails the test at setup.
            enemy.Siphonophore.growth.BlueprintAsset = EnemyAssets.blueprints.Single(b => b.name == blueprint);
            return enemy;
        }

        /// <summary>
        /// The field is read by reflection and compared as its ToString text, such as "Wandering"
        /// or "Attacking". If the field is renamed, GetField returns null and the GetValue call
        /// throws.
        /// </summary>
        private static string Action(Enemy enemy) => typeof(Enemy).GetField("currentAction", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(enemy).ToString();

        [Fact]
        public void AKilledWildColonyBurstsIntoFoodCreditsItsKillerAndLeavesItsPickups()
        {
            Siphonophore player = StartRun();
            // The colony is placed 6 units right of the player with IgnoreDamage, so it keeps
            // wandering when hit instead of fighting back.
            Enemy enemy = Wild("Alien Colony 2", EnemySettings.AggresivenessLevel.IgnoreDamage, player.Position + new Vector2(6f, 0f));
            // Five frames let the blueprint grow the colony to the six zooids asserted next.
            Play("frames 5");
            Siphonophore wild = enemy.Siphonophore;
            Assert.Equal(6, wild.zooids.Count);
            Vector2 place = wild.CenterOfMass;
            // Food already lying around is counted first as a baseline, so the later difference
            // measures only what the death released.
            int food = FoodAround(place);

            // The player is passed as the damage source, which is what the KilledSiphos statistic
            // below credits.
            wild.Head.Damage(100, player);
            Play("frames 60");

            // Unity's overloaded == makes a destroyed object equal null, so this checks that the
            // enemy was destroyed within the 60 frames.
            Assert.True(enemy == null);
            Assert.Equal(1, player.Statistics.KilledSiphos);
            Assert.True(FoodAround(place) - food > 10);
            Assert.Single(Live<ZooidPickupConsumable>());
            Assert.Equal(Breed.Alien, Live<ProgressConsumable>().Single().targetBreed);
        }

        // An area's spawner keeps wild colonies round the player, grown freely where it has no blueprints.
        [Fact]
        public void TheSpawnerKeepsWildColoniesRoundThePlayerEvenWithoutBlueprints()
        {
            StartRun();
            Assert.NotEmpty(Live<Enemy>());
            // Disabled, it takes its colonies with it.
            UnityEngine.Object.FindObjectOfType<EnemySpawner>().enabled = false;
            // One frame after the spawner is disabled is enough for its colonies to be gone.
            Play("frames 1");
            Assert.Empty(Live<Enemy>());
            // A second spawner gets an empty blueprints list through Wire.Set. Any colony it makes
            // must therefore grow procedurally, which the last assertion checks together with the
            // faction.
            EnemySpawner spawner = EnemyAssets.CreateEnemySpawner(EnemySettings.AggresivenessLevel.IgnoreDamage);
            Wire.Set(spawner, "blueprints", new List<SiphonophoreBlueprintAsset>());
            Play("frames 60");
            Assert.NotEmpty(Live<Enemy>());
            Assert.All(Live<Enemy>(), e => Assert.True(e.Siphonophore.Faction == EnemyAssets.enemyFaction && e.Siphonophore.growth.allowProceduralGrowth));
        }

        private static List<T> Live<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy).ToList();

        /// <summary>
        /// A consumable counts only if its nutrition is positive and it lies strictly within 5
        /// units of the place. For example, one at distance 4.9 counts and one at exactly 5.0 does
        /// not.
        /// </summary>
        private static int FoodAround(Vector2 place) => Live<Consumable>().Count(c => c.NutritionValue > 0 && ((Vector2)c.transform.position - place).magnitude < 5f);

        [Fact]
        public void WildColoniesIgnoreFightBackOrHuntByTheirAggressiveness()
        {
            // Only Boot runs, with no new run, so the player and the three wild colonies below are
            // the test's own setup rather than an area spawner's.
            Boot();
            Siphonophore player = Colony("Player", Vector2.zero, ZooidAssets.heads[Breed.Sea]);
            // The three colonies grow the same blueprint and differ only in aggressiveness. Two
            // sit 6 units above and below the player, and the hunter sits 5 units to its side.
            Enemy ignoring = Wild("Sea Colony 2", EnemySettings.AggresivenessLevel.IgnoreDamage, new Vector2(0f, 6f));
            Enemy reacting = Wild("Sea Colony 2", EnemySettings.AggresivenessLevel.ReactToDamage, new Vector2(0f, -6f));
            Enemy hunting = Wild("Sea Colony 2", EnemySettings.AggresivenessLevel.FocusOnOtherFactionIfNearby, new Vector2(5f, 0f));
            Play("frames 70");
            Assert.Equal("Wandering", Action(ignoring));
            Assert.Equal("Wandering", Action(reacting));
            Assert.Equal("Attacking", Action(hunting));

            // Each colony takes one point of damage credited to the player. Afterwards only
            // ReactToDamage should switch to attacking, while IgnoreDamage keeps wandering.
            ignoring.Siphonophore.Head.Damage(1, player);
            reacting.Siphonophore.Head.Damage(1, player);
            Play("frames 70");

            Assert.Equal("Wandering", Action(ignoring));
            Assert.Equal("Attacking", Action(reacting));
        }

        [Fact]
        public void ThePlayersDeathReportsItDeletesTheSaveAndRetryReturnsToHeadSelection()
        {
            Siphonophore player = StartRun();
            Play("tap Space\nframes 40\ntap Space\nframes 40");
            // The save file must exist before the death, so the later check shows that dying
            // removed it.
            Assert.True(File.Exists(Path.Combine(dataPath, "dat1.sav")));
            // The analytics list is cleared so the siphoDied check sees only events sent from here
            // on.
            Analytics.sent.Clear();
            // Console output is captured in a StringWriter so that text printed during the death
            // frames can be searched. The finally block restores the original writer even if Play
            // throws, so later tests still print normally.
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                player.Head.Damage(100);
                Play("frames 150");
            }
            finally
            {
                Console.SetOut(console);
            }

            // This is a plain text search: any captured output containing "Exception" fails the
            // test.
            Assert.DoesNotContain("Exception", log.ToString());
            Assert.Contains(Analytics.sent, e => e.name == "siphoDied");
            Assert.False(File.Exists(Path.Combine(dataPath, "dat1.sav")));
            string screen = Look();
            Assert.Contains("Your colony has died", screen);
            // The exact stats line depends on the fixed random state StartRun sets, so the run
            // collects the same nutrition every time.
            Assert.Contains("Nutrition collected: 5 / Zooids killed: 0", screen);

            Play("click Retry\nframes 5");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Contains("[Begin]", Look());
        }

        [Fact]
        public void ZooidsCutOffFromTheHeadDieWithTheZooidTheyHungOn()
        {
            // The colony is built by hand: a stem 1.1 right of the head, a swimmer hung on the
            // stem at 2.1, and a feeder hung directly on the head at -1.1.
            Boot();
            Siphonophore colony = Colony("Colony", Vector2.zero, ZooidAssets.heads[Breed.Sea]);
            Zooid stem = colony.AddZooid(ZooidAssets.structureZooids[Breed.Sea], new List<Zooid> { colony.Head }, new Vector2(1.1f, 0f), 0f);
            Zooid swimmer = colony.AddZooid(ZooidAssets.movementZooids[Breed.Sea], new List<Zooid> { stem }, new Vector2(2.1f, 0f), 0f);
            Zooid feeder = colony.AddZooid(ZooidAssets.utilityZooids[Breed.Sea], new List<Zooid> { colony.Head }, new Vector2(-1.1f, 0f), 0f);
            Play("frames 2");

            // Killing the stem cuts the swimmer off from the head, while the feeder stays attached
            // to the head and lives.
            stem.Damage(100);
            Play("frames 2");

            Assert.False(swimmer.Alive);
            Assert.True(feeder.Alive);
            // The surviving list must be exactly the head and then the feeder, in that order.
            Assert.Equal(new[] { colony.Head, feeder }, colony.zooids);
        }
    }
}
