/*
 * Gives the main siphonophore the setup's head and adds each extra starting zooid prefab to its
 * inventory; a null setup changes nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSetup : MonoBehaviour {
    private bool initialized;

    public void Awake() {
    }

    public void Start() {
    }

    public void Initialize(PlayerSetup setup) {
        if (setup != null) {
            Siphonophore mainSipho = MainSiphonophore.Instance;
            mainSipho.ProvideHead(setup.HeadPrefab);
            Inventory inventory = mainSipho.GetInventory();
            List<Zooid> availableZoids = setup.ExtraStartingZooids;
            foreach (Zooid zoidPrefab in availableZoids) {
                inventory.AddZoidToInventory(zoidPrefab);
            }
            initialized = true;
        }
    }
}
