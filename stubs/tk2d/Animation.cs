// Stand-in for 2D Toolkit (tk2d): sprite animation. The animator times its clip on the frame loop
// and calls AnimationCompleted when a clip that plays once has run its length.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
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

public class tk2dSpriteAnimator : MonoBehaviour
{
	public bool playAutomatically = true;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	tk2dSpriteAnimationClip currentClip;
	float clipTime;
	bool playing;
	bool paused;

	// There is no animation library here: every clip plays once, 8 frames at 16 fps.
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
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
		get { return GetClipByName(""); }
	}

	void OnEnable()
	{
		if (playAutomatically)
			Play(DefaultClip);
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

	void Update()
	{
		if (!playing || paused)
			return;
		clipTime += Time.deltaTime;
		if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && currentClip.fps > 0f
			&& clipTime * currentClip.fps >= currentClip.frames.Length)
		{
			playing = false;
			if (AnimationCompleted != null)
				AnimationCompleted(this, currentClip);
		}
	}
}
