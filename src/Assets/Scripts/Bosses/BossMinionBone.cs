/*
 * Steers a minion Siphonophore toward the nearest enemy of another faction. It fires attack and
 * stun skills when touching that enemy, and a heal skill whenever any health is missing. Every
 * half second it chooses where to go: the enemy's position, or the world origin. It picks the
 * origin when the enemy has strayed beyond a random 20–25 units of it, or when a one-in-five
 * circle cast finds the path blocked. Between those choices FixedUpdate keeps moving toward the
 * cached point. With no enemy it does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossMinionBone : MonoBehaviour
{
    Siphonophore Siphonophore { get; set; }
    public Skill attackSkill;
    public Skill stunSkill;
    public Skill healSkill;
    public Skill dashSkill;
    SkillManager skillManager;
    Growth growth;
    Siphonophore targetSiphonophore;
    Vector2 spawnPosition;
    List<Zooid> combatZooids;
    float weaponRange = 8;
    /// <summary>
    /// This is the world origin, not the spawn point; it serves as both the retreat point and the
    /// centre of the allowed hunting range.
    /// </summary>
    Vector2 homePosition = Vector2.zero;
    float allowedTargetDistanceFromHome;
    float targetPositionUpdateTime;
    Vector2 targetPosition;
    const float targetPositionUpdateInterval = .5f;

    // Use this for initialization
    void Start()
    {
        Siphonophore = GetComponent<Siphonophore>();
        skillManager = GetComponent<SkillManager>();
        growth = Siphonophore.growth;
        spawnPosition = transform.position;
        combatZooids = Siphonophore.zooidsByType[ZooidType.Combat];
        // Each minion gets its own hunting radius between 20 and 25.
        allowedTargetDistanceFromHome = Random.Range(20f, 25f);
    }

    void FixedUpdate()
    {
        // The current target is kept until it becomes null, then replaced by the nearest enemy;
        // with none, the minion stays put.
        if (targetSiphonophore == null)
        {
            targetSiphonophore = FindTarget();
        }

        if (targetSiphonophore == null)
        {
            return;
        }

        float distanceToTarget = DistanceToTarget();
        float distanceToHome = DistanceToPosition(spawnPosition);
        // Measures the target's distance from home minus the target's radius; the parameter
        // shadows the property of the same name.
        float distanceOfTargetFromHome = DistanceToPosition(targetSiphonophore, homePosition);
        bool targetTooFarFromHome = distanceOfTargetFromHome > allowedTargetDistanceFromHome;
        bool weaponCanHit = CanWeaponHit();

        // An edge-to-edge gap under 1 requests both skills every step.
        if (distanceToTarget < 1f)
        {
            skillManager.ActivateSkill(attackSkill);
            skillManager.ActivateSkill(stunSkill);
        }

        if (Siphonophore.TotalHealthDeficit > 0)
        {
            skillManager.ActivateSkill(healSkill);
        }

        // targetPositionUpdateTime starts at 0, so the first step with a target computes a
        // destination straight away.
        if (Time.time > targetPositionUpdateTime)
        {
            // Only 20% of updates run the path circle cast; otherwise the path counts as clear.
            bool avoidObstacle = Random.value < .2f ? PathBlocked(targetSiphonophore.Position) : false;
            // For example, with an allowed radius of 22 and the target's edge 23 from the origin,
            // the minion is sent to (0,0).
            targetPosition = avoidObstacle || targetTooFarFromHome ? homePosition : targetSiphonophore.Position;
            targetPositionUpdateTime = Time.time + targetPositionUpdateInterval;
        }
        MoveToPosition(targetPosition);
    }

    bool CanWeaponHit()
    {
        for (int i = 0; i < combatZooids.Count; i++)
        {
            var zooid = combatZooids[i];
            var hostiles = targetSiphonophore.zooids;
            for (int j = 0; j < hostiles.Count; j++)
            {
                var target = hostiles[j];
                var deltaPosition = zooid.rig.position - target.rig.position;
                var zooidAngle = Math2D.Angle(deltaPosition);
                if (deltaPosition.sqrMagnitude < weaponRange * weaponRange)
                {
                    return true;
                }
            }
        }
        return false;
    }

    bool ObstacleIsInFront()
    {
        return Physics2D.CircleCast(Siphonophore.Position, Siphonophore.RadiusAroundCenterOfMass * .8f, Math2D.AngleToVector(Siphonophore.Rotation), 4f, 131584);
    }

    bool PathBlocked(Vector2 targetPosition)
    {
        var directionToTarget = targetPosition - Siphonophore.Position;
        // Casts a circle of 80% of the body radius along 80% of the way to the point on the
        // default layer; any hit counts as blocked.
        var hit = Physics2D.CircleCast(Siphonophore.Position, Siphonophore.RadiusAroundCenterOfMass * .8f, directionToTarget.normalized, directionToTarget.magnitude * .8f, GameLayers.DefaultLayerMask);
        return hit;
    }

    float DistanceToPosition(Siphonophore Siphonophore, Vector2 position)
    {
        return (Siphonophore.Position - position).magnitude - Siphonophore.RadiusAroundCenterOfMass;
    }

    float DistanceToPosition(Vector2 position)
    {
        return (Siphonophore.Position - position).magnitude - Siphonophore.RadiusAroundCenterOfMass;
    }

    float DistanceToTarget()
    {
        return DistanceBetween(Siphonophore, targetSiphonophore);
    }

    float DistanceBetween(Siphonophore siphoA, Siphonophore siphoB)
    {
        return (siphoA.Position - siphoB.Position).magnitude - (siphoA.RadiusAroundCenterOfMass + siphoB.RadiusAroundCenterOfMass);
    }

    /// <summary>
    /// Scans every live Siphonophore by squared distance, skipping itself and its own faction;
    /// returns null when no enemy exists.
    /// </summary>
    Siphonophore FindTarget()
    {
        //Find the closest Siphonophore that is:
        // - not itself
        // - not of the same faction
        Siphonophore closestSiphonophore = null;
        float closestDistance = float.MaxValue;
        var instances = global::Siphonophore.instances;
        foreach (var sipho in instances)
        {
            if (sipho == Siphonophore)
                continue;

            if (sipho.Faction == Siphonophore.Faction)
                continue;

            var distance = (sipho.Position - Siphonophore.Position).sqrMagnitude;
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestSiphonophore = sipho;
            }
        }
        return closestSiphonophore;
    }

    /// <summary>
    /// Faces the target Siphonophore when there is one, otherwise the point, plus angleOffset. It
    /// moves when more than 1 unit away or more than 5 degrees off, with input scaled down inside 5
    /// units (4 units gives 0.8).
    /// </summary>
    void MoveToPosition(Vector2 targetPosition, float angleOffset = 0)
    {
        var targetDirection = targetSiphonophore == null ? targetPosition : targetSiphonophore.Position;
        float targetAngle = Mathf.DeltaAngle(Siphonophore.Rotation, Math2D.Angle((targetDirection - Siphonophore.Position).normalized) + angleOffset);
        Vector2 deltaTargetPosition = targetPosition - Siphonophore.Position;
        float targetDistance = deltaTargetPosition.magnitude;
        if (targetDistance > 1 || Mathf.Abs(targetAngle) > 5)
        {
            Vector2 v_input = deltaTargetPosition.normalized;
            if (targetDistance < 5)
            {
                v_input *= targetDistance / 5;
            }
            Siphonophore.Move(v_input, targetAngle);
        }
    }

    void MoveZooidTo(Zooid zooid, Vector2 targetPosition)
    {
        var zdPos = zooid.transform.position;
        var v_moveDirection = (targetPosition - (Vector2)zdPos).normalized;
        var v_deltaTurnDirection = (targetPosition - Siphonophore.CenterOfMass).normalized;
        var zooidAngle = zooid.transform.eulerAngles.z;
        var targetAngle = Mathf.DeltaAngle(zooidAngle, Math2D.Angle(v_deltaTurnDirection));
        // Ignore the first 30 degrees of difference
        targetAngle = Mathf.Max(Mathf.Abs(targetAngle) - 30, 0) * Mathf.Sign(targetAngle);
        Debug.DrawLine(zdPos, targetPosition, Color.red);
        Debug.DrawRay(zdPos, v_moveDirection, Color.blue);
        Siphonophore.Move(v_moveDirection, targetAngle);
    }
}
