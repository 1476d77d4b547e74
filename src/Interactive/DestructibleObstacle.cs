/*
 * Breakable obstacle whose health drops through Damage, which collisions and Sink also call. Each
 * hit updates a shader dissolve value from the remaining health and plays an effect scaled by the
 * hit size. At zero health it drops food or a random powerup, plays the destroyed effect and
 * destroys itself.
 */
using System;
using UnityEngine;

public class DestructibleObstacle : MonoBehaviour, IDamageable, ISinkable {
    [SerializeField]
    private int maxHealth = 10;
    [SerializeField]
    private SimpleEffect damagedEffect;
    [SerializeField]
    private SimpleEffect destroyedEffect;
    [SerializeField]
    private AnimationCurve damageDissolve;

    [SerializeField]
    private bool collisionsDamage;

    [SerializeField]
    [FloatMinMaxSlider(0, 10, true)]
    private FloatMinMax foodDrop;
    [SerializeField]
    private Consumable[] powerupDrop;

    private int health;

    SpriteRenderer spriteRenderer;
    MaterialPropertyBlock propertyBlock;
    Collider2D collider;

    /// <summary>
    /// Fraction of health left; for example, 4 of 10 gives 0.4. Health is not clamped, so an
    /// overkill hit passes a value below 0 to damageDissolve.
    /// </summary>
    private float RelativeHealth {
        get {
            return (float)health/(float)maxHealth;
        }
    }

    private void Awake() {
        health = maxHealth;
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        propertyBlock = new MaterialPropertyBlock();
        collider = GetComponent<Collider2D>();
        // Adds a random 0 to 63 to the sorting order, so overlapping obstacles draw in varied
        // order.
        spriteRenderer.sortingOrder += UnityEngine.Random.Range(0, 64);
        // Runs at full health, so the sprite starts with the curve's value at 1.
        UpdateDissolve();
    }

    private void OnEnable() {
        spriteRenderer.GetPropertyBlock(propertyBlock);
        // Passes the world scale to the shader on each enable, using the property block created in
        // Awake.
        propertyBlock.SetVector("_ObjectScale", transform.lossyScale);
        spriteRenderer.SetPropertyBlock(propertyBlock);
    }

    public void Damage(int amount, Siphonophore damageSource = null) {
        // A destroyed obstacle ignores further hits, so drops and the destroyed effect happen only
        // once.
        if (health <= 0) {
            return;
        }
        health -= amount;
        UpdateDissolve();
        SimpleEffect effect = damagedEffect;
        // The damaged effect grows with hit size: with maxHealth 10, a hit of 5 gives 1.5 times
        // the x scale, and hits of 10 or more cap at 2 times.
        float scale = transform.lossyScale.x * (1 + Mathf.Clamp01((float)amount/maxHealth));
        if (health <= 0) {
            effect = destroyedEffect;
            scale = transform.lossyScale.x;
            SpawnDrops();
            // Destroy takes effect at the end of the frame, so effect.Create below still reads
            // this transform's position.
            Destroy(gameObject);
        }
        effect.Create(transform.position, scale);
    }

    private void SpawnDrops() {
        //food
        int foodSpawnCount = Mathf.RoundToInt(foodDrop.Lerp(UnityEngine.Random.value));
        Consumable foodPrefab = GameParameters.Instance.foodPrefabSingle;
        for (int i = 0; i < foodSpawnCount; i++) {
            // The same random value offsets x and y, so each pellet lands up to 0.25 along the
            // diagonal. Each pellet is registered with SpawnerManager for despawning.
            SpawnerManager.AttachObjectForDespawn(foodPrefab.Create((Vector3)((Vector2)transform.position + (Vector2.one * (UnityEngine.Random.value - 0.5f))/2), Quaternion.identity).gameObject, true);
        }
        // A powerup drops only when the food roll came out zero.
        if(foodSpawnCount == 0 && powerupDrop.Length > 0) {
            powerupDrop[UnityEngine.Random.Range(0, powerupDrop.Length)].Create(transform.position, Quaternion.identity);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        if (!collisionsDamage) {
            return;
        }
        //if there is a rigidbody, use its mass. Otherwise assume it's equal to 1
        float mass = collision.rigidbody != null ? collision.rigidbody.mass : 1;
        // Speed times mass; for example, speed 4 with no rigidbody gives 4, which is above 3, so
        // Damage(1). Any impact over the threshold deals exactly 1.
        float impactKineticPower = collision.relativeVelocity.magnitude * mass; 
        if (impactKineticPower > 3) {
            Damage(1);
        }
    }

    private void UpdateDissolve() {
        spriteRenderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetFloat("_DissolveAmount", 1 - damageDissolve.Evaluate(RelativeHealth));
        spriteRenderer.SetPropertyBlock(propertyBlock);
    }

    public Collider2D GetCollider() {
        return collider;
    }

    public UnityEngine.Object GetOwner() {
        return null;
    }

    public bool IsAlive() {
        return health > 0;
    }

    public void Sink(float distanceFromSource) {
        // Health never exceeds maxHealth, so sinking always destroys a live obstacle.
        Damage(maxHealth);
    }
}
