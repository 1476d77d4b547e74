// Stand-in for the inside of the Unity engine: object registry, lifecycle messages, destruction and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        private static readonly HashSet<Component> awoken = new HashSet<Component>();
        private static readonly List<(Object target, float time)> pendingDestroys = new List<(Object, float)>();

        // Every live GameObject that belongs to a scene (prefabs belong to none), in creation order.
        internal static readonly List<GameObject> objects = new List<GameObject>();

        // While a scene is being built, lifecycle messages wait until all its objects exist.
        internal static int suspendLifecycle;

        internal static void Register(GameObject go)
        {
            go.sceneValue = SceneManager.GetActiveScene();
            if (go.sceneValue.IsValid()) objects.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(go => !go.destroyed).ToList();

        internal static bool IsInScene(GameObject go) => go.scene.IsValid();

        internal static void RootChanged(GameObject go, bool becameRoot)
        {
            if (becameRoot && go.sceneValue.handle == 0 && go.transform.parent == null) go.sceneValue = SceneManager.GetActiveScene();
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            root.sceneValue = SceneManager.DontDestroyOnLoadScene;
        }

        // ---- messages ----

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            messageCache[(type, name)] = found;
            return found;
        }

        // Calls a message by name; an exception is logged and the caller goes on, as in Unity.
        internal static object SendMessage(object target, string name, object argument = null)
        {
            MethodInfo method = FindMessage(target.GetType(), name);
            if (method == null) return null;
            try
            {
                object[] args = method.GetParameters().Length == 0 ? null : new[] { argument };
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void SendMessageToGameObject(GameObject go, string name, object argument)
        {
            foreach (Component c in go.components.ToList())
            {
                // A component whose type lacks the method is skipped silently, even when no
                // component receives the message at all; Unity's SendMessage and animation events
                // log an error when nothing receives them.
                if (c is MonoBehaviour && !c.destroyed) SendMessage(c, name, argument);
            }
        }

        internal static bool HasAwoken(Component c) => awoken.Contains(c);

        internal static void Awake(Component c)
        {
            if (!(c is MonoBehaviour) || c.destroyed || !awoken.Add(c)) return;
            SendMessage(c, "Awake");
        }

        internal static void ComponentAdded(Component c)
        {
            if (suspendLifecycle > 0 || !IsInScene(c.gameObject) || !c.gameObject.activeInHierarchy) return;
            Awake(c);
            if (c is Behaviour b && b.enabled && !c.destroyed) SendMessage(c, "OnEnable");
            if (c is ParticleSystem ps && ps.playOnAwake) ps.Play();
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (suspendLifecycle > 0 || !IsInScene(go)) return;
            ActiveChangedBelow(go, go, active);
        }

        // Children that are inactive themselves keep their state, and so do theirs.
        private static void ActiveChangedBelow(GameObject root, GameObject each, bool active)
        {
            if (each != root && !each.activeSelf) return;
            foreach (Component c in each.components.ToList())
            {
                if (c is ParticleSystem ps && active && ps.playOnAwake) ps.Play();
                if (!(c is MonoBehaviour b) || c.destroyed) continue;
                if (active)
                {
                    Awake(c);
                    if (b.enabled && !c.destroyed && each.activeInHierarchy) SendMessage(c, "OnEnable");
                }
                else
                {
                    if (b.enabled && HasAwoken(c)) SendMessage(c, "OnDisable");
                    StopAllCoroutines(b);
                }
            }
            foreach (Transform child in each.transform.children.ToList()) ActiveChangedBelow(root, child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (suspendLifecycle > 0 || !(b is MonoBehaviour) || !IsInScene(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            if (enabled)
            {
                Awake(b);
                SendMessage(b, "OnEnable");
            }
            else if (HasAwoken(b)) SendMessage(b, "OnDisable");
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToList())
            {
                foreach (GameObject go in Hierarchy(child.gameObject)) yield return go;
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object target, float delay)
        {
            pendingDestroys.Add((target, Time.time + delay));
        }

        // Runs the destructions that are due; the frame loop calls it at the end of each frame.
        internal static void ProcessDestroys()
        {
            List<(Object target, float time)> due = pendingDestroys.Where(p => p.time <= Time.time).ToList();
            foreach ((Object target, float time) entry in due) pendingDestroys.Remove(entry);
            foreach ((Object target, float time) entry in due)
            {
                if (entry.target) DestroyNow(entry.target);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target is GameObject go)
            {
                List<GameObject> all = Hierarchy(go).ToList();
                foreach (GameObject each in all)
                {
                    bool active = each.activeInHierarchy && IsInScene(each);
                    foreach (Component c in each.components.ToList()) DestroyComponent(c, active);
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                foreach (GameObject each in all)
                {
                    each.destroyed = true;
                    objects.Remove(each);
                }
            }
            else if (target is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (target is Component component)
            {
                DestroyComponent(component, component.gameObject.activeInHierarchy && IsInScene(component.gameObject));
                component.gameObject.components.Remove(component);
            }
            else
            {
                // Other objects are only marked destroyed; Unity also sends a ScriptableObject its
                // OnDisable and OnDestroy messages.
                target.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour b)
            {
                if (active && b.enabled && HasAwoken(c)) SendMessage(c, "OnDisable");
                StopAllCoroutines(b);
                CancelInvoke(b, null);
                if (HasAwoken(c)) SendMessage(c, "OnDestroy");
            }
            awoken.Remove(c);
            c.destroyed = true;
        }

        // ---- coroutines and Invoke (the frame loop runs them) ----

        internal static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
        internal static readonly List<InvokeState> invokes = new List<InvokeState>();

        internal sealed class CoroutineState
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public IEnumerator root;
            public Coroutine handle;
            public object waitingOn;
            public int frame;
            public bool done;
        }

        internal sealed class InvokeState
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // Nothing here checks that the owner's GameObject is active; Unity logs an error and
            // starts no coroutine on an inactive one.
            if (routine == null) throw new NullReferenceException("routine is null");
            CoroutineState state = new CoroutineState { owner = owner, root = routine, handle = new Coroutine() };
            state.handle.state = state;
            state.stack.Push(routine);
            coroutines.Add(state);
            Coroutines.Step(state);
            return state.handle;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine?.state != null && routine.state.owner == owner) Coroutines.Finish(routine.state);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (CoroutineState s in coroutines.Where(s => s.owner == owner && s.root == routine).ToList()) Coroutines.Finish(s);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (CoroutineState s in coroutines.Where(s => s.owner == owner).ToList()) Coroutines.Finish(s);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeState { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Any(i => i.owner == owner && (method == null || i.method == method));
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, (Vector3 position, Quaternion rotation)? placement)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Serialization.CopyFields(so, copy, new Dictionary<object, object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject rootCopy = CloneHierarchy(source, map, null);
            rootCopy.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform)) Serialization.CopyFields(from, pair.Value, map);
            }
            Transform t = rootCopy.transform;
            if (parent != null) t.SetParent(parent, false);
            if (placement.HasValue)
            {
                t.position = placement.Value.position;
                t.rotation = placement.Value.rotation;
            }
            else if (parent != null && worldPositionStays)
            {
                // Only position and rotation are carried over, and the copy keeps the source's
                // localScale; Unity's worldPositionStays also keeps the world scale as far as the
                // parent allows.
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            rootCopy.sceneValue = parent != null ? parent.gameObject.scene : SceneManager.GetActiveScene();
            if (rootCopy.sceneValue.IsValid())
            {
                foreach (GameObject each in Hierarchy(rootCopy)) if (!objects.Contains(each)) objects.Add(each);
                if (rootCopy.activeInHierarchy) ActiveChanged(rootCopy, true);
            }
            return (Object)map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map, Transform parent)
        {
            Scene before = SceneManager.GetActiveScene();
            GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            objects.Remove(copy);
            copy.sceneValue = default;
            copy.layer = source.layer;
            copy.tag = source.tag;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rs)
            {
                RectTransform rc = (RectTransform)copy.transform;
                rc.anchorMin = rs.anchorMin; rc.anchorMax = rs.anchorMax; rc.sizeDelta = rs.sizeDelta; rc.pivot = rs.pivot;
                rc.offsetMin = rs.offsetMin; rc.offsetMax = rs.offsetMax;
            }
            foreach (Component c in source.components.Skip(1))
            {
                if (c.destroyed) continue;
                Component made = (Component)Activator.CreateInstance(c.GetType(), true);
                made.gameObject = copy;
                copy.components.Add(made);
                if (c is Behaviour b) ((Behaviour)made).SetEnabledSilently(b.enabled);
                map[c] = made;
            }
            foreach (Transform child in source.transform.children) CloneHierarchy(child.gameObject, map, copy.transform);
            return copy;
        }
    }
}
