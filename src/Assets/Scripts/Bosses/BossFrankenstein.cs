/*
 * Drives a boss Siphonophore. A Start coroutine grows the full blueprint, waits for growth to
 * finish, puts a shell on the head, collects the children of the FoodSpots object, groups skills
 * by type and turns to a random heading, then sets fullyGrown so FixedUpdate can run. Each fixed
 * step, FixedUpdate locks onto the nearest enemy of another faction and picks the combat zooid
 * closest to it. An Idle/Retreating/Attacking state machine then moves either the body home or
 * that zooid onto the target, while firing typed, defensive and directional side skills. When no
 * combat zooids remain it enrages every BossMinionFrankenstein once, and the shell breaks once a
 * single zooid is left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossFrankenstein : MonoBehaviour
{
    public enum ActionState
    {
        Idle,
        Attacking,
        Retreating
    }

    /// <summary>
    /// The setter logs every assignment, including assigning the state the boss is already in.
    /// </summary>
    ActionState CurrentAction
    {
        get
        {
            return currentAction;
        }
        set
        {
            Debug.LogFormat("Changing action state from {0} to {1}", currentAction, value);
            currentAction = value;
        }
    }

    ActionState currentAction;
    Growth growth;
    SkillManager skillManager;
    Siphonophore Siphonophore { get; set; }
    Siphonophore targetSiphonophore;
    Transform targetFoodSpot;
    /// <summary>
    /// This is the same list object the Siphonophore keeps for combat zooids, so its Count follows
    /// zooids added or removed there; the enrage check relies on that.
    /// </summary>
    List<Zooid> combatZooids;
    /// <summary>
    /// Start fills this with one entry per SkillType value, so lookups in UseRandomSkill always
    /// find a list. Each list is reordered in place as skills go on cooldown.
    /// </summary>
    Dictionary<Skill.SkillType, List<SkillGroup>> skillsByType = new Dictionary<Skill.SkillType, List<SkillGroup>>();
    public Skill[] defensiveSkills;

    public Skill[] sideSkills0;
    public Skill[] sideSkills1;
    public Skill[] sideSkills2;
    public Skill[] sideSkills3;
    /// <summary>
    /// Holds four side-skill arrays, indexed by the sector computed in FixedUpdate and filled in
    /// Start from sideSkills0 to sideSkills3.
    /// </summary>
    Skill[][] sideSkills;
    Zooid actionZooid;
    Vector2 spawnPosition;
    List<Transform> foodSpots = new List<Transform>();
    int timesFed;
    int initialZooidValue;
    int initialFoodSpotCount;
    float adaptInterval = .75f;
    float timeToAdapt;
    bool fullyGrown;
    bool enraged;
    /// <summary>
    /// Time.time minus float.MinValue is huge, so recentlyDamaged stays false until the first hit.
    /// </summary>
    float lastDamagedTime = float.MinValue;
    /// <summary>
    /// FixedUpdate reselects the action zooid after this time. It is pushed forward by one second
    /// only when SelectActionZooid finds a zooid.
    /// </summary>
    float timeToRefreshActionZooid;
    const float actionZooidRefreshInterval = 1;

    [SerializeField]
    FollowingEffect invincibilityEffect;
    FollowingEffect invincibilityEffectInstance;
    [SerializeField]
    SimpleEffect invincibilityShieldBreakEffect;
    [SerializeField]
    SimpleEffect enrageEffect;

    IEnumerator Start()
    {
        Siphonophore = GetComponent<Siphonophore>();
        growth = Siphonophore.growth;
        skillManager = GetComponent<SkillManager>();
        spawnPosition = transform.position;
        combatZooids = Siphonophore.zooidsByType[ZooidType.Combat];
        growth.GrowWholeBlueprint();
        sideSkills = new Skill[4][];
        sideSkills[0] = sideSkills0;
        sideSkills[1] = sideSkills1;
        sideSkills[2] = sideSkills2;
        sideSkills[3] = sideSkills3;
        Siphonophore.onDamaged += DamageReceived;
        Siphonophore.transform.rotation = Math2D.AngleToRotation(Random.Range(0f, 360f));

        // Invincibility and everything below need the grown body, so the coroutine yields one
        // frame at a time until growth reports done.
        while (!growth.InitialGrowthComplete)
        {
            yield return null;
        }

        // This is the only call that passes true, so the shell can be gained here and afterwards
        // only lost.
        UpdateInvincibility(true);

        //Get the food spots
        GameObject foodSpotsParent = GameObject.Find("FoodSpots");
        foreach (Transform foodSpot in foodSpotsParent.transform)
        {
            foodSpots.Add(foodSpot);
        }
        initialFoodSpotCount = foodSpots.Count;

        // Initialize skills by type
        foreach (Skill.SkillType skillType in System.Enum.GetValues(typeof(Skill.SkillType)))
        {
            List<SkillGroup> typedSkills = new List<SkillGroup>();
            skillManager.GetSkillsOfType(typedSkills, skillType);
            skillsByType[skillType] = typedSkills;
        }

        // Turn towards some random direction
        float timer = 5f;
        float targetRotation = Random.Range(0f, 360f);
        // Rotates in place for at most five seconds of fixed steps and stops early once within 1
        // degree; e.g. heading 100 toward 40 gives deltaAngle -60, passed to Move as 60.
        while (timer > 0)
        {
            timer -= Time.fixedDeltaTime;
            float deltaAngle = Mathf.DeltaAngle(Siphonophore.Rotation, targetRotation);
            Siphonophore.Move(Vector2.zero, -deltaAngle);
            if (Mathf.Abs(deltaAngle) < 1f)
                break;
            yield return new WaitForFixedUpdate();
        }
        // No yield separates this line from the next, so FixedUpdate never sees fullyGrown without
        // initialZooidValue recorded.
        fullyGrown = true;
        initialZooidValue = Siphonophore.TotalZooidValue;
    }

    private void FixedUpdate()
    {
        if (!fullyGrown)
        {
            return;
        }

        // The current target is kept until it becomes null, then replaced by the nearest enemy.
        if (targetSiphonophore == null)
        {
            targetSiphonophore = FindTarget();
        }

        // With no enemy at all the boss heads back to spawn and skips everything below, including
        // side skills and the enrage check.
        if (targetSiphonophore == null)
        {
            MoveToPosition(spawnPosition);
            return;
        }

        // Placed after the null-target return because SelectActionZooid reads the target's
        // position. The zooid is reselected when missing, dead, or chosen more than one second
        // ago.
        if (actionZooid == null || !actionZooid.Alive || Time.time >= timeToRefreshActionZooid)
        {
            SelectActionZooid();
        }

        // Distances are measured edge to edge: centres 6 apart with radii 2 and 1.5 give 2.5,
        // which is not nearby (under 1), in sight (under 5) and not far (over 10).
        float distanceToTarget = DistanceToTarget();
        bool targetNearby = distanceToTarget < 1f;
        bool targetFar = distanceToTarget > 10f;
        bool targetInSight = distanceToTarget < 5f;
        float distanceToSpawnPosition = DistanceToPosition(spawnPosition);
        // Distance to spawn subtracts the boss radius, so this is true only while the spawn point
        // lies within that radius of the boss centre.
        bool inAggroRange = distanceToSpawnPosition < 0f;
        bool returnRangeVeryFar = distanceToSpawnPosition > 10f;
        float foodThreshold = initialZooidValue * (1f - (timesFed + 2f) / (initialFoodSpotCount + 1f));
        bool needsToEat = Siphonophore.TotalZooidValue <= foodThreshold;
        // DamageReceived sets lastDamagedTime, so this stays true for one second after each hit.
        bool recentlyDamaged = Time.time - lastDamagedTime < 1f;
        bool isDamaged = Siphonophore.TotalHealthDeficit > 0;

        // Combat logic
        switch (CurrentAction)
        {
            // Idle and Retreating share one branch. It pulls the body home, and switches to
            // attacking when at home with the target within 10 or right after a hit, but only if
            // an action zooid exists.
            case ActionState.Idle:
            case ActionState.Retreating:
                {
                    MoveToPosition(spawnPosition);
                    if ((inAggroRange && !targetFar) || recentlyDamaged)
                    {
                        if (actionZooid)
                        {
                            CurrentAction = ActionState.Attacking;
                        }
                    }
                    // While passive, a target within 1 unit triggers a defensive skill; otherwise
                    // a movement skill is used.
                    if (targetNearby)
                    {
                        UseRandomSkill(Skill.SkillType.Defensive);
                    }
                    else
                    {
                        UseRandomSkill(Skill.SkillType.Movement);
                    }
                    break;
                }
            // Attacking steers the chosen zooid to the target's edge. The boss retreats and picks
            // a new zooid when the target is over 10 away, or when the boss is over 10 from spawn
            // with the target touching and no hit in the last second.
            case ActionState.Attacking:
                {
                    if (actionZooid == null)
                    {
                        CurrentAction = ActionState.Retreating;
                    }
                    else
                    {
                        if (!targetNearby)
                        { 
                            UseRandomSkill(Skill.SkillType.Movement);
                        }
                        MoveZooidTo(actionZooid, targetSiphonophore);
                        if (targetFar || (returnRangeVeryFar && targetNearby && !recentlyDamaged))
                        {
                            CurrentAction = ActionState.Retreating;
                            SelectActionZooid();
                        }
                        break;
                    }
                    break;
                }
        }

        // Regardless of current state:
        // 1. React to being attacked
        if (isDamaged)
        {
            UseRandomSkill(defensiveSkills);
        }

        if (recentlyDamaged)
        {
            UseRandomSkill(Skill.SkillType.Movement);
        }

        // 2. Use side skills for kills
        if (Siphonophore.currentEnergy > 100 && targetInSight)
        {
            // Get sideways direction relative from the target
            int sidewaysIndex = Mathf.RoundToInt(Mathf.Repeat(-Math2D.Angle(targetSiphonophore.Position - Siphonophore.Position) + Siphonophore.Rotation - 45, 360) / 90);
            // Repeat keeps the angle in [0,360), but rounding can still reach 4; this folds it
            // back to 0.
            sidewaysIndex = sidewaysIndex % 4;
            UseRandomSkill(sideSkills[sidewaysIndex]);
        }

        // Runs once, when the shared combat list becomes empty, and tells every
        // BossMinionFrankenstein in the scene to enrage.
        if (!enraged && combatZooids.Count == 0)
        {
            var minions = FindObjectsOfType<BossMinionFrankenstein>();
            foreach (var minion in minions)
            {
                minion.Enrage();
            }
            enrageEffect.Create(Siphonophore.Position, 1f);
            enraged = true;
        }

        // Called each step without canGainInvincibility, so it can only take the shell away.
        UpdateInvincibility();
    }

    /// <summary>
    /// Subscribed to onDamaged in Start; it only stamps the time of the hit.
    /// </summary>
    private void DamageReceived()
    {
        lastDamagedTime = Time.time;
    }

    /// <summary>
    /// Picks the combat zooid whose rig is nearest the target by squared distance. With no combat
    /// zooids, actionZooid becomes null and the refresh time is left alone, so the next step tries
    /// again.
    /// </summary>
    private void SelectActionZooid()
    {
        // Find the combat zooid closest to the target
        float closestDistance = float.MaxValue;
        Zooid closestZooid = null;
        var targetPosition = targetSiphonophore.Position;
        foreach (var zooid in combatZooids)
        {
            var zooidPosition = zooid.rig.position;
            var distance = (targetPosition - zooidPosition).sqrMagnitude;
            if (distance < closestDistance)
            {
                closestZooid = zooid;
                closestDistance = distance;
            }
        }
        actionZooid = closestZooid;
        if (closestZooid != null)
        {
            timeToRefreshActionZooid = Time.time + actionZooidRefreshInterval;
        }
    }

    /// <summary>
    /// Activates every listed skill whose group exists and has resources, in array order, rather
    /// than picking one.
    /// </summary>
    private void UseRandomSkill(Skill[] skills)
    {
        foreach (var skill in skills)
        {
            var skillGroup = skillManager.GetSkillGroup(skill);
            if (skillGroup != null && skillGroup.HasResourcesToUseSkill())
            {
                skillManager.ActivateSkill(skill);
            }
        }
    }

    /// <summary>
    /// Only the first group of the type is tried. Once it is on cooldown or empty, it is swapped
    /// with a random other group (the int Random.Range upper bound is exclusive, so the index runs
    /// from 1 to Count-1). For example, [A,B,C] with A cooling becomes [B,A,C] or [C,B,A] for later
    /// calls.
    /// </summary>
    private void UseRandomSkill(Skill.SkillType skillType)
    {
        var skills = skillsByType[skillType];
        if (skills.Count > 0)
        {
            var skillGroup = skills[0];
            if (skillGroup.HasResourcesToUseSkill())
            {
                skillGroup.ActivateSkill();
            }

            if(skillGroup.IsOnCooldown() || skillGroup.IsEmpty())
            {
                // Swap it with a random other skill group
                if(skills.Count > 1)
                {
                    int idx = Random.Range(1, skills.Count);
                    var swap = skills[idx];
                    skills[idx] = skillGroup;
                    skills[0] = swap;
                }
            }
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
                if ((zooid.rig.position - target.rig.position).sqrMagnitude < 2f)
                {
                    return true;
                }
            }
        }
        return false;
    }

    bool ObstacleIsInFront()
    {
        return Physics2D.CircleCast(Siphonophore.Position, Siphonophore.RadiusAroundCenterOfMass, Math2D.AngleToVector(Siphonophore.Rotation), 4f, GameLayers.EnvironmentLayerMask);
    }

    /// <summary>
    /// Distance from the boss centre to the point minus the boss radius; negative when the point is
    /// inside that radius.
    /// </summary>
    float DistanceToPosition(Vector2 position)
    {
        return (Siphonophore.Position - position).magnitude - Siphonophore.RadiusAroundCenterOfMass;
    }

    float DistanceToTarget()
    {
        return DistanceBetween(Siphonophore, targetSiphonophore);
    }

    /// <summary>
    /// Gap between the two bodies' edges; negative when they overlap.
    /// </summary>
    float DistanceBetween(Siphonophore siphoA, Siphonophore siphoB)
    {
        return (siphoA.Position - siphoB.Position).magnitude - (siphoA.RadiusAroundCenterOfMass + siphoB.RadiusAroundCenterOfMass);
    }

    /// <summary>
    /// Scans every live Siphonophore instance by squared distance and returns null when no other
    /// faction is present. global:: names the type because this class also has a property called
    /// Siphonophore.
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
    /// The head shell stays on while more than one zooid remains. Losing it removes the effect,
    /// plays the break effect and triggers slow motion once, because the instance is cleared.
    /// Gaining it requires canGainInvincibility.
    /// </summary>
    void UpdateInvincibility(bool canGainInvincibility = false)
    {
        bool haveInvincibility = invincibilityEffectInstance != null;
        bool deservesInvincibility = Siphonophore.ZooidCount > 1;
        var headZooid = Siphonophore.Head;
        headZooid.protectedByShell = deservesInvincibility;

        if (haveInvincibility)
        {
            if (!deservesInvincibility)
            {
                invincibilityEffectInstance.Remove();
                invincibilityEffectInstance = null;
                invincibilityShieldBreakEffect.Create(Siphonophore.Position, 1f);
                TimeMaster.DoSlowMotionOneShot();
            }
        }
        else
        {
            if (deservesInvincibility && canGainInvincibility)
            {
                invincibilityEffectInstance = invincibilityEffect.Create(headZooid.transform, 1f, false);
            }
        }
    }

    /// <summary>
    /// Moves the body toward targetPosition without turning, and only while it is more than 1 unit
    /// away. Inside 5 units the input shrinks linearly; e.g. 3 units away gives the unit direction
    /// times 0.6.
    /// </summary>
    void MoveToPosition(Vector2 targetPosition)
    {
        var targetDirection = targetSiphonophore == null ? targetPosition : targetSiphonophore.Position;
        float targetAngle = Math2D.Angle((targetDirection - Siphonophore.Position).normalized) - Math2D.Angle(Siphonophore.CenterOfMass - Siphonophore.Position);
        float deltaMoveAngle = 0f;

        Vector2 deltaTargetPosition = targetPosition - Siphonophore.Position;
        float targetDistance = deltaTargetPosition.magnitude;
        if (targetDistance > 1 || Mathf.Abs(deltaMoveAngle) > 5)
        {
            Vector2 v_input = deltaTargetPosition.normalized;
            if (targetDistance < 5)
            {
                v_input *= targetDistance / 5;
            }
            Siphonophore.Move(v_input, deltaMoveAngle);
        }
    }

    /// <param name="positionRadius">How close the zooid should go to the position</param>
    void MoveZooidTo(Zooid zooid, Vector2 targetPosition, float positionRadius = 0f)
    {
        // Returns once the zooid is within its own collider radius of the point, after distance is
        // reduced by positionRadius.
        var zdPos = zooid.transform.position;
        var v_deltaTargetZoid = targetPosition - (Vector2)zdPos;
        var distToTargetZoid = v_deltaTargetZoid.magnitude - positionRadius;
        if (distToTargetZoid < zooid.CircleCollider.radius)
            return;

        // The body moves along the line from zooid to target, but turns by the angle between the
        // zooid's facing and the direction from the body's centre of mass to the target.
        var v_moveDirection = v_deltaTargetZoid.normalized;
        var v_deltaTurnDirection = (targetPosition - Siphonophore.CenterOfMass).normalized;
        var zooidAngle = zooid.transform.eulerAngles.z;
        var targetAngle = Math2D.Angle(v_deltaTurnDirection);
        // This is the signed shortest turn; after the 30-degree dead zone below, 50 becomes 20 and
        // -20 becomes 0.
        var deltaTurnAngle = Mathf.DeltaAngle(zooidAngle, targetAngle);
        // Ignore the first 30 degrees of difference
        deltaTurnAngle = Mathf.Max(Mathf.Abs(deltaTurnAngle) - 30, 0) * Mathf.Sign(deltaTurnAngle);
        Debug.DrawLine(zdPos, targetPosition, Color.red);
        Debug.DrawRay(zdPos, v_moveDirection, Color.blue);
        Siphonophore.Move(v_moveDirection, deltaTurnAngle);
    }

    /// <summary>
    /// Aims at the target's centre of mass and stops short by its radius, so the zooid halts at the
    /// target's edge.
    /// </summary>
    void MoveZooidTo(Zooid zooid, Siphonophore targetSiphonophore)
    {
        MoveZooidTo(zooid, targetSiphonophore.CenterOfMass, targetSiphonophore.RadiusAroundCenterOfMass);
    }
}
