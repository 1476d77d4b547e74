/*
 * Pooled bullet that steers toward a fixed speed with drifting noise, dissolves over its lifetime,
 * and damages what it passes through. Create takes an instance from the pool, and Initialize
 * resets all per-shot state because instances are reused. FixedUpdate applies forces and despawns
 * the bullet when its lifetime ends. OnTriggerEnter2D damages targets not owned by the shooter and
 * spends one point of the bullet's own health per hit, so startingHealth counts how many targets
 * it can pierce. Die returns the bullet to the pool and removes its ripple effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class Projectile : Poolable, IDamageable
{
    [SerializeField]
    private float speed = 1;

    [SerializeField]
    private float lifetime = 4;

    [SerializeField]
    private float steeringForce = 25;

    [SerializeField]
    private float noiseForce = 10;

    [SerializeField]
    private int startingHealth = 1;

    [SerializeField]
    private FollowingEffect hitEffect = default;

    [SerializeField]
    private SimpleEffect chipEffect = default;

    [SerializeField]
    private AnimationCurve dissolvePerLifetime = default;

    [SerializeField]
    private float impactForcePerVelocity = default;

    /// <summary>
    /// Remembers what was hit during this flight, so a target that overlaps again is not damaged
    /// twice; Initialize clears it.
    /// </summary>
    private HashSet<IDamageable> damagedTargets = new HashSet<IDamageable>();

    private int damage;
    private float timeOfDespawn;

    private int health;
    private Rigidbody2D rig;
    private Siphonophore owner;
    private SpriteRenderer spriteRenderer;
    private MaterialPropertyBlock materialPropertyBlock;
    private FollowingEffect ripplesEffectInstance;

    private Collider2D coll;

    private Vector3 baseScale;
    /// <summary>
    /// Random offset into Perlin noise space so that each projectile wanders differently.
    /// </summary>
    private Vector2 seed;

    private void Awake()
    {
        rig = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        materialPropertyBlock = new MaterialPropertyBlock();
        coll = GetComponent<Collider2D>();
        baseScale = spriteRenderer.transform.localScale;
    }
    public Projectile Create(Vector3 position, float angle, Vector2 velocityBonus, Siphonophore creator, int damage)
    {
        var projectile = GetInstanceFromPool(position) as Projectile;

        projectile.Initialize(position, angle, velocityBonus, creator, damage);

        return projectile;
    }

    private void Initialize(Vector3 position, float angle, Vector2 velocityBonus, Siphonophore creator, int damage)
    {
        transform.eulerAngles = new Vector3(0, 0, angle);
        owner = creator;
        this.damage = damage;
        // Launch velocity adds velocityBonus to the base speed along the firing angle.
        rig.velocity = transform.right * speed + (Vector3)velocityBonus;
        timeOfDespawn = Time.time + lifetime;
        ripplesEffectInstance = GameParameters.Instance.rippleEffect.Create(transform, 0.5f, false);
        seed = Random.insideUnitCircle * 100;
        health = startingHealth;
        damagedTargets.Clear();
    }

    private void FixedUpdate()
    {
        Vector2 localVelocity = rig.velocity;
        float localSpeed = localVelocity.magnitude;
        // This is positive when the bullet is slower than speed, so the steering force pushes
        // forward; a negative value pushes back. For example, speed 1 and a current speed of 0.6
        // give 0.4 × 25 = 10 along the direction of travel.
        float speedDiff = speed - localSpeed;
        Vector2 localForward = localVelocity / localSpeed;

        // adding force at distanced points makes a natural following turning motion
        Vector2 steeringPoint = rig.GetRelativeVector(speedDiff > 0 ? Vector2.right : Vector2.left) * 10 + rig.position;
        // This runs from 0 at spawn to 1 at despawn; with lifetime 4 and one second left it is 1 -
        // 1/4 = 0.75.
        float normalizedLifetime = 1 - (timeOfDespawn - Time.time) / lifetime;

        Vector2 steeringForce = localForward * speedDiff * this.steeringForce;
        // Perlin noise sampled along time is mapped to an angle from 0 to 360, giving a push
        // direction that turns slowly.
        Vector2 noise = Math2D.AngleToVector(Mathf.PerlinNoise(seed.x + Time.time * 1, seed.y) * 360) * noiseForce;

        rig.AddForceAtPosition(steeringForce * Time.deltaTime, steeringPoint);
        rig.AddForce(noise * Time.deltaTime);

        UpdateGraphics(normalizedLifetime);

        if (normalizedLifetime >= 1)
            Die();

    }

    private void UpdateGraphics(float normalizedLifetime)
    {
        // update dissolve
        float dissolveAmount = dissolvePerLifetime.Evaluate(normalizedLifetime);
        // The current block is read first so that other properties already set on the renderer are
        // kept.
        spriteRenderer.GetPropertyBlock(materialPropertyBlock);
        materialPropertyBlock.SetFloat("_DissolveAmount", dissolveAmount);
        spriteRenderer.SetPropertyBlock(materialPropertyBlock);
        // The sprite shrinks as it dissolves and reaches zero scale at full dissolve.
        spriteRenderer.transform.localScale = baseScale * (1 - dissolveAmount);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (Physics2D.GetIgnoreLayerCollision(gameObject.layer, collision.gameObject.layer))
            return;

        if (collision.gameObject.layer == GameLayers.IgnoreRaycastLayer)
            return;

        bool hitSomethingImportant = false;

        var maybeIDamageable = collision.GetComponent<IDamageable>();
        if(maybeIDamageable != null)
        {
            if(!maybeIDamageable.IsAlive())
                return;

            if (maybeIDamageable.GetOwner() == owner)
                return;

            if (damagedTargets.Contains(maybeIDamageable))
                return;

            damagedTargets.Add(maybeIDamageable);

            maybeIDamageable.Damage(damage, owner);

            hitEffect.Create(maybeIDamageable.GetCollider().transform, 1f, true);

            hitSomethingImportant = true;
            // Passing owner as the source means this self-damage never spawns the chip effect when
            // it finishes the projectile.
            Damage(1, owner);
        }

        if (collision.gameObject.layer == GameLayers.FoodLayer)
            // arms, ignore
            return;

        // Only colliders outside the food layer reach this point; the struck body is knocked along
        // the projectile's velocity.
        if(impactForcePerVelocity > 0 && collision.attachedRigidbody)
            collision.attachedRigidbody.AddForce(rig.velocity * impactForcePerVelocity);

        // Anything that was not a valid damageable target stops the projectile with a chip effect.
        if (!hitSomethingImportant)
        {
            chipEffect.Create(transform.position, 1f);
            Die();
        }
    }

    private void Die()
    {
        Deinstantiate();
        ripplesEffectInstance.Remove();
    }

    public Collider2D GetCollider()
    {
        return coll;
    }

    public Object GetOwner()
    {
        return owner;
    }

    public void Damage(int amount, Siphonophore damageSource = null)
    {
        // Zero or negative amounts leave health unchanged.
        if(amount > 0 )
        {
            health -= amount;
            if(!IsAlive())
            {
                if (damageSource != owner)
                {
                    chipEffect.Create(transform.position, 1f);
                }
                Die();
            }
        }
    }

    public bool IsAlive()
    {
        return health > 0;
    }


}
