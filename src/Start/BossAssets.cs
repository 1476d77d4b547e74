using System.Collections.Generic;
using UnityEngine;

// The bosses without minions: the Bug breed's plant, the Sea breed's underwater boss and the Alien boss, with
// what their lairs hold. Each lair builder places its boss in the area scene being built and returns it.
// A boss is a prefab: a wild colony's parts (Growth, SkillManager, the blueprint that EnemyBoss hands to Growth)
// with its AI, and a reward on its death. Its blueprint is grown whole, by id (its weapons are what give the AI
// its skills), and not regrown: what the player breaks stays broken.
public static class BossAssets
{
    public static Siphonophore plantBoss;
    public static Siphonophore underwaterBoss;
    public static Siphonophore alienBoss;

    // Where each boss waits, north of the arriving player. The plant fights only what comes within 5 of it; the
    // other two go for a colony within 25 of them (edge to edge), so they wait further off, still in open water.
    public static readonly Vector2 plantSpawn = new Vector2(0f, 18f);
    public static readonly Vector2 underwaterSpawn = new Vector2(0f, 30f);
    public static readonly Vector2 alienSpawn = new Vector2(0f, 30f);

    public static void Register()
    {
        plantBoss = CreatePlantBoss();
        underwaterBoss = CreateUnderwaterBoss();
        alienBoss = CreateAlienBoss();
    }

    public static Siphonophore BuildPlantLair()
    {
        return PlaceBoss(plantBoss, plantSpawn);
    }

    public static Siphonophore BuildUnderwaterLair()
    {
        return PlaceBoss(underwaterBoss, underwaterSpawn);
    }

    public static Siphonophore BuildAlienLair()
    {
        return PlaceBoss(alienBoss, alienSpawn);
    }

    // The boss at its spawn, of the wild colonies' faction (a Siphonophore keeps its faction unserialized).
    private static Siphonophore PlaceBoss(Siphonophore prefab, Vector2 spawn)
    {
        Siphonophore boss = Object.Instantiate(prefab, spawn, Quaternion.identity);
        boss.Faction = EnemyAssets.enemyFaction;
        return boss;
    }

    // The Bug breed's plant: it stays by its spawn, fires mines at a colony ahead and fights with the three spikes
    // on its back, turning them to a colony that comes close; two paddle legs turn it, and their burst is its
    // dash back home. Its zooids are tougher than a wild colony's.
    private static Siphonophore CreatePlantBoss()
    {
        SiphonophoreBlueprintAsset blueprint = CreateBlueprint("Plant Boss");
        List<BlueprintEntry> entries = blueprint.blueprint.entries;
        EnemyAssets.AddEntry(entries, "bug_head", ZooidType.Head, Vector2.zero, 0f);
        EnemyAssets.AddEntry(entries, "bug_structure", ZooidType.Structure, new Vector2(-1.1f, 0f), 0f, 0);
        EnemyAssets.AddEntry(entries, "bug_structure", ZooidType.Structure, new Vector2(-2.1f, 0f), 0f, 1);
        EnemyAssets.AddEntry(entries, "bug_spike", ZooidType.Combat, new Vector2(-3.1f, 0f), 180f, 2);
        EnemyAssets.AddEntry(entries, "bug_spike", ZooidType.Combat, new Vector2(-2.1f, 1f), 180f, 2);
        EnemyAssets.AddEntry(entries, "bug_spike", ZooidType.Combat, new Vector2(-2.1f, -1f), 180f, 2);
        EnemyAssets.AddEntry(entries, "bone_mine", ZooidType.Combat, new Vector2(1.1f, 0f), 0f, 0);
        EnemyAssets.AddEntry(entries, "bug_movement", ZooidType.Movement, new Vector2(-1.1f, 1f), 0f, 1);
        EnemyAssets.AddEntry(entries, "bug_movement", ZooidType.Movement, new Vector2(-1.1f, -1f), 0f, 1);

        Siphonophore boss = CreateBoss("Plant Boss", blueprint, 5f, 2f, 30, LongtermProgress.AchievementID.ACH_BUG_BOSS_KILLED);
        BossPlant ai = boss.gameObject.AddComponent<BossPlant>();
        ai.attackSkill = WeaponAssets.chainsawSkill;
        ai.layMinesSkill = WeaponAssets.mineSkill;
        ai.dashSkill = SkillAssets.burstSkill;
        return boss;
    }

