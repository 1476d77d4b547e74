/*
 * Measures how far the player has got through the current level and signals the level's end in two
 * stages. Each physics step compares the main siphonophore's statistics with a snapshot taken at
 * the previous level. It takes the best of four scaled gains as a fraction and raises
 * onProgressComplete once that fraction reaches 1. After that it raises onLevelComplete when the
 * food and enemy siphonophores are gone, or straight away if the game parameters do not require an
 * empty level. UpdatePreviousLevelProgress replaces the snapshot, and the next level is measured
 * from it.
 */
using System.Text;
using UnityEngine;
using System;

public class ProgressManager : MonoBehaviour {
	
	public static float TimeOfLevelComplete {
		get;
		private set;
	}
	
	// whether the player has completed enough progress to move onto the next level
	public bool ProgressComplete {
		get;
		private set;
	}
	
	// whether all of the level's entities have disappeared
	public bool LevelComplete {
		get;
		private set;
    }
    
    // this is stored as a static reference because when the level is restarted,
	// the old Siphonophore will be destroyed before this instance will be destroyed.
	private static SiphoStatistics previousProgress;
    public static SiphoStatistics PreviousProgress{
        get{
            // Lazily filled from the save, or from a blank set of statistics, so the getter
            // returns null only if null was assigned.
            if(previousProgress == null){
                if(GameSave.currentSave != null){
                    previousProgress = GameSave.currentSave.previousLevelProgress;
                }else{
                    previousProgress = new SiphoStatistics();
                }
            }
            return previousProgress;
        }
        set{
            previousProgress = value;
        }
    }
	
	[SerializeField]
	private float progressPerNutrition;
	[SerializeField]
	private float progressPerKill;
	[SerializeField]
    private float progressPerTime;
    [SerializeField]
    private float progressPerWealthGained;
	
    [SerializeField]
    private int gameplayProgressUntilNextLevel = 100;
    
    public static event Action onProgressComplete;
    public static event Action onLevelComplete;
    
    // The amount of progress towards the next level (1=100%).
	public float FullGameProgress {
		get;
		private set;
	}
	
	public static ProgressManager Instance {
		get;
		private set;
	}
	
	
	private void Awake() {
        // The property is static, so each new manager resets it. It stays at float.MaxValue until
        // UpdateLevelCompletion stores Time.time.
        TimeOfLevelComplete = float.MaxValue;

        Instance = this;
	}
	private void Start() {
        // since multiple ProgressManager's could exist in a loaded game currentSave is set after awake and before start
        // the only situation where this wouldn't be true is when 
        // the game is manually loaded from the level (from skipping the menu).
        if (PreviousProgress == null) {
            if (GameSave.currentSave != null) {
                PreviousProgress = GameSave.currentSave.previousLevelProgress;
            } else {
                PreviousProgress = new SiphoStatistics();
            }
        }

        UpdateProgressCompletion();
    }

	private void FixedUpdate() {
        // Without a main siphonophore there is nothing to measure, so progress reads zero and the
        // completion checks wait.
        if (MainSiphonophore.Instance == null) {
            FullGameProgress = 0;
            return;
        }
        UpdateProgressCompletion();
        UpdateLevelCompletion();
    }
	
	/// <summary>
	/// Only the largest criterion counts. Example: with progressPerNutrition 2, progressPerKill 10
	/// and 100 points needed, gaining 30 nutrition and 4 kills gives max(60, 40) / 100 = 0.6.
	/// </summary>
	private float CalculateFullGameProgress() {
		// Starts at float.MinValue so the first Max takes the nutrition value.
		float progress = float.MinValue;
		var stats = MainSiphonophore.Instance.Statistics;

        // Takes the max progress updater
        float nutritionProgress = (stats.NutritionCollected - PreviousProgress.NutritionCollected) * progressPerNutrition;
        progress = Mathf.Max(nutritionProgress, progress);
		
        float killProgress = (stats.KilledSiphos - PreviousProgress.KilledSiphos) * progressPerKill;
        progress = Mathf.Max(killProgress, progress);

        float timeProgress = (MainSiphonophore.Instance.Lifetime - PreviousProgress.Lifetime) * progressPerTime;
        progress = Mathf.Max(timeProgress, progress);

        float wealthProgress = (stats.Wealth - PreviousProgress.Wealth) * progressPerWealthGained;
        progress = Mathf.Max(wealthProgress, progress);

        return progress / (float)gameplayProgressUntilNextLevel;
	}

    /// <summary>
    /// Example: 100 points needed at 2 per nutrition allow 50 nutrition. Going from 40 to 120 is 30
    /// over that, so the snapshot stores 90 and the next level starts with 30 already counted.
    /// Kills and lifetime are copied without a cap.
    /// </summary>
    public void UpdatePreviousLevelProgress(){
        // Must run before the snapshot is replaced, because it compares against the old snapshot.
        CheckForPacifistAchievement();
        var stats = MainSiphonophore.Instance.Statistics.CreateClone();
        // For the stats that can only be passively done again, merge them by disallowing 
        // them to increase more than they have to in this level
        if(progressPerNutrition > 0){
            stats.NutritionCollected -= Mathf.Max(0,
                (stats.NutritionCollected - PreviousProgress.NutritionCollected)
                - (int)(gameplayProgressUntilNextLevel/progressPerNutrition));
        }
        if(progressPerWealthGained > 0){
            stats.Wealth -= Mathf.Max(0,
                (stats.Wealth - PreviousProgress.Wealth)
                - (int)(gameplayProgressUntilNextLevel/progressPerWealthGained));
        }
        PreviousProgress = stats;
    }

