using System;
using System.Reflection;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Small helpers for the scene builders: make objects, reach the placeholder that the engine
	/// stand-in put into a serialized field, and give a placeholder the parts a real scene object
	/// has (a collider and a label on a button, a renderer under a sliced sprite).
	/// </summary>
	public static class Parts
	{
		const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>A new object; built inactive (active false) when fields must be set before Awake runs.</summary>
		public static GameObject Make(string name, Transform parent = null, bool active = true)
		{
			GameObject go = new GameObject(name);
			if (parent != null) {
				go.transform.parent = parent;
			}
			if (!active) {
				go.SetActive(false);
			}
			return go;
		}

		static FieldInfo FindField(Type type, string field)
		{
			for (Type t = type; t != null; t = t.BaseType) {
				FieldInfo info = t.GetField(field, Instance | BindingFlags.DeclaredOnly);
				if (info != null) {
					return info;
				}
			}
			throw new ArgumentException(type.Name + " has no field " + field);
		}

		public static object Get(object owner, string field)
		{
			return FindField(owner.GetType(), field).GetValue(owner);
		}

		public static void Set(object owner, string field, object value)
		{
			FindField(owner.GetType(), field).SetValue(owner, value);
		}

		/// <summary>The GameObject a field points at (the field holds a GameObject or a component).</summary>
		public static GameObject Obj(object owner, string field)
		{
			object value = Get(owner, field);
			if (value is GameObject go) {
				return go;
			}
			if (value is Component c && c != null) {
				return c.gameObject;
			}
			return null;
		}

		/// <summary>Moves the objects of these fields under a parent (the view they belong to).</summary>
		public static void Under(object owner, Transform parent, params string[] fields)
		{
			foreach (string field in fields) {
				GameObject go = Obj(owner, field);
				if (go != null) {
					go.transform.parent = parent;
				}
			}
		}

		/// <summary>Removes the placeholders of these fields and leaves the fields null.</summary>
		public static void Clear(object owner, params string[] fields)
		{
			foreach (string field in fields) {
				GameObject go = Obj(owner, field);
				if (go != null) {
					UnityEngine.Object.DestroyImmediate(go);
				}
				Set(owner, field, null);
			}
		}

		/// <summary>
		/// Leaves a reference field unwired, as a prefab or scene leaves it ("None"): a destroyed
		/// component, which compares equal to null as in Unity and, unlike a plain null, is not given
		/// a placeholder again when the prefab is cloned.
		/// </summary>
		public static void Unset(Component owner, string field)
		{
			Clear(owner, field);
			Type type = FindField(owner.GetType(), field).FieldType;
			GameObject go = new GameObject("(none)");
			Component blank = type == typeof(GameObject) ? null : go.AddComponent(type);
			UnityEngine.Object.DestroyImmediate(go);
			Set(owner, field, type == typeof(GameObject) ? (object)go : blank);
		}

		/// <summary>
		/// A scene object of its own for a field (instead of the deeper placeholder): a child of
		/// parent named after the field, carrying T, whose own fields then get placeholders.
		/// </summary>
		public static T Own<T>(Component owner, string field, Transform parent) where T : Component
		{
			T own = Make(field, parent).AddComponent<T>();
			Set(owner, field, own);
			return own;
		}

		/// <summary>A child label, as the buttons and rows of the scenes have.</summary>
		public static tk2dTextMesh Label(GameObject go, string text = "")
		{
			tk2dTextMesh label = go.GetComponentInChildren<tk2dTextMesh>();
			if (label == null) {
				label = Make("Label", go.transform).AddComponent<tk2dTextMesh>();
				label.text = text;
			}
			return label;
		}

		public static BoxCollider Collider(GameObject go)
		{
			BoxCollider box = go.GetComponent<BoxCollider>();
			if (box == null) {
				box = go.AddComponent<BoxCollider>();
			}
			return box;
		}

		/// <summary>
		/// A button: a tk2dUIItem with a collider and a label; a tap sends method to target.
		/// </summary>
		public static tk2dUIItem Button(GameObject go, GameObject target, string method)
		{
			tk2dUIItem item = go.GetComponent<tk2dUIItem>();
			if (item == null) {
				item = go.AddComponent<tk2dUIItem>();
			}
			Collider(go);
			Label(go);
			if (method != null) {
				item.sendMessageTarget = target;
				item.SendMessageOnClickMethodName = method;
			}
			return item;
		}

		public static tk2dUIItem Button(object owner, string field, GameObject target, string method)
		{
			GameObject go = Obj(owner, field);
			return go == null ? null : Button(go, target, method);
		}

		/// <summary>A sliced sprite with a renderer whose bounds give the row height.</summary>
		public static tk2dSlicedSprite Row(GameObject go)
		{
			tk2dSlicedSprite sprite = go.GetComponent<tk2dSlicedSprite>();
			if (sprite == null) {
				sprite = go.AddComponent<tk2dSlicedSprite>();
			}
			if (go.GetComponent<Renderer>() == null) {
				go.AddComponent<MeshRenderer>();
			}
			return sprite;
		}

		/// <summary>Has any component of this object a method of that name?</summary>
		public static bool HasMethod(GameObject go, string method)
		{
			foreach (Component c in go.GetComponents<Component>()) {
				if (c == null) {
					continue;
				}
				for (Type t = c.GetType(); t != null; t = t.BaseType) {
					foreach (MethodInfo m in t.GetMethods(Instance | BindingFlags.DeclaredOnly)) {
						if (m.Name == method) {
							return true;
						}
					}
				}
			}
			return false;
		}

		public static string PathOf(Transform t)
		{
			string path = t.name;
			for (Transform p = t.parent; p != null; p = p.parent) {
				path = p.name + "/" + path;
			}
			return path;
		}
	}
}
