/*
 * Drives a leech zooid that, while its pull skill is active, latches onto the nearest touching
 * enemy that can be damaged. Then it pulls the two bodies together and drains the target at a
 * fixed interval. FixedUpdate owns the game logic: it runs the victim search, releases the target,
 * applies forces and deals damage. Update shapes and animates the LineRenderer from the attachment
 * progress that FixedUpdate's search resets. ActivateSkill opens the pull window by recording a
 * timestamp; FixedUpdate compares that timestamp against SkillDuration.
 */
using UnityEngine;

public class LeechWeapon : ZooidComponent, ISkillProvider
{
	IDamageable victim;
	[SerializeField]
	Collider2D contactCollider;
	/// <summary>
	/// Buffer for contact queries; at most four touching colliders are considered per search.
	/// </summary>
	readonly Collider2D[] contactColliders = new Collider2D[contactColliderCount];
	private const int leechSegmentCount = 7;
	private const int leechSegmentWithCurveKeyCount = 5;
	private const int contactColliderCount = 4;
	float randomTimeOffset;

	Collider2D victimCollider;
	bool victimInsignificant;
	float damageTimer;
	float damageInterval;
	const float damageIntervalRegular = 0.75f;
	const float damageIntervalInsignificantVictim = 0.25f;
	[SerializeField]
	int healAmount = 1;
	[SerializeField]
	Skill pullSkill;
	bool pullSkillActive;
	float pullSkillForceMultiplier = 3;
	float lastSkillActivationTime = float.MinValue;
	/// <summary>
	/// The pull stays active slightly longer than the skill cooldown, so it runs until the skill
	/// can be used again.
	/// </summary>
	private float SkillDuration => pullSkill.coolDown + 0.05f;

	float attachmentSpeed;
	const float attachmentSpeedRegular = 5;
	const float attachmentSpeedInsignificantVictim = 15;

	[SerializeField]
	LineRenderer leechRenderer;
	Vector2 tipPosition;
	Vector3[] leechSegmentPositions;
	AnimationCurve leechSegmentWidthCurve;
	Keyframe[] leechSegmentWidthCurveKeys;

	Vector2 tipVelocity;

	float attachmentProgress;
	[SerializeField]
	bool leechEnergy;
	float victimSearchTimer;
	ContactFilter2D victimFilter;

