/*
 * Starts the Steam session for the game. A single persistent instance relaunches through Steam
 * when required and pauses the game while the Steam overlay is open. It also makes sure the
 * achievements object exists, and it shuts the Steam API down when destroyed.
 */
using UnityEngine;
using Steamworks;

public class SteamLoader : MonoBehaviour {
    // placeholder: set to the game's Steam app id
    public const uint SteamAppId = 0u;

    private static SteamLoader instance;

    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    void Awake() {
        if(instance == null){
            instance = this;
            DontDestroyOnLoad(gameObject);

            if (SteamAPI.RestartAppIfNecessary((AppId_t) SteamAppId)){
                Application.Quit();
                return;
            }

            if (SteamManager.Initialized){
                m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnSteamOverlayActivated);
                Debug.LogFormat("Steam initialized, user {0}", SteamFriends.GetPersonaName());
            }
            SteamAchievements.GetInstance();
        }else{
            // Extra copies remove themselves, so only the first loader touches Steam.
            Destroy(gameObject);
        }
    }

    void OnSteamOverlayActivated(GameOverlayActivated_t pCallback){
        TimeMaster.PauseGame(pCallback.m_bActive != 0);
    }

    void OnDestroy(){
        if(instance == this){
            SteamAPI.Shutdown();
        }
    }

}