    // The Sea breed's boss: three claws ahead that it lunges at a colony, two bells on its flanks that blast away
    // what crowds it, and two swimmers to lunge and get back to its spawn.
    private static Siphonophore CreateUnderwaterBoss()
    {
        SiphonophoreBlueprintAsset blueprint = CreateBlueprint("Underwater Boss");
        List<BlueprintEntry> entries = blueprint.blueprint.entries;
        EnemyAssets.AddEntry(entries, "sea_head", ZooidType.Head, Vector2.zero, 0f);
        EnemyAssets.AddEntry(entries, "sea_claw", ZooidType.Combat, new Vector2(1.1f, 0f), 0f, 0);
        EnemyAssets.AddEntry(entries, "sea_claw", ZooidType.Combat, new Vector2(0.55f, 0.95f), 60f, 0);
        EnemyAssets.AddEntry(entries, "sea_claw", ZooidType.Combat, new Vector2(0.55f, -0.95f), -60f, 0);
        EnemyAssets.AddEntry(entries, "sea_structure", ZooidType.Structure, new Vector2(-1.1f, 0f), 0f, 0);
        EnemyAssets.AddEntry(entries, "sea_structure", ZooidType.Structure, new Vector2(-2.1f, 0f), 0f, 4);
        EnemyAssets.AddEntry(entries, "sea_pusher", ZooidType.Combat, new Vector2(-1.1f, 1f), 90f, 4);
        EnemyAssets.AddEntry(entries, "sea_pusher", ZooidType.Combat, new Vector2(-1.1f, -1f), -90f, 4);
        EnemyAssets.AddEntry(entries, "sea_movement", ZooidType.Movement, new Vector2(-2.1f, 1f), 0f, 5);
        EnemyAssets.AddEntry(entries, "sea_movement", ZooidType.Movement, new Vector2(-2.1f, -1f), 0f, 5);

        Siphonophore boss = CreateBoss("Underwater Boss", blueprint, 4f, 3f, 30, LongtermProgress.AchievementID.ACH_UNDERWATER_BOSS_KILLED);
        BossUnderwater ai = boss.gameObject.AddComponent<BossUnderwater>();
        ai.attackSkill = WeaponAssets.clawSkill;
        ai.pushSkill = WeaponAssets.pushSkill;
        return boss;
    }

