using UnityEngine;

// The bosses with minions: the patchwork Frankenstein boss and the Bone boss, with what their lairs hold. Each
// lair builder places its boss in the area scene being built and returns it.
public static class MinionBossAssets
{
    public static void Register()
    {
    }

    public static Siphonophore BuildFrankensteinLair()
    {
        return null;
    }

    public static Siphonophore BuildBoneLair()
    {
        return null;
    }
}
