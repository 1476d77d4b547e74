/*
 * Development page that spawns chosen prefabs at a clicked point, several at once and rescaled by
 * the slider values. Prefabs with a Poolable component are taken from the pool instead of being
 * instantiated.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DevelopmentMenu
{
    class SpawnMenu : DevelopmentMenuEntry
    {
        private GameObject[] spawnablePrefabs;

        public SpawnMenu(GameObject[] spawnablePrefabs)
        {
            foreach (GameObject spawnablePrefab in spawnablePrefabs)
            {
                // spawnActions already exists here because field initializers run before the
                // constructor body. The lambda reads count and size at click time, so slider
                // changes affect later spawns.
                spawnActions.Add(new MouseAction(
                    "Spawn " + spawnablePrefab.name,
                    (position) => {
                        Poolable poolable = spawnablePrefab.GetComponent<Poolable>();
                        GameObject spawned = null;
                        if (poolable)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                spawned = poolable.GetInstanceFromPool(position).gameObject;
                                // Scale is multiplied, not set: a size of 2 doubles whatever scale
                                // the object already has.
                                spawned.transform.localScale *= size;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < count; i++)
                            {
                                spawned = Object.Instantiate(spawnablePrefab, position, Quaternion.identity);
                                spawned.transform.localScale *= size;
                            }
                        }
                    }));
            }
        }

        private float size = 1;
        private int count = 1;

        List<MouseAction> spawnActions = new List<MouseAction>();

        public override string Name
        {
            get { return "Spawn Menu"; }
        }

        public override void MenuGUI()
        {
            DoSlider("Scale", ref size, 0, 5);
            // The integer overload, so between 1 and 100 whole objects are spawned per click.
            DoSlider("Count", ref count, 1, 100);

            foreach(var action in spawnActions) {
                DoMouseClickAction(action);
            }
        }
    }
}
