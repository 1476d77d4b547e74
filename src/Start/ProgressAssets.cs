using UnityEngine;
using UnityEngine.UI;

// The end of an area and the dive to the next one: the whirlpool and the grid that scatters whirlpools round the
// player at full progress (prefabs, made before any scene exists, for GameParameters), each area's
// ProgressManager, and Main's level-end effect and dive prompt.
public static class ProgressAssets
{
    public static WhirlpoolTeleport whirlpool;
    public static GridSpawner denseWhirlpoolSpawner;

    public static void Register()
    {
        whirlpool = CreateWhirlpool();
        denseWhirlpoolSpawner = CreateDenseWhirlpoolSpawner();
        GameAssets.gameParameters.denseWhirlpoolSpawner = denseWhirlpoolSpawner;
        GameAssets.gameParameters.whirlpoolPoolable = whirlpool.GetComponent<Poolable>();
    }

    // A slowly turning swirl: a trigger on Ignore Raycast (shots, the spawners' overlap checks and the enemy
    // spawner's free-space checks pass it by). While the player's centre is inside it, the dive prompt shows and
    // the dive charges by itself (in about 2 s; holding Return, faster). Pooled, and back in its pool when the
    // area ends.
    private static WhirlpoolTeleport CreateWhirlpool()
    {
        GameObject whirlpoolObject = new GameObject("Whirlpool");
        whirlpoolObject.layer = GameLayers.IgnoreRaycastLayer;
        CircleCollider2D trigger = whirlpoolObject.AddComponent<CircleCollider2D>();
        trigger.radius = 1.5f;
        trigger.isTrigger = true;
        GameObject graphics = new GameObject("Graphics");
        graphics.layer = whirlpoolObject.layer;
        graphics.transform.SetParent(whirlpoolObject.transform, false);
        graphics.transform.localScale = new Vector3(3f, 3f, 1f);
        SpriteRenderer swirl = graphics.AddComponent<SpriteRenderer>();
        swirl.sprite = StartUI.blankSprite;
        swirl.color = new Color(0.6f, 0.9f, 1f, 0.6f);
        swirl.sortingOrder = -50;
        whirlpoolObject.AddComponent<Rotate>().degreesPerSecond = -120f;
        Wire.Set(whirlpoolObject.AddComponent<Poolable>(), "deinstantiateOnLevelEnd", true);
        return whirlpoolObject.AddComponent<WhirlpoolTeleport>();
    }

    // SpawnerManager instantiates it at full progress: a cell of 5 units where the noise is high gets a
    // whirlpool, in chunks of 20 within 30 of the player, loaded as the player swims on (it never stops). None
    // overlaps a rock, food or a colony (the player included), so none opens right under the player.
    private static GridSpawner CreateDenseWhirlpoolSpawner()
    {
        GameObject spawnerObject = new GameObject("Dense Whirlpool Spawner");
        GridSpawner spawner = spawnerObject.AddComponent<GridSpawner>();
        Wire.Set(spawner, "prefabs", new GameObject[] { whirlpool.gameObject });
        Wire.Set(spawner, "approximateChunkSize", 20f);
        Wire.Set(spawner, "loadedChunkRadius", 30);
        Wire.Set(spawner, "objectDensity", 0.2f);
        Wire.Set(spawner, "skipSpawnIfOverlapping", true);
        Wire.Set(spawner, "overlapCheckScaleMultiplier", 1f);
        spawner.spawnerFunction = new SpawnerFunction();
        spawner.spawnerFunction.passRange = new FloatMinMax(0.35f, 1f);
        spawner.spawnerFunction.noiseFrequency = 0.2f;
        return spawner;
    }

    // An area's progress towards the dive, out of 100, is the best of: 2 a point of nutrition eaten (50), 2.5 a
    // point of wealth gained (40: the colony's worth in grown zooids and nutrition, which only eating raises, so a
    // colony that keeps what it eats gets there first), 20 a colony killed (5 kills) and 0.5 a second (200 s, the
    // slowest way). A colony that eats and grows steadily gets there in one to three minutes.
    public static ProgressManager CreateProgressManager()
    {
        ProgressManager progressManager = new GameObject("Progress Manager").AddComponent<ProgressManager>();
        Wire.Set(progressManager, "progressPerNutrition", 2f);
        Wire.Set(progressManager, "progressPerWealthGained", 2.5f);
        Wire.Set(progressManager, "progressPerKill", 20f);
        Wire.Set(progressManager, "progressPerTime", 0.5f);
        Wire.Set(progressManager, "gameplayProgressUntilNextLevel", 100);
        return progressManager;
    }

    // In Main, which outlasts the areas, so that it hears each area's ProgressManager (their events are static):
    // a chime and a small shake as progress grows, then "Finish Them" at full progress and "Area Clear" once the
    // area is empty, each with the level-end sound and a shake, on the centre text.
    public static LevelEndEffect CreateLevelEndEffect()
    {
        GameObject effectObject = new GameObject("Level End Effect");
        LevelEndEffect effect = effectObject.AddComponent<LevelEndEffect>();
        Wire.Set(effect, "progressMadeAudio", CreateSound(effectObject.transform, "Progress Made", 0.5f));
        Wire.Set(effect, "levelEndAudio", CreateSound(effectObject.transform, "Level End", 2f));
        return effect;
    }

    // Low in the middle of the screen, on its own canvas: WhirlpoolTeleportUI shows its children while the player
    // is in a whirlpool (out of build mode and scene changes), "Hold Return to dive" over a bar that fills as the
    // dive charges.
    public static WhirlpoolTeleportUI CreateDiveUI()
    {
        GameObject canvas = StartUI.CreateScaledCanvas("Dive Canvas");
        GameObject prompt = StartUI.CreateRect("Dive Prompt", canvas.transform, new Vector2(960f, 300f), new Vector2(600f, 120f));
        StartUI.CreateText("Dive Text", prompt.transform, "Hold Return to dive", new Vector2(0f, 30f), new Vector2(600f, 50f));
        GameObject bar = StartUI.CreateRect("Dive Bar", prompt.transform, new Vector2(0f, -30f), new Vector2(400f, 24f));
        Image background = StartUI.AddImage(bar);
        background.color = new Color(0f, 0f, 0f, 0.5f);
        background.raycastTarget = false;
        Image fill = StartUI.AddImage(StartUI.CreateRect("Dive Progress", bar.transform, Vector2.zero, new Vector2(400f, 24f)));
        fill.type = Image.Type.Filled;
        fill.fillAmount = 0f;
        fill.color = new Color(0.6f, 0.9f, 1f);
        fill.raycastTarget = false;

        WhirlpoolTeleportUI diveUI = prompt.AddComponent<WhirlpoolTeleportUI>();
        diveUI.diveProgressImage = fill;
        return diveUI;
    }

    private static AudioSource CreateSound(Transform parent, string name, float length)
    {
        GameObject soundObject = new GameObject(name);
        soundObject.transform.SetParent(parent, false);
        AudioSource source = soundObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = new AudioClip();
        source.clip.name = name;
        source.clip.length = length;
        return source;
    }
}
