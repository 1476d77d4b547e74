using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

// The area scenes of each environment, after Main in the build list, and the GameScenes asset's environments.
public static class AreaScenes
{
    private const string AreasFolder = "Assets/Scenes/Gameplay/Areas/";

    private sealed class Area
    {
        public int environmentIndex;
        public string path;
        public string zoneName;
        public PostProcessingProfile profile;
        public Color waterTint;
        public Color particleTint;
        public float rockThreshold;
        // The lowest noise at which each kind of scenery and life appears: lower is more of it.
        public float spikeThreshold;
        public float spikeBallThreshold;
        public float obstacleThreshold;
        public float critterThreshold;
        // How the area's wild colonies take to other colonies.
        public EnemySettings.AggresivenessLevel aggressiveness;
        // A zone to hold north of the start, contested by minions.
        public bool captureObjective;
        // A boss lair: the last area of one level variant of its environment, with the boss its builder places.
        public System.Func<Siphonophore> boss;
        // A hand-laid area (the tutorial): its builder places everything instead of the spawners and wild colonies.
        public System.Action handLaid;
    }

    public static Texture2D[] lightingCookies;

    // Environment 0: the calm shallows, then the rockier drop-off below them. Environment 1: the twilight deep
    // further down, then the abyss. Each environment has a level variant for each of its boss lairs, picked at
    // random on entering it: its areas, then that lair. After the last environment the game loops round to 0.
    private static readonly List<Area> areas = new List<Area>();

    public static void Register()
    {
        EnvironmentAssets.Register();
        TutorialAssets.Register();
        lightingCookies = new Texture2D[] { new Texture2D(64, 64), new Texture2D(64, 64) };

        // First in every level of environment 0, the tutorial: played while GlobalSavedSettings.PlayTutorial is on,
        // its TutorialManager skips it otherwise.
        Area tutorial = CreateArea(0, 0, 0, "The Tutorial", new Color(0.2f, 0.5f, 0.65f), 1f, 1f, 1f, 1f, 1f,
            EnemySettings.AggresivenessLevel.ReactToDamage);
        tutorial.handLaid = TutorialAssets.BuildArea;
        areas.Add(tutorial);
        // The shallows: few spikes, a few obstacles, many critters, wild colonies that only fight back. The
        // drop-off: spiky rocks, spinning spike balls and more obstacles to break, fewer critters, and wild
        // colonies that hunt other colonies once they have eaten their fill.
        areas.Add(CreateArea(0, 0, 1, "The Shallows", new Color(0.15f, 0.45f, 0.6f), 0.55f, 0.6f, 0.7f, 0.65f, 0.4f,
            EnemySettings.AggresivenessLevel.ReactToDamage));
        areas.Add(CreateArea(0, 0, 2, "The Drop-off", new Color(0.08f, 0.25f, 0.45f), 0.5f, 0.45f, 0.55f, 0.4f, 0.45f,
            EnemySettings.AggresivenessLevel.FocusOnOtherFactionIfNearby));
        // The twilight deep: dark violet water, dense rock with many spikes, spike balls and obstacles, few
        // critters, and wild colonies that go for other colonies whenever they are near.
        areas.Add(CreateArea(1, 0, 0, "The Twilight Deep", new Color(0.12f, 0.08f, 0.3f), 0.45f, 0.4f, 0.5f, 0.4f, 0.55f,
            EnemySettings.AggresivenessLevel.FocusOnOtherFactionAlways));
        // Below it the abyss, with a zone to hold. Arriving there, a player's inventory is scrambled.
        Area abyss = CreateArea(1, 0, 1, "The Abyss", new Color(0.05f, 0.03f, 0.15f), 0.45f, 0.4f, 0.5f, 0.4f, 0.6f,
            EnemySettings.AggresivenessLevel.FocusOnOtherFactionAlways);
        abyss.captureObjective = true;
        areas.Add(abyss);
        // The lairs: open water round the start and the boss, the Sea and Bug bosses below the drop-off, the Bone,
        // Alien and patchwork ones below the abyss. The last environment's boss ends the game.
        areas.Add(CreateLair(0, 0, "The Overgrowth", new Color(0.1f, 0.3f, 0.2f), BossAssets.BuildPlantLair));
        areas.Add(CreateLair(0, 1, "The Sunken Lair", new Color(0.05f, 0.2f, 0.4f), BossAssets.BuildUnderwaterLair));
        areas.Add(CreateLair(1, 0, "The Patchwork Pit", new Color(0.15f, 0.05f, 0.1f), MinionBossAssets.BuildFrankensteinLair));
        areas.Add(CreateLair(1, 1, "The Boneyard", new Color(0.12f, 0.1f, 0.08f), MinionBossAssets.BuildBoneLair));
        areas.Add(CreateLair(1, 2, "The Crater", new Color(0.05f, 0.15f, 0.1f), BossAssets.BuildAlienLair));
        foreach (Area area in areas)
        {
            Area buildArea = area;
            SceneManager.AddToBuild(area.path, () => Build(buildArea));
        }

        // Paths in full, as in the build list: GameSceneManager compares and loads them by path. Each level of an
        // environment has its areas in order, then its lair.
        GameScenes gameScenes = Resources.Load<GameScenes>("GameScenes");
        int environmentCount = areas[areas.Count - 1].environmentIndex + 1;
        gameScenes.environments = new GameScenes.Environment[environmentCount];
        for (int environmentIndex = 0; environmentIndex < environmentCount; environmentIndex++)
        {
            List<Area> shared = areas.FindAll(area => area.environmentIndex == environmentIndex && area.boss == null);
            List<Area> lairs = areas.FindAll(area => area.environmentIndex == environmentIndex && area.boss != null);
            GameScenes.Environment environment = new GameScenes.Environment();
            environment.levels = lairs.ConvertAll(lair =>
            {
                GameScenes.Level level = new GameScenes.Level();
                level.areas = new List<Area>(shared) { lair }.ConvertAll(area => CreateSceneField(area.path)).ToArray();
                return level;
            }).ToArray();
            gameScenes.environments[environmentIndex] = environment;
        }
    }

