using System.Collections.Generic;
using UnityEngine;

// The bosses with minions: the patchwork Frankenstein boss and the Bone boss, with what their lairs hold. Each
// lair builder places its boss in the area scene being built and returns it.
public static class MinionBossAssets
{
    public static Siphonophore frankensteinBoss;
    public static Siphonophore frankensteinMinion;
    public static Siphonophore boneBoss;
    public static Zooid boneMinionSpawner;
    public static Siphonophore boneMinion;

    // North of the arrival point at the origin: far enough that the arriving player is not attacked at once.
    private static readonly Vector2 frankensteinSpawn = new Vector2(0f, 18f);
    private static readonly Vector2[] frankensteinMinionSpawns = { new Vector2(-7f, 16f), new Vector2(7f, 16f) };
    private static readonly Vector2[] foodSpots = { new Vector2(-10f, 24f), new Vector2(10f, 24f), new Vector2(0f, 28f) };
    // Within the 20 to 25 units round the origin that its minions hunt in.
    private static readonly Vector2 boneSpawn = new Vector2(0f, 17f);

    public static void Register()
    {
        frankensteinMinion = CreateFrankensteinMinion();
        frankensteinBoss = CreateFrankensteinBoss();
        boneMinion = CreateBoneMinion();
        boneMinionSpawner = CreateBoneMinionSpawner();
        boneBoss = CreateBoneBoss();
    }

    // The patchwork boss in its pit, its two minions beside it and the spots it was meant to feed at (the AI
    // counts the children of "FoodSpots").
    public static Siphonophore BuildFrankensteinLair()
    {
        GameObject spots = new GameObject("FoodSpots");
        for (int i = 0; i < foodSpots.Length; i++)
        {
            GameObject spot = new GameObject("Food Spot " + (i + 1));
            spot.transform.SetParent(spots.transform, false);
            spot.transform.position = foodSpots[i];
        }
        foreach (Vector2 position in frankensteinMinionSpawns)
        {
            Object.Instantiate(frankensteinMinion, position, Quaternion.identity);
        }
        return Object.Instantiate(frankensteinBoss, frankensteinSpawn, Quaternion.identity);
    }

    // The Bone boss lies across the north of its yard: its head faces north, its spine and the branches that grow
    // from the spine's ends run east and west.
    public static Siphonophore BuildBoneLair()
    {
        return Object.Instantiate(boneBoss, boneSpawn, Quaternion.Euler(0f, 0f, 90f));
    }

    // A boss or minion of the wild colonies' faction, grown whole as it appears from its blueprint with exactly the
    // zooids the blueprint names (prioritizeBlueprintedBreed: not picks from its head's inventory), regrowing what
    // it loses from the food it eats or not. EnemyBoss hands Growth the blueprint on Awake (a prefab keeps none).
    private static Siphonophore CreateColony(string name, SiphonophoreBlueprintAsset blueprint, bool regrow)
    {
        GameObject colony = new GameObject(name);
        Siphonophore siphonophore = colony.AddComponent<Siphonophore>();
        siphonophore.stats = SiphonophorePrefabs.CreateStats();
        Wire.Set(siphonophore, "faction", EnemyAssets.enemyFaction);
        Growth growth = colony.AddComponent<Growth>();
        Wire.Set(growth, "growFromBlueprintOnSpawn", true);
        Wire.Set(growth, "prioritizeBlueprintedBreed", true);
        growth.regrowBlueprint = regrow;
        colony.AddComponent<SkillManager>();
        Wire.Set(colony.AddComponent<EnemyBoss>(), "blueprintAssets", new[] { blueprint });
        return siphonophore;
    }

    // A boss's death drops a zooid the player lacks and DNA of its head's breed, and earns its achievement.
    private static void AddReward(Siphonophore boss, LongtermProgress.AchievementID achievement)
    {
        RewardOnDeath reward = boss.gameObject.AddComponent<RewardOnDeath>();
        reward.zooidPickup = EnemyAssets.zooidPickup;
        reward.progressAmount = 25;
        Wire.Set(reward, "giveAchievement", true);
        Wire.Set(reward, "achievement", achievement);
    }

