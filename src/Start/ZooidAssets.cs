using System.Collections.Generic;
using UnityEngine;

// The zooid prefabs of each breed, their food and effects, and the physics layers. Made before any scene exists,
// so every GameObject here is a prefab: outside every scene, never awake. Siphonophore.AddZooid switches a zooid
// prefab off and on around its Instantiate itself, so they are saved active.
public static class ZooidAssets
{
    // The head of each breed; its Inventory lists the breed's starting zooids.
    public static Dictionary<ZooidInfo.ZooidBreed, Zooid> heads = new Dictionary<ZooidInfo.ZooidBreed, Zooid>();
    public static Dictionary<ZooidInfo.ZooidBreed, Zooid> structureZooids = new Dictionary<ZooidInfo.ZooidBreed, Zooid>();
    public static Dictionary<ZooidInfo.ZooidBreed, Zooid> movementZooids = new Dictionary<ZooidInfo.ZooidBreed, Zooid>();
    public static Dictionary<ZooidInfo.ZooidBreed, Zooid> utilityZooids = new Dictionary<ZooidInfo.ZooidBreed, Zooid>();
    // Every zooid prefab under Resources "Zooids", in the order they were registered (the roster's order).
    public static List<Zooid> allZooids = new List<Zooid>();

    public static Consumable foodSingle;
    public static Consumable foodTriple;
    public static GridSpawner despawner;
    public static GameObject uiArrow;

    private const float headRadius = 0.6f;
    private const float zooidRadius = 0.5f;

    public static void Register()
    {
        RegisterLayers();
        EffectAssets.Register();
        SkillAssets.Register();
        WeaponAssets.Register();

        // Sea first: it is the breed unlocked from the start, and head selection opens on the first head.
        CreateSeaBreed();
        CreateAlienBreed();
        CreateBugBreed();
        CreateBoneBreed();

        foodSingle = CreateFood("Food", 1, 0.25f);
        foodTriple = CreateFood("Triple Food", 3, 0.35f);
        despawner = CreateDespawner();
        uiArrow = CreateUIArrow();
        SetGameParameters();
    }

    // The names GameLayers gives the layers, and the pairs of layers whose bodies pass through each other.
    private static void RegisterLayers()
    {
        LayerMask.layerNames[GameLayers.DecorationLayer] = "Decoration";
        LayerMask.layerNames[GameLayers.ProjectileLayer] = "Projectile";
        LayerMask.layerNames[GameLayers.DestructibleContainerLayer] = "DestructibleContainer";
        LayerMask.layerNames[GameLayers.FoodLayer] = "Food";
        LayerMask.layerNames[GameLayers.CloudLayer] = "Cloud";
        LayerMask.layerNames[GameLayers.ZooidLayer] = "Zooid";
        LayerMask.layerNames[GameLayers.SpikeLayer] = "Spike";

        // Shots fly through food: Projectile skips ignored layer pairs and food ("arms") alike.
        Physics2D.IgnoreLayerCollision(GameLayers.ProjectileLayer, GameLayers.FoodLayer);
        // An eater's mouth (a trigger on Ignore Raycast, which shots skip too) senses food, not zooids.
        Physics2D.IgnoreLayerCollision(GameLayers.IgnoreRaycastLayer, GameLayers.ZooidLayer);
    }

    private static void CreateSeaBreed()
    {
        ZooidInfo.ZooidBreed breed = ZooidInfo.ZooidBreed.Sea;
        Color color = new Color(0.35f, 0.65f, 1f);
        Zooid structure = CreateStructure(CreateInfo("sea_structure", breed, color, 3, "Stem", "Stolo marinus",
            "A link of the stem. Other zooids grow on it."));
        Zooid movement = CreateMovement(CreateInfo("sea_movement", breed, color, 5, "Nectophore", "Nectophora marina",
            "A swimming bell that pulses the colony forward."));
        Zooid utility = CreateUtility(CreateInfo("sea_utility", breed, color, 4, "Gastrozooid", "Gastrozooidea marina",
            "A feeding polyp. It draws food in and stores nutrition."));
        Zooid shell = CreateUtility(CreateInfo("sea_shell", breed, color, 6, "Shell Bract", "Bractea testacea",
            "A hard bract. Its skill grows shells on it and its neighbours."), false);
        ShellGrower shellGrower = shell.gameObject.AddComponent<ShellGrower>();
        shellGrower.skill = SkillAssets.shellSkill;
        shellGrower.shellPrefab = SkillAssets.shell;
        Zooid healer = CreateUtility(CreateInfo("sea_healer", breed, color, 6, "Palpon", "Palpo medicus",
            "A tending polyp. Its skill spends nutrition to heal the colony."), false);
        Healer healing = healer.gameObject.AddComponent<Healer>();
        healing.skill = SkillAssets.healSkill;
        healing.healAmount = 4;
        Zooid claw = WeaponAssets.CreateClaw(breed, color);
        Zooid poison = WeaponAssets.CreatePoisonSack(breed, color);
        Zooid pusher = WeaponAssets.CreatePusher(breed, color);
        Zooid head = CreateHead(CreateInfo("sea_head", breed, color, 10, "Pneumatophore", "Physalia physalis",
            "The float of a colony of the open sea. Calm, steady and easy to grow."), structure, movement, utility, shell, healer, claw, poison, pusher);
        AddBreed(breed, head, structure, movement, utility, shell, healer, claw, poison, pusher);
    }

