/*
 * Skill that throws a segment forward on its RelativeJoint2D, latches it with a FixedJoint2D onto
 * what it first touches, damages enemy damageables, then reels it back. ActivateSkill starts
 * SkillCoroutine, which sets abilityOn. FixedUpdate polls the segment's contacts against solid
 * layers, and ProcessCollision consumes abilityOn on the first contact to enable the hook joint.
 * The coroutine then eases the relative joint during retraction and finally restores its limits
 * and frees the hook. While enabled, a pooled connector graphic links this zooid to the segment.
 */
using UnityEngine;
using System.Collections;

public class GrapplingHook : ZooidComponent, ISkillProvider
{
    const float damageInterval = 6;

    const float abilityDamageCooldown = 0.5f;

    const float skillDuration = 0.5f;
    const float retractDuration = 0.5f;
    const float hookThrowForce = 600;

    [SerializeField]
    private Skill skill;

    [SerializeField]
    private RelativeJoint2D skillJoint;

    [SerializeField]
    private FollowingEffect spikeAbilityEffect;

    [SerializeField]
    private FollowingEffect cutEffectPrefab;

    [SerializeField]
    private SimpleEffect chipEffectPrefab;

    [SerializeField]
    GraphicsConnector backgroundConnectorPrefab;
    GraphicsConnector backgroundConnector;

    bool abilityOn = false;

    float lastContactTime = float.MinValue;

    Vector2 originalJointOffset;
    float originalJointForce;
    float originalJointTorque;

    Collider2D damageCollider;
    Rigidbody2D damageRigidbody;

    FixedJoint2D hookJoint;
    float lastChiptime = float.MinValue;

    /// <summary>
    /// Fixed buffer, so GetContacts fills at most four contacts per physics step without
    /// allocating.
    /// </summary>
    ContactPoint2D[] contacts = new ContactPoint2D[4];

    ContactFilter2D contactFilter;

    private void Awake()
    {
        // The joint limits are saved so the coroutine can zero them for the throw and restore them
        // afterwards.
        originalJointOffset = skillJoint.linearOffset;
        originalJointForce = skillJoint.maxForce;
        originalJointTorque = skillJoint.maxTorque;
        damageCollider = skillJoint.GetComponent<Collider2D>();
        damageRigidbody = damageCollider.attachedRigidbody;
        // Added at runtime on the segment and kept disabled until a contact latches it;
        // auto-configuring the anchor holds both bodies at their relative pose at that moment.
        hookJoint = skillJoint.gameObject.AddComponent<FixedJoint2D>();
        hookJoint.autoConfigureConnectedAnchor = true;
        hookJoint.enabled = false;

        contactFilter.layerMask = GameLayers.SolidsLayerMask;
        contactFilter.useLayerMask = true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Created on enable and despawned on disable, so each enable cycle owns one pooled
        // connector, parented under the segment's collider.
        backgroundConnector = backgroundConnectorPrefab.Create(transform, skillJoint.transform, 0.05f, 0.25f);
        backgroundConnector.transform.SetParent(damageCollider.transform, false);
    }

    private void OnDisable()
    {
        backgroundConnector.Despawn();
    }

    private void FixedUpdate()
    {
        int numCollisions = damageCollider.GetContacts(contactFilter, contacts);

        for (int i = 0; i < numCollisions; i++)
            ProcessCollision(contacts[i]);
    }

    private void LateUpdate()
    {
        UpdateConnectionBackground();
    }

    private void UpdateConnectionBackground()
    {
        backgroundConnector.UpdatePositions();
    }

