/*
 * Moves a small physics creature forward along its local right axis every physics step and makes
 * it wander with random torque. When a short cast ahead hits something, it turns to one fixed side
 * instead. It starts each enable with 1 health, so any damage stops all movement.
 */
using UnityEngine;

public class Critter : MonoBehaviour, IDamageable {
    private int health;
    private float movementForce = 150.0f;
    private float turnForce = 7.0f;
    private float avoidanceDirection;

    private Rigidbody2D rig;
    private new Collider2D collider;

    private ContactFilter2D castFilter;
    private RaycastHit2D[] castResults = new RaycastHit2D[1];

    private bool avoid = false;

    private void Awake()
    {
        rig = GetComponent<Rigidbody2D>();
        collider = GetComponent<Collider2D>();
        // Picked once per object, so every avoidance turn of this critter goes the same way, +1 or
        // -1.
        avoidanceDirection = Random.value > 0.5f ? 1 : -1;

        castFilter.useTriggers = false;
        GameParameters.Instance.rippleEffect.Create(transform, 0.75f, false);
    }

    private void OnEnable()
    {
        health = 1;
    }

    // IDamageable implementation
    public void Damage(int amount, Siphonophore damageSource)
    {
        health -= amount;
    }

    public Collider2D GetCollider()
    {
        return collider;
    }

    public Object GetOwner()
    {
        return null;
    }

    public bool IsAlive()
    {
        return health > 0;
    }

    #region Update Logic
    private void FixedUpdate()
    {
        if (health <= 0)
        {
            return;
        }
        rig.AddRelativeForce(Vector2.right * Time.deltaTime * movementForce);
        // Casts the collider 3 units along transform.right. One result slot is enough to know
        // whether anything is ahead. Triggers are excluded by the filter set in Awake.
        avoid = collider.Cast(transform.right, castFilter, castResults, 3) > 0;
        // With nothing ahead, the torque factor lies between -0.5 and 0.5 for a random wander;
        // with an obstacle it is a full ±1 turn.
        float dir = avoid ? avoidanceDirection : Random.value - 0.5f;
        rig.AddTorque(dir * turnForce * Time.deltaTime);
    }
    #endregion
}
