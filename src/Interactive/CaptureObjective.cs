/*
 * Fills a progress bar while the player is inside the area and drains it at the same rate while
 * the player is outside. Once captured, it stops updating. While occupied and not yet captured, it
 * spawns one enemy two units to its left at most once per second.
 */
using UnityEngine;

public class CaptureObjective : InteractiveArea {
    [SerializeField]
    private float targetCaptureTime = 10.0f;

    [SerializeField]
    private GameObject enemyPrefab;

    private float lastSpawnTime;

    private float progress = 0.0f;
    private bool captured = false;

    private BarUI barUI;

    protected override void Start() {
        base.Start();
        barUI = GetComponent<BarUI>();
    }

    protected override void Update() {
        base.Update();
        if (!captured) {
            UpdateCaptureStatus();
            barUI.SetBarCompletion(progress / targetCaptureTime);
            if (IsActivated() && lastSpawnTime < Time.time - 1.0f)
            {
                lastSpawnTime = Time.time;
                Instantiate(enemyPrefab, transform.position + (Vector3)Vector2.left * 2.0f, Quaternion.identity);
            }
        }
    }

    private void UpdateCaptureStatus() {
        // Clamping runs after the check, so progress must exceed the target before capture
        // latches: with a target of 10, progress sits at 10.0 and one more occupied frame captures
        // it.
        progress += IsActivated() ? Time.deltaTime : -Time.deltaTime;
        if(progress > targetCaptureTime) {
            captured = true;
        }
        progress = Mathf.Clamp(progress, 0, targetCaptureTime);
    }

}
