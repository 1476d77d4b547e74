/*
 * Keeps progress that lasts across runs: breed unlock progress, achievements, and the IDs of
 * adapted zooids, both overall and for the last run. Every public entry point loads a single
 * static instance on first use from a Base64-encoded JSON file, and the file is written back after
 * changes. Breed progress is clamped to a per-breed requirement. Reaching it gives that breed's
 * achievement, and events let other code react to achievements and progress.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LongtermProgress
{
    /// <summary>
    /// The shared instance. It stays null until first loaded and again after DeleteProgression, so
    /// the next access reloads it or starts fresh.
    /// </summary>
    private static LongtermProgress currentProgression;
    private const string filename = "progress.sav";

    // actual progression
    [SerializeField]
    private List<BreedUnlockProgress> progressTowardsUnlockingBreed;

    public List<string> adaptedZooids = new List<string>();

    /// <summary>
    /// IDs adapted during the last run only; this list is emptied when the run state is wiped.
    /// </summary>
    public List<string> adapdedZooidsLastRun = new List<string>();

    [SerializeField]
    private List<AchievementInfo> allAchievements = new List<AchievementInfo>();

    /// <summary>
    /// Builds a fresh record when no save file exists, with one zero-progress entry per breed and
    /// one locked entry per achievement.
    /// </summary>
    private LongtermProgress()
    {
        // init all breeds
        progressTowardsUnlockingBreed = new List<BreedUnlockProgress>();
        foreach (var breed in System.Enum.GetValues(typeof(ZooidInfo.ZooidBreed)))
        {
            progressTowardsUnlockingBreed.Add(new BreedUnlockProgress {
                breed = (ZooidInfo.ZooidBreed)breed,
                progress = 0,
            });
        }

        allAchievements = new List<AchievementInfo>();
        foreach (var achievement in System.Enum.GetValues(typeof(AchievementID)))
        {
            allAchievements.Add(new AchievementInfo((AchievementID)achievement, false));
        }
    }

    public enum AchievementID
    {
        ACH_UNDERWATER_BOSS_KILLED,
        ACH_BUG_BOSS_KILLED,
        ACH_BONE_BOSS_KILLED,
        ACH_FRANKENSTEIN_BOSS_KILLED,
        ACH_SEA_BREED_UNLOCKED,
        ACH_BUG_BREED_UNLOCKED,
        ACH_BONE_BREED_UNLOCKED,
        ACH_ONE_OF_EACH_BREED,
        ACH_PACIFIST_LEVEL
    }

    public static event System.Action<AchievementID> onAchievementEarned;

    public static event System.Action<ZooidInfo.ZooidBreed, int, int> OnProgressChanged;

    private static void EnsureProgressionLoaded()
    {
        if (currentProgression == null)
        {
            string rawFile = GameFile.ReadFile(filename);
            if (rawFile == string.Empty)
            {
                currentProgression = new LongtermProgress();
                return;
            }
            currentProgression = JsonUtility.FromJson<LongtermProgress>(rawFile);
            EnsureAllFieldsInitialized(currentProgression);
        }
    }

    /// <summary>
    /// Replaces any null adapted-zooid list after loading with an empty one, so later Contains and
    /// Add calls work.
    /// </summary>
    private static void EnsureAllFieldsInitialized(LongtermProgress progress)
    {
        if (progress.adapdedZooidsLastRun == null)
            progress.adapdedZooidsLastRun = new List<string>();
        if (progress.adaptedZooids == null)
            progress.adaptedZooids = new List<string>();
    }

    private static void SaveProgression()
    {
        if (currentProgression == null)
            return;
        string raw = JsonUtility.ToJson(currentProgression, true);
        GameFile.WriteFile(filename, raw);
    }

    public static void DeleteProgression()
    {
        GameFile.DeleteFIle(filename);
        currentProgression = null;
    }

    // adding achievements AND progress
    public static void UnlockAchievement(AchievementID ach)
    {
        // Marks the achievement unlocked, adding an entry if the save has none for it, and saves
        // only when something changed. The event fires on every call, even for an achievement
        // already unlocked.
        EnsureProgressionLoaded();
        AchievementInfo currInfo = null;
        foreach (var item in currentProgression.allAchievements)
        {
            if (item.id == ach)
            {
                currInfo = item;
                break;
            }
        }
        if (currInfo == null)
        {
            currentProgression.allAchievements.Add(new AchievementInfo(ach, true));
            SaveProgression();
        }
        else if (!currInfo.unlocked)
        {
            currInfo.unlocked = true;
            SaveProgression();
        }

        onAchievementEarned?.Invoke(ach);
    }

    public static void PingAllAchievements()
    {
        // With no listeners there is nothing to replay, so loading is skipped. Otherwise each
        // unlocked achievement is announced again.
        if (onAchievementEarned == null) return;
        EnsureProgressionLoaded();
        foreach (var item in currentProgression.allAchievements)
        {
            if (item.unlocked)
                onAchievementEarned(item.id);
        }
    }

    public static void UnlockAllBreeds()
    {
        foreach (var breed in System.Enum.GetValues(typeof(ZooidInfo.ZooidBreed)))
        {
            // Adding each breed's full requirement pushes its progress to the cap and gives its
            // achievement. Sea's requirement is 0, so it gets neither.
            AddBreedUnlockProgress((ZooidInfo.ZooidBreed)breed, GetProgressRequiredToUnlock((ZooidInfo.ZooidBreed)breed));
        }
    }

    /// <summary>
    /// Adds progress, or removes it with a negative amount, clamped to 0..required. Example: at 90
    /// with 25 added and 100 required, the new value is 100, the event gets (breed, 90, 10), and
    /// the unlock achievement is given. The file is saved even when nothing changed.
    /// </summary>
    public static void AddBreedUnlockProgress(ZooidInfo.ZooidBreed targetBreed, int amount)
    {
        EnsureProgressionLoaded();
        var currentInfo = currentProgression.GetBreedUnlockProgress(targetBreed);
        int required = GetProgressRequiredToUnlock(targetBreed);

        // Clamp functions inline masquerading as math work.
        int actualChange = Mathf.Max(Mathf.Min(currentInfo.progress + amount, required), 0);

        // When the value doesn't move, no event is raised, so reaching a cap that is already
        // reached gives the achievement only once.
        if (currentInfo.progress != actualChange)
        {
            OnProgressChanged?.Invoke(targetBreed, currentInfo.progress, actualChange - currentInfo.progress);
            if (actualChange >= required)
                GiveBreedUnlockAchievement(targetBreed);
        }

        currentInfo.progress = actualChange;
        SaveProgression();
    }

    /// <summary>
    /// Only Sea, Bug and Bone have unlock achievements; any other breed gets none.
    /// </summary>
    private static void GiveBreedUnlockAchievement(ZooidInfo.ZooidBreed targetBreed)
    {
        switch (targetBreed)
        {
            case ZooidInfo.ZooidBreed.Sea:
                UnlockAchievement(AchievementID.ACH_SEA_BREED_UNLOCKED);
                break;

            case ZooidInfo.ZooidBreed.Bug:
                UnlockAchievement(AchievementID.ACH_BUG_BREED_UNLOCKED);
                break;

            case ZooidInfo.ZooidBreed.Bone:
                UnlockAchievement(AchievementID.ACH_BONE_BREED_UNLOCKED);
                break;
        }
    }

    public static int GetProgressRequiredToUnlock(ZooidInfo.ZooidBreed targetBreed)
    {
        // With 0 required, IsUnlocked is true for Sea from the start, and its progress always
        // clamps to 0.
        if (targetBreed == ZooidInfo.ZooidBreed.Sea)
            return 0; // NOTE: unlocked already
        return 100;
    }

    public static int GetProgressTowards(ZooidInfo.ZooidBreed targetBreed)
    {
        EnsureProgressionLoaded();
        var actual = currentProgression.GetBreedUnlockProgress(targetBreed);
        return actual.progress;
    }

    public static bool IsUnlocked(ZooidInfo.ZooidBreed targetBreed)
    {
        return GetProgressTowards(targetBreed) >= GetProgressRequiredToUnlock(targetBreed);
    }

    /// <summary>
    /// Linear search that returns null when the list has no entry for the breed.
    /// </summary>
    private BreedUnlockProgress GetBreedUnlockProgress(ZooidInfo.ZooidBreed targetBreed)
    {
        foreach (var v in progressTowardsUnlockingBreed)
        {
            if (v.breed == targetBreed)
                return v;
        }
        return null;
    }

    /// <summary>
    /// Records the zooid's ID in both the overall and last-run lists, at most once in each, then
    /// saves.
    /// </summary>
    public static void AddAdaptedZooid(Zooid zooid)
    {
        EnsureProgressionLoaded();
        string id = zooid.info.ID;
        if (!currentProgression.adaptedZooids.Contains(id))
            currentProgression.adaptedZooids.Add(id);
        if (!currentProgression.adapdedZooidsLastRun.Contains(id))
            currentProgression.adapdedZooidsLastRun.Add(id);
        SaveProgression();
    }

    public static bool ZooidAdapted(Zooid zooid)
    {
        EnsureProgressionLoaded();
        return currentProgression.adaptedZooids.Contains(zooid.info.ID);
    }

    public static bool ZooidAdaptedInPreviousRun(Zooid zooid)
    {
        EnsureProgressionLoaded();
        return currentProgression.adapdedZooidsLastRun.Contains(zooid.info.ID);
    }

    public static List<string> GetZooidsAdaptedInPreviousRun()
    {
        EnsureProgressionLoaded();
        // Returns the live list, so a caller's edits reach the file at the next save.
        return currentProgression.adapdedZooidsLastRun;
    }

    public static void ClearAdaptedZooidsLastRun()
    {
        EnsureProgressionLoaded();
        currentProgression.adapdedZooidsLastRun.Clear();
        SaveProgression();
    }

    /// <summary>
    /// Saved progress for one breed.
    /// </summary>
    [System.Serializable]
    private class BreedUnlockProgress
    {
        public ZooidInfo.ZooidBreed breed;
        public int progress;
    }

    /// <summary>
    /// Saved unlock flag for one achievement.
    /// </summary>
    [System.Serializable]
    private class AchievementInfo
    {
        public AchievementID id;
        public bool unlocked;

        public AchievementInfo(AchievementID id, bool unlocked)
        {
            this.id = id;
            this.unlocked = unlocked;
        }
    }
}
