/*
 * Drives an underwater boss siphonophore with the same Idle/Attacking/Retreating loop, but it
 * attacks by steering one randomly picked combat zooid into the nearest enemy. Start caches
 * components and then plays a timed opening of a push and two energy-funded attacks. Each physics
 * step finds or keeps a target, picks an action zooid, tests contact range, and steers either the
 * whole body to spawn or the action zooid to the target. Pushes and attacks are gated by windows
 * within repeating time cycles instead of cooldown fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossUnderwater : MonoBehaviour
{
    #region Fields

    public enum ActionState
    {
        Idle,
        Attacking,
        Retreating
    }
    private ActionState currentAction = ActionState.Idle;

    public Skill attackSkill;
    public Skill pushSkill;

    private SkillManager skillManager;
    private Siphonophore targetSiphonophore;
    private List<Zooid> combatZooids;
    private Zooid actionZooid;
    private Vector2 spawnPosition;
    private Siphonophore Siphonophore { get; set; }

    #endregion Fields

    #region Methods

    /// <summary>
    /// The setup before the first yield runs as soon as Start is called; the rest then fires over
    /// the next 1.8 seconds: push at 0.5 s, an attack at 0.9 s, and another at 1.8 s.
    /// </summary>
    private IEnumerator Start()
    {
        Siphonophore = GetComponent<Siphonophore>();
        skillManager = GetComponent<SkillManager>();
        spawnPosition = transform.position;

        combatZooids = Siphonophore.zooidsByType[ZooidType.Combat];

        yield return new WaitForSeconds(0.5f);
        skillManager.ActivateSkill(pushSkill);
        yield return new WaitForSeconds(0.4f);
        // Adds exactly the attack's energy cost first, so the scripted attack is paid for by the
        // boss's current energy.
        Siphonophore.AddEnergy(attackSkill.energyCost);
        skillManager.ActivateSkill(attackSkill);
        yield return new WaitForSeconds(0.9f);
        Siphonophore.AddEnergy(attackSkill.energyCost);
        skillManager.ActivateSkill(attackSkill);
    }

    private void FixedUpdate()
    {
        // Find target.
        if (targetSiphonophore == null)
        {
            targetSiphonophore = FindTarget();
        }

        // Return to spawn when no target is found.
        if (targetSiphonophore == null)
        {
            MoveToPosition(spawnPosition);
            return;
        }

        // Get action zooid.
        if (actionZooid == null)
        {
            // May leave actionZooid null when there are no combat zooids; Attacking then falls
            // straight back to Retreating.
            SelectActionZooid();
        }

        // Check conditions.
        float distanceToTarget = DistanceToTarget();
        bool targetTooClose = distanceToTarget < 1f;
        // Negative gaps mean the bodies overlap, so targetTooClose also covers overlap.
        bool targetTooFar = distanceToTarget > 25f;

        bool weaponInRange = IsWeaponInRange();

        // Action logic.
        switch (currentAction)
        {
            // When there is nothing to do, just try to stay with the spawn.
            case ActionState.Idle:
            case ActionState.Retreating:
            {
                MoveToPosition(spawnPosition);

                // Attacks start only once the spawn point is inside the boss's radius and the
                // target is at most 25 units away.
                if (DistanceToPosition(spawnPosition) < 0 && !targetTooFar)
                    currentAction = ActionState.Attacking;

                // Pushes only in the first half of each 4-second cycle: at 9.5 s the remainder is
                // 1.5 so it pushes, at 10.5 s it is 2.5 so it does not.
                if (targetTooClose && Time.time % 4f < 2f)
                {
                    skillManager.ActivateSkill(pushSkill);
                }

                break;
            }
            case ActionState.Attacking:
            {
                // Current action zooid has been destroyed, retreat.
                if (actionZooid == null)
                {
                    currentAction = ActionState.Retreating;
                    break;
                }

                MoveZooidTo(actionZooid, targetSiphonophore.Position);

                // Change to retreating when in weapon range.
                if (weaponInRange || targetTooFar)
                {
                    currentAction = ActionState.Retreating;

                    // Select new action zooid
                    SelectActionZooid();
                }

                break;
            }
        }

        // Activate skills.
        if (weaponInRange && Time.time % 1f < 0.25f)
        {
            skillManager.ActivateSkill(attackSkill);
        }

        // Unstuck.
        if (ObstacleIsInFront() && Time.time % 2f < 1f)
        {
            skillManager.ActivateSkill(pushSkill);
        }
    }

    private void SelectActionZooid()
    {
        // Select zooid that is action based.
        if (combatZooids.Count > 0)
        {
            // Random.Range with int bounds excludes the upper bound, so any index from 0 to Count
            // - 1 can be picked.
            actionZooid = combatZooids[Random.Range(0, combatZooids.Count)];
        }
    }

    private bool IsWeaponInRange()
    {
        // Check if any combat zooid is in range of target zooids.
        for (int i = 0; i < combatZooids.Count; i++)
        {
            Zooid combatZooid = combatZooids[i];

            List<Zooid> zooids = targetSiphonophore.zooids;
            for (int j = 0; j < zooids.Count; j++)
            {
                Zooid targetZooid = zooids[j];

                // A squared distance under 2 means the zooids' rigidbodies are less than about
                // 1.41 units apart; the first such pair ends the search.
                if ((combatZooid.rig.position - targetZooid.rig.position).sqrMagnitude < 2f)
                    return true;
            }
        }

        return false;
    }

    private bool ObstacleIsInFront()
    {
        // Casts a circle at 80% of the body radius 4 units along the facing direction, against a
        // layer mask given as a number.
        return Physics2D.CircleCast(Siphonophore.Position, Siphonophore.RadiusAroundCenterOfMass * 0.8f, Math2D.AngleToVector(Siphonophore.Rotation), 4f, 135680);
    }

    #endregion Methods

    #region Algorithms

    private float DistanceToPosition(Vector2 position)
    {
        return (Siphonophore.Position - position).magnitude - Siphonophore.RadiusAroundCenterOfMass;
    }

    private float DistanceToTarget()
    {
        return DistanceBetween(Siphonophore, targetSiphonophore);
    }

    private float DistanceBetween(Siphonophore siphoA, Siphonophore siphoB)
    {
        return (siphoA.Position - siphoB.Position).magnitude - (siphoA.RadiusAroundCenterOfMass + siphoB.RadiusAroundCenterOfMass);
    }

    private Siphonophore FindTarget()
    {
        // Return nearest siphonophore.
        Siphonophore target = null;
        float closest = float.MaxValue;
        var allSiphonophores = Siphonophore.instances;

        foreach (var siph in allSiphonophores)
        {
            // Skip self.
            if (siph == this.Siphonophore)
                continue;

            // Skip ally.
            if (siph.Faction == this.Siphonophore.Faction)
                continue;

            float distance = (siph.Position - this.Siphonophore.Position).sqrMagnitude;
            if (distance < closest)
            {
                closest = distance;
                target = siph;
            }
        }

        return target;
    }

    private void MoveToPosition(Vector2 targetPosition)
    {
        // With a target present the boss faces it while travelling to the spawn, so it backs off
        // while facing the enemy.
        Vector2 pointToLookAt = targetSiphonophore == null ? targetPosition : targetSiphonophore.Position;
        float angleToTarget = Math2D.Angle((pointToLookAt - Siphonophore.Position).normalized);
        float angleDifference = Mathf.DeltaAngle(Siphonophore.Rotation, angleToTarget);

        Vector2 displacementToTargetPosition = targetPosition - Siphonophore.Position;
        float distanceToTargetPosition = displacementToTargetPosition.magnitude;

        if (distanceToTargetPosition > 1 || Mathf.Abs(angleDifference) > 5)
        {
            Vector2 forward = displacementToTargetPosition.normalized;

            // Slow down.
            if (distanceToTargetPosition < 5)
            {
                // Inside 5 units speed scales by distance / 5, so at 2.5 units it moves at half
                // speed.
                forward *= (distanceToTargetPosition / 5);
            }

            Siphonophore.Move(forward, angleDifference);
        }
    }

    /// <summary>
    /// Moves the whole body along the line from the chosen zooid to the target and turns it toward
    /// the target as seen from the centre of mass.
    /// </summary>
    private void MoveZooidTo(Zooid zooid, Vector2 targetPosition)
    {
        // Forward.
        Vector2 zooidPosition = (Vector2)zooid.transform.position;
        Vector2 forward = (targetPosition - zooidPosition).normalized;

        // Align with center of mass.
        Vector2 aim = (targetPosition - Siphonophore.CenterOfMass).normalized;
        float rotation = zooid.transform.eulerAngles.z;
        float angle = Mathf.DeltaAngle(rotation, Math2D.Angle(aim));

        // Compensate for fact that the aiming zooids are near the Com.
        angle = Mathf.Max(Mathf.Abs(angle) - 30f, 0f) * Mathf.Sign(angle);

        Debug.DrawLine(zooidPosition, targetPosition, Color.red);        
        Debug.DrawRay(zooidPosition, forward, Color.blue);

        Siphonophore.Move(forward, angle);
    }

    #endregion Algorithms
}
