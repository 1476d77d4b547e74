// Stand-in for Unity's scene loader: loads are queued and run in call order at the end of the frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal static class SceneLoading
    {
        private sealed class Request
        {
            public SceneManager.SceneData scene;
            public int buildIndex;
            public LoadSceneMode mode;
            public AsyncOperation operation;
            public bool unload;
        }

        private static readonly List<Request> queue = new List<Request>();

        internal static AsyncOperation Queue(int buildIndex, LoadSceneMode mode)
        {
            if (buildIndex < 0 || buildIndex >= SceneManager.buildList.Count)
            {
                Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            Request request = new Request
            {
                scene = SceneManager.CreateScene(SceneManager.buildList[buildIndex].path, buildIndex),
                buildIndex = buildIndex,
                mode = mode,
                operation = new AsyncOperation()
            };
            queue.Add(request);
            return request.operation;
        }

        internal static AsyncOperation Unload(SceneManager.SceneData scene)
        {
            // Nothing here stops the last loaded scene from being queued for unloading, whereas
            // Unity refuses that with a warning that unloading the last loaded scene is not
            // supported and returns null.
            Request request = new Request { scene = scene, unload = true, operation = new AsyncOperation() };
            queue.Add(request);
            return request.operation;
        }

        internal static void Clear() => queue.Clear();

        // Runs every queued load and unload, in the order they were asked for.
        internal static void ProcessQueue()
        {
            while (queue.Count > 0)
            {
                Request request = queue[0];
                queue.RemoveAt(0);
                if (request.unload) UnloadNow(request.scene);
                else LoadNow(request);
                request.operation.Complete();
            }
        }

        private static void LoadNow(Request request)
        {
            SceneManager.SceneData data = request.scene;
            if (request.mode == LoadSceneMode.Single)
            {
                foreach (SceneManager.SceneData other in SceneManager.scenes.ToList())
                {
                    if (other != data && other.loaded) UnloadNow(other);
                }
            }
            Scene scene = new Scene(data.handle);
            Scene previousActive = SceneManager.GetActiveScene();
            SceneManager.SetActiveScene(scene);
            List<GameObject> created;
            Engine.suspendLifecycle++;
            int before = Engine.objects.Count;
            try
            {
                SceneManager.buildList[request.buildIndex].build?.Invoke();
            }
            finally
            {
                Engine.suspendLifecycle--;
                created = Engine.objects.Skip(before).Where(go => !go.destroyed).ToList();
            }
            data.loaded = true;
            if (request.mode == LoadSceneMode.Additive && previousActive.IsValid() && previousActive.isLoaded) SceneManager.SetActiveScene(previousActive);
            foreach (GameObject go in created.Where(go => go.transform.parent == null))
            {
                if (go.activeInHierarchy) Engine.ActiveChanged(go, true);
            }
            SceneManager.RaiseSceneLoaded(scene, request.mode);
        }

        private static void UnloadNow(SceneManager.SceneData data)
        {
            if (SceneManager.Find(data.handle) == null) return;
            Scene scene = new Scene(data.handle);
            foreach (GameObject root in scene.GetRootGameObjects()) Engine.DestroyNow(root);
            SceneManager.scenes.Remove(data);
            data.loaded = false;
            if (SceneManager.GetActiveScene() == scene || !SceneManager.GetActiveScene().IsValid())
            {
                SceneManager.SceneData next = SceneManager.scenes.FirstOrDefault(s => s.loaded);
                if (next != null) SceneManager.SetActiveScene(new Scene(next.handle));
            }
            SceneManager.RaiseSceneUnloaded(scene);
        }
    }
}
