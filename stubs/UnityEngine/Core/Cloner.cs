// Stand-in for the Unity engine (UnityEngine): Instantiate's cloning and the blank placeholders that stand in
// for the scene wiring of serialized fields. A stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.CloneObject();
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone;
			Runtime.BeginDefer();
			try
			{
				clone = CloneTree(source, map, null);
				clone.name = source.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
				foreach (Object copy in map.Values.ToArray())
					if (copy is Component c && !(c is Transform)) Placeholders.Fill(c, c.placeholderDepth);
				Transform t = clone.transform;
				t.position = source.transform.position;
				t.rotation = source.transform.rotation;
				if (position.HasValue) t.position = position.Value;
				if (rotation.HasValue) t.rotation = rotation.Value;
			}
			finally { Runtime.EndDefer(); }
			return original is Component ? map[original] : clone;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, GameObject parentClone)
		{
			var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			go.SetActiveQuietly(source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			if (parentClone != null)
			{
				go.transform.parentTransform = parentClone.transform;
				parentClone.transform.children.Add(go.transform);
			}
			foreach (Component c in source.components.ToArray())
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.placeholderDepth = c.placeholderDepth;
				Runtime.AddCreated(go, copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children.ToArray())
				if (!child.destroyed) CloneTree(child.gameObject, map, go);
			return go;
		}

		// Every field below the engine's own base classes, plus Behaviour's enabled.
		static FieldInfo[] CopiedFields(Type type)
		{
			if (copiedFields.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			// Unity's Instantiate copies only serialized fields, so the clone's other fields are
			// reset there. Here the clone gets every instance field except delegates, including
			// private and NonSerialized ones, so it keeps runtime state.
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				list.AddRange(t.GetFields(InstanceFields).Where(f => !typeof(Delegate).IsAssignableFrom(f.FieldType)));
			if (typeof(Behaviour).IsAssignableFrom(type)) list.Add(typeof(Behaviour).GetField("isEnabled", InstanceFields));
			fields = list.ToArray();
			copiedFields[type] = fields;
			return fields;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in CopiedFields(source.GetType()))
				f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
		}

		// Engine objects inside the cloned tree become their clones; arrays, lists and dictionaries
		// are copied; serializable plain classes of the project are copied field by field.
		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _: return value;
				case Array a:
				{
					var copy = (Array)a.Clone();
					if (!a.GetType().GetElementType().IsValueType)
						for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
					return copy;
				}
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
				return list;
			}
			// Unity does not serialize dictionaries, so a clone's dictionary field is not carried
			// over there. Here the clone gets a new dictionary holding the same entries.
			if (value is IDictionary)
			{
				try { return Activator.CreateInstance(type, value); }
				catch (Exception) { return value; }
			}
			if (depth < 8 && type.IsClass && type.Assembly == typeof(Cloner).Assembly && type.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}

	// A still-null serialized field gets a blank stand-in for what the scene would have wired: a child
	// GameObject named after the field carrying that component; strings get "", arrays and lists an
	// empty one, curves an empty curve. Placeholders get their own placeholders down to MaxDepth, so
	// that cycles end. They are made at once (a host may set them up); one whose field the host has
	// set otherwise by the end of the build is dropped before anything wakes.
	internal static class Placeholders
	{
		const int MaxDepth = 2;
		static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
		static readonly List<(Component owner, FieldInfo field, object blank, GameObject go)> made = new List<(Component, FieldInfo, object, GameObject)>();

		static FieldInfo[] SerializedFields(Type type)
		{
			if (serialized.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					list.Add(f);
				}
			fields = list.ToArray();
			serialized[type] = fields;
			return fields;
		}

		internal static void Fill(Component c, int depth)
		{
			if (depth >= MaxDepth || c.destroyed) return;
			foreach (FieldInfo f in SerializedFields(c.GetType()))
			{
				if (f.GetValue(c) != null) continue;
				Type ft = f.FieldType;
				object blank = null;
				if (ft == typeof(string)) blank = "";
				else if (ft.IsArray) blank = Array.CreateInstance(ft.GetElementType(), 0);
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) blank = Activator.CreateInstance(ft);
				else if (ft == typeof(AnimationCurve)) blank = new AnimationCurve();
				else if (ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract))
				{
					// Unity leaves an unassigned reference field null. This stub puts a new child
					// GameObject there, so a null check on the field finds an object, and child
					// searches and counts on the owner also see it.
					var go = new GameObject(f.Name);
					go.transform.SetParent(c.transform, false);
					if (ft == typeof(GameObject)) blank = go;
					else if (ft == typeof(Transform)) blank = go.transform;
					else
					{
						Runtime.placeholderDepth = depth + 1;
						blank = go.AddComponent(ft);
					}
					made.Add((c, f, blank, go));
				}
				if (blank != null) f.SetValue(c, blank);
			}
		}

		internal static void DropUnused()
		{
			var list = made.ToArray();
			made.Clear();
			foreach (var m in list)
				if (!m.owner.destroyed && !m.go.destroyed && !ReferenceEquals(m.field.GetValue(m.owner), m.blank)) Runtime.DestroyNow(m.go);
		}

		internal static void Clear() { made.Clear(); }
	}
}
