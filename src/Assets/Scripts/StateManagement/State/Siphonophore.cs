/*
 * Runs one colony creature made of zooids. It spawns and removes zooids, keeps lookup tables by
 * type and by kind, tracks the connection graph, and keeps a Deformable body that moves the zooids
 * together. It also manages nutrition, energy, regeneration and death. Adding or removing a zooid
 * marks the structure dirty, and UpdateStructureData then rebuilds the totals on the next
 * FixedUpdate or LateUpdate. While alive, each FixedUpdate refreshes the per-zooid totals, follows
 * the head, drains excess nutrition, regenerates energy and checks sinking. The first zooid added
 * becomes the head, and removing the head kills the whole creature.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Siphonophore is the primary siphonophore component.
/// This class manages the creation of zooids, attachments and connections, 
/// as well as the movement of the siphonophore as a whole.
/// </summary>
public class Siphonophore : MonoBehaviour
{
	/// <summary>
	/// Holds every enabled siphonophore; OnEnable adds to it and OnDisable removes from it.
	/// </summary>
	public static List<Siphonophore> instances = new List<Siphonophore>();

	[SerializeField]
	private Faction faction;

	public Faction Faction
	{
		get
		{
			return faction;
		}
		set
		{
			// Leaves the old faction's member list before joining the new one, so the creature is
			// never listed in both.
			UnregisterFromFaction();
			faction = value;
			RegisterToFaction();
		}
	}

	public Graph connections = new Graph();
	public List<Zooid> zooids = new List<Zooid>();
	/// <summary>
	/// OnEnable creates a list for each ZooidType value, so the count properties below can index
	/// this dictionary directly.
	/// </summary>
	public Dictionary<ZooidType, List<Zooid>> zooidsByType = new Dictionary<ZooidType, List<Zooid>>();
	/// <summary>
	/// Groups zooids by their info. RemoveZooid drops a key once its list is empty.
	/// </summary>
	public Dictionary<ZooidInfo, List<Zooid>> zooidsByZooid = new Dictionary<ZooidInfo, List<Zooid>>();

	[SerializeField, HideInInspector]
	private Zooid head;
	public Zooid Head
	{
		get
		{
			return head;
		}
		private set
		{
			head = value;
			// Setting the head also caches its Inventory, which GetInventory returns.
			inventory = head.GetComponent<Inventory>();
		}
	}
	public bool Alive { get; private set; }

	private bool structureDirty;

	private bool StructureDirty
	{
		get
		{
			return structureDirty;
		}
		set
		{
			structureDirty = value;
			// With the debug switch on, marking the structure dirty rebuilds it at once instead of
			// waiting for the next update.
			if (structureDirty && debugResolveStructureDirtyImmediately)
			{
				UpdateStructureData();
				structureDirty = false;
			}
		}
	}

	public SiphonophoreStats stats;
	[SerializeField, HideInInspector]
	private Inventory inventory;
	public Growth growth;
	private bool debugResolveStructureDirtyImmediately = false;

	public bool zooidsDarkened;

	#region Siphonophore properties
	public delegate void DeathDelegate();
	public delegate void NutritionChangeDelegate();
	public delegate void StructureChangeDelegate();
	public event NutritionChangeDelegate onNutritionChanged;
	public event NutritionChangeDelegate onNutritionGained;
	public event StructureChangeDelegate onStructureChanged;
	public event System.Action onDamaged;
	public event System.Action onHeadDamaged;
	public event DeathDelegate onDeath;
	public event System.Action<Zooid> onZooidAdded;
	public event System.Action<Zooid> onZooidRemoved;
	public event System.Action<IDamageable> onKilled;

	private Deformable deformable;

	#region Death / Sinking
	private const float sinkDuration = 2.0f;
	/// <summary>
	/// MaxValue keeps the elapsed time negative, so SinkProgress stays 0 until Sink stores a real
	/// start time.
	/// </summary>
	private float timeOfSinkStart = float.MaxValue;

	private bool sinking;
	#endregion

	public Vector2 CenterOfMass
	{
		get
		{
			return deformable.CenterOfMass;
		}
	}

	public float Mass
	{
		get
		{
			return deformable.Mass;
		}
	}

	public Vector2 Position
	{
		get;
		private set;
	}

	public float Rotation
	{
		get;
		private set;
	}

	public Vector2 CenterOfThrust
	{
		get;
		private set;
	}

	public Vector2 Velocity
	{
		get
		{
			return deformable.Velocity;
		}
	}

	public float AngularVelocity
	{
		get
		{
			return deformable.AngularVelocity;
		}
	}

	public float RadiusAroundCenterOfMass
	{
		get;
		private set;
	}

	public float SinkProgress
	{
		get
		{
			// Reaches 1 after sinkDuration seconds. For example, 1 second after Sink it is 0.5.
			return Mathf.Clamp01((Time.time - timeOfSinkStart) / sinkDuration);
		}
	}

	[SerializeField]
	private int nutrition;

	private int maxNutrition;

	public int MaxNutrition
	{
		get
		{
			return maxNutrition;
		}
		private set
		{
			maxNutrition = value;
		}
	}

	public int Nutrition
	{
		get
		{
			return nutrition;
		}
		set
		{
			var oldValue = nutrition;

			nutrition = value;
			// The events fire only on a real change. onNutritionGained fires only for increases,
			// and only when onNutritionChanged has a listener.
			if (oldValue != nutrition)
			{
				if (onNutritionChanged != null)
				{
					onNutritionChanged();

					var difference = nutrition - oldValue;
					if (difference > 0 && onNutritionGained != null)
					{
						onNutritionGained();
					}
				}
			}
		}
	}

	public int MaxEnergy
	{
		get;
		private set;
	}

	[SerializeField]
	public int currentEnergy;

	public void AddEnergy(int value)
	{
		currentEnergy += value;
		if (currentEnergy > MaxEnergy)
		{
			currentEnergy = MaxEnergy;
		}
	}

	public void UseEnergy(int value)
	{
		currentEnergy -= value;
		if (currentEnergy < 0)
		{
			currentEnergy = 0;
		}
	}

	public bool debugUnlimitedNutrition;

	public SiphoStatistics Statistics { get; set; }

	public int ZooidCount
	{
		get
		{
			return zooids.Count;
		}
	}

	public int MovementZooidCount
	{
		get
		{
			return zooidsByType[ZooidType.Movement].Count;
		}
	}

	public int ConsumptionZooidCount
	{
		get
		{
			return zooidsByType[ZooidType.Utility].Count;
		}
	}

	public int CombatZooidCount
	{
		get
		{
			return zooidsByType[ZooidType.Combat].Count;
		}
	}

	public int StructureZooidCount
	{
		get
		{
			return zooidsByType[ZooidType.Structure].Count;
		}
	}

	public float TotalMovementPower
	{
		get;
		private set;
	}

	public float MassPerMovementForce
	{
		get
		{
			// Mass 12 with a total power of 10 gives 12 / (10 * 1.2) = 1.
			return Mass / (TotalMovementPower * 1200 * 0.001f);
		}
	}

	public int TotalZooidValue
	{
		get;
		private set;
	}

	public bool causesRipples = true;
	public bool allowedToConsumeFood = true;
	
	public float Lifetime
	{
		get
		{
			// loadedLifetime carries time lived before a load, so the total continues from there.
			return Time.time - birthTime + loadedLifetime;
		}
	}
	#endregion

	public float EnergyRegenerationPerSecond
	{
		get;
		private set;
	}

	public float RegenerationPoints
	{
		get
		{
			return regenerationPoints;
		}
		set
		{
			regenerationPoints = value;
		}
	}

	private float birthTime;
	public float loadedLifetime;

	private float energyLeftover;

	private float regenerationPoints;

	private int totalHealthDeficit;

	public int TotalHealthDeficit
	{
		get
		{
			return totalHealthDeficit;
		}
		private set
		{
			totalHealthDeficit = value;
			// Stored regeneration points are capped by the current health deficit, so an unhurt
			// creature with a deficit of 0 stores none.
			RegenerationPoints = Mathf.Clamp(RegenerationPoints, 0, totalHealthDeficit);
		}
	}

	private List<Zooid> cachedDisconnectedZooids = new List<Zooid>();

	private void Awake()
	{
		Position = transform.position;
		Rotation = transform.rotation.eulerAngles.z;
		TotalMovementPower = 1.0f;
		deformable = gameObject.AddComponent<Deformable>();
		// The Deformable is added at runtime, and its parameters are set here before any zooid
		// body is registered with it.
		deformable.parameters.alpha = 0.6f;
		deformable.parameters.beta = 0.0f;
		deformable.parameters.quadraticDrag = 0.05f;
		deformable.parameters.drag = 0.0f; 
		deformable.parameters.quadraticMatch = false;
		growth = GetComponent<Growth>();
		Statistics = new SiphoStatistics();
	}

	private void FixedUpdate()
	{
		if (!Alive)
		{
			return;
		}
		// Volatile totals are refreshed first, so energy regeneration later in this step uses this
		// step's values.
		CalculateVolatileStats();

		SyncPosition();

		if (StructureDirty)
		{
			UpdateStructureData();
		}

		UpdateOvernutrition();

		RegenerateEnergy();

		UpdateSinking();
	}

	private void LateUpdate()
	{
		if (StructureDirty)
		{
			UpdateStructureData();
		}
		UpdateStatistics();
	}

	private void OnEnable()
	{
		instances.Add(this);
		RegisterToFaction();
		onNutritionChanged += UpdateWealth;
		onStructureChanged += UpdateWealth;

		// We need to deal adding the zooids should they exist in the blueprint
		// before we're ready to spawn / register
		foreach (ZooidType type in System.Enum.GetValues(typeof(ZooidType)))
		{
			// Every ZooidType gets a list, even an empty one, so the count properties never miss a
			// key.
			zooidsByType[type] = new List<Zooid>();
		}
		zooidsByZooid.Clear();

		foreach (var zooid in zooids)
		{
			zooidsByType[zooid.zooidType].Add(zooid);

			var zooidInfo = zooid.info;

			if (!zooidsByZooid.ContainsKey(zooid.info))
			{
				zooidsByZooid[zooidInfo] = new List<Zooid>();
			}
			zooidsByZooid[zooidInfo].Add(zooid);
		}
		// birthTime is reset on each enable, so Lifetime counts from the latest enable plus
		// loadedLifetime.
		birthTime = Time.time;
	}

	private void OnDisable()
	{
		instances.Remove(this);
		UnregisterFromFaction();
	}

	public void ProvideHead(Zooid headPrefab)
	{
		if (Head == null)
		{
			// The head spawns at this object's position with a local target of zero, which makes
			// it the origin of the body's shape. AddZooid makes the first zooid the head.
			AddZooid(headPrefab, null, transform.position, Rotation, Vector2.zero);
		}
	}

	private void RegisterToFaction()
	{
		if (Faction != null)
		{
			Faction.members.Add(this);
		}
	}

	private void UnregisterFromFaction()
	{
		if (Faction != null)
		{
			Faction.members.Remove(this);
		}
	}

	// Move siphonophore as a whole to the head
	private void SyncPosition()
	{
		// The root object follows the head, so after this call Position and Rotation describe the
		// head's pose.
		transform.position = Head.transform.position;
		var rot = head.transform.rotation;
		transform.rotation = rot;
		Position = transform.position;
		Rotation = rot.eulerAngles.z;
	}

	public void ResetDeformable()
	{
		deformable.Reset();
	}

	public void UpdateStructureData()
	{
		int nutritionCapacity = 0;
		TotalZooidValue = 0;
		TotalMovementPower = 0;

		// Zooids no longer reachable from the head through the connection graph die here, loosely
		// pinned to their neighbours by joints.
		connections.GetDisconnectedNodes(Head, cachedDisconnectedZooids);
		 foreach (var node in cachedDisconnectedZooids)
		{
			AddDeathJoints(node);
			node.Die(false);
		}
		cachedDisconnectedZooids.Clear();


		float newRadiusSqr = 0.25f;

		for (int i = 0; i < zooids.Count; i++)
		{
			var zooid = zooids[i];
			// Index is rewritten to match list order, because removals shift later zooids down.
			zooid.Index = i;
			nutritionCapacity += zooid.NutritionCapacity;
			TotalMovementPower += zooid.stats.movementForce.Value;
			// The radius is the distance from the center of mass to the farthest zooid body, and
			// never below 0.5.
			newRadiusSqr = Mathf.Max(newRadiusSqr, (zooid.rig.position - CenterOfMass).sqrMagnitude);
		}

		foreach (var zooidKvP in zooidsByZooid)
		{
			var list = zooidKvP.Value;

			for (int i = 0; i < list.Count; i++)
			{
				var zooid = list[i];

				if (zooid.zooidType == ZooidType.Head)
				{
					break;
				}

				// Within each kind, the i-th zooid is priced with count i, so repeats add more
				// value.
				TotalZooidValue += GetZooidFullCost(zooid, i);
			}
		}

		RadiusAroundCenterOfMass = Mathf.Sqrt(newRadiusSqr);
		MaxNutrition = nutritionCapacity;

		if (onStructureChanged != null)
		{
			onStructureChanged();
		}

		StructureDirty = false;
	}

	private void AddDeathJoints(Zooid zooid)
	{
		foreach (var neighbor in zooid.neighbors)
		{
			// A link is skipped when Random.value exceeds 0.75, so about three in four neighbours
			// get a joint.
			if (Random.value > 0.75f)
			{
				continue;
			}
			var fix = zooid.gameObject.AddComponent<FixedJoint2D>();
			fix.dampingRatio = 0.02f;
			fix.frequency = 20.0f;
			// A joint breaks under a force above 100, so dead pieces can tear apart.
			fix.breakForce = 100.0f;
			fix.autoConfigureConnectedAnchor = true;
			fix.connectedBody = neighbor.rig;
		}
	}

	private void UpdateExtents(ref Vector2 maxExtents, ref Vector2 minExtents, Vector2 point)
	{
		if (point.x > maxExtents.x)
		{
			maxExtents.x = point.x;
		}
		if (point.y > maxExtents.y)
		{
			maxExtents.y = point.y;
		}
		if (point.x < minExtents.x)
		{
			minExtents.x = point.x;
		}
		if (point.y < minExtents.y)
		{
			minExtents.y = point.y;
		}
	}

	private void UpdateOvernutrition()
	{
		var overNutrition = Mathf.Max(0, Nutrition - this.MaxNutrition);
		if (overNutrition > 0)
		{
			// Excess nutrition decays by one unit every 1/factor seconds. With a max of 100 and
			// nutrition of 150 the factor is 1.5, so one unit is lost about every 0.67 s. The
			// timer resets whenever nutrition is not over the max.
			float overNutritionFactor = 1f + overNutrition / (float)MaxNutrition;
			float duration = Time.time - timeOfOvernutrition;
			if ((duration * overNutritionFactor) > 1f)
			{
				Nutrition -= 1;
				timeOfOvernutrition = Time.time;
			}
		}
		else
		{
			timeOfOvernutrition = Time.time;
		}
	}

	/// <summary>
	/// Regenerates energy for the siphonophore
	/// </summary>
	private void RegenerateEnergy()
	{
		var energyRegen = EnergyRegenerationPerSecond * Time.fixedDeltaTime;

		// Fractional energy is kept between steps. At 3 per second with 0.02 s steps, 0.06 is
		// added each step, and a whole unit is granted about every 17 steps.
		energyLeftover += energyRegen;

		var leftOverToAdd = Mathf.FloorToInt(energyLeftover);
		energyLeftover -= leftOverToAdd;
		AddEnergy(leftOverToAdd);

	}

	public void Move(Vector2 direction, float angle)
	{
		foreach (var zooid in zooids)
		{
			if (zooid.mover)
			{
				// Movement input goes to every zooid that has a mover, so the body is driven
				// through those zooids.
				zooid.mover.Move(direction, angle);
			}
		}
	}

	public void TeleportTo(Vector2 position)
	{
		// After the body is teleported, the root is resynced to the head, so Position shows the
		// new place at once.
		deformable.TeleportTo(position);
		if (Head)
		{
			SyncPosition();
		}
	}

	/// <summary>
	/// Returns the direction that the head is facing
	/// </summary>
	/// <returns>The rotation of the head.</returns>
	public float GetCurrentHeadDirection()
	{
		return deformable.Rotation;
	}

	private void CalculateVolatileStats()
	{
		var newMaxEnergy = 0;
		float newEnergyRegen = 0;
		var newTotalHealthDeficit = 0;
		var totalHealth = 0;
		var maxHeath = 0;

		foreach (var zooid in zooids)
		{
			newMaxEnergy += (int)zooid.stats.energyCapacity.Value;
			newEnergyRegen += zooid.stats.energyRegeneration.Value;
			// The deficit sums each zooid's missing health. Assigning TotalHealthDeficit below
			// also clamps the stored regeneration points.
			newTotalHealthDeficit += zooid.MaxHealth - zooid.Health;
			maxHeath += zooid.MaxHealth;
			totalHealth += zooid.Health;
		}

		MaxEnergy = newMaxEnergy;
		EnergyRegenerationPerSecond = newEnergyRegen;
		Statistics.MaxTotalHealth = maxHeath;
		Statistics.TotalHealth = totalHealth;
		TotalHealthDeficit = newTotalHealthDeficit;
	}

	private void CalculateCenterOfThrust()
	{
		if (zooids.Count == 0)
		{
			CenterOfThrust = Position;
			return;
		}

		float totalMovForce = 0;
		var newPos = Vector2.zero;
		foreach (var zooid in zooids)
		{
			if (zooid.zooidType != ZooidType.Movement)
			{
				continue;
			}

			float movForce = zooid.stats.movementForce.Value;

			newPos += (Vector2)zooid.transform.position * movForce;
			totalMovForce += movForce;
		}
		CenterOfThrust = newPos / totalMovForce;
	}

	public Inventory GetInventory()
	{
		return inventory;
	}

	public int GetZooidFullCost(Zooid zooid)
	{
		int currentZooidCount = 0;

		// A game parameter chooses whether the count covers only zooids of the same kind or all
		// zooids. With no zooid of that kind yet, the count is 0.
		if (GameParameters.Instance.zooidCostIncreaseForEachZooidSeparately)
		{
			List<Zooid> sameZooids;
			if (zooidsByZooid.TryGetValue(zooid.info, out sameZooids))
			{
				currentZooidCount += sameZooids.Count;
			}
		}
		else
		{
			currentZooidCount = ZooidCount;
		}

		return GetZooidFullCost(zooid, currentZooidCount);
	}

	public int GetZooidFullCost(Zooid zooid, int count)
	{
		float mult = 1f + Mathf.Max(0, (count - GameParameters.Instance.zooidCostMinZooidCountBeforeRising)) * GameParameters.Instance.zooidCostIncreasePerZooid;

		if (debugUnlimitedNutrition)
		{
			return 0;
		}
		// The cost is divided by the creature's efficiency stat. Base cost 10, multiplier 1.5 and
		// efficiency 1.2 give floor(12.5) = 12. Debug unlimited nutrition makes every zooid free.
		return Mathf.FloorToInt((zooid.info.Cost * mult) / stats.zooidCostEfficiency.Value);
	}

	public bool CanAddNutrition(int amount)
	{
		bool fits = amount + Nutrition <= MaxNutrition;
		// Nutrition is also accepted when stored regeneration points fall short of the health
		// deficit, even if nutrition is full, because AddNutrition also turns the amount into
		// regeneration points.
		fits |= RegenerationPoints < TotalHealthDeficit;
		return fits;
	}

	private float timeOfOvernutrition;

	/// <summary>
	/// Adds nutrition
	/// </summary>
	/// <param name="amount">The amount of nutrition to add.</param>
	/// <param name="force">If set to <c>true</c> adds the nutrition without any checks. A negative value can be used to reduce nutrition.</param>
	public void AddNutrition(int amount, bool force = false)
	{
		// Without force, the amount is clipped to the free space: max 50, nutrition 45 and amount
		// 10 add 5. Regeneration points are still based on the full amount.
		var nutritionToAdd = Mathf.Max(0, Mathf.Min(this.MaxNutrition - Nutrition, amount));
		var amountToAdd = force ? amount : nutritionToAdd;
		Nutrition += amountToAdd;
		Statistics.NutritionCollected += amountToAdd;
		AddRegenerationPoints((int)(stats.regenerationPerNutrition.Value * amount));
	}

	public void AddRegenerationPoints(int amount)
	{
		RegenerationPoints += amount;
	}

	public bool HasNutrition(int amount = 1)
	{
		return Nutrition >= amount;
	}

	public void UseNutrition(int amount)
	{
		Nutrition -= amount;
	}

	public Zooid GrowZooid(Zooid zooidPrefab, List<Zooid> neighbors, Vector2 position, float rotation)
	{
		// The price is checked before anything is spent, so a failed check costs nothing. Null
		// means the zooid could not be afforded.
		int value = GetZooidFullCost(zooidPrefab);

		if (!HasNutrition(value))
		{
			return null;
		}
		UseNutrition(value);

		return AddZooid(zooidPrefab, neighbors, position, rotation);
	}

	public Zooid AddZooid(Zooid zooidPrefab, List<Zooid> neighbors, Vector2 position, float rotation)
	{
		// Without an explicit target, the body's rest position is where the zooid spawns, in this
		// object's local space.
		return AddZooid(zooidPrefab, neighbors, position, rotation, transform.InverseTransformPoint(position));
	}

	public Zooid AddZooid(Zooid zooidPrefab, List<Zooid> neighbors, Vector2 position, float rotation, Vector2 targetLocalPosition)
	{
		var vec3 = new Vector3(position.x, position.y, transform.position.z);
		// Deactivating the prefab makes the copy start inactive, so Initialize runs before the
		// zooid's Awake and OnEnable. The prefab is reactivated afterwards.
		zooidPrefab.gameObject.SetActive(false);
		var zooid = Instantiate(zooidPrefab, vec3, Math2D.AngleToRotation(rotation));
		// Keeps the zooid in the same scene as this siphonophore.
		SceneManager.MoveGameObjectToScene(zooid.gameObject, gameObject.scene);
		zooid.Initialize(this);
		zooid.gameObject.SetActive(true);
		zooidPrefab.gameObject.SetActive(true);

		if (zooids.Count == 0)
		{
			// The first zooid becomes the head and brings the creature to life. Only the head
			// forwards damage to onHeadDamaged.
			Head = zooid;
			Alive = true;
			zooid.onDamaged += HeadDamaged;
		}
		zooid.onDamaged += Damaged;

		// Tell the Zooid that it shouldn't collide with other parts of the Siphonophore
		var col = zooid.CircleCollider;

		foreach (var otherZooid in zooids)
		{
			// Collisions with every existing zooid are ignored, so zooids of one body do not push
			// each other.
			Physics2D.IgnoreCollision(col, otherZooid.CircleCollider);
		}

		zooids.Add(zooid);
		zooid.Index = zooids.Count - 1;
		zooidsByType[zooid.zooidType].Add(zooid);

		var zooidInfo = zooid.info;
		if (!zooidsByZooid.ContainsKey(zooid.info))
		{
			zooidsByZooid[zooidInfo] = new List<Zooid>();
		}
		zooidsByZooid[zooidInfo].Add(zooid);

		// Creature-wide zooid stats are added here, and RemoveZooid subtracts them again.
		zooid.stats += stats.zooidStats;

		if (neighbors != null)
		{
			foreach (var neighbor in neighbors)
			{
				connections.AddConnection(zooid, neighbor);
			}
		}
		StructureDirty = true;
		// Volatile stats are refreshed at once, so energy and health totals include the new zooid.
		// The structure rebuild waits for the next update.
		CalculateVolatileStats();

		if (onZooidAdded != null)
		{
			onZooidAdded(zooid);
		}

		// targetLocalPosition becomes the zooid's rest position in the deformable body's shape.
		deformable.AddBody(zooid.rig, targetLocalPosition);
		return zooid;
	}

	public void RemoveZooid(Zooid zooid, bool destroyJoints = true)
	{
		zooid.stats -= stats.zooidStats;
		zooids.Remove(zooid);

		var zooidType = zooid.zooidType;
		zooidsByType[zooidType].Remove(zooid);

		var zooidInfo = zooid.info;
		zooidsByZooid[zooidInfo].Remove(zooid);
		if (zooidsByZooid[zooidInfo].Count == 0)
		{
			zooidsByZooid.Remove(zooidInfo);
		}

		// Removing the node cuts its links. Zooids left without a path to the head are found and
		// killed in the next structure update.
		connections.RemoveNode(zooid);

		// Let the Zooid know that it can again collide with other parts of the Siphonophore
		var col = zooid.CircleCollider;

		foreach (var otherZooid in zooids)
		{
			Physics2D.IgnoreCollision(col, otherZooid.CircleCollider, false);
		}
		StructureDirty = true;
		CalculateVolatileStats();

		if (onZooidRemoved != null)
		{
			onZooidRemoved(zooid);
		}

		if (zooid == Head)
		{
			zooid.onDamaged -= HeadDamaged;
			// Removing the head kills the whole creature.
			Die();
		}
		zooid.onDamaged -= Damaged;

		deformable.RemoveBody(zooid.rig);
	}

	private void HeadDamaged()
	{
		if (onHeadDamaged != null)
		{
			onHeadDamaged();
		}
	}

	private void Damaged()
	{
		if (onDamaged != null)
		{
			onDamaged();
		}
	}

	public void Die()
	{
		// Only the first call acts, because Alive stays false afterwards.
		if (!Alive)
		{
			return;
		}

		Alive = false;

		if (onDeath != null)
		{
			onDeath();
		}

		// We iterate backwards since we'll be whiping the list
		for (int i = zooids.Count - 1; i >= 0; i--)
		{
			var zooid = zooids[i];
			AddDeathJoints(zooid);
			zooid.Die(false);
		}

		UpdateStatistics();
		Destroy(gameObject);
	}

	public void IncreaseKillCount(IDamageable victim)
	{
		if (onKilled != null)
		{
			onKilled(victim);
		}

		Statistics.KilledZooids++;
		var victimZooid = victim as Zooid;
		if (victimZooid != null)
		{
			if (victimZooid.zooidType == ZooidType.Head)
			{
				Statistics.KilledSiphos++;
			}
		}
	}

	private void UpdateWealth()
	{
		Statistics.Wealth = this.TotalZooidValue + this.Nutrition;
		// MaxWealth keeps the highest wealth seen so far.
		Statistics.MaxWealth = Mathf.Max(Statistics.Wealth, Statistics.MaxWealth);
	}

	public void UpdateStatistics()
	{
		Statistics.Lifetime = (int)(Lifetime);
	}

	public bool Regenerate()
	{
		// Each call spends one whole point. It returns false while less than a full point is
		// stored.
		if (RegenerationPoints >= 1.0f)
		{
			RegenerationPoints -= 1;
			return true;
		}
		return false;
	}

	public void Sink()
	{
		// Repeat calls do not restart the sinking timer.
		if (sinking)
		{
			return;
		}
		sinking = true;
		timeOfSinkStart = Time.time;
	}

	private void UpdateSinking()
	{
		// Runs every FixedUpdate. Before Sink is called, progress is 0, so this returns at once.
		if (SinkProgress < 1.0f)
		{
			return;
		}

		// We iterate backwards since we'll be whiping the list
		for (int i = zooids.Count - 1; i >= 0; i--)
		{
			var zooid = zooids[i];
			zooid.Die(true);

			Destroy(zooid.gameObject);
		}
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		foreach (var zooid in zooids)
		{
			// Skips zooids whose objects have already been destroyed.
			if (zooid == null)
			{
				continue;
			}
			Destroy(zooid.gameObject);
		}
		zooids.Clear();
	}

	public SiphonophoreBlueprintAsset CreateBlueprint()
	{
		// The shape is undeformed while the blueprint is recorded, so rest positions are stored.
		// The deformation is then restored.
		deformable.Undeform();
		var blueprint = SiphonophoreBlueprintAsset.CreateBlueprint(this);
		deformable.RestoreDeform();

		return blueprint;
	}
}