	AudioSource audioSource;
	[SerializeField]
	AudioClip[] damageSounds;
	[SerializeField]
	[FloatMinMaxSlider(0, 2)]
	FloatMinMax damageSoundPitch;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		leechRenderer.positionCount = leechSegmentCount;
		leechSegmentPositions = new Vector3[leechSegmentCount];
		leechRenderer.SetPositions(leechSegmentPositions);
		leechSegmentWidthCurve = new AnimationCurve();
		leechSegmentWidthCurveKeys = new Keyframe[leechSegmentWithCurveKeyCount];
		for(int i = 0; i < leechSegmentWithCurveKeyCount; ++i)
		{
			// With five keys the positions are 0, 0.25, 0.5, 0.75 and 1, with widths 1, 0.75, 0.5,
			// 0.25 and 0, so the strip narrows from base to tip.
			float progress = (float)i / (leechSegmentWithCurveKeyCount - 1); 
			leechSegmentWidthCurveKeys[i] = new Keyframe(progress, 1 - progress);
		}
		leechSegmentWidthCurve.keys = leechSegmentWidthCurveKeys;
		leechRenderer.widthCurve = leechSegmentWidthCurve;
		// The random offset makes leeches wobble out of step with each other.
		randomTimeOffset = Random.value * 20;
		victimFilter.SetLayerMask(GameLayers.SolidsLayerMask);
		// Triggers are included so that trigger colliders on the solids layers can be caught as
		// victims.
		victimFilter.useTriggers = true;
	}

	void FixedUpdate()
	{
		pullSkillActive = Time.time < lastSkillActivationTime + SkillDuration;

		if(victim == null)
		{
			FindVictim();
		}

		// Without an active pull the leech holds no victim, whether it just found one or not.
		if(!pullSkillActive)
		{
			victim = null;
		}

		if(victim != null)
		{
			// The target is dropped if it dies, if the gap between colliders grows past 0.5 units,
			// or if this zooid is stunned.
			if(!victim.IsAlive() ||
			contactCollider.Distance(victimCollider).distance > 0.5f ||
			Zooid.Stunned)
			{
				victim = null;
				return;
			}

			if(!victimInsignificant)
			{
				var direction = (((MonoBehaviour)victim).transform.position - transform.position).normalized;

				float multiplier = pullSkillActive ? pullSkillForceMultiplier : 1.0f;

				// The pull scales with attachmentProgress, so it builds up as the leech closes in,
				// and the skill multiplier of 3 strengthens it.
				Vector3 force = direction * 1200 * damageIntervalInsignificantVictim * Time.fixedDeltaTime * attachmentProgress * multiplier;
				Zooid.rig.AddForce(force);
				var victimZooid = victim as Zooid;
				if(victimZooid)
				{
					// The victim gets the opposite force, so the two bodies are drawn toward each
					// other.
					victimZooid.rig.AddForce(-force);
				}
			}

			// Inside FixedUpdate, Time.deltaTime equals the fixed step, so the timer counts
			// physics time.
			damageTimer += Time.deltaTime;
			if(damageTimer > damageInterval)
			{
				int damage = Mathf.RoundToInt(Zooid.stats.meleeDamage.Value);
				// Projectile-layer victims take full melee damage every 0.25 seconds, instead of
				// every 0.75 seconds for regular victims.
				if(victimInsignificant)
				{
					victim.Damage(damage, siphonophore);
				}
				else if(leechEnergy)
				{
					var victimZooid = ((MonoBehaviour)victim).GetComponent<Zooid>();
					// Energy moves only if the victim's colony has more than the damage amount;
					// otherwise the victim takes a single point of damage.
					if(victimZooid != null && victimZooid.Siphonophore != null && victimZooid.Siphonophore.currentEnergy > damage)
					{
						victimZooid.Siphonophore.UseEnergy(damage);
						siphonophore.AddEnergy(damage);
					}
					else
					{
						victim.Damage(1, siphonophore);
					}
				}
				else
				{
					victim.Damage(damage, siphonophore);
					// Plain biting damages the victim and gives this colony healAmount
					// regeneration points.
					siphonophore.AddRegenerationPoints(healAmount);
				}
				PlayDamageSound();
				damageTimer = 0.0f;
			}
		}
	}

	void Update()
	{
		if(!Zooid.Alive)
		{
			return;
		}

		float time = Time.time + randomTimeOffset;
		// When idle, the tip bobs on a sine wave and reaches 1 unit out during the pull or 0.3
		// units otherwise.
		Vector2 target = new Vector2(0, Mathf.Sin(time * 3) * 0.1f);
		target.x = pullSkillActive ? 1 : 0.3f;
		float attachmentTarget = 0;

		var monoBehaviourVictim = victim as MonoBehaviour;
		if(monoBehaviourVictim != null)
		{
			// The victim position is converted into the renderer's local space, where the segment
			// positions are expressed.
			target = (Vector2)leechRenderer.transform.InverseTransformPoint(monoBehaviourVictim.transform.position);
			attachmentTarget = 1;
		}
		tipPosition = Vector2.SmoothDamp(tipPosition, target, ref tipVelocity, 0.2f, Mathf.Infinity, Time.deltaTime);
		attachmentProgress = Mathf.SmoothStep(attachmentProgress, attachmentTarget, Time.deltaTime * attachmentSpeed);
		// This maps progress from 0 to 1 onto a back offset from 0.5 to 1.
		float attachmentPosition = attachmentProgress * attachmentProgress * 0.5f + 0.5f;
		for(int i = 0; i < leechSegmentCount; ++i)
		{
			float progress = (float)i / (leechSegmentCount - 1);
			Vector2 backOffset = Vector2.right * (1 - progress) * attachmentPosition;
			Vector2 position = Vector2.Lerp(tipPosition + backOffset, target, progress * attachmentProgress);
			// Raising progress to the fourth power keeps most segments near the base; the middle
			// segment (progress 0.5) sits only 1/16 of the way out.
			leechSegmentPositions[i] = Vector2.Lerp(Vector2.zero, position, Mathf.Pow(progress, 4));
		}

		leechRenderer.SetPositions(leechSegmentPositions);
		for(int i = 0; i < leechSegmentWithCurveKeyCount; ++i)
		{
			float progress = i / (float)(leechSegmentWithCurveKeyCount - 1);
			var key = leechSegmentWidthCurveKeys[i];
			// While attached, each key oscillates between 0.75 and 1.25; when not attached, the
			// lerp sets every key to 1, giving a uniform width.
			float value = Mathf.Clamp01(Mathf.Sin(progress * 8 + time * 10)) / 2 + 0.75f;
			key.value = Mathf.Lerp(1, value, attachmentTarget);
			leechSegmentWidthCurveKeys[i] = key;
		}

		leechSegmentWidthCurve.keys = leechSegmentWidthCurveKeys;
		leechRenderer.widthCurve = leechSegmentWidthCurve;
	}

	void FindVictim()
	{
		if(Zooid.Stunned)
		{
			return;
		}

		if(!pullSkillActive)
		{
			return;
		}
		// Only colliders touching the contact collider and passing the solids-layer filter are
		// candidates.
		int contactCount = contactCollider.GetContacts(victimFilter, contactColliders);
		if(contactCount == 0)
		{
			return;
		}
		float minSqrDistance = float.MaxValue;

		IDamageable newVictim = null;
		Collider2D col = null;
		for(int i = 0; i < contactCount; ++i)
		{
			var collider = contactColliders[i];
			var contactVictim = collider.GetComponent<IDamageable>();
			if(contactVictim == null)
			{
				continue;
			}
			if(!contactVictim.IsAlive())
			{
				continue;
			}
			// Anything with the same owner as this zooid is skipped, so a colony never leeches
			// itself.
			if(contactVictim.GetOwner() == Zooid.GetOwner())
			{
				continue;
			}
			var sqrDistance = Vector2.SqrMagnitude(transform.position - collider.transform.position);
			if(sqrDistance < minSqrDistance)
			{
				minSqrDistance = sqrDistance;
				newVictim = contactVictim;
				col = collider;
				// The projectile-layer check is made per candidate, so the flag matches the
				// nearest valid collider that was picked.
				victimInsignificant = collider.gameObject.layer == GameLayers.ProjectileLayer;
			}
		}

		if(victimInsignificant)
		{
			damageInterval = damageIntervalInsignificantVictim;
			attachmentSpeed = attachmentSpeedInsignificantVictim;
		}
		else
		{
			damageInterval = damageIntervalRegular;
			attachmentSpeed = attachmentSpeedRegular;
		}
		victim = newVictim;
		victimCollider = col;
		// Attachment restarts from zero, so the pull force and the visual latch ramp up again.
		attachmentProgress = 0;
	}
	
	public void ActivateSkill()
	{
		lastSkillActivationTime = Time.time;
	}

	public Skill GetSkill()
	{
		return pullSkill;
	}

	void PlayDamageSound()
	{
		audioSource.pitch = damageSoundPitch.Lerp(Random.value);
		// Random.Range with integers excludes the upper bound, so every clip index is valid.
		audioSource.clip = damageSounds[Random.Range(0, damageSounds.Length)];
		audioSource.Play();
	}
}
