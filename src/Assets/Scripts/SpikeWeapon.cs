/*
 * Melee spike on a zooid that damages whatever its damage collider touches, polling contacts every
 * physics step. Damage grows with impact speed and the zooid's meleeDamage stat. Repeat hits are
 * throttled by a wait that shortens as impact speed rises. Activating the skill runs a chainsaw
 * mode that pushes the spike out through a RelativeJoint2D offset and retracts it over just under
 * the skill's cooldown. While it runs, the throttle is bypassed and the spike can pierce up to
 * maxPierceCount enemies, passing through them until the mode ends. Striking a non-damageable
 * object or an ally ends the mode early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Allows players to do melee damage towards anything that can take damage.
/// </summary>
public class SpikeWeapon : ZooidComponent, ISkillProvider
{
    /// <summary>
    /// The wait between hits is this value divided by impact speed: 3 seconds at speed 3, and 1
    /// second at speed 9.
    /// </summary>
    const float damageInterval = 9f;
    const float abilityRange = 2;
    const float maxDamageVelocity = 12;
    bool abilityOn;
    int pierceCount;
    [SerializeField] int maxPierceCount = 1;

    [SerializeField] Skill skill;
    [SerializeField] RelativeJoint2D skillJoint;
    Vector2 originalJointOffset;
    Collider2D damageCollider;
    List<Collider2D> piercedColliders = new List<Collider2D>();

    [SerializeField] FollowingEffect spikeAbilityEffect;
    [SerializeField] FollowingEffect cutEffectPrefab;
    [SerializeField] SimpleEffect chipEffectPrefab;
    [SerializeField] GraphicsConnector backgroundConnectorPrefab;
    GraphicsConnector backgroundConnector;
    float lastContactTime = float.MinValue;
    float lastChiptime = float.MinValue;
    private ContactPoint2D[] contacts = new ContactPoint2D[4];

    #region Lifecycle
    void Awake()
    {
        originalJointOffset = skillJoint.linearOffset;
        damageCollider = skillJoint.GetComponent<Collider2D>();
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        backgroundConnector = backgroundConnectorPrefab.Create(transform, skillJoint.transform, .05f, .25f);
        backgroundConnector.transform.SetParent(damageCollider.transform, false);
        Zooid.onUngrow += ProcessUngrow;
    }

    void OnDisable()
    {
        backgroundConnector.Despawn();
        Zooid.onUngrow -= ProcessUngrow;
    }

    void ProcessUngrow()
    {
        // This turns off all further spike contacts, and nothing in this class turns the collider
        // back on.
        damageCollider.enabled = false;
    }

    void FixedUpdate()
    {
        // The buffer holds 4 entries, so at most four contacts are handled each step.
        var contactCount = damageCollider.GetContacts(contacts);

        for (int i = 0; i < contactCount; ++i)
            ProcessCollision(contacts[i]);
    }

    void LateUpdate()
    {
        UpdateConnectionBackground();
    }

    void UpdateConnectionBackground()
    {
        backgroundConnector.UpdatePositions();
    }
    #endregion

    #region Collision
    void ProcessCollision(ContactPoint2D coll)
    {
        if (!Zooid.Alive)
            return;

        var hit = coll.collider.gameObject;

        // Food is eaten on every contact, before the hit throttle is checked.
        if (hit.layer == GameLayers.FoodLayer)
            Zooid.TryToEatFood(hit);

        float relativeVelocity = coll.relativeVelocity.magnitude;
        // Example: with lastContactTime 10 and a speed of 4.5, the sum is 10 + 2 = 12, so contacts
        // before time 12 are ignored unless chainsaw mode is on. At zero relative speed the
        // division gives infinity, so the contact is always ignored.
        if (!abilityOn && lastContactTime + damageInterval / relativeVelocity >= Time.time)
        {
            return;
        }

        IDamageable target = hit.GetComponent<IDamageable>();

        if (target == null)
        {
            if (hit.layer == GameLayers.FoodLayer)
                return;

            // Chip effects have their own timer, so scraping along a wall doesn't spawn an effect
            // on every step.
            if (lastChiptime + damageInterval / relativeVelocity < Time.time || abilityOn)
            {
                lastChiptime = Time.time;
                chipEffectPrefab.Create(coll.point, 1);
            }

            // Striking a non-damageable object in chainsaw mode pushes the zooid back along the
            // contact normal and ends the mode.
            if (abilityOn)
                Zooid.rig.AddForce(coll.normal * 500);
            abilityOn = false;
            return;
        }

        if (!target.IsAlive())
            return;

        // Allies are never damaged, and touching one cancels chainsaw mode.
        if (target.GetOwner() == Zooid.GetOwner())
        {
            abilityOn = false;
            return;
        }

        DealDamage(target, relativeVelocity);
    }

    void DealDamage(IDamageable damageable, float impactVelocity)
    {
        if (abilityOn)
        {
            // Each pierced collider is stored and ignored, so the spike passes through it. A Zooid
            // that is already not Alive is passed through without using up a pierce.
            if (pierceCount < maxPierceCount)
            {
                Collider2D target = damageable.GetCollider();
                piercedColliders.Add(target);
                pierceCount += 1;

				var z = damageable as Zooid;
				if (z != null && !z.Alive)
					pierceCount -= 1;

                Physics2D.IgnoreCollision(target, damageCollider);
            }
            else
            {
                abilityOn = false;
                return;
            }
        }

        // In chainsaw mode, a hit whose damage truncates to zero has still used a pierce and
        // ignored the collider, but it leaves lastContactTime unchanged.
        int damageToDeal = CalculateDamage(impactVelocity);

        if (damageToDeal < 1)
            return;

        damageable.Damage(damageToDeal, siphonophore);

        Collider2D collider = damageable.GetCollider();

        // Examples: 16 damage gives max(3, 4) = 4 cut effects, 5 damage gives 3, and 2 damage
        // gives 2.
        var cutEffectAmount = damageToDeal > 3 ? Mathf.Max(3, (int)Mathf.Sqrt(damageToDeal)) : damageToDeal;
        for (int i = 0; i < cutEffectAmount; ++i)
        {
            cutEffectPrefab.Create(collider.transform, 1, true);
        }

        lastContactTime = Time.time;
    }

    int CalculateDamage(float impactVelocity)
    {
        // Example: a speed of 3 against the maximum of 12 gives sqrt(0.25) = 0.5, so a meleeDamage
        // of 10 deals 5. Speeds of 12 or more deal the full meleeDamage, and fractions are dropped
        // by the int cast.
        float damagePerc = Mathf.Sqrt(impactVelocity / maxDamageVelocity);
        damagePerc = Mathf.Clamp01(damagePerc);
        damagePerc *= Zooid.stats.meleeDamage.Value;

        return (int)damagePerc;
    }

    #endregion

    #region Skills
    public void ActivateSkill()
    {
        StartCoroutine(ChainsawMode());
    }

    IEnumerator ChainsawMode()
    {
        abilityOn = true;
        FollowingEffect effect = spikeAbilityEffect.Create(skillJoint.transform, 1, false);
        skillJoint.linearOffset = originalJointOffset - new Vector2(2, 0);

        float skillUseTime = Time.time;
        // The mode lasts slightly less than the cooldown, with a minimum of 0.1 seconds, so it
        // ends before the skill can be used again.
        float skillDuration = Mathf.Max(0.1f, skill.coolDown - .1f);
        float progress = (Time.time - skillUseTime) / skillDuration;

        while (progress <= 1f)
        {
            yield return new WaitForFixedUpdate();

            if (!abilityOn)
                break;

            // The extension shrinks linearly from 2 units to 0, so the spike retracts over the
            // duration.
            float extension = 1 - progress;
            skillJoint.linearOffset = originalJointOffset - new Vector2(2 * extension, 0);
            progress = (Time.time - skillUseTime) / skillDuration;
        }

        yield return new WaitForFixedUpdate();
        skillJoint.linearOffset = originalJointOffset;
        effect.Remove();
        abilityOn = false;

        // The mode's state is reset only here, whether it ended on time or early: ignored
        // collisions are restored and the pierce count is cleared.
        foreach (Collider2D collider in piercedColliders)
        {
            Physics2D.IgnoreCollision(collider, damageCollider, false);
        }

        piercedColliders.Clear();
        pierceCount = 0;
    }

    public Skill GetSkill()
    {
        return skill;
    }
    #endregion
}
