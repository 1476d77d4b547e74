using UnityEngine;
using UnityEngine.PostProcessing;

// The head-selection prefabs (the entry, its demo siphonophore and backdrop, the takeover effect) and the player's
// faction. Made before any scene exists, so they are prefabs: outside every scene, never awake.
public static class SiphonophorePrefabs
{
    public static Faction playerFaction;
    public static PostProcessingProfile headSelectionProfile;
    public static EnvironmentSettings headSelectionEnvironment;
    public static Siphonophore demoSiphonophore;
    public static HeadSelectionEntry headSelectionEntry;
    public static FollowingEffect takeoverEffect;

    public static void Register()
    {
        // Under Resources like the other factions would be; GameSave counts the player's members.
        playerFaction = ScriptableObject.CreateInstance<Faction>();
        playerFaction.name = "Player";
        Resources.Register("Factions/Player", playerFaction);

        headSelectionProfile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        headSelectionProfile.name = "HeadSelectionProfile";

        headSelectionEnvironment = CreateHeadSelectionEnvironment();
        demoSiphonophore = CreateDemoSiphonophore();
        headSelectionEntry = CreateHeadSelectionEntry();

        // Plays round the demo head as the player takes it over, for as long as the fade to the game.
        takeoverEffect = EffectAssets.CreateFollowingEffect("Takeover Effect", 2.5f);
    }

    // Every siphonophore's own stats: full cost efficiency and cooldown speed (0 would divide by zero or freeze
    // skills), one regeneration point per nutrition point, no bonus to its zooids.
    public static SiphonophoreStats CreateStats()
    {
        SiphonophoreStats stats = new SiphonophoreStats();
        stats.zooidCostEfficiency.valueBase = 1f;
        stats.regenerationPerNutrition.valueBase = 1f;
        stats.cooldownSpeed.valueBase = 1f;
        stats.zooidStats = new ZooidStats();
        return stats;
    }

    // The water behind the heads whose breed names no native environment. No zone name: the menu shows no title.
    private static EnvironmentSettings CreateHeadSelectionEnvironment()
    {
        GameObject environmentObject = new GameObject("Head Selection Environment");
        EnvironmentSettings environment = environmentObject.AddComponent<EnvironmentSettings>();
        environment.postProcessingProfile = headSelectionProfile;
        environment.headPrefab = ZooidAssets.heads[ZooidInfo.ZooidBreed.Sea];
        Wire.Set(environment, "waterTint", new Color(0.1f, 0.3f, 0.5f));
        Wire.Set(environment, "particleTint", new Color(0.6f, 0.8f, 1f));
        Wire.Set(environment, "cookies", new Texture2D[0]);
        return environment;
    }

    // The breed demo: it grows on its own from the food that its entry keeps dropping near it. MainSiphonophore
    // comes after Siphonophore (its OnEnable reads the Deformable that Siphonophore.Awake adds).
    private static Siphonophore CreateDemoSiphonophore()
    {
        GameObject siphoObject = new GameObject("Demo Siphonophore");
        Siphonophore siphonophore = siphoObject.AddComponent<Siphonophore>();
        siphonophore.stats = CreateStats();
        Growth growth = siphoObject.AddComponent<Growth>();
        growth.allowProceduralGrowth = true;
        growth.growthInterval = 2f;
        siphoObject.AddComponent<MainSiphonophore>();
        return siphonophore;
    }

    private static HeadSelectionEntry CreateHeadSelectionEntry()
    {
        GameObject entryObject = new GameObject("Head Selection Entry");
        HeadSelectionEntry entry = entryObject.AddComponent<HeadSelectionEntry>();
        Wire.Set(entry, "defaultEnvironmentSettingPrefab", headSelectionEnvironment);
        Wire.Set(entry, "siphonophorePrefab", demoSiphonophore);
        return entry;
    }
}
