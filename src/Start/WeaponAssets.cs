using System.Collections.Generic;
using UnityEngine;

// The combat zooids, one for each weapon script, with their Skill assets under Resources "Skills", their debuffs,
// and what they fire, spray or lay: projectiles, clouds, the mine and the spawner's minion. Made before any scene
// exists, so every GameObject here is a prefab. Each breed's method in ZooidAssets builds its own weapons.
public static class WeaponAssets
{
    public static Skill clawSkill;
    public static Skill poisonSkill;
    public static Skill pushSkill;
    public static Skill flakSkill;
    public static Skill voltSkill;
    public static Skill leechSkill;
    public static Skill chainsawSkill;
    public static Skill hookSkill;
    public static Skill mineSkill;
    public static Skill spawnSkill;
    public static Buff poisonDebuff;
    public static Buff shockDebuff;
    public static Siphonophore minion;

    private const float weaponRadius = 0.5f;
    private const float hookDistance = 0.8f;

    private static SimpleEffect chipEffect;
    private static FollowingEffect cutEffect;

    // Before the breeds: their weapon zooids take these skills and buffs.
    public static void Register()
    {
        clawSkill = SkillAssets.CreateSkill("Claw Strike", "claw", 1.5f, 10, 0, Skill.SkillType.Offensive,
            "The claw snaps at what is in front of it and lunges forward.");
        poisonSkill = SkillAssets.CreateSkill("Poison Spray", "poison", 6f, 20, 0, Skill.SkillType.Offensive,
            "Sprays two clouds of venom that poison the zooids of other colonies they drift through.");
        pushSkill = SkillAssets.CreateSkill("Push", "push", 3f, 15, 0, Skill.SkillType.Defensive,
            "For three seconds the bell blasts water ahead, pushing away whatever is there.");
        flakSkill = SkillAssets.CreateSkill("Flak", "flak", 2.5f, 15, 0, Skill.SkillType.Offensive,
            "Spits a burst of stinging shots: one strong, the others half as strong.");
        voltSkill = SkillAssets.CreateSkill("Volt", "volt", 5f, 20, 0, Skill.SkillType.Offensive,
            "Shocks up to three zooids of other colonies nearby: they cannot use skills and swim weakly for a while.");
        leechSkill = SkillAssets.CreateSkill("Leech", "leech", 2f, 10, 0, Skill.SkillType.Offensive,
            "The tentacle latches onto what it touches, draining it to heal the colony.");
        chainsawSkill = SkillAssets.CreateSkill("Chainsaw", "chainsaw", 2f, 15, 0, Skill.SkillType.Offensive,
            "Thrusts the spike forward, piercing through up to two zooids.");
        hookSkill = SkillAssets.CreateSkill("Grapple", "grapple", 3f, 15, 0, Skill.SkillType.Offensive,
            "Throws the hook: it bites the first thing it hits, holds on for a moment and reels the colony in.");
        mineSkill = SkillAssets.CreateSkill("Lay Mine", "mine", 4f, 15, 0, Skill.SkillType.Offensive,
            "Launches a mine that bursts on touch, or after ten seconds, into clouds of sticky muck.");
        spawnSkill = SkillAssets.CreateSkill("Spawn Minion", "spawn", 8f, 30, 0, Skill.SkillType.Offensive,
            "Spits out a small colony of the same faction that hunts on its own.");

        // Stacking resets the timer; one point of damage a second, and the water feels thicker.
        poisonDebuff = SkillAssets.CreateBuff("Poison", 4f, BuffStacking.Reset, new ZooidType[0]);
        poisonDebuff.appliesStats = false;
        poisonDebuff.dealsDamageOverTime = true;
        poisonDebuff.damageOverTime = 1;
        poisonDebuff.damageOverTimeInterval = 1f;
        poisonDebuff.drag = 0.5f;
        poisonDebuff.appliesEffect = true;
        poisonDebuff.followingEffect = EffectAssets.CreateFollowingEffect("Poison Effect", 1f);

        // Stunned (no skills, no eating, no leeching) and half the swimming force.
        shockDebuff = SkillAssets.CreateBuff("Shock", 2.5f, BuffStacking.DontStack, new ZooidType[0]);
        shockDebuff.stats.stunned.valueBase = 1f;
        shockDebuff.stats.movementForce.valueMultiplier = -1f;
        shockDebuff.appliesEffect = true;
        shockDebuff.followingEffect = EffectAssets.CreateFollowingEffect("Shock Effect", 1f);

        chipEffect = EffectAssets.CreateSimpleEffect("Chip Effect", 0.3f);
        cutEffect = EffectAssets.CreateFollowingEffect("Cut Effect", 0.4f);

        // Shots fly through the clouds (their trigger areas are there for the enemies' avoidance and the muck).
        Physics2D.IgnoreLayerCollision(GameLayers.ProjectileLayer, GameLayers.CloudLayer);
    }

