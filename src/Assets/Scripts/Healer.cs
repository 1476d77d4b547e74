/*
 * Adds its heal amount as regeneration points to the owning siphonophore when the skill activates.
 */
using UnityEngine;

public class Healer : ZooidComponent, ISkillProvider
{
	public void ActivateSkill()
	{
		this.siphonophore.AddRegenerationPoints(this.healAmount);
	}

	public Skill GetSkill()
	{
		return this.skill;
	}

	public Skill skill;

	public int healAmount = 1;
}
