using UnityEngine;

public class StartScreenBackgroundController : MonoBehaviour
{
	public GameObject goMiddle;
	Vector2 backgroundReferenceSize = new Vector2(31.5f,20.5f);
	// Use this for initialization
	void Start ()
	{
		// resize background
		tk2dCamera c = FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;
		// Uses the camera's target resolution, not the device screen, to pick which axis the
		// background must fill.
		float cameraRatio = c.TargetResolution.x / c.TargetResolution.y;
		// Wider than the background's own ratio scales by width, otherwise by height; scale is
		// uniform so the art is never stretched.
		if(cameraRatio > backgroundReferenceSize.x / backgroundReferenceSize.y)
		{
			// Example: a screen extent 63 units wide over the 31.5 reference gives a scale of 2.
			float scaleFactor = c.ScreenExtents.size.x / backgroundReferenceSize.x;
			transform.localScale = new Vector3(scaleFactor,scaleFactor,1.0f);
		}
		else
		{
			float scaleFactor = c.ScreenExtents.size.y / backgroundReferenceSize.y;
			transform.localScale = new Vector3(scaleFactor,scaleFactor,1.0f);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
