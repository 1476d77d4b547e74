/*
 * Plays a run to a state that differs from a fresh one, quits, restarts and boots the game, and
 * continues from the main menu. It then compares the colony's zooids, nutrition, position,
 * collected nutrition, inventory, loaded scenes and first skill binding with values taken before
 * quitting. Those values must be read before QUIT, because after Continue the colony is a
 * different object reached through MainSiphonophore.Instance.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using Breed = ZooidInfo.ZooidBreed;

namespace SiphoTests
{
    // dat1.sav: written in a run, continued from the main menu after a restart of the game.
    public class SaveTests : GameTest
    {
        [Fact]
        public void QuitSavesAndContinueRegrowsTheColonyWithItsInventoryNutritionAndPlace()
        {
            Siphonophore player = StartRun();
            // A zooid picked up in the run (not in the Sea head's starting inventory), and a stem grown in build mode.
            player.GetInventory().AddZoidToInventory(ZooidAssets.structureZooids[Breed.Alien]);
            Play("tap Space\nframes 40");
            // Set while in build mode. Alpha1 then picks a zooid, and the click grows it 1.1 units
            // to the right of the head.
            player.Nutrition = 9;
            Vector3 screen = Camera.main.WorldToScreenPoint(player.Head.transform.position + new Vector3(1.1f, 0f, 0f));
            // InvariantCulture keeps a decimal point in the coordinates whatever the machine's
            // locale.
            Play(string.Format(CultureInfo.InvariantCulture, "tap Alpha1\nframes 2\nmouse {0} {1}\nframes 3\ntap Mouse0\nframes 3", screen.x, screen.y));
            Play("tap Space\nframes 40\ntap Escape\nframes 40");
            string[] zooids = player.zooids.Select(z => z.info.ID).OrderBy(id => id).ToArray();
            // The head plus the grown stem.
            Assert.Equal(2, zooids.Length);
            int nutrition = player.Nutrition;
            Vector2 position = player.Position;
            int nutritionCollected = player.Statistics.NutritionCollected;
            int[] area = GameSceneManager.GetLoadedSceneIndices();
            Play("click QUIT\nframes 3");

            // After Restart and Boot, CONTINUE in the main menu loads dat1.sav.
            Restart();
            Boot();
            Play("frames 3\nclick CONTINUE\nframes 2");

            player = MainSiphonophore.Instance;
            Assert.Equal(area, GameSceneManager.GetLoadedSceneIndices());
            Assert.True(GameSceneManager.IsAreaSceneLoaded);
            Assert.Equal(zooids, player.zooids.Select(z => z.info.ID).OrderBy(id => id).ToArray());
            Assert.Equal(nutrition, player.Nutrition);
            // The position may drift by up to 0.1 units.
            Assert.InRange((player.Position - position).magnitude, 0f, 0.1f);
            Assert.Equal(nutritionCollected, player.Statistics.NutritionCollected);
            Assert.Contains(ZooidAssets.structureZooids[Breed.Alien], player.GetInventory().GetAvailableZooidsOfType(ZooidType.Structure));
            // The first skill slot is still bound to burst after loading.
            Assert.Equal("burst", player.GetComponent<PlayerControls>().GetCurrentSkillBindings()[0].targetSkill.skillID);
        }
    }
}
