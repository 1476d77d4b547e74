using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

namespace SiphoTests
{
    // The boss lairs: each boss waits at its spawn north of the arriving player, fights as its AI says, and its
    // death ends the fight (BossKilled) with its achievement on Steam.
    public class BossTests : GameTest
    {
        // A run whose area is the lair of environment e, level l (its last area), the boss grown.
        private static Siphonophore Lair(int e, int l, string achievement, out Siphonophore player)
        {
            // Cleared first, so the value that Kill reads can only come from this fight and not
            // from an earlier test.
            if (achievement != null) SteamUserStats.ClearAchievement(achievement);
            player = StartRun();
            // The run's first area is unloaded before the lair loads. Length - 1 picks the level's
            // last area, where the boss is.
            GameSceneManager.UnloadLoadedAreaScene();
            GameSceneManager.LoadArea(e, l, GameSceneManager.gameScenes.environments[e].levels[l].areas.Length - 1);
            // 120 frames let the boss grow and the BossBattleManager take it up as its boss.
            Play("frames 120");
            return Object.FindObjectOfType<BossBattleManager>().boss;
        }

        // The head dies as combat kills it: the fight is won, and the achievement reaches Steam (when it has one).
        private static void Kill(Siphonophore boss, Siphonophore player, string achievement, bool expected)
        {
            // The flag must be unset before the blow, so the true read below comes from this kill.
            Assert.False(BossBattleManager.BossKilled);
            boss.Head.Damage(100, player);
            Play("frames 30");
            // Unity's == treats a destroyed object as null. Assert.Null would compare the
            // reference only and fail.
            Assert.True(boss == null);
            Assert.True(BossBattleManager.BossKilled);
            if (achievement == null) return;
            SteamUserStats.GetAchievement(achievement, out bool achieved);
            Assert.Equal(expected, achieved);
        }

        /// <summary>
        /// Progress below 1 means the skill is still cooling down, so the boss has used it
        /// recently.
        /// </summary>
        private static bool Cooling(Siphonophore boss, Skill skill) => boss.GetComponent<SkillManager>().GetCooldownProgress(skill) < 1f;

        [Fact]
        public void ThePlantFiresMinesFromItsSpawnTurnsItsSpikesOnAColonyThatComesCloseAndDies()
        {
            Siphonophore boss = Lair(0, 0, "ACH_BUG_BOSS_KILLED", out Siphonophore player);
            // Its mines last 10 s, and it lays the next once its energy allows: one is out within 15 s.
            bool mined = false;
            // The loop allows 90 rounds of 10 frames, 900 frames in all, and stops at the first
            // active mine.
            for (int i = 0; i < 90 && !mined; i++)
            {
                Play("frames 10");
                mined = Object.FindObjectsOfType<Mine>().Any(m => m.gameObject.activeInHierarchy);
            }
            Assert.True(mined);
            // Laying mines does not take it more than 1.5 from its spawn.
            Assert.True((boss.Position - BossAssets.plantSpawn).magnitude < 1.5f, "at " + boss.Position);

            player.TeleportTo(boss.Position + new Vector2(0f, -4.5f));
            bool struck = false;
            for (int i = 0; i < 12 && !struck; i++)
            {
                Play("frames 10");
                // A chainsaw skill that is cooling shows the spikes have struck.
                struck = Cooling(boss, WeaponAssets.chainsawSkill);
            }
            Assert.True(struck);
            // It turns its back, where the spikes are, to the colony.
            float turn = 180f;
            for (int i = 0; i < 40 && turn > 30f; i++)
            {
                Play("frames 10");
                // The target is the direction from the colony to the boss, so matching it puts the
                // boss's back toward the colony. DeltaAngle takes the short way round, which keeps
                // the turn between 0 and 180.
                turn = Mathf.Abs(Mathf.DeltaAngle(boss.Rotation, Math2D.Angle(boss.Position - player.Position)));
            }
            Assert.InRange(turn, 0f, 30f);

            Kill(boss, player, "ACH_BUG_BOSS_KILLED", true);
        }

        // A colony ahead of its spikes is struck anywhere within their range of 8, though too far to attack.
        [Fact]
        public void ThePlantStrikesAColonyItsSpikesPointAtWithinTheirRange()
        {
            Siphonophore boss = Lair(0, 0, null, out Siphonophore player);
            Play("frames 60");
            // From the start position the colony is out of reach, so nothing has struck yet.
            Assert.False(Cooling(boss, WeaponAssets.chainsawSkill));
            Zooid spike = boss.zooidsByType[ZooidType.Combat].First(z => z.info.ID == "bug_spike");
            // 6 along the spike's facing is inside its range of 8.
            player.TeleportTo(spike.rig.position + Math2D.AngleToVector(spike.rig.rotation) * 6f);
            Play("frames 5");
            Assert.True(Cooling(boss, WeaponAssets.chainsawSkill));
        }

