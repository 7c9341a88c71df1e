/*
 * Scrolls a row of tiled background sprites behind the main camera and fades their tint. Start
 * caches the camera and its half-width. Init runs after Start, for example through
 * InitializeAllParallaxControllers, and scales and lines up the child sprites. Once Unlock has
 * been called, LateUpdate shifts the tiles by a fraction of each camera move. Whenever the camera
 * passes a tile, that tile jumps ahead of the rightmost one, so a few tiles cover an endless
 * scroll. Update and the fade methods share colorFadeInProgress and colorFade to tint all tiles.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParallaxController : MonoBehaviour {

	[HideInInspector]
	public float BackgroundRatio = 0.2f;
	[HideInInspector]
	public float xSmoothOffset = 0.1f;
	
	private Vector3 lastCamPosition = Vector3.zero;
	
	/// <summary>
	/// Scrolling stays off until Unlock clears this.
	/// </summary>
	private bool locked = true;
	
	public List<GameObject> listBackgrounds;
	
	public bool useScreenWidth;
	public bool yAxisMovement;
	
	private Camera cam;
	
	/// <summary>
	/// Horizontal step between tiles, taken from the first child in Init.
	/// </summary>
	private float backgroundWidth;
	
	private GameObject currentLastBackground;
        
    /// <summary>
    /// Half the visible width in world units, since orthographicSize is half the visible height.
    /// </summary>
    private float orthoSizeWidth;
	
	private bool colorFadeInProgress = false;
	
	private bool initialized = false;
	
	public static void InitializeAllParallaxControllers()
	{
		// Runs Init on every ParallaxController in the scene.
		ParallaxController[] arrayParallaxController = (ParallaxController[])FindObjectsOfType(typeof(ParallaxController));
		if(arrayParallaxController != null)
		{
			foreach(ParallaxController pc in arrayParallaxController)
			{
				pc.Init();
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		SWDebug.Log("ParallaxController Start");
		cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		
		// Example: size 5 on a 1920x1080 screen gives 5*1920/1080 ≈ 8.89.
		this.orthoSizeWidth = cam.orthographicSize * Screen.width/Screen.height;
		
		lastCamPosition = cam.transform.position;
		
		// Replaces any list set in the inspector; Init fills it from the child transforms.
		listBackgrounds = new List<GameObject>();
		
		
		
	}
	
	/// <summary>
	/// Needs Start to have run first, because it reads cam and adds to listBackgrounds; tiles are
	/// handled in child order.
	/// </summary>
	public void Init()
	{				
		GameObject prevBg = null;
		float parallaxScale = 0.0f;
		
		foreach (Transform objProp in this.transform)
		{
			
			tk2dSprite bgSprite2dTk = objProp.gameObject.GetComponent<tk2dSprite>();
			
			// Set sprite data
			tk2dSpriteCollectionData scd_background = LevelResources.current.scdParallaxBackground;
			if(scd_background != null)
			{				
				bgSprite2dTk.SetSprite(scd_background, LevelResources.current.nameParallaxSprite);
			}
			
			listBackgrounds.Add(objProp.gameObject);
			
			// Later tiles reuse the first tile's scale and sit one backgroundWidth minus
			// xSmoothOffset to the right of the previous tile.
			if (prevBg != null)
			{
				objProp.localScale = new Vector3(parallaxScale, parallaxScale + 0.1f, parallaxScale);
				objProp.position = new Vector3(prevBg.transform.position.x + backgroundWidth - xSmoothOffset, prevBg.transform.position.y, prevBg.transform.position.z);
			}
			else
			{
				float height = cam.orthographicSize;
				// Scales the first sprite so its half-height matches the camera's half-height,
				// filling the screen vertically; the extra 0.1 on y makes it slightly taller.
				parallaxScale = height / bgSprite2dTk.GetBounds().extents.y;
				
				objProp.transform.localScale = new Vector3(parallaxScale, parallaxScale + 0.1f, parallaxScale);
				backgroundWidth = useScreenWidth ? orthoSizeWidth * 2 :  bgSprite2dTk.GetBounds().extents.x * 2 * parallaxScale;
				
				// Korrektur für den Übergang am anfang
				if(!useScreenWidth)
					objProp.transform.position = new Vector3(0, 0, objProp.transform.position.z);
			}
			
			prevBg = objProp.gameObject;
			// The last child ends up as the rightmost tile, the anchor for leapfrogging in
			// LateUpdate.
			currentLastBackground = prevBg;
		}
		
		initialized = true;
	}
	
	// Update is called once per frame
	void Update () {
				
		// While a fade runs, each frame sets every tile to the grey level in colorFade.
		if(colorFadeInProgress)
		{
			foreach (GameObject bg in listBackgrounds)
			{
				
				tk2dSprite bgSprite2dTk = bg.GetComponent<tk2dSprite>();
				
				bgSprite2dTk.color = new Color(colorFade, colorFade, colorFade, 1);
				
			}
		}
		
	}
	
	void LateUpdate()
	{
		if(!initialized)
			return;
		
		GameObject lastChecked = null;
		// Does nothing unless the camera moved since the last frame and scrolling is unlocked.
		if (lastCamPosition != cam.transform.position && !locked)
		{
			foreach (GameObject bg in listBackgrounds)
			{								
				float xBgPos = bg.transform.position.x;
			

				// A tile the camera has passed by more than one backgroundWidth is the one to move
				// ahead; if several qualify, the last in list order wins.
				if (cam.transform.position.x > bg.transform.position.x + backgroundWidth)
				{
					lastChecked = bg;
				}
				
				float camXDif = cam.transform.position.x - lastCamPosition.x;
				
				if(yAxisMovement)
				{
				
					float yBgPos = bg.transform.position.y;
					float camYDif = cam.transform.position.y - lastCamPosition.y;
				
					bg.transform.position = new Vector3(xBgPos + camXDif * BackgroundRatio, yBgPos + camYDif * BackgroundRatio, bg.transform.position.z);
				}
				else
				{				
					// Without yAxisMovement, the tiles follow the camera's y exactly.
					bg.transform.position = new Vector3(xBgPos + camXDif * BackgroundRatio, cam.transform.position.y, bg.transform.position.z);
				}
				
				
			}
			
			lastCamPosition = cam.transform.position;
			
			if (lastChecked != null)
			{
				// Example: with width 10, offset 0.1 and the rightmost tile at x 20, the passed
				// tile moves to 29.9 and becomes the new rightmost.
				float newXPos = currentLastBackground.transform.position.x + backgroundWidth - xSmoothOffset;
				
				currentLastBackground = lastChecked;
				
				lastChecked.transform.position = new Vector3(newXPos, lastChecked.transform.position.y, lastChecked.transform.position.z);
			}
		}
		
	}
	
	#region BackgroundFading
	
	
	/// <summary>
	/// Exposed as a property so the Go tween can animate it by the name colorFade.
	/// </summary>
	public float colorFade
	{
		set
		{
			_colorFade = value;
		}
		get
		{
			return _colorFade;
		}
	}
	
	private  float _colorFade;
	
	
	
	public void FadeOutBackground(float duration)
	{		
		
		// Update applies the tweened value until FadeOutFinished sets the tiles to solid black.
		colorFadeInProgress = true;
		colorFade = 1f;
		
		GoTweenConfig config = new GoTweenConfig();
		config.easeType = GoEaseType.Linear;
		config.floatProp("colorFade", 0f);
		config.onComplete(obj => FadeOutFinished());
		Go.to(this, duration, config);
		
	}
	
	void FadeOutFinished()
	{				
		colorFadeInProgress = false;
		
		foreach (GameObject go in listBackgrounds)
		{
			tk2dSprite bgSprite2dTk = go.GetComponent<tk2dSprite>();			
			bgSprite2dTk.color = new Color(0, 0, 0, 1);			
		}
	}
	
	public void FadeInBackground(float duration)
	{

		colorFadeInProgress = true;
		colorFade = 0f;
		
		GoTweenConfig config = new GoTweenConfig();
		config.easeType = GoEaseType.Linear;
		config.floatProp("colorFade", 1f);
		config.onComplete(obj => FadeInFinished());
		Go.to(this, duration, config);
	}
	
	void FadeInFinished()
	{				
		colorFadeInProgress = false;
		
		foreach (GameObject go in listBackgrounds)
		{
			tk2dSprite bgSprite2dTk = go.GetComponent<tk2dSprite>();
			// Ends on plain white, which leaves the sprites untinted.
			bgSprite2dTk.color = new Color(1, 1, 1, 1);
			
		}
	}
	
	#endregion

	public void Unlock()
	{
		locked = false;
	}
	
}
