/*
 * Runs a second boss that grows itself procedurally in its first ten seconds of life. It then
 * finds the nearest enemy of another faction, fires attack and stun skills when a combat zooid is
 * within reach, and heals while damaged. The first damage taken starts a clock that lets the
 * allowed minion count rise by one every 30 seconds. TrySpawnMinion meets that count through the
 * spawn skill's providers, ungrowing its own last zooid when nutrition runs short. GrowthCoroutine
 * drives ProceduralGrowth one step every three fixed updates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Type = ZooidType;

[RequireComponent(typeof(SkillManager), typeof(GrowthManager))]
public class BossBone : MonoBehaviour {
    private Siphonophore Siphonophore { get; set; }
    /// <summary>
    /// Allowed minion count is 1 at first damage, then one more per 30 seconds, e.g. 65 seconds
    /// after the first hit gives floor(65/30)+1 = 3. Before any damage it counts from game start,
    /// but FixedUpdate ignores it until hasBeenDamaged is set.
    /// </summary>
    private int MaxMinionCount => Mathf.FloorToInt(Mathf.Max(0, Time.time - timeOfFirstDamage) * minionCountPerSecond) + 1;

    /// <summary>
    /// This reach is added to the target's radius in CanWeaponHit.
    /// </summary>
    private float weaponRange = 8f;

    public Skill attackSkill;
    public Skill stunSkill;
    public Skill healSkill;
    public Skill dashSkill;

    private Siphonophore targetSiphonophore;
    private List<Zooid> combatZooids;
    private Vector2 spawnPosition;
    private SkillManager skillManager;
    private Growth growth;
    private ProceduralGrowth proceduralGrowth;

    public Zooid minionSpawnerPrefab;
    public Skill spawnMinionSkill;
    private MinionMaster minionMaster;
    private bool hasBeenDamaged = false;
    private float minionCountPerSecond = 1f / 30;
    private float timeOfFirstDamage;
    private float spawnIntervalDecreasePerSecond = 0.1f;
    /// <summary>
    /// Base delay between spawns in seconds; the actual delay is scaled by how full the minion
    /// quota is.
    /// </summary>
    private float spawnInterval = 10f;
    private float timeToSpawn = 0f;
    /// <summary>
    /// Retry delay after ungrowing the tail for lack of nutrition.
    /// </summary>
    private float ungrowInterval = 1f;

    private void Start() {
        Siphonophore = GetComponent<Siphonophore>();
        skillManager = GetComponent<SkillManager>();
        // MinionMaster is added at run time rather than required on the object.
        minionMaster = gameObject.AddComponent<MinionMaster>();
        growth = Siphonophore.growth;
        spawnPosition = transform.position;

        combatZooids = Siphonophore.zooidsByType[Type.Combat];

        GetComponent<Deformable>().parameters.rigid = true;

        // growth mode
        StartCoroutine(GrowthCoroutine());
        // Time.time counts from game start, so the first spawn waits until at least 20 seconds
        // into the game.
        timeToSpawn = spawnInterval * 2;
    }

    private void FixedUpdate() {
        if (targetSiphonophore == null) {
            targetSiphonophore = FindTarget();
        }

        if (targetSiphonophore == null)
            return;
        
        float distanceToTarget = DistanceToTarget();
        float distanceToSpawn = DistanceToPosition(spawnPosition);

        bool weaponIsInRange = CanWeaponHit();
        if (weaponIsInRange) {
            skillManager.ActivateSkill(attackSkill);
            skillManager.ActivateSkill(stunSkill);
        }

        // The first step with any health deficit stamps timeOfFirstDamage, which starts the minion
        // clock; healing is requested every step while a deficit remains.
        if (Siphonophore.TotalHealthDeficit > 0) {
            if (!hasBeenDamaged) {
                hasBeenDamaged = true;
                timeOfFirstDamage = Time.time;
            }
            skillManager.ActivateSkill(healSkill);
        }


        // Asks for the whole shortfall at once, e.g. 1 minion of 3 allowed requests 2.
        if (minionMaster.MinionCount < MaxMinionCount && hasBeenDamaged) {
            TrySpawnMinion(MaxMinionCount - minionMaster.MinionCount);
        }
    }

    private void TrySpawnMinion(int count = 1) {
        if (Time.time < timeToSpawn)
            return;

        // With no spawn skill group or no providers nothing happens and timeToSpawn stays put, so
        // the next step tries again.
        var skillGroup = skillManager.GetSkillGroup(spawnMinionSkill);
        if (skillGroup == null)
            return;
        var abilities = skillGroup.GetAllSkillProviders();
        if (abilities == null || abilities.Count == 0)
            return;

        int cost = spawnMinionSkill.nutritionCost;
        if (!Siphonophore.HasNutrition(cost)) {
            // ungrow the last zooid as an alternative
            Zooid tail = Siphonophore.zooids[Siphonophore.zooids.Count - 1];
            tail.Ungrow();
            growth.UpdateBlueprint();
            timeToSpawn = Time.time + ungrowInterval;
        } else {
            for (int i = 0; i < count; i++) {
                // Each spawn picks a random provider, so one provider may be used more than once.
                var activeAbilityZooid = abilities[Random.Range(0, abilities.Count)];
                activeAbilityZooid.ActivateSkill();
            }
            // The delay scales with quota fill, e.g. 1 minion of 3 allowed waits 10 * 1 / 3, about
            // 3.3 seconds. It uses the count MinionMaster reports right after the activations.
            // Nutrition is charged once per call, whatever count is.
            timeToSpawn = Time.time + spawnInterval * minionMaster.MinionCount / MaxMinionCount;
            Siphonophore.UseNutrition(cost);
        }
    }

    private IEnumerator GrowthCoroutine() {
        WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();
        // Polls once a frame until Siphonophore.Head exists before building ProceduralGrowth.
        while (proceduralGrowth == null) {
            if (Siphonophore.Head != null && proceduralGrowth == null)
                proceduralGrowth = new ProceduralGrowth(Siphonophore);
            yield return null;
        }

        Siphonophore.GetInventory().AddZoidToInventory(minionSpawnerPrefab);

        while (true) {
            proceduralGrowth.GrowStep();
            yield return waitForFixedUpdate;
            yield return waitForFixedUpdate;
            yield return waitForFixedUpdate;
            // GrowStep runs before the lifetime check, so at least one step happens; growth stops
            // once the body is over 10 seconds old.
            if (Siphonophore.Lifetime > 10f)
                break;
        }
    }

    private bool CanWeaponHit() {
        // Tests against the target's bounding circle grown by weaponRange, compared squared: a
        // target radius of 3 gives 11 units, or 121 squared.
        float combinedRadius = targetSiphonophore.RadiusAroundCenterOfMass + weaponRange;
        float sqrCombinedRadius = combinedRadius*combinedRadius;

        Vector2 targetCenterOfMass = targetSiphonophore.CenterOfMass;

        for (int i = 0; i < combatZooids.Count; i++) {
            Zooid combatZooid = combatZooids[i];
            Vector2 combatPosition = combatZooid.rig.position;

            var otherZooids = targetSiphonophore.zooids;
            if ((combatPosition - targetCenterOfMass).sqrMagnitude < sqrCombinedRadius) {
                return true;
            }
        }
        return false;
    }

    private bool ObstacleIsInFront() {
        // Casts 80 percent of the body radius forward 4 units against a fixed layer mask.
        return Physics2D.CircleCast(
                    Siphonophore.Position, 
                    Siphonophore.RadiusAroundCenterOfMass * 0.8f,
                    Math2D.AngleToVector(Siphonophore.Rotation),
                    4f, 131584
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
        return (siphoA.Position - siphoB.Position).magnitude - (siphoA.RadiusAroundCenterOfMass + siphoB.RadiusAroundCenterOfMass);
    }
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

    private void MoveToPosition(Vector2 targetPosition, float angleOffset = 0) {
        Vector2 targetPos = targetSiphonophore == null ? targetPosition : targetSiphonophore.Position;
        float targetAngle = Math2D.Angle((targetPos - Siphonophore.Position).normalized);
        // angleOffset is added to the heading toward the target, or toward the destination when
        // there is no target.
        float targetRotationDelta = Mathf.DeltaAngle(Siphonophore.Rotation, targetAngle + angleOffset);

        Vector2 toPosition = targetPosition - Siphonophore.Position;
        float magnitude = toPosition.magnitude;
        if (magnitude > 1 || Mathf.Abs(targetRotationDelta) > 5) {
            Vector2 direction = toPosition.normalized;
            if (magnitude < 5)
                direction *= magnitude / 5;
            Siphonophore.Move(direction, targetRotationDelta);
        }
    }

    private void MoveZooidTo(Zooid zooid, Vector2 targetPosition) {
        Vector2 zooidPosition = zooid.transform.position;
        Vector2 toPosition = (targetPosition - zooidPosition).normalized;
        Vector2 targetDirection = (targetPosition - Siphonophore.CenterOfMass).normalized;

        float start = zooid.transform.eulerAngles.z;
        float targetRotationDelta = Mathf.DeltaAngle(start, Math2D.Angle(targetDirection));
        // A 30-degree dead zone: only the part of the turn beyond 30 degrees is applied, keeping
        // its sign.
        targetRotationDelta = Mathf.Max(Mathf.Abs(targetRotationDelta) - 30, 0) * Mathf.Sign(targetRotationDelta);

        Debug.DrawLine(zooidPosition, targetPosition, Color.red);
        Debug.DrawRay(zooidPosition, toPosition, Color.blue);

        Siphonophore.Move(toPosition, targetRotationDelta);
    }
}
