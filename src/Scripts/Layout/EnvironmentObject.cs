/*
 * Pooled scenery that sinks away. The first Sink call detaches it: it becomes a dynamic trigger
 * rigidbody, with a body added if missing, and the despawn effect plays. Each call after that
 * advances progress by half the frame time, shrinks it toward 75% scale and fades its sprites to
 * clear. It is returned to the pool at full progress or once it leaves the view. OnDisable
 * restores body type, trigger flag, colors and progress for reuse.
 */
using UnityEngine;

public class EnvironmentObject : Poolable, ISinkable {
    [SerializeField]
    private SimpleEffect despawnEffect;

    private SpriteRenderer[] spriteRenderers;
    private Poolable otherPoolable;

    private Rigidbody2D rig;
    private bool hadRigidbody;
    private RigidbodyType2D originalBodyType;
    private new Collider2D collider;
    private bool previouslyTrigger;

    private bool detached = false;

    private Vector3 originalScale;

    private Color[] originalColors;

    private new ParticleSystem particleSystem;

    private void Awake()
    {
        // These colors are the baseline for both the fade and RestoreColor.
        spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        originalColors = new Color[spriteRenderers.Length];
        for(int i = 0, count = spriteRenderers.Length; i<count; ++i){
            originalColors[i] = spriteRenderers[i].color;
        }
        rig = GetComponent<Rigidbody2D>();
        hadRigidbody = rig != null;
        collider = GetComponent<Collider2D>();
        previouslyTrigger = collider.isTrigger;
        // This component derives from Poolable, so the lookup can return this component itself.
        otherPoolable = GetComponent<Poolable>();
        particleSystem = GetComponent<ParticleSystem>();
    }

    private void OnEnable()
    {
        if (particleSystem)
        {
            // Steps the particles briefly and pauses them; SetDetachedParameters plays them on
            // detach.
            particleSystem.Simulate(0.025f);
            particleSystem.Pause(true);
        }
        RestoreColor();
    }

    private void OnDisable()
    {
        RestoreParameters();
    }

    private float progress = 0.0f;
    // Sinking loading chunk
    public void Sink(float relativeDistanceFromSource)
    {
        if (!enabled) {
            return;
        }
        Detach();
        // At one call per frame, progress reaches 1 after 2 seconds. The fade uses progress
        // squared, so at progress 0.5 the sprites are only 25% toward clear.
        progress += Time.deltaTime * 0.5f;
        // originalScale is recorded by Detach on the first call, so shrinking starts from the
        // scale at sink time.
        transform.localScale = Vector3.Lerp(originalScale, originalScale * 0.75f, progress);
        if (progress >= 1 || !CameraFollow.Instance.PointVisible(transform.position, 0.5f))
        {
            otherPoolable.Deinstantiate();
        }
        for (int i = 0, count = spriteRenderers.Length; i < count; ++i)
        {
            SpriteRenderer sr = spriteRenderers[i];
            Color color = originalColors[i];
            color = Color.Lerp(color, Color.clear, progress * progress);
            sr.color = color;
        }
    }

    private void Detach()
    {
        if (detached)
            return;
        originalScale = transform.localScale;
        detached = true;
        SetDetachedParameters();
        if (despawnEffect != null)
        {
            despawnEffect.Create(transform.position, transform.lossyScale.x);
        }
    }

    private void SetDetachedParameters()
    {
        if (!enabled) {
            return;
        }
        if (!rig)
        {
            rig = gameObject.AddComponent<Rigidbody2D>();
            rig.useAutoMass = true;
            rig.drag = 20f;
            rig.angularDrag = 1f;
        }
        // Saves the prior body type for RestoreParameters. Making the collider a trigger stops the
        // sinking object from blocking others.
        originalBodyType = rig.bodyType;
        rig.bodyType = RigidbodyType2D.Dynamic;
        collider.isTrigger = true;
        if (particleSystem)
        {
            particleSystem.Play();
        }
    }

    private void RestoreParameters()
    {
        if (!detached)
            return;
		RestoreColor();
		rig.bodyType = originalBodyType;
        if (!hadRigidbody)
        {
            // A body added during detach is removed again; the next detach finds rig missing and
            // adds a fresh one.
            Destroy(rig);
        }
        collider.isTrigger = previouslyTrigger;
        detached = false;
        progress = 0.0f;
    }

    private void RestoreColor()
    {
        for (int i = 0, count = spriteRenderers.Length; i < count; ++i)
        {
            spriteRenderers[i].color = originalColors[i];
        }
    }
}
