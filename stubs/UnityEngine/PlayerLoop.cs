// Stand-in for Unity's player loop: start-up, then each frame Start, fixed steps, input events, Update, coroutines, LateUpdate, OnGUI, end of frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        /// <summary>
        /// Every frame lasts exactly 1/60 second here, and unscaled and realtime clocks advance by
        /// that amount too; in Unity, deltaTime, unscaledTime and realtimeSinceStartup follow
        /// measured real time.
        /// </summary>
        internal const float FrameTime = 1f / 60f;

        private static bool registered;
        private static float fixedAccumulator;
        private static readonly HashSet<Component> started = new HashSet<Component>();
        // The project's Script Execution Order: scripts with a lower number get each message first (0 by default).
        internal static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();

        // Starts the game as the player does: registration once, then the first scene and the start-up methods.
        internal static void Boot(params Assembly[] gameAssemblies)
        {
            if (!registered)
            {
                registered = true;
                RunStartupMethods(gameAssemblies, RuntimeInitializeLoadType.BeforeSceneLoad);
            }
            Reset();
            SceneManager.LoadScene(0);
            SceneLoading.ProcessQueue();
            RunStartupMethods(gameAssemblies, RuntimeInitializeLoadType.AfterSceneLoad);
            foreach (GameObject go in Engine.SceneObjects().Where(g => g.activeInHierarchy))
            {
                Engine.SendMessageToGameObject(go, "OnApplicationFocus", true);
            }
        }

        private static void RunStartupMethods(Assembly[] assemblies, RuntimeInitializeLoadType loadType)
        {
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        RuntimeInitializeOnLoadMethodAttribute attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attribute != null && attribute.loadType == loadType) method.Invoke(null, null);
                    }
                }
            }
        }

        // Ends every scene, object, routine and input of the previous run; the registered build list and assets stay.
        internal static void Reset()
        {
            foreach (GameObject go in Engine.objects.ToList())
            {
                if (!go.destroyed && go.transform.parent == null) Engine.DestroyNow(go);
            }
            Engine.objects.Clear();
            Engine.coroutines.Clear();
            Engine.invokes.Clear();
            SceneManager.scenes.Clear();
            SceneManager.ResetActive();
            SceneLoading.Clear();
            IMGUIInput.shown.Clear();
            started.Clear();
            fixedAccumulator = 0f;
            Time.timeValue = Time.unscaledTimeValue = Time.deltaTimeValue = Time.unscaledDeltaTimeValue = Time.realtimeValue = 0f;
            Time.fixedTime = 0f;
            Time.frameCountValue = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Input.held.Clear();
            Input.down.Clear();
            Input.up.Clear();
            Input.pending.Clear();
            Input.releaseAfterFrame.Clear();
            Input.mouseScrollDeltaValue = Vector2.zero;
            Input.resetFrame = -1;
            EventSystem.current = null;
            Pointer.Reset();
            Physics2D.Reset();
            Application.isQuitting = false;
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (GameObject go in Engine.objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour b && !c.destroyed && Engine.HasAwoken(c)) result.Add(b);
                }
            }
            return result.OrderBy(b => executionOrder.TryGetValue(b.GetType(), out int order) ? order : 0).ToList();
        }

        private static void Send(string message, object argument = null)
        {
            foreach (MonoBehaviour b in LiveBehaviours())
            {
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy && started.Contains(b)) Engine.SendMessage(b, message, argument);
            }
        }

        private static void RunStarts()
        {
            // Behaviours enabled during a Start get theirs in the same pass, as in Unity.
            for (int pass = 0; pass < 8; pass++)
            {
                List<MonoBehaviour> pending = LiveBehaviours().Where(b => b.enabled && !started.Contains(b)).ToList();
                if (pending.Count == 0) return;
                foreach (MonoBehaviour b in pending)
                {
                    if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy || !started.Add(b)) continue;
                    object result = Engine.SendMessage(b, "Start");
                    if (result is IEnumerator routine) b.StartCoroutine(routine);
                }
            }
        }

        // One frame of the player at 60 frames a second of real time.
        internal static void RunFrame()
        {
            Time.frameCountValue++;
            Time.unscaledDeltaTimeValue = FrameTime;
            Time.unscaledTimeValue += FrameTime;
            Time.realtimeValue += FrameTime;
            float scaledDelta = FrameTime * Time.timeScale;
            Input.BeginFrame();

            RunStarts();

            fixedAccumulator += scaledDelta;
            int steps = 0;
            // This stub caps catch-up at ten fixed steps per frame, whatever the time scale; Unity
            // bounds catch-up by the time limit in Time.maximumDeltaTime instead.
            while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime && steps++ < 10)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.timeValue = Time.fixedTime;
                Time.deltaTimeValue = Time.fixedDeltaTime;
                Send("FixedUpdate");
                Physics2D.Step();
                ResumeCoroutines(w => w is WaitForFixedUpdate);
            }
            if (Time.fixedDeltaTime <= 0f) fixedAccumulator = 0f;

            Time.timeValue = Time.fixedTime + fixedAccumulator;
            Time.deltaTimeValue = scaledDelta;

            Pointer.Process();
            Send("Update");
            RunInvokes();
            ResumeCoroutines(IsDueAfterUpdate);
            Animators.Advance();
            Send("LateUpdate");
            UI.GridLayoutGroup.ArrangeAll();
            RunOnGUI();
            ResumeCoroutines(w => w is WaitForEndOfFrame);
            AdvanceParticles(scaledDelta);

            Engine.ProcessDestroys();
            SceneLoading.ProcessQueue();
            Input.EndFrame();
        }

        private static Vector2 lastGuiMouse;

        private static void RunOnGUI()
        {
            Vector2 guiMouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            // A mouse button pressed or released this frame, or the mouse moved with the left button held, is an event of
            // its own, sent before the repaint.
            for (int button = 0; button < 3; button++)
            {
                if (Input.GetMouseButtonDown(button)) SendOnGUI(new Event { type = EventType.MouseDown, button = button, mousePosition = guiMouse });
                else if (Input.GetMouseButtonUp(button)) SendOnGUI(new Event { type = EventType.MouseUp, button = button, mousePosition = guiMouse });
            }
            if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0) && guiMouse != lastGuiMouse)
                SendOnGUI(new Event { type = EventType.MouseDrag, mousePosition = guiMouse, delta = guiMouse - lastGuiMouse });
            lastGuiMouse = guiMouse;
            IMGUIInput.shown.Clear();
            SendOnGUI(new Event { type = EventType.Repaint, mousePosition = guiMouse });
            IMGUIInput.clickedLabel = null;
        }

        /// <summary>
        /// Each OnGUI call here gets only the given event, with no Layout event first; Unity sends
        /// a Layout event to OnGUI before each other event it sends.
        /// </summary>
        private static void SendOnGUI(Event e)
        {
            Event.current = e;
            IMGUILayout.Reset();
            Send("OnGUI");
        }

        private static void AdvanceParticles(float deltaTime)
        {
            foreach (GameObject go in Engine.objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (ParticleSystem ps in go.GetComponents<ParticleSystem>()) ps.Advance(deltaTime);
            }
        }

        private static void RunInvokes()
        {
            foreach (Engine.InvokeState call in Engine.invokes.Where(i => i.time <= Time.time).ToList())
            {
                if (!Engine.invokes.Contains(call)) continue;
                if (call.owner.destroyed)
                {
                    Engine.invokes.Remove(call);
                    continue;
                }
                if (call.repeat > 0f) call.time += call.repeat;
                else Engine.invokes.Remove(call);
                if (call.owner.gameObject.activeInHierarchy) Engine.SendMessage(call.owner, call.method);
            }
        }

        private static bool IsDueAfterUpdate(object wait)
        {
            switch (wait)
            {
                case Coroutines.FrameWait _: return true;
                case float until: return Time.time >= until;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case Coroutine other: return other.state.done;
                case AsyncOperation operation: return operation.isDone;
                case WaitForFixedUpdate _: return false;
                case WaitForEndOfFrame _: return false;
                default: return true;
            }
        }

        private static void ResumeCoroutines(Func<object, bool> isDue)
        {
            foreach (Engine.CoroutineState state in Engine.coroutines.ToList())
            {
                if (state.done || state.frame == Time.frameCount && !(state.waitingOn is WaitForEndOfFrame) && !(state.waitingOn is WaitForFixedUpdate)) continue;
                if (isDue(state.waitingOn)) Coroutines.Step(state);
            }
        }
    }
}
