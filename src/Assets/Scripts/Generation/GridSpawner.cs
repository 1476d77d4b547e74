/*
 * Fills the area around the main siphonophore with prefab instances, split into square chunks,
 * each tiled by a grid of cells that are 1/objectDensity units wide. InitializeSpawner must run
 * first; after that each UpdateSpawner call follows the player, marks the chunks around the old
 * and new centre chunk when the centre changes, and then loads or unloads at most one marked
 * chunk. Each cell asks spawnerFunction, and optionally a parent GridSpawner higher in the
 * hierarchy, whether to spawn. Position jitter, scale and prefab choice come from Perlin noise at
 * the cell position, so a reloaded chunk gets the same layout while the seed is unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridSpawner : MonoBehaviour {


	[SerializeField] private bool stopSpawningAfterLevelEnd;
	
	[Header("Cell Options")]
	[SerializeField] private int loadedChunkRadius = 50;
	[SerializeField] private float approximateChunkSize = 20;
	[SerializeField, Range(0.0001f, 1)] private float objectDensity = 0.1f;
	[SerializeField] private bool offsetEverySecondColumn;
	[SerializeField, Range(-10, 10)] private float objectPositionOffsetAlongNoiseDirection;
	[SerializeField, Range(0, 10)] private float objectPositionRandomOffset = 1;
	[SerializeField, FloatMinMaxSlider(0, 10, false)] private FloatMinMax objectScale = FloatMinMax.One;
	[SerializeField, FloatMinMaxSlider(0, 10, false)] private FloatMinMax objectScaleNoiseLerp = FloatMinMax.One;
	[SerializeField] private float minimumDistance;
	[SerializeField] private bool skipSpawnIfOverlapping;
	[SerializeField, Range(0, 2)] private float overlapCheckScaleMultiplier = 0.1f;

	[SerializeField] private GameObject[] prefabs;
	[SerializeField, HideInInspector] private SpawnableObject[] spawnTargets;
	[SerializeField] private bool useParentSeed;
	[SerializeField] private ParentSpawnerOptions parentSpawnerOptions;
	[SerializeField] private LayerMask parentLayerMask = GameLayers.DefaultLayerMask;

	private GridSpawner parentSpawner;

	/// <summary>
	/// Chunks waiting for a load-or-unload decision; HasChunksToUpdate reports whether any remain,
	/// and child spawners wait on it.
	/// </summary>
	private HashSet<IntVector2> chunksToUpdate = new HashSet<IntVector2> ();
	private HashSet<IntVector2> updatedChunks = new HashSet<IntVector2> ();
	/// <summary>
	/// A key here means the chunk is loaded, even if its list is empty.
	/// </summary>
	private Dictionary<IntVector2, List<SpawnedObjectInstance>> spawnedObjects = new Dictionary<IntVector2, List<SpawnedObjectInstance>> ();

	[SerializeField] public SpawnerFunction spawnerFunction;
	private bool stopSpawning;

	[SerializeField] private Vector2 seed;
	private IntVector2 currentChunkID;
	private Collider2D[] overlapResults = new Collider2D[1];

	/// <summary>
	/// Rounds the chunk size to a whole number of cells, e.g. 20 × 0.1 = 2 cells, giving exactly 20
	/// units; with density 0.07, 1.4 rounds to 1 cell, about 14.29 units.
	/// </summary>
	private float ChunkSize => Mathf.Round(approximateChunkSize * objectDensity) / objectDensity;
	public bool HasChunksToUpdate => chunksToUpdate.Count > 0;
	/// <summary>
	/// Reads the parent's seed when useParentSeed is set and a parent exists, but writes only this
	/// spawner's own field.
	/// </summary>
	private Vector2 Seed {
		get {
			return useParentSeed && parentSpawner ? parentSpawner.Seed : seed;
		}
		set {
			seed = value;
		}
	}

	/// <summary>
	/// The order matters: prefab wrappers and the parent reference must exist, and the spawner must
	/// sit at the player's position, before the seed is drawn and the first chunks are marked
	/// around it.
	/// </summary>
	public void InitializeSpawner () {
		InitializeSpawnableObjects();
		UpdateParentReference();
		UpdatePosition();
		InitializeChunks();
	}

	public void LevelEnded () {
		stopSpawning = stopSpawningAfterLevelEnd;
	}

	/// <summary>
	/// Files an externally created object under the chunk it sits in. If that chunk is not loaded,
	/// the object is despawned at once.
	/// </summary>
	public void AttachObjectToSpawner (GameObject target, bool isPoolable) {
		IntVector2 chunk = WorldPositionToChunkID (target.transform.position);
		SpawnedObjectInstance attached = new SpawnedObjectInstance (target, isPoolable);

		if (spawnedObjects.ContainsKey (chunk)) {
			spawnedObjects[chunk].Add (attached);
		} else {
			attached.Despawn();
		}
	}

	private void InitializeSpawnableObjects () {
		spawnTargets = new SpawnableObject[prefabs.Length];

		for (int i = 0; i < prefabs.Length; i++) {
			spawnTargets[i] = new SpawnableObject (prefabs[i]);
		}
	}

	private void UpdateParentReference () {
		parentSpawner = null;

		Transform parent = transform.parent;
		if (parent != null) {
			// Starts the search at the parent transform so this spawner's own GridSpawner is not
			// found; the nearest ancestor spawner becomes the parent.
			parentSpawner = parent.GetComponentInParent<GridSpawner> ();
		}
	}

	private void OnDisable () {
		// The keys are copied first because UnloadChunk removes entries from spawnedObjects while
		// they are enumerated.
		IntVector2[] loadedChunkIDs = new List<IntVector2> (spawnedObjects.Keys).ToArray ();

		for (int i = 0; i < loadedChunkIDs.Length; i++) {
			UnloadChunk(loadedChunkIDs[i]);
		}

		spawnedObjects.Clear ();
	}

	public void UpdateSpawner () {
		UpdatePosition();
		UpdateGridPosition();
		UpdateChunks();
	}

	private void UpdatePosition () {
		if (!MainSiphonophore.Instance)
			return;

		Vector3 newPos = MainSiphonophore.Instance.Position;
		// Follows the player in x and y but keeps this spawner's own z depth.
		newPos.z = transform.position.z;
		transform.position = newPos;
	}

	private void InitializeChunks () {
		// The new seed shifts every noise lookup, so each initialization gives a different layout.
		Seed = new Vector2 (Random.Range (-1000f, 1000f), Random.Range (-1000f, 1000f));
		currentChunkID = WorldPositionToChunkID (transform.position);
		MarkChunksForUpdate(currentChunkID);
	}

	private void UpdateGridPosition () {
		IntVector2 newChunkID = WorldPositionToChunkID (transform.position);

		// Both neighbourhoods are marked: chunks near the old centre may now need unloading, and
		// chunks near the new one may need loading.
		if (newChunkID != currentChunkID) {
			// mark moving center and end chunks for update:
			MarkChunksForUpdate(currentChunkID);
			MarkChunksForUpdate(newChunkID);

			currentChunkID = newChunkID;
		}
	}

	/// <summary>
	/// x / ChunkSize is rounded, so chunk id n covers roughly [(n − 0.5)·size, (n + 0.5)·size).
	/// </summary>
	private IntVector2 WorldPositionToChunkID (Vector2 position) {
		Vector2 relative = position / ChunkSize;
		return new IntVector2 (Mathf.RoundToInt(relative.x), Mathf.RoundToInt(relative.y)); // floor shift by 0.5
	}

	private Vector3 ChunkIDToWorldPosition (IntVector2 id) {
		// Returns the lower-left corner of the chunk, e.g. with ChunkSize 20, id (1,0) gives (10,
		// −10).
		Vector3 position = (Vector2)id - Vector2.one * 0.5f;
		position *= ChunkSize;
		position.z = transform.position.z;
		return position;
	}

	/// <summary>
	/// Floors to the lower-left corner of the cell, e.g. with density 0.1, (27, −3) becomes (20,
	/// −10).
	/// </summary>
	private Vector2 WorldPositionToCellClampedPosition (Vector2 position) {
		Vector2 relative = position * objectDensity;
		float x = Mathf.Floor(relative.x);
		float y = Mathf.Floor(relative.y);
		return new Vector2(x, y) / objectDensity;
	}

	private void MarkChunksForUpdate (IntVector2 pivotChunkID) {
		// With radius 50 and ChunkSize 20, 50/20 + 1 = 3.5 truncates to 3, so x and y run from −3
		// to 2, which marks a 6×6 block.
		int chunkRadius = (int)((loadedChunkRadius / ChunkSize) + 1);

		for (int x = -chunkRadius; x < chunkRadius; x++) {
			for (int y = -chunkRadius; y < chunkRadius; y++) {
				chunksToUpdate.Add (pivotChunkID + new IntVector2 (x, y));
			}
		}
	}

	private void UpdateChunks () {
		// Waits until the parent has settled all its chunks, so parent noise and parent colliders
		// exist before children check against them.
		if (parentSpawner != null && parentSpawner.HasChunksToUpdate) {
			return;
		}

		if (chunksToUpdate.Count == 0) {
			return;
		}

		// Each visited chunk is recorded so it is removed from the pending set below; the loop
		// stops after the first real load or unload, which spreads the work over several frames.
		foreach (IntVector2 chunk in chunksToUpdate) {
			updatedChunks.Add(chunk);

			// Chunks beyond loadedChunkRadius, measured centre to centre, are unloaded; nearer
			// ones are loaded unless spawning has stopped or the component is disabled.
			if ((chunk - currentChunkID).Magnitude * ChunkSize > loadedChunkRadius) {
				if (IsChunkLoaded(chunk)) {
					UnloadChunk(chunk);
					break;
				}
			}
			else if (!IsChunkLoaded(chunk) && !stopSpawning && enabled) {
				LoadChunk(chunk);
				break;
			}
		}

		chunksToUpdate.ExceptWith (updatedChunks);
		updatedChunks.Clear ();
	}

	private void LoadChunk (IntVector2 chunkID) {
		Vector3 chunkStart = ChunkIDToWorldPosition(chunkID);
		List<SpawnedObjectInstance> chunk = new List<SpawnedObjectInstance> ();
		// The chunk is registered before any early return, so a spawner with no prefabs still
		// counts it as loaded and does not retry it.
		spawnedObjects[chunkID] = chunk;

		if (spawnTargets.Length == 0) {
			return;
		}

		float objectAreaSize = 1 / Mathf.Abs(objectDensity);
		bool shouldOffset = false;

		// E.g. with density 0.1 and ChunkSize 20, the cell width is 10, so x and y each take 0 and
		// 10: four cells.
		for (float x = 0; x < ChunkSize; x += objectAreaSize) {
			// Alternates true/false per column when offsetEverySecondColumn is set, and stays
			// false otherwise; offset columns start half a cell higher.
			shouldOffset = !shouldOffset && offsetEverySecondColumn;
			for (float y = objectAreaSize * (shouldOffset ? 0.5f : 0); y < ChunkSize; y += objectAreaSize) {
				// query spawner function:
				Vector3 objectPosition = chunkStart + new Vector3 (x, y, 0);
				if (PassPosition(objectPosition, out float angle, out float noiseValue)) {
					// possibly spawn:
					Vector3 positionOffset = GetPositionOffset(objectPosition, angle);
					// Moves the spawn point from the cell's corner to its centre before the jitter
					// is added.
					Vector3 pivotOffset = Vector2.one * objectAreaSize / 2;
					Vector3 spawnPosition = objectPosition + pivotOffset + positionOffset;

					// Keeps a clear zone of radius minimumDistance around the world origin.
					if (spawnPosition.sqrMagnitude < minimumDistance * minimumDistance)
						continue;

					// Position-based noise picks the prefab, so the same cell always gets the same
					// prefab for a given seed.
					int spawnableID = RandomInt(spawnPosition, spawnTargets.Length);
					SpawnableObject spawnableObject = spawnTargets[spawnableID];
					float scale = GetScale(spawnPosition, noiseValue);

					// In this mode the object is placed where a one-cell line in a noise-chosen
					// direction hits the parent layer, and it is skipped if the line hits nothing.
					if (parentSpawnerOptions == ParentSpawnerOptions.SpawnIfParentSpawnsAndRaycast) {
						float mapAngle = RandomValue(objectPosition) * 360;
						Vector2 direction = Math2D.AngleToVector(mapAngle);

						RaycastHit2D hit = Physics2D.Linecast(spawnPosition, (Vector2)spawnPosition + direction * objectAreaSize, parentLayerMask);
						if (hit.collider != null) {
							Vector2 point = hit.point;
							spawnPosition.x = point.x;
							spawnPosition.y = point.y;
						} else {
							continue;
						}
					} else if (skipSpawnIfOverlapping) {
						// The overlap test runs only when raycast mode is off, and tests against
						// the default layer with the scale reduced by overlapCheckScaleMultiplier.
						if (spawnableObject.Overlaps(spawnPosition, angle, scale * overlapCheckScaleMultiplier, GameLayers.DefaultLayerMask)) {
							continue;
						}
					}

					SpawnedObjectInstance spawnedObject = SpawnObject(spawnPosition, angle, scale, spawnableObject, noiseValue);
					chunk.Add(spawnedObject);
				}
			}
		}
	}

	private bool PassPosition (Vector2 position, out float angle, out float noiseValue) {
		return PassNoise(position, out angle, out noiseValue) && PassParent(position);
	}

	private bool PassParent (Vector2 position) {
		if (!parentSpawner) {
			return true;
		}

		// The parent is asked at its own cell corner, so every child cell inside one parent cell
		// gets the same answer; this recurses up through the parent's own parent checks.
		Vector2 clampedPosition = parentSpawner.WorldPositionToCellClampedPosition(position);
		float _, __;

		bool hasParent = parentSpawner.PassPosition(clampedPosition, out _, out __);

		// SkipIfParentSpawns inverts the parent result, both spawn-if options require it, and None
		// ignores it.
		switch (parentSpawnerOptions) {
			case ParentSpawnerOptions.None:
				return true;
			case ParentSpawnerOptions.SkipIfParentSpawns:
				return !hasParent;
			case ParentSpawnerOptions.SpawnIfParentSpawnsAndRaycast:
				return hasParent;
			case ParentSpawnerOptions.SpawnIfParentPassesNoise:
				return hasParent;
		}

		return true;
	}

	private bool PassNoise (Vector2 position, out float angle, out float noiseValue) {
		angle = 0f;
		noiseValue = 0f;
		// Offsetting by the seed samples a different region of the spawner function for each seed.
		bool pass = spawnerFunction.GetPass(position + Seed, out angle, out noiseValue);
		return pass;
	}

	/// <summary>
	/// Uses this spawner's own seed field, not the Seed property, so it gives deterministic Perlin
	/// noise for a position.
	/// </summary>
	private float RandomValue (Vector2 offset) {
		Vector2 p = seed + offset;
		return Mathf.PerlinNoise(p.x, p.y);
	}

	/// <summary>
	/// Maps noise from [0,1] to [−range, range], e.g. 0.75 with range 2 gives 1.
	/// </summary>
	private float RandomRange (Vector2 offset, float range) {
		return (RandomValue (offset) * 2 * range) - range;
	}

	/// <summary>
	/// Splits [0,1) into maxInt equal bins, e.g. with maxInt 3, a value of 0.5 falls in bin 1.
	/// </summary>
	private int RandomInt (Vector2 offset, int maxInt) {
		float value = RandomValue(offset);
		float step = 1f / maxInt;
		for (int i = 0; i < maxInt; i++) {
			if (value < step * (i + 1)) {
				return i;
			}
		}
		// Reached when the noise value is 1 or above; such values go to index 0.
		return 0;
	}

	/// <summary>
	/// Objects that have drifted into another loaded chunk are handed over to it. Those still here,
	/// or whose new chunk is not loaded, are despawned, and destroyed entries are skipped.
	/// </summary>
	private void UnloadChunk (IntVector2 chunkID) {
		List<SpawnedObjectInstance> chunk = spawnedObjects[chunkID];
		foreach (SpawnedObjectInstance spawnedObject in chunk) {
			if (spawnedObject.obj == null)
				continue;

			IntVector2 chunkIDObjPos = WorldPositionToChunkID(spawnedObject.obj.transform.position);

			if (chunkIDObjPos == chunkID || !spawnedObjects.ContainsKey(chunkIDObjPos)) {
				spawnedObject.Despawn();
			}
			else {
				List<SpawnedObjectInstance> targetChunk = spawnedObjects[chunkIDObjPos];
				targetChunk.Add(spawnedObject);
			}
		}
		chunk.Clear();
		spawnedObjects.Remove (chunkID);
	}

	private bool IsChunkLoaded (IntVector2 chunkID) {
		return spawnedObjects.ContainsKey (chunkID);
	}

	private SpawnedObjectInstance SpawnObject (Vector3 position, float angle, float scale, SpawnableObject spawnableObject, float noiseValue) {
		Quaternion rotation = Math2D.AngleToRotation(angle);
		SpawnedObjectInstance spawnedObject = spawnableObject.Spawn(position, rotation);

		// Multiplies the prefab's spawned scale rather than replacing it.
		spawnedObject.obj.transform.localScale *= scale;
		
		return spawnedObject;
	}

	private Vector3 GetPositionOffset (Vector3 position, float angle) {
		Vector2 totalOffset = new Vector2 (
			RandomRange(position, objectPositionRandomOffset),
			RandomRange(position * 2, objectPositionRandomOffset)
		);
		totalOffset += Math2D.AngleToVector(angle) * objectPositionOffsetAlongNoiseDirection;
		// The jitter and the push along the noise angle are in cell units; dividing by density
		// turns them into world units.
		return totalOffset / Mathf.Abs(objectDensity);
	}

	/// <summary>
	/// The product of two range lookups: one from position noise, one from the spawner function's
	/// noise value.
	/// </summary>
	private float GetScale (Vector3 position, float noiseValue) {
		return objectScale.Lerp (RandomValue(position * 2)) * objectScaleNoiseLerp.Lerp(noiseValue);
	}

	private enum ParentSpawnerOptions { 
		None,
		SpawnIfParentSpawnsAndRaycast,
		SkipIfParentSpawns,
		SpawnIfParentPassesNoise
	}
}
