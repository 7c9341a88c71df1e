// Stand-in for the Unity engine (UnityEngine): Time, advancing a fixed 1/60 s step a frame (times timeScale);
// realtimeSinceStartup follows the real clock. A stand-in.
namespace UnityEngine
{
	/// <summary>
	/// Time moves by a fixed 1/60 s for each frame here, where Unity's deltaTime follows the real
	/// frame time; maximumDeltaTime is kept but never caps deltaTime as Unity's does.
	/// </summary>
	public sealed class Time
	{
		internal const float Step = 1f / 60f;
		internal static double now, fixedNow, fixedAccumulator;
		internal static bool inFixedStep;
		static int frames;
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

		public static float time { get { return (float)(inFixedStep ? fixedNow : now); } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : Step * timeScale; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float fixedDeltaTime { get; set; } = Step;
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		public static int frameCount { get { return frames; } }
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static float timeScale { get; set; } = 1f;

		internal static void Advance()
		{
			now += Step * timeScale;
			frames++;
		}

		internal static void Reset()
		{
			now = fixedNow = fixedAccumulator = 0;
			frames = 0;
			inFixedStep = false;
			timeScale = 1f;
			fixedDeltaTime = Step;
			maximumDeltaTime = 1f / 3f;
		}
	}
}
