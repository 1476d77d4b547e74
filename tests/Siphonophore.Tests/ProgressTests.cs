/*
 * Checks breed unlocking and colony connectivity by calling LongtermProgress and Graph directly,
 * without scripted input. The progress test listens to the static achievement event and adds DNA
 * in two steps that cross 100. It then restarts the game and replays the earned achievements, so
 * the listener must be removed before the test ends. The graph test links zooids by hand into a
 * small tree and asks which ones have lost their path to the head.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Breed = ZooidInfo.ZooidBreed;

namespace SiphoTests
{
    public class ProgressTests : GameTest
    {
        [Fact]
        public void BreedUnlocksAtOneHundredDnaRaisesItsAchievementAndSurvivesARestart()
        {
            // Records every achievement the event raises, in order, so that the exact sequence can
            // be compared below.
            var earned = new List<LongtermProgress.AchievementID>();
            System.Action<LongtermProgress.AchievementID> listener = earned.Add;
            LongtermProgress.onAchievementEarned += listener;
            try
            {
                Assert.True(LongtermProgress.IsUnlocked(Breed.Sea));
                // 60 is under the 100 needed, so there is no unlock and no achievement yet.
                LongtermProgress.AddBreedUnlockProgress(Breed.Bug, 60);
                Assert.False(LongtermProgress.IsUnlocked(Breed.Bug));
                Assert.Empty(earned);

                // 60 + 70 = 130 passes 100. The progress then reads 100, so the stored total stops
                // at 100 rather than reaching 130.
                LongtermProgress.AddBreedUnlockProgress(Breed.Bug, 70);
                Assert.True(LongtermProgress.IsUnlocked(Breed.Bug));
                Assert.Equal(100, LongtermProgress.GetProgressTowards(Breed.Bug));
                Assert.Equal(new[] { LongtermProgress.AchievementID.ACH_BUG_BREED_UNLOCKED }, earned);

                // Bug is read as unlocked after Restart, so the unlock outlives the restart. The
                // list is cleared so that only the replay below is counted.
                Restart();
                earned.Clear();
                Assert.True(LongtermProgress.IsUnlocked(Breed.Bug));
                Assert.False(LongtermProgress.IsUnlocked(Breed.Bone));
                // Only the Bug achievement is expected from the replay, since Bone was never
                // unlocked.
                LongtermProgress.PingAllAchievements();
                Assert.Equal(new[] { LongtermProgress.AchievementID.ACH_BUG_BREED_UNLOCKED }, earned);
            }
            finally
            {
                // The event is static, so a listener left attached would keep collecting
                // achievements raised in later tests.
                LongtermProgress.onAchievementEarned -= listener;
            }
        }
    }

    public class GraphTests
    {
        /// <summary>
        /// AddConnection is expected to fill the neighbor lists on both sides; the check on
        /// head.neighbors at the end relies on that.
        /// </summary>
        private static Zooid MakeZooid(ZooidType type)
        {
            var zooid = new GameObject(type.ToString()).AddComponent<Zooid>();
            zooid.zooidType = type;
            zooid.neighbors = new List<Zooid>();
            return zooid;
        }

        [Fact]
        public void NodesCutOffFromTheHeadOnlyThroughStructureAreDisconnected()
        {
            var graph = new Graph();
            Zooid head = MakeZooid(ZooidType.Head);
            Zooid bridge = MakeZooid(ZooidType.Structure);
            Zooid far = MakeZooid(ZooidType.Structure);
            Zooid weapon = MakeZooid(ZooidType.Combat);
            Zooid side = MakeZooid(ZooidType.Structure);
            Zooid eater = MakeZooid(ZooidType.Utility);
            Zooid behindEater = MakeZooid(ZooidType.Structure);
            // Shape: head–bridge–far–weapon as a chain, side beside the head, and
            // head–eater–behindEater.
            graph.AddConnection(head, bridge);
            graph.AddConnection(bridge, far);
            graph.AddConnection(far, weapon);
            graph.AddConnection(head, side);
            graph.AddConnection(head, eater);
            graph.AddConnection(eater, behindEater);

            var disconnected = new List<Zooid>();
            // Only behindEater is expected, so a path counts only through Head and Structure
            // zooids. weapon stays connected at the end of a Structure chain. behindEater lies
            // behind the Utility eater and is cut off, though the eater itself stays connected.
            graph.GetDisconnectedNodes(head, disconnected);
            Assert.Equal(new[] { behindEater }, disconnected);

            disconnected.Clear();
            // The third argument treats bridge as already gone, so far and weapon join
            // behindEater. The results are compared as sets because their order is not fixed.
            graph.GetDisconnectedNodes(head, disconnected, bridge);
            Assert.Equal(new HashSet<Zooid> { far, weapon, behindEater }, new HashSet<Zooid>(disconnected));

            // Removing the node for real gives the same set and also takes bridge out of the
            // head's neighbor list.
            graph.RemoveNode(bridge);
            disconnected.Clear();
            graph.GetDisconnectedNodes(head, disconnected);
            Assert.Equal(new HashSet<Zooid> { far, weapon, behindEater }, new HashSet<Zooid>(disconnected));
            Assert.DoesNotContain(bridge, head.neighbors);
        }
    }
}
