/*
 * On enable, restores the Siphonophore on this GameObject from GameSave.currentSave, if one
 * exists: its nutrition, its body regrown from the saved blueprint JSON, its position, inventory
 * and statistics.
 */
using UnityEngine;

public class SiphoSaveLoader : MonoBehaviour
{
    private Siphonophore siphonophore;

    private void OnEnable()
    {
        siphonophore = GetComponent<Siphonophore>();
        LoadSaveData();
    }

    private void LoadSaveData()
    {
        GameSave save = GameSave.currentSave;
        if (save != null)
        {
            siphonophore.Nutrition = save.currentNutrition;
            // The JSON is overwritten onto a fresh asset instance, and a clone of its blueprint is
            // passed to MainSiphonophore.GrowFromBlueprint, so the asset's own blueprint is not
            // handed on.
            SiphonophoreBlueprintAsset blueprintAsset = ScriptableObject.CreateInstance<SiphonophoreBlueprintAsset>();

            JsonUtility.FromJsonOverwrite(save.blueprint, blueprintAsset);
            MainSiphonophore.GrowFromBlueprint(blueprintAsset.blueprint.Clone());
            siphonophore.TeleportTo(save.worldPos);
            siphonophore.GetInventory().LoadInventory(GameSave.currentSave);

            siphonophore.loadedLifetime = save.statistics.Lifetime;
            siphonophore.Statistics = save.statistics;
        }
    }
}
