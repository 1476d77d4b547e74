// Stand-in for Unity's scene management: the build list, loaded scenes, the active scene and sceneLoaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;

        internal Scene(int handle) { this.handle = handle; }

        internal SceneManager.SceneData Data => SceneManager.Find(handle);

        public string name => Data?.name;
        public string path => Data?.path;
        public int buildIndex => Data?.buildIndex ?? -1;
        public bool isLoaded => Data?.loaded ?? false;
        public bool IsValid() => Data != null;
        public int rootCount => GetRootGameObjects().Length;

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return Engine.SceneObjects().Where(go => go.transform.parent == null && go.sceneValue.handle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub, whereas Unity reports values in between while
        /// a scene loads.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        /// <summary>
        /// The stub stores this flag but never reads it, so a load still finishes when it is false;
        /// in Unity the load then halts at progress 0.9, with isDone false, until the flag is set
        /// back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// A handler added after Complete has run is never called here, whereas Unity calls a
        /// handler added to an already completed operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int handle;
            public string name;
            public string path;
            public int buildIndex;
            public bool loaded;
        }

        internal sealed class BuildEntry
        {
            public string path;
            public Action build;
        }

        // The build list that the start content registers: path and the method that creates the scene's objects.
        internal static readonly List<BuildEntry> buildList = new List<BuildEntry>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        private static int nextHandle = 1;
        private static int activeHandle;

        internal static readonly SceneData dontDestroyOnLoad = new SceneData { handle = -1, name = "DontDestroyOnLoad", path = "", buildIndex = -1, loaded = true };

        internal static Scene DontDestroyOnLoadScene => new Scene(dontDestroyOnLoad.handle);

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static SceneData Find(int handle)
        {
            if (handle == dontDestroyOnLoad.handle) return dontDestroyOnLoad;
            return scenes.FirstOrDefault(s => s.handle == handle);
        }

        internal static void ResetActive() => activeHandle = 0;

        internal static void AddToBuild(string path, Action build) => buildList.Add(new BuildEntry { path = path, build = build });

        internal static SceneData CreateScene(string path, int buildIndex)
        {
            SceneData data = new SceneData { handle = nextHandle++, path = path, name = Path.GetFileNameWithoutExtension(path), buildIndex = buildIndex };
            scenes.Add(data);
            if (activeHandle == 0) activeHandle = data.handle;
            return data;
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);

        internal static void RaiseSceneUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);

        internal static int BuildIndexOf(string pathOrName)
        {
            return buildList.FindIndex(e => e.path == pathOrName || Path.GetFileNameWithoutExtension(e.path) == pathOrName);
        }

        public static int sceneCount => scenes.Count;

        public static int sceneCountInBuildSettings => buildList.Count;

        public static Scene GetActiveScene() => new Scene(Find(activeHandle) != null ? activeHandle : 0);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || scene.handle == dontDestroyOnLoad.handle) return false;
            activeHandle = scene.handle;
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene(scenes[index].handle);

        public static Scene GetSceneByPath(string scenePath)
        {
            SceneData data = scenes.FirstOrDefault(s => s.path == scenePath);
            return new Scene(data?.handle ?? 0);
        }

        public static Scene GetSceneByName(string name)
        {
            SceneData data = scenes.FirstOrDefault(s => s.name == name);
            return new Scene(data?.handle ?? 0);
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
            if (!scene.IsValid()) throw new ArgumentException("Scene is invalid");
            go.sceneValue = scene;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            int index = BuildIndexOf(sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            LoadScene(index, mode);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            SceneLoading.Queue(sceneBuildIndex, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = BuildIndexOf(sceneName);
            // An unknown name gives null here without logging, whereas Unity's LoadSceneAsync also
            // logs that the scene is not in the build settings.
            if (index < 0) return null;
            return SceneLoading.Queue(index, mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData data = scenes.FirstOrDefault(s => s.path == sceneName || s.name == sceneName);
            return data == null ? null : SceneLoading.Unload(data);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            return scene.IsValid() ? SceneLoading.Unload(scene.Data) : null;
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < SceneManager.buildList.Count ? SceneManager.buildList[buildIndex].path : "";
        }

        public static int GetBuildIndexByScenePath(string scenePath) => SceneManager.BuildIndexOf(scenePath);
    }
}
