// Stand-in for 2D Toolkit (tk2d): the tk2d camera, camera anchors and tk2dSystem. The camera's
// extents follow the Screen size at a fixed orthographic size.
using System;
using UnityEngine;

[Serializable]
public class tk2dCameraSettings
{
	public float orthographicSize = 10f;
}

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	public tk2dCameraSettings CameraSettings = new tk2dCameraSettings();

	public Vector2 TargetResolution
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}

	public Camera ScreenCamera
	{
		get { return GetComponent<Camera>(); }
	}

	// The visible area in world units, centred on the camera: 2 * orthographicSize high, as wide
	// as the screen's aspect makes it.
	public Rect ScreenExtents
	{
		get
		{
			float height = CameraSettings.orthographicSize * 2f;
			float width = Screen.height > 0 ? height * Screen.width / Screen.height : height;
			return new Rect(-width * 0.5f, -height * 0.5f, width, height);
		}
	}
}

public class tk2dCameraAnchor : MonoBehaviour
{
	public tk2dBaseSprite.Anchor AnchorPoint = tk2dBaseSprite.Anchor.UpperLeft;
	public Vector2 AnchorOffsetPixels;
	Camera anchorCamera;

	// The camera set, else the first tk2dCamera's.
	public Camera AnchorCamera
	{
		get
		{
			if (anchorCamera == null)
			{
				tk2dCamera camera = FindObjectOfType<tk2dCamera>();
				if (camera != null)
					anchorCamera = camera.ScreenCamera;
			}
			return anchorCamera;
		}
		set { anchorCamera = value; }
	}
}

public static class tk2dSystem
{
	public static string CurrentPlatform = "1x";
}
