using UnityEngine;

// Whirlpool the main siphonophore dives into to reach the next area
public class WhirlpoolTeleport : InteractiveArea {
    private static int whirlpoolsEntered;

    public static bool TeleportReady {
        get { return whirlpoolsEntered > 0 && MainSiphonophore.Instance != null; }
    }

    protected override void OnActivated() {
        whirlpoolsEntered++;
    }

    protected override void OnDeactivated() {
        whirlpoolsEntered--;
    }

    protected override void OnStay() {
        WhirlpoolTeleportUI.Instance.PingAutoTeleport();
    }
}
