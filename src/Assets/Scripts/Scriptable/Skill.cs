/*
 * Data asset for one skill: its nutrition and energy costs, cooldown, icon and a set of kind
 * flags, with a rich-text tooltip built by GetDescription.
 */
using System;
using UnityEngine;

public class Skill : ScriptableObject
{
	[Flags]
	public enum SkillType
	{
		Offensive = 1 << 0,
		Defensive = 1 << 1,
		Movement = 1 << 2
	}

	public string skillName;
	// Cooldown in seconds
	public float coolDown;
	public Sprite icon;
	public string description;
	public int nutritionCost;
	public int energyCost;
	public string skillID;
	public SkillType skillType;

	public string GetDescription()
	{
		return string.Format("<size=20>{0}</size>\nCooldown: {1}\n<color=yellow>Energy Cost: {2}</color>\n{3}\n{4}",
			skillName, coolDown, energyCost, GetNutritionCostString(), description);
	}

	private string GetNutritionCostString()
	{
		if (nutritionCost == 0)
		{
			return string.Empty;
		}

		return string.Format("<i>Nutrition cost: {0}</i>\n", nutritionCost);
	}

	public bool IsSkillOfType(SkillType wantedType)
	{
		// True when any flag overlaps. For example, Offensive|Movement matches a query for
		// Movement, and a query of 0 never matches.
		return ((skillType & wantedType) != 0);
	}
}
