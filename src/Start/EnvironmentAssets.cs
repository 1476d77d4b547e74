using UnityEngine;

// The scenery and life that the area scenes' spawners place: rocks, spikes, breakable obstacles, critters and
// the deep rocks behind. Made before any scene exists, so they are prefabs. Rocks and spikes are sinkable
// scenery (EnvironmentObject) and pooled; obstacles and critters are made and destroyed.
public static class EnvironmentAssets
{
    public static GameObject rock;
    public static GameObject spike;
    public static GameObject spikeBall;
    public static GameObject obstacle;
    public static GameObject capsule;
    public static GameObject critter;
    public static GameObject deepRock;
    public static SimpleEffect sinkEffect;

    public static void Register()
    {
        sinkEffect = EffectAssets.CreateSimpleEffect("Scenery Sink Effect", 1f);
        rock = CreateRock();
        FollowingEffect cutEffect = EffectAssets.CreateFollowingEffect("Spike Cut Effect", 0.5f);
        SimpleEffect chipEffect = EffectAssets.CreateSimpleEffect("Spike Chip Effect", 0.5f);
        spike = CreateSpike("Spike", 0.5f, 1f, cutEffect, chipEffect);
        // A bigger spike that slowly turns round.
        spikeBall = CreateSpike("Spike Ball", 0.7f, 1f, cutEffect, chipEffect);
        spikeBall.AddComponent<Rotate>().degreesPerSecond = 40f;
        obstacle = CreateObstacle("Destructible Obstacle", new FloatMinMax(2f, 4f), new Consumable[0]);
        // The same shell holding a powerup instead of food.
        capsule = CreateObstacle("Powerup Capsule", new FloatMinMax(0f, 0f), new Consumable[] { EnemyAssets.powerupPickup });
        critter = CreateCritter();
        deepRock = CreateDeepRock();
    }

    private static GameObject AddGraphics(GameObject owner)
    {
        GameObject graphics = new GameObject("Graphics");
        graphics.transform.SetParent(owner.transform, false);
        graphics.AddComponent<SpriteRenderer>().sprite = StartUI.blankSprite;
        return graphics;
    }

    // A static obstacle on the default layer (growth and the spawners' overlap checks see it); its circle
    // collider gives the spawner its size. Rock sorts and scales the SpriteRenderer on its own object; it is
    // the first Poolable, the one the spawner pools and EnvironmentObject sinks.
    private static GameObject CreateRock()
    {
        GameObject rockObject = new GameObject("Rock");
        rockObject.AddComponent<CircleCollider2D>().radius = 1f;
        rockObject.AddComponent<SpriteRenderer>().sprite = StartUI.blankSprite;
        rockObject.AddComponent<Rock>();
        Wire.Set(rockObject.AddComponent<EnvironmentObject>(), "despawnEffect", sinkEffect);
        return rockObject;
    }

    // A static spike on the spike layer: anything alive that touches it takes 2 × spikeDamage, 4 × above
    // 8 units a second, with a cut effect on it for each point; other bodies chip it.
    private static GameObject CreateSpike(string name, float radius, float damage, FollowingEffect cutEffect, SimpleEffect chipEffect)
    {
        GameObject spikeObject = new GameObject(name);
        spikeObject.layer = GameLayers.SpikeLayer;
        spikeObject.AddComponent<CircleCollider2D>().radius = radius;
        AddGraphics(spikeObject);
        EnvironmentSpike environmentSpike = spikeObject.AddComponent<EnvironmentSpike>();
        environmentSpike.spikeDamage = damage;
        Wire.Set(environmentSpike, "cutEffectPrefab", cutEffect);
        Wire.Set(environmentSpike, "chipEffectPrefab", chipEffect);
        Wire.Set(spikeObject.AddComponent<EnvironmentObject>(), "despawnEffect", sinkEffect);
        return spikeObject;
    }

    // A shell on the destructible layer (claws and leeches reach it). The starting breeds have no weapon, so
    // ramming it breaks it too: 3 knocks faster than 3 units a second, each dissolving it further; then it
    // bursts into its food (or its powerup) with a small shake and a crack.
    private static GameObject CreateObstacle(string name, FloatMinMax foodDrop, Consumable[] powerupDrop)
    {
        GameObject obstacleObject = new GameObject(name);
        obstacleObject.layer = GameLayers.DestructibleContainerLayer;
        obstacleObject.AddComponent<CircleCollider2D>().radius = 0.8f;
        AddGraphics(obstacleObject);

        SimpleEffect destroyedEffect = EffectAssets.CreateSimpleEffect("Obstacle Destroyed Effect", 1f);
        ScreenShakeOnEnable shake = destroyedEffect.gameObject.AddComponent<ScreenShakeOnEnable>();
        shake.duration = 0.2f;
        shake.force = 0.15f;
        AudioSource crack = destroyedEffect.gameObject.AddComponent<AudioSource>();
        crack.playOnAwake = false;
        crack.clip = new AudioClip();
        crack.clip.name = "Obstacle Crack";
        crack.clip.length = 0.5f;
        AudioPlayer player = destroyedEffect.gameObject.AddComponent<AudioPlayer>();
        player.pitchMin = 0.9f;
        player.pitchMax = 1.1f;

        DestructibleObstacle destructible = obstacleObject.AddComponent<DestructibleObstacle>();
        Wire.Set(destructible, "maxHealth", 3);
        Wire.Set(destructible, "collisionsDamage", true);
        Wire.Set(destructible, "damagedEffect", EffectAssets.CreateSimpleEffect("Obstacle Damaged Effect", 0.5f));
        Wire.Set(destructible, "destroyedEffect", destroyedEffect);
        Wire.Set(destructible, "damageDissolve", new AnimationCurve(new Keyframe(0f, 0.2f), new Keyframe(1f, 1f)));
        Wire.Set(destructible, "foodDrop", foodDrop);
        Wire.Set(destructible, "powerupDrop", powerupDrop);
        return obstacleObject;
    }

    // A small fish: swims forward, turns away from what lies 3 units ahead, and stops once hit (1 health).
    private static GameObject CreateCritter()
    {
        GameObject critterObject = new GameObject("Critter");
        Rigidbody2D body = critterObject.AddComponent<Rigidbody2D>();
        body.gravityScale = 0f;
        body.mass = 0.25f;
        body.drag = 6f;
        body.angularDrag = 0.5f;
        critterObject.AddComponent<CircleCollider2D>().radius = 0.25f;
        AddGraphics(critterObject);
        critterObject.AddComponent<Critter>();
        return critterObject;
    }

    // Far below the colony: DeepRock gives it a depth, parallax and tint against the main camera.
    private static GameObject CreateDeepRock()
    {
        GameObject deepRockObject = new GameObject("Deep Rock");
        deepRockObject.AddComponent<SpriteRenderer>().sprite = StartUI.blankSprite;
        deepRockObject.AddComponent<DeepRock>();
        return deepRockObject;
    }
}