    private static void CreateAlienBreed()
    {
        ZooidInfo.ZooidBreed breed = ZooidInfo.ZooidBreed.Alien;
        Color color = new Color(0.55f, 1f, 0.45f);
        Zooid structure = CreateStructure(CreateInfo("alien_structure", breed, color, 3, "Xeno Stalk", "Xenoforma stipes",
            "A glassy stalk. Other zooids grow on it."));
        Zooid movement = CreateMovement(CreateInfo("alien_movement", breed, color, 5, "Xeno Fin", "Xenoforma pinna",
            "A rippling fin that drives the colony."));
        Zooid utility = CreateUtility(CreateInfo("alien_utility", breed, color, 4, "Xeno Maw", "Xenoforma os",
            "A hungry maw. It pulls food in from afar and stores nutrition."));
        Zooid flak = WeaponAssets.CreateFlak(breed, color);
        Zooid volter = WeaponAssets.CreateVolter(breed, color);
        Zooid leech = WeaponAssets.CreateLeech(breed, color);
        Zooid head = CreateHead(CreateInfo("alien_head", breed, color, 10, "Xeno Crown", "Xenoforma regia",
            "The crown of a colony that came from somewhere else."), structure, movement, utility, flak, volter, leech);
        AddBreed(breed, head, structure, movement, utility, flak, volter, leech);
    }

    private static void CreateBugBreed()
    {
        ZooidInfo.ZooidBreed breed = ZooidInfo.ZooidBreed.Bug;
        Color color = new Color(1f, 0.7f, 0.25f);
        Zooid structure = CreateStructure(CreateInfo("bug_structure", breed, color, 3, "Chitin Segment", "Cimex segmentum",
            "An armoured segment. Other zooids grow on it."));
        Zooid movement = CreateMovement(CreateInfo("bug_movement", breed, color, 5, "Paddle Leg", "Cimex remus",
            "A bristled leg that rows the colony along."));
        Zooid utility = CreateUtility(CreateInfo("bug_utility", breed, color, 4, "Mandible", "Cimex mandibula",
            "Snapping jaws. They pull food in and store nutrition."));
        Zooid spike = WeaponAssets.CreateSpike(breed, color);
        Zooid hook = WeaponAssets.CreateGrapplingHook(breed, color);
        Zooid sticky = WeaponAssets.CreateSticky(breed, color);
        Zooid head = CreateHead(CreateInfo("bug_head", breed, color, 10, "Carapace Head", "Cimex siphonis",
            "The shielded head of a swarming colony."), structure, movement, utility, spike, hook, sticky);
        AddBreed(breed, head, structure, movement, utility, spike, hook, sticky);
    }

    private static void CreateBoneBreed()
    {
        ZooidInfo.ZooidBreed breed = ZooidInfo.ZooidBreed.Bone;
        Color color = new Color(0.9f, 0.88f, 0.8f);
        Zooid structure = CreateStructure(CreateInfo("bone_structure", breed, color, 3, "Vertebra", "Osseus vertebra",
            "A hard vertebra. Other zooids grow on it."));
        Zooid movement = CreateMovement(CreateInfo("bone_movement", breed, color, 5, "Rib Oar", "Osseus remus",
            "A curved rib that sculls the colony forward."), true);
        Zooid utility = CreateUtility(CreateInfo("bone_utility", breed, color, 4, "Jaw", "Osseus maxilla",
            "A grinding jaw. It pulls food in and stores nutrition."));
        Zooid mine = WeaponAssets.CreateMineLayer(breed, color);
        Zooid spawner = WeaponAssets.CreateSpawner(breed, color);
        Zooid head = CreateHead(CreateInfo("bone_head", breed, color, 10, "Skull", "Osseus cranium",
            "The skull of a colony from the deep graveyards."), structure, movement, utility, mine, spawner);
        AddBreed(breed, head, structure, movement, utility, mine, spawner);
    }

