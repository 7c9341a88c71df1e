/*
 * Scales the splash background to the screen width, and optionally stretches a black backdrop and
 * the collider to cover the screen. The scale factor and screen pixel size are computed only by
 * the first instance, because the flag is static and lasts for the whole run. They are stored in
 * the shared constants, and every instance then reads the factor from there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SplashScreenScript : MonoBehaviour {

	public tk2dSprite background;
	public tk2dSlicedSprite blackBackground;

	private static bool _scaleSet = false;
	private static Vector2 _screenSize = Vector2.zero;

	// Use this for initialization
	void Start () {
		if(!_scaleSet){
		
			tk2dCamera cam = FindObjectOfType (typeof(tk2dCamera)) as tk2dCamera;
			// For example, a screen 20 units wide and a background 10 units wide give a factor of
			// 2.
			float factor = cam.ScreenExtents.width / background.GetBounds().size.x;

			_screenSize = new Vector2(cam.ScreenCamera.pixelWidth, cam.ScreenCamera.pixelHeight);

			SWGM.constants.screenSizeInPixel = _screenSize;
			SWGM.constants.scaleBackground = factor;
		
			_scaleSet = true;
		}

		background.transform.localScale = new Vector3(SWGM.constants.scaleBackground, SWGM.constants.scaleBackground, 1);	
		
		if(blackBackground != null){
			
			tk2dCamera cam = FindObjectOfType (typeof(tk2dCamera)) as tk2dCamera;

			// The extra 0.1 on x widens the backdrop slightly past the screen width.
			blackBackground.transform.localScale = new Vector3(cam.ScreenExtents.width/blackBackground.GetBounds().size.x + 0.1f, cam.ScreenExtents.height/blackBackground.GetBounds().size.y);	

			if(GetComponent<Collider>() != null){
				// The collider is cast to BoxCollider, so it has to be one.
				BoxCollider col = (BoxCollider) GetComponent<Collider>();
				col.size = new Vector3(cam.ScreenExtents.width, cam.ScreenExtents.height, 1);
			}
		
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Downloads an image, centres a sprite made from it under this object and turns it 90 degrees
	/// about z when rotate is set.
	/// </summary>
	private IEnumerator loadSplashscreen(string path, bool rotate){
		WWW www = new WWW(path);
		yield return www;
		
		if(www.texture != null){
			GameObject goSplash = SWHelper.GetSpriteObjectFromTextureCentered(www.texture);
			goSplash.transform.parent = transform;
			goSplash.transform.localPosition = Vector3.zero;
			
			if(rotate){
				goSplash.transform.Rotate(new Vector3(0,0,90));
			}
		}
		else{
			Debug.Log("Texture is null");
		}
		
		Debug.Log("Length:" + www.bytes.Length);
		
		yield return null;
	}
}
