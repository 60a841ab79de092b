// Stand-in for the Unity engine (UnityEngine): ParticleSystem with a simple timing model (emitting, alive, particle count); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    /// <summary>
    /// Emits at rateOverTime while playing (for duration, or forever when looping); each particle lives startLifetime
    /// seconds. IsAlive stays true until the last particle would have died, so auto-destroy scripts work.
    /// </summary>
    public class ParticleSystem : Behaviour
    {
        float m_duration = 5f, m_lifetime = 5f, m_rate = 10f, m_speed = 1f;
        bool m_loop = true, m_playOnAwake = true, m_emission = true, m_unscaled;
        bool m_playing, m_paused;
        double m_playStart, m_stopTime = double.NegativeInfinity, m_lastDeath = double.NegativeInfinity, m_pausedAt;
        int m_emitted;

        double Now => m_unscaled ? Time.s_unscaledTime : Time.s_time;
        double Elapsed => ((m_paused ? m_pausedAt : Now) - m_playStart) * m_speed;
        bool EmittingNow => m_playing && !m_paused && m_emission && (m_loop || Elapsed < m_duration);
        bool BurstLeft => Now < m_lastDeath;
        // particles emitted continuously die at most startLifetime after emission stopped
        bool Alive => BurstLeft
            || (m_playing && (m_loop || Elapsed < m_duration + (m_emission ? m_lifetime : 0)))
            || (!m_playing && m_emission && Now < m_stopTime + m_lifetime);

        public bool isPlaying => m_playing && !m_paused && Alive;
        public bool isEmitting => EmittingNow;
        public bool isPaused => m_paused;
        public bool isStopped => !Alive;
        public int particleCount
        {
            get
            {
                double live = 0;
                if (m_emission && m_playing)
                {
                    double emitEnd = m_loop ? Elapsed : Math.Min(Elapsed, m_duration);
                    live = m_rate * Math.Max(0, emitEnd - Math.Max(0, Elapsed - m_lifetime));
                }
                if (BurstLeft) live += m_emitted;
                return (int)Math.Round(live);
            }
        }
        public float time => (float)Math.Max(0, Elapsed);
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            if (m_paused) { m_playStart += Now - m_pausedAt; m_paused = false; }
            else if (!m_playing || !(m_loop || Elapsed < m_duration)) { m_playing = true; m_playStart = Now; }
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            if (m_playing) m_stopTime = m_loop || Elapsed < m_duration ? Now : m_playStart + m_duration / m_speed;
            m_playing = false; m_paused = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ClearNow();
            if (withChildren) foreach (var c in Children()) c.Stop(false, stopBehavior);
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            if (m_playing && !m_paused) { m_paused = true; m_pausedAt = Now; }
            if (withChildren) foreach (var c in Children()) c.Pause(false);
        }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { ClearNow(); if (withChildren) foreach (var c in Children()) c.ClearNow(); }
        void ClearNow()
        {
            m_lastDeath = m_stopTime = double.NegativeInfinity; m_emitted = 0;
            if (m_playing) m_playStart = Now - (m_loop ? 0 : m_duration / m_speed);
        }
        public void Emit(int count)
        {
            if (count <= 0) return;
            if (!BurstLeft) m_emitted = 0;
            m_emitted += count;
            m_lastDeath = Now + m_lifetime;
        }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            if (Alive) return true;
            if (withChildren) foreach (var c in Children()) if (c.IsAlive(false)) return true;
            return false;
        }
        IEnumerable<ParticleSystem> Children()
        {
            foreach (var c in GetComponentsInChildren<ParticleSystem>(true)) if (c != this) yield return c;
        }
        internal override void HookOnEnable() { if (m_playOnAwake) Play(false); }
        internal override void HookOnDisable() { m_playing = false; m_paused = false; ClearNow(); }

        /// <summary>The main module's settings that shape the timing model.</summary>
        public struct MainModule
        {
            readonly ParticleSystem p; internal MainModule(ParticleSystem ps) { p = ps; }
            public float duration { get => p.m_duration; set => p.m_duration = Math.Max(0.05f, value); }
            public bool loop { get => p.m_loop; set => p.m_loop = value; }
            public bool playOnAwake { get => p.m_playOnAwake; set => p.m_playOnAwake = value; }
            public float startLifetimeMultiplier { get => p.m_lifetime; set => p.m_lifetime = Math.Max(0f, value); }
            public float simulationSpeed { get => p.m_speed; set => p.m_speed = Math.Max(1e-4f, value); }
            public bool useUnscaledTime { get => p.m_unscaled; set => p.m_unscaled = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem p; internal EmissionModule(ParticleSystem ps) { p = ps; }
            public bool enabled { get => p.m_emission; set => p.m_emission = value; }
            public float rateOverTimeMultiplier { get => p.m_rate; set => p.m_rate = Math.Max(0f, value); }
        }
    }

    public class ParticleSystemRenderer : Renderer { }
}
