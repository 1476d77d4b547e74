/*
 * Fires each weapon zooid of the start content at a second colony and checks the effect over the
 * following frames. Armed builds the attacker: a breed head at the origin, a SkillManager added,
 * and the weapon grown 1.1 units to its right. Target places a Sea head on the x axis. Fire waits
 * out the skill's starting cooldown, fills energy and activates the skill through SkillManager.
 * The tests then check health, buffs, stuns, projectiles, clouds or positions, and Untouched
 * confirms that a colony took no damage.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace SiphoTests
{
    // Each weapon zooid of the start content, fired through its skill at another colony.
    public class WeaponTests : GameTest
    {
        private static Zooid Head(ZooidInfo.ZooidBreed breed) => ZooidAssets.heads[breed];

        private static Zooid Prefab(string id) => ZooidAssets.allZooids.Single(z => z.info.ID == id);

        // A colony of the breed's head at the origin with the weapon grown on its right, facing right.
        private static Siphonophore Armed(ZooidInfo.ZooidBreed breed, string weapon)
        {
            Siphonophore colony = Colony("Attacker", Vector2.zero, Head(breed));
            // Fire gets the SkillManager from the colony, so one is added here.
            colony.gameObject.AddComponent<SkillManager>();
            // Attached to the head at offset (1.1, 0) with no rotation.
            colony.AddZooid(Prefab(weapon), new List<Zooid> { colony.Head }, new Vector2(1.1f, 0f), 0f);
            return colony;
        }

        private static Siphonophore Target(float x) => Colony("Target", new Vector2(x, 0f), Head(ZooidInfo.ZooidBreed.Sea));

        // Waits out the cooldown that a new skill group starts with, then fires the skill with full energy.
        private static void Fire(Siphonophore colony, Skill skill)
        {
            // The cooldown in seconds times 60 frames, plus 2 spare, rounded up: a 1.5 s cooldown
            // waits CeilToInt(92) = 92 frames.
            Play("frames " + Mathf.CeilToInt(skill.coolDown * 60f + 2f));
            colony.currentEnergy = colony.MaxEnergy;
            colony.GetComponent<SkillManager>().ActivateSkill(skill);
            // Energy must have dropped by at least the cost, which shows the skill really fired.
            Assert.True(colony.currentEnergy <= colony.MaxEnergy - skill.energyCost);
        }

        /// <summary>
        /// Every zooid of the colony is at full health.
        /// </summary>
        private static void Untouched(Siphonophore colony) => Assert.All(colony.zooids, z => Assert.Equal(z.MaxHealth, z.Health));

        [Fact]
        public void ClawStrikesWhenItsAttackClipReachesTheDealDamageEvent()
        {
            Boot();
            Siphonophore attacker = Armed(ZooidInfo.ZooidBreed.Sea, "sea_claw");
            Siphonophore target = Target(2.2f);
            Fire(attacker, WeaponAssets.clawSkill);
            // Three frames in, the claw has not struck yet; ten frames later the target has lost 3
            // health.
            Play("frames 3");
            Assert.Equal(target.Head.MaxHealth, target.Head.Health);

            Play("frames 10");
            Assert.Equal(target.Head.MaxHealth - 3, target.Head.Health);
            Untouched(attacker);
        }

        [Fact]
        public void FlakShotsHitAnotherColonyAndGoBackToTheirPool()
        {
            Boot();
            Siphonophore attacker = Armed(ZooidInfo.ZooidBreed.Alien, "alien_flak");
            Siphonophore target = Target(4.5f);
            Fire(attacker, WeaponAssets.flakSkill);
            // One firing puts three projectiles in play at once.
            Assert.Equal(3, Object.FindObjectsOfType<Projectile>().Length);

            Play("frames 120");
            // 2 to 4 damage is allowed. No Projectile is found afterwards because
            // FindObjectsOfType skips inactive objects, so pooled shots have been deactivated.
            Assert.InRange(target.Head.Health, target.Head.MaxHealth - 4, target.Head.MaxHealth - 2);
            Assert.Empty(Object.FindObjectsOfType<Projectile>());
            Untouched(attacker);
        }

        [Fact]
        public void ChainsawThrustsTheSpikeThroughAZooidAheadAndDrawsItBack()
        {
            Boot();
            Siphonophore attacker = Armed(ZooidInfo.ZooidBreed.Bug, "bug_spike");
            Siphonophore target = Target(3.6f);
            // The spike is the child body that carries the RelativeJoint2D.
            Transform spike = attacker.zooids[1].GetComponentInChildren<RelativeJoint2D>().transform;
            Fire(attacker, WeaponAssets.chainsawSkill);
            Assert.Equal(target.Head.MaxHealth, target.Head.Health);

            Play("frames 12");
            // Twelve frames in, the spike is past x 3, into the target's head at 3.6, and has hurt
            // it.
            Assert.True(spike.position.x > 3f);
            Assert.True(target.Head.Health < target.Head.MaxHealth);
            Play("frames 150");
            Transform body = attacker.zooids[1].transform;
            // Drawn back, the spike sits 0.75–0.85 ahead of its zooid.
            Assert.InRange(spike.position.x - body.position.x, 0.75f, 0.85f);

            // The spike is a body of its own: it rides ahead of the zooid as the colony swims, not dragged twice.
            for (int i = 0; i < 10; i++)
            {
                // The whole colony is pushed left at 3 units per second for 10 frames, and the
                // spike keeps the same offset.
                foreach (Zooid zooid in attacker.zooids) zooid.rig.velocity = new Vector2(-3f, 0f);
                Play("frames 1");
            }
            Assert.InRange(spike.position.x - body.position.x, 0.75f, 0.85f);
            Untouched(attacker);
        }

        [Fact]
        public void GrappleBitesNothingOffItsLayersAndAfterAMissIsDrawnBackAtFullForce()
        {
            Boot();
            Siphonophore attacker = Armed(ZooidInfo.ZooidBreed.Bug, "bug_hook");
            RelativeJoint2D cord = attacker.zooids[1].GetComponentInChildren<RelativeJoint2D>();
            // The cord's full force before firing, compared against after the miss.
            float force = cord.maxForce;
            // A body on the muck clouds' layer in the hook's way: the hook pushes it along.
            GameObject cloud = new GameObject("Cloud");
            // A free body on the cloud layer, placed at x 3.2 in the hook's path.
            cloud.layer = GameLayers.CloudLayer;
            cloud.transform.position = new Vector3(3.2f, 0f, 0f);
            cloud.AddComponent<Rigidbody2D>();
            cloud.AddComponent<CircleCollider2D>().radius = 0.5f;

            Fire(attacker, WeaponAssets.hookSkill);
            Play("frames 20");
            // The hook's FixedJoint2D has no connected body, so it did not bite the cloud.
            Assert.Null(cord.GetComponent<FixedJoint2D>().connectedBody);
            Play("frames 25");
            // After the miss the cord pulls back at its full force again.
            Assert.Equal(force, cord.maxForce);
        }

        [Fact]
        public void LeechDrainsWhatItTouchesToHealItsColony()
        {
            Boot();
            Siphonophore attacker = Armed(ZooidInfo.ZooidBreed.Alien, "alien_leech");
            Siphonophore target = Target(2.2f);
            Fire(attacker, WeaponAssets.leechSkill);
            // The head is wounded after firing, so the leech's regeneration has something to heal.
            attacker.Head.Damage(4);
            Play("frames 200");

            // Two bites in the skill's 2.05 s, each a point of regeneration that the wounded head grows back.
            Assert.Equal(target.Head.MaxHealth - 2, target.Head.Health);
            Assert.Equal(attacker.Head.MaxHealth - 2, attacker.Head.Health);
            Assert.Equal(attacker.zooids[1].MaxHealth, attacker.zooids[1].Health);
        }

        [Fact]
        public void MineBurstsOnAnotherColonyThrowingItAwayIntoMuck()
        {
            Boot();
            Siphonophore attacker = Armed(ZooidInfo.ZooidBreed.Bone, "bone_mine");
            Siphonophore target = Target(3.5f);
            Fire(attacker, WeaponAssets.mineSkill);
            // The mine exists right after firing.
            Mine mine = Object.FindObjectOfType<Mine>();
            Assert.NotNull(mine);
            Play("frames 30");

            // The burst mine is deactivated, leaves four muck clouds owned by the attacker, and
            // throws the target from 3.5 past 4.2 without damage. 300 frames later the clouds are
            // gone.
            Assert.False(mine.gameObject.activeSelf);
            MuckCloud[] clouds = Object.FindObjectsOfType<MuckCloud>();
            Assert.Equal(4, clouds.Length);
            Assert.All(clouds, c => Assert.Same(attacker, c.owner));
            Assert.True(target.Head.transform.position.x > 4.2f);
            Untouched(target);
            Play("frames 300");
            Assert.Empty(Object.FindObjectsOfType<MuckCloud>());
        }

        [Fact]
        public void PoisonCloudsPoisonOtherColoniesNotTheirOwn()
        {
            Boot();
            Siphonophore attacker = Armed(ZooidInfo.ZooidBreed.Sea, "sea_poison");
            Siphonophore target = Target(2.4f);
            Fire(attacker, WeaponAssets.poisonSkill);
            Play("frames 2");
            // Two frames in, the target carries the poison debuff and no attacker zooid does.
            Assert.True(target.Head.BuffManager.HasBuff(WeaponAssets.poisonDebuff));
            Assert.DoesNotContain(attacker.zooids, z => z.BuffManager.HasBuff(WeaponAssets.poisonDebuff));

            Play("frames 150");
            // 2 to 3 points of poison damage after 150 frames.
            Assert.InRange(target.Head.Health, target.Head.MaxHealth - 3, target.Head.MaxHealth - 2);
            Untouched(attacker);
        }

        [Fact]
        public void VoltStunsNearbyZooidsOfOtherColoniesForAWhile()
        {
            Boot();
            Siphonophore attacker = Armed(ZooidInfo.ZooidBreed.Alien, "alien_volter");
            Siphonophore target = Target(2.5f);
            Fire(attacker, WeaponAssets.voltSkill);

            // Stunned as soon as the skill fires; 160 frames later the stun is over.
            Assert.True(target.Head.Stunned);
            Assert.DoesNotContain(attacker.zooids, z => z.Stunned);
            Play("frames 160");
            Assert.False(target.Head.Stunned);
        }

        [Fact]
        public void PusherPushesWhatIsAheadAndIsPushedBack()
        {
            Boot();
            Siphonophore attacker = Armed(ZooidInfo.ZooidBreed.Sea, "sea_pusher");
            Siphonophore target = Target(3f);
            Fire(attacker, WeaponAssets.pushSkill);
            Play("frames 60");
            // The target is pushed from 3 past 5, and the attacker is pushed back from 0 past −1.
            Assert.True(target.Head.transform.position.x > 5f);
            Assert.True(attacker.Head.transform.position.x < -1f);
        }

        [Fact]
        public void SpawnerSpitsOutAMinionOfItsFactionThatGrowsItsBlueprint()
        {
            Boot();
            Siphonophore attacker = Armed(ZooidInfo.ZooidBreed.Bone, "bone_spawner");
            // A new faction, so the minion is shown to share the attacker's own.
            attacker.Faction = ScriptableObject.CreateInstance<Faction>();
            Fire(attacker, WeaponAssets.spawnSkill);
            Play("frames 5");

            Siphonophore minion = Object.FindObjectOfType<Enemy>().Siphonophore;
            Assert.Same(attacker.Faction, minion.Faction);
            // The minion's zooids in the blueprint's order: its head, then a claw.
            Assert.Equal(new[] { "bone_head", "sea_claw" }, minion.zooids.Select(z => z.info.ID));
            // One unit ahead of the spawner (at x 1.1), with its claw beside its head as the blueprint has it.
            Assert.InRange(minion.Head.transform.position.x, 1.9f, 2.4f);
            Assert.InRange(minion.zooids[1].transform.position.x - minion.Head.transform.position.x, 1f, 1.2f);
        }
    }
}
