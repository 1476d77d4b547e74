/*
 * Development page that drops zooid pickups at a clicked point. It has one action per zooid in the
 * roster, plus an "All" action that drops one pickup of each. It can also empty the player's
 * available zooids and set the build UI up again from the player.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DevelopmentMenu
{
    class LoadoutMenu : DevelopmentMenuEntry
    {
        List<MouseAction> spawnActions = new List<MouseAction>();

        public LoadoutMenu(ZooidPickupConsumable pickupPrefab)
        {
            // The roster is read once, so the actions and their labels reflect the zooids and
            // adaptation state at construction time.
            Zooid[] zooidPrefabs = ZooidRoster.GetAllZooids();
            spawnActions.Add(new MouseAction(
                "All",
                (position) =>
                {
                    foreach (Zooid zooidPrefab in zooidPrefabs)
                    {
                        pickupPrefab.Create(position, Quaternion.identity, zooidPrefab);
                    }
                }));

            foreach (Zooid zooidPrefab in zooidPrefabs)
            {
                string adaptedText = string.Empty;
                // The two suffixes are checked independently: adapted now and in the previous run
                // gives " - Adapted in previous run", while adapted now only gives " - Adapted".
                adaptedText += LongtermProgress.ZooidAdapted(zooidPrefab) ? " - Adapted" : string.Empty;
                adaptedText += LongtermProgress.ZooidAdaptedInPreviousRun(zooidPrefab) ? " in previous run" : string.Empty;

                spawnActions.Add(new MouseAction(zooidPrefab.name + adaptedText,
                    (position) =>
                    {
                        pickupPrefab.Create(position, Quaternion.identity, zooidPrefab);
                    }));
            }
        }

        public override string Name
        {
            get { return "Loadout Menu"; }
        }

        public override void MenuGUI()
        {
            foreach (var action in spawnActions)
            {
                DoMouseClickAction(action);
            }

            DoButtonAction("Clear Inventory", ClearPlayerInventory);
        }

        void ClearPlayerInventory()
        {
            MainSiphonophore.Instance.GetInventory().availableZooids.Clear();
            // Runs after the list is emptied, so the build UI is initialized from the player's
            // cleared inventory.
            BuildUIManager.Instance.Initialize(MainSiphonophore.Instance);
        }
    }
}
