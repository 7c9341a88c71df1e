// Stand-in for the Unity engine (UnityEngine): Application and scene loading by the host's scene builders. A stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public sealed class Application
	{
		public static string loadedLevelName { get { return Scenes.loadedName; } }
		/// <summary>
		/// Always true here; in Unity it is false in the Editor outside Play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Fixed at Android here; Unity reports the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>
		/// Always English here; Unity reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		/// <summary>
		/// Always reachable by local network here; Unity reports the device's current connection,
		/// which may be NotReachable.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// This and the next two give a subfolder of the host's data folder, created when read;
		/// Unity gives the platform's own folders.
		/// </summary>
		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string dataPath { get { return Folder("data"); } }
		static string Folder(string name)
		{
			string path = Path.Combine(StandIn.DataFolder, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static void LoadLevel(string name) { Scenes.Request(name, false, null); }
		public static AsyncOperation LoadLevelAsync(string levelName) { var op = new AsyncOperation(); Scenes.Request(levelName, false, op); return op; }
		public static void LoadLevelAdditive(string name) { Scenes.Request(name, true, null); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { var op = new AsyncOperation(); Scenes.Request(levelName, true, op); return op; }

		// Nothing is opened.
		public static void OpenURL(string url) { }

		/// <summary>
		/// In a player, Unity closes the application. This stub only sends OnApplicationQuit to
		/// live non-asset behaviours, and the program keeps running.
		/// </summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in Runtime.behaviours.ToArray())
				if (!mb.destroyed && !mb.owner.isAsset) Messages.Lifecycle(mb, "OnApplicationQuit");
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
		/// <summary>
		/// Only 0 before done and 1 after; Unity also reports values in between while loading.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
	}

	// Scenes are the host's builders, run by name. A load asked for happens at the end of the frame.
	internal static class Scenes
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<Action> requests = new List<Action>();
		internal static string loadedName = "";

		internal static void Register(string name, Action build)
		{
			builders[name] = build;
		}

		internal static void Request(string name, bool additive, AsyncOperation op)
		{
			requests.Add(() => Load(name, additive, op));
		}

		internal static void LoadPending()
		{
			while (requests.Count > 0)
			{
				Action load = requests[0];
				requests.RemoveAt(0);
				load();
			}
		}

		internal static void Load(string name, bool additive, AsyncOperation op)
		{
			if (!builders.TryGetValue(name, out Action build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				if (op != null) op.done = true;
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in Runtime.objects.ToArray())
					if (!go.destroyed && !go.isAsset && !go.keepOnLoad && go.transform.parent == null)
						Runtime.DestroyNow(go);
			}
			loadedName = name;
			Runtime.BeginDefer();
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { Runtime.EndDefer(); }
			if (op != null) op.done = true;
		}

		internal static void Clear()
		{
			builders.Clear();
			requests.Clear();
			loadedName = "";
		}
	}

	// The host's prefab builders: each is built once, as an asset (no lifecycle), and then cloned. A
	// builder may also give another asset, such as a ScriptableObject.
	internal static class Assets
	{
		static readonly Dictionary<string, Func<Object>> builders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> built = new Dictionary<string, Object>();
		static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();

		internal static void Register(string path, Func<Object> build)
		{
			builders[path] = build;
			built.Remove(path);
		}

		internal static IEnumerable<string> Names { get { return builders.Keys; } }

		// By exact path, else ignoring case, else by the last part of the path without extension.
		internal static string Match(string name)
		{
			if (name == null) return null;
			if (builders.ContainsKey(name)) return name;
			string key = builders.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
			if (key != null) return key;
			string shortName = Path.GetFileNameWithoutExtension(name);
			return builders.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), shortName, StringComparison.OrdinalIgnoreCase));
		}

		internal static Object Prefab(string path)
		{
			if (path == null || !builders.ContainsKey(path)) return null;
			if (built.TryGetValue(path, out Object go) && go != null) return go;
			Runtime.buildingAsset++;
			Runtime.BeginDefer();
			try { go = builders[path](); }
			catch (Exception e) { Debug.LogException(e); go = null; }
			finally
			{
				Runtime.EndDefer();
				Runtime.buildingAsset--;
			}
			built[path] = go;
			return go;
		}

		// An asset of the asked type: the prefab (or a component on it), or for textures a blank one.
		internal static Object Load(string name, Type type)
		{
			Object prefab = Prefab(Match(name));
			if (prefab != null)
			{
				if (type.IsInstanceOfType(prefab)) return prefab;
				if (prefab is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			}
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(name) };
			return null;
		}

		internal static TextAsset Text(string path)
		{
			if (texts.TryGetValue(path, out TextAsset asset)) return asset;
			if (StandIn.ResourcesFolder == null) return null;
			foreach (string ext in new[] { ".txt", ".json", ".bytes" })
			{
				string file = Path.Combine(StandIn.ResourcesFolder, path + ext);
				if (!File.Exists(file)) continue;
				asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
				texts[path] = asset;
				return asset;
			}
			return null;
		}

		internal static void Clear()
		{
			builders.Clear();
			built.Clear();
			texts.Clear();
		}
	}

	public sealed class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object prefab = Assets.Prefab(path);
			if (prefab != null)
			{
				if (systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
				if (prefab is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
			}
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return Assets.Text(path);
			return null;
		}
		/// <summary>
		/// Frees nothing and returns an operation that is already done; Unity unloads assets that
		/// are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset(byte[] data) { this.data = data; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
	}

	// A bundle read by WWW: its assets come from the host's prefab registry.
	public class AssetBundle : Object
	{
		public bool Contains(string name) { return Assets.Match(name) != null; }
		public string[] GetAllAssetNames() { return Assets.Names.Select(n => n.ToLowerInvariant()).ToArray(); }
		public Object LoadAsset(string name) { return Assets.Load(name, typeof(Object)); }
		public Object LoadAsset(string name, Type type) { return Assets.Load(name, type); }
		public T LoadAsset<T>(string name) where T : Object { return Assets.Load(name, typeof(T)) as T; }
		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			Object asset = Assets.Load(name, type);
			return new AssetBundleRequest { done = true, asset = asset, allAssets = asset == null ? new Object[0] : new[] { asset } };
		}
		/// <summary>
		/// Does nothing here; Unity unloads the bundle, and with true also the objects loaded from
		/// it.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
		public Object[] allAssets { get; internal set; }
	}
}
