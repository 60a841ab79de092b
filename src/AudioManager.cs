using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's music, one-shot sound effects and looping sounds through AudioSources on its
/// own object. Clips are assigned in the scene (arrays indexed by the enum values) and indexed by
/// startLoadData; until that finishes every play request is ignored. The sound and music switches
/// are kept in PlayerPrefs.
/// </summary>
public class AudioManager : MonoSingleton<AudioManager>
{
    private const string SOUND_PREF_KEY = "AudioManager_SoundOn";
    private const string MUSIC_PREF_KEY = "AudioManager_MusicOn";

    /// <summary>
    /// Within this many seconds the same effect is not restarted when the caller asks to avoid
    /// overlaps.
    /// </summary>
    private const float OVERLAP_WINDOW = 0.1f;

    public AudioClip[] soundEffectClips;   // index = (int)Audio
    public AudioClip[] loopSoundClips;     // index = (int)LoopAudio
    public AudioClip[] musicClips;         // index = (int)Music

    public float musicVolume = 0.6f;
    public float soundEffectVolume = 1f;

    private AudioSource musicSource;
    private AudioSource soundEffectSource;
    private readonly Dictionary<LoopAudio, AudioSource> loopSources = new Dictionary<LoopAudio, AudioSource>();
    private readonly Dictionary<LoopAudio, Coroutine> loopFades = new Dictionary<LoopAudio, Coroutine>();

    private readonly Dictionary<Audio, AudioClip> soundEffects = new Dictionary<Audio, AudioClip>();
    private readonly Dictionary<LoopAudio, AudioClip> loopSounds = new Dictionary<LoopAudio, AudioClip>();
    private readonly Dictionary<Music, AudioClip> musics = new Dictionary<Music, AudioClip>();
    private readonly Dictionary<Audio, float> lastPlayTimes = new Dictionary<Audio, float>();

    private readonly List<Action> loadCallbacks = new List<Action>();
    private bool isLoading;
    private Coroutine musicCoroutine;

    private bool isSoundOn;
    private bool isMusicOn;

    public bool IsAudioManagerReady { get; private set; }

