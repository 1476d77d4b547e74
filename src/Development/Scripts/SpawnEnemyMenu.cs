/*
 * Development page that spawns enemy siphonophores at a clicked point. Each one is either a copy
 * of the player's build or built from a blueprint asset that was loaded when the menu was
 * constructed. The constructor prepares one click action per option. MenuGUI lets the user pick a
 * faction, an aggressiveness level, bonus nutrition and aggro range. Each spawn grows the whole
 * blueprint, then passes the creature to InitializeOpponentCreature, which applies the values
 * selected at the moment of the click.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DevelopmentMenu
{
    class SpawnEnemyMenu : DevelopmentMenuEntry
    {
        Siphonophore siphonophorePrefab;
        SiphonophoreBlueprintAsset[] blueprints;
        EnemySettings.AggresivenessLevel aiType;
        Faction[] factions;
        string[] factionNames;
        int selectedFaction;
        List<MouseAction> spawnActions = new List<MouseAction>();
        float aggroRange = 50;
        private int bonusNutrition = 20;

        public SpawnEnemyMenu(Siphonophore siphonophorePrefab, Faction[] factions)
        {
            this.siphonophorePrefab = siphonophorePrefab;
            this.factions = factions;
            // Built once; the selection grid shows these names in order, so selectedFaction
            // indexes factions directly.
            factionNames = factions.Select(a => a.name).ToArray();
            spawnActions.Add(new MouseAction(
                "Clone Player",
                (position) =>
                {
                    Siphonophore s = Object.Instantiate(siphonophorePrefab, position, Quaternion.identity);
                    Growth g = s.GetComponent<Growth>();
                    // The spawned creature takes the result of Clone on the player's current
                    // blueprint instead of the player's blueprint object itself.
                    g.Blueprint = MainSiphonophore.Instance.growth.Blueprint.Clone();
                    g.GrowWholeBlueprint();
                    InitializeOpponentCreature(s);
                }));

            // Only blueprint assets loaded at construction get an action; assets loaded later are
            // not listed.
            blueprints = Resources.FindObjectsOfTypeAll<SiphonophoreBlueprintAsset>();
            foreach (var blueprint in blueprints)
            {
                // Each iteration's blueprint is captured by its own lambda, so every action spawns
                // its own blueprint.
                spawnActions.Add(new MouseAction(
                    "Spawn " + blueprint.name,
                    (position) =>
                    {
                        Siphonophore s = Object.Instantiate(siphonophorePrefab, position, Quaternion.identity);
                        Growth g = s.GetComponent<Growth>();
                        g.BlueprintAsset = blueprint;
                        g.GrowWholeBlueprint();
                        InitializeOpponentCreature(s);
                    }));
            }
        }

        public override string Name
        {
            get { return "Spawn Enemy Menu"; }
        }

        void InitializeOpponentCreature(Siphonophore siphonophore)
        {
            // Faction, aggressiveness, aggro range and bonus nutrition are read from the fields at
            // spawn time, so menu changes affect only later spawns.
            siphonophore.Faction = factions[selectedFaction];
            Enemy enemy = siphonophore.GetComponent<Enemy>();

            // The settings are read into a local, changed, and then assigned back to
            // enemy.enemySettings.
            EnemySettings enemySettings = enemy.enemySettings;
            enemySettings.aggresivenessTowardsOtherBreed = aiType;
            enemySettings.aggroRange = aggroRange;
            enemy.enemySettings = enemySettings;
            // The bonus is added to the nutrition the creature already has, 20 by default.
            siphonophore.Nutrition += bonusNutrition;
        }

        public override void MenuGUI()
        {
            // Passing the name count as xCount puts all the factions on one row.
            selectedFaction = GUILayout.SelectionGrid(selectedFaction, factionNames, factionNames.Length);

            GUILayout.BeginHorizontal();
            // The float slider covers 0 to the level count minus one, and the cast truncates it
            // (2.7 gives 2), so with four levels the values 0 to 3 are reachable. This mapping
            // relies on the enum values running upward from 0.
            aiType = (EnemySettings.AggresivenessLevel)(int)GUILayout.HorizontalSlider((int)aiType, 0, System.Enum.GetValues(typeof(EnemySettings.AggresivenessLevel)).Length - 1, GUILayout.Width(64));
            GUILayout.Label(aiType.ToString());
            GUILayout.EndHorizontal();

            DoSlider("Bonus nutrition", ref bonusNutrition, 0, 100);

            DoSlider("Aggro range", ref aggroRange, 0, 100f);

            foreach (var action in spawnActions)
            {
                DoMouseClickAction(action);
            }
        }
    }
}