    // The Alien boss: spitters round its body (ahead and on both rear flanks) and a venom sac behind; it keeps
    // only the weapons that face its foe and regrows the others as it turns. Its zooids count three times their
    // cost, so it holds on until the player has broken a good part of it; then it sheds its body for a head
    // with two fins (grown where its body leaves room, on the head's front flanks) and drops a powerup on its
    // head, which it eats at once: the frenzy speeds its fins.
    private static Siphonophore CreateAlienBoss()
    {
        SiphonophoreBlueprintAsset blueprint = CreateBlueprint("Alien Boss");
        List<BlueprintEntry> entries = blueprint.blueprint.entries;
        EnemyAssets.AddEntry(entries, "alien_head", ZooidType.Head, Vector2.zero, 0f);
        EnemyAssets.AddEntry(entries, "alien_flak", ZooidType.Combat, new Vector2(1.1f, 0f), 0f, 0);
        EnemyAssets.AddEntry(entries, "alien_structure", ZooidType.Structure, new Vector2(-0.55f, 0.95f), 120f, 0);
        EnemyAssets.AddEntry(entries, "alien_structure", ZooidType.Structure, new Vector2(-1.1f, 0f), 180f, 0);
        EnemyAssets.AddEntry(entries, "alien_structure", ZooidType.Structure, new Vector2(-0.55f, -0.95f), -120f, 0);
        EnemyAssets.AddEntry(entries, "alien_structure", ZooidType.Structure, new Vector2(-2.1f, 0f), 0f, 3);
        EnemyAssets.AddEntry(entries, "alien_flak", ZooidType.Combat, new Vector2(-1.05f, 1.82f), 120f, 2);
        EnemyAssets.AddEntry(entries, "alien_flak", ZooidType.Combat, new Vector2(-1.05f, -1.82f), -120f, 4);
        EnemyAssets.AddEntry(entries, "sea_poison", ZooidType.Combat, new Vector2(-3.1f, 0f), 180f, 5);
        EnemyAssets.AddEntry(entries, "alien_utility", ZooidType.Utility, new Vector2(-0.05f, 1.82f), 60f, 2);
        EnemyAssets.AddEntry(entries, "alien_utility", ZooidType.Utility, new Vector2(-0.05f, -1.82f), -60f, 4);
        EnemyAssets.AddEntry(entries, "alien_movement", ZooidType.Movement, new Vector2(-2.1f, 1f), 0f, 5);
        EnemyAssets.AddEntry(entries, "alien_movement", ZooidType.Movement, new Vector2(-2.1f, -1f), 0f, 5);

        SiphonophoreBlueprintAsset flee = CreateBlueprint("Alien Boss Fleeing");
        EnemyAssets.AddEntry(flee.blueprint.entries, "alien_head", ZooidType.Head, Vector2.zero, 0f);
        EnemyAssets.AddEntry(flee.blueprint.entries, "alien_movement", ZooidType.Movement, new Vector2(0.55f, 0.95f), 0f, 0);
        EnemyAssets.AddEntry(flee.blueprint.entries, "alien_movement", ZooidType.Movement, new Vector2(0.55f, -0.95f), 0f, 0);

        Siphonophore boss = CreateBoss("Alien Boss", blueprint, 4f, 1f, 30, null);
        boss.stats.zooidCostEfficiency.valueBase = 1f / 3f;
        BossAlien ai = boss.gameObject.AddComponent<BossAlien>();
        ai.attackSkill = WeaponAssets.flakSkill;
        ai.poisonSkill = WeaponAssets.poisonSkill;
        ai.fleeBlueprint = flee;
        ai.fleePowerup = EnemyAssets.powerupPickup;
        return boss;
    }

    public static SiphonophoreBlueprintAsset CreateBlueprint(string name)
    {
        SiphonophoreBlueprintAsset asset = ScriptableObject.CreateInstance<SiphonophoreBlueprintAsset>();
        asset.name = name;
        return asset;
    }

    // Siphonophore first (the AIs read what its Awake and OnEnable set up); its death leaves a pickup of a zooid
    // the player lacks, DNA of its breed while that is locked, and its achievement, if any.
    private static Siphonophore CreateBoss(string name, SiphonophoreBlueprintAsset blueprint, float extraHealth, float extraEnergy,
        int dna, LongtermProgress.AchievementID? achievement)
    {
        GameObject bossObject = new GameObject(name);
        Siphonophore siphonophore = bossObject.AddComponent<Siphonophore>();
        siphonophore.stats = SiphonophorePrefabs.CreateStats();
        // Like the player's colony vigour, a lasting buff on each zooid it grows (it heals the extra health in):
        // tougher zooids, and energy regained faster than a wild colony's.
        Buff vigour = SkillAssets.CreateBuff(name + " Vigour", 1000000f, BuffStacking.DontStack, new ZooidType[0]);
        vigour.stats.maxHealth.valueBase = extraHealth;
        vigour.stats.energyRegeneration.valueBase = extraEnergy;
        Growth growth = bossObject.AddComponent<Growth>();
        Wire.Set(growth, "growFromBlueprintOnSpawn", true);
        Wire.Set(growth, "prioritizeBlueprintedBreed", true);
        growth.regrowBlueprint = false;
        growth.allowProceduralGrowth = false;
        bossObject.AddComponent<SkillManager>();
        bossObject.AddComponent<SiphonophoreAutoBuff>().autoBuffs = new[] { vigour };
        EnemyBoss enemyBoss = bossObject.AddComponent<EnemyBoss>();
        Wire.Set(enemyBoss, "blueprintAssets", new[] { blueprint });
        RewardOnDeath reward = bossObject.AddComponent<RewardOnDeath>();
        reward.zooidPickup = EnemyAssets.zooidPickup;
        reward.progressAmount = dna;
        if (achievement.HasValue)
        {
            Wire.Set(reward, "giveAchievement", true);
            Wire.Set(reward, "achievement", achievement.Value);
        }
        return siphonophore;
    }
}
