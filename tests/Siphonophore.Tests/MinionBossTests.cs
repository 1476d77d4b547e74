using System.Linq;
using System.Reflection;
using Steamworks;
using UnityEngine;
using Xunit;

namespace SiphoTests
{
    // The Frankenstein and Bone bosses in their lairs: how they open a fight, what lifts Frankenstein's shield,
    // when Bone raises minions, and the defeat of each (its achievement, the fight won, the end of the game).
    public class MinionBossTests : GameTest
    {
        // A run that dives into a lair of environment 1 (its level's last area) and stays there the frames given.
        private static Siphonophore EnterLair(int level, int frames)
        {
            Siphonophore player = StartRun();
            GameSceneManager.UnloadLoadedAreaScene();
            // An area's last index, Length - 1, is the lair.
            GameSceneManager.LoadArea(1, level, GameSceneManager.gameScenes.environments[1].levels[level].areas.Length - 1);
            Play("frames " + frames);
            return player;
        }

        private static Siphonophore Boss() => Object.FindObjectOfType<BossBattleManager>().boss;

        private static int Minions(Siphonophore boss) => boss.GetComponent<MinionMaster>().MinionCount;

        // Its head killed as combat kills it: the achievement reaches Steam, the fight is won, and, the last
        // environment's boss, the end screen fades in.
        private static void KillAndSeeTheEnd(Siphonophore boss, string achievement)
        {
            Assert.False(BossBattleManager.BossKilled);
            // 100 damage kills the head outright.
            boss.Head.Damage(100);
            // 600 frames cover the death, the achievement and the end screen's fade-in.
            Play("frames 600");
            Assert.True(boss == null);
            SteamUserStats.GetAchievement(achievement, out bool achieved);
            Assert.True(achieved);
            Assert.True(BossBattleManager.BossKilled);
            Assert.Contains("The deep is yours", Look());
        }

        [Fact]
        public void FrankensteinGrowsShieldedWaitsAtItsSpawnAndAttacksAPlayerNearby()
        {
            Siphonophore player = EnterLair(0, 600);
            Siphonophore boss = Boss();
            // Its blueprint's 13 zooids (now and then one grows only later, from food).
            Assert.InRange(boss.ZooidCount, 11, 13);
            Assert.InRange((boss.Position - new Vector2(0f, 18f)).magnitude, 0f, 1.5f);
            Assert.Equal(2, Object.FindObjectsOfType<BossMinionFrankenstein>().Length);
            // While shielded, damage leaves no health deficit.
            boss.Head.Damage(5);
            Assert.Equal(0, boss.TotalHealthDeficit);

            // Nothing happens while the player keeps away; brought close, it leaves its post to lunge, firing the
            // weapons on the player's side.
            int attacks = 0;
            // Only offensive skills count as attacks.
            boss.GetComponent<SkillManager>().onSkillActivated += skill => attacks += skill.skillType == Skill.SkillType.Offensive ? 1 : 0;
            Play("frames 120");
            Assert.Equal(0, attacks);
            Assert.InRange((boss.Position - new Vector2(0f, 18f)).magnitude, 0f, 1.5f);
            // The player is put 7 below the boss, within its reach.
            player.TeleportTo(boss.Position + new Vector2(0f, -7f));
            Play("frames 180");
            Assert.True(attacks > 0);
            // More than 2 from its post is past the 1.5 allowed while it waited.
            Assert.True((boss.Position - new Vector2(0f, 18f)).magnitude > 2f);
        }

        [Fact]
        public void FrankensteinsShieldLiftsWithItsLastOtherZooidItsMinionsEnrageAndItsDeathEndsTheGame()
        {
            EnterLair(0, 600);
            Siphonophore boss = Boss();
            // The list is copied because each Die changes boss.zooids.
            foreach (Zooid zooid in boss.zooids.Where(z => z != boss.Head).ToList())
            {
                zooid.Die();
                Play("frames 2");
                // The shell must stay while any other zooid lives and lift with the last.
                Assert.True(boss.Head.protectedByShell == boss.ZooidCount > 1);
            }
            Assert.False(boss.Head.protectedByShell);
            Play("frames 360");
            // enraged is private and is read by reflection.
            FieldInfo enraged = typeof(BossMinionFrankenstein).GetField("enraged", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.All(Object.FindObjectsOfType<BossMinionFrankenstein>(), m => Assert.True((bool)enraged.GetValue(m)));

            KillAndSeeTheEnd(boss, "ACH_FRANKENSTEIN_BOSS_KILLED");
        }

        [Fact]
        public void BoneGrowsBranchesStaysAtItsSpawnAndStunsAPlayerWhoComesClose()
        {
            Siphonophore player = EnterLair(1, 720);
            Siphonophore boss = Boss();
            Assert.True(boss.ZooidCount > 16, "zooids " + boss.ZooidCount);
            // Past each end of the spine a branch grows, its first side zooid on its right-hand side.
            Vector2[] sides = boss.zooids.Where(z => z.zooidType != ZooidType.Structure).Select(z => (Vector2)boss.transform.InverseTransformPoint(z.transform.position)).ToArray();
            Assert.True(sides.First(p => p.y > 3.5f).x > 0f);
            Assert.True(sides.First(p => p.y < -3.5f).x < 0f);
            Assert.InRange((boss.Position - new Vector2(0f, 17f)).magnitude, 0f, 1f);

            // 2.6 below the boss is close enough for the stun.
            player.TeleportTo(boss.Position + new Vector2(0f, -2.6f));
            Play("frames 30");
            Assert.True(player.Head.BuffManager.HasBuff(WeaponAssets.shockDebuff));
            Assert.InRange((boss.Position - new Vector2(0f, 17f)).magnitude, 0f, 1f);
        }

        [Fact]
        public void BoneRaisesMinionsOnlyOnceHurtAndItsDeathEndsTheGame()
        {
            EnterLair(1, 1200);
            Siphonophore boss = Boss();
            // Over 20 seconds have passed, so time alone raises no minions.
            Assert.True(Time.time > 20f);
            Assert.Equal(0, Minions(boss));

            // One point of damage to a single structure zooid counts as hurt.
            boss.zooidsByType[ZooidType.Structure].Last().Damage(1);
            Play("frames 120");
            Assert.True(Minions(boss) > 0);

            KillAndSeeTheEnd(boss, "ACH_BONE_BOSS_KILLED");
        }
    }
}
