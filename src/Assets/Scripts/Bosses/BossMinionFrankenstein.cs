/*
 * Drives a minion Siphonophore through an Idle/Retreating/Attacking cycle. It waits at spawn, then
 * sends one randomly chosen combat zooid at the nearest enemy. It retreats and picks another zooid
 * once any combat zooid comes within about 1.41 units of an enemy zooid, or either body strays too
 * far. When touching the enemy it fires one randomly drawn skill until that skill goes on
 * cooldown. Enrage, after a delay with screen shake and a sound, pins the state to Attacking;
 * UngrowWeapons strips its combat zooids.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossMinionFrankenstein : MonoBehaviour {
    public enum ActionState
    {
        Idle,
        Attacking,
        Retreating
    }

    ActionState currentAction;
    SkillManager skillManager;
    Siphonophore Siphonophore { get; set; }
    Siphonophore targetSiphonophore;
    Vector2 spawnPosition;
    List<Zooid> combatZooids;
    Zooid actionZooid;
    /// <summary>
    /// Held across steps until it goes on cooldown, then cleared so that a fresh skill is drawn.
    /// </summary>
    SkillGroup nextSkill;
    List<SkillGroup> allSkills;
    AudioSource enrageAudioSouce;
    bool enraged;

    // Use this for initialization
    void Start()
    {
        Siphonophore = GetComponent<Siphonophore>();
        skillManager = GetComponent<SkillManager>();
        // This is the same list object the SkillManager holds.
        allSkills = skillManager.allSkills;
        spawnPosition = transform.position;
        combatZooids = Siphonophore.zooidsByType[ZooidType.Combat];
        enrageAudioSouce = GetComponent<AudioSource>();
    }

    void FixedUpdate () {
        if (targetSiphonophore == null)
        {
            targetSiphonophore = FindTarget();
        }

        if (targetSiphonophore == null)
        {
            MoveToPosition(spawnPosition);
            return;
        }

        // Chosen only when null, so the zooid otherwise changes only on retreat.
        if (actionZooid == null)
        {
            SelectActionZooid();
        }

        float distanceToTarget = DistanceToTarget();
        bool targetNearby = distanceToTarget < 1f;
        bool targetFar = distanceToTarget > 10f;
        float distanceToSpawnPosition = DistanceToPosition(spawnPosition);
        bool returnRangeVeryFar = distanceToSpawnPosition > 20f;

        // Once enraged, this overrides any retreat set in the previous step, so the minion attacks
        // every step.
        if (enraged)
        {
            currentAction = ActionState.Attacking;
        }

        bool weaponInRange = IsWeaponInRange();

        switch (currentAction)
        {
            case ActionState.Idle:
            case ActionState.Retreating:
                {
                    MoveToPosition(spawnPosition);
                    // Leaves home for the target when within 20 of spawn and the target is within
                    // 10.
                    if (!returnRangeVeryFar && !targetFar)
                    {
                        currentAction = ActionState.Attacking;
                    }
                    break;
                }
            case ActionState.Attacking:
                {
                    if (actionZooid == null)
                    {
                        currentAction = ActionState.Retreating;
                    }
                    else
                    {
                        MoveZooidTo(actionZooid, targetSiphonophore.Position);
                        // weaponInRange tests every combat zooid, not only the action zooid,
                        // against every enemy zooid; a squared distance under 2 means closer than
                        // about 1.41.
                        if (weaponInRange || targetFar || returnRangeVeryFar)
                        {
                            currentAction = ActionState.Retreating;

                            // Pick another zooid for the next attack
                            SelectActionZooid();
                        }
                        break;
                    }
                    break;
                }
        }

        // Skill use needs the two bodies' edges within 1 unit of each other.
        if (targetNearby)
        {
            if (nextSkill == null && allSkills.Count > 0)
            {
                nextSkill = allSkills[Random.Range(0, allSkills.Count)];
            }

            if (nextSkill != null && nextSkill.HasResourcesToUseSkill())
                nextSkill.ActivateSkill();

            // Clearing the skill after cooldown makes the next nearby step draw a new random one.
            if (nextSkill != null && nextSkill.IsOnCooldown())
                nextSkill = null;
        }
    }

    public void Enrage()
    {
        StartCoroutine(EnrageCoroutine());
    }

    /// <summary>
    /// Waits 1–4 seconds, then plays the screen shake and a sound pitched between 0.8 and 1.2, then
    /// waits one more second before setting enraged. Each call to Enrage starts its own coroutine.
    /// </summary>
    IEnumerator EnrageCoroutine()
    {
        // Let the boss fire one or two shots before enraging
        yield return new WaitForSeconds(Random.Range(1f, 4f));
        CameraFollow.Instance.ScreenShake(1, .2f);
        enrageAudioSouce.pitch = Random.Range(.8f, 1.2f);
        enrageAudioSouce.Play();
        yield return new WaitForSeconds(1);
        enraged = true;
    }

    /// <summary>
    /// Turns off regrowBlueprint before ungrowing, and walks the list from the end, which keeps the
    /// indices correct if Ungrow removes the entry.
    /// </summary>
    public void UngrowWeapons()
    {
        Siphonophore.growth.regrowBlueprint = false;
        for (int i = combatZooids.Count - 1; i >= 0; i--)
        {
            var zooid = combatZooids[i];
            // ReferenceEquals tests only for a plain null reference.
            if (ReferenceEquals(zooid, null))
                continue;

            zooid.Ungrow();
        }
    }

    /// <summary>
    /// Picks a random zooid rather than the nearest, and keeps the old choice when the list is
    /// empty.
    /// </summary>
    void SelectActionZooid()
    {
        if (combatZooids.Count > 0)
        {
            actionZooid = combatZooids[Random.Range(0, combatZooids.Count)];
        }
    }

    bool IsWeaponInRange()
    {
        for (int i = 0; i < combatZooids.Count; i++)
        {
            var zooid = combatZooids[i];
            var hostiles = targetSiphonophore.zooids;
            for (int j = 0; j < hostiles.Count; j++)
            {
                var target = hostiles[j];
                if((zooid.rig.position - target.rig.position).sqrMagnitude < 2f)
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
        foreach ( var sipho in instances )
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
    /// Turns toward the target Siphonophore when there is one, even while heading home. It moves
    /// when more than 1 unit away or more than 5 degrees off, with input scaled down inside 5
    /// units.
    /// </summary>
    void MoveToPosition(Vector2 targetPosition)
    {
        var targetDirection = targetSiphonophore == null ? targetPosition : targetSiphonophore.Position;
        float targetAngle = Mathf.DeltaAngle(Siphonophore.Rotation, Math2D.Angle((targetDirection - Siphonophore.Position).normalized));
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

    /// <summary>
    /// Has no stopping distance. The body moves along the line from zooid to target and turns only
    /// past a 30-degree dead zone; e.g. a 50-degree gap turns 20.
    /// </summary>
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
