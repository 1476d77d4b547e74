// Stand-in for Steamworks.NET's SteamManager companion script: initialises Steam, runs its callbacks each frame, shuts it down.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager instance;
    private bool initialized;

    private static SteamManager Instance
    {
        get
        {
            if (instance == null) instance = new GameObject("SteamManager").AddComponent<SteamManager>();
            return instance;
        }
    }

    public static bool Initialized => Instance.initialized;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        // No restart or library check comes before Init here, unlike Steamworks.NET's
        // SteamManager.
        initialized = SteamAPI.Init();
    }

    private void Update()
    {
        if (initialized) SteamAPI.RunCallbacks();
    }

    private void OnDestroy()
    {
        if (instance != this) return;
        instance = null;
        if (initialized) SteamAPI.Shutdown();
    }
}