    public bool IsSoundOn
    {
        get { return isSoundOn; }
        set
        {
            isSoundOn = value;
            PlayerPrefs.SetInt(SOUND_PREF_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
            ApplyMuteSettings();
        }
    }

    public bool IsMusicOn
    {
        get { return isMusicOn; }
        set
        {
            isMusicOn = value;
            PlayerPrefs.SetInt(MUSIC_PREF_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
            ApplyMuteSettings();
        }
    }

    protected override void init()
    {
        base.init();

        isSoundOn = PlayerPrefs.GetInt(SOUND_PREF_KEY, 1) > 0;
        isMusicOn = PlayerPrefs.GetInt(MUSIC_PREF_KEY, 1) > 0;

        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;
        musicSource.volume = musicVolume;

        soundEffectSource = gameObject.AddComponent<AudioSource>();
        soundEffectSource.loop = false;
        soundEffectSource.volume = soundEffectVolume;

        ApplyMuteSettings();
    }

    /// <summary>
    /// Indexes the clips, then calls back (also when already loaded). Callers that arrive while
    /// loading are called back together when it ends.
    /// </summary>
    public void startLoadData(Action callback)
    {
        if (IsAudioManagerReady)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        if (callback != null)
        {
            loadCallbacks.Add(callback);
        }

        if (!isLoading)
        {
            isLoading = true;
            StartCoroutine(LoadDataCoroutine());
        }
    }

    private IEnumerator LoadDataCoroutine()
    {
        IndexClips(soundEffectClips, soundEffects);
        yield return null;
        IndexClips(loopSoundClips, loopSounds);
        IndexClips(musicClips, musics);
        yield return null;

        isLoading = false;
        IsAudioManagerReady = true;

        var callbacks = new List<Action>(loadCallbacks);
        loadCallbacks.Clear();
        foreach (var callback in callbacks)
        {
            callback();
        }
    }

    private static void IndexClips<TKey>(AudioClip[] clips, Dictionary<TKey, AudioClip> target) where TKey : struct, Enum
    {
        target.Clear();
        foreach (TKey key in Enum.GetValues(typeof(TKey)))
        {
            int index = Convert.ToInt32(key);
            target[key] = (clips != null && index >= 0 && index < clips.Length) ? clips[index] : null;
        }
    }

    /// <summary>
    /// Switches the background track: fades the current one out over fadeOutDuration, starts the
    /// new one and fades it in over fadeInDuration (unscaled time). A track played once stops at
    /// its end; otherwise it loops. A later call replaces a change still fading.
    /// </summary>
    public void ChangeBGM(Music music, float fadeOutDuration, float fadeInDuration, bool playOnce)
    {
        if (!IsAudioManagerReady)
        {
            return;
        }

        if (musicCoroutine != null)
        {
            StopCoroutine(musicCoroutine);
            musicCoroutine = null;
        }
        musicCoroutine = StartCoroutine(ChangeBGMCoroutine(musics[music], fadeOutDuration, fadeInDuration, playOnce));
    }

    private IEnumerator ChangeBGMCoroutine(AudioClip clip, float fadeOutDuration, float fadeInDuration, bool playOnce)
    {
        if (musicSource.isPlaying && fadeOutDuration > 0f)
        {
            float startVolume = musicSource.volume;
            for (float t = 0f; t < fadeOutDuration; t += Time.unscaledDeltaTime)
            {
                musicSource.volume = Mathf.Lerp(startVolume, 0f, t / fadeOutDuration);
                yield return null;
            }
        }

        musicSource.Stop();
        musicSource.clip = clip;
        musicSource.loop = !playOnce;
        musicSource.volume = fadeInDuration > 0f ? 0f : musicVolume;
        musicSource.Play();

        for (float t = 0f; t < fadeInDuration; t += Time.unscaledDeltaTime)
        {
            musicSource.volume = Mathf.Lerp(0f, musicVolume, t / fadeInDuration);
            yield return null;
        }
        musicSource.volume = musicVolume;
        musicCoroutine = null;
    }

    private IEnumerator FadeIn(LoopAudio loopAudio, AudioSource source, float to, float duration)
    {
        for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
        {
            source.volume = Mathf.Lerp(0f, to, t / duration);
            yield return null;
        }
        source.volume = to;
        loopFades.Remove(loopAudio);
    }

    /// <summary>
    /// Plays a one-shot effect at volumeScale of the effect volume. With preventOverlap the same
    /// effect is skipped when it already started within the last 0.1 s. Audio.NULL and muted
    /// sound play nothing.
    /// </summary>
    public void PlaySoundEffect(Audio audio, bool preventOverlap = false, float volumeScale = 1f)
    {
        if (!IsAudioManagerReady || !isSoundOn || audio == Audio.NULL)
        {
            return;
        }

        float now = Time.realtimeSinceStartup;
        float lastTime;
        if (preventOverlap && lastPlayTimes.TryGetValue(audio, out lastTime) && now - lastTime < OVERLAP_WINDOW)
        {
            return;
        }
        lastPlayTimes[audio] = now;

        AudioClip clip;
        soundEffects.TryGetValue(audio, out clip);
        soundEffectSource.PlayOneShot(clip, soundEffectVolume * volumeScale);
    }

    /// <summary>
    /// Starts a looping sound unless it is already playing, fading it in over fadeInDuration.
    /// </summary>
    public void PlayLoopSound(LoopAudio loopAudio, float fadeInDuration = 0f)
    {
        if (!IsAudioManagerReady)
        {
            return;
        }

        AudioSource source = GetLoopSource(loopAudio);
        bool wasFadingOut = StopLoopFade(loopAudio);
        if (source.isPlaying)
        {
            if (wasFadingOut)
            {
                source.volume = soundEffectVolume;
            }
            return;
        }

        source.clip = loopSounds[loopAudio];
        source.loop = true;
        source.mute = !isSoundOn;
        source.volume = fadeInDuration > 0f ? 0f : soundEffectVolume;
        source.Play();

        if (fadeInDuration > 0f)
        {
            loopFades[loopAudio] = StartCoroutine(FadeIn(loopAudio, source, soundEffectVolume, fadeInDuration));
        }
    }

    /// <summary>
    /// Stops a looping sound, after fading it out over fadeOutDuration when that is above zero.
    /// </summary>
    public void StopLoopSound(LoopAudio loopAudio, float fadeOutDuration = 0f)
    {
        AudioSource source;
        if (!loopSources.TryGetValue(loopAudio, out source) || !source.isPlaying)
        {
            return;
        }

        StopLoopFade(loopAudio);
        if (fadeOutDuration > 0f)
        {
            loopFades[loopAudio] = StartCoroutine(FadeOutAndStop(loopAudio, source, fadeOutDuration));
        }
        else
        {
            source.Stop();
            source.volume = soundEffectVolume;
        }
    }

    private bool StopLoopFade(LoopAudio loopAudio)
    {
        Coroutine fade;
        if (loopFades.TryGetValue(loopAudio, out fade))
        {
            loopFades.Remove(loopAudio);
            if (fade != null)
            {
                StopCoroutine(fade);
            }
            return true;
        }
        return false;
    }

    private IEnumerator FadeOutAndStop(LoopAudio loopAudio, AudioSource source, float duration)
    {
        float startVolume = source.volume;
        for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
        {
            source.volume = Mathf.Lerp(startVolume, 0f, t / duration);
            yield return null;
        }
        source.Stop();
        source.volume = soundEffectVolume;
        loopFades.Remove(loopAudio);
    }

    private AudioSource GetLoopSource(LoopAudio loopAudio)
    {
        AudioSource source;
        if (!loopSources.TryGetValue(loopAudio, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            loopSources[loopAudio] = source;
        }
        return source;
    }

    private void ApplyMuteSettings()
    {
        if (musicSource != null)
        {
            musicSource.mute = !isMusicOn;
        }
        if (soundEffectSource != null)
        {
            soundEffectSource.mute = !isSoundOn;
        }
        foreach (var source in loopSources.Values)
        {
            source.mute = !isSoundOn;
        }
    }
}
