/*
 * Picks a random blueprint from its list for Growth on Awake and, while enabled, marks every head
 * zooid added to this siphonophore with reducedFoodDrop.
 */
using UnityEngine;

public class EnemyBoss : MonoBehaviour {
	[SerializeField] SiphonophoreBlueprintAsset[] blueprintAssets;
	[SerializeField] public bool reduceNutritionDrop;
	
	void Awake() {
		SiphonophoreBlueprintAsset blueprintAsset = blueprintAssets[UnityEngine.Random.Range(0, blueprintAssets.Length)];
		GetComponent<Growth>().Blueprint = blueprintAsset.blueprint.Clone();
	}

	void OnEnable() {
		GetComponent<Siphonophore>().onZooidAdded += ReduceFoodDrop;
	}

	void ReduceFoodDrop(Zooid z) {
		if (z.zooidType == ZooidType.Head) {
			z.reducedFoodDrop = true;
		}
	}

	void OnDisable() {
		var siphonophore = GetComponent<Siphonophore>();
		if (siphonophore != null) {
			siphonophore.onZooidAdded -= ReduceFoodDrop;
		}
	}
}
