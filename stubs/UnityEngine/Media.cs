// Stand-in for Unity's audio and animation: AudioSource plays nothing but keeps isPlaying for the clip's length over
// its pitch in game time; AudioClip.Create makes a silent clip; Animator keeps its parameters and loops the clips of
// its controller, sending their animation events (no state machine, no curves).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int _samples, _channels, _frequency;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, _samples = lengthSamples, _channels = channels, _frequency = frequency };
        }
        public float length { get { return _frequency == 0 ? 0f : (float)_samples / _frequency; } }
        public int samples { get { return _samples; } }
        public int channels { get { return _channels; } }
        public int frequency { get { return _frequency; } }
        public bool LoadAudioData() { return true; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        public float priority;
        [NonSerialized] bool playing, paused;
        [NonSerialized] float startedAt, pausedAt;

        float Length { get { return clip == null ? 0f : clip.length / Math.Max(Math.Abs(pitch), 0.01f); } }
        public bool isPlaying
        {
            get
            {
                if (!playing || paused || !gameObject.activeInHierarchy || !enabled) return false;
                var elapsed = Time.time - startedAt;
                if (elapsed < 0) return false;
                if (!loop && elapsed >= Length) { playing = false; return false; }
                return true;
            }
        }
        public float time
        {
            get { var e = (paused ? pausedAt : Time.time) - startedAt; return Length <= 0 ? 0 : Math.Max(0, loop ? e % Length : Math.Min(e, Length)) * Math.Abs(pitch); }
            set { startedAt = Time.time - value / Math.Max(Math.Abs(pitch), 0.01f); }
        }
        public void Play() { playing = true; paused = false; startedAt = Time.time; }
        /// <summary>
        /// The delay argument is ignored and play starts at once; in Unity this overload waits that
        /// many samples first.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { playing = true; paused = false; startedAt = Time.time + delay; }
        /// <summary>
        /// Neither PlayOneShot overload does anything here, not even changing isPlaying or time; in
        /// Unity it plays the given clip once at the source's volume times volumeScale, without
        /// replacing clip.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.time; } }
        public void UnPause() { if (paused) { paused = false; startedAt += Time.time - pausedAt; } }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        public float length = 1f;
        /// <summary>Stand-in only, in place of a state entered by a condition: when set, the clip plays only while
        /// this bool parameter of the Animator is whileValue, and starts over each time it turns so.</summary>
        public string whileBool;
        public bool whileValue = true;
        public void AddEvent(AnimationEvent e) { events.Add(e); }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash, shortNameHash;
        public float normalizedTime, length, speed;
        public bool loop;
        /// <summary>
        /// IsName and IsTag always give false here; in Unity they are true when the current state
        /// has that name or tag.
        /// </summary>
        public bool IsName(string name) { return false; }
        public bool IsTag(string tag) { return false; }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        /// <summary>
        /// Nothing here ever uses up a trigger, so it stays set until ResetTrigger or Rebind; in
        /// Unity a transition that uses the trigger resets it.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        /// <summary>For the host and tests: whether a trigger was set and not reset.</summary>
        public bool HasTrigger(string name) { return triggers.Contains(name); }
        /// <summary>
        /// Both Play overloads do nothing here; in Unity they switch the given layer to the named
        /// state.
        /// </summary>
        public void Play(string stateName) { }
        public void Play(string stateName, int layer, float normalizedTime) { }
        public void Rebind() { parameters.Clear(); triggers.Clear(); }
        /// <summary>
        /// Gives a zeroed struct whatever the layer; in Unity it describes the layer's current
        /// state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        [NonSerialized] readonly Dictionary<AnimationClip, float> clipTimes = new Dictionary<AnimationClip, float>();
        /// <summary>Called each frame by the engine while enabled and active: advances each playing clip as a looping
        /// state and sends the events passed on the way to this object.</summary>
        internal void Advance(float deltaTime)
        {
            if (runtimeAnimatorController == null) return;
            foreach (var clip in runtimeAnimatorController.animationClips)
            {
                if (clip.whileBool != null && GetBool(clip.whileBool) != clip.whileValue) { clipTimes.Remove(clip); continue; }
                clipTimes.TryGetValue(clip, out var from);
                float to = from + deltaTime * speed;
                for (float start = from; ; start = 0, to -= clip.length)
                {
                    foreach (var e in clip.events)
                        if (e.time >= start && e.time < Math.Min(to, clip.length)) gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
                    if (to < clip.length || clip.length <= 0) break;
                }
                clipTimes[clip] = to;
            }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }
}
