/*
 * Shows a side popup whenever a zooid is added to the main siphonophore's inventory. When the main
 * siphonophore changes, it unhooks the old inventory and then waits frame by frame until the new
 * one returns an inventory before subscribing to it.
 */
using System.Collections;
using UnityEngine;

public class RewardUI : MonoBehaviour {
    Inventory inventory;

    private void OnEnable() {
        RegisterInventory(MainSiphonophore.Instance);
        MainSiphonophore.onMainSiphonophoreChanged += RegisterInventory;
    }

    private void OnDisable() {
        MainSiphonophore.onMainSiphonophoreChanged -= RegisterInventory;

        if (!inventory) {
            return;
        }
        inventory.onZooidAdded -= ShowZooidAdded;
        StopAllCoroutines();
    }

    private void OnDestroy() {
        MainSiphonophore.onMainSiphonophoreChanged -= RegisterInventory;
    }

    void RegisterInventory(Siphonophore siphonophore) {
        if (inventory) {
            inventory.onZooidAdded -= ShowZooidAdded;
        }
        if (!siphonophore) {
            return;
        }
        StartCoroutine(WaitForInventory(siphonophore));
    }

    IEnumerator WaitForInventory(Siphonophore siphonophore) {
        // Wait for siphonophore initialization
        do {
            // The yield comes before the first lookup, so the inventory is checked no earlier than
            // the next frame, and the loop repeats until GetInventory returns a live object.
            yield return null;
            inventory = siphonophore.GetInventory();
        } while (!inventory);

        inventory.onZooidAdded += ShowZooidAdded;
    }

    void ShowZooidAdded(Zooid zooid) {
        SidePopup.ShowPopup(string.Format("Zooid Added!\n<color=Orange>{0}</color>", zooid.info.UIName), zooid.info.UIImage);
    }
}