    private static void AddBreed(ZooidInfo.ZooidBreed breed, Zooid head, Zooid structure, Zooid movement, Zooid utility, params Zooid[] others)
    {
        heads[breed] = head;
        structureZooids[breed] = structure;
        movementZooids[breed] = movement;
        utilityZooids[breed] = utility;
        List<Zooid> zooids = new List<Zooid> { head, structure, movement, utility };
        zooids.AddRange(others);
        foreach (Zooid zooid in zooids)
        {
            allZooids.Add(zooid);
            Resources.Register("Zooids/" + breed + "/" + zooid.info.UIName, zooid.gameObject);
        }
    }

    // The id is the roster's key (saves and blueprints store it); the cost is in nutrition.
    public static ZooidInfo CreateInfo(string id, ZooidInfo.ZooidBreed breed, Color connectionColor, int cost, string uiName, string uiLatinName, string uiDescription)
    {
        ZooidInfo info = ScriptableObject.CreateInstance<ZooidInfo>();
        info.name = id;
        Wire.Set(info, "id", id);
        Wire.Set(info, "cost", cost);
        Wire.Set(info, "uiName", uiName);
        Wire.Set(info, "uiLatinName", uiLatinName);
        Wire.Set(info, "uiDescription", uiDescription);
        Wire.Set(info, "uiImage", StartUI.blankSprite);
        Wire.Set(info, "breed", breed);
        Wire.Set(info, "connectionColor", connectionColor);
        return info;
    }

    // Head: 10 HP, swims on its own (a lone head must move), holds 15 nutrition and the colony's first energy.
    private static Zooid CreateHead(ZooidInfo info, params Zooid[] startingZooids)
    {
        Zooid head = CreateZooid(info, ZooidType.Head, headRadius, CreateStats(10f, 0.25f, 0.05f, 0f, 50f, 5f));
        Inventory inventory = head.gameObject.AddComponent<Inventory>();
        inventory.availableZooids = new List<Zooid>(startingZooids);
        AddMover(head, true);
        return head;
    }

    // Structure: sturdy, the only zooid (with the head) that others can grow on.
    private static Zooid CreateStructure(ZooidInfo info)
    {
        return CreateZooid(info, ZooidType.Structure, zooidRadius, CreateStats(6f, 0f, 0f, 0f, 10f, 1f));
    }

    // Movement: twice the head's swimming force, with a stroke burst. Its body waves as it pushes; the Bone
    // breed's rib oars instead row with a limb on each side.
    private static Zooid CreateMovement(ZooidInfo info, bool boneLimbs = false)
    {
        Zooid zooid = CreateZooid(info, ZooidType.Movement, zooidRadius, CreateStats(4f, 0.5f, 0.1f, 0f, 10f, 1f));
        AddMover(zooid, !boneLimbs);
        if (boneLimbs)
        {
            MoverGraphicsBone limbs = zooid.gameObject.AddComponent<MoverGraphicsBone>();
            Wire.Set(limbs, "animatorRight", AddLimb(zooid.gameObject, "Limb Right", -0.4f));
            Wire.Set(limbs, "animatorLeft", AddLimb(zooid.gameObject, "Limb Left", 0.4f));
        }
        return zooid;
    }

    private static Animator AddLimb(GameObject owner, string name, float side)
    {
        GameObject limb = new GameObject(name);
        limb.transform.SetParent(owner.transform, false);
        limb.transform.localPosition = new Vector3(0f, side, 0f);
        limb.AddComponent<SpriteRenderer>().sprite = StartUI.blankSprite;
        return limb.AddComponent<Animator>();
    }

    // Utility: by default an Eater that pulls food within twice its magnet radius, its mouth (a child trigger)
    // turning toward the food it senses.
    private static Zooid CreateUtility(ZooidInfo info, bool eats = true)
    {
        Zooid zooid = CreateZooid(info, ZooidType.Utility, zooidRadius, CreateStats(4f, 0f, 0f, eats ? 2f : 0f, 10f, 1f));
        if (eats)
        {
            zooid.gameObject.AddComponent<Eater>();
            GameObject mouth = new GameObject("Mouth");
            mouth.layer = GameLayers.IgnoreRaycastLayer;
            mouth.transform.SetParent(zooid.transform, false);
            CircleCollider2D sense = mouth.AddComponent<CircleCollider2D>();
            sense.isTrigger = true;
            sense.radius = 1.5f;
            Wire.Set(mouth.AddComponent<EaterGraphic>(), "shouldLookAtFood", true);
        }
        return zooid;
    }

    private static void AddMover(Zooid zooid, bool waves)
    {
        Mover mover = zooid.gameObject.AddComponent<Mover>();
        mover.burstSkill = SkillAssets.burstSkill;
        if (waves)
        {
            zooid.gameObject.AddComponent<MoverGraphics>().canWave = zooid.zooidType == ZooidType.Movement;
        }
    }

