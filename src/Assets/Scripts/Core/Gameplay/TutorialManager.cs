/*
 * Runs the tutorial as a chain of tasks driven by game events: entering build mode teaches
 * structure growth, growing a structure zooid unlocks ungrowing, ungrowing a structure unlocks
 * combat growth, growing a combat zooid unlocks skill use, and using a skill unlocks reaching the
 * level end. Each step goes through TeachMechanic, which fires only when the previous task is
 * completed and the next one is not yet taught, so repeated events don't replay dialogs. With the
 * tutorial turned off, Start grants nutrition and loads the next area instead. Saving stays
 * blocked while the component is enabled, until a whirlpool is entered.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    [SerializeField]
    int tutorialSkipNutrition;

    [SerializeField]
    Text currentTaskText;
    [SerializeField]
    DialogUI.DialogInfo[] dialogs;
    [SerializeField]
    DialogUI.DialogInfo dialogGrowthMode;
    [SerializeField]
    DialogUI.DialogInfo dialogStructure;
    [SerializeField]
    DialogUI.DialogInfo dialogMovement;
    [SerializeField]
    DialogUI.DialogInfo dialogCombat;
    [SerializeField]
    DialogUI.DialogInfo dialogConsumption;
    [SerializeField]
    DialogUI.DialogInfo dialogUngrowing;
    [SerializeField]
    DialogUI.DialogInfo dialogSkillUsage;
    [SerializeField]
    DialogUI.DialogInfo dialogSkillUsageExtended;
    [SerializeField]
    DialogUI.DialogInfo dialogSkillManipulation;

    /// <summary>
    /// Fetched in Start only on the tutorial path; PlayPositiveChime relies on it.
    /// </summary>
    AudioSource positiveSoundPlayer;

    /// <summary>
    /// Real-time delay, so the popup still appears while game time is scaled or paused.
    /// </summary>
    const float tutorialDialogPopupDelay = .4f;


    /// <summary>
    /// Task objects whose taught and completed flags carry the tutorial's progress; TeachMechanic
    /// reads and sets them.
    /// </summary>
    TutorialTask structureBuilding = new TutorialTask("Grow a structure zooid");
    TutorialTask weaponBuilding = new TutorialTask("Grow a combat zooid");
    TutorialTask ungrowing = new TutorialTask("Ungrow a zooid by right-clicking");
    TutorialTask skillUsage = new TutorialTask("Leave growth mode and activate a skill");
    TutorialTask reachEndOfLevel = new TutorialTask("Reach the end of the level");

    IEnumerator Start()
    {
        Siphonophore siphonophore = MainSiphonophore.Instance;
        // Skipping path: it waits for the main siphonophore, which can still be null here, then
        // grants nutrition and moves on without subscribing to any event.
        if (!GlobalSavedSettings.PlayTutorial)
        {
            while (MainSiphonophore.Instance == null)
            {
                yield return null;
            }
            MainSiphonophore.Instance.AddNutrition(tutorialSkipNutrition, true);
            GameSceneManager.LoadNextAreaScene();
            yield break;
        }
        // Subscribed before the siphonophore wait so the first entry into build mode is caught;
        // OnDestroy removes it.
        BuildUITransition.onBuildModeEnter += ShowBuildingTutorial;
        
        positiveSoundPlayer = GetComponent<AudioSource>();

        while (MainSiphonophore.Instance == null)
        {
            yield return null;
        }
        siphonophore = MainSiphonophore.Instance;

        HideIrrelevantUI();
        
        // Growth, ungrowth and skill events advance the task chain; OnDestroy unsubscribes all
        // three.
        siphonophore.onZooidAdded += DispatchZooidGrowth;
        siphonophore.onZooidRemoved += DispatchZooidUngrowth;

        SkillManager skillManager = siphonophore.GetComponent<SkillManager>();
        skillManager.onSkillActivated += DispatchSkillUsage;
        
        // The growth-mode dialog shows the head zooid's UI image.
        dialogGrowthMode.sprite = siphonophore.Head.info.UIImage;
        
        Inventory inventory = siphonophore.GetInventory();
    }

    /// <summary>
    /// The tutorial starts with only structure zooids offered and no energy orb or skill bar. The
    /// build UI object is switched on around the visibility toggles and off again afterwards, which
    /// leaves it hidden.
    /// </summary>
    void HideIrrelevantUI()
    {
        GameUIManager.Instance.energyOrb.SetActive(false);
        GameUIManager.Instance.skillBar.SetActive(false);
        BuildUIManager buildUIManager = GameUIManager.Instance.buildUIManager;
        buildUIManager.gameObject.SetActive(true);
        buildUIManager.ToggleZooidGroupVisibility(ZooidType.Combat, false);
        buildUIManager.ToggleZooidGroupVisibility(ZooidType.Movement, false);
        buildUIManager.ToggleZooidGroupVisibility(ZooidType.Utility, false);
        buildUIManager.gameObject.SetActive(false);

    }
    /// <summary>
    /// Restores every UI section and zooid group; it is hooked to whirlpool entry so the next area
    /// starts unrestricted.
    /// </summary>
    void ShowAllUI()
    {
        GameUIManager.Instance.EnableAllUISubsections();
        BuildUIManager buildUIManager = GameUIManager.Instance.buildUIManager;
        buildUIManager.ToggleZooidGroupVisibility(ZooidType.Combat, true);
        buildUIManager.ToggleZooidGroupVisibility(ZooidType.Movement, true);
        buildUIManager.ToggleZooidGroupVisibility(ZooidType.Utility, true);
    }

    /// <summary>
    /// Saving is blocked for the tutorial's duration; entering the whirlpool turns the tutorial off
    /// for later games, restores the UI and re-enables saving.
    /// </summary>
    void OnEnable()
    {
        GameSave.allowSaving = false;
        WhirlpoolTeleportUI.onWhirlpoolEnter += DisableTutorialForNextGame;
        WhirlpoolTeleportUI.onWhirlpoolEnter += ShowAllUI;
        WhirlpoolTeleportUI.onWhirlpoolEnter += EnableSaving;
    }
    /// <summary>
    /// Re-allows saving even if the whirlpool was never reached.
    /// </summary>
    void OnDisable()
    {
        GameSave.allowSaving = true;
        WhirlpoolTeleportUI.onWhirlpoolEnter -= DisableTutorialForNextGame;
        WhirlpoolTeleportUI.onWhirlpoolEnter -= ShowAllUI;
        WhirlpoolTeleportUI.onWhirlpoolEnter -= EnableSaving;
    }

    void EnableSaving()
    {
        GameSave.allowSaving = true;
    }

    void DisableTutorialForNextGame()
    {
        GlobalSavedSettings.PlayTutorial = false;
    }

    Sprite GetZooidSpriteOfType(Inventory inventory, ZooidType type)
    {
        return inventory.GetAvailableZooidsOfType(type)[0].info.UIImage;
    }

    /// <summary>
    /// The siphonophore may already be gone here, hence the null check before unsubscribing.
    /// </summary>
    void OnDestroy()
    {
        BuildUITransition.onBuildModeEnter -= ShowBuildingTutorial;
        Siphonophore siphonophore = MainSiphonophore.Instance;
        if (siphonophore != null)
        {
            siphonophore.onZooidAdded -= DispatchZooidGrowth;
            siphonophore.onZooidRemoved -= DispatchZooidUngrowth;

            SkillManager skillManager = siphonophore.GetComponent<SkillManager>();
            skillManager.onSkillActivated -= DispatchSkillUsage;
        }
    }


    /// <summary>
    /// Only structure and combat growth matter; other zooid types are ignored. Example: growing a
    /// structure zooid completes structureBuilding and, if ungrowing hasn't been taught yet,
    /// teaches it after the chime and delay.
    /// </summary>
    void DispatchZooidGrowth(Zooid grownZooid)
    {
        switch (grownZooid.zooidType)
        {
            case ZooidType.Structure:
                structureBuilding.completed = true;
                StartCoroutine(TeachMechanic(ungrowing, structureBuilding, ShowUngrowingTutorial));
                break;
            case ZooidType.Combat:
                weaponBuilding.completed = true;
                StartCoroutine(TeachMechanic(skillUsage, weaponBuilding, ShowSkillUsageTutorial));
                break;
        }
    }
    /// <summary>
    /// Ungrowing counts only for structure zooids and only after the ungrowing step was taught, so
    /// an ungrowth before that point does nothing.
    /// </summary>
    void DispatchZooidUngrowth(Zooid ungrownZooid)
    {
        switch (ungrownZooid.zooidType)
        {
            case ZooidType.Structure:
                if(ungrowing.taught)
                {
                    ungrowing.completed = true;
                    StartCoroutine(TeachMechanic(weaponBuilding, ungrowing, ShowWeaponTutorial));
                }
                break;
        }
    }

    /// <summary>
    /// Any skill activation counts, but only once skill usage has been taught.
    /// </summary>
    void DispatchSkillUsage(Skill usedSkill)
    {
        if (skillUsage.taught)
        {
            skillUsage.completed = true;
            StartCoroutine(TeachMechanic(reachEndOfLevel, skillUsage, ShowEndOfLevelTutorial));
        }
    }

    /// <summary>
    /// The handler receives whether build mode was entered; the work runs in a coroutine so the
    /// dialog can wait for the popup delay.
    /// </summary>
    void ShowBuildingTutorial(bool building)
    {
        StartCoroutine(ShowStructureTutorial(building));
    }

    IEnumerator ShowStructureTutorial(bool building)
    {
        // Structure growth is taught only on the first entry into build mode; taught is set before
        // the wait, so entering again during the delay doesn't start it twice.
        if (building && !structureBuilding.taught)
        {
            structureBuilding.taught = true;
            yield return new WaitForSecondsRealtime(tutorialDialogPopupDelay);
            // Shown in order: growth mode first, then structure.
            DialogUI.instance.ShowDialog(dialogGrowthMode);
            DialogUI.instance.ShowDialog(dialogStructure);
            SetCurrentTaskText(structureBuilding.taskText);
        }
    }
    void ShowUngrowingTutorial()
    {
        // Clears the active build UI element before the ungrowing dialog.
        BuildUIManager.ChangeActiveUIElement(null);
        DialogUI.instance.ShowDialog(dialogUngrowing);
    }

    /// <summary>
    /// Unlocks the zooid groups that HideIrrelevantUI hid.
    /// </summary>
    void ShowWeaponTutorial()
    {
        BuildUIManager buildUIManager = GameUIManager.Instance.buildUIManager;
        buildUIManager.ToggleZooidGroupVisibility(ZooidType.Combat, true);
        buildUIManager.ToggleZooidGroupVisibility(ZooidType.Utility, true);
        buildUIManager.ToggleZooidGroupVisibility(ZooidType.Movement, true);
        DialogUI.instance.ShowDialog(dialogCombat);
    }

    /// <summary>
    /// Reveals the energy orb and skill bar hidden at start.
    /// </summary>
    void ShowSkillUsageTutorial()
    {
        GameUIManager.Instance.energyOrb.SetActive(true);
        GameUIManager.Instance.skillBar.SetActive(true);
        DialogUI.instance.ShowDialog(dialogSkillUsage);
        DialogUI.instance.ShowDialog(dialogSkillUsageExtended);
    }
    void ShowEndOfLevelTutorial()
    {
        DialogUI.instance.ShowDialog(dialogSkillManipulation);
    }

    /// <summary>
    /// Gate for each step: it requires previousTask completed and taskToTeach not yet taught.
    /// taught is set before yielding, so a second event inside the delay window can't start another
    /// copy. After the chime and delay, the task text is updated and teachingMethod shows the
    /// dialogs.
    /// </summary>
    IEnumerator TeachMechanic(TutorialTask taskToTeach, TutorialTask previousTask, System.Action teachingMethod)
    {
        if (previousTask.completed && !taskToTeach.taught)
        {
            taskToTeach.taught = true;
            PlayPositiveChime();
            yield return new WaitForSecondsRealtime(tutorialDialogPopupDelay);
            SetCurrentTaskText(taskToTeach.taskText);
            teachingMethod();
        }
    }

    void SetCurrentTaskText(string task)
    {
        // The task name is shown in orange rich text under a fixed heading.
        currentTaskText.text = $"Current task:\n<color=Orange>{task}</color>";
    }
    void PlayPositiveChime()
    {
        positiveSoundPlayer.Play();
    }

    /// <summary>
    /// Progress flags for one tutorial step; as a class instance, changes made in TeachMechanic
    /// land on the shared field objects.
    /// </summary>
    private class TutorialTask
    {
        public bool taught;
        public bool completed;
        public string taskText;

        public TutorialTask(string task)
        {
            taskText = task;
            taught = false;
            completed = false;
        }
    }
}
