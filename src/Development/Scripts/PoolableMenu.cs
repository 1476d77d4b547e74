/*
 * Development page that lists each pooled prefab with the number of objects in its pool against
 * the number of instances, and offers a button that destroys the pooled ones. It reads Poolable's
 * static dictionaries through references taken at construction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace DevelopmentMenu
{
    class PoolableMenu : DevelopmentMenuEntry
    {
        private Dictionary<Poolable, Queue<Poolable>> pool;
        private Dictionary<Poolable, int> instanceCounts;

        public PoolableMenu()
        {
            // These copy references, not contents, so later entries in Poolable's dictionaries
            // show up here as long as Poolable keeps the same dictionary objects.
            this.pool = Poolable.pool;
            this.instanceCounts = Poolable.instanceCounts;
        }

        public override string Name
        {
            get { return "Poolable Menu"; }
        }

        public override void MenuGUI()
        {
            GUILayout.Label("Pool (Pooled / Instances):");

            foreach (var poolPair in pool)
            {
                Queue<Poolable> instances = poolPair.Value;
                Poolable prefab = poolPair.Key;
                // Every prefab in the pool needs an entry in instanceCounts, or this indexer
                // throws.
                int instanceCount = instanceCounts[prefab];

                GUILayout.BeginHorizontal();
                // Red marks a pool that holds more objects than its instance count, for example 5
                // / 3.
                GUI.color = (instances.Count > instanceCount) ? Color.red : Color.white;
                GUILayout.Label(string.Format("{0}: {1} / {2}", prefab.name, instances.Count, instanceCount));
                DoButtonAction("Destroy", () =>
                {
                    // Null entries are skipped, and once the loop ends the queue is emptied so the
                    // destroyed objects no longer sit in it.
                    foreach (var instance in instances)
                    {
                        if (instance != null)
                            Object.Destroy(instance.gameObject);
                    }
                    instances.Clear();
                });
                GUILayout.EndHorizontal();
            }
        }
    }
}
