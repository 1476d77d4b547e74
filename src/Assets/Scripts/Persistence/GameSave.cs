using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//DON'T MAKE THIS A SERIALIZABLE CLASS PLZ KTHX
public class GameSave
{
    public static GameSave currentSave;
    public static bool saveWasJustLoaded;

    public static bool allowSaving = true;
    public int currentNutrition;
    public Random.State randomState;
    public Vector3 worldPos;
    public string blueprint;
    public int[] sceneIndices;
    public SkillIDKeyBinding[] skillBindings;
    public string[] inventory;
    public SiphoStatistics statistics;
    public SiphoStatistics previousLevelProgress;
    public bool lastBossfightComplete;
    public int currentEnemyCount;

    public static void TryLoadingSave()
    {
        // With no save file, currentSave is left as it was.
        string rawFile = GameFile.ReadFile("dat1.sav");
        if (rawFile == string.Empty)
            return;
        GameSave save = JsonUtility.FromJson<GameSave>(rawFile);
        currentSave = save;
    }

    public static void DeleteSave()
    {
        GameFile.DeleteFIle("dat1.sav");
        currentSave = null;
    }

    public static void SaveGame()
    {
        // Skips saving when there is no player, the player is dead, or gameplay scenes are not
        // loaded. This way a save always reads a live siphonophore.
        if (!allowSaving)
            return;
        if (MainSiphonophore.Instance == null || !MainSiphonophore.Instance.Alive)
            return;
        if (!GameSceneManager.AreGameplayScenesLoaded)
        {
            Debug.LogError("Trying to save while not in gameplay scene!");
            return;
        }

        GameSave.saveWasJustLoaded = false;

        string saveFile = JsonUtility.ToJson(GetCurrentGameState(), true);
        GameFile.WriteFile("dat1.sav", saveFile);
    }

    private static GameSave GetCurrentGameState()
    {
        GameSave save = new GameSave();
        var siphonophore = MainSiphonophore.Instance;

        //General info
        save.currentNutrition = Mathf.Max(siphonophore.Nutrition, 0);
        save.worldPos = siphonophore.Position;
        SiphonophoreBlueprintAsset blueprint = siphonophore.CreateBlueprint();
        save.blueprint = JsonUtility.ToJson(blueprint, true);
        // The blueprint asset is needed only for its JSON and is destroyed right after.
        Object.Destroy(blueprint);

        //Randomness
        save.randomState = SpawnerManager.GetRandomState();
        save.sceneIndices = GameSceneManager.GetLoadedSceneIndices();

        //PlayerControls
        var skillBindings = siphonophore.GetComponent<PlayerControls>().GetCurrentSkillBindings();
        save.skillBindings = SkillIDKeyBinding.CreateFromRealBindings(skillBindings);

        //Inventory
        save.inventory = siphonophore.GetInventory().GetAvailableZooidIDs();

        //SiphoStatistics
        save.statistics = siphonophore.Statistics;
        save.previousLevelProgress = ProgressManager.PreviousProgress;

        //Level boss
        save.lastBossfightComplete = BossBattleManager.BossKilled;

        //The only objects in the Siphonophore tree that are also in the Siphonophore.instances list
        //are the zooids with a parent set to 'null', which are the zooids that make the Siphonophore.
        save.currentEnemyCount = Siphonophore.instances.Count - siphonophore.Faction.members.Count;

        return save;
    }

    [System.Serializable]
    public class SkillIDKeyBinding
    {
        [SerializeField]
        private string skillID;

        [SerializeField]
        private KeyCode binding;


        public SkillIDKeyBinding(PlayerControls.SkillKeyBinding realBinding)
        {
            if (realBinding.targetSkill != null)
                skillID = realBinding.targetSkill.skillID;
            else
                skillID = "null";
            binding = realBinding.binding;
        }

        public static SkillIDKeyBinding[] CreateFromRealBindings(List<PlayerControls.SkillKeyBinding> bindings)
        {
            SkillIDKeyBinding[] bindingsOut = new SkillIDKeyBinding[bindings.Count];

            // Order is kept so each slot returns to the same position and key.
            for (int i = 0; i < bindings.Count; i++)
                bindingsOut[i] = new SkillIDKeyBinding(bindings[i]);

            return bindingsOut;
        }

        public static List<PlayerControls.SkillKeyBinding> ConvertToRealBindings(SkillIDKeyBinding[] binding)
        {
            List<PlayerControls.SkillKeyBinding> bindings = new List<PlayerControls.SkillKeyBinding>(binding.Length);
            // Skills are matched by skillID among all Skill assets under Resources/Skills.
            // Unmatched IDs give a null, empty slot.
            Skill[] allSkills = Resources.LoadAll<Skill>("Skills");

            for (int i = 0; i < binding.Length; i++)
            {
                Skill skill = allSkills.FirstOrDefault(x => x.skillID == binding[i].skillID);
                bindings.Add(new PlayerControls.SkillKeyBinding(skill, binding[i].binding));
            }
            return bindings;
        }
    }
}
