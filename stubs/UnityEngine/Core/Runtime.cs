// Stand-in for the Unity engine (UnityEngine): the runtime that Unity's player loop is, by reflection. A stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// Object lists, lifecycle messages, destruction and the frame loop.
	internal static class Runtime
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static int buildingAsset;   // > 0 while a prefab builder runs: its objects are assets
		internal static int deferDepth;      // > 0 while an AddComponent, a clone, a scene or a prefab build runs
		internal static int placeholderDepth; // depth at which the next AddComponent fills its placeholders
		internal static bool inFrame;
		static readonly List<Component> pending = new List<Component>();
		static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> ActiveObjects()
		{
			return objects.ToArray().Where(go => !go.destroyed && !go.isAsset && go.activeInHierarchy);
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in ActiveObjects())
			{
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static GameObject Find(string name)
		{
			if (!name.Contains('/')) return ActiveObjects().FirstOrDefault(go => go.name == name);
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in ActiveObjects())
			{
				if (go.name != parts[0] || (fromRoot && go.transform.parent != null)) continue;
				Transform t = go.transform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			int depth = placeholderDepth;
			placeholderDepth = 0;
			if (type == typeof(Transform)) return go.transform;
			BeginDefer();
			try
			{
				foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
					if (rc.m_Type0 != null && go.GetComponent(rc.m_Type0) == null)
					{
						placeholderDepth = depth;
						AddComponent(go, rc.m_Type0);
					}
				var c = (Component)Activator.CreateInstance(type, true);
				c.placeholderDepth = depth;
				AddCreated(go, c);
				Placeholders.Fill(c, depth);
				return c;
			}
			finally { EndDefer(); }
		}

		// A component just made (by AddComponent or a clone) joins its object; its Awake waits for the
		// end of the outermost AddComponent, clone, scene build or prefab build.
		internal static void AddCreated(GameObject go, Component c)
		{
			c.owner = go;
			go.components.Add(c);
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			c.pending = true;
			pending.Add(c);
		}

		internal static void BeginDefer() { deferDepth++; }

		// Unused placeholders go, then Awake/OnEnable in order of making, the real components before the
		// placeholders (so a singleton is claimed by the real one).
		internal static void EndDefer()
		{
			if (deferDepth > 1) { deferDepth--; return; }
			Placeholders.DropUnused();
			Component[] made = pending.ToArray();
			pending.Clear();
			deferDepth = 0;
			foreach (Component c in made) c.pending = false;
			foreach (Component c in made.OrderBy(c => c.placeholderDepth)) Wake(c);
		}

		// Awake (once) and OnEnable for a behaviour whose object is active.
		static void Wake(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed || mb.pending || mb.owner.isAsset || !mb.owner.activeInHierarchy) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Lifecycle(mb, "Awake");
			}
			if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.owner.activeInHierarchy)
			{
				mb.onEnableCalled = true;
				Messages.Lifecycle(mb, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnableCalled) return;
			mb.onEnableCalled = false;
			Messages.Lifecycle(mb, "OnDisable");
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (go.isAsset) return;
			var list = new List<GameObject>();
			Collect(go, list, true);
			foreach (GameObject g in list)
				foreach (Component c in g.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
					if (nowActive) Wake(mb);
					else
					{
						Disable(mb);
						Coroutines.Stop(mb, r => true);
					}
				}
		}
		static void Collect(GameObject go, List<GameObject> list, bool top)
		{
			if (!top && !go.activeSelf) return;
			list.Add(go);
			foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, list, false);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.pending || !mb.awoken || mb.owner.isAsset || !mb.owner.activeInHierarchy) return;
			if (mb.enabled) Wake(mb);
			else Disable(mb);
		}

		internal static void KeepOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
			else go.keepOnLoad = true;
		}

		internal static void DestroyLater(Object obj, float t)
		{
			destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.now + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				List<GameObject> list = go.transform.SelfAndDescendants().ToList();
				foreach (GameObject g in list)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb) Disable(mb);
				foreach (GameObject g in list)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Messages.Lifecycle(mb, "OnDestroy");
				Transform parent = go.transform.parentTransform;
				if (parent != null) parent.children.Remove(go.transform);
				go.transform.parentTransform = null;
				foreach (GameObject g in list)
				{
					foreach (Component c in g.components) Forget(c);
					g.destroyed = true;
				}
			}
			else if (obj is Component comp)
			{
				if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
				if (comp is MonoBehaviour mb)
				{
					Disable(mb);
					if (mb.awoken && !mb.destroyed) Messages.Lifecycle(mb, "OnDestroy");
				}
				Forget(comp);
				comp.owner.components.Remove(comp);
			}
			else obj.destroyed = true;
		}
		static void Forget(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				Coroutines.Stop(mb, r => true);
				Invokes.Cancel(mb, null);
			}
		}

		static void DestroyDue()
		{
			for (int round = 0; round < 10; round++)
			{
				var due = destroyQueue.Where(e => e.Value <= Time.now + 1e-9).ToList();
				if (due.Count == 0) return;
				destroyQueue.RemoveAll(e => e.Value <= Time.now + 1e-9);
				foreach (var e in due) if (!e.Key.destroyed) DestroyNow(e.Key);
			}
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			return behaviours.ToArray().Where(mb => mb.started && !mb.destroyed && mb.enabled && !mb.owner.isAsset && mb.owner.activeInHierarchy);
		}

		// As in the engine, a behaviour destroyed before its first frame (in its Awake, say) never starts.
		static bool DestroyedThisFrame(MonoBehaviour mb)
		{
			return destroyQueue.Any(e => e.Value <= Time.now + 1e-9
				&& (e.Key == mb || e.Key is GameObject go && go.transform.SelfAndDescendants().Contains(mb.owner)));
		}

		static void StartPending()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started || !mb.awoken || mb.destroyed || !mb.enabled || mb.owner.isAsset || !mb.owner.activeInHierarchy || DestroyedThisFrame(mb)) continue;
				mb.started = true;
				Messages.Lifecycle(mb, "Start", null, true);
			}
		}

		// One frame: fixed steps (with triggers), Update, Invokes, coroutines, LateUpdate,
		// end-of-frame coroutines, pending destroys, a pending scene load, then time moves on.
		internal static void Frame()
		{
			inFrame = true;
			try
			{
				StartPending();
				Time.fixedAccumulator += Time.deltaTime;
				// This loop sets no limit of its own on fixed steps in one frame, while Unity caps
				// that catch-up through Time.maximumDeltaTime.
				while (Time.fixedDeltaTime > 0f && Time.fixedAccumulator >= Time.fixedDeltaTime - 1e-7)
				{
					Time.fixedAccumulator -= Time.fixedDeltaTime;
					Time.inFixedStep = true;
					foreach (MonoBehaviour mb in Running()) Messages.Lifecycle(mb, "FixedUpdate");
					Triggers.Step();
					Coroutines.Tick(Coroutines.Phase.Fixed);
					Time.fixedNow += Time.fixedDeltaTime;
					Time.inFixedStep = false;
				}
				StartPending();
				foreach (MonoBehaviour mb in Running()) Messages.Lifecycle(mb, "Update");
				Invokes.Tick();
				Coroutines.Tick(Coroutines.Phase.Update);
				foreach (MonoBehaviour mb in Running()) Messages.Lifecycle(mb, "LateUpdate");
				Coroutines.Tick(Coroutines.Phase.EndOfFrame);
				DestroyDue();
				Scenes.LoadPending();
				objects.RemoveAll(go => go.destroyed);
				behaviours.RemoveAll(mb => mb.destroyed);
			}
			finally
			{
				Time.inFixedStep = false;
				inFrame = false;
			}
			Time.Advance();
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentTransform == null)
					DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			pending.Clear();
			Placeholders.Clear();
			destroyQueue.Clear();
			deferDepth = buildingAsset = placeholderDepth = 0;
			Coroutines.Clear();
			Invokes.Clear();
			Triggers.Clear();
			Scenes.Clear();
			Assets.Clear();
			Time.Reset();
			PlayerPrefs.Forget();
		}
	}

	// Messages by name, on any method of that name, private included.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Methods(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
			found = list.ToArray();
			cache[(type, name)] = found;
			return found;
		}

		// Calls the method; found is false when the behaviour has none of that name.
		internal static object Call(MonoBehaviour mb, string name, object arg, out bool found)
		{
			MethodInfo[] methods = Methods(mb.GetType(), name);
			found = methods.Length > 0;
			if (!found) return null;
			MethodInfo pick = null;
			object[] args = null;
			if (arg != null) pick = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
			if (pick != null) args = new[] { arg };
			else if ((pick = methods.FirstOrDefault(m => m.GetParameters().Length == 0)) != null) args = new object[0];
			else
			{
				pick = methods[0];
				Type pt = pick.GetParameters()[0].ParameterType;
				try
				{
					if (arg == null) args = new[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
					else args = new[] { Convert.ChangeType(arg, Nullable.GetUnderlyingType(pt) ?? pt) };
				}
				catch (Exception)
				{
					Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": the argument does not fit");
					return null;
				}
			}
			try { return pick.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		// A lifecycle or physics message; a returned IEnumerator runs as a coroutine when allowed.
		internal static void Lifecycle(MonoBehaviour mb, string name, object arg = null, bool allowCoroutine = false)
		{
			object result = Call(mb, name, arg, out bool found);
			if (allowCoroutine && result is IEnumerator routine) Coroutines.Start(mb, routine, null);
		}

		// SendMessage to one object: every behaviour on it that has the method. False when none has.
		internal static bool Send(GameObject go, string name, object arg)
		{
			if (go.destroyed || go.isAsset || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				object result = Call(mb, name, arg, out bool found);
				received |= found;
				if (result is IEnumerator routine) Coroutines.Start(mb, routine, null);
			}
			return received;
		}
	}

	// Invoke / InvokeRepeating on scaled time.
	internal static class Invokes
	{
		class Entry { public MonoBehaviour target; public string method; public double at; public float rate; public bool cancelled; }
		static readonly List<Entry> entries = new List<Entry>();

		internal static void Add(MonoBehaviour mb, string method, float time, float rate)
		{
			entries.Add(new Entry { target = mb, method = method, at = Time.now + time, rate = rate });
		}
		internal static void Cancel(MonoBehaviour mb, string method)
		{
			foreach (Entry e in entries.Where(e => e.target == (object)mb && (method == null || e.method == method))) e.cancelled = true;
			entries.RemoveAll(e => e.cancelled);
		}
		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return entries.Any(e => !e.cancelled && e.target == (object)mb && (method == null || e.method == method));
		}
		internal static void Tick()
		{
			foreach (Entry e in entries.ToArray())
			{
				if (e.cancelled || e.target.destroyed) { e.cancelled = true; continue; }
				if (e.at > Time.now + 1e-9) continue;
				if (e.rate > 0f) e.at += e.rate;
				else e.cancelled = true;
				Messages.Call(e.target, e.method, null, out bool found);
				if (!found) Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
			}
			entries.RemoveAll(e => e.cancelled);
		}
		internal static void Clear() { entries.Clear(); }
	}
}