    private static Area CreateLair(int environmentIndex, int levelIndex, string zoneName, Color waterTint, System.Func<Siphonophore> boss)
    {
        int areaIndex = areas.FindAll(area => area.environmentIndex == environmentIndex && area.boss == null).Count;
        Area lair = CreateArea(environmentIndex, levelIndex, areaIndex, zoneName, waterTint, 0.6f, 0.6f, 0.7f, 0.6f, 0.6f,
            EnemySettings.AggresivenessLevel.ReactToDamage);
        lair.boss = boss;
        return lair;
    }

    private static Area CreateArea(int environmentIndex, int levelIndex, int areaIndex, string zoneName, Color waterTint, float rockThreshold,
        float spikeThreshold, float spikeBallThreshold, float obstacleThreshold, float critterThreshold, EnemySettings.AggresivenessLevel aggressiveness)
    {
        Area area = new Area();
        area.environmentIndex = environmentIndex;
        area.path = string.Format("{0}Env{1}_Level{2}_Area{3}.unity", AreasFolder, environmentIndex, levelIndex, areaIndex);
        area.zoneName = zoneName;
        area.profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        area.profile.name = zoneName + " Profile";
        area.waterTint = waterTint;
        area.particleTint = Color.Lerp(waterTint, Color.white, 0.6f);
        area.rockThreshold = rockThreshold;
        area.spikeThreshold = spikeThreshold;
        area.spikeBallThreshold = spikeBallThreshold;
        area.obstacleThreshold = obstacleThreshold;
        area.critterThreshold = critterThreshold;
        area.aggressiveness = aggressiveness;
        return area;
    }

    private static SceneField CreateSceneField(string path)
    {
        SceneField sceneField = new SceneField();
        Wire.Set(sceneField, "m_SceneName", path);
        return sceneField;
    }

    // The area's look and zone title, the world round the player, its wild colonies and its progress towards the
    // dive (one ProgressManager an area: its completion is never reset). EnvironmentSettings also names the head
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

        // The water behind everything, kept on the camera.
        GameObject background = new GameObject("Background");
        background.transform.position = new Vector3(0f, 0f, 100f);
        background.transform.localScale = new Vector3(150f, 90f, 1f);
        SpriteRenderer water = background.AddComponent<SpriteRenderer>();
        water.sprite = StartUI.blankSprite;
        water.color = area.waterTint;
        water.sortingOrder = -1000;
        background.AddComponent<Background>();
        if (area.handLaid != null)
        {
            area.handLaid();
            return;
        }

