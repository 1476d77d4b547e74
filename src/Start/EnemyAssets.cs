using System.Collections.Generic;
using UnityEngine;

// The wild colonies: their faction, the enemy prefab that each area's EnemySpawner copies, the blueprints it
// grows them from (under Resources "Blueprints"), and the pickups that their deaths leave, with the powerup that
// capsules hold. Made before any scene exists, so they are prefabs and assets.
public static class EnemyAssets
{
    public static Faction enemyFaction;
    public static Enemy enemyPrefab;
    public static List<SiphonophoreBlueprintAsset> blueprints = new List<SiphonophoreBlueprintAsset>();
    public static ZooidPickupConsumable zooidPickup;
    public static ProgressConsumable progressPickup;
    public static PowerupConsumable powerupPickup;

    // Each breed's weapons, by zooid id, in the order its blueprints use them.
    private static readonly Dictionary<ZooidInfo.ZooidBreed, string[]> weapons = new Dictionary<ZooidInfo.ZooidBreed, string[]>
    {
        { ZooidInfo.ZooidBreed.Sea, new[] { "sea_claw", "sea_poison", "sea_pusher" } },
        { ZooidInfo.ZooidBreed.Alien, new[] { "alien_flak", "alien_leech", "alien_volter" } },
        { ZooidInfo.ZooidBreed.Bug, new[] { "bug_spike", "bug_hook", "bug_sticky" } },
        { ZooidInfo.ZooidBreed.Bone, new[] { "bone_mine", "bone_spawner", "bone_mine" } },
    };

    public static void Register()
    {
        // Every wild colony is of one faction, the player's is another: they fight each other, not themselves.
        enemyFaction = ScriptableObject.CreateInstance<Faction>();
        enemyFaction.name = "Wild Colonies";
        Resources.Register("Factions/Wild Colonies", enemyFaction);

        zooidPickup = CreatePickup<ZooidPickupConsumable>("Zooid Pickup");
        progressPickup = CreatePickup<ProgressConsumable>("DNA");
        GameAssets.gameParameters.zooidPickupConsumable = zooidPickup;
        GameAssets.gameParameters.progressConsumable = progressPickup;
        powerupPickup = CreatePickup<PowerupConsumable>("Powerup");
        powerupPickup.buff = SkillAssets.powerupBuff;

        foreach (ZooidInfo.ZooidBreed breed in weapons.Keys)
        {
            for (int size = 1; size <= 3; size++)
            {
                SiphonophoreBlueprintAsset blueprint = CreateBlueprint(breed, size);
                blueprints.Add(blueprint);
                Resources.Register("Blueprints/" + blueprint.name, blueprint);
            }
        }
        enemyPrefab = CreateEnemy();
    }

    // A pickup a zooid eats on touch (layer 11), drifting like food: the zooid it carries shows on it.
    public static T CreatePickup<T>(string name) where T : Consumable
    {
        GameObject pickupObject = new GameObject(name);
        pickupObject.layer = GameLayers.FoodLayer;
        Rigidbody2D body = pickupObject.AddComponent<Rigidbody2D>();
        body.mass = 0.1f;
        body.drag = 2f;
        pickupObject.AddComponent<CircleCollider2D>().radius = 0.4f;
        T pickup = pickupObject.AddComponent<T>();
        Wire.Set(pickup, "destroyEffect", EffectAssets.foodEatenEffect);
        Wire.Set(pickup, "deinstantiateOnLevelEnd", true);
        ZooidAssets.AddGraphics(pickupObject);
        return pickup;
    }

    // Grown whole from its blueprint when spawned, regrowing what it loses. Its death leaves a pickup of a zooid
    // the player lacks, DNA of its breed while that is locked, and now and then extra food from a zooid.
    private static Enemy CreateEnemy()
    {
        GameObject enemyObject = new GameObject("Wild Colony");
        Siphonophore siphonophore = enemyObject.AddComponent<Siphonophore>();
        siphonophore.stats = SiphonophorePrefabs.CreateStats();
        Growth growth = enemyObject.AddComponent<Growth>();
        Wire.Set(growth, "growFromBlueprintOnSpawn", true);
        growth.regrowBlueprint = true;
        growth.allowProceduralGrowth = false;
        enemyObject.AddComponent<SkillManager>();
        Enemy enemy = enemyObject.AddComponent<Enemy>();
        // Poisoned, it no longer steers round poison clouds.
        Wire.Set(enemy, "poisonBuff", WeaponAssets.poisonDebuff);
        enemyObject.AddComponent<MinionMaster>();
        RewardOnDeath reward = enemyObject.AddComponent<RewardOnDeath>();
        reward.zooidPickup = zooidPickup;
        reward.progressAmount = 10;
        DropperOnZooidDeath dropper = enemyObject.AddComponent<DropperOnZooidDeath>();
        DropperOnZooidDeath.ConsumableDropTable extraFood = new DropperOnZooidDeath.ConsumableDropTable();
        extraFood.drops = new Consumable[] { ZooidAssets.foodTriple };
        extraFood.chanceToDrop = 0.25f;
        dropper.dropTables = new[] { extraFood };
        return enemy;
    }

