// Stand-in for the Unity engine (UnityEngine): ParticleSystem with a simple timing model (playing, alive); nothing is drawn.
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
        float m_duration = 5f, m_lifetime = 5f, m_speed = 1f;
        bool m_loop = true, m_playOnAwake = true, m_emission = true;
        bool m_playing;
        double m_playStart, m_stopTime = double.NegativeInfinity, m_lastDeath = double.NegativeInfinity;

        double Now => Time.s_time;
        double Elapsed => (Now - m_playStart) * m_speed;
        bool BurstLeft => Now < m_lastDeath;
        // particles emitted continuously die at most startLifetime after emission stopped
        bool Alive => BurstLeft
            || (m_playing && (m_loop || Elapsed < m_duration + (m_emission ? m_lifetime : 0)))
            || (!m_playing && m_emission && Now < m_stopTime + m_lifetime);

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            if (!m_playing || !(m_loop || Elapsed < m_duration)) { m_playing = true; m_playStart = Now; }
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            if (m_playing) m_stopTime = m_loop || Elapsed < m_duration ? Now : m_playStart + m_duration / m_speed;
            m_playing = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ClearNow();
            if (withChildren) foreach (var c in Children()) c.Stop(false, stopBehavior);
        }
        void ClearNow()
        {
            m_lastDeath = m_stopTime = double.NegativeInfinity;
            if (m_playing) m_playStart = Now - (m_loop ? 0 : m_duration / m_speed);
        }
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
        internal override void HookOnDisable() { m_playing = false; ClearNow(); }
    }
}
