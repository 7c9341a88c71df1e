// Stand-in for the Unity engine (UnityEngine): Renderer, MeshRenderer, TrailRenderer, MeshFilter and Mesh, plain holders; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared = new Material[0];

		public bool enabled { get; set; } = true;

		// The box of what would be drawn, in the object's own space. Nothing here has a mesh, so the
		// owner of the drawing (e.g. a sprite stand-in) sets it; bounds follows the transform.
		public Bounds localBounds { get; set; }

		public Bounds bounds
		{
			get
			{
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 c = localBounds.center, e = localBounds.extents;
				Bounds b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
					b.Encapsulate(m.MultiplyPoint3x4(corner));
				}
				return b;
			}
		}

		// As in Unity, a copy of the array; the materials in it are the shared ones.
		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value != null ? (Material[])value.Clone() : new Material[0]; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float endWidth { get; set; } = 1f;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Mesh : Object
	{
		public Bounds bounds { get; set; }
	}
}
