/*
 * Represents one head in the selection ring. It holds an instance of the head's native environment
 * settings (or the default ones) and a siphonophore built from that single head, which is darkened
 * while the breed is locked. The controller calls Initialize once and then toggles Activate and
 * Deactivate. Both methods rebuild the siphonophore if it has been destroyed. Activate also moves
 * it back to the entry, focuses the camera there and applies this entry's post-processing profile.
 * Update keeps a food item near the entry.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class HeadSelectionEntry : MonoBehaviour
{
    /// <summary>
    /// Radius in world units around the entry where food spawns.
    /// </summary>
    private const float areaRange = 7f;

    [SerializeField]
    private EnvironmentSettings defaultEnvironmentSettingPrefab = default;
    private EnvironmentSettings environmentSettings;
    private PostProcessingBehaviour postFx;

    [SerializeField]
    private Siphonophore siphonophorePrefab = default;
    private Siphonophore siphonophore;
    private MainSiphonophore mainSiphonophore = default;

    private Consumable foodInstance;

    private Zooid headPrefab;

    public void Initialize(Zooid headPrefab)
    {
        this.headPrefab = headPrefab;

        // Environment settings.
        EnvironmentSettings environmentSettingsPrefabToUse = headPrefab.info.NativeEnvironment;
        if (environmentSettingsPrefabToUse == null)
        {
            environmentSettingsPrefabToUse = defaultEnvironmentSettingPrefab;
        }
        environmentSettings = Instantiate(environmentSettingsPrefabToUse, transform);
        postFx = Camera.main.GetComponent<PostProcessingBehaviour>();

        SpawnSiphonophore();
    }

    private void SpawnSiphonophore()
    {
        // Siphonophore.
        siphonophore = Instantiate(siphonophorePrefab, transform.position, Quaternion.identity, transform);

        // Add the selected zooid to the siphonophore.
        ZooidInfo.ZooidBreed breed = headPrefab.info.Breed;
        // Locked breeds are shown with darkened zooids.
        siphonophore.zooidsDarkened = !LongtermProgress.IsUnlocked(breed);
        siphonophore.AddZooid(headPrefab, null, siphonophore.Position, rotation: 0, targetLocalPosition: Vector2.zero);

        // Parameters.
        mainSiphonophore = siphonophore.GetComponent<MainSiphonophore>();
    }

    public void Activate()
    {
        // Unity objects test false once destroyed, so a siphonophore lost since the last call is
        // rebuilt here.
        if (siphonophore)
        {
            siphonophore.TeleportTo(transform.position);
        }
        else
        {
            SpawnSiphonophore();
        }
        environmentSettings.enabled = true;
        mainSiphonophore.enabled = true;
        CameraFollow.Instance.FocusPoint(transform.position);
        postFx.profile = environmentSettings.postProcessingProfile;
    }

    public void Deactivate()
    {
        if (!siphonophore)
        {
            SpawnSiphonophore();
        }
        environmentSettings.enabled = false;
        mainSiphonophore.enabled = false;
    }

    private void Update()
    {
        if (!foodInstance || !foodInstance.gameObject.activeSelf)
        {
            // Respawns food when the previous item is gone or inactive, at a random point within
            // areaRange and with a random rotation.
            foodInstance = GameParameters.Instance.foodPrefabSingle.Create(position: transform.position + (Vector3)UnityEngine.Random.insideUnitCircle * areaRange, rotation: Math2D.AngleToRotation(UnityEngine.Random.value * 360f));
        }
    }
}
