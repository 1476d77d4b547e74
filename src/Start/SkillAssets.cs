using System.Collections.Generic;
using UnityEngine;

// The Skill assets under Resources "Skills" (a saved key binding names its skill by skillID), the shell that
// ShellGrower grows, and the buffs: the player's auto buff (hidden from zooid descriptions) and the powerup's.
public static class SkillAssets
{
    public static Skill burstSkill;
    public static Skill shellSkill;
    public static Skill healSkill;
    public static Shell shell;
    public static Buff autoBuff;
    public static Buff powerupBuff;

    public static void Register()
    {
        // Every Mover provides Burst (SkillManager groups providers by their skill): a stronger stroke for 0.35 s.
        burstSkill = CreateSkill("Burst", "burst", 3f, 20, 0, Skill.SkillType.Movement,
            "Every swimming zooid pushes three times as hard for a moment.");
        shellSkill = CreateSkill("Shell", "shell", 12f, 30, 0, Skill.SkillType.Defensive,
            "Grows a shell on the zooid and its neighbours. A shell takes one hit, or breaks after five seconds.");
        healSkill = CreateSkill("Heal", "heal", 8f, 25, 1, Skill.SkillType.Defensive,
            "Spends nutrition to heal the colony's damaged zooids, one point at a time.");
        shell = CreateShell();

        autoBuff = CreateBuff("Colony Vigour", 1000000f, BuffStacking.DontStack, new ZooidType[0]);
        autoBuff.stats.maxHealth.valueBase = 2f;
        powerupBuff = CreateBuff("Frenzy", 10f, BuffStacking.Combine, new[] { ZooidType.Head, ZooidType.Movement });
        powerupBuff.stats.movementForce.valueBase = 0.25f;
        powerupBuff.appliesEffect = true;
        powerupBuff.followingEffect = EffectAssets.CreateFollowingEffect("Frenzy Effect", 1f);

        GameAssets.gameParameters.invisibleBuffs = new[] { autoBuff };
    }

    public static Skill CreateSkill(string skillName, string skillID, float coolDown, int energyCost, int nutritionCost, Skill.SkillType skillType, string description)
    {
        Skill skill = ScriptableObject.CreateInstance<Skill>();
        skill.name = skillName;
        skill.skillName = skillName;
        skill.skillID = skillID;
        skill.description = description;
        skill.icon = StartUI.blankSprite;
        skill.coolDown = coolDown;
        skill.energyCost = energyCost;
        skill.nutritionCost = nutritionCost;
        skill.skillType = skillType;
        Resources.Register("Skills/" + skillName, skill);
        return skill;
    }

    // A blank shell over the zooid that breaks with a puff when it takes a hit or its time is up.
    private static Shell CreateShell()
    {
        GameObject shellObject = new GameObject("Shell");
        Shell shellPrefab = shellObject.AddComponent<Shell>();
        Wire.Set(shellPrefab, "destroyEffect", EffectAssets.CreateSimpleEffect("Shell Break Effect", 0.5f));
        Wire.Set(shellPrefab, "buffsToRemove", new List<Buff>());
        GameObject graphics = new GameObject("Graphics");
        graphics.transform.SetParent(shellObject.transform, false);
        graphics.AddComponent<SpriteRenderer>().sprite = StartUI.blankSprite;
        return shellPrefab;
    }

    // A buff on the given zooid types (all of them when none), adding its stats while it lasts.
    public static Buff CreateBuff(string name, float duration, BuffStacking stackingType, ZooidType[] affectedZooidTypes)
    {
        Buff buff = ScriptableObject.CreateInstance<Buff>();
        buff.name = name;
        buff.duration = duration;
        buff.stackingType = stackingType;
        buff.appliesStats = true;
        buff.stats = new ZooidStats();
        buff.affectedZooidTypes = affectedZooidTypes;
        return buff;
    }
}
