/*
 * Drives a boss siphonophore each physics step with a three-state machine: it finds the nearest
 * enemy, falls back to its spawn point when there is none, and otherwise switches between holding
 * near spawn and closing in to attack. Setup in Awake caches the body, skill manager, spawn point
 * and combat zooids that every later step reads. Each step measures gaps to target and spawn,
 * picks an action from the state, and steers through MoveToPosition. The skills fired are dash,
 * mine laying and the attack.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossPlant : MonoBehaviour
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
    public Skill layMinesSkill;
    public Skill dashSkill;

    private SkillManager skillManager;
    private Siphonophore targetSiphonophore;
    private List<Zooid> combatZooids;
    private Vector2 spawnPosition;
    private Siphonophore Siphonophore { get; set; }

    private float weaponRange = 8;
    private float mineLayInterval = 5;
    /// <summary>
    /// Starts at float.MinValue so the first mine check passes as soon as energy allows; after each
    /// lay it holds the next lay back by mineLayInterval seconds.
    /// </summary>
    private float mineLayTime = float.MinValue;

    #endregion Fields

    #region Methods

    private void Awake()
    {
        Siphonophore = GetComponent<Siphonophore>();
        skillManager = GetComponent<SkillManager>();
        spawnPosition = transform.position;

        // Must run before FixedUpdate uses combatZooids, and needs a Siphonophore component with a
        // Combat entry in zooidsByType.
        combatZooids = Siphonophore.zooidsByType[ZooidType.Combat];
    }

    private void FixedUpdate()
    {
        // Find target.
        if (targetSiphonophore == null)
        {
            // Once found, the target is kept until it compares equal to null, so a nearer enemy
            // arriving later does not change it.
            targetSiphonophore = FindTarget();
        }

        // Return to spawn when no target is found.
        if (targetSiphonophore == null)
        {
            MoveToPosition(spawnPosition);
            return;
        }

        // Check conditions.
        float distanceToTarget = DistanceToTarget();
        // These gaps are surface to surface from DistanceToTarget, so they can be negative while
        // the bodies overlap.
        bool targetTooClose = distanceToTarget < 1f;
        bool closeToTarget = distanceToTarget < 5f;
        bool targetTooFar = distanceToTarget > 15f;
        bool weaponInRange = distanceToTarget < weaponRange + 1f;

        float distanceToSpawn = DistanceToPosition(spawnPosition);
        bool tooFarFromSpawn = distanceToSpawn > 20f;
        // Below zero means the spawn point lies inside the boss's own radius, so this stays false
        // until the boss is centred almost on its spawn.
        bool closeToSpawn = distanceToSpawn < 0;

        bool weaponCanHit = CanWeaponHit();

        // Action logic.
        switch (currentAction)
        {
            // When there is nothing to do, just try to stay with the spawn.
            case ActionState.Idle:
            // Idle and Retreating share one branch; the only way into Attacking is to be back at
            // spawn while the target is within 5 units.
            case ActionState.Retreating:
            {
                // Stop retreating near the spawn.
                if (closeToSpawn)
                {
                    if (closeToTarget)
                        currentAction = ActionState.Attacking;

                    MoveToPosition(spawnPosition);
                }
                // Retreat by dashing.
                else
                {
                    if (Siphonophore.currentEnergy > 100)
                        skillManager.ActivateSkill(dashSkill);

                    MoveToPosition(spawnPosition);
                }

                // Lay mines.
                float now = Time.time;
                // && binds tighter than ||, so a target closer than 1 unit lays mines whatever the
                // energy or timer; otherwise both energy above 100 and an elapsed timer are
                // needed.
                if (Siphonophore.currentEnergy > 100 && now >= mineLayTime || targetTooClose )
                {
                    skillManager.ActivateSkill(layMinesSkill);
                    mineLayTime = now + mineLayInterval;
                }

                break;
            }
            case ActionState.Attacking:
            {
                // Move towards the target when weapon has been destroyed.
                if (Siphonophore.CombatZooidCount == 0)
                {
                    MoveToPosition(targetSiphonophore.Position);

                    // Lay mines.
                    float now = Time.time;
                    if (Siphonophore.currentEnergy > 100 && now >= mineLayTime)
                    {
                        skillManager.ActivateSkill(layMinesSkill);
                        mineLayTime = now + mineLayInterval;
                    }
                }
                // Otherwise, position for attack.
                else
                {
                    if (!weaponInRange)
                    {
                        skillManager.ActivateSkill(dashSkill);
                    }

                    // The 180 degree offset turns the boss's back toward the target while it
                    // approaches.
                    MoveToPosition(targetSiphonophore.Position, 180f);

                    // Mines replace the attack only when no combat zooid can hit and the target is
                    // closer than 1 unit.
                    if (!weaponCanHit && targetTooClose)
                    {
                        skillManager.ActivateSkill(layMinesSkill);
                    }
                    else
                    {
                        skillManager.ActivateSkill(attackSkill);
                    }
                }

                // Change to retreating when in weapon range.
                if (weaponCanHit || targetTooFar || tooFarFromSpawn)
                {
                    currentAction = ActionState.Retreating;
                }
                break;
            }
        }

        // Activate skills.
        if (weaponCanHit)
        {
            // Runs after the state switch in every state, so a hit chance still fires the attack
            // on the step that switches to Retreating.
            skillManager.ActivateSkill(attackSkill);
        }
    }

    /// <summary>
    /// For each combat zooid and each target zooid, a hit counts when they are under weaponRange
    /// apart and the angle of the vector from target zooid to combat zooid is within 20 degrees of
    /// the combat zooid's rotation plus 180; it stops at the first match.
    /// </summary>
    private bool CanWeaponHit()
    {
        for (int i = 0; i < combatZooids.Count; i++)
        {
            Zooid combatZooid = combatZooids[i];

            List<Zooid> zooids = targetSiphonophore.zooids;
            for (int j = 0; j < zooids.Count; j++)
            {
                Zooid targetZooid = zooids[j];

                Vector2 directionTowardsTargetZooid = combatZooid.rig.position - targetZooid.rig.position;
                float angleTowardsTargetZooid = Math2D.Angle(directionTowardsTargetZooid);
                bool isTargetZooidInFront = Mathf.Abs(Mathf.DeltaAngle(combatZooid.rig.rotation + 180f, angleTowardsTargetZooid)) < 20f;

                if (directionTowardsTargetZooid.sqrMagnitude < weaponRange * weaponRange && isTargetZooidInFront)
                    return true;
            }
        }

        return false;
    }

    private bool ObstacleIsInFront()
    {
        return Physics2D.CircleCast(Siphonophore.Position, Siphonophore.RadiusAroundCenterOfMass * 0.8f, Math2D.AngleToVector(Siphonophore.Rotation), 4f, 131584);
    }

    private float DistanceToPosition(Vector2 position)
    {
        // Measures from the boss's edge rather than its centre: centre 6 units from the point with
        // radius 2 gives 4.
        return (Siphonophore.Position - position).magnitude - Siphonophore.RadiusAroundCenterOfMass;
    }

    #endregion Methods

    #region Algorithms

    private float DistanceToTarget()
    {
        return DistanceBetween(Siphonophore, targetSiphonophore);
    }

    private float DistanceBetween(Siphonophore siphoA, Siphonophore siphoB)
    {
        // Gap between the two bodies' edges: centres 10 apart with radii 3 and 2 give 5.
        return (siphoA.Position - siphoB.Position).magnitude - (siphoA.RadiusAroundCenterOfMass + siphoB.RadiusAroundCenterOfMass);
    }

    /// <summary>
    /// Scans every registered siphonophore of another faction and keeps the nearest, comparing
    /// squared distances because that keeps the same order; on a tie the first one seen wins, and
    /// it returns null when there is none.
    /// </summary>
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

    /// <summary>
    /// While a target exists the boss faces the target even when moving elsewhere; with none it
    /// faces the destination. It only moves while more than 1 unit away or more than 5 degrees off,
    /// and inside 5 units it scales speed by distance / 5, so at 2.5 units it moves at half speed.
    /// </summary>
    private void MoveToPosition(Vector2 targetPosition, float angleOffset = 0f)
    {
        Vector2 pointToLookAt = targetSiphonophore == null ? targetPosition : targetSiphonophore.Position;
        float angleToTarget = Math2D.Angle((pointToLookAt - Siphonophore.Position).normalized);
        float angleDifference = Mathf.DeltaAngle(Siphonophore.Rotation, angleToTarget + angleOffset);

        Vector2 displacementToTargetPosition = targetPosition - Siphonophore.Position;
        float distanceToTargetPosition = displacementToTargetPosition.magnitude;

        if (distanceToTargetPosition > 1 || Mathf.Abs(angleDifference) > 5)
        {
            Vector2 forward = displacementToTargetPosition.normalized;

            // Slow down.
            if (distanceToTargetPosition < 5)
            {
                forward *= (distanceToTargetPosition / 5);
            }

            Siphonophore.Move(forward, angleDifference);
        }
    }

    #endregion Algorithms

    #region Methods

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
    
    #endregion Methods
}
