/*
 * Checks a new run started from the main menu. It covers the starting colony and its inventory, a
 * locked head that refuses to start and leaves an existing save alone, and movement and turning
 * under the keyboard and mouse. It also covers eating and the nutrition bar, and pausing then
 * quitting back to the menu with a save. StartRun gives a run already in the Main scene, while the
 * locked-head test drives the menu by hand.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Breed = ZooidInfo.ZooidBreed;

namespace SiphoTests
{
    // A run started from the main menu, through the start content's scenes.
    public class NewGameTests : GameTest
    {
        [Fact]
        public void NewGameStartsWithTheChosenHeadAndItsBreedsInventory()
        {
            Siphonophore player = StartRun();

            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            Assert.True(player.Alive);
            // Head and inventory must both come from the Sea head prefab. Assert.Equal on the two
            // ID sequences compares them in order, not just as sets.
            Assert.Equal(ZooidAssets.heads[Breed.Sea].info, player.Head.info);
            Assert.Equal(ZooidAssets.heads[Breed.Sea].GetComponent<Inventory>().availableZooids.Select(z => z.info.ID),
                player.GetInventory().GetAvailableZooidIDs());
        }

        [Fact]
        public void LockedBreedCannotStartAndLeavesTheSaveAlone()
        {
            GameFile.WriteFile("dat1.sav", JsonUtility.ToJson(new GameSave { sceneIndices = new[] { 0, 0, 0 } }));
            Boot();
            // Tapping D moves the head selection onto a breed whose start entry reads Locked and
            // is disabled.
            Play("frames 3\nclick NEW GAME\nframes 2\ntap D\nframes 30");
            Assert.Contains("[Locked] (disabled)", Look());

            // Return on the locked entry must not start a run, so the MainMenu scene stays active
            // and the earlier save is not replaced.
            Play("tap Return\nframes 240");

            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.True(File.Exists(Path.Combine(dataPath, "dat1.sav")));
        }

        [Fact]
        public void HoldingWMovesTheColonyAndItsHeadTurnsToTheMouse()
        {
            Siphonophore player = StartRun();
            Vector2 start = player.CenterOfMass;
            // The mouse sits 8 units to the colony's right, so the head should face angle 0 within
            // 30 degrees. DeltaAngle keeps the check right across the wrap at 360, where 355
            // counts as 5 degrees off.
            Play("mouseworld " + (start.x + 8f) + " " + start.y + "\nframes 120");
            Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(player.Rotation, 0f)), 0f, 30f);

            Play("hold W\nframes 120\nrelease W");

            // W moves the colony up in world space by more than a unit in 120 frames, even though
            // the head faces right.
            Assert.True(player.CenterOfMass.y - start.y > 1f);
            // After moving, the head is still the colony's first zooid.
            Assert.Same(player.Head, player.zooids[0]);
        }

        [Fact]
        public void EatingRaisesNutritionAndItsBar()
        {
            Siphonophore player = StartRun();
            Image bar = Object.FindObjectsOfType<Image>().Single(i => i.name == "Nutrition Bar");
            // The bar starts at 5 nutrition over the maximum, compared to three decimal places.
            Assert.Equal(5f / player.MaxNutrition, bar.fillAmount, 3);

            // A triple food placed 0.8 units from the head is eaten within ten frames, taking
            // nutrition from 5 to 8.
            GameParameters.Instance.foodPrefabTriple.Create(player.Head.transform.position + new Vector3(0.8f, 0f, 0f), Quaternion.identity);
            Play("frames 10");

            Assert.Equal(8, player.Nutrition);
            Assert.Equal(8f / player.MaxNutrition, bar.fillAmount, 3);
        }

        [Fact]
        public void PauseMenuStopsTheColonyAndQuitSavesAndReturnsToTheMenu()
        {
            Siphonophore player = StartRun();
            Play("tap Escape\nframes 40\nhold W\nframes 10");
            Assert.Contains("[RESUME]", Look());
            Vector2 paused = player.CenterOfMass;
            // W stays held through 60 more paused frames, and exact equality shows the colony did
            // not move at all.
            Play("frames 60\nrelease W");
            Assert.Equal(paused, player.CenterOfMass);

            // Quitting from the pause menu writes the save, so the menu it returns to then offers
            // CONTINUE.
            Play("click QUIT\nframes 3");

            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.True(File.Exists(Path.Combine(dataPath, "dat1.sav")));
            Assert.Contains("[CONTINUE]", Look());
        }
    }
}
