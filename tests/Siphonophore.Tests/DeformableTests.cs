/*
 * Checks the colony's Deformable soft body on a straight line of three real zooids grown by
 * GrowLine: the head at the origin, a stem 1.1 to its right, and a tip hung on the stem at 2.1.
 * The colony, stem and tip fields are shared by every test and its helpers, and only GrowLine
 * fills them, so each test calls it first. Spread and Distortion measure the line against its rest
 * shape after the tests push, teleport or sample it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Breed = ZooidInfo.ZooidBreed;

namespace SiphoTests
{
    // The soft body that holds a living colony together, with real zooids.
    public class DeformableTests : GameTest
    {
        private Siphonophore colony;
        private Zooid stem;
        private Zooid tip;

        private void GrowLine()
        {
            Boot();
            colony = Colony("Colony", Vector2.zero, ZooidAssets.heads[Breed.Sea]);
            // Two frames pass before growing so the head is settled, and two more after so both
            // new zooids are in the simulation.
            Play("frames 2");
            Zooid structure = ZooidAssets.structureZooids[Breed.Sea];
            stem = colony.AddZooid(structure, new List<Zooid> { colony.Head }, new Vector2(1.1f, 0f), 0f);
            tip = colony.AddZooid(structure, new List<Zooid> { stem }, new Vector2(2.1f, 0f), 0f);
            Play("frames 2");
        }

        private float Spread() => (tip.rig.position - colony.Head.rig.position).magnitude;

        // How far the line head-stem-tip is from its rest shape: its length, and its bend at the stem.
        private float Distortion(float rest)
        {
            // Vector2.Angle gives the unsigned angle, from 0 to 180, between the two segments.
            // Dividing by 90 weighs a right-angle bend like one unit of length error. For example,
            // a spread 0.05 over rest with a 9-degree bend gives 0.05 + 0.1 = 0.15.
            float bend = Vector2.Angle(tip.rig.position - stem.rig.position, stem.rig.position - colony.Head.rig.position);
            return Mathf.Abs(Spread() - rest) + bend / 90f;
        }

        [Fact]
        public void ShapeComesBackAfterAPushAndRigidKeepsIt()
        {
            GrowLine();
            // The rest length is taken right after growth, before any push.
            float rest = Spread();
            // The rigidbody is moved 0.6 sideways to the line, which both stretches the line and
            // bends it at the stem.
            tip.rig.position += new Vector2(0f, 0.6f);
            Play("frames 2");
            float soft = Distortion(rest);
            Play("frames 120");
            Assert.InRange(Distortion(rest), 0f, 0.1f);

            // With rigid set, the same push must be undone within two frames to under 0.001. The
            // soft measurement taken at the same point must stay above 0.01.
            colony.GetComponent<Deformable>().parameters.rigid = true;
            tip.rig.position += new Vector2(0f, 0.6f);
            Play("frames 2");
            float rigid = Distortion(rest);
            Assert.True(rigid < 0.001f && soft > 0.01f, $"rigid {rigid}, soft {soft}");
        }

        [Fact]
        public void TeleportMovesEveryBodyAtOnceAndAtRest()
        {
            GrowLine();
            // The tip gets a velocity so the test can check that teleporting zeroes it.
            tip.rig.velocity = new Vector2(3f, 3f);
            Vector2[] before = colony.zooids.Select(z => z.rig.position).ToArray();
            // The expected shift is taken from the colony transform, and every zooid must move by
            // that same offset, keeping its shape.
            Vector2 offset = new Vector2(50f, -20f) - (Vector2)colony.transform.position;

            colony.TeleportTo(new Vector2(50f, -20f));

            for (int i = 0; i < before.Length; i++)
            {
                Assert.True((colony.zooids[i].transform.position - (Vector3)(before[i] + offset)).magnitude < 0.01f);
                Assert.Equal(Vector2.zero, colony.zooids[i].rig.velocity);
            }
            Assert.True((colony.Position - new Vector2(50f, -20f)).magnitude < 0.01f);
        }

        [Fact]
        public void BlueprintIsTakenFromTheRestShapeAndTheColonyKeepsItsPose()
        {
            GrowLine();
            Vector2 bent = tip.rig.position + new Vector2(0f, 0.5f);
            tip.rig.position = bent;

            // The blueprint is made while the tip is still bent 0.5 up.
            SiphonophoreBlueprintAsset asset = colony.CreateBlueprint();

            // Entry 2 is the tip, the third zooid added. Its recorded position must be back on the
            // x axis, while the live tip stays where it was bent.
            Vector3 restTip = asset.blueprint.entries[2].position;
            Assert.InRange(restTip.x, 2.0f, 2.2f);
            Assert.InRange(restTip.y, -0.05f, 0.05f);
            Assert.Equal(bent, tip.rig.position);
        }
    }
}
