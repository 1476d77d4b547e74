using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class SimpleEffect : Poolable {
    [SerializeField]
    private ParticleSystem particleSystem;
    public float duration;
    [SerializeField]
    private bool createOffscreen = false;

    // Helper for creating effects.
    // This encapsulates some repetitive logic that was happening everywhere
    // Creates a SimpleEffect at a given position with the specific effectPrefab
    // The effect will deinstantiate itself after its duration.
    //================================================================================
    public void Create(Vector3 position, float scale = 1) {
        Create(position, Random.value * 360, scale);
    }

    public void Create(Vector3 position, float angle, float scale = 1) {
        // Points more than 0.1 outside the view are skipped unless createOffscreen is set.
        if (!createOffscreen && !CameraFollow.Instance.PointVisible(position, 0.1f)) {
            return;
        }
        SimpleEffect effect = (SimpleEffect)GetInstanceFromPool(position);

        // Scale is relative to the prefab's own scale and overrides the scale the pool restored.
        effect.transform.localScale = transform.localScale * scale;
        effect.transform.rotation = Math2D.AngleToRotation(angle);
        // A zero duration falls back to the particle system's duration, cached on the prefab for
        // later calls.
        if (duration == 0) {
            duration = particleSystem.duration;
        }
        // Invoked on the instance, so the instance returns itself to the pool.
        effect.Invoke(nameof(Deinstantiate), duration);
    }
}
