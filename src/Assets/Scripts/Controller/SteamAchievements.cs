/*
 * Connects in-game achievement events to Steam user stats. One persistent instance subscribes to
 * LongtermProgress.onAchievementEarned and asks Steam for the current stats. Every Steam call
 * waits in a coroutine until the stats callback reports success for this app. Unlocks and clears
 * set a flag, and LateUpdate turns that flag into one StoreStats upload that retries until Steam
 * accepts it.
 */
using UnityEngine;
using System.Collections;
using Steamworks;

public class SteamAchievements : MonoBehaviour {
    private static SteamAchievements instance;
    public bool ress = true;

    private bool updateRunning = false;

    private bool steamStatsConnected;
    private bool uploadData;

    protected Callback<UserStatsReceived_t> m_UserStatsReceived;


    void Start() {
        // GetInstance can set instance before this component's Start runs, so the instance == this
        // case must still register.
        if(instance == null || instance == this){
            DontDestroyOnLoad(gameObject);
            instance = this;
            m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            SteamUserStats.RequestCurrentStats();
            LongtermProgress.onAchievementEarned += UnlockAchievement;
            LongtermProgress.PingAllAchievements();
        }
	}

    void OnDestroy(){
        LongtermProgress.onAchievementEarned -= UnlockAchievement;
    }

    /// <summary>
    /// If no instance exists, this creates a new GameObject with the component attached, and that
    /// component's Start then does the registration.
    /// </summary>
    public static SteamAchievements GetInstance(){
        if(instance == null){
            GameObject singletonObject = new GameObject();
            instance = singletonObject.AddComponent<SteamAchievements>();
        }

        return instance;
    }

    public void UnlockAchievement(LongtermProgress.AchievementID ach){
        StartCoroutine(DoWhenLoaded(()=>{
            Debug.Log(string.Format("Achievement unlocked: {0}", ach));
            bool success = SteamUserStats.SetAchievement(ach.ToString());
            if(!success) {
                Debug.Log("Achievement unlock failed!!!");
            }
            StartDataUpload();
        }));
    }


    void LateUpdate(){
        // Start upload if not running
        if(uploadData){
            // The flag is cleared first, so several unlocks in the same frame lead to a single
            // upload.
            uploadData = false;
            if(!updateRunning){
                StartCoroutine(DoWhenLoaded(()=>{
                    StartCoroutine(UpdateStats());
                }));
            }
        }
    }

    void StartDataUpload(){
        uploadData = true;
    }

    /// <summary>
    /// Retries StoreStats with a doubling wait of 2, 4, 8 seconds and so on after each failure.
    /// After a success it still waits the current timer (1 second if the first call worked) before
    /// clearing updateRunning.
    /// </summary>
    IEnumerator UpdateStats(){
        updateRunning = true;
        bool success = false;
        int timer = 1;
        while(!success){
            success = SteamUserStats.StoreStats();
            Debug.Log(string.Format("Uploading steam stats status: {0}.", success));
            if(!success){
                timer *= 2;
            }
            yield return new WaitForSecondsRealtime(timer);
        }
        updateRunning = false;
    }

    public void ClearAllAchievements(){
        StartCoroutine(DoWhenLoaded(()=>{
            foreach (LongtermProgress.AchievementID c in System.Enum.GetValues(typeof(LongtermProgress.AchievementID))){
                SteamUserStats.ClearAchievement(c.ToString());
            }
            StartDataUpload();
            Debug.Log("Achievements cleared.");
        }));
    }

    private void OnUserStatsReceived(UserStatsReceived_t pCallback){
        // Only an OK result for this game's app id opens the gate that DoWhenLoaded waits on.
        if((pCallback.m_nGameID == (ulong) SteamLoader.SteamAppId) && pCallback.m_eResult == EResult.k_EResultOK){
            steamStatsConnected = true;
        }
    }

    IEnumerator DoWhenLoaded(System.Action action){
        yield return new WaitUntil(()=>{
            return steamStatsConnected;
        });
        action();
    }
}
