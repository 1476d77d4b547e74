using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

// The area scenes of each environment, after Main in the build list, and the GameScenes asset's environments.
public static class AreaScenes
{
    private const string AreasFolder = "Assets/Scenes/Gameplay/Areas/";

    private sealed class Area
    {
        public string path;
        public string zoneName;
        public PostProcessingProfile profile;
        public Color waterTint;
        public Color particleTint;
        public float rockThreshold;
    }

    public static GameObject rock;
    public static Texture2D[] lightingCookies;

    // Environment 0, level 0: the calm shallows, then the rockier drop-off below them.
    private static readonly List<Area> areas = new List<Area>();

    public static void Register()
    {
        rock = CreateRock();
        lightingCookies = new Texture2D[] { new Texture2D(64, 64), new Texture2D(64, 64) };

        areas.Add(CreateArea(0, 0, 0, "The Shallows", new Color(0.15f, 0.45f, 0.6f), 0.55f));
        areas.Add(CreateArea(0, 0, 1, "The Drop-off", new Color(0.08f, 0.25f, 0.45f), 0.5f));
        foreach (Area area in areas)
        {
            Area buildArea = area;
            SceneManager.AddToBuild(area.path, () => Build(buildArea));
        }

        // Paths in full, as in the build list: GameSceneManager compares and loads them by path.
        GameScenes gameScenes = Resources.Load<GameScenes>("GameScenes");
        GameScenes.Level level = new GameScenes.Level();
        level.areas = new SceneField[areas.Count];
        for (int i = 0; i < areas.Count; i++)
        {
            level.areas[i] = CreateSceneField(areas[i].path);
        }
        GameScenes.Environment environment = new GameScenes.Environment();
        environment.levels = new GameScenes.Level[] { level };
        gameScenes.environments = new GameScenes.Environment[] { environment };
    }

    private static Area CreateArea(int environmentIndex, int levelIndex, int areaIndex, string zoneName, Color waterTint, float rockThreshold)
    {
        Area area = new Area();
        area.path = string.Format("{0}Env{1}_Level{2}_Area{3}.unity", AreasFolder, environmentIndex, levelIndex, areaIndex);
        area.zoneName = zoneName;
        area.profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        area.profile.name = zoneName + " Profile";
        area.waterTint = waterTint;
        area.particleTint = Color.Lerp(waterTint, Color.white, 0.6f);
        area.rockThreshold = rockThreshold;
        return area;
    }

    private static SceneField CreateSceneField(string path)
    {
        SceneField sceneField = new SceneField();
        Wire.Set(sceneField, "m_SceneName", path);
        return sceneField;
    }

    // A static obstacle on the default layer (growth and the spawners' overlap checks see it); its circle
    // collider gives the spawner its size. Not pooled: unloading a chunk destroys it.
    private static GameObject CreateRock()
    {
        GameObject rockObject = new GameObject("Rock");
        rockObject.AddComponent<CircleCollider2D>().radius = 1f;
        GameObject graphics = new GameObject("Graphics");
        graphics.transform.SetParent(rockObject.transform, false);
        graphics.AddComponent<SpriteRenderer>().sprite = StartUI.blankSprite;
        return rockObject;
    }

    // The area's look and zone title, and the world round the player. EnvironmentSettings also names the head
    // that a headless siphonophore grows here.
    private static void Build(Area area)
    {
        GameObject environmentObject = new GameObject("Environment Settings");
        EnvironmentSettings environment = environmentObject.AddComponent<EnvironmentSettings>();
        environment.postProcessingProfile = area.profile;
        environment.headPrefab = ZooidAssets.heads[ZooidInfo.ZooidBreed.Sea];
        Wire.Set(environment, "zoneName", area.zoneName);
        Wire.Set(environment, "waterTint", area.waterTint);
        Wire.Set(environment, "particleTint", area.particleTint);
        Wire.Set(environment, "cookies", lightingCookies);

        CreateSpawners(area);
    }

    // Rocks first, then food that skips the spots rocks took. Chunks of 20 units load within 30 of the
    // player's chunk (3 by 3 chunks round it) and unload past that, one chunk a physics step.
    private static void CreateSpawners(Area area)
    {
        GameObject managerObject = new GameObject("Spawners");
        managerObject.AddComponent<SpawnerManager>();

        // Rocks where the noise is high: clumps with open water between, none within 8 of the start.
        GridSpawner rocks = CreateGridSpawner("Rocks", managerObject.transform, new GameObject[] { rock },
            new FloatMinMax(area.rockThreshold, 1f), 0.15f, 0.15f);
        Wire.Set(rocks, "objectScale", new FloatMinMax(0.8f, 2.5f));
        Wire.Set(rocks, "minimumDistance", 8f);

        // Food on most cells of about 3 units, mostly single pieces; none on a rock.
        GridSpawner food = CreateGridSpawner("Food", managerObject.transform,
            new GameObject[] { ZooidAssets.foodSingle.gameObject, ZooidAssets.foodSingle.gameObject, ZooidAssets.foodTriple.gameObject },
            new FloatMinMax(0.35f, 1f), 0.3f, 0.2f);
        Wire.Set(food, "minimumDistance", 1.5f);
        Wire.Set(food, "skipSpawnIfOverlapping", true);
        Wire.Set(food, "overlapCheckScaleMultiplier", 1f);
    }

    private static GridSpawner CreateGridSpawner(string name, Transform parent, GameObject[] prefabs, FloatMinMax passRange, float density, float noiseFrequency)
    {
        GameObject spawnerObject = new GameObject(name);
        spawnerObject.transform.SetParent(parent, false);
        GridSpawner spawner = spawnerObject.AddComponent<GridSpawner>();
        Wire.Set(spawner, "prefabs", prefabs);
        Wire.Set(spawner, "approximateChunkSize", 20f);
        Wire.Set(spawner, "loadedChunkRadius", 30);
        Wire.Set(spawner, "objectDensity", density);
        spawner.spawnerFunction = new SpawnerFunction();
        spawner.spawnerFunction.passRange = passRange;
        spawner.spawnerFunction.noiseFrequency = noiseFrequency;
        return spawner;
    }
}
