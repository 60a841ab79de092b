// Stand-in for the Unity engine (UnityEngine): AnimationCurve (real Hermite evaluation) and Animator state keeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum WeightedMode { None = 0, In = 1, Out = 2, Both = 3 }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent, inWeight, outWeight;
        public WeightedMode weightedMode;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) : this()
        { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; inWeight = outWeight = 1f / 3f; }
        public Keyframe(float time, float value, float inTangent, float outTangent, float inWeight, float outWeight) : this(time, value, inTangent, outTangent)
        { this.inWeight = inWeight; this.outWeight = outWeight; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_Keys = new List<Keyframe>();
        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys { get => m_Keys.ToArray(); set { m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList(); } }
        public int length => m_Keys.Count;
        public Keyframe this[int index] => m_Keys[index];

        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        {
            float tan = t1 == t0 ? 0f : (v1 - v0) / (t1 - t0);
            return new AnimationCurve(new Keyframe(t0, v0, 0f, tan), new Keyframe(t1, v1, tan, 0f));
        }
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0, 0f, 0f), new Keyframe(t1, v1, 0f, 0f));
        public static AnimationCurve Constant(float t0, float t1, float value) => new AnimationCurve(new Keyframe(t0, value, 0f, 0f), new Keyframe(t1, value, 0f, 0f));

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            if (m_Keys.Any(k => k.time == key.time)) return -1;
            m_Keys.Add(key); m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            return m_Keys.IndexOf(key);
        }
        public int MoveKey(int index, Keyframe key) { m_Keys.RemoveAt(index); return AddKey(key); }
        public void RemoveKey(int index) => m_Keys.RemoveAt(index);
        public void SmoothTangents(int index, float weight)
        {
            if (m_Keys.Count < 2) return;
            var k = m_Keys[index];
            var a = m_Keys[Math.Max(0, index - 1)]; var b = m_Keys[Math.Min(m_Keys.Count - 1, index + 1)];
            float tan = b.time == a.time ? 0f : (b.value - a.value) / (b.time - a.time);
            k.inTangent = k.outTangent = tan; m_Keys[index] = k;
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Keys[0].value;
            float start = m_Keys[0].time, end = m_Keys[n - 1].time, len = end - start;
            if (time < start) time = Wrap(time, start, len, preWrapMode);
            else if (time > end) time = Wrap(time, start, len, postWrapMode);
            if (time <= start) return m_Keys[0].value;
            if (time >= end) return m_Keys[n - 1].value;
            int i = 0;
            while (i < n - 2 && time > m_Keys[i + 1].time) i++;
            var k0 = m_Keys[i]; var k1 = m_Keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            float h00 = 2 * s3 - 3 * s2 + 1, h10 = s3 - 2 * s2 + s, h01 = -2 * s3 + 3 * s2, h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
        static float Wrap(float t, float start, float len, WrapMode mode)
        {
            if (len <= 0f) return start;
            switch (mode)
            {
                case WrapMode.Loop: return start + Mathf.Repeat(t - start, len);
                case WrapMode.PingPong: return start + Mathf.PingPong(t - start, len);
                default: return t;
            }
        }
    }

    // ---------------- Animator ----------------
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public int nameHash => fullPathHash;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public float speedMultiplier => 1f;
        public bool loop { get; internal set; }
        public int tagHash => 0;
        public bool IsName(string name) => name != null && (name == m_name || Animator.StringToHash(name) == fullPathHash || name.EndsWith("." + m_name));
        public bool IsTag(string tag) => false;
    }

    /// <summary>Keeps parameters, the current state (set by Play/CrossFade) and its time; no animation graph is evaluated.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
        readonly HashSet<int> m_triggers = new HashSet<int>();
        readonly Dictionary<int, string> m_names = new Dictionary<int, string>();
        string m_state = ""; double m_stateStart; float m_stateLength = 1f;

        public float speed { get; set; } = 1f;
        /// <summary>Length in seconds given to states (no clips headless; host-settable).</summary>
        public float StateLength { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool applyRootMotion { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public bool isInitialized => true;
        public int layerCount => 1;
        public float playbackTime => (float)Elapsed;
        /// <summary>Name of the state most recently started with Play/CrossFade.</summary>
        public string CurrentStateName => m_state;
        /// <summary>Triggers set and not yet consumed/reset.</summary>
        public IEnumerable<string> PendingTriggers => m_triggers.Select(h => m_names.TryGetValue(h, out var n) ? n : h.ToString());

        double Now => updateMode == AnimatorUpdateMode.UnscaledTime ? Time.s_unscaledTime : Time.s_time;
        double Elapsed => (Now - m_stateStart) * speed;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                return h;
            }
        }
        int Key(string name) { int h = StringToHash(name); m_names[h] = name; return h; }

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName ?? "";
            m_stateLength = StateLength;
            m_stateStart = Now - (float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime) * m_stateLength / Math.Max(speed, 1e-6f);
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) => Play(m_names.TryGetValue(stateNameHash, out var n) ? n : stateNameHash.ToString(), layer, normalizedTime);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) { Play(stateName, layer, 0f); m_stateStart -= fixedTime; }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateName, layer, 0f);

        public void SetTrigger(string name) => m_triggers.Add(Key(name));
        public void SetTrigger(int id) => m_triggers.Add(id);
        public void ResetTrigger(string name) => m_triggers.Remove(Key(name));
        public void ResetTrigger(int id) => m_triggers.Remove(id);
        /// <summary>True if the trigger is set (host/test inspection; Unity consumes triggers in transitions).</summary>
        public bool IsTriggerSet(string name) => m_triggers.Contains(StringToHash(name));
        public void SetBool(string name, bool v) => m_bools[Key(name)] = v;
        public void SetBool(int id, bool v) => m_bools[id] = v;
        public bool GetBool(string name) => m_bools.TryGetValue(StringToHash(name), out var v) && v;
        public bool GetBool(int id) => m_bools.TryGetValue(id, out var v) && v;
        public void SetFloat(string name, float v) => m_floats[Key(name)] = v;
        public void SetFloat(int id, float v) => m_floats[id] = v;
        public void SetFloat(string name, float v, float dampTime, float deltaTime) => SetFloat(name, v);
        public float GetFloat(string name) => m_floats.TryGetValue(StringToHash(name), out var v) ? v : 0f;
        public float GetFloat(int id) => m_floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetInteger(string name, int v) => m_ints[Key(name)] = v;
        public void SetInteger(int id, int v) => m_ints[id] = v;
        public int GetInteger(string name) => m_ints.TryGetValue(StringToHash(name), out var v) ? v : 0;
        public int GetInteger(int id) => m_ints.TryGetValue(id, out var v) ? v : 0;
        public void SetLayerWeight(int layer, float weight) { }
        public float GetLayerWeight(int layer) => 1f;
        public int GetLayerIndex(string layerName) => 0;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            m_name = m_state, fullPathHash = StringToHash("Base Layer." + m_state), shortNameHash = StringToHash(m_state),
            normalizedTime = (float)(Elapsed / Math.Max(m_stateLength, 1e-6f)), length = m_stateLength, speed = speed,
        };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        public bool HasState(int layerIndex, int stateID) => true;
        public void Rebind() { m_state = ""; m_stateStart = Now; }
        public void Update(float deltaTime) { m_stateStart -= deltaTime; }
        public void StopPlayback() { }
    }
}
