// Stand-in for 2D Toolkit (tk2d): sprite animations (clips of frames) and the animator that plays them frame by frame on the frame loop.
using System;
using UnityEngine;

/// <summary>One frame of a clip: a sprite of a collection.</summary>
[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}

/// <summary>A named run of frames played at fps with a wrap mode.</summary>
[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, LoopSection, Once, PingPong, RandomFrame, RandomLoop, Single }

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public int loopStart;
	public WrapMode wrapMode = WrapMode.Loop;

	public bool Empty { get { return frames == null || frames.Length == 0; } }
}

/// <summary>
/// A library of clips. The art isn't here, so a clip asked for by name that the library lacks is
/// added as a one-frame clip played once (see GetOrAddClip); a host may add real clips with AddClip.
/// </summary>
public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public int GetClipIdByName(string name)
	{
		for (int i = 0; i < clips.Length; i++) { if (clips[i] != null && clips[i].name == name) { return i; } }
		return -1;
	}

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		int id = GetClipIdByName(name);
		return id >= 0 ? clips[id] : null;
	}

	public tk2dSpriteAnimationClip GetClipById(int id)
	{
		return id >= 0 && id < clips.Length ? clips[id] : null;
	}

	/// <summary>Host helper: adds a clip whose frames show the named sprites of a collection.</summary>
	public tk2dSpriteAnimationClip AddClip(string name, float fps, tk2dSpriteAnimationClip.WrapMode wrapMode, tk2dSpriteCollectionData collection, params string[] spriteNames)
	{
		var clip = new tk2dSpriteAnimationClip { name = name, fps = fps, wrapMode = wrapMode };
		clip.frames = new tk2dSpriteAnimationFrame[spriteNames.Length];
		for (int i = 0; i < spriteNames.Length; i++)
		{
			clip.frames[i] = new tk2dSpriteAnimationFrame { spriteCollection = collection, spriteId = collection.GetOrAddSpriteId(spriteNames[i]) };
		}
		Array.Resize(ref clips, clips.Length + 1);
		clips[clips.Length - 1] = clip;
		return clip;
	}

	public tk2dSpriteAnimationClip GetOrAddClip(string name)
	{
		return GetClipByName(name) ?? AddClip(name, 30f, tk2dSpriteAnimationClip.WrapMode.Once, tk2dSpriteCollectionData.Shared, name);
	}
}

