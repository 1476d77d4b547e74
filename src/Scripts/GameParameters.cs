/*
 * GameParameters is a ScriptableObject singleton: the static Instance loads an asset named
 * "GameParameters" through Resources.Load on first access and caches it. Fields are grouped by
 * inspector headers into costs, gameplay switches, pickups, effects, colours, deformable physics,
 * audio and version strings. GetColorForZooid looks up per-type colours from a private serialized
 * table.
 */
using System;
using UnityEngine;

/// <summary>
/// Stores the default values for our parameters, also for designers to edit.
/// Create a new GameParameters asset named GameParameters under a Resources folder
/// to apply custom values.
/// </summary>
public class GameParameters : ScriptableObject
{
    /// <summary>
    /// Cached asset; it stays null until Instance is first read.
    /// </summary>
    private static GameParameters instance;

    [Range(0, 1)]
    public float BossBattleNutritionReturnRatio; // For boss rooms etc.

    [Header("Costs")]
    public bool zooidCostIncreaseForEachZooidSeparately;
    public int zooidCostMinZooidCountBeforeRising;
    public float zooidCostIncreasePerZooid;

    [Header("Game Parameters")]
    public bool ProgressRequiresEmptyLevel = true;
    public bool TwinstickAlwaysTurnsToMouse = true;

    [Header("Pickups")]
    public Consumable foodPrefabSingle;
    public Consumable foodPrefabTriple;
    public ProgressConsumable progressConsumable;
    public ZooidPickupConsumable zooidPickupConsumable;
    public Material zooidConnectionMaterial;
    public bool movementZooidsAreDirectional;

    [Header("Effects")]
    public FollowingEffect rippleEffect;
    public SimpleEffect zooidDamagedEffect;
    public SimpleEffect zooidExplodeEffect;

    public AudioClip uiSoundInvalidAction;

    public Color InteractiveUIColor;
    public Color InteractiveUIComplementaryColor;
    public Color ActiveUIColor;

    public GridSpawner denseWhirlpoolSpawner;
    public GridSpawner despawner;

    public AnimationCurve tutorialTextScaling;
    public AnimationCurve foodConsumeScaleCurve;
    public Poolable whirlpoolPoolable;

    /// <summary>
    /// These initializers only seed a newly created asset; a serialized asset keeps its own values.
    /// </summary>
    public Color ZooidHealedColor = new Color(0.2f, 1f, 0.2f);
    public Color ZooidDamagedColor = new Color(1f, 0.2f, 0.2f);

    public float zooidFoodDropRatio = 2f;
    public float headFoodDropRatio = 1f;

    [SerializeField]
    private ZooidTypeColor[] zooidTypeColor = default;
    public UnityEngine.PostProcessing.PostProcessingProfile headSelectionProfile;

    public GameObject UIArrow;

    public Buff[] invisibleBuffs;

    [Header("Deformable")]
    [Tooltip("Velocity under which drag for deformable objects is considerably lower")]
    public float deformableDragVelocityThreshold;
    /// <summary>
    /// Multiplier in 0..1 applied below deformableDragVelocityThreshold.
    /// </summary>
    [Range(0, 1)]
    public float deformableDragUnderVelocityThresholdMultiplier;
    public GraphicsConnector defaultZooidConnectionRendererPrefab;

    public UnityEngine.Audio.AudioMixer audioMixer;
    public AudioSource bossBattleMusic;

    public string versionStampShort;
    public string versionStamp;

    /// <summary>
    /// Linear scan where the first matching entry wins. A type with no entry logs a warning and
    /// returns black.
    /// </summary>
    public Color GetColorForZooid(ZooidType target)
    {
        foreach (ZooidTypeColor thisColor in zooidTypeColor)
        {
            if (thisColor.zType == target)
            {
                return thisColor.color;
            }
        }

        Debug.LogWarning(string.Format("Trying to access color for {0} which has not been set!", target));
        return Color.black;
    }

    [Serializable]
    private struct ZooidTypeColor
    {
        public ZooidType zType;
        public Color color;
    }

    public static GameParameters Instance
    {
        get
        {
            if (instance == null)
            {
                // If no such asset exists, the result is null and the next access tries to load it
                // again.
                instance = Resources.Load("GameParameters", typeof(GameParameters)) as GameParameters;
            }
            return instance;
        }
    }
}
