/*
 * Drives the whirlpool dive prompt, whose children are shown only while a teleport is ready, no
 * level transition is running and build mode is off. Holding Confirm, or charging, fills a
 * progress value that also decays over time. When that value reaches 1 while ready, the game goes
 * to the next level and onWhirlpoolEnter fires.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class WhirlpoolTeleportUI : MonoBehaviour {
    public static WhirlpoolTeleportUI Instance { get; private set; }
    public static event Action onWhirlpoolEnter;

    bool chargingTeleport;

    bool previousTeleportReady;

    float progressToAutoTeleport;

    public Image diveProgressImage;

    private void Awake() {
        Instance = this;
        ToggleUI(previousTeleportReady);
    }

    private void LateUpdate() {
        bool teleportReady = WhirlpoolTeleport.TeleportReady && !GameplaySceneLoader.Instance.InLevelTransition && !BuildUITransition.InBuildMode;

        // The children are toggled only when readiness changes, not every frame.
        if (previousTeleportReady != teleportReady) {
            ToggleUI(teleportReady);
            previousTeleportReady = teleportReady;
        }

        if (teleportReady) {
            if (InputManager.GetKey(GameKey.Confirm) || chargingTeleport) {
                PingAutoTeleport(2);
            }
        }

        if (progressToAutoTeleport >= 1) {
            if (teleportReady) {
                Teleport();
            }
        }
        // Holding Confirm adds 2 per second and decay removes 0.5, for a net 1.5 per second, so
        // the dive triggers after about two thirds of a second.
        progressToAutoTeleport -= Time.deltaTime * 0.5f;
        progressToAutoTeleport = Mathf.Max(progressToAutoTeleport, 0);
        diveProgressImage.fillAmount = progressToAutoTeleport;
    }

    void ToggleUI(bool teleportReady) {
        foreach (Transform child in transform) {
            child.gameObject.SetActive(teleportReady);
        }
        if (!teleportReady) {
            chargingTeleport = false;
        }
    }

    public void Teleport() {
        progressToAutoTeleport = 0;
        if (GameplaySceneLoader.Instance.InLevelTransition) {
            return;
        }

        GameplaySceneLoader.Instance.GoToNextLevel();
        if (onWhirlpoolEnter != null) {
            onWhirlpoolEnter();
        }
        ToggleUI(false);
    }

    public void PingAutoTeleport(float multiplier = 1) {
        if (GameplaySceneLoader.Instance.InLevelTransition) {
            return;
        }
        progressToAutoTeleport += Time.deltaTime * multiplier;
        // Shake strength grows with progress and reaches about 0.1 at the dive point.
        CameraFollow.Instance.ScreenShake(0.1f, progressToAutoTeleport / 10);
    }

    public void StartChargingTeleport() {
        chargingTeleport = true;
    }

    public void StopChargingTeleport() {
        chargingTeleport = false;
    }
}
