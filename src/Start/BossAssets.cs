using UnityEngine;

// The bosses without minions: the Bug breed's plant, the Sea breed's underwater boss and the Alien boss, with
// what their lairs hold. Each lair builder places its boss in the area scene being built and returns it.
public static class BossAssets
{
    public static void Register()
    {
    }

    public static Siphonophore BuildPlantLair()
    {
        return null;
    }

    public static Siphonophore BuildUnderwaterLair()
    {
        return null;
    }

    public static Siphonophore BuildAlienLair()
    {
        return null;
    }
}
