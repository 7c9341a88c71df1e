// Stand-in for the Unity engine (UnityEngine): colliders with world bounds, the trigger overlap step, Physics.Raycast
// (never hits) and CharacterController (Move adds the motion). A stand-in: nothing is simulated beyond that.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		// World axis-aligned bounds of a box of the given local center and size.
		internal Bounds BoxBounds(Vector3 center, Vector3 size)
		{
			Vector3 e = size * 0.5f;
			Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
				Vector3 p = transform.TransformPoint(corner);
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return BoxBounds(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
			}
		}
	}

	public class CharacterController : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		/// <summary>
		/// Always false in this stub, unlike Unity, which sets it from ground contact during the
		/// last Move.
		/// </summary>
		public bool isGrounded { get { return false; } }
		public Vector3 velocity { get; private set; }
		public override Bounds bounds { get { return BoxBounds(center, new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius)); } }

		// Moves by the motion; nothing blocks it.
		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			return CollisionFlags.None;
		}
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; } = Vector2.zero;
		public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
			}
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
	}

	public sealed class Physics
	{
		// Nothing is hit: there is no level geometry.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	// Each fixed step: OnTriggerEnter / OnTriggerExit to both objects when an active collider's
	// bounds start or stop overlapping a trigger's.
	internal static class Triggers
	{
		static HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();

		internal static void Step()
		{
			var colliders = new List<(Collider c, Bounds b)>();
			foreach (GameObject go in Runtime.ActiveObjects())
				foreach (Component comp in go.components)
					if (comp is Collider c && c.enabled && !c.destroyed) colliders.Add((c, c.bounds));
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					var (a, ba) = colliders[i];
					var (b, bb) = colliders[j];
					// Unlike Unity, neither object needs a Rigidbody: a pair counts as soon as one
					// of them is a trigger and their bounds boxes intersect. Only 3D colliders are
					// gathered above, so 2D colliders never get OnTriggerEnter2D here.
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && ba.Intersects(bb)) now.Add((a, b));
				}
			// No OnTriggerStay is sent, unlike Unity, which sends it on each fixed step while a
			// pair keeps overlapping.
			foreach (var (a, b) in now)
				if (!overlapping.Contains((a, b))) Send(a, b, "OnTriggerEnter");
			foreach (var (a, b) in overlapping)
				if (!now.Contains((a, b)) && Live(a) && Live(b)) Send(a, b, "OnTriggerExit");
			overlapping = now;
		}

		static bool Live(Collider c) { return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy; }

		static void Send(Collider a, Collider b, string message)
		{
			if (Live(a) && Live(b)) Messages.Send(a.gameObject, message, b);
			if (Live(a) && Live(b)) Messages.Send(b.gameObject, message, a);
		}

		internal static void Clear() { overlapping.Clear(); }
	}
}
