/*
 * After each enable, a circle grows from zero to range over 1/speed seconds. Each physics step it
 * deals 1 damage to dead Zooids inside it, reading at most 32 colliders per step.
 */
using UnityEngine;

public class DeadZooidSweeper : MonoBehaviour
{
    public float range;
    public float speed;

    private float enableTime = float.MaxValue;
    private Collider2D[] colliders = new Collider2D[32];
    private bool sweepDone = false;

    private void OnEnable()
    {
        enableTime = Time.time;
        sweepDone = false;
    }

    private void FixedUpdate()
    {
        if (sweepDone) return;

        // Example: speed 2 gives timer 0.5 and half the range after 0.25 s, reaching 1 at 0.5 s.
        float timer = Mathf.Clamp01((Time.time - enableTime) * speed);
        
        // The step that reaches 1 still sweeps at full range; after that, nothing runs until the
        // component is enabled again.
        sweepDone = timer == 1;

        float radius = range * timer;
        int count = Physics2D.OverlapCircleNonAlloc(transform.position, radius, colliders, GameLayers.ZooidLayerMask);

        for (int i = 0; i < count; i++)
        {
            Zooid zooid = colliders[i].GetComponent<Zooid>();
            if (!zooid) continue;
            if (zooid.Alive) continue;
            zooid.Damage(1, null);
        }
    }
}
