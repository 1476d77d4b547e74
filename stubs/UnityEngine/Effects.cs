// Stand-in for Unity's ParticleSystem (play state only, nothing drawn) and Animator (parameters and triggers).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool playing;
        private bool paused;
        private float playTime;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => playing && !paused;
        public float time { get => playTime; set => playTime = value; }

        private readonly EmissionModule emissionModule = new EmissionModule();

        public EmissionModule emission => emissionModule;

        public sealed class EmissionModule
        {
            public bool enabled { get; set; } = true;
            public float rateOverTimeMultiplier { get; set; } = 1f;
        }

        public void Play() => Play(true);
        /// <summary>
        /// withChildren is ignored by Play, Stop and Pause here; in Unity, true also acts on the
        /// child particle systems.
        /// </summary>
        public void Play(bool withChildren)
        {
            if (!playing) playTime = 0f;
            playing = true;
            paused = false;
        }

        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            playing = false;
            paused = false;
        }

        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            if (playing) paused = true;
        }

        public void Clear() { }

        public void Simulate(float t) => Simulate(t, true, true);
        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true);
        public void Simulate(float t, bool withChildren, bool restart)
        {
            playTime = restart ? t : playTime + t;
            playing = true;
            paused = true;
        }

        public bool IsAlive() => IsAlive(true);
        /// <summary>
        /// With no particles simulated, a non-looping system is alive only until playTime reaches
        /// duration, or until Stop; Unity keeps it alive while particles it emitted remain.
        /// </summary>
        public bool IsAlive(bool withChildren) => playing && (loop || playTime < duration);

        // Advances the play time; the frame loop calls it.
        internal void Advance(float deltaTime)
        {
            if (playing && !paused) playTime += deltaTime;
            if (playing && !loop && playTime >= duration && !paused) playing = false;
        }
    }

    public class RuntimeAnimatorController : Object { }

    // A clip the start content ties to a trigger: its length and its animation events (time, method name).
    internal sealed class AnimationClipData
    {
        public float length;
        public List<(float time, string function)> events = new List<(float, string)>();
    }

    internal static class Animators
    {
        // Fires the animation events that are due on every playing Animator; the frame loop calls it after Update.
        internal static void Advance()
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Animator animator in go.GetComponents<Animator>())
                {
                    if (animator.enabled) animator.Advance();
                }
            }
        }
    }

    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        internal readonly HashSet<int> triggers = new HashSet<int>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        internal readonly Dictionary<int, AnimationClipData> clips = new Dictionary<int, AnimationClipData>();
        private AnimationClipData playing;
        private float playTime;
        private int nextEvent;

        internal void AddClip(string trigger, AnimationClipData clip) => clips[StringToHash(trigger)] = clip;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        // A trigger tied to a clip starts it at once and is consumed; others stay set.
        public void SetTrigger(int id)
        {
            if (!clips.TryGetValue(id, out AnimationClipData clip))
            {
                triggers.Add(id);
                return;
            }
            playing = clip;
            playTime = 0f;
            nextEvent = 0;
        }

        internal void Advance()
        {
            if (playing == null) return;
            playTime += Time.deltaTime * speed;
            AnimationClipData clip = playing;
            while (playing == clip && nextEvent < clip.events.Count && clip.events[nextEvent].time <= playTime)
            {
                Engine.SendMessageToGameObject(gameObject, clip.events[nextEvent++].function, null);
            }
            if (playing == clip && playTime >= clip.length && nextEvent >= clip.events.Count) playing = null;
        }
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => triggers.Remove(id);
        /// <summary>
        /// The setters create any parameter they are given and unknown ids read as 0 or false;
        /// Unity's Animator has only the parameters its controller defines and logs a warning for
        /// any other.
        /// </summary>
        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0f;
        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;
    }
}