    /// <summary>
    /// Unlocked when neither the siphonophore kills nor the zooid kills have changed since the
    /// snapshot.
    /// </summary>
    private void CheckForPacifistAchievement(){
        if(   PreviousProgress.KilledSiphos == MainSiphonophore.Instance.Statistics.KilledSiphos
            && PreviousProgress.KilledZooids == MainSiphonophore.Instance.Statistics.KilledZooids){
            LongtermProgress.UnlockAchievement(LongtermProgress.AchievementID.ACH_PACIFIST_LEVEL);
        }
    }

    private void UpdateProgressCompletion()
    {
        FullGameProgress = CalculateFullGameProgress();

        // ProgressComplete latches, so the report and onProgressComplete happen once per manager.
        if (FullGameProgress >= 1 && !ProgressComplete) {
            Debug.Log("Level complete:\n" + GetLevelProgressReport());
            ProgressComplete = true;

            if (onProgressComplete != null) {
                onProgressComplete();
            }
        }
    }

    private void UpdateLevelCompletion()
    {
		//Mark level complete when all food particles and enemy siphonophores disappear
		if (ProgressComplete && !LevelComplete) {
            int foodRemaining = Poolable.GetInstanceCount(GameParameters.Instance.foodPrefabSingle);
            int tripleFoodRemaining = Poolable.GetInstanceCount(GameParameters.Instance.foodPrefabTriple);
            int totalFoodRemaining = foodRemaining + tripleFoodRemaining;
            // Enemies are all siphonophores that are not in the main siphonophore's faction.
            int enemySiphonophoreCount = Siphonophore.instances.Count - MainSiphonophore.Instance.Faction.members.Count;

            if ((totalFoodRemaining == 0 && enemySiphonophoreCount == 0)
                || !GameParameters.Instance.ProgressRequiresEmptyLevel){
                LevelComplete = true;
                // Handlers run before TimeOfLevelComplete is set, so during the event it still
                // holds its earlier value.
                if(onLevelComplete != null){
                    onLevelComplete();
                }
                TimeOfLevelComplete = Time.time;
            }
        }
    }

    /// <summary>
    /// Lists one line per criterion with a positive rate: current minus previous equals the gain,
    /// followed by the gain needed (points needed divided by rate). Returns an empty string when
    /// there is no main siphonophore.
    /// </summary>
    public string GetLevelProgressReport()
    {
        if (MainSiphonophore.Instance == null) {
            return string.Empty;
        }
        StringBuilder sb = new StringBuilder();

        float progress = float.MinValue;
        var stats = MainSiphonophore.Instance.Statistics;

        if (progressPerNutrition > 0) {
            float nutritionProgress = (stats.NutritionCollected - PreviousProgress.NutritionCollected) * progressPerNutrition;
            progress = Mathf.Max(nutritionProgress, progress); 
            sb.AppendFormat("Nutrition: {0}-{1} = {2} < {3}\n", stats.NutritionCollected, PreviousProgress.NutritionCollected, stats.NutritionCollected - PreviousProgress.NutritionCollected, gameplayProgressUntilNextLevel / progressPerNutrition);
        }

        if (progressPerKill > 0) {
            float killProgress = (stats.KilledSiphos - PreviousProgress.KilledSiphos) * progressPerKill;
            progress = Mathf.Max(killProgress, progress);
            sb.AppendFormat("Kills: {0}-{1} = {2} < {3}\n", stats.KilledSiphos, PreviousProgress.KilledSiphos, stats.KilledSiphos - PreviousProgress.KilledSiphos, gameplayProgressUntilNextLevel / progressPerKill);
        }

        if (progressPerTime > 0) {
            float timeProgress = (MainSiphonophore.Instance.Lifetime - PreviousProgress.Lifetime) * progressPerTime;
            progress = Mathf.Max(timeProgress, progress); 
            sb.AppendFormat("Time: {0}-{1} = {2} < {3}\n", stats.Lifetime, PreviousProgress.Lifetime, stats.Lifetime - PreviousProgress.Lifetime, gameplayProgressUntilNextLevel / progressPerTime);
        }

        if (progressPerWealthGained > 0){
            float wealthProgress = (stats.Wealth - PreviousProgress.Wealth) * progressPerWealthGained;
            progress = Mathf.Max(wealthProgress, progress); 
            sb.AppendFormat("Wealth: {0}-{1} = {2} < {3}\n", stats.Wealth, PreviousProgress.Wealth, stats.Wealth - PreviousProgress.Wealth, gameplayProgressUntilNextLevel / progressPerWealthGained);
        }

        return sb.ToString();
    }
}