    void ProcessCollision(ContactPoint2D coll)
    {
        if (!Zooid.Alive)
            return;

        if (!abilityOn)
            return;

        if (abilityOn)
        {
            Rigidbody2D body = coll.rigidbody;

            if (coll.otherRigidbody != null)
                hookJoint.connectedBody = body;

            // Clearing abilityOn means only the first contact latches and reaches the damage path,
            // and it ends the coroutine's throw loop on its next step.
            abilityOn = false;
            hookJoint.enabled = true;
        }
        IDamageable damageable = coll.collider.gameObject.GetComponent<IDamageable>();

        if (damageable == null)
        {
            // Ignore armor effects
            if (coll.collider.gameObject.layer == GameLayers.FoodLayer)
                return;

            // Non-damageable hits outside the food layer spawn a chip effect at the contact point.
            chipEffectPrefab.Create(coll.point, 1);
            return;
        }
        if (!damageable.IsAlive())
            return;

        // Parts with the same owner take no damage.
        if (damageable.GetOwner() == Zooid.GetOwner())
        {
            if (Vector2.Dot(damageRigidbody.velocity.normalized, coll.normal) < -0.5f)
                abilityOn = false;
            return;
        }

        DealDamage(damageable);
    }

    private void DealDamage(IDamageable damageable)
    {
        // Melee damage is truncated and nothing happens below 1. One cut effect is spawned per
        // damage point, so 3 damage gives three effects.
        int damage = (int)Zooid.stats.meleeDamage.Value;

        if (damage < 1)
            return;

        damageable.Damage(damage, siphonophore);

        var collider = damageable.GetCollider();

        for (int i = 0; i < damage; i++)
            cutEffectPrefab.Create(collider.transform, 1, true);

        lastContactTime = Time.time;
    }

    public void ActivateSkill()
    {
        StartCoroutine(SkillCoroutine());
    }

    IEnumerator SkillCoroutine()
    {
        abilityOn = true;

        var effect = spikeAbilityEffect.Create(skillJoint.transform, 1, false);

        // Zeroing the limits frees the segment from its rest pose so the throw force can fling it.
        skillJoint.maxForce = 0;
        skillJoint.maxTorque = 0;

        float progress = 0;

        Vector2 forward = skillJoint.attachedRigidbody.GetRelativePoint(Vector2.right);
        // The same force is applied at the segment's forward point and to the zooid body.
        Vector2 force = skillJoint.attachedRigidbody.GetRelativeVector(Vector2.right) * hookThrowForce;

        skillJoint.attachedRigidbody.AddForceAtPosition(force, forward);

        Zooid.rig.AddForce(force);

        // The throw phase lasts up to skillDuration (0.5 s) of fixed steps, or ends early once a
        // contact clears abilityOn.
        while (progress <= 1)
        {
            yield return new WaitForFixedUpdate();

            if (!abilityOn)
                break;

            progress += Time.fixedDeltaTime / skillDuration;
        }

        yield return new WaitForFixedUpdate();

        progress = 0;

        // During retraction, a hooked segment's limits fall from full to zero, reaching half at
        // progress 0.5; an unhooked one keeps full limits to pull back. The loop exits once the
        // segment is within 0.5 units of the body.
        while (progress <= 1)
        {
            yield return new WaitForFixedUpdate();

            if (Vector2.Distance(skillJoint.attachedRigidbody.position, Zooid.rig.position) < 0.5f)
                break;

            if (hookJoint.connectedBody != null)
            {
                skillJoint.maxForce = originalJointForce * (1 - progress);
                skillJoint.maxTorque = originalJointTorque * (1 - progress);
            }
            else
            {
                skillJoint.maxForce = originalJointForce;
                skillJoint.maxTorque = originalJointTorque;
            }

            progress += Time.fixedDeltaTime / retractDuration;
        }

        // Limits are restored, the effect is removed and the hook is released, leaving the skill
        // ready for the next activation.
        skillJoint.maxForce = originalJointForce;
        skillJoint.maxTorque = originalJointTorque;

        effect.Remove();

        abilityOn = false;
        hookJoint.connectedBody = null;
        hookJoint.enabled = false;
    }

    public Skill GetSkill()
    {
        return skill;
    }
}
