// Stand-in for GoKit (the Go tween engine): a stand-in. Ease and loop types with the ease math.
using System;

public enum GoLoopType
{
	RestartFromBeginning,
	PingPong
}

/// <summary>
/// This has fewer members than GoKit's GoEaseType, which also has CubicInOut, QuartIn and others,
/// so from CubicInOut on the numeric values here differ from GoKit's.
/// </summary>
public enum GoEaseType
{
	Linear,
	SineIn,
	SineOut,
	SineInOut,
	QuadIn,
	QuadOut,
	QuadInOut,
	CubicIn,
	CubicOut,
	QuartOut,
	ExpoIn,
	ExpoInOut,
	CircIn,
	CircOut,
	CircInOut,
	ElasticIn,
	ElasticOut,
	BackIn,
	BackOut,
	BackInOut,
	BounceIn,
	BounceOut
}

/// <summary>The Penner ease curves: progress t from 0 to 1 in, eased progress out.</summary>
internal static class GoEase
{
	private const float Back = 1.70158f;

	internal static float ease(GoEaseType type, float t)
	{
		switch (type)
		{
			case GoEaseType.SineIn: return 1f - (float)Math.Cos(t * Math.PI / 2);
			case GoEaseType.SineOut: return (float)Math.Sin(t * Math.PI / 2);
			case GoEaseType.SineInOut: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
			case GoEaseType.QuadIn: return t * t;
			case GoEaseType.QuadOut: return -t * (t - 2f);
			case GoEaseType.QuadInOut: return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
			case GoEaseType.CubicIn: return t * t * t;
			case GoEaseType.CubicOut: { float u = t - 1f; return u * u * u + 1f; }
			case GoEaseType.QuartOut: { float u = t - 1f; return 1f - u * u * u * u; }
			case GoEaseType.ExpoIn: return t == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
			case GoEaseType.ExpoInOut:
				if (t == 0f || t == 1f) return t;
				return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
			case GoEaseType.CircIn: return 1f - (float)Math.Sqrt(1f - t * t);
			case GoEaseType.CircOut: { float u = t - 1f; return (float)Math.Sqrt(1f - u * u); }
			case GoEaseType.CircInOut:
				return t < 0.5f ? 0.5f * (1f - (float)Math.Sqrt(1f - 4f * t * t))
					: 0.5f * ((float)Math.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
			case GoEaseType.ElasticIn:
				if (t == 0f || t == 1f) return t;
				return -(float)(Math.Pow(2, 10 * (t - 1f)) * Math.Sin((t - 1.075f) * 2 * Math.PI / 0.3f));
			case GoEaseType.ElasticOut:
				if (t == 0f || t == 1f) return t;
				return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075f) * 2 * Math.PI / 0.3f)) + 1f;
			case GoEaseType.BackIn: return t * t * ((Back + 1f) * t - Back);
			case GoEaseType.BackOut: { float u = t - 1f; return u * u * ((Back + 1f) * u + Back) + 1f; }
			case GoEaseType.BackInOut:
			{
				const float s = Back * 1.525f;
				float u = t * 2f;
				if (u < 1f) return 0.5f * (u * u * ((s + 1f) * u - s));
				u -= 2f;
				return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
			}
			case GoEaseType.BounceIn: return 1f - bounceOut(1f - t);
			case GoEaseType.BounceOut: return bounceOut(t);
			default: return t;
		}
	}

	private static float bounceOut(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