    // A combat zooid: 5 HP and a little energy of its own.
    private static Zooid CreateCombat(ZooidInfo info, float meleeDamage, float rangedDamage)
    {
        ZooidStats stats = ZooidAssets.CreateStats(5f, 0f, 0f, 0f, 10f, 1f);
        stats.meleeDamage.valueBase = meleeDamage;
        stats.rangedDamage.valueBase = rangedDamage;
        return ZooidAssets.CreateZooid(info, ZooidType.Combat, weaponRadius, stats);
    }

    // Claw: the Attack clip strikes (its animation event calls DealDamage) 0.1 s in, round a point ahead of the zooid.
    public static Zooid CreateClaw(ZooidInfo.ZooidBreed breed, Color color)
    {
        Zooid zooid = CreateCombat(ZooidAssets.CreateInfo("sea_claw", breed, color, 7, "Claw Polyp", "Chela marina",
            "A snapping claw. Its skill strikes whatever is just ahead of it."), 3f, 0f);
        GameObject zooidObject = zooid.gameObject;
        GameObject attackPoint = new GameObject("Attack Point");
        attackPoint.transform.SetParent(zooidObject.transform, false);
        attackPoint.transform.localPosition = new Vector3(0.9f, 0f, 0f);

        AnimationClipData attack = new AnimationClipData { length = 0.3f };
        attack.events.Add((0.1f, "DealDamage"));
        zooidObject.AddComponent<Animator>().AddClip("Attack", attack);
        zooidObject.AddComponent<AudioSource>();
        ClawWeapon claw = zooidObject.AddComponent<ClawWeapon>();
        Wire.Set(claw, "attackPoint", attackPoint.transform);
        Wire.Set(claw, "skill", clawSkill);
        return zooid;
    }

    // Poison sack: two poison clouds drift off ahead; each poisons up to three zooids of other colonies.
    public static Zooid CreatePoisonSack(ZooidInfo.ZooidBreed breed, Color color)
    {
        Zooid zooid = CreateCombat(ZooidAssets.CreateInfo("sea_poison", breed, color, 7, "Venom Sac", "Nematocysta venenata",
            "A sac of venom. Its skill sprays clouds that poison other colonies."), 0f, 0f);
        PoisonCloud cloud = CreateCloud<PoisonCloud>("Poison Cloud");
        cloud.duration = 3f;
        cloud.penetration = 3;
        cloud.poisonDebuff = poisonDebuff;

        PoisonSack sack = zooid.gameObject.AddComponent<PoisonSack>();
        Wire.Set(sack, "skill", poisonSkill);
        Wire.Set(sack, "poisonPrefab", cloud);
        Wire.Set(sack, "audioSource", zooid.gameObject.AddComponent<AudioSource>());
        Wire.Set(sack, "sprayCurve", PulseCurve(1.3f, 0.4f));
        return zooid;
    }

    // Pusher: while the skill lasts it pushes every body in two short sweeps ahead, and is pushed back as hard.
    public static Zooid CreatePusher(ZooidInfo.ZooidBreed breed, Color color)
    {
        Zooid zooid = CreateCombat(ZooidAssets.CreateInfo("sea_pusher", breed, color, 6, "Pulse Bell", "Pulsator marinus",
            "A strong bell. Its skill blasts water ahead, pushing other things away."), 0f, 0f);
        Pusher pusher = zooid.gameObject.AddComponent<Pusher>();
        Wire.Set(pusher, "skill", pushSkill);
        Wire.Set(pusher, "effect", EffectAssets.CreateFollowingEffect("Push Effect", 0.5f));
        Wire.Set(pusher, "pushForce", 30f);
        Wire.Set(pusher, "pushBackForceMin", 5f);
        return zooid;
    }

