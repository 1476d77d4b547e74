/*
 * Drives a computer-controlled siphonophore: each physics step it steers toward a target position
 * and fires skills, and about once a second (or when nutrition changes) it decides what that
 * target should be. The decision pass resets to wandering, keeps or searches for food, then may
 * override with a rival siphonophore to attack or flee from, chosen by a threat score. Movement
 * turns the chosen action into a point, bends it around obstacles with circle casts and hands a
 * direction and turn angle to Siphonophore.Move. The slow decision pass and the per-step movement
 * share currentAction, target, targetSiphonophore and actionZooid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Enemy : MonoBehaviour, IDevelopmentMenuProvider {
	public EnemySettings enemySettings;
	public Siphonophore Siphonophore { get; private set; }
	[SerializeField] bool avoidObstacles = true;
	[SerializeField] bool boss;

	// Target Food
	Transform targetFood;
	/// <summary>
	/// Gap to the target, after subtracting body radii in UseSkills, below which action skills
	/// replace movement skills.
	/// </summary>
	float minDistanceToUseSkills = 5f;
	float targetFoodLastTimeOfChange = float.MinValue;
	/// <summary>
	/// A remembered food stays the target for this many seconds after FindFood picked it; after
	/// that UpdateTarget drops it and searches again.
	/// </summary>
	float targetFoodTimeLimit = 5f;
	// Obstacle check
	float obstacleAvoidanceDirection;
	float obstacleCheckDistance = 7.5f;
	/// <summary>
	/// End times: while Time.time is before obstacleStopReverseTime the enemy backs away, and while
	/// it is before obstacleStopAvoidTime it heads for obstacleAvoidPosition instead of its target.
	/// </summary>
	float obstacleStopReverseTime;
	float obstacleStopAvoidTime;
	Vector2 obstacleAvoidPosition;
	/// <summary>
	/// Reused buffer for the non-allocating food search, so at most 16 foods are considered per
	/// search.
	/// </summary>
	Collider2D[] overlapResults = new Collider2D[16];
	// Wander
	float wanderAngleOffset;
	float wanderDirectionChangeFrequency = .1f;
	bool IsAvoidingObstacles => Time.time < obstacleStopAvoidTime || Time.time < obstacleStopReverseTime;

	// Target final
	[SerializeField] Vector2 targetPosition;
	[SerializeField] Transform target;
	[SerializeField] ActionState currentAction;
	[SerializeField] Zooid actionZooid;

	[SerializeField] SkillManager skillManager;
	float threat; // < 0 means peaceful, > 0 means being attacked
	Siphonophore targetSiphonophore;

	[SerializeField] Buff poisonBuff;
	bool isPoisoned;

	// Debug
	bool IsSpreadingOut { get; set; }
	bool otherFactionNearby;
	bool debugFlanking;

	// Other faction
	float actionableDistanceToOtherFaction = 3f;
	float otherFactionMultiplier = 100f;

	// personality
	float threatPassiveness;
	float bravery;
	/// <summary>
	/// Offsets the Perlin noise input so enemies at the same place still wander in different
	/// directions.
	/// </summary>
	float seed;
	/// <summary>
	/// Scales this enemy's own zooid weight in CalculateThreat; above 1 it rates itself stronger
	/// and leans toward attacking.
	/// </summary>
	float aggressiveness = 1f;

	/// <summary>
	/// Components are resolved here because OnEnable, which runs after Awake, subscribes to their
	/// events straight away.
	/// </summary>
	void Awake() {
		Siphonophore = GetComponent<Siphonophore>();
		skillManager = Siphonophore.GetComponent<SkillManager>();
		seed = UnityEngine.Random.value * 1000;
	}

	void OnEnable() {
		StartCoroutine(TargetUpdateCoroutine());
		Siphonophore.onNutritionChanged += UpdateTarget;
		skillManager.onSkillChange += UpdateAvailableSkills;
	}

	/// <summary>
	/// Undoes exactly what OnEnable did, so re-enabling leaves one update loop and one handler per
	/// event.
	/// </summary>
	void OnDisable() {
		StopAllCoroutines();
		Siphonophore.onNutritionChanged -= UpdateTarget;
		skillManager.onSkillChange -= UpdateAvailableSkills;
	}

	void Start() {
		// Personality is rolled once; building the skill lists here means availableSkills has an
		// entry for every state before UseSkills or DevelopmentGUI index it.
		threatPassiveness = boss ? 0 : UnityEngine.Random.Range(5f, 30f);
		bravery = UnityEngine.Random.Range(0f, 100f);
		obstacleAvoidanceDirection = UnityEngine.Random.value > .5f ? 1 : -1;
		UpdateAvailableSkills(null);
	}

	void FixedUpdate() {
		if (Siphonophore.Alive) {
			DoMovement();
			UseSkills();
		}
	}

	// Not running every frame to reduce cost
	IEnumerator TargetUpdateCoroutine() {
		while (true) {
			// The first decision comes one second after enabling; until then the serialized
			// currentAction and target are used.
			yield return new WaitForSeconds(1);
			UpdatePoisoned();
			UpdateTarget();
		}
	}

	/// <summary>
	/// Sets isPoisoned when any zooid carries poisonBuff; the flag lets obstacle avoidance pass
	/// through clouds and, in CalculateThreat, pushes a wounded, poisoned enemy away from faster
	/// rivals.
	/// </summary>
	void UpdatePoisoned() {
		isPoisoned = false;
		if (poisonBuff == null) {
			return;
		}

		foreach (Zooid zooid in Siphonophore.zooids) {
			if (zooid.BuffManager.HasBuff(poisonBuff)) {
				isPoisoned = true;
				break;
			}
		}
	}

	/// <summary>
	/// Decisions are layered: a recent food is kept, otherwise food is searched for, and rivals are
	/// weighed either when idle with a Brave or higher setting, or whenever health is missing with
	/// an Active or higher setting. So feeding can only be interrupted when the enemy is hurt.
	/// </summary>
	void UpdateTarget() {
		// Default: wanter
		currentAction = ActionState.Wandering;
		threat = 0;
		actionZooid = null;
		target = null;
		targetSiphonophore = null;

		Vector2 position = Siphonophore.Position;

		// Search for food
		if (targetFood && targetFood.gameObject.activeInHierarchy && Time.time - targetFoodLastTimeOfChange < targetFoodTimeLimit) {
			target = targetFood;
			targetPosition = targetFood.position;
			currentAction = ActionState.Feeding;
			actionZooid = GetActionZooid(targetPosition, ZooidType.Utility);
			if (actionZooid == null) {
				actionZooid = Siphonophore.Head;
			}
		}

		if (currentAction == ActionState.Wandering) {
			FindFood();
		}

		// Target nearby siphonophores and decide action based on them
		bool isUnderAttack = Siphonophore.TotalHealthDeficit > 0 && enemySettings.aggresivenessTowardsOtherBreed >= AggressivenesstowardsOtherBreedState.Active;
		bool shouldDecideOnAdvesaries = (enemySettings.aggresivenessTowardsOtherBreed >= AggressivenesstowardsOtherBreedState.Brave) && (currentAction == ActionState.Wandering);
		if (shouldDecideOnAdvesaries || isUnderAttack) {
			Siphonophore biggestThreat = FindBiggestThreat(ref threat);
			// Example: with threatPassiveness 12, a threat of -15 passes (15 > 12) and leads to an
			// attack, while -8 is ignored unless the enemy is under attack.
			bool isBrave = Mathf.Abs(threat) > threatPassiveness;
			if ((isBrave || isUnderAttack) && biggestThreat) {
				TakeActionOnThreat(threat, biggestThreat);
			}
		}
	}

	// Obstacle avoidance
	Vector2 AvoidObstacles(Zooid movedZooid, Vector2 targetPosition) {
		if (!avoidObstacles) {
			return targetPosition;
		}

		float zooidRadius = Siphonophore.RadiusAroundCenterOfMass;
		Vector2 zooidCenter = Siphonophore.CenterOfMass;
		var direction = (targetPosition - zooidCenter).normalized;
		// Start position for the raycast
		var start = zooidCenter + direction * zooidRadius;
		var distance = (targetPosition - start).magnitude;
		// Decides how far we will check for obstacles
		var raycastDistance = Mathf.Min(distance - zooidRadius, obstacleCheckDistance + zooidRadius * .1f);
		// Can't check for obstacles
		if (raycastDistance < 0) {
			return targetPosition;
		}

		// Point behind the centre, opposite the target direction, used when backing away.
		Vector2 reverseAvoidPosition = zooidCenter - direction * raycastDistance;

		if (Time.time < obstacleStopReverseTime) {
			return reverseAvoidPosition;
		} else if (Time.time < obstacleStopAvoidTime) {
			return obstacleAvoidPosition;
		}

		int layerMask = GameLayers.EnvironmentLayerMask;
		// Clouds only block the cast when not poisoned, so a poisoned enemy steers straight
		// through them.
		if (!isPoisoned) {
			layerMask |= GameLayers.CloudLayerMask;
		}

		float raycastRadius = zooidRadius * .75f;

		// Check for obstacles
		RaycastHit2D obstacleHit = Physics2D.CircleCast(start, raycastRadius, direction, raycastDistance, layerMask);
		bool foundObstacle = obstacleHit.collider != null;

		if (foundObstacle) {
			if (obstacleHit.distance < obstacleCheckDistance * .5f) {
				obstacleStopReverseTime = Time.time + UnityEngine.Random.value * .5f + .2f;
				wanderAngleOffset += 90;

				return reverseAvoidPosition;
			}

			// Avoid obstacle
			obstacleStopAvoidTime = Time.time + UnityEngine.Random.value * .1f;
			// Get the top/bottom from spinal to entirely avoid it
			obstacleAvoidPosition = zooidCenter + new Vector2(direction.y, -direction.x) * raycastDistance  * obstacleAvoidanceDirection;
			return obstacleAvoidPosition;
		}

		return targetPosition;
	}

	// If target does not have a siphonophore = food
	void FindFood() {
		// Can't feed atm
		if (!Siphonophore.CanAddNutrition(1)) {
			return;
		}

		Vector2 position = Siphonophore.Position;

		// Search for food
		int result = Physics2D.OverlapCircleNonAlloc(position, enemySettings.foodCheckRange + Siphonophore.RadiusAroundCenterOfMass, overlapResults, GameLayers.FoodLayerMask);
		if (result > 0) {
			int randomFood = UnityEngine.Random.Range(0, Mathf.Clamp(result, 0, overlapResults.Length));
			targetFood = overlapResults[randomFood].transform;
			target = targetFood;
			targetFoodLastTimeOfChange = Time.time;
			currentAction = ActionState.Feeding;
			actionZooid = GetActionZooid(targetFood.position, ZooidType.Utility);
			if (actionZooid == null) {
				actionZooid = Siphonophore.Head;
			}
		}
	}

	/// <summary>
	/// Keeps the candidate whose threat has the largest absolute value, ties going to the earlier
	/// one. UpdateTarget passes threat in as 0, so a candidate scoring exactly 0 is never chosen
	/// and null comes back when every score is 0.
	/// </summary>
	Siphonophore FindBiggestThreat(ref float threat) {
		Siphonophore biggestThreat = null;
		var siphonophores = Siphonophore.instances;

		foreach (Siphonophore otherSiphonophore in siphonophores) {
			// Don't target itself or null SIphonophores
			if (otherSiphonophore == Siphonophore || otherSiphonophore == null) {
				continue;
			}

			bool isSameFaction = otherSiphonophore.Faction == Siphonophore.Faction;
			// Don't target own faction
			if (isSameFaction && !enemySettings.attackOwnFaction) {
				continue;
			}

			// Calculate otherzooids threat
			float otherThreat = CalculateThreat(otherSiphonophore);
			// Absolute value = differences between both, doesn't matter if is negative or positive. It's a strong threat. Negative means it prefers not to attack, while positive prefers attacking

			if (Mathf.Abs(otherThreat) > Mathf.Abs(threat)) {
				threat = otherThreat;
				biggestThreat = otherSiphonophore;
			}
		}

		return biggestThreat;
	}

	/// <summary>
	/// Positive results mean flee and negative mean attack. Example: self 4 consumption + 2 combat
	/// = 10, other 6 + 1 combat = 9, aggressiveness 1 gives (9 - 10) / 19 * 2 ≈ -0.11; at full
	/// health with bravery 50 that becomes ≈ -50.1, and an adjusted distance of 2 halves it to ≈
	/// -25.05.
	/// </summary>
	float CalculateThreat(Siphonophore otherSiphonophore) {
		bool isSameFaction = otherSiphonophore.Faction == Siphonophore.Faction;

		Vector2 position = Siphonophore.Position;
		Vector2 otherSiphoPosition = otherSiphonophore.Position;

		// Negative is good for us, we are larger. Combat zooids weigh three times as much as consumption zooids
		var zooidsLength = Siphonophore.ConsumptionZooidCount + Siphonophore.CombatZooidCount * 3;
		var otherZooidsLength = otherSiphonophore.ConsumptionZooidCount + otherSiphonophore.CombatZooidCount * 3;
		var totalZooidsLength = otherZooidsLength + zooidsLength;
		// With aggressiveness 1 this lies between -2 (only we have zooids) and 2 (only they do).
		var zooidsDifference = (otherZooidsLength - zooidsLength * aggressiveness) / totalZooidsLength * 2;

		// Don't enter combat if don't have combat zooids
		if (Siphonophore.CombatZooidCount == 0 && zooidsDifference < 0) {
			return 0;
		}

		// Final threat values
		var threat = zooidsDifference;

		// Low health raises the threat
		float healthPercentage = ((float)Siphonophore.Statistics.TotalHealth / (float)Siphonophore.Statistics.MaxTotalHealthHistorical);
		// Example: at half health this adds 7.5, pushing toward fleeing.
		threat += (1 - healthPercentage) * 15;

		// A poisoned enemy facing a rival with more than half its movement power gets an extra (1
		// - health) * 100 when it was leaning toward attacking.
		if (otherSiphonophore.TotalMovementPower * 2 > Siphonophore.TotalMovementPower && isPoisoned) {
			if (threat < 0) {
				threat += (1 - healthPercentage) * 100;
			}
		}

		// Is aggro to any new people that might try passing
		if (enemySettings.aggresivenessTowardsOtherBreed >= AggressivenesstowardsOtherBreedState.Paranoic && !isSameFaction) {
			threat *= 10;
		}

		// Check if is player AND has the same faction
		if (MainSiphonophore.Instance && otherSiphonophore.Faction == MainSiphonophore.Instance.Faction) {
			// Multiply threat by x
			threat *= 4;
		}

		// Bravery, scaled by remaining health, pulls the score toward attacking, but only when
		// combat zooids exist.
		threat -= Siphonophore.CombatZooidCount > 0 ? bravery * healthPercentage : 0;

		// Calculate distance
		var distance = Mathf.Abs((otherSiphoPosition - position).magnitude - Siphonophore.RadiusAroundCenterOfMass - otherSiphonophore.RadiusAroundCenterOfMass);
		var distanceProximity = distance / Siphonophore.RadiusAroundCenterOfMass;
		var adjustedDistance = Mathf.Max(0.5f, distanceProximity - enemySettings.aggroRange);

		// Use bigger divider. Bigger the more aggre
		threat /= adjustedDistance;

		return threat;
	}

	// Threat = 0 means is left alone, > 0 means is attacking us, < 0 means is running away from us
	void TakeActionOnThreat(float threat, Siphonophore otherSiphonophore) {
		this.threat = threat;
		target = otherSiphonophore.transform;
		targetSiphonophore = otherSiphonophore;

		Vector2 position = Siphonophore.Position;
		Vector2 otherSiphonophorePosition = otherSiphonophore.Position;

		if (threat > 0 && !boss) {
			// Mirror of the rival through our own position: a rival 3 units east gives a point 3
			// units west.
			targetPosition = 2 * position - otherSiphonophorePosition;
			currentAction = ActionState.Fleeing;
		} else {
			targetPosition = otherSiphonophorePosition;
			currentAction = ActionState.Attacking;
			actionZooid = GetActionZooid(targetPosition, ZooidType.Combat);
		}
	}

	/// <summary>
	/// Returns the zooid of that type nearest the point by squared distance, or null when none
	/// exist, in which case callers fall back to the head.
	/// </summary>
	Zooid GetActionZooid(Vector2 target, ZooidType zooidType) {
		var zooidsByType = Siphonophore.zooidsByType[zooidType];
		Zooid keyZooid = null;
		float shortestDistance = float.MaxValue;
		foreach (Zooid zooid in zooidsByType) {
			var sqrMagnitude = ((target - (Vector2) zooid.transform.position).sqrMagnitude);
			if (sqrMagnitude < shortestDistance) {
				keyZooid = zooid;
				shortestDistance = sqrMagnitude;
			}
		}

		return keyZooid;
	}

	/// <summary>
	/// One reusable list per action state; TryUsingSkill reorders these lists in place to rotate
	/// between skills.
	/// </summary>
	Dictionary<ActionState, List<SkillGroup>> availableSkills = new Dictionary<ActionState, List<SkillGroup>>();
	List<SkillGroup> movementSkills = new List<SkillGroup>();

	/// <summary>
	/// Called from Start with null and on every skill change; the argument is not used, and each
	/// list is refilled from the skill manager.
	/// </summary>
	void UpdateAvailableSkills(Skill[] changedSkills) {
		// Build skill lists
		foreach (ActionState actionState in Enum.GetValues(typeof(ActionState))) {
			List<SkillGroup> skillsToUpdate;
			if (!availableSkills.TryGetValue(actionState, out skillsToUpdate)) {
				skillsToUpdate = new List<SkillGroup>();
				availableSkills.Add(actionState, skillsToUpdate);
			}

			skillManager.GetSkillsOfType(skillsToUpdate, GetSkillTypeForAction(actionState));
		}

		movementSkills.Clear();
		skillManager.GetSkillsOfType(movementSkills, Skill.SkillType.Movement);
	}

	/// <summary>
	/// Wandering and Feeding fall through to offensive skills.
	/// </summary>
	Skill.SkillType GetSkillTypeForAction(ActionState state) {
		switch (state) {
			case ActionState.Attacking: return Skill.SkillType.Offensive;
			case ActionState.Fleeing: return Skill.SkillType.Defensive;
		}

		return Skill.SkillType.Offensive;
	}

	/// <summary>
	/// Uses the action zooid, or the root transform if none, to measure the gap to the target minus
	/// both radii; under minDistanceToUseSkills it tries the current action's skills, otherwise
	/// movement skills.
	/// </summary>
	void UseSkills() {
		if (currentAction == ActionState.Wandering) return;

		Vector2 actionZooidPosition;
		if (actionZooid == null) {
			actionZooidPosition = transform.position;
		} else {
			actionZooidPosition = actionZooid.transform.position;
		}
		float distanceFromTarget = (actionZooidPosition - targetPosition).magnitude;
		distanceFromTarget -= Siphonophore.RadiusAroundCenterOfMass;
		if (targetSiphonophore) {
			// Remove more distance if there's a siphonophore target
			distanceFromTarget -= targetSiphonophore.RadiusAroundCenterOfMass;
		}
		bool canUseDistanceSkills = distanceFromTarget < minDistanceToUseSkills;

		if (canUseDistanceSkills) {
			TryUsingSkill(availableSkills[currentAction]);
		} else {
			TryUsingSkill(movementSkills);
		}
	}

	/// <summary>
	/// Tries only the head of the list each step. After activating it, or when it is on cooldown or
	/// has no zooids, the head is swapped with a random element (possibly itself), so later steps
	/// cycle through the other skills.
	/// </summary>
	void TryUsingSkill(List<SkillGroup> skills) {
		// No skill available
		if (skills.Count == 0) {
			return;
		}

		SkillGroup skill = skills[0];

		// Move to next skill if can't cast
		bool moveToNextSkill = false;
		// Cooldown
		moveToNextSkill |= skill.IsOnCooldown();
		// No zooids of this skill
		moveToNextSkill |= skill.GetAllZooids().Count == 0;
		// Check if can use it
		if (skill.HasResourcesToUseSkill()) {
			skill.ActivateSkill();
			moveToNextSkill = true;
		}

		if (moveToNextSkill) {
			// Shuffle and decide on next skill
			var indexOfSkillToSwap = UnityEngine.Random.Range(0, skills.Count);
			skills[0] = skills[indexOfSkillToSwap];
			skills[indexOfSkillToSwap] = skill;
		}
	}

	/// <summary>
	/// Recomputes targetPosition every step from the live target transform, so moving targets are
	/// followed between decision passes; Feeding takes the final branch.
	/// </summary>
	void DoMovement() {
		if(target == null || currentAction == ActionState.Wandering) {
			// Wandering aims three body radii out along the wander direction.
			targetPosition = Siphonophore.Position + GetWanderDirection() * Siphonophore.RadiusAroundCenterOfMass * 3;
		} else if(currentAction == ActionState.Fleeing) {
			targetPosition =  2 * Siphonophore.Position - (Vector2) target.transform.position;
		} else if(currentAction == ActionState.Attacking) {
			targetPosition = target.transform.position;

			debugFlanking = false;
			Vector2 position = Siphonophore.Position;
			float distanceFromTarget = (position - targetPosition).magnitude;
			// Flanking
			bool isSlower = Siphonophore.MassPerMovementForce < targetSiphonophore.MassPerMovementForce;
			bool isOutsideRange = distanceFromTarget > Siphonophore.RadiusAroundCenterOfMass + targetSiphonophore.RadiusAroundCenterOfMass;
			// Only attempt to flank slower targets and other attack if outside range
			if(isSlower && isOutsideRange) {
				// Debug stuff
				debugFlanking = true;
				var directionAgainstOpponent = (targetPosition - position).normalized;
				// 90 degrees axis towards the direction we prefer to flank
				var normalDirection = new Vector2(directionAgainstOpponent.y, -directionAgainstOpponent.x) * targetSiphonophore.RadiusAroundCenterOfMass * obstacleAvoidanceDirection;
				var flankPosition = targetPosition + normalDirection;
				targetPosition = flankPosition;
			}
		} else {
			targetPosition = target.transform.position;
		}

		MoveToTarget(targetPosition);
	}

	/// <summary>
	/// Translation points from the moved zooid to the adjusted target, while the turn angle uses
	/// the direction from the centre of mass.
	/// </summary>
	void MoveZooidTo(Zooid zooid, Vector2 targetPosition) {
		targetPosition = AvoidObstacles(zooid, targetPosition);
		var zooidPosition = zooid.transform.position;
		Vector2 directionAgainstTarget = (targetPosition - (Vector2) zooidPosition).normalized;
		Vector2 closestDirection = (targetPosition - Siphonophore.CenterOfMass).normalized;

		// Angle towards direction
		float currentAngle = zooid.transform.eulerAngles.z;
		float directionAngle = Mathf.DeltaAngle(currentAngle, Math2D.Angle(closestDirection));

		bool isSpinning = Mathf.Sign(directionAngle) == Mathf.Sign(Siphonophore.AngularVelocity);
		float currentAngularVelocity = Mathf.Abs(Siphonophore.AngularVelocity);
		// Example: a lone zooid already spinning toward the goal at angular velocity 3 has its
		// turn angle divided by 9, which damps overshoot.
		if (isSpinning && currentAngularVelocity > 1 && Siphonophore.ZooidCount == 1) {
			directionAngle /= currentAngularVelocity * currentAngularVelocity;
		}

		// Reduce direction vector if doing nothing
		if (currentAction == ActionState.Wandering) {
			// Wandering pushes at 80% strength.
			directionAgainstTarget *= .8f;
		}

		Siphonophore.Move(directionAgainstTarget, directionAngle);
	}

	void MoveToTarget(Vector2 target) {
		Zooid actionZooid = this.actionZooid == null ? Siphonophore.Head : this.actionZooid;
		MoveZooidTo(actionZooid, target);
	}

	/// <summary>
	/// Perlin noise over position and time gives a smoothly drifting angle; scaling position by 0.1
	/// means it changes noticeably only over several units. Faction members within
	/// spreadOutDistance add a push away, weighted by 1 / (d² + 1), skipped while avoiding
	/// obstacles.
	/// </summary>
	Vector2 GetWanderDirection() {
		var distanceToMove = enemySettings.spreadOutDistance;
		// Stop spreading out while dodging obstacles
		Vector2 spreadOutDirection = Vector2.zero;
		IsSpreadingOut = false;
		if (distanceToMove > 0 && !IsAvoidingObstacles) {
			foreach (Siphonophore otherSiphonophore in Siphonophore.Faction.members) {
				// Don't move to myself
				if (otherSiphonophore == Siphonophore) {
					continue;
				}

				// Update direction because only we can see it
				var distanceBetween = DistanceBetween(Siphonophore, otherSiphonophore);
				if(distanceBetween < distanceToMove) {
					spreadOutDirection += (Siphonophore.Position - otherSiphonophore.Position)/(distanceBetween * distanceBetween + 1) *  distanceToMove * .5f;
					// Debug
					IsSpreadingOut = true;
				}
			}

			if (IsSpreadingOut) {
				DebugUtils.DrawCross(Siphonophore.Position + spreadOutDirection, .5f, Color.green);
				Debug.DrawLine(Siphonophore.Position, Siphonophore.Position + spreadOutDirection, Color.green);
			}
		}

		Vector2 changeDirectionPosition = new Vector2(Siphonophore.Position.x, Siphonophore.Position.y) * wanderDirectionChangeFrequency;
		// Including obstacleStopReverseTime shifts the noise input after each reverse, so the
		// wander angle changes.
		float wanderAngle = 360f * Mathf.PerlinNoise(changeDirectionPosition.x + seed + obstacleStopReverseTime + Time.time * .05f, changeDirectionPosition.y) + wanderAngleOffset;
		return Math2D.AngleToVector(wanderAngle) + spreadOutDirection;
	}

	/// <summary>
	/// Gap between the two bodies' edges; negative when they overlap.
	/// </summary>
	float DistanceBetween(Siphonophore siphoA, Siphonophore siphoB) {
		return (siphoA.Position - siphoB.Position).magnitude - (siphoA.RadiusAroundCenterOfMass + siphoB.RadiusAroundCenterOfMass);
	}

	/// <summary>
	/// Draws a 200 by 150 box centred on the enemy. WorldToScreenPoint measures y from the bottom
	/// while GUI measures it from the top, hence the flip.
	/// </summary>
	public void DevelopmentGUI() {
		// Convert position to display position
		Vector3 onScreenPosition = Camera.main.WorldToScreenPoint(Siphonophore.Position);
		onScreenPosition.y = Screen.height - onScreenPosition.y;
		Vector3 size = new Vector3(200, 150);
		onScreenPosition -= size / 2;
		Rect rect = new Rect(onScreenPosition, size);

		// Debug
		GUILayout.BeginArea(rect);
		var debugStringBuilder = new StringBuilder();
		debugStringBuilder.AppendFormat("Threat: {0:F}\n", threat);
		debugStringBuilder.AppendFormat("Passiveness: {0:F}\n", threatPassiveness);
		debugStringBuilder.AppendFormat("Bravery: {0:F}\n", bravery);
		debugStringBuilder.AppendFormat("State: {0}\n", currentAction.ToString());
		var skillList = availableSkills[currentAction];
		debugStringBuilder.AppendFormat("Next Skill: {0}\n", skillList.Count > 0 ? skillList[0].Skill.skillName : "none");
		debugStringBuilder.AppendLine(Siphonophore.Faction != null ? Siphonophore.Faction.name : "No Faction");
		debugStringBuilder.AppendLine(enemySettings.aggresivenessTowardsOtherBreed.ToString());
		if(otherFactionNearby) {
			debugStringBuilder.Append("[Other Faction Nearby]");
		}
		if(debugFlanking) {
			debugStringBuilder.Append("[Flanking]");
		}
		if(IsAvoidingObstacles) {
			debugStringBuilder.Append("[Avoiding Obstacles]");
		}
		if(IsSpreadingOut) {
			debugStringBuilder.Append("[Spreading Out]");
		}
		GUILayout.Label(debugStringBuilder.ToString());
		GUILayout.EndArea();
	}

	enum ActionState {
		Wandering,
		Attacking,
		Fleeing,
		Feeding
	}
}
