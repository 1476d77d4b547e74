/*
 * Drives the build panel through scripted input and checks the colony's state after each step.
 * Every test starts in BuildModeWith, which starts a run, enters build mode with Space and then
 * sets nutrition directly, so the arithmetic in the assertions starts from a known value. Scripts
 * passed to Play are newline-separated commands (tap, hold, release, mouse, frames), and the
 * frames steps give the game time to react before the next command or assertion. MouseOver turns a
 * world point into a mouse command through Camera.main's projection at that moment, so Grow and
 * the drag scripts place zooids relative to wherever the head currently is.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Breed = ZooidInfo.ZooidBreed;

namespace SiphoTests
{
    // The build panel, from the player's keys and mouse: growing, ungrowing, moving and regrowing zooids.
    public class BuildModeTests : GameTest
    {
        // A new run in build mode (paused, so it eats nothing more) with this much nutrition.
        private static Siphonophore BuildModeWith(int nutrition)
        {
            Siphonophore player = StartRun();
            // Space toggles build mode, and the 40 frames let the transition finish, so callers
            // can assert InBuildMode and a zero time scale straight away.
            Play("tap Space\nframes 40");
            // Nutrition is set after entering, so anything eaten during those frames is
            // overwritten.
            player.Nutrition = nutrition;
            return player;
        }

        // The player's mouse over a world point.
        private static string MouseOver(Vector3 world)
        {
            // Only the screen x and y are used; the depth component WorldToScreenPoint also
            // returns is dropped.
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            // The invariant culture writes the numbers with a dot on every machine, which keeps
            // the script text in one fixed format.
            return string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", screen.x, screen.y);
        }

        // Picks the first affordable element of a type by its key and clicks at a point beside the head.
        private static void Grow(Siphonophore player, string typeKey, Vector2 besideHead)
        {
            // The steps are: select with the type key, move the mouse beside the head, click, with
            // a few frames after each. With a spacing of 1.1, an offset of (1.1, 0) puts a stem
            // just right of the head, and (2.2, 0) puts the next one just beyond that stem.
            Play("tap " + typeKey + "\nframes 2\n" + MouseOver(player.Head.transform.position + (Vector3)besideHead) + "\nframes 3\ntap Mouse0\nframes 3");
        }

        /// <summary>
        /// Single throws when no element, or more than one, shows this prefab, which makes a
        /// missing or duplicated panel entry fail the test here.
        /// </summary>
        private static BuildElementUI Element(Zooid prefab) => Object.FindObjectsOfType<BuildElementUI>().Single(e => e.ZooidPrefab == prefab);

        [Fact]
        public void GrowingPaysTheCostAttachesTheZooidAndRaisesTheNextCost()
        {
            // Nine is enough for two stems (3 + 4) and no more, which the refusal further down
            // depends on.
            Siphonophore player = BuildModeWith(9);
            Assert.True(BuildUITransition.InBuildMode);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(File.Exists(Path.Combine(dataPath, "dat1.sav")));
            Text cost = Element(ZooidAssets.structureZooids[Breed.Sea]).costText;
            Assert.Equal("3", cost.text);

            Grow(player, "Alpha1", new Vector2(1.1f, 0f));

            // 9 − 3 = 6.
            Assert.Equal(6, player.Nutrition);
            // The new stem follows the head in the zooid list.
            Zooid stem = player.zooids[1];
            Assert.Equal(ZooidAssets.structureZooids[Breed.Sea].info, stem.info);
            Assert.Contains(player.Head, stem.neighbors);
            Assert.Equal("4", cost.text);
            // Disabled and enabled again, the colony still counts one stem.
            player.enabled = false;
            player.enabled = true;
            Assert.Equal(4, player.GetZooidFullCost(ZooidAssets.structureZooids[Breed.Sea]));

            // A second stem leaves 2: the movement zooid (5) is refused, nothing grows and nothing is paid. The
            // blueprint is worth what the two stems cost.
            Grow(player, "Alpha1", new Vector2(2.2f, 0f));
            // 6 − 4 = 2, which is below the movement zooid's cost of 5.
            Assert.Equal(2, player.Nutrition);
            BuildElementUI movement = Element(ZooidAssets.movementZooids[Breed.Sea]);
            // The element's transform position is used directly as mouse coordinates, so this only
            // hits it while its UI lies in screen pixels.
            Vector3 elementCentre = movement.transform.position;
            Play(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}\ntap Mouse0\nframes 3", elementCentre.x, elementCentre.y));
            // Clicking an unaffordable element still selects it; the refusal happens only when it
            // is placed.
            Assert.Same(movement, BuildUIManager.ActiveUIElement);
            Play(MouseOver(player.Head.transform.position + new Vector3(0f, 1.1f, 0f)) + "\nframes 3\ntap Mouse0\nframes 3");
            // Head plus two stems: the click above the head added nothing.
            Assert.Equal(3, player.zooids.Count);
            Assert.Equal(2, player.Nutrition);
            // 3 + 4 = 7.
            Assert.Equal(7, player.growth.Blueprint.Value);

            // Without a blueprint asset the colony grows on, keeping no blueprint.
            player.growth.BlueprintAsset = null;
            player.Nutrition = 9;
            // GrowPrefab is called directly rather than through the panel, with enough nutrition
            // restored for a stem.
            Assert.NotNull(player.growth.GrowPrefab(ZooidAssets.structureZooids[Breed.Sea], player.Head.transform.position + new Vector3(0f, -1.1f, 0f)));
            Assert.Null(player.growth.Blueprint);

            Play("tap Space\nframes 40");
            Assert.False(BuildUITransition.InBuildMode);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TypeKeysCycleThroughAffordableElementsAndQPicksAGrownZooidsType()
        {
            Siphonophore player = BuildModeWith(6);
            // The fourth tap shows whether the selection wraps around after the last affordable
            // element.
            string[] picked = new string[4];
            for (int i = 0; i < picked.Length; i++)
            {
                Play("tap Alpha4\nframes 2");
                picked[i] = ((BuildElementUI)BuildUIManager.ActiveUIElement).ZooidPrefab.info.ID;
            }
            // With 6 nutrition, three utility elements are affordable, and the fourth tap returns
            // to the first.
            Assert.Equal(new[] { "sea_utility", "sea_shell", "sea_healer", "sea_utility" }, picked);

            // 3 left after a stem: no utility zooid is affordable, so 4 picks none; Q over the stem picks its kind.
            Play("tap Escape\nframes 2");
            Grow(player, "Alpha1", new Vector2(1.1f, 0f));
            Play("tap Alpha4\nframes 2");
            // 6 − 3 = 3 leaves no utility element affordable, so the key selects nothing instead
            // of keeping a stale choice.
            Assert.Null(BuildUIManager.ActiveUIElement);
            Play(MouseOver(player.zooids[1].transform.position) + "\nframes 2\ntap Q\nframes 2");
            Assert.Same(Element(ZooidAssets.structureZooids[Breed.Sea]), BuildUIManager.ActiveUIElement);
        }

        [Fact]
        public void ShiftClickUngrowsAZooidWithItsDependantsForNutrition()
        {
            Siphonophore player = BuildModeWith(9);
            Grow(player, "Alpha1", new Vector2(1.1f, 0f));
            Grow(player, "Alpha1", new Vector2(2.2f, 0f));
            Zooid stem = player.zooids[1];

            // Shift is held across the click, and the 60 frames give the ungrowing time to finish
            // before anything is checked.
            Play(MouseOver(stem.transform.position) + "\nframes 2\nhold LeftShift\ntap Mouse0\nframes 60\nrelease LeftShift");

            // Both are refunded at what they cost (3 and 4).
            Assert.Single(player.zooids);
            // 9 − 3 − 4 = 2 before, plus the 7 refunded, gives 9.
            Assert.Equal(9, player.Nutrition);
            // One entry is left, matching the lone zooid.
            Assert.Single(player.growth.Blueprint.entries);
        }

        [Fact]
        public void DraggingAZooidMovesItsDependantsAndKeepsTheColonyJoined()
        {
            Siphonophore player = BuildModeWith(9);
            Grow(player, "Alpha1", new Vector2(1.1f, 0f));
            Grow(player, "Alpha1", new Vector2(2.2f, 0f));
            Zooid head = player.Head, stem = player.zooids[1], tip = player.zooids[2];

            // The stem is held, dragged to a point 1.1 above the head, and released after 20
            // frames.
            Play(MouseOver(stem.transform.position) + "\nhold Mouse0\nframes 2\n"
                + MouseOver(head.transform.position + new Vector3(0f, 1.1f, 0f)) + "\nframes 20\nrelease Mouse0\nframes 3");

            Assert.True(stem.transform.position.y - head.transform.position.y > 0.9f);
            // The tip stays about one spacing beyond the stem, showing that it moved along with
            // the stem.
            Assert.True(tip.transform.position.y - head.transform.position.y > 1.9f);
            Assert.Contains(head, stem.neighbors);
            Assert.Contains(stem, tip.neighbors);
            List<Zooid> cutOff = new List<Zooid>();
            // GetDisconnectedNodes fills cutOff with the zooids no longer reachable from the head,
            // so an empty list means the colony stayed in one piece.
            player.connections.GetDisconnectedNodes(head, cutOff);
            Assert.Empty(cutOff);
            // The collider is switched back on once the drop completes.
            Assert.True(stem.CircleCollider.enabled);

            // Leaving build mode in the middle of a drag puts the zooid back, solid.
            Vector3 placed = stem.transform.position;
            // Space leaves build mode five frames into the drag, while the mouse button is still
            // held, and the release comes only afterwards.
            Play(MouseOver(placed) + "\nhold Mouse0\nframes 2\n" + MouseOver(head.transform.position + new Vector3(1.1f, 0f, 0f)) + "\nframes 5\ntap Space\nframes 2\nrelease Mouse0");
            Assert.InRange((stem.transform.position - placed).magnitude, 0f, 0.05f);
            Assert.True(stem.CircleCollider.enabled);
        }

        [Fact]
        public void ALostBlueprintZooidShowsAsAGhostAndRegrowsWithNutrition()
        {
            Siphonophore player = BuildModeWith(9);
            Grow(player, "Alpha1", new Vector2(1.1f, 0f));
            // Escape clears the selection, and Space leaves build mode so the stem can be killed
            // in normal play.
            Play("tap Escape\nframes 2\ntap Space\nframes 40");
            Zooid stem = player.zooids[1];
            stem.Damage(100);
            Play("frames 2");
            Assert.Single(player.zooids);

            // The colony re-enters build mode to look for the ghost of the dead stem.
            Play("tap Space\nframes 40");
            // Exactly one regrow element must be active.
            ZooidRegrowUIElement ghost = Object.FindObjectsOfType<ZooidRegrowUIElement>().Single(g => g.gameObject.activeInHierarchy);
            Assert.Same(stem.info.UIImage, ghost.image.sprite);
            // It regrows within seconds, paying its cost in that frame (the stem may also eat its own corpse's food then).
            Play("tap Space");
            int before = 0, collectedBefore = 0;
            // Each pass records nutrition and the collected total just before a frame, so when the
            // loop stops they hold the values from the start of the frame in which the stem came
            // back. Growth must happen within 600 frames.
            for (int frame = 0; frame < 600 && player.zooids.Count == 1; frame++)
            {
                before = player.Nutrition;
                collectedBefore = player.Statistics.NutritionCollected;
                Play("frames 1");
            }

            Assert.Equal(stem.info, player.zooids[1].info);
            // For example, if before is 6 and 1 is collected during that frame, the result is 6 +
            // 1 − 3 = 4.
            Assert.Equal(before + player.Statistics.NutritionCollected - collectedBefore - 3, player.Nutrition);
        }

        [Fact]
        public void EachZooidHasAnOverlayThatFollowsTheStructure()
        {
            Siphonophore player = BuildModeWith(9);
            Grow(player, "Alpha1", new Vector2(1.1f, 0f));
            // Holding W moves the colony, so the overlays must keep up with zooids that are
            // moving.
            Play("tap Escape\nframes 2\ntap Space\nframes 40\nhold W\nframes 30");

            List<ZooidUIOverlay> overlays = Object.FindObjectsOfType<ZooidUIOverlay>().Where(o => o.gameObject.activeInHierarchy).ToList();
            // There is one active overlay for the head and one for the stem.
            Assert.Equal(2, overlays.Count);
            Vector3 stemOnScreen = Camera.main.WorldToScreenPoint(player.zooids[1].transform.position);
            // The overlay is compared in screen space and must sit within one pixel of the stem's
            // projected position.
            Assert.Contains(overlays, o => ((Vector2)o.transform.position - (Vector2)stemOnScreen).magnitude < 1f);
            Assert.Contains("Health: ", overlays[0].GetTooltipText());
        }
    }
}
