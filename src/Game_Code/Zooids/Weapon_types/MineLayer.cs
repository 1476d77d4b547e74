/*
 * Launches a pooled Mine when its skill fires: the mine is spawned half a unit along the zooid's
 * local right axis and pushed in the direction of the zooid's z rotation. A random spin is added,
 * and a reload animation plays if enabled.
 */
using UnityEngine;

public class MineLayer : ZooidComponent, ISkillProvider
{
	public Mine mine;
	public float initialMineForce = 10;
	public Skill skill;
	Collider2D coll;
	Animator animator;
	[SerializeField]
	bool playLaunchAnimation;

	public void Start()
	{
		coll = GetComponent<Collider2D>();
		animator = GetComponent<Animator>();
	}

	public void ActivateSkill()
	{
		if(playLaunchAnimation)
		{
			animator.SetTrigger("ReloadMine");
		}
		Vector3 position = transform.position + (transform.right * 0.5f);
		var instance = mine.Create(position, transform.rotation, siphonophore);
		var rigidbody = instance.GetComponent<Rigidbody2D>();
		rigidbody.AddForce(Math2D.AngleToVector(transform.eulerAngles.z).normalized * initialMineForce);
		// A torque between -1 and 1 gives each mine a different spin.
		rigidbody.AddTorque(Random.Range(-1f, 1f));
	}

	public Skill GetSkill()
	{
		return skill;
	}
}