        CreateSpawners(area);
        if (area.boss != null)
        {
            // The boss's fight: no wild colonies here, only the boss (and its own minions).
            BossBattleManager battle = new GameObject("Boss Battle").AddComponent<BossBattleManager>();
            battle.boss = area.boss();
        }
        else
        {
            EnemyAssets.CreateEnemySpawner(area.aggressiveness);
        }
        if (area.captureObjective)
        {
            EnemyAssets.CreateCaptureObjective(new Vector2(0f, 25f));
        }
        ProgressAssets.CreateProgressManager();
    }

    // Rocks first: the spawners under them wait until the rocks of the chunks to load are placed. When the world
    // first fills, SpawnerManager runs them last to first, so the spikes and obstacles round the start come
    // before the critters and food that skip what they overlap (later, as the player moves, food may land on a
    // spike or obstacle and is pushed off it). Chunks of 20 units (density × 20 whole, so every grid shares them)
    // load within 30 of the player's chunk (3 by 3 chunks round it) and unload past that, one chunk a physics
    // step. Nothing solid within 8 of the start, where the player appears. At full progress the food, the
    // critters and the obstacles (full of food) stop, so that the area can be emptied; the scenery goes on.
    private static void CreateSpawners(Area area)
    {
        GameObject managerObject = new GameObject("Spawners");
        // A lair keeps open water round the start and the boss north of it: only food and critters there.
        float arena = area.boss != null ? 35f : 0f;
        managerObject.AddComponent<SpawnerManager>();

        // Rocks where the noise is high: clumps with open water between.
        GridSpawner rocks = CreateGridSpawner("Rocks", managerObject.transform, new GameObject[] { EnvironmentAssets.rock },
            new FloatMinMax(area.rockThreshold, 1f), 0.15f, 0.15f);
        Wire.Set(rocks, "objectScale", new FloatMinMax(0.8f, 2.5f));
        Wire.Set(rocks, "minimumDistance", Mathf.Max(arena, 8f));

        // Food on most cells of about 3 units, mostly single pieces; none on what is already there.
        GridSpawner food = CreateGridSpawner("Food", rocks.transform,
            new GameObject[] { ZooidAssets.foodSingle.gameObject, ZooidAssets.foodSingle.gameObject, ZooidAssets.foodTriple.gameObject },
            new FloatMinMax(0.35f, 1f), 0.3f, 0.2f);
        Wire.Set(food, "minimumDistance", 1.5f);
        SkipOverlaps(food);
        Wire.Set(food, "stopSpawningAfterLevelEnd", true);

        // Critters in open water, away from the rock clumps; they swim off from wherever they start.
        GridSpawner critters = CreateGridSpawner("Critters", rocks.transform, new GameObject[] { EnvironmentAssets.critter },
            new FloatMinMax(area.critterThreshold, 1f), 0.1f, 0.1f);
        Wire.Set(critters, "minimumDistance", 8f);
        SetParentOption(critters, "SkipIfParentSpawns");
        SkipOverlaps(critters);
        Wire.Set(critters, "stopSpawningAfterLevelEnd", true);

        // Spinning spike balls, still in open water.
        GridSpawner spikeBalls = CreateGridSpawner("Spike Balls", rocks.transform, new GameObject[] { EnvironmentAssets.spikeBall },
            new FloatMinMax(area.spikeBallThreshold, 1f), 0.1f, 0.12f);
        Wire.Set(spikeBalls, "objectScale", new FloatMinMax(0.8f, 1.5f));
        Wire.Set(spikeBalls, "minimumDistance", Mathf.Max(arena, 10f));
        SetParentOption(spikeBalls, "SkipIfParentSpawns");
        SkipOverlaps(spikeBalls);

        // Breakable obstacles in open water, full of food.
        GridSpawner obstacles = CreateGridSpawner("Destructible Obstacles", rocks.transform, new GameObject[] { EnvironmentAssets.obstacle, EnvironmentAssets.obstacle, EnvironmentAssets.obstacle, EnvironmentAssets.capsule },
            new FloatMinMax(area.obstacleThreshold, 1f), 0.15f, 0.12f);
        Wire.Set(obstacles, "objectScale", new FloatMinMax(0.8f, 1.4f));
        Wire.Set(obstacles, "minimumDistance", Mathf.Max(arena, 10f));
        SetParentOption(obstacles, "SkipIfParentSpawns");
        SkipOverlaps(obstacles);
        Wire.Set(obstacles, "stopSpawningAfterLevelEnd", true);

        // Spikes on the rocks: from a cell where the rocks pass, a line in a random direction up to 2 units
        // long puts the spike where it meets a rock (the default layer; from inside a rock, on its edge); none
        // where it meets nothing. That moves a spike by at most a rock's radius (2.5), so none starts within 11.
        GridSpawner spikes = CreateGridSpawner("Rock Spikes", rocks.transform, new GameObject[] { EnvironmentAssets.spike },
            new FloatMinMax(area.spikeThreshold, 1f), 0.5f, 0.3f);
        Wire.Set(spikes, "objectScale", new FloatMinMax(0.6f, 1.2f));
        Wire.Set(spikes, "minimumDistance", 11f);
        Wire.Set(spikes, "useParentSeed", true);
        SetParentOption(spikes, "SpawnIfParentSpawnsAndRaycast");

        // Deep rocks far below, sparse, on their own grid.
        GridSpawner deepRocks = CreateGridSpawner("Deep Rocks", managerObject.transform, new GameObject[] { EnvironmentAssets.deepRock },
            new FloatMinMax(0.45f, 1f), 0.1f, 0.1f);
        Wire.Set(deepRocks, "objectScale", new FloatMinMax(2f, 5f));
    }

    // GridSpawner's ParentSpawnerOptions enum is private to it; the scene holds the option's value.
    private static void SetParentOption(GridSpawner spawner, string option)
    {
        System.Type options = typeof(GridSpawner).GetNestedType("ParentSpawnerOptions", BindingFlags.NonPublic);
        Wire.Set(spawner, "parentSpawnerOptions", System.Enum.Parse(options, option));
    }

    // Skips a cell whose object would overlap a collider already there, at the object's full size.
    private static void SkipOverlaps(GridSpawner spawner)
    {
        Wire.Set(spawner, "skipSpawnIfOverlapping", true);
        Wire.Set(spawner, "overlapCheckScaleMultiplier", 1f);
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