    // Flak: one shot of its ranged damage straight ahead and a weak one of half of it on each side.
    public static Zooid CreateFlak(ZooidInfo.ZooidBreed breed, Color color)
    {
        Zooid zooid = CreateCombat(ZooidAssets.CreateInfo("alien_flak", breed, color, 8, "Xeno Spitter", "Xenoforma jaculator",
            "A spitting pore. Its skill fires a burst of stinging shots."), 0f, 2f);
        FlakWeapon flak = zooid.gameObject.AddComponent<FlakWeapon>();
        Wire.Set(flak, "projectile", CreateProjectile("Flak Shot", 0.2f, 10f, 1.5f));
        Wire.Set(flak, "weakProjectile", CreateProjectile("Weak Flak Shot", 0.15f, 9f, 1f));
        Wire.Set(flak, "skill", flakSkill);
        Wire.Set(flak, "recoilForce", 60f);
        Wire.Set(flak, "shootingScaleCurve", PulseCurve(1.25f, 0.3f));
        zooid.gameObject.AddComponent<AudioSource>();
        return zooid;
    }

    // Volter: shocks up to three zooids of other colonies within 2 units.
    public static Zooid CreateVolter(ZooidInfo.ZooidBreed breed, Color color)
    {
        Zooid zooid = CreateCombat(ZooidAssets.CreateInfo("alien_volter", breed, color, 8, "Xeno Volter", "Xenoforma fulgur",
            "A charged organ. Its skill shocks the zooids of nearby colonies."), 0f, 0f);
        Volter volter = zooid.gameObject.AddComponent<Volter>();
        Wire.Set(volter, "skill", voltSkill);
        Wire.Set(volter, "debuff", shockDebuff);
        Wire.Set(volter, "castEffect", EffectAssets.CreateSimpleEffect("Volt Effect", 0.5f));
        return zooid;
    }

    // Leech: latches onto what touches the zooid's own collider, draining its melee damage every 0.75 s into one
    // regeneration point for the colony; the tentacle is a LineRenderer in the zooid's space.
    public static Zooid CreateLeech(ZooidInfo.ZooidBreed breed, Color color)
    {
        Zooid zooid = CreateCombat(ZooidAssets.CreateInfo("alien_leech", breed, color, 7, "Xeno Leech", "Xenoforma hirudo",
            "A sucking tentacle. Its skill latches on and drains what it touches."), 1f, 0f);
        GameObject tentacle = new GameObject("Tentacle");
        tentacle.transform.SetParent(zooid.transform, false);
        LineRenderer line = tentacle.AddComponent<LineRenderer>();
        line.useWorldSpace = false;
        line.widthMultiplier = 0.2f;

        zooid.gameObject.AddComponent<AudioSource>();
        LeechWeapon leech = zooid.gameObject.AddComponent<LeechWeapon>();
        Wire.Set(leech, "contactCollider", zooid.GetComponent<CircleCollider2D>());
        Wire.Set(leech, "leechRenderer", line);
        Wire.Set(leech, "pullSkill", leechSkill);
        Wire.Set(leech, "healAmount", 1);
        Wire.Set(leech, "damageSounds", new[] { new AudioClip { name = "Leech Bite", length = 0.2f } });
        Wire.Set(leech, "damageSoundPitch", new FloatMinMax(0.8f, 1.2f));
        return zooid;
    }