    // An entry of a blueprint facing +x (the first is the head), joined to the entries it grows on.
    private static void Add(SiphonophoreBlueprintAsset asset, string id, float x, float y, float angle, params int[] neighbors)
    {
        ZooidType type = ZooidAssets.allZooids.Find(z => z.info.ID == id).zooidType;
        EnemyAssets.AddEntry(asset.blueprint.entries, id, type, new Vector2(x, y), angle, neighbors);
    }

    // Frankenstein: a colony stitched from every breed round a shielded carapace head. A claw ahead lunges at
    // the target; a spitter on its left, a saw spike on its right and a mine pod behind fire by the target's
    // quadrant (front-right, back-right, back-left, front-left); two bells swim, a shell bract and a palpon
    // defend. While any other zooid lives the head cannot be hurt; when its weapons are gone its minions enrage.
    // It regrows lost zooids from food it swims through.
    private static Siphonophore CreateFrankensteinBoss()
    {
        SiphonophoreBlueprintAsset blueprint = BossAssets.CreateBlueprint("Frankenstein");
        Add(blueprint, "bug_head", 0f, 0f, 0f);
        Add(blueprint, "sea_structure", -1.1f, 0f, 0f, 0);
        Add(blueprint, "bone_structure", 0f, 1.1f, 90f, 0);
        Add(blueprint, "bug_structure", 0f, -1.1f, -90f, 0);
        Add(blueprint, "alien_structure", -2.1f, 0f, 0f, 1);
        Add(blueprint, "sea_claw", 1.1f, 0f, 0f, 0);
        Add(blueprint, "alien_flak", 0f, 2.1f, 90f, 2);
        Add(blueprint, "bug_spike", 0f, -2.1f, -90f, 3);
        Add(blueprint, "bone_mine", -3.1f, 0f, 180f, 4);
        Add(blueprint, "sea_movement", -1.1f, 1f, 0f, 1);
        Add(blueprint, "sea_movement", -1.1f, -1f, 0f, 1);
        Add(blueprint, "sea_shell", -2.1f, 1f, 90f, 4);
        Add(blueprint, "sea_healer", -2.1f, -1f, -90f, 4);
        Siphonophore boss = CreateColony("Frankenstein Boss", blueprint, true);
        AddReward(boss, LongtermProgress.AchievementID.ACH_FRANKENSTEIN_BOSS_KILLED);
        BossFrankenstein ai = boss.gameObject.AddComponent<BossFrankenstein>();
        ai.defensiveSkills = new[] { SkillAssets.shellSkill, SkillAssets.healSkill };
        ai.sideSkills0 = new[] { WeaponAssets.clawSkill, WeaponAssets.chainsawSkill };
        ai.sideSkills1 = new[] { WeaponAssets.chainsawSkill, WeaponAssets.mineSkill };
        ai.sideSkills2 = new[] { WeaponAssets.flakSkill, WeaponAssets.mineSkill };
        ai.sideSkills3 = new[] { WeaponAssets.clawSkill, WeaponAssets.flakSkill };
        // The shield round the head while it holds, its breaking, and the roar as the minions enrage.
        Wire.Set(ai, "invincibilityEffect", EffectAssets.CreateFollowingEffect("Patchwork Shield Effect", 1f));
        Wire.Set(ai, "invincibilityShieldBreakEffect", EffectAssets.CreateSimpleEffect("Shield Break Effect", 1f));
        Wire.Set(ai, "enrageEffect", EffectAssets.CreateSimpleEffect("Enrage Effect", 1f));
        return boss;
    }

    // Its minion: a stitched head, stem and claw that guard their post, lunging at a colony within 10 units, and
    // once enraged (the AudioSource is its roar) hunt for good.
    private static Siphonophore CreateFrankensteinMinion()
    {
        SiphonophoreBlueprintAsset blueprint = BossAssets.CreateBlueprint("Frankenstein Minion");
        Add(blueprint, "alien_head", 0f, 0f, 0f);
        Add(blueprint, "sea_claw", 1.1f, 0f, 0f, 0);
        Add(blueprint, "bug_structure", -1.1f, 0f, 0f, 0);
        Siphonophore minion = CreateColony("Frankenstein Minion", blueprint, true);
        minion.gameObject.AddComponent<AudioSource>();
        minion.gameObject.AddComponent<BossMinionFrankenstein>();
        return minion;
    }

