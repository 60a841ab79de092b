// Stand-in for the Unity engine (UnityEngine): audio sources, clips and listener — silent, but tracking what plays and for how long.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second unless m_Length is set, while a Unity clip's length comes
        /// from its audio data.
        /// </summary>
        [SerializeField] float m_Length = 1f;
        public float length => m_Length;
    }

    public class AudioSource : Behaviour
    {
        bool m_playing, m_paused;
        double m_startedAt;
        float m_pausedAt;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        /// <summary>One-shot clips started on this source (most recent last).</summary>
        public List<AudioClip> OneShots { get; } = new List<AudioClip>();

        float Elapsed => (float)(Time.s_unscaledTime - m_startedAt) * Math.Abs(pitch);
        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_paused || AudioListener.pause && !ignoreListenerPause) return false;
                if (loop || clip == null) return m_playing && clip != null;
                return Elapsed < clip.length;
            }
        }
        public float time
        {
            get => clip == null ? 0f : (m_paused ? m_pausedAt : (loop ? Elapsed % Math.Max(clip.length, 1e-6f) : Math.Min(Elapsed, clip.length)));
            set => m_startedAt = Time.s_unscaledTime - value / Math.Max(Math.Abs(pitch), 1e-6f);
        }
        public void Play() { if (clip == null) return; m_playing = true; m_paused = false; m_startedAt = Time.s_unscaledTime; }
        public void Stop() { m_playing = false; m_paused = false; }
        public void Pause() { if (m_playing && !m_paused) { m_pausedAt = time; m_paused = true; } }
        /// <summary>
        /// Unlike Unity, no sound plays and volumeScale is ignored: the clip is only appended to
        /// OneShots.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) OneShots.Add(c); }
        internal override void HookOnEnable() { if (playOnAwake && clip != null && !m_playing) Play(); }
        internal override void HookOnDisable() { if (m_playing) Pause(); }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }
}
