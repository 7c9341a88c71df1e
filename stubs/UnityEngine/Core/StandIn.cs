// Stand-in for the Unity engine (UnityEngine): the driver through which a host or a test plays the part of the
// scenes and the player loop. A stand-in; it holds no game knowledge.
using System;
using System.IO;

namespace UnityEngine
{
	public static class StandIn
	{
		static string dataFolder;

		// The scene of that name is built by this action (Application.LoadLevel and LoadScene run it).
		public static void RegisterScene(string name, Action build) { Scenes.Register(name, build); }

		// Resources.Load(path) and asset bundle loads give the GameObject (or other asset, such as a ScriptableObject)
		// this builds (built once, as an asset).
		public static void RegisterPrefab(string path, Func<Object> build) { Assets.Register(path, build); }

		// persistentDataPath, temporaryCachePath, dataPath and PlayerPrefs live under it; a fresh temp dir by default.
		public static string DataFolder
		{
			get
			{
				if (dataFolder == null) dataFolder = Path.Combine(Path.GetTempPath(), "unity-standin-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(dataFolder);
				return dataFolder;
			}
			set { dataFolder = value; }
		}

		// Text assets for Resources.Load: <path>.txt, .json or .bytes under it.
		public static string ResourcesFolder { get; set; }

		public static void LoadScene(string name) { Scenes.Load(name, false, null); }

		public static void Frame() { Runtime.Frame(); }

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / Time.Step);
			for (int i = 0; i < frames; i++) Frame();
		}

		// Runs frames until the condition holds (true) or maxSeconds have passed (false).
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			int frames = (int)Math.Round(maxSeconds / Time.Step);
			for (int i = 0; i < frames; i++)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		// Destroys everything and clears the registrations, the time and the folders (for tests).
		public static void Reset()
		{
			Runtime.Reset();
			dataFolder = null;
			ResourcesFolder = null;
		}
	}
}
