// Stand-in for 2D Toolkit (tk2d): sprite animation. The animator times its clip on the frame loop
// and calls AnimationCompleted when a clip that plays once has run its length.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once, Single }

	public string name;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	public int DefaultClipId;
	public bool playAutomatically = true;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	tk2dSpriteAnimationClip currentClip;
	float clipTime;
	bool playing;
	bool paused;

	// A clip the library lacks (no animation data here) plays once, 8 frames at 16 fps.
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		if (Library != null)
			foreach (tk2dSpriteAnimationClip clip in Library.clips)
				if (clip != null && clip.name == name)
					return clip;
		return new tk2dSpriteAnimationClip
		{
			name = name,
			frames = new tk2dSpriteAnimationFrame[8],
			fps = 16f,
			wrapMode = tk2dSpriteAnimationClip.WrapMode.Once
		};
	}

	public tk2dSpriteAnimationClip DefaultClip
	{
		get
		{
			if (Library != null && DefaultClipId >= 0 && DefaultClipId < Library.clips.Length)
				return Library.clips[DefaultClipId];
			return GetClipByName("");
		}
	}

	void OnEnable()
	{
		if (playAutomatically)
			Play(DefaultClip);
	}

	public bool IsPlaying(string name)
	{
		return playing && !paused && currentClip.name == name;
	}

	public void Play()
	{
		Play(currentClip ?? DefaultClip);
	}

	public void Play(string name)
	{
		Play(GetClipByName(name));
	}

	public void Play(tk2dSpriteAnimationClip clip)
	{
		PlayFrom(clip, 0f);
	}

	public void PlayFromFrame(string name, int frame)
	{
		tk2dSpriteAnimationClip clip = GetClipByName(name);
		PlayFrom(clip, clip.fps > 0f ? frame / clip.fps : 0f);
	}

	void PlayFrom(tk2dSpriteAnimationClip clip, float time)
	{
		currentClip = clip;
		clipTime = time;
		playing = true;
		paused = false;
		ShowFrame();
	}

	public void Stop()
	{
		playing = false;
	}

	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}

	int FrameIndex
	{
		get
		{
			int count = currentClip.frames.Length;
			if (count == 0 || currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single)
				return 0;
			int index = (int)(clipTime * currentClip.fps);
			return currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop ? index % count : Mathf.Min(index, count - 1);
		}
	}

	void ShowFrame()
	{
		if (currentClip.frames.Length == 0)
			return;
		tk2dSpriteAnimationFrame frame = currentClip.frames[FrameIndex];
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (frame != null && frame.spriteCollection != null && sprite != null)
			sprite.SetSprite(frame.spriteCollection, frame.spriteId);
	}

	void Update()
	{
		if (!playing || paused)
			return;
		clipTime += Time.deltaTime;
		ShowFrame();
		if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && currentClip.fps > 0f
			&& clipTime * currentClip.fps >= currentClip.frames.Length)
		{
			playing = false;
			if (AnimationCompleted != null)
				AnimationCompleted(this, currentClip);
		}
	}
}
