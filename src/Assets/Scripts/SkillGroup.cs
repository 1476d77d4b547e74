/*
 * Collects every provider of one Skill, each paired with the zooid that carries it, and fires them
 * together under one shared cooldown. The siphonophore that pays energy and nutrition is taken
 * from the first zooid added and cleared when the last provider leaves. An activation checks the
 * cooldown and resources, then fires each unstunned provider while nutrition lasts, and restarts
 * the cooldown. The timer only counts down while something calls TickSkillCooldown each physics
 * step.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Griups all sources of the same skill together for better control and organization.
/// </summary>
public class SkillGroup
{
    Skill skill;
    [SerializeField] private Siphonophore sipho;
    private float timeRemaining = 0;

    /// <summary>
    /// The group starts on a full cooldown, so a newly formed skill can't be used until the timer
    /// has been ticked down.
    /// </summary>
    public SkillGroup(Skill s)
    {
        Skill = s;
        timeRemaining = skill.coolDown;
    }

    public Skill Skill { get => skill; private set => skill = value; }

    private Dictionary<ISkillProvider, Zooid> skillProviderToZooid = new Dictionary<ISkillProvider, Zooid>();
    private List<Zooid> zooids = new List<Zooid>();
    private List<ISkillProvider> skillProviders = new List<ISkillProvider>();

    public void AddSkillProvider(ISkillProvider provider, Zooid target)
    {
        // Dictionary.Add throws on a provider that is already present, and it does so before
        // either list is changed.
        skillProviderToZooid.Add(provider, target);
        skillProviders.Add(provider);
        zooids.Add(target);

        if (sipho == null)
            sipho = target.Siphonophore;
    }
    public void RemoveSkillProvider(ISkillProvider provider)
    {
        // The indexer throws KeyNotFoundException for a provider that was never added.
        var target = skillProviderToZooid[provider];
        zooids.Remove(target);
        skillProviderToZooid.Remove(provider);
        skillProviders.Remove(provider);

        if (skillProviderToZooid.Count == 0)
            sipho = null;
    }

    public bool IsEmpty()
    {
        return skillProviderToZooid.Count == 0;
    }

    public bool ActivateSkill()
    {
        if (Skill && (!IsOnCooldown() && HasResourcesToUseSkill()))
        {
            // Energy is paid once per activation, while nutrition is paid per provider that fires.
            // A provider skipped for being stunned or for lack of nutrition still counts toward
            // the restarted cooldown.
            sipho.UseEnergy(skill.energyCost);
            foreach (var provider in skillProviderToZooid)
                if (provider.Value.stats.stunned.Value == 0f && sipho.Nutrition >= (skill.nutritionCost))
                {
                    provider.Key.ActivateSkill();
                    sipho.UseNutrition(skill.nutritionCost);
                }

            timeRemaining = Skill.coolDown;
            return true;
        }
        return false;
    }

    public void TickSkillCooldown(float multiplier)
    {
        if (timeRemaining > 0)
        {
            timeRemaining -= Time.fixedDeltaTime * multiplier;
        }
    }

    public float GetCooldownProgress()
    {
        // Example: with a coolDown of 4 and 1 second remaining, this gives 1 - 0.25 = 0.75. A
        // negative remainder clamps the progress to 1.
        return 1 - Mathf.Clamp01(timeRemaining / Skill.coolDown);
    }

    public bool IsOnCooldown()
    {
        return timeRemaining > 0;
    }

    public bool HasResourcesToUseSkill()
    {
        if (skillProviderToZooid.Count > 0)
        {
            // Energy must strictly exceed its cost, while nutrition may exactly equal its cost.
            return sipho.Nutrition >= skill.nutritionCost && sipho.currentEnergy > skill.energyCost;
        }
        else
            return false;
    }

    public List<Zooid> GetAllZooids()
    {
        return zooids;
    }
    public List<ISkillProvider> GetAllSkillProviders()
    {
        return skillProviders;
    }
}
