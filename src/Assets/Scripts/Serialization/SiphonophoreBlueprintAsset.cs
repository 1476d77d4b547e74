/*
 * Wraps a blueprint in a ScriptableObject, built from a live siphonophore.
 */
using UnityEngine;

public class SiphonophoreBlueprintAsset : ScriptableObject
{
	public SiphonophoreBlueprint blueprint = new SiphonophoreBlueprint();

	public static SiphonophoreBlueprintAsset CreateBlueprint(Siphonophore siphonophore)
	{
		var asset = CreateInstance<SiphonophoreBlueprintAsset>();
		asset.blueprint.UpdateBlueprint(siphonophore);

		return asset;
	}
}
