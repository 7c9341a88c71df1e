// Stand-in for the Unity engine (UnityEngine): Camera, a plain holder with orthographic screen and world math; nothing is drawn.
namespace UnityEngine
{
	/// <summary>
	/// Only an orthographic projection is modelled, so every conversion below treats the camera as
	/// orthographic; Unity's Camera can also be perspective, which this stub cannot express.
	/// </summary>
	public class Camera : Behaviour
	{
		float? fixedAspect;

		public float orthographicSize { get; set; } = 5f;
		public TransparencySortMode transparencySortMode { get; set; }

		// The whole screen: no camera here is given a smaller viewport.
		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		public float aspect
		{
			get { return fixedAspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { fixedAspect = value; }
		}

		// The first enabled, active camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera camera in FindObjectsOfType<Camera>())
					if (camera.enabled && camera.gameObject.activeInHierarchy && camera.tag == "MainCamera") return camera;
				return null;
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = orthographicSize;
			float halfWidth = orthographicSize * aspect;
			return new Vector3(0.5f + local.x / (2f * halfWidth), 0.5f + local.y / (2f * halfHeight), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = orthographicSize;
			float halfWidth = orthographicSize * aspect;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}
	}
}