    // Spike: rams what its spike hits (harder the faster), and its skill thrusts the spike 2 units ahead.
    public static Zooid CreateSpike(ZooidInfo.ZooidBreed breed, Color color)
    {
        Zooid zooid = CreateCombat(ZooidAssets.CreateInfo("bug_spike", breed, color, 7, "Saw Spike", "Cimex serra",
            "A serrated spike. It cuts what it rams; its skill thrusts it through up to two zooids."), 4f, 0f);
        SpikeWeapon spike = zooid.gameObject.AddComponent<SpikeWeapon>();
        Wire.Set(spike, "maxPierceCount", 2);
        Wire.Set(spike, "skill", chainsawSkill);
        Wire.Set(spike, "skillJoint", AddHook(zooid, "Spike", 0.25f));
        Wire.Set(spike, "spikeAbilityEffect", EffectAssets.CreateFollowingEffect("Chainsaw Effect", 0.5f));
        Wire.Set(spike, "cutEffectPrefab", cutEffect);
        Wire.Set(spike, "chipEffectPrefab", chipEffect);
        Wire.Set(spike, "backgroundConnectorPrefab", EffectAssets.CreateConnector("Spike Connector"));
        return zooid;
    }

    // Grappling hook: its skill throws the hook, which bites the first thing it touches and holds it for a moment.
    public static Zooid CreateGrapplingHook(ZooidInfo.ZooidBreed breed, Color color)
    {
        Zooid zooid = CreateCombat(ZooidAssets.CreateInfo("bug_hook", breed, color, 7, "Grapple Claw", "Cimex hamus",
            "A barbed hook on a cord. Its skill throws it to bite and drag."), 2f, 0f);
        GrapplingHook hook = zooid.gameObject.AddComponent<GrapplingHook>();
        Wire.Set(hook, "skill", hookSkill);
        Wire.Set(hook, "skillJoint", AddHook(zooid, "Hook", 1f));
        Wire.Set(hook, "spikeAbilityEffect", EffectAssets.CreateFollowingEffect("Grapple Effect", 0.5f));
        Wire.Set(hook, "cutEffectPrefab", cutEffect);
        Wire.Set(hook, "chipEffectPrefab", chipEffect);
        Wire.Set(hook, "backgroundConnectorPrefab", EffectAssets.CreateConnector("Hook Connector"));
        return zooid;
    }

    // Sticky: no skill; it glues itself to any body that bumps into it until pulled off.
    public static Zooid CreateSticky(ZooidInfo.ZooidBreed breed, Color color)
    {
        Zooid zooid = CreateCombat(ZooidAssets.CreateInfo("bug_sticky", breed, color, 5, "Glue Pad", "Cimex glutinosus",
            "A gluey pad. Whatever bumps into it sticks, until it is torn off."), 0f, 0f);
        zooid.gameObject.AddComponent<Sticky>();
        return zooid;
    }

    // Mine layer: launches a mine ahead that bursts into four muck clouds.
    public static Zooid CreateMineLayer(ZooidInfo.ZooidBreed breed, Color color)
    {
        Zooid zooid = CreateCombat(ZooidAssets.CreateInfo("bone_mine", breed, color, 8, "Marrow Pod", "Osseus mina",
            "A pod of rotten marrow. Its skill launches mines that burst into sticky muck."), 0f, 0f);
        MineLayer layer = zooid.gameObject.AddComponent<MineLayer>();
        layer.mine = CreateMine();
        layer.initialMineForce = 150f;
        layer.skill = mineSkill;
        return zooid;
    }

    // Spawner: spits out a minion one unit ahead, unless a wall is there.
    public static Zooid CreateSpawner(ZooidInfo.ZooidBreed breed, Color color)
    {
        Zooid zooid = CreateCombat(ZooidAssets.CreateInfo("bone_spawner", breed, color, 10, "Ossuary", "Osseus genitor",
            "A brood chamber of bone. Its skill spits out a small colony that fights for yours."), 0f, 0f);
        SpawnerWeapon spawner = zooid.gameObject.AddComponent<SpawnerWeapon>();
        Wire.Set(spawner, "skill", spawnSkill);
        Wire.Set(spawner, "skilUseScaleCurve", PulseCurve(1.4f, 0.5f));
        minion = CreateMinion();
        Wire.Set(spawner, "siphonophorePrefab", minion);
        zooid.gameObject.AddComponent<AudioSource>();
        return zooid;
    }

