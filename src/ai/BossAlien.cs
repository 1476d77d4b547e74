/*
 * Drives a boss siphonophore each physics step. Start grows the full blueprint, then records where
 * each combat zooid sits. FixedUpdate finds the nearest enemy of another faction and moves between
 * the spawn point and that enemy. It fires skills, and Adapt regrows or sheds combat zooids so
 * they face the enemy. Start runs as a coroutine and sets fullyGrown only after the combat slots
 * are recorded, so the flee check in FixedUpdate waits for it. Once total zooid value falls to the
 * flee threshold, the body is swapped for the flee blueprint and a powerup is dropped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Type = ZooidType;

[RequireComponent(typeof(SkillManager))]
public class BossAlien : MonoBehaviour {
    public enum ActionState { Idle, Attacking, Retreating, Fleeing }

    /// <summary>
    /// Remembers one combat zooid spot from the grown blueprint: its local position and angle, the
    /// prefab to regrow from, and the zooid filling it, which is null while the slot is empty.
    /// </summary>
    private class ZooidGrowthInfo {
        public Zooid prefab;
        public Zooid zooid;
        public Vector2 position;
        public float angle;
    }

    private ActionState currentAction = ActionState.Idle;

    public Skill attackSkill;
    public Skill poisonSkill;

    private Siphonophore Siphonophore { get; set; }
    private Growth growth;
    private SkillManager skillManager;

    private Siphonophore targetSiphonophore;
    /// <summary>
    /// This is the same list object as the siphonophore's combat entry in zooidsByType, not a copy.
    /// </summary>
    private List<Zooid> combatZooids;
    private Zooid actionZooid;
    private List<ZooidGrowthInfo> zooidGrowthSlots = new List<ZooidGrowthInfo>();

    private Vector2 spawnPosition;

    public PowerupConsumable fleePowerup;
    public SiphonophoreBlueprintAsset fleeBlueprint;
    /// <summary>
    /// Fleeing starts once Siphonophore.TotalZooidValue is at or below this value.
    /// </summary>
    private int fleeZooidValue = 100;
    /// <summary>
    /// After a change, Adapt waits this many seconds before running again; timeToAdapt holds the
    /// game time when that wait ends.
    /// </summary>
    private float adaptInterval = 0.75f;
    private float timeToAdapt = 0;
    private bool fullyGrown = false;

    private IEnumerator Start() {
        Siphonophore = GetComponent<Siphonophore>();
        growth = Siphonophore.growth;
        skillManager = GetComponent<SkillManager>();
        spawnPosition = transform.position;

        combatZooids = Siphonophore.zooidsByType[Type.Combat];

        // wait for blueprint growth to finish
        growth.GrowWholeBlueprint();
        var zooids = Siphonophore.zooids;
        // Yields one frame at a time until the zooid count matches the blueprint's entry count;
        // until then fullyGrown stays false.
        while (zooids.Count != growth.Blueprint.entries.Count) {
            yield return null;
        }

        for (int i = 0; i < zooids.Count; i++) {
            Zooid zooid = zooids[i];
            if (zooid.zooidType != Type.Combat)
                continue;
            var info = new ZooidGrowthInfo();
            // Stored in local space so Adapt can regrow the zooid at the same spot after the body
            // has moved or turned; the angle is that of the local offset from the transform
            // origin.
            info.position = transform.InverseTransformPoint(zooid.rig.position);
            info.angle = Math2D.Angle(info.position);
            info.zooid = zooid;
            info.prefab = ZooidRoster.GetZooidFromID(zooid.info.ID);
            zooidGrowthSlots.Add(info);
        }

        growth.regrowBlueprint = false;

        fullyGrown = true;
    }

    private void FixedUpdate() {
        if (targetSiphonophore == null) {
            targetSiphonophore = FindTarget();
        }

        // With no enemy found, the boss heads back to its spawn point and skips the rest of the
        // step, including Adapt, which reads the target.
        if (targetSiphonophore == null) {
            MoveToPosition(spawnPosition); 
            return;
        }

        if (actionZooid == null)
            SelectActionZooid();

        float distanceToTarget = DistanceToTarget();
        // Distances are gaps between bounding circles (see DistanceBetween), so close means a gap
        // under one unit.
        bool targetIsClose = distanceToTarget < 1f;
        bool targetIsFar = distanceToTarget > 25f;

        bool weaponIsInRange = IsWeaponInRange();

        switch (currentAction) {
            case ActionState.Idle:
            case ActionState.Retreating:
                MoveToPosition(spawnPosition);
                // DistanceToPosition goes negative only when the spawn point lies inside the
                // body's radius, e.g. radius 3 and spawn point 2 units away gives -1.
                if (DistanceToPosition(spawnPosition) < 0f && !targetIsFar)
                    currentAction = ActionState.Attacking;
                if (targetIsClose)
                    skillManager.ActivateSkill(poisonSkill);
                break;
            case ActionState.Attacking:
                // With no combat zooid to lead with, the attack falls back to retreating.
                if (actionZooid == null) {
                    currentAction = ActionState.Retreating;
                    break;
                }
                MoveZooidTo(actionZooid, targetSiphonophore.Position);

                // Any of these ends the charge, and a new random zooid is picked to lead the next
                // one.
                if (weaponIsInRange || targetIsFar || ObstacleIsInFront()) {
                    currentAction = ActionState.Retreating;
                    SelectActionZooid();
                }
                break;
            // No movement is issued while fleeing, and no code path leaves this state.
            case ActionState.Fleeing:
                break;
        }

        // flee
        if (fullyGrown && currentAction != ActionState.Fleeing && Siphonophore.TotalZooidValue <= fleeZooidValue) {
            var zooids = Siphonophore.zooids;
            // Walks backwards down to index 1, so the zooid at index 0 survives and removals
            // during the loop cannot shift entries not yet visited.
            for (int i = zooids.Count - 1; i >= 1; i--) {
                Zooid zooid = zooids[i];
                zooid.Die(false);
                Destroy(zooid.gameObject);
            }
            growth.BlueprintAsset = fleeBlueprint;
            // The debug nutrition flag is raised only around this one GrowWholeBlueprint call and
            // cleared right after.
            Siphonophore.debugUnlimitedNutrition = true;
            growth.GrowWholeBlueprint();
            Siphonophore.debugUnlimitedNutrition = false;
            fleePowerup.Create(Siphonophore.Position, Quaternion.identity);
            currentAction = ActionState.Fleeing;
        }

        // The attack skill fires whenever any combat zooid is in reach, whatever the current
        // state.
        if (weaponIsInRange)
            skillManager.ActivateSkill(attackSkill);

        Adapt();
    }

    private void SelectActionZooid() {
        // With no combat zooids, actionZooid keeps its previous value, which may be null.
        if (combatZooids.Count > 0)
            actionZooid = combatZooids[Random.Range(0, combatZooids.Count)];
    }

    /// <summary>
    /// True when any own combat zooid and any target zooid are closer than the square root of 2,
    /// about 1.41 units. Every pair is checked, so cost grows with both zooid counts.
    /// </summary>
    private bool IsWeaponInRange() {
        for (int i = 0; i < combatZooids.Count; i++) {
            Zooid combatZooid = combatZooids[i];
            var otherZooids = targetSiphonophore.zooids;
            for (int j = 0; j < otherZooids.Count; j++) {
                Zooid otherZooid = otherZooids[j];
                if ((combatZooid.rig.position - otherZooid.rig.position).sqrMagnitude < 2) {
                    return true;
                }
            }
        }
        return false;
    }

    private bool ObstacleIsInFront() {
        // Casts a circle as wide as the body along its facing for 4 units against the environment
        // layer; a hit converts to true.
        return Physics2D.CircleCast(
                    Siphonophore.Position, 
                    Siphonophore.RadiusAroundCenterOfMass,
                    Math2D.AngleToVector(Siphonophore.Rotation),
                    4f, GameLayers.EnvironmentLayerMask
               );
    }

    private float DistanceToPosition(Vector2 position) {
        return (Siphonophore.Position - position).magnitude -
               Siphonophore.RadiusAroundCenterOfMass;
    }

    private float DistanceToTarget() {
        return DistanceBetween(Siphonophore, targetSiphonophore);
    }

    private float DistanceBetween(Siphonophore siphoA, Siphonophore siphoB) {
        // This is the gap between the two bodies' bounding circles: center distance minus both
        // radii, negative when they overlap.
        return (siphoA.Position - siphoB.Position).magnitude - (siphoA.RadiusAroundCenterOfMass + siphoB.RadiusAroundCenterOfMass);
    }

    /// <summary>
    /// Picks the nearest siphonophore of another faction by squared distance, which orders the same
    /// as true distance; returns null when none exists.
    /// </summary>
    private Siphonophore FindTarget() {
        Siphonophore targetSipho = null;
        float closestDistance = float.MaxValue;

        List<Siphonophore> siphos = Siphonophore.instances;
        foreach (Siphonophore sipho in siphos) {
            if (sipho == Siphonophore)
                continue;
            if (sipho.Faction == Siphonophore.Faction)
                continue;

            float sqrDistance = (sipho.Position - Siphonophore.Position).sqrMagnitude;
            if (sqrDistance < closestDistance) {
                closestDistance = sqrDistance;
                targetSipho = sipho;
            }
        }

        return targetSipho;
    }

    private void MoveToPosition(Vector2 targetPosition) {
        // The body faces the target when there is one, else the destination, so it can back toward
        // spawn while still facing the enemy.
        Vector2 targetPos = targetSiphonophore == null ? targetPosition : targetSiphonophore.Position;
        float targetAngle = Math2D.Angle((targetPos - Siphonophore.Position).normalized);
        float current = Math2D.Angle(Siphonophore.CenterOfMass - Siphonophore.Position);
        // The heading is corrected by the angle of the offset from Position to CenterOfMass before
        // DeltaAngle takes the shortest signed turn from the current rotation.
        float targetRotationDelta = Mathf.DeltaAngle(Siphonophore.Rotation, targetAngle - current);

        Vector2 toPosition = targetPosition - Siphonophore.Position;
        float magnitude = toPosition.magnitude;
        // Within 1 unit and 5 degrees nothing moves. Under 5 units the speed scales down linearly,
        // e.g. 2.5 units away gives half a unit vector.
        if (magnitude > 1 || Mathf.Abs(targetRotationDelta) > 5) {
            Vector2 direction = toPosition.normalized;
            if (magnitude < 5)
                direction *= magnitude / 5;
            Siphonophore.Move(direction, targetRotationDelta);
        }
    }

    private void MoveZooidTo(Zooid zooid, Vector2 targetPosition) {
        Vector2 zooidPosition = zooid.transform.position;
        // Moves the whole body along the unit vector from this zooid to the target. It turns so
        // the direction from the center of mass points at the target, with a 30-degree dead zone:
        // 50 degrees off turns by 20, and 20 degrees off not at all.
        Vector2 toPosition = (targetPosition - zooidPosition).normalized;
        Vector2 targetDirection = (targetPosition - Siphonophore.CenterOfMass).normalized;

        float start = zooid.transform.eulerAngles.z;
        float targetRotationDelta = Mathf.DeltaAngle(start, Math2D.Angle(targetDirection));
        targetRotationDelta = Mathf.Max(Mathf.Abs(targetRotationDelta) - 30, 0) * Mathf.Sign(targetRotationDelta);

        Debug.DrawLine(zooidPosition, targetPosition, Color.red);
        Debug.DrawRay(zooidPosition, toPosition, Color.blue);

        Siphonophore.Move(toPosition, targetRotationDelta);
    }

    private void Adapt() {
        if (Time.time < timeToAdapt)
            return;

        Vector2 target = targetSiphonophore.Position - Siphonophore.Position;
        float targetAngle = Math2D.Angle(target);

        bool changed = false;

        // Counts occupied slots; ungrowing never takes this below 3.
        int currentZooids = 0;
        foreach (ZooidGrowthInfo info in zooidGrowthSlots) {
            if (info.zooid != null)
                currentZooids += 1;
        }

        foreach (ZooidGrowthInfo info in zooidGrowthSlots) {
            // A slot's world angle is its local angle plus the current rotation. E.g. a slot at
            // -80 with rotation 90 points at 10, so a target at 25 degrees (delta 15) falls inside
            // the 30-degree front arc.
            float delta = Mathf.Abs(Mathf.DeltaAngle(info.angle + Siphonophore.Rotation, targetAngle));
            if (delta < 30) {
                if (info.zooid == null) {
                    // Regrows at the recorded local spot mapped back to world space; a null result
                    // leaves the slot empty for a later try.
                    info.zooid = growth.GrowPrefab(info.prefab, transform.TransformPoint(info.position), info.angle);
                    changed = true;
                }
            } else {
                if (info.zooid != null && info.zooid.Alive && currentZooids > 3) {
                    info.zooid.Ungrow();
                    info.zooid = null;
                    currentZooids -= 1;
                    changed = true;
                }
            }
        }

        if (changed) {
            // Only a change restarts the wait, so when nothing needs doing, Adapt checks again
            // every physics step.
            timeToAdapt = Time.time + adaptInterval;
        }
    }
}
