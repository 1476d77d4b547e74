/*
 * Pushes nearby rigidbodies forward while a timed skill runs, and recoils its own zooid backward.
 * ActivateSkill only moves an end time forward. FixedUpdate compares that time with the clock each
 * physics step: it creates or removes the following effect when the state flips, calls DoPushing
 * while the skill is active, and eases a pulse amount that UpdateGraphics writes into the zooid's
 * material property block. DoPushing gathers bodies from two angled circle casts into a shared
 * set, splits the push force among them, and then empties the set for the next step.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pusher : ZooidComponent, ISkillProvider
{
    [SerializeField]
    private Skill skill = default;

    [SerializeField]
    private float pushAnimationAmplitude = 0.5f;

    [SerializeField]
    private FollowingEffect effect = default;

    [SerializeField]
    private float pushRadius = .5f;

    [SerializeField]
    private float pushDistance = 2.5f;

    [SerializeField]
    private float pusherAngle = 11.5f;

    [SerializeField]
    private float pushForce = default;

    [SerializeField]
    private float pushBackForceMin = default;

    private ZooidGraphics zooidGraphics;
    private Rigidbody2D rig;
    /// <summary>
    /// Random 0–1 offset handed to the shader so that separate zooids do not pulse in step.
    /// </summary>
    private float animationTimeOffset;

    private bool skillActive = false;
    private float skillAnimationProgress = 0;
    private FollowingEffect effectInstance;

    /// <summary>
    /// Reused hit buffer, so each cast reports at most eight hits.
    /// </summary>
    private RaycastHit2D[] colliderContacts = new RaycastHit2D[8];
    /// <summary>
    /// Collects bodies from both casts so that a body touched by both is pushed only once; it is
    /// emptied at the end of every DoPushing call.
    /// </summary>
    private HashSet<Rigidbody2D> pushedBodies = new HashSet<Rigidbody2D>();

    private float skillEndTime = float.MinValue;

    void Start()
    {
        zooidGraphics = Zooid.Graphics;
        rig = Zooid.rig;
        animationTimeOffset = Random.value;
        zooidGraphics.ApplyPropertyBlock(UpdateGraphics);
    }

    public void ActivateSkill()
    {
        // Max keeps a repeated activation from cutting short a push already running, so the push
        // lasts coolDown seconds from the latest call or longer.
        skillEndTime = Mathf.Max(Time.time + skill.coolDown, skillEndTime);
    }

    private void FixedUpdate()
    {
        bool wasSkillActive = skillActive;
        skillActive = skillEndTime >= Time.time;

        bool skillUpdate = wasSkillActive != skillActive;

        if (skillUpdate)
        {
            if (skillActive)
                effectInstance = effect.Create(transform, 1f, false);
            else
            {
                effectInstance.Remove();
            }
        }

        if (skillActive)
        {
            DoPushing();
        }

        float targetAjustAnimationProgress = skillActive ? 1 : 0;
        // This is checked before the step so that the step landing exactly on the target still
        // refreshes the property block. At 4 units per second, a full ramp between 0 and 1 takes
        // 0.25 s.
        bool updateAnimation = targetAjustAnimationProgress != skillAnimationProgress;
        skillAnimationProgress = Mathf.MoveTowards(skillAnimationProgress, targetAjustAnimationProgress, Time.deltaTime * 4);
        if (updateAnimation)
            zooidGraphics.ApplyPropertyBlock(UpdateGraphics);
    }

    private void DoPushing()
    {
        Vector2 rigPosition = rig.position;

        Vector2 localRight = rig.GetRelativeVector(Vector2.right);
        // Both casts start two radii ahead of the body along its facing, then fan out by plus and
        // minus pusherAngle.
        Vector2 pushStartPos = rigPosition + localRight * pushRadius * 2;


        int collisions = Physics2D.CircleCastNonAlloc(pushStartPos, pushRadius, Math2D.AngleToVector(rig.rotation + pusherAngle), colliderContacts, pushDistance);
        for (int i = 0; i < collisions; i++)
        {
            var hit = colliderContacts[i];
            Rigidbody2D otherRig = hit.rigidbody;
            // Hits with no rigidbody, such as static colliders, cannot be pushed and are skipped.
            if (!otherRig)
                continue;

            pushedBodies.Add(otherRig);
        }
        collisions = Physics2D.CircleCastNonAlloc(pushStartPos, pushRadius, Math2D.AngleToVector(rig.rotation - pusherAngle), colliderContacts, pushDistance);
        for (int i = 0; i < collisions; i++)
        {
            var hit = colliderContacts[i];
            Rigidbody2D otherRig = hit.rigidbody;
            if (!otherRig)
                continue;

            pushedBodies.Add(otherRig);
        }

        float otherRigFactorsSum = 0;
        int targetCount = pushedBodies.Count;
        foreach (var otherRig in pushedBodies)
        {
            // The factor grows from 1 at the zooid's position to 2 at distance pushDistance +
            // pushRadius. For example, with pushForce 10 and two targets at distances 0 and 3
            // (reach 2.5 + 0.5 = 3), the forces are 10/(2·1) = 5 and 10/(2·2) = 2.5, for a sum of
            // 7.5.
            float factor = ((otherRig.position - rigPosition).magnitude / (pushDistance + pushRadius) + 1);
            float targetForce = pushForce / (targetCount * factor);
            otherRig.AddForce(localRight * targetForce);
            otherRigFactorsSum += targetForce;
        }

        pushedBodies.Clear();

        // The recoil equals the total force given out but never drops below pushBackForceMin, so
        // the zooid still recoils when nothing was hit.
        float pushBackForce = Mathf.Max(pushBackForceMin, otherRigFactorsSum);
        Zooid.rig.AddRelativeForce(Vector2.left * pushBackForce);
    }

    private void OnDrawGizmosSelected()
    {
        Vector3 pos = transform.position;
        Vector3 rot = transform.right;
        Vector2 pushStartPos = pos + rot * pushRadius * 2;

        Gizmos.DrawWireSphere(pushStartPos, pushRadius);
        Gizmos.DrawWireSphere(pushStartPos + Math2D.AngleToVector(transform.rotation.z + pusherAngle) * pushDistance, pushRadius);
        Gizmos.DrawWireSphere(pushStartPos + Math2D.AngleToVector(transform.rotation.z - pusherAngle) * pushDistance, pushRadius);

    }

    private void UpdateGraphics(MaterialPropertyBlock propertyBlock)
    {
        propertyBlock.SetFloat("_AnimTimeOffset", animationTimeOffset);
        propertyBlock.SetFloat("_AnimPulse_Amplitude", skillAnimationProgress * pushAnimationAmplitude);
    }

    public Skill GetSkill()
    {
        return skill;
    }
}
