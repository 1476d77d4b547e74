/*
 * Checks scenery and wildlife made from the start content: obstacles that break when rammed,
 * critters that swim and die on spikes, and how each area spreads scenery around the player. Spawn
 * instantiates a prefab at a position, rotated about z, and returns the requested component.
 * CountAroundThePlayer asserts which scenery kinds the current area has and returns spike and
 * obstacle counts, so two areas can be compared.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace SiphoTests
{
    // The area scenes' scenery and life, as the start content's prefabs and spawners make them.
    public class EnvironmentTests : GameTest
    {
        private static T Spawn<T>(GameObject prefab, Vector2 position, float angle = 0f) where T : Component
        {
            // The angle is in degrees around z; GetComponent gives null if the prefab has no T.
            return Object.Instantiate(prefab, position, Quaternion.Euler(0f, 0f, angle)).GetComponent<T>();
        }

        [Fact]
        public void ObstacleBreaksAfterThreeHardKnocksIntoFoodAndIsGone()
        {
            Boot();
            Siphonophore colony = Colony("Rammer", Vector2.zero, ZooidAssets.heads[ZooidInfo.ZooidBreed.Sea]);
            // The obstacle stands 2.5 right of the colony's head, in the path of the push below.
            DestructibleObstacle obstacle = Spawn<DestructibleObstacle>(EnvironmentAssets.obstacle, new Vector2(2.5f, 0f));
            Play("frames 2");

            int knocks = 0;
            // Knocks are capped at 5, so an obstacle that never breaks ends the loop with a wrong
            // count instead of running forever.
            while (obstacle != null && knocks < 5)
            {
                Assert.True(obstacle.IsAlive());
                knocks++;
                // Each knock moves the colony back to the origin, waits one frame, then launches
                // the head right at 8 units per second.
                colony.TeleportTo(Vector2.zero);
                Play("frames 1");
                colony.Head.rig.velocity = new Vector2(8f, 0f);
                // Each knock gets at most 40 frames and stops early once the obstacle is destroyed
                // or dead.
                for (int frame = 0; frame < 40 && obstacle != null && obstacle.IsAlive(); frame++) Play("frames 1");
            }

            Assert.Equal(3, knocks);
            // Unity's == compares a destroyed object equal to null, so this checks the obstacle is
            // gone, not just dead.
            Assert.True(obstacle == null);
            // Consumables within 1 unit of the obstacle's spot are counted as its food drop, which
            // must be 2 to 4.
            int dropped = Object.FindObjectsOfType<Consumable>().Count(f => ((Vector2)f.transform.position - new Vector2(2.5f, 0f)).magnitude < 1f);
            Assert.InRange(dropped, 2, 4);
        }

        [Fact]
        public void CritterSwimsIntoASpikeDiesAndStopsSwimming()
        {
            Boot();
            Critter critter = Spawn<Critter>(EnvironmentAssets.critter, Vector2.zero);
            Rigidbody2D body = critter.GetComponent<Rigidbody2D>();
            Play("frames 30");
            Assert.True(critter.IsAlive());
            // After 30 frames the critter must be swimming in +x, both moving and already past
            // 0.2, so a spike placed ahead lies in its path.
            Assert.True(body.velocity.x > 0.5f && body.position.x > 0.2f);

            // The spike is placed 1.2 ahead of the critter's current position.
            Spawn<EnvironmentSpike>(EnvironmentAssets.spike, body.position + new Vector2(1.2f, 0f));
            Play("frames 60");
            Assert.False(critter.IsAlive());

            // After death the body may drift until it settles. Over 120 more frames its speed must
            // stay under 0.05 and its travel under 0.1.
            Vector2 resting = body.position;
            Play("frames 120");
            Assert.True(body.velocity.magnitude < 0.05f);
            Assert.True((body.position - resting).magnitude < 0.1f);
        }

        [Fact]
        public void EachAreaPlacesSceneryAndLifeAroundThePlayerAndTheDropOffIsSpikier()
        {
            StartRun();
            int[] shallows = CountAroundThePlayer("The Shallows");
            // GoToNextLevel is followed by 240 frames so the next area can load and fill before
            // counting.
            GameplaySceneLoader.Instance.GoToNextLevel();
            Play("frames 240");
            int[] dropOff = CountAroundThePlayer("The Drop-off");

            // The drop-off must have strictly more spikes and strictly more obstacles than the
            // shallows.
            Assert.True(dropOff[0] > shallows[0], "spikes " + shallows[0] + " then " + dropOff[0]);
            Assert.True(dropOff[1] > shallows[1], "obstacles " + shallows[1] + " then " + dropOff[1]);
        }

        // Spikes and obstacles in the area the player is in, after checking that it has all its kinds of scenery
        // and nothing solid near the start.
        private static int[] CountAroundThePlayer(string zone)
        {
            // The area's name must appear in what look prints, confirming the player is in the
            // expected area.
            Assert.Contains(zone, Look());
            Assert.Single(Object.FindObjectsOfType<Background>());
            Assert.NotEmpty(Object.FindObjectsOfType<Rock>());
            Assert.NotEmpty(Object.FindObjectsOfType<DeepRock>());
            Assert.NotEmpty(Object.FindObjectsOfType<Critter>());
            Component[] solids = Object.FindObjectsOfType<Rock>().Cast<Component>()
                .Concat(Object.FindObjectsOfType<EnvironmentSpike>()).Concat(Object.FindObjectsOfType<DestructibleObstacle>()).ToArray();
            // Every rock, spike and obstacle must be at least 8 units from the world origin.
            Assert.All(solids, s => Assert.True(((Vector2)s.transform.position).magnitude >= 8f, s.name + " at " + s.transform.position));
            Assert.All(Object.FindObjectsOfType<EnvironmentSpike>(), s => Assert.Equal(GameLayers.SpikeLayer, s.gameObject.layer));
            // Index 0 holds the spike count and index 1 the obstacle count, the order the caller
            // compares.
            return new[] { Object.FindObjectsOfType<EnvironmentSpike>().Length, Object.FindObjectsOfType<DestructibleObstacle>().Length };
        }
    }
}
