/*
 * Owns the level's grid spawners and drives them. On Start it restores the saved random state and
 * lets every child spawner place its initial objects before play. It then creates the despawner
 * from the game parameters. Each physics step updates all spawners, and once level progress is
 * complete it ends them and adds a whirlpool spawner. Static helpers reach the stored instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnerManager : MonoBehaviour
{
    private static SpawnerManager instance;

    private Random.State randomState;

    private List<GridSpawner> spawners;
    private GridSpawner despawner;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        spawners = new List<GridSpawner>(this.GetComponentsInChildren<GridSpawner>());
    }

    private void Start()
    {
        if (GameSave.currentSave != null)
            Random.state = GameSave.currentSave.randomState;

        // Captured after any save restore and before spawning, so GetRandomState returns the state
        // that generation started from.
        randomState = Random.state;
        InitializeAllSpawners();

        SpawnDespawner();
    }

    private void OnEnable() {
        ProgressManager.onProgressComplete += LevelEnded;
    }

    private void OnDisable() {
        ProgressManager.onProgressComplete -= LevelEnded;

    }

    private void InitializeAllSpawners()
    {
        // Initalize all movement
        foreach (GridSpawner spawner in spawners)
        {
            spawner.InitializeSpawner();
        }

        // Spawn all initial objects
        var spawnersToUpdate = new List<GridSpawner>(spawners);
        // Updates repeat until no spawner has chunks left. Walking backwards lets RemoveAt drop
        // finished spawners without skipping one.
        while (spawnersToUpdate.Count > 0) {
            for (int i = spawnersToUpdate.Count - 1; i >= 0; i--) {
                GridSpawner spawner = spawnersToUpdate[i];
                spawner.UpdateSpawner();

                bool changed = false;
                if (!spawner.HasChunksToUpdate) {
                    spawnersToUpdate.RemoveAt(i);
                    changed = true;
                }
                if (changed){
                    // Pushes moved transforms into the physics scene, so overlap checks in later
                    // updates see the objects placed so far.
                    Physics2D.SyncTransforms();
                }
            }
        }
    }

    private void FixedUpdate()
    {
        //Spawn queued objects in the physics update, syncing up for physics interactions on the same physics update
        foreach (GridSpawner spawner in spawners)
        {
            spawner.UpdateSpawner();
        }
    }

    public static bool SpawnersHaveChunksToUpdate() {
        if (!instance) return false;

        foreach (GridSpawner spawner in instance.spawners) {
            if (spawner.HasChunksToUpdate) return true;
        }

        return false;
    }

    public static void StopAllSpawners() {
        foreach (var spawner in instance.spawners) {
            spawner.enabled = false;
        }
    }

    public static void StartAllSpawners() {
        foreach (var spawner in instance.spawners) {
            spawner.enabled = true;
        }
    }

    public static Random.State GetRandomState() {
        // Falls back to the current global state when no manager exists.
        if (instance != null)
            return instance.randomState;
        return Random.state;
    }

    public static void AttachObjectForDespawn(GameObject target, bool isPoolable)
    {
        // Ignored when no manager exists.
        if (instance != null)
        {
            instance.despawner.AttachObjectToSpawner(target, isPoolable);
        }
    }

    /// <summary>
    /// Runs on onProgressComplete, which is subscribed only while this component is enabled.
    /// </summary>
    private void LevelEnded()
    {
        foreach (GridSpawner spawner in instance.spawners)
        {
            spawner.LevelEnded();
        }

        SpawnWhirlpools();
    }

    private void SpawnWhirlpools()
    {
        CreateSpawner(GameParameters.Instance.denseWhirlpoolSpawner);
    }

    private void SpawnDespawner()
    {
        despawner = CreateSpawner(GameParameters.Instance.despawner);
    }

    /// <summary>
    /// Parenting the new spawner and adding it to the list make it part of FixedUpdate's updates
    /// and of the static helpers.
    /// </summary>
    private GridSpawner CreateSpawner(GridSpawner prefab)
    {
        GridSpawner spawner = Instantiate(prefab);
        spawner.InitializeSpawner();
        spawner.transform.SetParent(instance.transform);
        instance.spawners.Add(spawner);
        return spawner;
    }
}
