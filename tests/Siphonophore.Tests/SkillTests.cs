/*
 * Tests firing skills by held keys and mouse buttons, swapping and rebinding slots in build mode,
 * and how buffs stack and expire. RunWithGrown feeds the colony, grows the given prefabs round the
 * head through build-mode clicks, and waits out the new skills' starting cooldown. Slot picks
 * skill slots by their screen position from left to right. Bursting detects the Burst skill
 * through the head's movement force multiplier.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace SiphoTests
{
    // Skills on their keys (bound in the order the colony gains them) and the buffs on zooids.
    public class SkillTests : GameTest
    {
        // A run whose colony has grown these zooids round its head, picked by a click on their build elements,
        // then waited out the cooldown that each new skill starts with.
        private static Siphonophore RunWithGrown(params Zooid[] prefabs)
        {
            Siphonophore player = StartRun();
            // Five triple food pickups are dropped under the head, ten frames apart, to pay for
            // the growth below.
            for (int i = 0; i < 5; i++)
            {
                GameParameters.Instance.foodPrefabTriple.Create(player.Head.transform.position + new Vector3(0f, -0.8f, 0f), Quaternion.identity);
                Play("frames 10");
            }
            Play("tap Space\nframes 40");
            for (int i = 0; i < prefabs.Length; i++)
            {
                // Single throws unless exactly one build element shows this prefab.
                Vector3 element = Object.FindObjectsOfType<BuildElementUI>().Single(e => e.ZooidPrefab == prefabs[i]).transform.position;
                // The i-th zooid goes 1.1 units out at 120° × i (0°, 120°, 240°), so up to three
                // grown zooids do not overlap.
                Vector3 beside = Camera.main.WorldToScreenPoint(player.Head.transform.position + Quaternion.Euler(0f, 0f, 120f * i) * new Vector3(1.1f, 0f, 0f));
                Play(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}\ntap Mouse0\nframes 2\nmouse {2} {3}\nframes 3\ntap Mouse0\nframes 3",
                    element.x, element.y, beside.x, beside.y));
            }
            // Leaves build mode and waits 780 frames, the wait this helper uses for the new
            // skills' starting cooldown.
            Play("tap Space\nframes 780");
            return player;
        }

        private static Zooid Sea(string id) => ZooidAssets.allZooids.Single(z => z.info.ID == id);

        /// <summary>
        /// Index 0 is the leftmost slot.
        /// </summary>
        private static SkillUIElement Slot(int index) => Object.FindObjectsOfType<SkillUIElement>().OrderBy(s => s.transform.position.x).ElementAt(index);

        private static string MouseOverSlot(int index)
        {
            Vector3 centre = Slot(index).transform.position;
            return string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", centre.x, centre.y);
        }

        /// <summary>
        /// A positive movement force multiplier on the head marks a burst in progress.
        /// </summary>
        private static bool Bursting(Siphonophore player) => player.Head.stats.movementForce.valueMultiplier > 0f;

        [Fact]
        public void HoldingASkillKeyFiresItAndThenWaitsForItsCooldown()
        {
            Siphonophore player = StartRun();
            // 200 frames let energy build up; the mouse position sets the direction.
            Play("frames 200\nmouse 960 700");
            float energy = player.currentEnergy;

            // Mouse0 fires Burst at the start of a run.
            Play("hold Mouse0\nframes 1");

            Assert.True(Bursting(player));
            // The burst costs about 20 energy, allowing a point either way.
            Assert.InRange(player.currentEnergy, energy - 21f, energy - 19f);
            Play("frames 30");
            Assert.False(Bursting(player));
            Assert.Contains("Cooldown: 0.8", Look());
            // Counting starts at 31 because 1 + 30 frames have already passed since the first
            // firing. Mouse0 is still held, so the burst fires again as soon as the cooldown ends,
            // expected 175–185 frames after the first.
            int frames = 31;
            for (; !Bursting(player) && frames < 400; frames++) Play("frames 1");
            Assert.InRange(frames, 175, 185);
        }

        [Fact]
        public void ShellTakesAHitAndHealMendsTheColony()
        {
            Siphonophore player = RunWithGrown(Sea("sea_shell"), Sea("sea_healer"));
            Zooid head = player.Head;
            // Skills are bound in the order the colony gained them: Burst from the start, then
            // Shell, then Heal.
            Assert.Equal(new[] { "Burst", "Shell", "Heal" }, player.GetComponent<PlayerControls>().GetCurrentSkillBindings().Select(b => b.targetSkill.skillName));

            // Mouse1 is Shell's key.
            Play("mouse 960 700\nhold Mouse1\nframes 2\nrelease Mouse1");
            Assert.True(head.protectedByShell);
            // The shell takes the first hit, leaving the head at full health, and breaks; the
            // second hit lands.
            head.Damage(5);
            Assert.Equal(head.MaxHealth, head.Health);
            Assert.False(head.protectedByShell);
            head.Damage(5);
            int nutrition = player.Nutrition;

            // Q fires Heal. 420 frames later the head is one point short of full after the 5
            // damage, and one nutrition has been paid.
            Play("hold Q\nframes 2\nrelease Q\nframes 420");

            Assert.Equal(head.MaxHealth - 1, head.Health);
            Assert.Equal(nutrition - 1, player.Nutrition);

            // Both shells are back in their pool, one broken and one worn out; reused round the other zooid, each
            // guards only its new one.
            Zooid bract = head.neighbors.Single(n => n.GetComponent<ShellGrower>());
            Assert.False(bract.protectedByShell);
            // Fired directly on the bract's grower. Damage to the bract breaks only the bract's
            // own shell; the head's shell stays up.
            bract.GetComponent<ShellGrower>().ActivateSkill();
            bract.Damage(1);
            Assert.True(head.protectedByShell);
        }

        [Fact]
        public void InBuildModeSkillSlotsSwapByDragAndRebindByClick()
        {
            Siphonophore player = RunWithGrown(Sea("sea_shell"));
            // In build mode, dragging slot 0 onto slot 1 swaps their skills.
            Play("tap Space\nframes 40\n" + MouseOverSlot(0) + "\nhold Mouse0\nframes 2\n" + MouseOverSlot(1) + "\nframes 2\nrelease Mouse0\nframes 2");
            PlayerControls controls = player.GetComponent<PlayerControls>();
            Assert.Equal(new[] { "Shell", "Burst" }, controls.GetCurrentSkillBindings().Select(b => b.targetSkill.skillName));

            // Clicking the slot labelled M2 and then tapping G rebinds slot 1, which now holds
            // Burst after the swap.
            Play("click M2\nframes 2\ntap G\nframes 2");
            Assert.Equal(KeyCode.G, controls.GetSkillBindingAt(1).binding);
            Assert.Contains("[G]", Look());

            // Out of build mode, holding G fires Burst.
            Play("tap Space\nframes 40\nhold G\nframes 1");
            Assert.True(Bursting(player));
        }

        [Fact]
        public void BuffsStackByTheirRuleAndExpire()
        {
            Siphonophore player = StartRun();
            Zooid head = player.Head;
            BuffManager buffs = head.BuffManager;

            // The player's hidden auto buff came with the head: 10 + 2 HP; another one does not stack.
            Assert.Equal(12, head.MaxHealth);
            // A second auto buff leaves MaxHealth at 12, so it does not stack; its name never
            // shows in the status description.
            buffs.AddBuff(SkillAssets.autoBuff);
            Assert.Equal(12, head.MaxHealth);
            Assert.DoesNotContain(SkillAssets.autoBuff.name, ZooidDescriptionFormatter.GetStatusDescription(head));

            // Combine: a second powerup 5 s into the first one adds its 10 s to the end.
            float force = head.stats.movementForce.Value;
            buffs.AddBuff(SkillAssets.powerupBuff);
            Play("frames 300");
            // The second powerup arrives 300 frames (5 s) into the first. The force gains only the
            // single 0.25, but the time adds up to 20 s.
            buffs.AddBuff(SkillAssets.powerupBuff);
            Assert.Equal(force + 0.25f, head.stats.movementForce.Value, 3);
            Assert.Contains(SkillAssets.powerupBuff.name, ZooidDescriptionFormatter.GetStatusDescription(head));
            // At 300 + 840 = 1140 frames (19 s) the buff is still there; at 1260 (21 s) it is gone
            // and the force is back.
            Play("frames 840");
            Assert.True(buffs.HasBuff(SkillAssets.powerupBuff));
            Play("frames 120");
            Assert.False(buffs.HasBuff(SkillAssets.powerupBuff));
            Assert.Equal(force, head.stats.movementForce.Value, 3);

            // Reset: one renewed 3 s into its 5 s ends 5 s after the renewal.
            Buff resetting = ScriptableObject.CreateInstance<Buff>();
            resetting.duration = 5f;
            resetting.stackingType = BuffStacking.Reset;
            buffs.AddBuff(resetting);
            Play("frames 180");
            buffs.AddBuff(resetting);
            Play("frames 270");
            Assert.True(buffs.HasBuff(resetting));
            Play("frames 60");
            Assert.False(buffs.HasBuff(resetting));
        }
    }
}
