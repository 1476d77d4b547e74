/*
 * Builds and keeps one SkillGroup per distinct Skill on this siphonophore, and keeps the groups in
 * step as zooids are added or removed. On enable it subscribes to the siphonophore's zooid events
 * and rebuilds the list from the current zooids. After that, each physics step ticks every group's
 * cooldown, scaled by the cooldownSpeed stat. Callers look groups up by Skill to activate them or
 * to query cooldown and resources. onSkillChange sends the full skill array whenever a group is
 * created or dropped, and onSkillActivated reports each successful activation.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Manages different skills the cell can use, including mapping player input to specific skills, and checking cooldowns, nutrients, and other resource requirements.
/// </summary>
public class SkillManager : MonoBehaviour
{
    Siphonophore siphonophore;
    public List<SkillGroup> allSkills;

    public event System.Action<Skill[]> onSkillChange;
    public event System.Action<Skill> onSkillActivated;

    private void OnEnable()
    {
        siphonophore = GetComponent<Siphonophore>();

        siphonophore.onZooidAdded += RegisterZooid;
        siphonophore.onZooidRemoved += UnregisterZooid;

        // The list is replaced on every enable, so groups and cooldowns from before are discarded
        // and every cooldown starts over.
        allSkills = new List<SkillGroup>();

        foreach (Zooid target in siphonophore.zooids)
        {
            RegisterZooid(target);
        }
    }

    private void OnDisable()
    {
        siphonophore.onZooidAdded -= RegisterZooid;
        siphonophore.onZooidRemoved -= UnregisterZooid;
    }

    private void FixedUpdate()
    {
        foreach (var group in allSkills)
        {
            group.TickSkillCooldown(siphonophore.stats.cooldownSpeed.Value);
        }
    }

    private void RegisterZooid(Zooid target)
    {
        // One zooid may carry several providers, possibly for different skills, and each one joins
        // the group for its own skill.
        ISkillProvider[] skillProviders = target.GetComponents<ISkillProvider>();
        foreach (var provider in skillProviders)
        {
            Skill skill = provider.GetSkill();
            var group = GetOrCreateSkillGroup(skill);
            group.AddSkillProvider(provider, target);
        }
    }
    private void UnregisterZooid(Zooid target)
    {
        ISkillProvider[] skillProviders = target.GetComponents<ISkillProvider>();
        foreach (var provider in skillProviders)
        {
            Skill skill = provider.GetSkill();
            var group = GetOrCreateSkillGroup(skill);
            group.RemoveSkillProvider(provider);
            // When the last provider of a skill leaves, its group is dropped and listeners receive
            // the shorter skill list.
            if (group.IsEmpty())
            {
                allSkills.Remove(group);
                FireSkillChangeEvent();
            }
        }
    }

    public SkillGroup GetOrCreateSkillGroup(Skill targetSkill)
    {
        var group = GetSkillGroup(targetSkill);
        if (group == null)
        {
            group = new SkillGroup(targetSkill);
            allSkills.Add(group);
            FireSkillChangeEvent();
        }
        return group;
    }

    public void ActivateSkill(Skill skill)
    {
        // Groups are matched by Skill reference, as in GetSkillGroup. A skill with no group is
        // ignored without any event.
        var group = allSkills.FirstOrDefault(x => x.Skill == skill);

        if (group != null)
        {
            bool activated = group.ActivateSkill();

            if (activated && onSkillActivated != null)
                onSkillActivated(skill);
        }
    }

    public float GetCooldownProgress(Skill skill)
    {
        // Both queries expect the skill to have a group. GetSkillGroup returns null for an unknown
        // skill, so the call then throws.
        return GetSkillGroup(skill).GetCooldownProgress();
    }
    public bool HasResourcesToUseSkill(Skill skill)
    {
        return GetSkillGroup(skill).HasResourcesToUseSkill();
    }

    public SkillGroup GetSkillGroup(Skill skill)
    {
        foreach (var group in allSkills)
        {
            if (group.Skill == skill)
                return group;
        }

        return null;
    }

    void FireSkillChangeEvent()
    {
        if (onSkillChange != null)
        {
            // The array follows the order of allSkills, which is the order in which the groups
            // were created.
            Skill[] skillList = new Skill[allSkills.Count];
            for (int i = 0; i < allSkills.Count; ++i)
                skillList[i] = allSkills[i].Skill;

            onSkillChange(skillList);
        }
    }

    /// <summary>
    /// Results are appended to the caller's list, which is not cleared first.
    /// </summary>
    public void GetSkillsOfType(List<SkillGroup> skills, Skill.SkillType targetType)
    {
        foreach (var group in allSkills)
        {
            if (group.Skill.IsSkillOfType(targetType))
            {
                skills.Add(group);
            }
        }
    }

    public List<SkillGroup> GetAllSkillGroups()
    {
        // This returns a new list, so callers can change it without touching allSkills, though the
        // SkillGroup objects themselves are shared.
        List<SkillGroup> result = new List<SkillGroup>();
        foreach (var group in allSkills)
        {
            result.Add(group);
        }
        return result;
    }
}