/// <summary>
/// Plays clips of its Library on the sprite beside it, advancing frames in Update by Time.deltaTime
/// at the clip's fps (or an override), honouring the wrap mode; raises AnimationCompleted when a
/// clip that ends (Once, Single) reaches its end.
/// </summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
	[SerializeField] tk2dSpriteAnimation library;
	[SerializeField] int defaultClipId;
	public bool playAutomatically;

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted
	{
		get { return tk2dHandlers.Get<Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>>(this, "AnimationCompleted"); }
		set { tk2dHandlers.Set(this, "AnimationCompleted", value); }
	}

	[NonSerialized] tk2dSpriteAnimationClip currentClip;
	[NonSerialized] float clipTime;      // in frames
	[NonSerialized] float clipFps = -1f;
	[NonSerialized] int previousFrame = -1;
	[NonSerialized] bool playing;

	public tk2dSpriteAnimation Library
	{
		get
		{
			if (library == null) { library = gameObject.AddComponent<tk2dSpriteAnimation>(); }
			return library;
		}
		set { library = value; }
	}

	public tk2dSpriteAnimationClip DefaultClip { get { return Library.GetClipById(defaultClipId); } }

	public tk2dBaseSprite Sprite { get { return GetComponent<tk2dBaseSprite>(); } }

	public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }

	/// <summary>Frames per second of the clip being played (a set value overrides the clip's fps).</summary>
	public float ClipFps
	{
		get { return clipFps > 0f ? clipFps : currentClip != null ? currentClip.fps : 0f; }
		set { clipFps = value; }
	}

	public bool IsPlaying(string name) { return playing && currentClip != null && currentClip.name == name; }

	void Start()
	{
		if (playAutomatically && !playing) { Play(DefaultClip); }
	}

	/// <summary>Replays the current clip (or the default one) from its start.</summary>
	public void Play() { Play(currentClip ?? DefaultClip); }

	public void Play(string name) { Play(Library.GetOrAddClip(name)); }

	public void Play(tk2dSpriteAnimationClip clip) { Play(clip, 0f, -1f); }

	/// <summary>Plays the clip from a time in seconds; overrideFps &gt; 0 replaces the clip's fps.</summary>
	public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
	{
		if (clip == null) { return; }
		currentClip = clip;
		clipFps = overrideFps;
		playing = true;
		previousFrame = -1;
		clipTime = clipStartTime * ClipFps;
		if (clip.Empty) { return; }
		if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single) { clipTime = 0f; }
		else if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.RandomFrame || clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.RandomLoop)
		{
			clipTime = UnityEngine.Random.Range(0, clip.frames.Length);
		}
		Advance(0f);
	}

	/// <summary>Plays the current (or default) clip from a time in seconds.</summary>
	public void PlayFrom(float clipStartTime) { Play(currentClip ?? DefaultClip, clipStartTime, -1f); }

	public void Stop() { playing = false; }

	/// <summary>Stops and shows the clip's first frame.</summary>
	public void StopAndResetFrame()
	{
		if (currentClip != null && !currentClip.Empty) { SetFrame(0); }
		playing = false;
	}

	/// <summary>Shows a frame of the current clip.</summary>
	void SetFrame(int frame)
	{
		if (currentClip == null || currentClip.Empty) { return; }
		frame = Mathf.Clamp(frame, 0, currentClip.frames.Length - 1);
		previousFrame = frame;
		var f = currentClip.frames[frame];
		var sprite = Sprite;
		if (sprite != null && f != null) { sprite.SetSprite(f.spriteCollection ?? sprite.Collection, f.spriteId); }
	}

	void Update()
	{
		if (playing) { Advance(Time.deltaTime); }
	}

	void Advance(float deltaTime)
	{
		var clip = currentClip;
		if (clip == null || clip.Empty) { return; }
		int n = clip.frames.Length;
		clipTime += deltaTime * ClipFps;
		int t = Mathf.FloorToInt(clipTime);
		switch (clip.wrapMode)
		{
			case tk2dSpriteAnimationClip.WrapMode.Loop:
			case tk2dSpriteAnimationClip.WrapMode.RandomLoop:
				ShowFrame(((t % n) + n) % n);
				break;
			case tk2dSpriteAnimationClip.WrapMode.LoopSection:
			{
				int start = Mathf.Clamp(clip.loopStart, 0, n - 1);
				ShowFrame(t < start ? t : start + (t - start) % (n - start));
				break;
			}
			case tk2dSpriteAnimationClip.WrapMode.PingPong:
			{
				int period = Mathf.Max(1, 2 * n - 2);
				int p = ((t % period) + period) % period;
				ShowFrame(n == 1 ? 0 : p < n ? p : period - p);
				break;
			}
			case tk2dSpriteAnimationClip.WrapMode.Single:
			case tk2dSpriteAnimationClip.WrapMode.RandomFrame:
				ShowFrame(Mathf.Clamp(t, 0, n - 1));
				if (deltaTime > 0f) { Finish(); }
				break;
			default:        // Once
				if (t >= n)
				{
					ShowFrame(n - 1);
					Finish();
				}
				else { ShowFrame(Mathf.Max(0, t)); }
				break;
		}
	}

	void ShowFrame(int frame)
	{
		if (frame != previousFrame) { SetFrame(frame); }
	}

	void Finish()
	{
		playing = false;
		var completed = AnimationCompleted;
		if (completed != null) { completed(this, currentClip); }
	}
}
