/*
 * Implements a pooled mine that explodes on contact, on damage or when its lifetime runs out.
 * Explode pushes nearby rigidbodies away along a falloff curve, scatters Cloud instances in a
 * ring, spawns an effect and returns the mine to the pool. Create runs on the prefab: it takes an
 * instance from the pool and starts a Timeout coroutine on that instance, which pulses and swells
 * the sprite before detonating.
 */
using System.Collections;
using UnityEngine;

public class Mine : Poolable, IDamageable
{
	[SerializeField]
	int cloudCount = 5;

	[SerializeField]
	float lifetime = 10;
	[SerializeField]
	float popAnimationDuration = 4;

	[SerializeField]
	FloatMinMax cloudSpawnRadius;
	[SerializeField]
	float explosionForce = 300;
	[SerializeField]
	float explosionForceRadius = 2;
	[SerializeField]
	AnimationCurve explosionForceFalloffCurve;

	[SerializeField]
	Cloud cloudPrefab;

	/// <summary>
	/// The buffer holds up to 16 overlaps per explosion; any extra colliders get no push.
	/// </summary>
	Collider2D[] collisionArray = new Collider2D[16];
	bool alive;
	Siphonophore owner;
	Coroutine activeDespawnCoroutine;
	Collider2D collider;

	[SerializeField]
	SimpleEffect explosionEffect;

	SpriteRenderer spriteRenderer;
	MaterialPropertyBlock propertyBlock;
	Vector3 initialScale;

	void Awake()
	{
		collider = GetComponent<Collider2D>();
		spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		propertyBlock = new MaterialPropertyBlock();
		initialScale = spriteRenderer.transform.localScale;
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		var zooid = collision.gameObject.GetComponent<Zooid>();
		// Contact with the owner's own zooids or with mines from the same owner does not set the
		// mine off.
		if(zooid != null && zooid.Siphonophore == owner)
		{
			return;
		}
		var otherMine = collision.gameObject.GetComponent<Mine>();
		if(otherMine != null && otherMine.owner == owner)
		{
			return;
		}
		Explode();
	}

	void Explode()
	{
		// Clearing alive first means a Damage call made during the explosion cannot start a second
		// one.
		alive = false;
		Vector2 position = transform.position;
		int count = Physics2D.OverlapCircleNonAlloc(position, explosionForceRadius, collisionArray);
		for(int i = 0; i < count; ++i)
		{
			var col = collisionArray[i];
			if(col.gameObject == gameObject)
			{
				continue;
			}

			var rigidbody = col.attachedRigidbody;
			if(rigidbody == null)
			{
				continue;
			}
			Vector2 toCollider = rigidbody.position - position;
			float distance = toCollider.magnitude;
			// Force falls off with distance: with a radius of 2, a body 1 unit away evaluates the
			// curve at 0.5, and a body at the centre evaluates it at 1.
			float force = explosionForceFalloffCurve.Evaluate(1 - (distance / explosionForceRadius));
			rigidbody.AddForce(toCollider.normalized * force * explosionForce);
		}
		// With five clouds the step is 60 degrees, so clouds head near 0, 60, 120, 180 and 240
		// degrees, each jittered by up to half a step.
		float angle = 360.0f / (cloudCount + 1);
		for(int i = 0; i < cloudCount; ++i)
		{
			var direction = Math2D.AngleToRotation(angle * i + Random.Range(-0.5f, 0.5f) * angle);
			var offset = (direction * Vector2.right) * cloudSpawnRadius.Lerp(Random.value);
			cloudPrefab.Create((Vector3)position + offset, direction, owner);
		}
		explosionEffect.Create(position, transform.rotation.eulerAngles.z, initialScale.x);
		StopCoroutine(activeDespawnCoroutine);
		Deinstantiate();
	}

	internal Mine Create(Vector3 position, Quaternion rotation, Siphonophore creator)
	{
		var instance = GetInstanceFromPool(position, rotation) as Mine;
		instance.owner = creator;
		// The coroutine runs on the instance, and its handle is kept so that Explode can stop it.
		instance.activeDespawnCoroutine = instance.StartCoroutine(instance.Timeout());
		instance.alive = true;
		// The prefab's scale is copied onto the instance.
		instance.transform.localScale = transform.localScale;
		return instance;
	}

	IEnumerator Timeout()
	{
		// The brightness and scale left from the previous use of a pooled instance are reset.
		spriteRenderer.GetPropertyBlock(propertyBlock);
		propertyBlock.SetFloat("_ColorBrightness", 1);
		spriteRenderer.SetPropertyBlock(propertyBlock);
		spriteRenderer.transform.localScale = initialScale;

		// Lifetime is stretched by up to 5%; a lifetime of 10 gives 10 to 10.5 seconds.
		float totalLifetime = lifetime + Random.value * lifetime * 0.05f;
		float deathTime = Time.time + totalLifetime;
		// The pop animation fills the last few seconds and is capped at the lifetime; with the
		// defaults the mine waits lifetime minus 4 seconds, then animates for 4.
		float totalPopAnimationDuration = Mathf.Min(popAnimationDuration, lifetime);
		yield return new WaitForSeconds(totalLifetime - totalPopAnimationDuration);
		while(Time.time < deathTime)
		{
			// Progress rises from 0 to 1 over the pop window as deathTime approaches.
			float popAnimationProgress = 1 - ((deathTime - Time.time) / totalPopAnimationDuration);
			
			float scale = 1;
			float pulseTime = Mathf.Abs(Mathf.Sin((deathTime - Time.time) * 20));
			scale += pulseTime * popAnimationProgress * popAnimationProgress * popAnimationProgress * 0.2f;
			scale += popAnimationProgress * 0.2f;
			// At full progress the scale reaches 1.6 plus a pulse of up to 0.2, so at most 1.8
			// times the initial scale.
			scale += popAnimationProgress * popAnimationProgress * popAnimationProgress * 0.4f;
			spriteRenderer.GetPropertyBlock(propertyBlock);
			propertyBlock.SetFloat("_ColorBrightness", 1 + popAnimationProgress * 0.8f + pulseTime * 0.2f * popAnimationProgress);
			spriteRenderer.SetPropertyBlock(propertyBlock);
			spriteRenderer.transform.localScale = initialScale * scale;
			yield return null;
		}
		Explode();
	}

	#region IDamageable
	public Collider2D GetCollider()
	{
		return collider;
	}

	public Object GetOwner()
	{
		return null;
	}

	/// <summary>
	/// Any damage amount detonates a live mine.
	/// </summary>
	public void Damage(int amount, Siphonophore damageSource = null)
	{
		if(alive)
		{
			Explode();
		}
	}

	public bool IsAlive()
	{
		return alive;
	}
	#endregion

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, explosionForceRadius);
	}
}
