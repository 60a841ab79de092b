// Stand-in for the Unity engine (UnityEngine): ParticleSystem with a simple timing model (emitting, alive, particle count) and its modules' settings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Circle = 10, Edge = 12, Rectangle = 18 }
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }

    [Serializable]
    public struct MinMaxCurve
    {
        public ParticleSystemCurveMode mode;
        public float constantMin, constantMax, curveMultiplier;
        public AnimationCurve curveMin, curveMax;
        public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; curveMultiplier = 1f; }
        public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
        public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; curveMax = curve; }
        public float constant { get => constantMax; set { constantMin = constantMax = value; } }
        public AnimationCurve curve { get => curveMax; set => curveMax = value; }
        public float Evaluate(float time) => Evaluate(time, 1f);
        public float Evaluate(float time, float lerp) => mode switch
        {
            ParticleSystemCurveMode.Constant => constantMax,
            ParticleSystemCurveMode.TwoConstants => Mathf.Lerp(constantMin, constantMax, lerp),
            ParticleSystemCurveMode.Curve => (curveMax?.Evaluate(time) ?? 0f) * curveMultiplier,
            _ => Mathf.Lerp(curveMin?.Evaluate(time) ?? 0f, curveMax?.Evaluate(time) ?? 0f, lerp) * curveMultiplier,
        };
        internal float Max => mode == ParticleSystemCurveMode.Constant || mode == ParticleSystemCurveMode.TwoConstants ? Math.Max(constantMin, constantMax) : curveMultiplier;
        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }

    [Serializable]
    public struct MinMaxGradient
    {
        public ParticleSystemGradientMode mode;
        public Color colorMin, colorMax;
        public Gradient gradientMin, gradientMax;
        public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
        public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
        public MinMaxGradient(Gradient g) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = g; }
        public Color color { get => colorMax; set { colorMin = colorMax = value; } }
        public Gradient gradient { get => gradientMax; set => gradientMax = value; }
        public Color Evaluate(float time) => mode == ParticleSystemGradientMode.Gradient && gradientMax != null ? gradientMax.Evaluate(time) : colorMax;
        public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
        public static implicit operator MinMaxGradient(Gradient g) => new MinMaxGradient(g);
    }

    public class ParticleSystem : Behaviour
    {
        internal sealed class Settings
        {
            public float duration = 5f, startDelay, simulationSpeed = 1f, rateOverTime = 10f;
            public bool loop = true, playOnAwake = true, emissionEnabled = true, useUnscaledTime, shapeEnabled = true;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation = 0f, gravityModifier = 0f, rateCurve = 10f;
            public MinMaxGradient startColor = Color.white;
            public int maxParticles = 1000;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public ParticleSystemStopAction stopAction;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float radius = 1f, angle = 25f, arc = 360f;
            public Vector3 shapeScale = Vector3.one, shapePosition, shapeRotation;
            public readonly List<Burst> bursts = new List<Burst>();
        }
        internal Settings m_s = new Settings();
        bool m_playing, m_paused;
        double m_playStart, m_stopTime = double.NegativeInfinity, m_lastDeath = double.NegativeInfinity, m_pausedTime;
        int m_emitted;

        double Now => m_s.useUnscaledTime ? Time.s_unscaledTime : Time.s_time;
        double Elapsed => ((m_paused ? m_pausedTime : Now) - m_playStart) * m_s.simulationSpeed;
        bool EmittingNow => m_playing && !m_paused && m_s.emissionEnabled && Elapsed >= m_s.startDelay && (m_s.loop || Elapsed < m_s.startDelay + m_s.duration);

        public bool isPlaying => m_playing && !m_paused && (m_s.loop || Elapsed < m_s.startDelay + m_s.duration || ParticlesLeft);
        public bool isEmitting => EmittingNow;
        public bool isPaused => m_paused;
        public bool isStopped => !m_playing && !ParticlesLeft;
        bool ParticlesLeft => Now < m_lastDeath || (!m_playing && Now < m_stopTime + m_s.startLifetime.Max);
        public int particleCount
        {
            get
            {
                double live = 0, life = Math.Max(m_s.startLifetime.Max, 1e-3);
                if (m_playing)
                {
                    double since = Math.Max(0, Math.Min(Elapsed - m_s.startDelay, m_s.loop ? double.MaxValue : m_s.duration));
                    double end = EmittingNow ? 0 : Elapsed - m_s.startDelay - m_s.duration;
                    live = m_s.emissionEnabled ? m_s.rateOverTime * Math.Max(0, Math.Min(since, life) - Math.Max(0, end)) : 0;
                }
                if (Now < m_lastDeath) live += m_emitted;
                return (int)Math.Min(m_s.maxParticles, Math.Round(live));
            }
        }
        public float time { get => (float)Math.Max(0, Elapsed); set => m_playStart = Now - value / Math.Max(m_s.simulationSpeed, 1e-6f); }
        public float totalTime => (float)Elapsed;
        public bool useAutoRandomSeed { get; set; } = true;
        public uint randomSeed { get; set; }

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            if (!(m_playing && !m_paused)) { if (m_paused) { m_playStart += Now - m_pausedTime; m_paused = false; } else { m_playing = true; m_playStart = Now; } }
            foreach (var b in m_s.bursts) Emit((int)b.count.Max);
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            if (m_playing) m_stopTime = Now;
            m_playing = false; m_paused = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ClearNow();
            if (withChildren) foreach (var c in Children()) c.Stop(false, stopBehavior);
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { if (m_playing && !m_paused) { m_paused = true; m_pausedTime = Now; } if (withChildren) foreach (var c in Children()) c.Pause(false); }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { ClearNow(); if (withChildren) foreach (var c in Children()) c.ClearNow(); }
        void ClearNow() { m_lastDeath = double.NegativeInfinity; m_emitted = 0; m_stopTime = double.NegativeInfinity; if (m_playing) m_playStart = Now - m_s.startDelay - (m_s.loop ? 0 : m_s.duration); }
        public void Emit(int count)
        {
            if (count <= 0) return;
            if (Now >= m_lastDeath) m_emitted = 0;
            m_emitted += count;
            m_lastDeath = Now + m_s.startLifetime.Max;
        }
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            if (restart) { m_playing = true; m_playStart = Now - t; } else m_playStart -= t;
            m_paused = true; m_pausedTime = Now;
        }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            if (isPlaying || EmittingNow || ParticlesLeft || particleCount > 0) return true;
            if (withChildren) foreach (var c in Children()) if (c.IsAlive(false)) return true;
            return false;
        }
        IEnumerable<ParticleSystem> Children()
        {
            foreach (var c in GetComponentsInChildren<ParticleSystem>(true)) if (c != this) yield return c;
        }
        internal override void HookOnEnable() { if (m_s.playOnAwake) Play(false); }
        internal override void HookOnDisable() { m_playing = false; ClearNow(); }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public struct Burst
        {
            public float time; public MinMaxCurve count; public int cycleCount; public float repeatInterval;
            public Burst(float time, short count) { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; }
            public Burst(float time, MinMaxCurve count) { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; }
        }

        public struct MainModule
        {
            readonly ParticleSystem p; internal MainModule(ParticleSystem ps) { p = ps; }
            public float duration { get => p.m_s.duration; set => p.m_s.duration = value; }
            public bool loop { get => p.m_s.loop; set => p.m_s.loop = value; }
            public bool playOnAwake { get => p.m_s.playOnAwake; set => p.m_s.playOnAwake = value; }
            public MinMaxCurve startDelay { get => p.m_s.startDelay; set => p.m_s.startDelay = value.Max; }
            public MinMaxCurve startLifetime { get => p.m_s.startLifetime; set => p.m_s.startLifetime = value; }
            public MinMaxCurve startSpeed { get => p.m_s.startSpeed; set => p.m_s.startSpeed = value; }
            public MinMaxCurve startSize { get => p.m_s.startSize; set => p.m_s.startSize = value; }
            public MinMaxCurve startRotation { get => p.m_s.startRotation; set => p.m_s.startRotation = value; }
            public MinMaxCurve gravityModifier { get => p.m_s.gravityModifier; set => p.m_s.gravityModifier = value; }
            public MinMaxGradient startColor { get => p.m_s.startColor; set => p.m_s.startColor = value; }
            public float simulationSpeed { get => p.m_s.simulationSpeed; set => p.m_s.simulationSpeed = value; }
            public bool useUnscaledTime { get => p.m_s.useUnscaledTime; set => p.m_s.useUnscaledTime = value; }
            public int maxParticles { get => p.m_s.maxParticles; set => p.m_s.maxParticles = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => p.m_s.simulationSpace; set => p.m_s.simulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => p.m_s.scalingMode; set => p.m_s.scalingMode = value; }
            public ParticleSystemStopAction stopAction { get => p.m_s.stopAction; set => p.m_s.stopAction = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem p; internal EmissionModule(ParticleSystem ps) { p = ps; }
            public bool enabled { get => p.m_s.emissionEnabled; set => p.m_s.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => p.m_s.rateCurve; set { p.m_s.rateCurve = value; p.m_s.rateOverTime = value.Max; } }
            public float rateOverTimeMultiplier { get => p.m_s.rateOverTime; set => p.m_s.rateOverTime = value; }
            public int burstCount => p.m_s.bursts.Count;
            public void SetBursts(Burst[] bursts) { p.m_s.bursts.Clear(); p.m_s.bursts.AddRange(bursts); }
            public int GetBursts(Burst[] bursts) { int n = Math.Min(bursts.Length, p.m_s.bursts.Count); p.m_s.bursts.CopyTo(0, bursts, 0, n); return n; }
            public void SetBurst(int i, Burst b) => p.m_s.bursts[i] = b;
            public Burst GetBurst(int i) => p.m_s.bursts[i];
        }
        public struct ShapeModule
        {
            readonly ParticleSystem p; internal ShapeModule(ParticleSystem ps) { p = ps; }
            public bool enabled { get => p.m_s.shapeEnabled; set => p.m_s.shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => p.m_s.shapeType; set => p.m_s.shapeType = value; }
            public float radius { get => p.m_s.radius; set => p.m_s.radius = value; }
            public float angle { get => p.m_s.angle; set => p.m_s.angle = value; }
            public float arc { get => p.m_s.arc; set => p.m_s.arc = value; }
            public Vector3 scale { get => p.m_s.shapeScale; set => p.m_s.shapeScale = value; }
            public Vector3 position { get => p.m_s.shapePosition; set => p.m_s.shapePosition = value; }
            public Vector3 rotation { get => p.m_s.shapeRotation; set => p.m_s.shapeRotation = value; }
        }
    }

    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }
    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
        public Material trailMaterial { get; set; }
    }
}
