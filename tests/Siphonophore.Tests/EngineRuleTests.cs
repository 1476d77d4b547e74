using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace SiphoTests
{
    // The engine rules the game's code rests on, each seen through that code.
    public class EngineRuleTests : GameTest
    {
        [Fact]
        public void InstantiatedPrefabIsAnIndependentCopy()
        {
            var info = ScriptableObject.CreateInstance<ZooidInfo>();
            var structure = new GameObject("Structure").AddComponent<Zooid>();
            structure.zooidType = ZooidType.Structure;
            var prefab = new GameObject("Head").AddComponent<Zooid>();
            prefab.zooidType = ZooidType.Head;
            prefab.info = info;
            prefab.stats = new ZooidStats();
            prefab.stats.maxHealth.valueBase = 5;
            var inventory = prefab.gameObject.AddComponent<Inventory>();
            inventory.availableZooids = new List<Zooid>();
            prefab.gameObject.SetActive(false);

            Boot();
            Zooid copy = Object.Instantiate(prefab);
            copy.gameObject.SetActive(true);
            copy.GetComponent<Inventory>().AddZoidToInventory(structure);
            copy.stats += prefab.stats;

            Assert.Empty(inventory.availableZooids);
            Assert.Equal(new[] { structure }, copy.GetComponent<Inventory>().GetAvailableZooids());
            Assert.Equal(5, prefab.MaxHealth);
            Assert.Equal(10, copy.MaxHealth);
            Assert.Same(info, copy.info);
            Assert.False(prefab.gameObject.activeSelf);
        }

        [Fact]
        public void SingletonIsAcquiredAgainAfterASceneChange()
        {
            Boot();
            Play("frames 2");
            CameraFollow first = CameraFollow.Instance;
            Assert.NotNull(first);

            SceneManager.LoadScene(MainMenuScene.Path);
            Play("frames 2");

            Assert.True(first == null);
            Assert.NotNull(CameraFollow.Instance);
            Assert.NotSame(first, CameraFollow.Instance);
            Assert.True(CameraFollow.Instance.enabled);
        }

        private class Probe : MonoBehaviour
        {
            public int fixedSteps;
            public bool scaledWaitDone;
            public bool realtimeWaitDone;

            private void FixedUpdate() => fixedSteps++;

            public IEnumerator WaitScaled()
            {
                yield return new WaitForSeconds(1f);
                scaledWaitDone = true;
            }

            public IEnumerator WaitRealtime()
            {
                yield return new WaitForSecondsRealtime(1f);
                realtimeWaitDone = true;
            }
        }

        [Fact]
        public void PausedGameRunsNoFixedStepsNorScaledWaitsButRealtimeWaitsGoOn()
        {
            Boot();
            Probe probe = new GameObject("Probe").AddComponent<Probe>();
            Play("frames 2");
            Assert.True(probe.fixedSteps > 0);

            TimeMaster.PauseGame(true);
            Play("frames 40");
            Assert.Equal(0f, Time.timeScale);
            int stepsWhenPaused = probe.fixedSteps;
            probe.StartCoroutine(probe.WaitScaled());
            probe.StartCoroutine(probe.WaitRealtime());
            Play("frames 120");
            Assert.Equal(stepsWhenPaused, probe.fixedSteps);
            Assert.False(probe.scaledWaitDone);
            Assert.True(probe.realtimeWaitDone);

            TimeMaster.PauseGame(false);
            Play("frames 120");
            Assert.True(probe.fixedSteps > stepsWhenPaused);
            Assert.True(probe.scaledWaitDone);
        }

        [Fact]
        public void SceneLoadedComesAfterAwakeAndBeforeStart()
        {
            bool menuAwake = false, menuBuilt = true;
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = (scene, mode) =>
            {
                menuAwake = Object.FindObjectOfType<MainMenuUI>() != null;
                menuBuilt = Object.FindObjectsOfType<Text>().Any(t => t.text == "NEW GAME");
            };
            SceneManager.sceneLoaded += loaded;
            try
            {
                Boot();
            }
            finally
            {
                SceneManager.sceneLoaded -= loaded;
            }
            Assert.True(menuAwake);
            Assert.False(menuBuilt);
            Play("frames 1");
            Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == "NEW GAME");
        }
    }
}