    // Grows to the peak and back to normal size over the time given.
    private static AnimationCurve PulseCurve(float peak, float time)
    {
        return new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(time * 0.3f, peak), new Keyframe(time, 1f));
    }

    // The spike or hook: a body of its own ahead of the zooid, held there by a RelativeJoint2D to the zooid's body.
    // As in Unity (Box2D's motor joint), linearOffset is where the connected body stands seen from the joint's own
    // body. On the zooid layer: growth counts it as part of the zooid, and the obstacle avoidance of enemies (walls
    // and spikes, layers 0 and 17) does not shy from its own hook. A low maxTorque keeps its turning from kicking
    // the zooid's spin.
    private static RelativeJoint2D AddHook(Zooid zooid, string name, float mass)
    {
        GameObject hook = new GameObject(name);
        hook.layer = GameLayers.ZooidLayer;
        hook.transform.SetParent(zooid.transform, false);
        hook.transform.localPosition = new Vector3(hookDistance, 0f, 0f);
        Rigidbody2D body = hook.AddComponent<Rigidbody2D>();
        body.mass = mass;
        body.drag = 2f;
        body.angularDrag = 1f;
        hook.AddComponent<CircleCollider2D>().radius = 0.25f;
        ZooidAssets.AddGraphics(hook);

        RelativeJoint2D joint = hook.AddComponent<RelativeJoint2D>();
        joint.connectedBody = zooid.GetComponent<Rigidbody2D>();
        joint.autoConfigureOffset = false;
        joint.linearOffset = new Vector2(-hookDistance, 0f);
        joint.maxForce = 100f;
        joint.maxTorque = 2f;
        return joint;
    }

    // A shot on the projectile layer: a trigger on its own light body, steered to its speed, dissolving in the
    // last third of its life. Goes back to its pool at the end of an area.
    private static Projectile CreateProjectile(string name, float radius, float speed, float lifetime)
    {
        GameObject shot = new GameObject(name);
        shot.layer = GameLayers.ProjectileLayer;
        Rigidbody2D body = shot.AddComponent<Rigidbody2D>();
        body.mass = 0.2f;
        CircleCollider2D trigger = shot.AddComponent<CircleCollider2D>();
        trigger.isTrigger = true;
        trigger.radius = radius;
        ZooidAssets.AddGraphics(shot);

        Projectile projectile = shot.AddComponent<Projectile>();
        Wire.Set(projectile, "speed", speed);
        Wire.Set(projectile, "lifetime", lifetime);
        Wire.Set(projectile, "hitEffect", cutEffect);
        Wire.Set(projectile, "chipEffect", chipEffect);
        Wire.Set(projectile, "dissolvePerLifetime", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.66f, 0f), new Keyframe(1f, 1f)));
        Wire.Set(projectile, "impactForcePerVelocity", 0.5f);
        Wire.Set(projectile, "deinstantiateOnLevelEnd", true);
        return projectile;
    }

    // A cloud on layer 12: a heavy, draggy body (its own impulses carry it a few units), a trigger area and looping
    // particles that stop when its time is up.
    private static T CreateCloud<T>(string name) where T : Cloud
    {
        GameObject cloudObject = new GameObject(name);
        cloudObject.layer = GameLayers.CloudLayer;
        Rigidbody2D body = cloudObject.AddComponent<Rigidbody2D>();
        body.mass = 2f;
        body.drag = 6f;
        CircleCollider2D area = cloudObject.AddComponent<CircleCollider2D>();
        area.isTrigger = true;
        area.radius = 1f;
        GameObject particles = new GameObject("Particles");
        particles.layer = GameLayers.CloudLayer;
        particles.transform.SetParent(cloudObject.transform, false);
        particles.AddComponent<ParticleSystem>().loop = true;

        T cloud = cloudObject.AddComponent<T>();
        Wire.Set(cloud, "deinstantiateOnLevelEnd", true);
        return cloud;
    }

    // The mine: a solid ball on the projectile layer that bursts on touching anything but its owner's zooids and
    // mines (or when hit, or after about ten seconds), throwing bodies within 2 units away and spreading muck.
    private static Mine CreateMine()
    {
        MuckCloud muck = CreateCloud<MuckCloud>("Muck Cloud");
        muck.duration = 4f;
        muck.cloudSpeed = 0.5f;
        muck.dragRatio = 40f;
        muck.dragPerDistanceRatio = AnimationCurve.Linear(0f, 1f, 1f, 0f);
        muck.dragPerAgeRatio = AnimationCurve.Linear(0f, 1f, 1f, 0.25f);

        SimpleEffect explosion = EffectAssets.CreateSimpleEffect("Mine Explosion", 1f);
        ScreenShakeOnEnable shake = explosion.gameObject.AddComponent<ScreenShakeOnEnable>();
        shake.duration = 0.3f;
        shake.force = 0.5f;
        explosion.gameObject.AddComponent<AudioSource>();
        AudioPlayer audioPlayer = explosion.gameObject.AddComponent<AudioPlayer>();
        audioPlayer.pitchMin = 0.9f;
        audioPlayer.pitchMax = 1.1f;
        audioPlayer.delayMax = 0.05f;

        GameObject mineObject = new GameObject("Mine");
        mineObject.layer = GameLayers.ProjectileLayer;
        Rigidbody2D body = mineObject.AddComponent<Rigidbody2D>();
        body.mass = 0.5f;
        body.drag = 3f;
        body.angularDrag = 1f;
        mineObject.AddComponent<CircleCollider2D>().radius = 0.3f;
        ZooidAssets.AddGraphics(mineObject);

        Mine mine = mineObject.AddComponent<Mine>();
        Wire.Set(mine, "cloudCount", 4);
        Wire.Set(mine, "cloudSpawnRadius", new FloatMinMax(0.3f, 0.8f));
        Wire.Set(mine, "explosionForceFalloffCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        Wire.Set(mine, "cloudPrefab", muck);
        Wire.Set(mine, "explosionEffect", explosion);
        Wire.Set(mine, "deinstantiateOnLevelEnd", true);
        return mine;
    }

    // The spawner's minion: a Bone skull with a claw beside it, grown from its blueprint as it appears, hunting
    // like an enemy. Growth keeps no blueprint in a prefab (the field is not serialized), so EnemyBoss hands it
    // the blueprint on Awake as it does for bosses (a minion's head drops one food). No spreading out: a minion of
    // a colony without a Faction has no faction members to spread from.
    private static Siphonophore CreateMinion()
    {
        GameObject minionObject = new GameObject("Bone Minion");
        Siphonophore siphonophore = minionObject.AddComponent<Siphonophore>();
        siphonophore.stats = SiphonophorePrefabs.CreateStats();
        Growth growth = minionObject.AddComponent<Growth>();
        Wire.Set(growth, "growFromBlueprintOnSpawn", true);
        Wire.Set(growth, "prioritizeBlueprintedBreed", true);
        minionObject.AddComponent<SkillManager>();

        SiphonophoreBlueprintAsset blueprint = ScriptableObject.CreateInstance<SiphonophoreBlueprintAsset>();
        blueprint.name = "Bone Minion";
        blueprint.blueprint.entries.Add(new BlueprintEntry
        {
            id = "bone_head", type = ZooidType.Head, position = Vector3.zero, angle = 0f, neighbors = new List<int> { 1 }
        });
        blueprint.blueprint.entries.Add(new BlueprintEntry
        {
            id = "sea_claw", type = ZooidType.Combat, position = new Vector3(1.1f, 0f, 0f), angle = 0f, neighbors = new List<int> { 0 }
        });
        EnemyBoss boss = minionObject.AddComponent<EnemyBoss>();
        Wire.Set(boss, "blueprintAssets", new[] { blueprint });
        boss.reduceNutritionDrop = true;

        Enemy enemy = minionObject.AddComponent<Enemy>();
        enemy.enemySettings = new EnemySettings
        {
            aggresivenessTowardsOtherBreed = EnemySettings.AggresivenessLevel.AttackAnyoneIfNoFoodIsAround,
            aggroRange = 3f,
            foodCheckRange = 4f,
            spreadOutDistance = 0f
        };
        Wire.Set(enemy, "poisonBuff", poisonDebuff);
        return siphonophore;
    }
}
