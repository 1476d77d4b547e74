/*
 * Grows a siphonophore's body over time, either by rebuilding a stored blueprint or by adding
 * procedurally chosen zooids. A coroutine starts on enable and handles spawn-time growth first: it
 * either builds the whole blueprint in repeated passes or places a single head zooid. It then
 * loops forever, waiting a nutrition-dependent time before each growth attempt. On each tick it
 * first tries to regrow one missing blueprint zooid, and only if none grows does it try procedural
 * growth. The shared state is grownBlueprintZooids, a list parallel to blueprint.entries. Slots
 * are cleared when the siphonophore reports a removed zooid and are reassigned from the body's
 * zooid list whenever the blueprint is refreshed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Growth : MonoBehaviour {
  /// <summary>
  /// Setting this through BlueprintAsset stores the asset's blueprint.Clone() in blueprint, so
  /// growth and UpdateBlueprint act on that returned object rather than on the asset's field.
  /// </summary>
  private SiphonophoreBlueprintAsset blueprintAsset;
  private SiphonophoreBlueprint blueprint = new SiphonophoreBlueprint();
  /// <summary>
  /// When true and a blueprint exists, GrowCycle builds the entire blueprint right after spawning
  /// instead of placing just a head.
  /// </summary>
  [SerializeField] private bool growFromBlueprintOnSpawn;
  /// <summary>
  /// When true, GetZooidPrefabForBlueprint uses the exact id stored in each entry instead of a
  /// random inventory zooid of the same type.
  /// </summary>
  [SerializeField] private bool prioritizeBlueprintedBreed;
  /// <summary>
  /// Checked on every growth tick; a successful blueprint regrowth skips procedural growth for that
  /// tick.
  /// </summary>
  public bool regrowBlueprint = true;
  public bool allowProceduralGrowth;
  [SerializeField] private bool useEnvironmentBlueprint;
  /// <summary>
  /// Base tick length in seconds; each wait is drawn between half of this and all of it, then
  /// scaled by nutrition.
  /// </summary>
  public float growthInterval = 2f;
  [SerializeField] private float chanceOfNeighboringZooidType = 0.5f;
  [Header("Debug")]
  [SerializeField] private float[] zooidTypeWeights;
  /// <summary>
  /// Fill ratio below which growth slows fivefold; Start picks it at random between 0.1 and 0.9.
  /// </summary>
  [SerializeField] private float nutritionSpendingThreshold;
  /// <summary>
  /// Written by GetDesiredZooidType on each procedural tick and serialized so the last choice
  /// appears in the inspector.
  /// </summary>
  [SerializeField] private ZooidType nextGrowthZooidType;

  /// <summary>
  /// Holds the entry's own position and angle as stored in the blueprint; they are not converted to
  /// world space.
  /// </summary>
  public struct ZooidGrowthInfo {
    public Zooid prefab;
    public Vector2 pos;
    public float rotation;
  }

  /// <summary>
  /// Assigning null clears blueprint as well, so GrewFromBlueprint returns false and no blueprint
  /// regrowth happens.
  /// </summary>
  public SiphonophoreBlueprintAsset BlueprintAsset {
    get { return blueprintAsset; }
    set {
      blueprintAsset = value;
      blueprint = (blueprintAsset != null) ? blueprintAsset.blueprint.Clone() : null;
    }
  }
  /// <summary>
  /// Clearing the asset keeps BlueprintAsset from reporting an asset that no longer matches the
  /// assigned blueprint.
  /// </summary>
  public SiphonophoreBlueprint Blueprint {
    get { return blueprint; }
    set {
      blueprintAsset = null;
      blueprint = value;
    }
  }
  
  /// <summary>
  /// Set to false when GrowCycle starts and to true once the spawn-time blueprint build or head
  /// placement is done.
  /// </summary>
  public bool InitialGrowthComplete { get; private set; }

  private Siphonophore siphonophore;
  private Coroutine growCycle;
  private int seed;
  /// <summary>
  /// Slot i holds the live zooid grown for blueprint entry i, or null when it has not grown yet or
  /// has died; nulls are appended until the list is as long as the entry list.
  /// </summary>
  private List<Zooid> grownBlueprintZooids = new List<Zooid>();
  

  /// <summary>
  /// Looked up on first use and cached, so Awake and OnEnable can use it whichever runs first.
  /// </summary>
  private Siphonophore Sipho {
    get {
      if(siphonophore == null)
        siphonophore = GetComponent<Siphonophore>();
      return siphonophore;
    }
  }

  private Inventory Inventory { get { return Sipho.GetInventory(); } }

  /// <summary>
  /// Each enable starts a new GrowCycle, which also resets InitialGrowthComplete to false.
  /// </summary>
  private void OnEnable() {
    StartCoroutine(GrowCycle());
  }

  private void Awake() {
    // Clears a dead zooid's blueprint slot so the regrowth path sees it as missing and grows it
    // again.
    Sipho.onZooidRemoved += RemoveDeadZooid;
  }

  private void Start() {
    seed = Random.Range(int.MinValue, int.MaxValue);

    GenerateZooidTypePreference();
    nutritionSpendingThreshold = Random.Range(0.1f, 0.9f);
  }

  /// <summary>
  /// Skips entry 0, the head, and returns local-space info for each entry whose slot is null. It
  /// expects grownBlueprintZooids to be at least as long as the entry list, which GrewFromBlueprint
  /// and GrowWholeBlueprint ensure.
  /// </summary>
  public List<ZooidGrowthInfo> GetAllZooidsToBeRegrown() {
    int count = blueprint.entries.Count;
    List<ZooidGrowthInfo> result = new List<ZooidGrowthInfo>();
    for(int i = 1; i < count; ++i) {
      if(grownBlueprintZooids[i] == null) {
        result.Add(GetZooidGrowthInfo(blueprint.entries[i]));
      }
    }
    return result;
  }

  /// <summary>
  /// Example: Movement 0.75, Structure 7, Utility 2 and Combat 0.75 sum to 10.5 (other enum values
  /// stay 0), which normalizes to about 0.071, 0.667, 0.19 and 0.071. Structure therefore dominates
  /// the target makeup.
  /// </summary>
  private void GenerateZooidTypePreference() {
    zooidTypeWeights = new float[System.Enum.GetValues(typeof(ZooidType)).Length];
    zooidTypeWeights[(int)ZooidType.Movement] = Random.Range(0.5f, 1f);
    zooidTypeWeights[(int)ZooidType.Structure] = 7;
    zooidTypeWeights[(int)ZooidType.Utility] = Random.Range(0.5f, 3f);
    zooidTypeWeights[(int)ZooidType.Combat] = Random.Range(0.5f, 1f);

    float sum = 0;
    for(int i = 0; i < zooidTypeWeights.Length; ++i)
      sum += zooidTypeWeights[i];

    for(int i = 0; i < zooidTypeWeights.Length; ++i)
      zooidTypeWeights[i] /= sum;
  }

  /// <summary>
  /// Grow to full size with random growths
  /// </summary>
  private IEnumerator GrowCycle() {
    InitialGrowthComplete = false;

    // Deferring to the end of the frame lets a spawner assign Blueprint or BlueprintAsset right
    // after instantiation, before the blueprint is read below.
    yield return new WaitForEndOfFrame();

    if(growFromBlueprintOnSpawn && blueprint != null) {
      // The previous flag is saved and restored once the loop ends, including when the loop exits
      // through the strike limit.
      bool unlimitedNutrition = Sipho.debugUnlimitedNutrition;
      Sipho.debugUnlimitedNutrition = true;
      bool fullyGrown = true;
      int strikeCount = 0;
      // Each pass tries every ungrown entry and waits a frame if any slot is still empty. Entries
      // whose neighbours were missing can succeed on a later pass. A pass that grows nothing adds
      // a strike, and the fifth consecutive such pass breaks out (strikeCount goes 0, 1, 2, 3, 4,
      // and then 4 > 3).
      do {
        int previousZooidCount = Sipho.ZooidCount;
        fullyGrown = true;
        GrowWholeBlueprint();
        if(Sipho.ZooidCount != previousZooidCount) {
          strikeCount = 0;
        } else if(strikeCount++ > 3) { // Avoid infinite cycle
          break;
        }
        for(int i = 0; i < grownBlueprintZooids.Count; ++i) {
          if(grownBlueprintZooids[i] == null) {
            fullyGrown = false;
            yield return null;
            break;
          }
        }
      } while(!fullyGrown);
      Sipho.debugUnlimitedNutrition = unlimitedNutrition;
    } else if(Sipho.ZooidCount == 0) {
      Zooid prefab = null;
      if(blueprint == null || blueprint.entries.Count == 0) {
        EnvironmentSettings environmentSettings = EnvironmentSettings.Instance;
        if(!environmentSettings) {
          Debug.LogWarning("No environment settings were found! Are you spawning outside of proper area?");
          Destroy(gameObject);
          yield break;
        }
        prefab = environmentSettings.headPrefab;
      } else {
        prefab = ZooidRoster.GetZooidFromID(blueprint.entries[0].id);
      }
      Sipho.AddZooid(prefab, null, transform.position, Sipho.Rotation, Vector2.zero);
    }

    InitialGrowthComplete = true;

    while(true) {

      // With growthInterval 2 the wait is 1 to 2 s. Over capacity it becomes 0.1 to 0.2 s, and
      // below the spending threshold it becomes 5 to 10 s. The threshold is at most 0.9, so both
      // scalings never apply together.
      float growthWaitTime = Random.Range(growthInterval / 2, growthInterval);
      if(Sipho.Nutrition > Sipho.MaxNutrition) {
        growthWaitTime *= 0.1f;
      }
      if((float)Sipho.Nutrition / Sipho.MaxNutrition < nutritionSpendingThreshold) {
        growthWaitTime *= 5f;
      }

      yield return new WaitForSeconds(growthWaitTime);
      yield return new WaitForEndOfFrame();
      // Blueprint regrowth takes priority, and continue skips procedural growth only when a zooid
      // actually grew.
      if(regrowBlueprint && GrewFromBlueprint())
        continue;
      if(allowProceduralGrowth) {
        GrowProcedural();
      }

    }
  }

  /// <summary>
  /// Returns null if the full cost cannot be afforded or no neighbour is found. In blueprint mode
  /// it also returns null if the exact position is blocked or has no connectable zooid within a
  /// 0.25 gap. Procedural mode instead snaps position and rotation to a neighbour's connection
  /// angle, and UpdateSnap rewrites the neighbour list, leaving it empty if no candidate fits.
  /// Blueprint growth passes updateBlueprint false so the blueprint is not rewritten while it is
  /// being reproduced.
  /// </summary>
  public Zooid GrowPrefab(Zooid zooidPrefab, Vector2 position, float rotation = 0, bool growingFromBlueprint = false) {
    if(!Sipho.HasNutrition(Sipho.GetZooidFullCost(zooidPrefab))) {
      return null;
    }

    // Neighbours are gathered around the requested point before any snapping; UpdateSnap uses them
    // as the candidates to snap against.
    List<Zooid> neighbors = GrowthUtils.GetConnectableZooidsNearPosition(
      Sipho, zooidPrefab, position, 0.25f
    );

    if(growingFromBlueprint) {
      float zooidRadius = GrowthUtils.CircleColliderRadius(zooidPrefab.CircleCollider);
      if(GrowthUtils.IsPositionBlocked(position, zooidRadius))
        return null;
      if(!GrowthUtils.HasConnectableZooidsNearPosition(Sipho, zooidPrefab, position, 0.25f))
        return null;
    } else {
      // Snap to neighbours
      GrowthUtils.UpdateSnap(ref position, ref rotation, neighbors, zooidPrefab, Sipho);
    }
    
    // No neighboring cells to connect to, can't grow
    if(neighbors.Count == 0)
      return null;

    return GrowZooid(zooidPrefab, neighbors, position, rotation, growingFromBlueprint == false);
  }

  /// <summary>
  /// Picks a random inventory prefab of the desired type and a random point near the body, then
  /// relies on GrowPrefab's snapping to attach it.
  /// </summary>
  private void GrowProcedural() {
    ZooidType zooidType = GetDesiredZooidType();
    var availableZooids = Inventory.GetAvailableZooidsOfType(zooidType);
    Zooid zooidPrefab = availableZooids[Random.Range(0, availableZooids.Count)];

    Vector2 position = GetPotentialGrowthPosition(zooidType);

    GrowPrefab(zooidPrefab, position, 0, false);
  }

  private ZooidType GetDesiredZooidType() {
    float maxDifference = float.MinValue;
    // Structure is the fallback when every type is skipped because no zooids of that type are
    // available.
    int maxIndex = (int)ZooidType.Structure;
    
    // Chooses the type whose target weight most exceeds its current share. Example: 10 zooids with
    // 6 Structure give a ratio of 0.6, doubled to 1.2 because the count is above 5, so the
    // difference is 0.667 − 1.2. One Utility zooid gives 0.19 − 0.1 = 0.09, and zero Movement
    // gives 0.071, so Utility wins.
    for(int i = 0; i < System.Enum.GetValues(typeof(ZooidType)).Length; ++i) {
      if(Inventory.GetAvailableZooidsOfType((ZooidType)i).Count == 0)
        continue;
      int typeCount = Sipho.zooidsByType[(ZooidType)i].Count;
      int totalCount = Sipho.zooids.Count;
      float ratio = (float)typeCount / totalCount;
      if(i == (int)ZooidType.Structure && typeCount > 5) {
        ratio *= 2f;
      }
      float difference = zooidTypeWeights[i] - ratio;
      if(difference > maxDifference) {
        maxIndex = i;
        maxDifference = difference;
      }
    }

    nextGrowthZooidType = (ZooidType)maxIndex;

    return (ZooidType)maxIndex;
  }

  /// <summary>
  /// Returns a point within 2 units of a random Structure zooid, or of the head when there is no
  /// Structure zooid.
  /// </summary>
  private Vector2 GetPotentialGrowthPosition(ZooidType zooidType) {
    var sameTypeZooids = Sipho.zooidsByType[ZooidType.Structure];
    if(sameTypeZooids.Count == 0)
      return (Vector2)Sipho.Head.transform.position + Random.insideUnitCircle * 2;

    Zooid zooid = sameTypeZooids[Random.Range(0, sameTypeZooids.Count)];

    return (Vector2)zooid.transform.position + Random.insideUnitCircle * 2;
  }

  /// <summary>
  /// Pads the slot list to the entry count, then tries entries from 1 upward, stopping at the first
  /// successful growth. The index records the last entry attempted, so the method returns true only
  /// if that attempt produced a zooid. Entry 0 is never regrown here.
  /// </summary>
  private bool GrewFromBlueprint() {
    if(blueprint == null) {
      return false;
    }
    int count = blueprint.entries.Count;
    while(grownBlueprintZooids.Count < count) {
      grownBlueprintZooids.Add(null);
    }
    int zooidToGrowIndex = -1;

    for(int i = 1; i < count; ++i) {
      if(grownBlueprintZooids[i] == null) {
        zooidToGrowIndex = i;
        Zooid zooid = GrowFromBlueprint(zooidToGrowIndex);
        if(zooid != null) {
          grownBlueprintZooids[i] = zooid;
          break;
        }
      }
    }
    if(zooidToGrowIndex == -1 || grownBlueprintZooids[zooidToGrowIndex] == null)
      return false;
    
    return true;
  }

  /// <summary>
  /// Puts the current head in slot 0, then runs up to count passes over every null slot, stopping
  /// early once the body has at least as many zooids as there are entries. Failed attempts store
  /// null, leaving the slot open for the next pass.
  /// </summary>
  public void GrowWholeBlueprint() {
    var entries = blueprint.entries;
    int count = entries.Count;

    while(grownBlueprintZooids.Count < count) {
      grownBlueprintZooids.Add(null);
    }
    if(grownBlueprintZooids.Count > 0)
      grownBlueprintZooids[0] = Sipho.Head;

    var zooids = siphonophore.zooids;
    int attempts = 0;
    while(zooids.Count < count && attempts++ < count) {
      for(int i = 0; i < entries.Count; ++i) {
        if(grownBlueprintZooids[i] != null)
          continue;
        grownBlueprintZooids[i] = GrowFromBlueprint(i);
      }
    }
  }

  /// <summary>
  /// Grow zooids to match the blueprint
  /// </summary>
  private Zooid GrowFromBlueprint(int blueprintEntryIndex) {
    // Entry 0 is added directly as a head with no neighbours, bypassing GrowPrefab's cost and
    // placement checks. Other entries convert the stored local position with TransformPoint and
    // add the stored angle to the body's rotation.
    BlueprintEntry blueprintEntry = blueprint.entries[blueprintEntryIndex];

    if(blueprintEntryIndex == 0) { // Just head
      Zooid zooid = ZooidRoster.GetZooidFromID(blueprintEntry.id);
      return Sipho.AddZooid(zooid, null, transform.position, Sipho.Rotation, Vector2.zero);
    }

    Zooid zooidPrefab = GetZooidPrefabForBlueprint(blueprintEntry);
    Vector3 position = Sipho.transform.TransformPoint(blueprintEntry.position);
    float rotation = Sipho.Rotation + blueprintEntry.angle;

    return GrowPrefab(zooidPrefab, position, rotation, true);
  }

  private ZooidGrowthInfo GetZooidGrowthInfo(BlueprintEntry blueprintEntry) {
    var prefab = GetZooidPrefabForBlueprint(blueprintEntry);

    Vector3 pos = blueprintEntry.position;
    float rotation = blueprintEntry.angle;

    return new ZooidGrowthInfo { prefab = prefab, pos = pos, rotation = rotation };
  }

  /// <summary>
  /// Uses the entry's exact id when the inventory has none of that type or when breed priority is
  /// on; otherwise picks a random available zooid of the same type.
  /// </summary>
  private Zooid GetZooidPrefabForBlueprint(BlueprintEntry blueprintEntry) {
    List<Zooid> availableZooids = Inventory.GetAvailableZooidsOfType(blueprintEntry.type);
    if(availableZooids.Count == 0 || prioritizeBlueprintedBreed) {
      return ZooidRoster.GetZooidFromID(blueprintEntry.id);
    }

    return availableZooids[Random.Range(0, availableZooids.Count)];
  }

  /// <summary>
  /// Nulls every slot holding the removed zooid, so later regrowth treats those entries as missing.
  /// </summary>
  private void RemoveDeadZooid(Zooid zooid) {
    for(int i = 0; i < grownBlueprintZooids.Count; ++i) {
      var grownZooid = grownBlueprintZooids[i];
      if(grownZooid == zooid) {
        grownBlueprintZooids[i] = null;
      }
    }
  }

  /// <summary>
  /// Update blueprint from existing zooids
  /// </summary>
  public void UpdateBlueprint() {
    blueprint?.UpdateBlueprint(Sipho);
    EnsureBlueprintZooidCoherence();
  }

  private void AddBlueprintZooid(Zooid zooid) {
    blueprint.AddZooid(zooid);
    EnsureBlueprintZooidCoherence();
  }

  /// <summary>
  /// Maps slot i to the body's i-th zooid and grows the list to at least ZooidCount + 1 slots.
  /// Example: 3 zooids and an empty list produce 4 slots, with slots 0 to 2 filled and slot 3 null.
  /// Slots beyond that keep their old contents.
  /// </summary>
  private void EnsureBlueprintZooidCoherence() {
    while(grownBlueprintZooids.Count <= Sipho.ZooidCount) {
      grownBlueprintZooids.Add(null);
    }
    for(int i = 0; i < Sipho.ZooidCount; ++i) {
      grownBlueprintZooids[i] = Sipho.zooids[i];
    }
  }

  /// <summary>
  /// The blueprint is refreshed only when growth succeeded and updateBlueprint is true.
  /// </summary>
  public Zooid GrowZooid(Zooid zooidPrefab, List<Zooid> neighbors, Vector2 position, float rotation, bool updateBlueprint = true) {
    Zooid newZooid = Sipho.GrowZooid(zooidPrefab, neighbors, position, rotation);
    if(newZooid != null && updateBlueprint) {
      UpdateBlueprint();
    }
    return newZooid;
  }

  /// <summary>
  /// Refreshes the blueprint from the body right after ungrowing.
  /// </summary>
  public void UngrowZooid(Zooid zooid) {
    zooid.Ungrow();
    UpdateBlueprint();
  }
}