    // A colony of the breed grown round its head (facing +x): size 1 is the head with a weapon ahead and a
    // stem behind; size 2 adds a swimmer and a feeder on the stem and a second weapon; size 3 a longer stem
    // with another swimmer and a third weapon.
    private static SiphonophoreBlueprintAsset CreateBlueprint(ZooidInfo.ZooidBreed breed, int size)
    {
        SiphonophoreBlueprintAsset asset = ScriptableObject.CreateInstance<SiphonophoreBlueprintAsset>();
        asset.name = breed + " Colony " + size;
        List<BlueprintEntry> entries = asset.blueprint.entries;
        string[] breedWeapons = weapons[breed];
        AddEntry(entries, ZooidAssets.heads[breed], Vector2.zero, 0f);
        AddEntry(entries, breedWeapons[0], ZooidType.Combat, new Vector2(1.1f, 0f), 0f, 0);
        AddEntry(entries, ZooidAssets.structureZooids[breed], new Vector2(-1.1f, 0f), 0f, 0);
        if (size >= 2)
        {
            AddEntry(entries, ZooidAssets.movementZooids[breed], new Vector2(-1.1f, -1f), 0f, 2);
            AddEntry(entries, ZooidAssets.utilityZooids[breed], new Vector2(-1.1f, 1f), 90f, 2);
            AddEntry(entries, breedWeapons[1], ZooidType.Combat, new Vector2(0f, 1.1f), 90f, 0);
        }
        if (size >= 3)
        {
            AddEntry(entries, ZooidAssets.structureZooids[breed], new Vector2(-2.1f, 0f), 0f, 2);
            AddEntry(entries, ZooidAssets.movementZooids[breed], new Vector2(-2.1f, -1f), 0f, 6);
            AddEntry(entries, breedWeapons[2], ZooidType.Combat, new Vector2(0f, -1.1f), -90f, 0);
        }
        return asset;
    }

    private static void AddEntry(List<BlueprintEntry> entries, Zooid prefab, Vector2 position, float angle, params int[] neighbors)
    {
        AddEntry(entries, prefab.info.ID, prefab.zooidType, position, angle, neighbors);
    }

    // An entry joined to the entries it grows on, which list it back.
    public static void AddEntry(List<BlueprintEntry> entries, string id, ZooidType type, Vector2 position, float angle, params int[] neighbors)
    {
        BlueprintEntry entry = new BlueprintEntry();
        entry.id = id;
        entry.type = type;
        entry.position = position;
        entry.angle = angle;
        entry.neighbors = new List<int>(neighbors);
        foreach (int neighbor in neighbors)
        {
            entries[neighbor].neighbors.Add(entries.Count);
        }
        entries.Add(entry);
    }

    // Keeps a few wild colonies, sized to the player's wealth, round the player of an area: they feed and wander,
    // and by the area's aggressiveness fight back or hunt.
    public static EnemySpawner CreateEnemySpawner(EnemySettings.AggresivenessLevel aggressiveness)
    {
        GameObject spawnerObject = new GameObject("Enemy Spawner");
        EnemySpawner spawner = spawnerObject.AddComponent<EnemySpawner>();
        spawner.enemyPrefab = enemyPrefab;
        spawner.enemyFaction = enemyFaction;
        spawner.targetEnemyCount = 4;
        spawner.maxEnemyCountAfterLevelEnd = 2;
        spawner.bonusNutrition = 5;
        spawner.enemySettings.aggresivenessTowardsOtherBreed = aggressiveness;
        spawner.enemySettings.aggroRange = 2f;
        spawner.enemySettings.foodCheckRange = 8f;
        spawner.enemySettings.spreadOutDistance = 10f;
        Wire.Set(spawner, "scaleBlueprintWithPlayersWealth", true);
        spawner.blueprintValueRange = new FloatMinMax(0.4f, 1.5f);
        Wire.Set(spawner, "blueprints", new List<SiphonophoreBlueprintAsset>(blueprints));
        return spawner;
    }

    // A ring of water to hold: while the player's colony is in it, its bar fills (it empties outside), and a Bone
    // minion swims in every second to contest it.
    public static CaptureObjective CreateCaptureObjective(Vector2 position)
    {
        GameObject area = new GameObject("Capture Objective");
        area.transform.position = position;
        area.layer = GameLayers.IgnoreRaycastLayer;
        CircleCollider2D zone = area.AddComponent<CircleCollider2D>();
        zone.isTrigger = true;
        zone.radius = 4f;
        GameObject bar = new GameObject("Bar");
        bar.transform.SetParent(area.transform, false);
        bar.transform.localPosition = new Vector3(0f, 5f, 0f);
        bar.transform.localScale = new Vector3(0f, 0.3f, 1f);
        bar.AddComponent<SpriteRenderer>().sprite = StartUI.blankSprite;
        area.AddComponent<BarUI>().barTransform = bar.transform;
        CaptureObjective objective = area.AddComponent<CaptureObjective>();
        Wire.Set(objective, "targetCaptureTime", 10f);
        Wire.Set(objective, "enemyPrefab", WeaponAssets.minion.gameObject);
        return objective;
    }
}
