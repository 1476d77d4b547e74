// Stand-in for Steamworks.NET and the Steam client: a local Steam that initialises, queues callbacks and keeps achievements in memory.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public enum EResult
    {
        k_EResultNone = 0,
        k_EResultOK = 1,
        k_EResultFail = 2
    }

    public struct AppId_t : IEquatable<AppId_t>
    {
        public static readonly AppId_t Invalid = new AppId_t(0u);
        public uint m_AppId;

        public AppId_t(uint value) { m_AppId = value; }

        public static explicit operator AppId_t(uint value) => new AppId_t(value);
        public static explicit operator uint(AppId_t that) => that.m_AppId;
        public static bool operator ==(AppId_t a, AppId_t b) => a.m_AppId == b.m_AppId;
        public static bool operator !=(AppId_t a, AppId_t b) => a.m_AppId != b.m_AppId;
        public bool Equals(AppId_t other) => m_AppId == other.m_AppId;
        public override bool Equals(object other) => other is AppId_t a && Equals(a);
        public override int GetHashCode() => m_AppId.GetHashCode();
        public override string ToString() => m_AppId.ToString();
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public static class SteamAPI
    {
        internal static bool initialized;

        // The app id Steam runs this game under: Steam hands it on in the SteamAppId setting of the process it starts.
        internal static uint RunningAppId
        {
            get
            {
                string value = Environment.GetEnvironmentVariable("SteamAppId");
                return uint.TryParse(value, out uint id) ? id : 0u;
            }
        }

        // The invalid app id 0 never restarts; any other id does, since this game was not started by Steam.
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) => unOwnAppID != AppId_t.Invalid;

        public static bool Init()
        {
            // Init always succeeds here; Steamworks' SteamAPI.Init returns false when the Steam
            // client is not running or the app id cannot be found.
            initialized = true;
            return true;
        }

        public static void Shutdown()
        {
            initialized = false;
            CallbackDispatcher.Clear();
        }

        public static void RunCallbacks()
        {
            if (initialized) CallbackDispatcher.RunQueued();
        }
    }

    internal static class CallbackDispatcher
    {
        private static readonly List<Action> queued = new List<Action>();
        private static readonly Dictionary<Type, List<object>> registered = new Dictionary<Type, List<object>>();

        internal static void Register<T>(Callback<T> callback)
        {
            if (!registered.TryGetValue(typeof(T), out List<object> list)) registered[typeof(T)] = list = new List<object>();
            list.Add(callback);
        }

        internal static void Unregister<T>(Callback<T> callback)
        {
            if (registered.TryGetValue(typeof(T), out List<object> list)) list.Remove(callback);
        }

        internal static void Post<T>(T value)
        {
            queued.Add(() =>
            {
                if (!registered.TryGetValue(typeof(T), out List<object> list)) return;
                foreach (Callback<T> callback in list.ToArray()) callback.Dispatch(value);
            });
        }

        internal static void RunQueued()
        {
            Action[] now = queued.ToArray();
            queued.Clear();
            foreach (Action action in now) action();
        }

        internal static void Clear()
        {
            queued.Clear();
            registered.Clear();
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate func;

        private Callback(DispatchDelegate func) { this.func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            CallbackDispatcher.Register(callback);
            return callback;
        }

        public void Unregister() => CallbackDispatcher.Unregister(this);

        internal void Dispatch(T value) => func(value);
    }

    public static class SteamUserStats
    {
        private static readonly HashSet<string> achieved = new HashSet<string>();
        private static bool statsReceived;

        public static bool RequestCurrentStats()
        {
            if (!SteamAPI.initialized) return false;
            CallbackDispatcher.Post(new UserStatsReceived_t { m_nGameID = SteamAPI.RunningAppId, m_eResult = EResult.k_EResultOK });
            // Stats count as received as soon as they are requested, before the queued
            // UserStatsReceived_t reaches any callback; in Steamworks, SetAchievement and the
            // other stat calls fail until that callback has come back.
            statsReceived = true;
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!statsReceived) return false;
            // Any name is taken here; Steamworks returns false for an achievement name the app
            // does not define.
            achieved.Add(pchName);
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            if (!statsReceived) return false;
            achieved.Remove(pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(pchName);
            return statsReceived;
        }

        public static bool StoreStats() => statsReceived;
    }

    public static class SteamFriends
    {
        // The user's name comes from the STEAM_PERSONA_NAME setting, or the machine's user name.
        public static string GetPersonaName()
        {
            string name = Environment.GetEnvironmentVariable("STEAM_PERSONA_NAME");
            return string.IsNullOrEmpty(name) ? Environment.UserName : name;
        }
    }
}
