/*
 * Builds rich-text descriptions of a zooid for the UI. GetDescription covers what a zooid offers,
 * with its cost coloured by whether the main colony can afford it, followed by its stats and
 * abilities. GetStatusDescription covers a live zooid's health, visible buffs and abilities. Both
 * share helpers that add a heading in singular or plural form, and only when there is something to
 * list.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class ZooidDescriptionFormatter {

    const string greenColor = "#10FF10";

    public static string GetDescription(Zooid zooid) {

        StringBuilder sb = new StringBuilder();
        var info = zooid.info;

        sb.AppendFormat("<size=20>{0}</size>\n", info.UIName);

        // Without a main colony the base cost shows in white; otherwise the colony's full cost
        // shows green when affordable and red when not.
        var costAfterBuff = zooid.info.Cost;
        string color = "white";
        var currentSiphonophore = MainSiphonophore.Instance;
        if(currentSiphonophore!=null) {
            costAfterBuff = currentSiphonophore.GetZooidFullCost(zooid);
            color = costAfterBuff <= currentSiphonophore.Nutrition ? greenColor : "red";
        }

        sb.AppendFormat("<color={0}>Cost: {1}</color>\n", color, costAfterBuff);
        sb.AppendLine(info.UIDescription);
        sb.AppendLine();

        sb.AppendFormat("Max Health: {0}\n", zooid.MaxHealth);
        AppendBonusIfPositive(sb, "Nutrition Capacity", zooid.NutritionCapacity);
        AppendBonusIfPositive(sb, "Energy Capacity", (int)zooid.stats.energyCapacity.Value);
        AppendBonusIfPositive(sb, "Energy Regenerated Per Second", (int)zooid.stats.energyRegeneration.Value);
        AppendAbilities(zooid, sb);
        // Mass and drag are displayed at ten times their physics values.
        sb.AppendFormat("\nMass: {0:G}\nDrag: {1:G}\n", zooid.rigidbodyMass * 10f, zooid.rigidbodyDrag * 10f);


        return sb.ToString();
    }

    /// <summary>
    /// Stats of zero or less are left out entirely.
    /// </summary>
    static void AppendBonusIfPositive(StringBuilder sb, string name, int value) {
        if (value > 0) {
            sb.AppendFormat("<color={0}>+{1} {2}</color>\n", greenColor, value, name);
        }
    }

    public static string GetStatusDescription(Zooid zooid) {
        StringBuilder sb = new StringBuilder();
        var info = zooid.info;

        sb.AppendFormat("<size=20>{0}</size>\n", info.UIName);

        sb.AppendFormat("Health: <color={2}>{0}</color>/{1}\n", zooid.Health, zooid.MaxHealth, zooid.Health < zooid.MaxHealth ? "red" : "white");
        AppendBuffs(zooid, sb);
        AppendAbilities(zooid, sb);


        return sb.ToString();
    }

    static void AppendBuffs(Zooid zooid, StringBuilder sb) {
        // Copied so that hiding invisible buffs does not alter the BuffManager's own list;
        // removing from the end keeps RemoveAt from skipping entries.
        var buffs = new List<BuffManager.ActiveBuff>(zooid.BuffManager.activeBuffs);
        foreach (var buff in GameParameters.Instance.invisibleBuffs) {
            for(int i=buffs.Count-1; i>=0; i--) {
                if(buffs[i].buff == buff) {
                    buffs.RemoveAt(i);
                }
            }
        }

        if(buffs.Count == 1) {
            sb.AppendLine("\nEffect:");
        }
        else if(buffs.Count > 1) {
            sb.AppendLine("\nEffects:");
        }
        foreach(var buff in buffs) {
            sb.AppendFormat(" - {0}\n", buff.buff.name);
        }
    }

    static void AppendAbilities(Zooid zooid, StringBuilder sb) {
        // Each ISkillProvider component on the zooid adds one line with its skill name.
        var abilityProviders = zooid.GetComponents<ISkillProvider>();
        if (abilityProviders.Length == 1) {
            sb.AppendLine("\nAbility:");
        }
        else if (abilityProviders.Length > 1) {
            sb.AppendLine("\nAbilities:");
        }
        foreach (var abilityProvider in abilityProviders) {
            sb.AppendFormat(" - {0}\n", abilityProvider.GetSkill().skillName);
        }
    }
}