    // Layer 15; Zooid, Rigidbody2D, CircleCollider2D and ZooidGraphics in that order; a child "Graphics" with the sprite.
    public static Zooid CreateZooid(ZooidInfo info, ZooidType zooidType, float radius, ZooidStats stats)
    {
        GameObject zooidObject = new GameObject(info.UIName);
        zooidObject.layer = GameLayers.ZooidLayer;

        Zooid zooid = zooidObject.AddComponent<Zooid>();
        zooid.zooidType = zooidType;
        zooid.info = info;
        zooid.stats = stats;
        zooid.neighbors = new List<Zooid>();

        zooidObject.AddComponent<Rigidbody2D>();
        zooidObject.AddComponent<CircleCollider2D>().radius = radius;
        zooidObject.AddComponent<ZooidGraphics>();
        AddGraphics(zooidObject);
        return zooid;
    }

    // Every zooid regenerates 1 HP a second while the colony has regeneration points.
    public static ZooidStats CreateStats(float maxHealth, float movementForce, float movementBurstForce, float foodPull, float energyCapacity, float energyRegeneration)
    {
        ZooidStats stats = new ZooidStats();
        stats.maxHealth.valueBase = maxHealth;
        stats.regenerationSpeed.valueBase = 0.5f;
        stats.movementForce.valueBase = movementForce;
        stats.movementBurstForce.valueBase = movementBurstForce;
        stats.foodPull.valueBase = foodPull;
        stats.energyCapacity.valueBase = energyCapacity;
        stats.energyRegeneration.valueBase = energyRegeneration;
        return stats;
    }

    // The child that ZooidGraphics animates, with the blank sprite.
    public static void AddGraphics(GameObject owner)
    {
        GameObject graphics = new GameObject("Graphics");
        graphics.layer = owner.layer;
        graphics.transform.SetParent(owner.transform, false);
        graphics.AddComponent<SpriteRenderer>().sprite = StartUI.blankSprite;
    }

    // Food drifts (a light body with water drag) on layer 11 with a solid collider: a zooid that touches it eats it,
    // an Eater pulls its body. Each nutrition point also gives 5 energy. It goes back to its pool when eaten and at
    // the end of an area.
    private static Consumable CreateFood(string name, int nutritionValue, float radius)
    {
        GameObject foodObject = new GameObject(name);
        foodObject.layer = GameLayers.FoodLayer;

        Rigidbody2D body = foodObject.AddComponent<Rigidbody2D>();
        body.mass = 0.1f;
        body.drag = 2f;
        body.angularDrag = 1f;
        foodObject.AddComponent<CircleCollider2D>().radius = radius;

        Consumable food = foodObject.AddComponent<Consumable>();
        Wire.Set(food, "nutritionValue", nutritionValue);
        Wire.Set(food, "energyValue", 5 * nutritionValue);
        Wire.Set(food, "destroyEffect", EffectAssets.foodEatenEffect);
        Wire.Set(food, "deinstantiateOnLevelEnd", true);
        AddGraphics(foodObject);
        return food;
    }

    // The grid that SpawnerManager adds to every area for dropped food: it spawns nothing, and returns what is
    // attached to it to the pool once the player is far (its chunk unloads).
    private static GridSpawner CreateDespawner()
    {
        GameObject despawnerObject = new GameObject("Despawner");
        GridSpawner spawner = despawnerObject.AddComponent<GridSpawner>();
        Wire.Set(spawner, "prefabs", new GameObject[0]);
        spawner.spawnerFunction = new SpawnerFunction();
        return spawner;
    }

    // The build panel puts these round the ghost of a movement zooid, to show which way it pushes.
    private static GameObject CreateUIArrow()
    {
        GameObject arrow = StartUI.CreateRect("UI Arrow", null, Vector2.zero, new Vector2(40f, 40f));
        StartUI.AddImage(arrow).raycastTarget = false;
        return arrow;
    }

    private static void SetGameParameters()
    {
        GameParameters parameters = GameAssets.gameParameters;
        parameters.foodPrefabSingle = foodSingle;
        parameters.foodPrefabTriple = foodTriple;
        parameters.rippleEffect = EffectAssets.rippleEffect;
        parameters.zooidDamagedEffect = EffectAssets.zooidDamagedEffect;
        parameters.zooidExplodeEffect = EffectAssets.zooidExplodeEffect;
        parameters.defaultZooidConnectionRendererPrefab = EffectAssets.zooidConnector;
        parameters.despawner = despawner;
        parameters.UIArrow = uiArrow;
    }
}