    // An ossuary whose skill spits out a Bone boss minion one unit ahead.
    private static Zooid CreateBoneMinionSpawner()
    {
        ZooidInfo info = ZooidAssets.CreateInfo("bone_boss_spawner", ZooidInfo.ZooidBreed.Bone, new Color(0.9f, 0.88f, 0.8f), 10,
            "Grave Ossuary", "Osseus sepulcrum", "A brood chamber of old bone. It raises minions for the boneyard's lord.");
        Zooid zooid = ZooidAssets.CreateZooid(info, ZooidType.Combat, 0.5f, ZooidAssets.CreateStats(5f, 0f, 0f, 0f, 10f, 1f));
        SpawnerWeapon spawner = zooid.gameObject.AddComponent<SpawnerWeapon>();
        Wire.Set(spawner, "skill", WeaponAssets.spawnSkill);
        Wire.Set(spawner, "skilUseScaleCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.15f, 1.4f), new Keyframe(0.5f, 1f)));
        Wire.Set(spawner, "siphonophorePrefab", boneMinion);
        zooid.gameObject.AddComponent<AudioSource>();
        return zooid;
    }

    // The Bone boss's minion: a skull and a claw that chase a colony near the yard's centre and snap at it.
    private static Siphonophore CreateBoneMinion()
    {
        SiphonophoreBlueprintAsset blueprint = BossAssets.CreateBlueprint("Bone Boss Minion");
        Add(blueprint, "bone_head", 0f, 0f, 0f);
        Add(blueprint, "sea_claw", 1.1f, 0f, 0f, 0);
        Siphonophore minion = CreateColony("Bone Boss Minion", blueprint, true);
        minion.gameObject.AddComponent<BossMinionBone>().attackSkill = WeaponAssets.clawSkill;
        return minion;
    }

    // The Bone boss: rigid and unmoving, a skull with a spine along its sides; facing back (south, where the player
    // comes from) two spitters and a volter before its head, behind it an ossuary and a palpon. In its first ten
    // seconds two branches grow from the spine's ends with the nutrition it starts with (ProceduralGrowth: vertebrae,
    // with marrow pods, ossuaries and the grave ossuary that the AI adds, and jaws, from its head's inventory). Once hurt it heals and raises minions: every
    // ossuary shares the Spawn Minion skill, so the one in its blueprint makes sure they come (the breed's minions
    // from it, the boss's own from the grave ossuaries). No regrowth: what the player breaks stays broken.
    private static Siphonophore CreateBoneBoss()
    {
        SiphonophoreBlueprintAsset blueprint = BossAssets.CreateBlueprint("Bone Boss");
        Add(blueprint, "bone_head", 0f, 0f, 0f);
        Add(blueprint, "bone_structure", 0f, 1.1f, 90f, 0);
        Add(blueprint, "bone_structure", 0f, 2.1f, 90f, 1);
        Add(blueprint, "bone_structure", 0f, 3.1f, 90f, 2);
        Add(blueprint, "bone_structure", 0f, -1.1f, -90f, 0);
        Add(blueprint, "bone_structure", 0f, -2.1f, -90f, 4);
        Add(blueprint, "bone_structure", 0f, -3.1f, -90f, 5);
        Add(blueprint, "alien_flak", -1f, 1.1f, 180f, 1);
        Add(blueprint, "alien_volter", -1.1f, 0f, 180f, 0);
        Add(blueprint, "alien_flak", -1f, -1.1f, 180f, 4);
        Add(blueprint, "bone_spawner", 1f, 1.1f, 0f, 1);
        Add(blueprint, "sea_healer", 1f, -1.1f, 0f, 4);
        Siphonophore boss = CreateColony("Bone Boss", blueprint, false);
        Wire.Set(boss, "nutrition", 150);
        AddReward(boss, LongtermProgress.AchievementID.ACH_BONE_BOSS_KILLED);
        BossBone ai = boss.gameObject.AddComponent<BossBone>();
        ai.attackSkill = WeaponAssets.flakSkill;
        ai.stunSkill = WeaponAssets.voltSkill;
        ai.healSkill = SkillAssets.healSkill;
        ai.minionSpawnerPrefab = boneMinionSpawner;
        ai.spawnMinionSkill = WeaponAssets.spawnSkill;
        return boss;
    }
}
