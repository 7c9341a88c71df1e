/*
 * Shifts a tk2dCameraAnchor's pixel offset once, on first enable, to fit screens whose aspect
 * ratio differs from the 1024x768 target. On wider screens, left- and right-side anchors move
 * inward horizontally. On narrower or equal screens, the y offset is lowered instead. The shift is
 * added to the anchor's existing offset.
 */
using UnityEngine;

public class SWAnchorExtension : MonoBehaviour {
	/// <summary>
	/// Guards against running twice, since each run adds to the current offset. It stays false when
	/// no anchor is found, so the next enable tries again.
	/// </summary>
	public bool _isSet = false;
	
	Vector2? testResolution;
	
	[HideInInspector]
	public Vector2 targetResolution = new Vector2(1024, 768);
	
	[HideInInspector]
	public Vector2 currentResolution = Vector2.zero;
	[HideInInspector]
	public float defaultRatio = 0;
	[HideInInspector]
	public float currentRatio = 0;
	[HideInInspector]
	public float contentScaleFactor = 1.0f;
	
	
	void OnEnable() {
		if(!_isSet) {
			UpdateAnchorOffset();
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	void UpdateAnchorOffset() {
		defaultRatio = targetResolution.x / targetResolution.y;
		
		tk2dCameraAnchor currentAnchor= this.GetComponent<tk2dCameraAnchor>();
		if(currentAnchor == null) {
			SWDebug.LogError("No Anchor found!");
			return;
		}
		
		contentScaleFactor = SWGM.shared.GetContentScaleFactor();
		
		currentResolution = new Vector2(currentAnchor.AnchorCamera.pixelWidth, currentAnchor.AnchorCamera.pixelHeight);
		
		currentRatio = currentResolution.x / currentResolution.y;
		// wenn breiter Ratio, Offset X verschieben
		if(currentRatio > defaultRatio) {
			float offX = ((float)currentAnchor.AnchorCamera.pixelWidth * (currentRatio - defaultRatio) ) * 0.125f * contentScaleFactor;
			// This clamped value replaces the one from the previous line: (pixelWidth - 1024) *
			// 0.0625 / scale, kept between 0 and 24. Example: 1280 px wide at scale 1 gives 256 *
			// 0.0625 = 16, while 2048 px at scale 2 gives 32, clamped to 24.
			offX = Mathf.Min(24, Mathf.Max(0, ((((float)currentAnchor.AnchorCamera.pixelWidth - targetResolution.x))) * (0.0625f / contentScaleFactor)));
			
			SWDebug.Log("MARGIN:"+offX);
			if(currentAnchor.AnchorPoint == tk2dBaseSprite.Anchor.UpperLeft || 
				currentAnchor.AnchorPoint == tk2dBaseSprite.Anchor.LowerLeft || 
				currentAnchor.AnchorPoint == tk2dBaseSprite.Anchor.MiddleLeft) {
				currentAnchor.AnchorOffsetPixels = new Vector2(offX + currentAnchor.AnchorOffsetPixels.x, currentAnchor.AnchorOffsetPixels.y);
			} else if(currentAnchor.AnchorPoint == tk2dBaseSprite.Anchor.UpperRight || 
				currentAnchor.AnchorPoint == tk2dBaseSprite.Anchor.LowerRight || 
				currentAnchor.AnchorPoint == tk2dBaseSprite.Anchor.MiddleRight) {
				currentAnchor.AnchorOffsetPixels = new Vector2(-offX + currentAnchor.AnchorOffsetPixels.x, currentAnchor.AnchorOffsetPixels.y);
			}
		} else {
			// Example: a 768x1024 camera has ratio 0.75 against 1.333, so offY = 1024 * 0.583 *
			// 0.125, about 74.7 at scale 1. At equal ratios offY is 0.
			float offY = ((float)currentAnchor.AnchorCamera.pixelHeight * (defaultRatio - currentRatio) ) * 0.125f * contentScaleFactor;
			currentAnchor.AnchorOffsetPixels = new Vector2(currentAnchor.AnchorOffsetPixels.x,  -offY + currentAnchor.AnchorOffsetPixels.y);
		}
		
		
		_isSet = true;
	}
}