        [Fact]
        public void TheUnderwaterBossOpensWithAPushAndClawsThenLungesAtAColonyAndDies()
        {
            Siphonophore boss = Lair(0, 1, "ACH_UNDERWATER_BOSS_KILLED", out Siphonophore player);
            // Both skills are cooling on arrival, so the push and the claws were used in its first
            // 120 frames.
            Assert.True(Cooling(boss, WeaponAssets.pushSkill));
            Assert.True(Cooling(boss, WeaponAssets.clawSkill));
            Play("frames 240");
            Assert.True((boss.Position - BossAssets.underwaterSpawn).magnitude < 1.5f, "at " + boss.Position);

            // Near it, it lunges at the colony, then swims back to its spawn to lunge again.
            player.TeleportTo(boss.Position + new Vector2(0f, -6f));
            // The colony sits straight south of the boss, so y alone tracks the lunge and the
            // return.
            float spawn = BossAssets.underwaterSpawn.y;
            bool lunged = false, back = false;
            for (int i = 0; i < 180 && !back; i++)
            {
                Play("frames 5");
                // |= latches the lunge once the boss has dipped 2 below its spawn. back turns true
                // only after that, once it has risen above the line again.
                lunged |= boss.Position.y < spawn - 2f;
                back = lunged && boss.Position.y > spawn - 2f;
            }
            Assert.True(back, "at " + boss.Position);

            Kill(boss, player, "ACH_UNDERWATER_BOSS_KILLED", true);
        }
    

        // Its weapons face its foe: those turned away are ungrown while it has more than three, one facing a foe
        // that moves is regrown.
        private static bool Facing(Siphonophore boss, Siphonophore player, Zooid weapon) =>
            Mathf.Abs(Mathf.DeltaAngle(Math2D.Angle((Vector2)weapon.transform.position - boss.Position), Math2D.Angle(player.Position - boss.Position))) < 45f;

        [Fact]
        public void TheAlienKeepsTheWeaponsFacingItsFoeFleesAtLowValueWithItsPowerupAndDies()
        {
            Siphonophore boss = Lair(1, 2, null, out Siphonophore player);
            Play("frames 120");
            Assert.True((boss.Position - BossAssets.alienSpawn).magnitude < 1.5f, "at " + boss.Position);
            Zooid[] weapons = boss.zooidsByType[ZooidType.Combat].ToArray();
            // It arrives with exactly three weapons.
            Assert.Equal(3, weapons.Length);
            // At least one of them is turned away from the colony.
            Assert.Contains(weapons, w => !Facing(boss, player, w));

            // Its front spitter, ungrown while the foe was behind it, grows back (given its cost) with the foe ahead.
            boss.AddNutrition(10, true);
            // 8 straight ahead along its facing.
            player.TeleportTo(boss.Position + Math2D.AngleToVector(boss.Rotation) * 8f);
            bool regrown = false;
            for (int i = 0; i < 40 && !regrown; i++)
            {
                Play("frames 10");
                // A regrown weapon is one that is not among the three it started with.
                regrown = boss.zooidsByType[ZooidType.Combat].Any(w => !weapons.Contains(w) && Facing(boss, player, w));
            }
            Assert.True(regrown);

            // Broken down to a value of 100, it sheds its body for a head with fins, and eats its powerup.
            while (boss.TotalZooidValue > 100)
            {
                // Each pass removes one non-head, non-weapon zooid, one frame apart, until the
                // value is 100 or less.
                boss.zooids.Last(z => z.zooidType != ZooidType.Head && z.zooidType != ZooidType.Combat).Damage(100, player);
                Play("frames 1");
            }
            Play("frames 30");
            // Only the head and two fins are left, so the weapons have been shed as well.
            Assert.Equal(new[] { "alien_head", "alien_movement", "alien_movement" }, boss.zooids.Select(z => z.info.ID));
            float force = ZooidAssets.heads[ZooidInfo.ZooidBreed.Alien].stats.movementForce.Value;
            // Eating the powerup adds its base movement force to the head's own force. The check
            // is to three decimals.
            Assert.Equal(force + SkillAssets.powerupBuff.stats.movementForce.valueBase, boss.Head.stats.movementForce.Value, 3);

            // The alien has no achievement, so expected is not read.
            Kill(boss, player, null, false);
        }
    }
}
