/*
 * Drives the world map screen: it lays out a scrollable, screen-fitted map, places location
 * markers from the shared map data along a spline path, and positions the player and
 * social-leaderboard friends on that path by distance walked. SetActive is the entry point; the
 * first activation runs a coroutine that calls Init for layout, then InitMap, which builds
 * locations and ends in SetPlayers, and then optionally ShowMapProgress. In progress view the map
 * is first built as it stood before the last run. A timed sequence of tweens then counts up meters
 * gained, adds buff meters and slides the player forward. The tweens drive integer properties that
 * Update watches to refresh texts, play coin sounds and move the player marker. Closing goes
 * through OnButtonCloseMap, which kills the tweens and marks the view for a rebuild on the next
 * opening.
 */
using System;
using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;

public class MapController : MonoBehaviour
{
	public tk2dUIScrollableArea scrollableArea;
	public MapPathController mapPathController;
	public Renderer mapReference;
	public tk2dSlicedSprite slicedBackground;
	public MapLocationElement baseLocationElement;
	public MapPlayerElement baseFriendElement;
	public MapPlayerElement playerElement;
	public Transform MapAssetParent;
	public GameObject goHUD;
	public tk2dUIItem buttonClose;
	public tk2dUIItem buttonContinue;
	public GameObject goProgress;
	public tk2dTextMesh textWorldProgress;
	public GameObject goBuffedMeters;
	public tk2dTextMesh textBuffedMeters;
	public GameObject goFireworks;
	
	public GameObject goBuff;
	public tk2dTextMesh textBuffCounter;
	public tk2dTextMesh textBuffAdvantage;
	public tk2dTextMesh valueBuffAdvantage;
	public tk2dSprite iconBuff;

	private ResourceHolder _resHolder;
	private WWW www;
	private ArrayList listMapPlayerElements;
	private bool _initiated;
	/// <summary>
	/// Offset added to the player and friend markers so they stand above their path point; their
	/// shadows use the path point itself.
	/// </summary>
	private Vector3 playerMapAdjust = new Vector3(0, 1.823f, 0);
	private MapAssetController mapAssetController;
	private ArrayList listLocations;

	public Transform transformCinema;
	public Transform transformShop;
	
	private bool inputAllowed = true;

	/// <summary>
	/// Set when a progress view is closed, so the next SetActive(true) throws away the
	/// progress-state markers and rebuilds the normal map.
	/// </summary>
	private bool _lastStateViewIsProgressView;

	/// <summary>
	/// Assigned only while still 0, so it keeps the gap from the current world distance to the
	/// first unreached location seen by any InitMap call.
	/// </summary>
	private long remDistanceNextGoal = 0;
	/// <summary>
	/// Running total of location distances during InitMap, so each location's position along the
	/// path is the sum of all earlier "distance" values.
	/// </summary>
	private long lastPassedLocationAtMeters;
	/// <summary>
	/// Cumulative meters and element of the last location flagged "enabled"; SetPlayers compares
	/// against them to see whether the last run reached a new location.
	/// </summary>
	private long lastActivatedLocationAtMeters;
	private MapLocationElement lastActivatedMapLocation;
	/// <summary>
	/// True while a freshly reached location is shown as not owned, until the progress animation
	/// hands it back with fireworks.
	/// </summary>
	private bool newLocationCleared;

	/// <summary>
	/// Countdown for the active distance buff; scActiveBuff keeps the buff id so BuffTimerFinished
	/// can delete it.
	/// </summary>
	private SWTimer timerBuff;
	private string scActiveBuff;

	/// <summary>
	/// Values read from the "mapProgressData" temporary value by InitMap and consumed by the
	/// progress animation.
	/// </summary>
	private bool progress_alreadyReachedEndOfMap;
	private long progress_distance;
	private long progress_buffedMeters;

	/// <summary>
	/// True only when a TutorialManager instance exists and reports a "forceShowMap" step.
	/// </summary>
	public static bool isTutorialForceShow
	{
		get 
		{
			TutorialManager tutManager = TutorialManager.instance;
			if(tutManager != null)
				return tutManager != null && tutManager.GetTutorialStep("forceShowMap") != null;
			return false;
		}
	}
	
	/// <summary>
	/// Progress view is on while "mapProgressData" holds any value, or while the forced tutorial
	/// step is active; the end of StartProgressAnimation relies on that by storing an empty string.
	/// </summary>
	public static bool isProgressView
	{
		get 
		{ 
			return (SWGM.shared.GetTemporaryValue("mapProgressData") != null) || isTutorialForceShow;
		}
	}

	#region singleton
	/// <summary>
	/// Searches the scene on every access, so it returns null whenever no active MapController
	/// exists.
	/// </summary>
	public static MapController current
	{
		get {
			return FindObjectOfType(typeof(MapController)) as MapController;
		}
	}

	/// <summary>
	/// The map counts as visible exactly when such an active instance can be found.
	/// </summary>
	public static bool MapIsVisible
	{
		get {
			return current != null;
		}
	}
	#endregion singleton

	#region properties

	/// <summary>
	/// Vertical shift computed in Init and added to every y coordinate read from map data, so data
	/// positions stay relative to the laid-out tiles.
	/// </summary>
	private float mapYOffset;

	/// <summary>
	/// Lazily caches the shared ResourceHolder on first use.
	/// </summary>
	private ResourceHolder resHolder
	{
		get {
			if (_resHolder == null)
			{
				_resHolder = ResourceHolder.sharedHolder;
			}
			return _resHolder;
		}
	}

	#endregion properties

	void Awake ()
	{
		// Fireworks only appear after a newly reached location is revealed at the end of the
		// progress animation.
		goFireworks.SetActive(false);
	}

	// Use this for initialization
	void Start ()
	{

	}

	/// <summary>
	/// Activates or hides both the map and its HUD; all the remaining work happens only when
	/// activating.
	/// </summary>
	public void SetActive(bool active)
	{
		this.gameObject.SetActive(active);
		goHUD.SetActive(active);

		if (active)
		{
			// The first activation builds everything asynchronously; later activations reuse the
			// built map, hide the splash screen and retry profile pictures, which skips elements
			// that already have one.
			if(!_initiated)
			{
				StartCoroutine(InitMapAssetController());
			}
			else
			{
				SWGM.shared.ssc.splashScreen.SetActive(false);
                if (listMapPlayerElements != null && listMapPlayerElements.Count > 0)
                {
                    StartCoroutine(LoadProfilePictures(listMapPlayerElements));
				}
			}

			if(!isProgressView)
			{
				goProgress.SetActive(false);
			}

			// The continue button is only shown at the end of the progress animation.
			buttonContinue.gameObject.SetActive(false);

			// Re-read on each opening so the buff panel reflects the current remaining time.
			InitBuff ();

			// Markers left from a progress view show the pre-run state, so they are destroyed and
			// InitMap runs again; by now "mapProgressData" has been cleared, so the rebuild uses
			// the full world distance.
			if (_lastStateViewIsProgressView)
			{
				goFireworks.SetActive(false);

				ClearLocations();
				ClearPlayers();

				InitMap();

				_lastStateViewIsProgressView = false;
			}
		}
	}

	[Obsolete("this is oboslete since we're no longer loading the map from assetbundles. cost too much time!")]
	private IEnumerator LoadFromAssetBundle()
	{
		string pathBundle = ResourcesDownloadManager.GetAssetBundlePath("map01");
		if (pathBundle == null)
			yield break;

		if (!ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundle))
		{
			Debug.LogWarning("File not found:" + pathBundle);
			yield break;
		}
		
		WWW www = new WWW(pathBundle);
		yield return www;
		
		if (!String.IsNullOrEmpty(www.error))
		{
			SWDebug.LogError("Error:" + www.error);
		}
		
		AssetBundleRequest request = www.assetBundle.LoadAssetAsync("MapAsset", typeof(GameObject));
		yield return request;
		
		GameObject goMapAsset = Instantiate(request.asset) as GameObject;
		MapAssetController mac = goMapAsset.GetComponent<MapAssetController>();

		mapPathController = mac.mapPathController;
		mac.transform.parent = MapAssetParent;
		mac.transform.localPosition = Vector3.zero;
		mapAssetController = mac;

		foreach (tk2dSprite tile in mac.mapTiles)
		{
			// The last character of a tile name is read as a 1-based digit; a tile named "Tile3"
			// gets scdMapView[2]. Only single-digit suffixes are read.
			int index = int.Parse(tile.name.Substring(tile.name.Length-1, 1));
			yield return null;
			tile.SetSprite(ResourceHolder.sharedHolder.scdMapView[index-1], tile.name);
		}

		mapReference = mac.mapTiles[0].GetComponent<Renderer>();
		
		www.assetBundle.Unload(false);

		yield return null;

		Init();
		InitMap();

		slicedBackground.transform.localPosition = new Vector3 (0, 0, 0);

		yield return null;

		if(isProgressView && !isTutorialForceShow)
		{
			ShowMapProgress();
		}

		_initiated = true;

		yield return new WaitForEndOfFrame();

		SWGM.shared.ssc.Callback_MapLoaded();
		
		if (isTutorialForceShow)
		{
			Vector3 posTarget = scrollableArea.contentContainer.transform.localPosition;

			// Scrolls from the far end of the content to the player's clamped position over 2
			// seconds, and reports the tutorial step when done.
			float yTarget = Mathf.Min (scrollableArea.ContentLength - scrollableArea.VisibleAreaLength, Mathf.Max (0, -playerElement.transform.localPosition.y));
			float yStart = scrollableArea.ContentLength - scrollableArea.VisibleAreaLength;
			
			scrollableArea.contentContainer.transform.localPosition = new Vector3(posTarget.x, yStart, posTarget.z);
			Go.to(scrollableArea.contentContainer.transform, 2.0f, 
			      new GoTweenConfig().vector3Prop("localPosition", new Vector3(posTarget.x, yTarget, posTarget.z),false).setEaseType(GoEaseType.QuadInOut).onComplete((obj)=>
				{
					TutorialManager.HandleTutorial("forceShowMap");
				}
			));
		}
	}

	private IEnumerator InitMapAssetController()
	{
		MapAssetController mac = transform.GetComponentInChildren<MapAssetController>();

		mapPathController = mac.mapPathController;
		mac.transform.parent = MapAssetParent;
		mac.transform.localPosition = Vector3.zero;
		mapAssetController = mac;
		
		mapReference = mac.mapTiles[0].GetComponent<Renderer>();
				
		yield return null;
		
		// Init must run before InitMap because InitMap places markers using mapYOffset, which Init
		// computes.
		Init();
		InitMap();
		
		slicedBackground.transform.localPosition = new Vector3 (0, 0, 0);

		yield return null;
		
		if(isProgressView && !isTutorialForceShow)
		{
			ShowMapProgress();
		}
		
		// Set only after layout and markers exist, so a SetActive(true) during the yields starts
		// the build a second time.
		_initiated = true;

		yield return new WaitForEndOfFrame();

		// Waits for the end of the frame before telling the splash screen controller the map is
		// loaded.
		SWGM.shared.ssc.Callback_MapLoaded();

		if (isTutorialForceShow)
		{
			// Forced tutorial: all input is blocked while the content scrolls from 0 to its far
			// end over 5 seconds. The completion callback turns scrolling and the Escape key back
			// on and reports the tutorial step.
			LockMapInput (true);
			inputAllowed = false;
			scrollableArea.allowScrollWheel = false;
			scrollableArea.allowSwipeScrolling = false;

			Vector3 posTarget = scrollableArea.contentContainer.transform.localPosition;
			float yStart = 0;
			float yTarget = scrollableArea.ContentLength - scrollableArea.VisibleAreaLength;

			scrollableArea.contentContainer.transform.localPosition = new Vector3(posTarget.x, yStart, posTarget.z);
			Go.to(scrollableArea.contentContainer.transform, 5.0f, 
			      new GoTweenConfig().vector3Prop("localPosition", new Vector3(posTarget.x, yTarget, posTarget.z),false).setEaseType(GoEaseType.QuadInOut).onComplete((obj)=>
				{
					inputAllowed = true;
					scrollableArea.allowScrollWheel = true;
					scrollableArea.allowSwipeScrolling = true;

					TutorialManager.HandleTutorial("forceShowMap");
				}
			));
		}
	}

	private void InitBuff()
	{
		string activeBuff = SWUserData.shared.GetActiveBuffForAdvantage("worldDistanceBonus");
		int timeLeft = SWUserData.shared.GetActiveBuffRemainingTime(activeBuff);
		if(timeLeft > 0)
		{
			scActiveBuff = activeBuff;
			Hashtable buffData = SWVStoreData.shared.GetBuffData(activeBuff);
			string buffIconName = SWHelper.SafeStringCast(buffData["icon"]);
			if(buffIconName != null)
				iconBuff.SetSprite(buffIconName);
			
			Hashtable advantages = (Hashtable)buffData["advantages"];
			if(advantages != null && advantages.ContainsKey("worldDistanceBonus"))
			{
				goBuff.SetActive(true);
				SWVStoreData.shared.SetAdvantageDescription(textBuffAdvantage, valueBuffAdvantage, "worldDistanceBonus", advantages["worldDistanceBonus"], true);
				
				timerBuff = new SWTimer();
				timerBuff.GOTimerDisplay = goBuff;
				timerBuff.textCounter = textBuffCounter;
				timerBuff.SetTimer(timeLeft, SWTimerRepresentation.hhmmss);
				timerBuff.SetCallbackReceiverTimerFinished(this.gameObject, "BuffTimerFinished", null);
			}
		}
		else
		{
			timerBuff = null;
			goBuff.SetActive(false);
		}
	}
	
	private void BuffTimerFinished()
	{
		SWUserData.shared.DeleteActiveBuff(scActiveBuff);
		SWGM.shared.RaiseEvent_UpdateBuffs();
		
		scActiveBuff = null;
		timerBuff = null;
	}

	private void Init()
	{
		// Falls back to searching under MapAssetParent when the controller was not set by a loader
		// coroutine.
		if ( mapAssetController == null)
		{
			mapAssetController = MapAssetParent.GetComponentInChildren<MapAssetController>();
		}

		base.transform.localPosition = new Vector3(0, 0, base.transform.localPosition.z);

		tk2dCamera cam = SWGM.shared.guiCamera;
		// The scroll collider is sized to the whole screen so a swipe anywhere scrolls the map.
		BoxCollider collider = (BoxCollider)scrollableArea.GetComponent<Collider>();
		collider.center  = Vector3.zero;
		collider.size  = new Vector3(cam.ScreenExtents.width, cam.ScreenExtents.height, 0);

		if (mapReference != null)
		{
			// Scales the content so one tile spans the screen width: a 20-unit-wide screen and a
			// tile with extents.x 5, so 10 wide, give a factor of 2.
			float factor = (cam.ScreenExtents.width) / (mapReference.bounds.extents.x * 2f);
			// The background takes the larger of the height and width ratios plus 0.01, so it
			// covers the screen in both directions with a small margin.
			float factorSlice = Mathf.Max(cam.ScreenExtents.height / slicedBackground.GetComponent<Renderer>().bounds.size.y, cam.ScreenExtents.width / slicedBackground.GetComponent<Renderer>().bounds.size.x) + 0.01f;
			slicedBackground.scale = new Vector3(factorSlice, factorSlice, 1);
			slicedBackground.transform.localPosition = new Vector3 (0f, 0f, -2f);

			scrollableArea.contentContainer.transform.localScale = new Vector3 (factor, factor, 1f);


			scrollableArea.VisibleAreaLength = cam.ScreenExtents.height;
			// Content length is the tile height times the tile count, since all tiles are stacked
			// vertically.
			scrollableArea.ContentLength = mapReference.bounds.extents.y * mapAssetController.mapTiles.Length * 2;

			// Shifts the tile parent so the tile stack lines up with the scroll range. With
			// visible 10, content 40, factor 2, 3 tiles and extents.y 8: (10 - 40) * 0.5 / 2 - (2
			// * 8 / 2) = -7.5 - 8 = -15.5.
			mapYOffset = (scrollableArea.VisibleAreaLength - scrollableArea.ContentLength) * 0.5f / factor - ((mapAssetController.mapTiles.Length-1) * (mapReference.bounds.extents.y / factor));
			mapReference.transform.parent.localPosition = new Vector3(0f, mapYOffset, 0f);
		}
	}

	public void InitMap()
	{		
		if (listLocations == null)
			listLocations = new ArrayList();

		if (isProgressView)
		{
			Hashtable ht = (Hashtable) SWGM.shared.GetTemporaryValue("mapProgressData");
			if (ht != null)
			{
				if(ht.ContainsKey("isEndOfMap") && ((bool)ht["isEndOfMap"]))
					progress_alreadyReachedEndOfMap = true;
				
				progress_distance = SWHelper.SafeLongCast(ht["distance"]);
				progress_distance += SWGM.shared.storedMapDistance;
				progress_buffedMeters = SWHelper.SafeLongCast(ht["buffedMeters"]);
				progress_buffedMeters += SWGM.shared.storedMapBuffedMeters;
				
				SWGM.shared.storedMapBuffedMeters = 0;
				SWGM.shared.storedMapDistance = 0;
			}
			if(isTutorialForceShow)
			{
				// During the forced tutorial, the buff meters are replaced by world distance minus
				// the tutorial's saved "tempDistance".
				Hashtable tutorialProgressData = SWUserData.shared.GetTutorialProgress ();
				if(tutorialProgressData != null)
					progress_buffedMeters = SWUserData.shared.WorldDistance - SWHelper.SafeLongCast(tutorialProgressData["tempDistance"]);
			}
		}
		
		baseLocationElement.gameObject.SetActive(true);
		lastPassedLocationAtMeters=0;

		// In progress view the map reflects the state before the run: WorldDistance 5000, run 800
		// and buff 200 give 4000.
		long actuallyMeters = isProgressView ? SWUserData.shared.WorldDistance - progress_distance - progress_buffedMeters : SWUserData.shared.WorldDistance;

		Hashtable dictMapData = SWGM.shared.mapData;
		for (int i=0; i < mapPathController.spline.SplineNodes.Length; i++)
		{
			if (dictMapData.ContainsKey("n"+i))
			{
				Hashtable htLocationData = (Hashtable) dictMapData["n"+i];
				// Entries marked "endOfMap" get no marker and their distance is not added to the
				// running total.
				if (htLocationData.ContainsKey("endOfMap"))
					continue;

				MapLocationElement nle = Instantiate(baseLocationElement) as MapLocationElement;
				nle.name = "N"+i;
				nle.transform.parent = baseLocationElement.transform.parent;
				nle.transform.localScale = Vector3.one;
				nle.htLocationData = htLocationData;
				listLocations.Add(nle);

				if (htLocationData.ContainsKey("name"))
				{
					// A name is revealed once the player has passed a location with a "sight"
					// action, or when the entry is flagged "visible"; otherwise "???" is shown.
					bool showDiscoveryText = PlayerHasActionEnabled (actuallyMeters, "sight") || htLocationData.ContainsKey("visible");
					if (showDiscoveryText)
						nle.SetLocationText(SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htLocationData["name"])), true, isProgressView);
					else 
						nle.SetLocationText ("???", false, isProgressView);
				}

				// An explicit "infoPosition" wins; otherwise the marker sits on its spline node,
				// offset by the spline's own local position.
				if (htLocationData.ContainsKey("infoPosition"))
				{
					Hashtable position = (Hashtable) htLocationData["infoPosition"];
					if (position != null)
					{
						float x = 0, y = 0;
						x = position.ContainsKey("x") ? SWHelper.SafeFloatCast(position["x"]) : 0;
						y = position.ContainsKey("y") ? SWHelper.SafeFloatCast(position["y"]) + mapYOffset : mapYOffset;
						nle.transform.localPosition = new Vector3(x, y, baseLocationElement.transform.localPosition.z);
					}
				}
				else
				{
					nle.transform.localPosition = new Vector3(mapPathController.spline.transform.localPosition.x + mapPathController.spline.SplineNodes[i].transform.localPosition.x, 
				                                          mapPathController.spline.transform.localPosition.y + mapPathController.spline.SplineNodes[i].transform.localPosition.y, 
				                                          baseLocationElement.transform.localPosition.z);
				}

				// The touch collider is moved out of the element to sit next to it, placed and
				// sized from "touchLocation"; a missing scale axis defaults to 1.
				if (htLocationData.ContainsKey("touchLocation"))
				{
					nle.colliderLocation.transform.parent = nle.transform.parent;
					nle.colliderLocation.name = nle.name + " TouchLocation";
					Hashtable touchLocation = (Hashtable)htLocationData["touchLocation"];

					Hashtable position = (Hashtable)touchLocation["position"];
					if (position != null)
					{
						float x = 0, y = 0;
						x = position.ContainsKey("x") ? SWHelper.SafeFloatCast(position["x"]) : 0;
						y = position.ContainsKey("y") ? SWHelper.SafeFloatCast(position["y"]) + mapYOffset : mapYOffset;
						nle.colliderLocation.transform.localPosition = new Vector3(x, y, nle.colliderLocation.transform.localPosition.z);
					}

					Hashtable scale = (Hashtable)touchLocation["scale"];
					if (scale != null)
					{
						float width = 0, height = 0;
						width = scale.ContainsKey("x") ? SWHelper.SafeFloatCast(scale["x"]) : 1;
						height = scale.ContainsKey("y") ? SWHelper.SafeFloatCast(scale["y"]) : 1;
						(nle.colliderLocation.GetComponent<Collider>() as BoxCollider).size = new Vector3(width, height, 0.1f);
					}
				}
				else 
				{
					nle.colliderLocation.gameObject.SetActive(false);
				}

				if (htLocationData.ContainsKey("fwPosition"))
				{
					Hashtable position = (Hashtable) htLocationData["fwPosition"];
					if (position != null)
					{
						nle.SetFireworksPosition(position, mapYOffset);
					}

				}

				bool showClaimButton = false;

				// Example: distances 0, 500 and 1000 for n0, n1 and n2 give location distances 0,
				// 500 and 1500.
				lastPassedLocationAtMeters += SWHelper.SafeLongCast(htLocationData["distance"]);

				// Owned locations show a claim button when "claimable", a countdown when
				// "tRemClaim" is given, and no timer otherwise.
				if (htLocationData.ContainsKey("enabled") && (bool)htLocationData["enabled"])
				{
					nle.SetUserOwnLocation(true);
					
					lastActivatedLocationAtMeters = lastPassedLocationAtMeters;
					lastActivatedMapLocation = nle;

					if (htLocationData.ContainsKey("action"))
					{
						Hashtable actionData = (Hashtable) htLocationData["action"];
						nle.htAction = actionData;
						
						if (actionData.ContainsKey("claimable") && (bool)actionData["claimable"])
						{
							showClaimButton = true;
							nle.ShowTimer(false);
						}
						else if (actionData.ContainsKey("tRemClaim"))
						{
							nle.ShowTimer(true);
							nle.SetTimer(SWHelper.SafeIntCast(actionData["tRemClaim"]));
						}
						else
						{
							nle.ShowTimer(false);
						}
					}
					else
					{
						nle.ShowTimer(false);
					}
				}
				else
				{
					// With WorldDistance 1200 and the first unowned location at 1500, the
					// remaining gap stored is 300.
					if (remDistanceNextGoal == 0)
						remDistanceNextGoal = lastPassedLocationAtMeters - SWUserData.shared.WorldDistance;

					nle.SetUserOwnLocation(false);
					nle.ShowTimer(false);
				}
				
				nle.locationDistance = lastPassedLocationAtMeters;
				nle.ShowClaimButton(showClaimButton);
				nle.ShowIsProgress(isProgressView);
			}
		}
		
		SetSpecialLocations ();
		// The template is active only while it is being cloned and is hidden again afterwards.
		baseLocationElement.gameObject.SetActive(false);
		
		SetPlayers();
	}
	
	private void SetSpecialLocations()
	{
		Hashtable specialLocationData = SWGM.shared.specialMapLocationData;
		if(specialLocationData == null)
		{
			Debug.LogError("specialMapLocationData == null!");
			return;
		}
		
		bool hasShowCinema = false;
		bool hasShowShop = false;
		
		foreach(string key in specialLocationData.Keys)
		{
			Hashtable htLocationData = (Hashtable)specialLocationData[key]; 
			
			MapLocationElement nle = Instantiate(baseLocationElement) as MapLocationElement;
			nle.name = key;
			nle.transform.parent = baseLocationElement.transform.parent;
			nle.transform.localScale = Vector3.one;
			nle.htLocationData = htLocationData;
			listLocations.Add(nle);
			
			if (htLocationData.ContainsKey("name"))
			{
				nle.SetLocationText(SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htLocationData["name"])), true, isProgressView);
			}
			
			if (htLocationData.ContainsKey("infoPosition"))
			{
				Hashtable infoPosition = (Hashtable) htLocationData["infoPosition"];
				if (infoPosition != null)
				{
					float x = 0, y = 0;
					x = infoPosition.ContainsKey("x") ? SWHelper.SafeFloatCast(infoPosition["x"]) : 0;
					y = infoPosition.ContainsKey("y") ? SWHelper.SafeFloatCast(infoPosition["y"]) + mapYOffset : mapYOffset;
					nle.transform.localPosition = new Vector3(x, y, baseLocationElement.transform.localPosition.z);
				}
			}
			
			Transform overrideLocation = null;
			if(key.Equals("cinema"))
			{
				transformCinema.gameObject.SetActive(true);
				hasShowCinema = true;
				overrideLocation = transformCinema;
				nle.goTimer.SetActive(false);
				nle.SetIsCinema();
			}
			else if(key.Equals("shop"))
			{
                transformShop.gameObject.SetActive(true);
                hasShowShop = true;
                overrideLocation = transformShop;
                nle.goTimer.SetActive(false);
                nle.SetCounter(0);

                // The shop label puts the player's display name, truncated to 14 characters, into
                // a localized "#name#s shop" template.
                string truncatedName = SWHelper.GetTruncatedString(SWUserData.shared.DisplayName, 14);
                nle.SetLocationText(SWHelper.GetLocalizedPlaceholderExchangedString("#name#s shop", new Hashtable { { "#name#", truncatedName } }), true, isProgressView);
			}
			
			if(overrideLocation != null && htLocationData.ContainsKey("position"))
			{
				Hashtable position = (Hashtable) htLocationData["position"];
				if (position != null)
				{
					float x = 0, y = 0;
					x = position.ContainsKey("x") ? SWHelper.SafeFloatCast(position["x"]) : 0;
					y = position.ContainsKey("y") ? SWHelper.SafeFloatCast(position["y"]) + mapYOffset : mapYOffset;
					overrideLocation.localPosition = new Vector3(x, y, overrideLocation.localPosition.z);
				}
			}
			
			if (htLocationData.ContainsKey("touchLocation"))
			{
				nle.colliderLocation.transform.parent = nle.transform.parent;
				nle.colliderLocation.name = nle.name + " TouchLocation";
				Hashtable touchLocation = (Hashtable)htLocationData["touchLocation"];
				
				Hashtable position = (Hashtable)touchLocation["position"];
				if (position != null)
				{
					float x = 0, y = 0;
					x = position.ContainsKey("x") ? SWHelper.SafeFloatCast(position["x"]) : 0;
					y = position.ContainsKey("y") ? SWHelper.SafeFloatCast(position["y"]) + mapYOffset : mapYOffset;
					nle.colliderLocation.transform.localPosition = new Vector3(x, y, nle.colliderLocation.transform.localPosition.z);
				}
				
				Hashtable scale = (Hashtable)touchLocation["scale"];
				if (scale != null)
				{
					float width = 0, height = 0;
					width = scale.ContainsKey("x") ? SWHelper.SafeFloatCast(scale["x"]) : 1;
					height = scale.ContainsKey("y") ? SWHelper.SafeFloatCast(scale["y"]) : 1;
					(nle.colliderLocation.GetComponent<Collider>() as BoxCollider).size = new Vector3(width, height, 0.1f);
				}
			}
			else 
			{
				nle.colliderLocation.gameObject.SetActive(false);
			}

			nle.ShowIsProgress(isProgressView);
		}
		
		if(!hasShowCinema) //not supposed happen
			transformCinema.gameObject.SetActive(false);
		
		if(!hasShowShop)
			transformShop.gameObject.SetActive(false);
	}

	private void ClearLocations()
	{
		if (listLocations == null)
			return;

		foreach(MapLocationElement mle in listLocations)
		{
			if (mle != baseLocationElement)
				DestroyImmediate(mle.gameObject);
		}
		listLocations.Clear();
	}

	private void ClearPlayers()
	{
		if (listMapPlayerElements == null)
			return;
		
		foreach(MapPlayerElement mpe in listMapPlayerElements)
		{
			if (mpe != playerElement && mpe != baseFriendElement)
				DestroyImmediate(mpe.gameObject);
		}
		listMapPlayerElements.Clear();
	}
	
	public void SetPlayers()
	{
		listMapPlayerElements = new ArrayList();

		long distance = SWUserData.shared.WorldDistance;
		playerElement.textDistance.text = SWHelper.GetKilometersFormatWithUnit(distance);

		if (isProgressView)
		{
			distance = distance - progress_distance - progress_buffedMeters;

			// Current and last positions start equal, so Update leaves the marker alone until
			// StartProgressAnimation tweens _curPlayerPos.
			_curPlayerPos = (int)distance;
			_lastPlayerPos = _curPlayerPos;

			playerElement.ShowRemainingDistance(false);

			// If the pre-run distance is below the last owned location, that location was reached
			// in this run; it is shown as not owned until the animation reveals it.
			if (distance < lastActivatedLocationAtMeters)
			{
				newLocationCleared = true;
				lastActivatedMapLocation.SetUserOwnLocation(false);
			}
		}
		else
		{
			playerElement.ShowRemainingDistance(true);
		}

		Vector3 posPlayer = mapPathController.GetPositionOnPath(distance);
		playerElement.transform.position = new Vector3(posPlayer.x, posPlayer.y, playerElement.transform.position.z) + playerMapAdjust;
		playerElement.shadow.transform.position = new Vector3(posPlayer.x, posPlayer.y, playerElement.shadow.transform.position.z);

		playerElement.linkImage = SWUserData.shared.FacebookProfileImageUrl;
		
		listMapPlayerElements.Add(playerElement);

		// Runs after the player is placed, because the scroll position is derived from the
		// player's local y.
		CenterMapOnPlayer();

		if (!isProgressView)
		{
			baseFriendElement.gameObject.SetActive(true);
			
			ArrayList leaderboard = SWUserData.shared.listSocialLeaderboard;
			if(leaderboard != null)
			{
				foreach (Hashtable ht in leaderboard)
				{
					// Every leaderboard entry other than the current user gets a cloned friend
					// marker with its picture link.
					if(ht.ContainsKey("userId") && !SWUserData.shared.userId.Equals(SWHelper.SafeStringCast(ht["userId"])))
					{
						string linkImage = SWHelper.SafeStringCast(ht["profilePic"]);

						MapPlayerElement mpe = Instantiate(baseFriendElement) as MapPlayerElement;
						
						if (linkImage != null)
						{
							mpe.linkImage = linkImage;
						}
						
						mpe.transform.parent = baseFriendElement.transform.parent;
						mpe.transform.localScale = Vector3.one;

						long distanceFriend = 0;
						Hashtable gameFriend = SWUserData.shared.GetGameFriendData(SWHelper.SafeStringCast(ht["userId"]));
						// Friend distance prefers "worldDistance", then "totalDistance", from the
						// friend's stats; with neither the friend sits at 0 on the path.
						if(gameFriend.ContainsKey("scriptData"))
						{
							Hashtable htScriptData = (Hashtable)gameFriend["scriptData"];
							if(htScriptData.ContainsKey("stats"))
							{
								Hashtable htStats = (Hashtable)htScriptData["stats"];
								if(htStats.ContainsKey("worldDistance"))
									distanceFriend = SWHelper.SafeLongCast(htStats["worldDistance"]);
								else if(htStats.ContainsKey("totalDistance"))
									distanceFriend = SWHelper.SafeLongCast(htStats["totalDistance"]);
							}
						}
						
						mpe.textDistance.text = SWHelper.GetKilometersFormatWithUnit(distanceFriend);

						Vector3 posFriend = mapPathController.GetPositionOnPath(distanceFriend);
						// Depth grows with y by 0.001 per unit, so overlapping markers sort
						// consistently: y = -200 adds -0.2 to z.
						float deltaZ = posFriend.y * 0.001f;
						mpe.transform.position = new Vector3(posFriend.x, posFriend.y, baseFriendElement.transform.position.z + deltaZ) + playerMapAdjust;
						mpe.shadow.transform.position = new Vector3(posFriend.x, posFriend.y, mpe.transform.position.z + 0.2f);

						if (isProgressView)
							mpe.gameObject.SetActive(false);
						
						listMapPlayerElements.Add(mpe);
					}
				}
			}
		}

		baseFriendElement.gameObject.SetActive(false);
		
		StartCoroutine(LoadProfilePictures(listMapPlayerElements));
	}
	
	private IEnumerator LoadProfilePictures(ArrayList list)
	{
		foreach (MapPlayerElement mpe in list)
		{
			if (!String.IsNullOrEmpty(mpe.linkImage) && mpe.spriteImage == null)
			{
				Texture tex = resHolder.GetTextureFromTemporaryContainer(mpe.linkImage);
				if (tex == null)
				{
					// The request is kept in a field so OnDestroy can dispose one still in flight;
					// it is disposed and cleared after each marker.
					www = new WWW(mpe.linkImage);
					yield return www;

					tex = www.texture;
					resHolder.AddTextureToTemporaryContainer(tex, mpe.linkImage);
				}

				GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(tex, tk2dSpriteCollectionSize.Explicit(10, 640f), new Rect(0, 0, tex.width, tex.height), new Vector2(tex.width * .5f, tex.height * .5f));
				
				go.transform.parent = mpe.imageParent;
				// Scaled slightly above 1 and pulled a tiny step forward so the picture covers the
				// frame beneath it.
				go.transform.localScale = new Vector3(1.02f, 1.02f, 1);
				go.transform.localPosition = new Vector3(0, 0, -0.000001f);
				
				mpe.spriteImage = go.GetComponent<tk2dSprite>();
				mpe.spriteAnonymous.gameObject.SetActive(false);

				if (www != null)
				{
					www.Dispose();
					www = null;
				}
			}
		}
	}

	#region member _curMeters
    /// <summary>
    /// These integer properties are the tween targets of StartProgressAnimation, addressed by name
    /// through intProp, so their names must stay as they are. Update reacts whenever a _cur value
    /// differs from its _last value.
    /// </summary>
    private int __curMeters;
	public int _curMeters
	{
		get { return __curMeters; }
		set { __curMeters = value; }
	}
	#endregion

	#region member _lastMeters
    private int __lastMeters;
	public int _lastMeters
	{
		get { return __lastMeters; }
		set { __lastMeters = value; }
	}
	#endregion
	
	#region member _curBuffedMeters
	private int __curBuffedMeters;
	public int _curBuffedMeters
	{
		get { return __curBuffedMeters; }
		set { __curBuffedMeters = value; }
	}
	#endregion
	
	#region member _lastBuffedMeters
	private int __lastBuffedMeters;
	public int _lastBuffedMeters
	{
		get { return __lastBuffedMeters; }
		set { __lastBuffedMeters = value; }
	}
	#endregion

	#region member _curPlayerPos
    private int __curPlayerPos;
	public int _curPlayerPos
	{
		get { return __curPlayerPos; }
		set { __curPlayerPos = value; }
	}
	#endregion

	#region member _lastPlayerPos
    private int __lastPlayerPos;
	public int _lastPlayerPos
	{
		get { return __lastPlayerPos; }
		set { __lastPlayerPos = value; }
	}
	#endregion


	public void LockMapInput(bool isLock)
	{
		inputAllowed = !isLock;
		
		buttonClose.gameObject.SetActive(!isLock);
		scrollableArea.allowSwipeScrolling = !isLock;

		tk2dUIItem tk2dUIButton_sa = scrollableArea.GetComponent<tk2dUIItem>();
		if (tk2dUIButton_sa != null)
			tk2dUIButton_sa.registerPressFromChildren = !isLock;
	}

	public void ShowMapProgressLocked()
	{
		LockMapInput (true);

		ShowMapProgress ();
	}
	
	private void ShowMapProgress()
	{
		goBuffedMeters.SetActive(false);
		goProgress.SetActive(false);
		
		StartCoroutine(StartProgressAnimation());
	}

	private float _timeSound = 0;
	
	private IEnumerator StartProgressAnimation()
	{
		yield return new WaitForSeconds(1f);

		if(!progress_alreadyReachedEndOfMap)
		{
			goProgress.SetActive(true);
			textWorldProgress.text = SWHelper.GetMetersFormatWithUnit(0);

			Go.to (this, 1.0f, new GoTweenConfig().intProp("_curMeters", (int)progress_distance, false));
			
			yield return new WaitForSeconds(1f);
			
			if (progress_buffedMeters > 0)
			{
				goBuffedMeters.SetActive(true);
				textBuffedMeters.text = SWHelper.GetMetersFormatWithUnit(progress_buffedMeters);
				
				goBuffedMeters.transform.localScale = Vector3.one * 0.5f;
				Go.to (goBuffedMeters.transform, 0.5f, new GoTweenConfig().vector3Prop("localScale", Vector3.one, false).setEaseType(GoEaseType.BackOut));
				
				yield return new WaitForSeconds(0.5f);
				
				Go.to (this, 1.0f, new GoTweenConfig().intProp("_curMeters", (int)(progress_distance + progress_buffedMeters), false));
				
				_curBuffedMeters = (int)progress_buffedMeters;
				Go.to (this, 1.0f, new GoTweenConfig().intProp("_curBuffedMeters", 0, false));
				
				yield return new WaitForSeconds(1f);
				
				Go.to (goBuffedMeters.transform, 0.5f, new GoTweenConfig().vector3Prop("localScale", Vector3.one * 0.5f, false).setEaseType(GoEaseType.BackIn));
				
				yield return new WaitForSeconds(0.4f);
				goBuffedMeters.SetActive(false);
			}
			
			goProgress.transform.localScale = Vector3.one * 0.75f;
			Go.to (goProgress.transform, 0.5f, new GoTweenConfig().vector3Prop("localScale", Vector3.one, false).setEaseType(GoEaseType.BackOut));
			
			yield return new WaitForSeconds(1f);
			
			// _curMeters is read now, after it reached run plus buff meters: position 4000 plus
			// 1000 moves the player to 5000.
			Go.to (this, 1.0f, new GoTweenConfig().intProp("_curPlayerPos", _curPlayerPos + _curMeters, false));
			Go.to (this, 1.0f, new GoTweenConfig().intProp("_curMeters", 0, false));
			
			yield return new WaitForSeconds(1f);
		}

		playerElement.transform.localScale = Vector3.one * 0.8f;
		Go.to (playerElement.transform, 0.5f, new GoTweenConfig().vector3Prop("localScale", Vector3.one, false).setEaseType(GoEaseType.BackOut));
		
		Go.to (goProgress.transform, 0.5f, new GoTweenConfig().vector3Prop("localScale", Vector3.one*0.5f, false).setEaseType(GoEaseType.BackIn));
		
		yield return new WaitForSeconds(0.5f); // this is to feel better
		
		playerElement.ShowRemainingDistance(true);
		
		goProgress.SetActive(false);
		buttonContinue.gameObject.SetActive(true);
		
		buttonContinue.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Continue");

		tk2dTextMesh textContent = buttonContinue.GetComponentInChildren<tk2dTextMesh>();
		float contentArea = 6.5f;
		Vector3 _scale = SWHelper.GetWorldScale(buttonContinue.gameObject);
		// Fits the label into 6.5 world units, converted to the button's local width by dividing
		// by its world x scale.
		SWHelper.AdjustHorizontalTextSize(textContent, contentArea / _scale.x, true, true);
		
		yield return null;

		// The location reached in this run becomes owned again, with fireworks when it provides a
		// position for them.
		if (newLocationCleared)
		{
			lastActivatedMapLocation.SetUserOwnLocation (true);
			if (lastActivatedMapLocation.ShowFirework())
			{
				goFireworks.transform.localPosition = lastActivatedMapLocation.GetFireworksPosition();
				goFireworks.SetActive(true);
			}
		}

		// Clearing the progress data makes InitMap build the normal, post-run map; the empty
		// string stored afterwards keeps isProgressView true, so closing still runs the progress
		// cleanup.
		SWGM.shared.SetTemporaryValue("mapProgressData", null);
		ClearLocations();
		
		InitMap();
		
		SWGM.shared.SetTemporaryValue("mapProgressData", string.Empty); // occupy space to keep the logic intact. 
		
		// Shows every player marker, including any friend markers built by the rebuild.
		foreach (MapPlayerElement mpe in listMapPlayerElements)
			mpe.gameObject.SetActive(true);
		
		TutorialManager.HandleTutorial("mapAfterProgress");
	}
	
	private void UpdateMapOnProgress(long totalMeters)
	{
		Hashtable dictMapData = SWGM.shared.mapData;
		for (int i=0; i < mapPathController.spline.SplineNodes.Length; i++)
		{
			if (dictMapData.ContainsKey("n"+i))
			{
				Transform currentNode = baseLocationElement.transform.parent.FindChild("N"+i);
				if(currentNode != null)
				{
					MapLocationElement nle = currentNode.GetComponent<MapLocationElement>();
					
					Hashtable htLocationData = nle.htLocationData;
					if (htLocationData.ContainsKey("name"))
					{
						bool showDiscoveryText = PlayerHasActionEnabled (totalMeters, "sight") || htLocationData.ContainsKey("visible");
						if (showDiscoveryText)
							nle.SetLocationText(SWHelper.SafeStringCast(htLocationData["name"]), true, isProgressView);
						else 
							nle.SetLocationText ("???", false, isProgressView);
					}

				}
			}
		}
	}
	
	public Vector3 GetMapLocationPosition(string locationId)
	{
		Transform goTarget = baseLocationElement.transform.parent.FindChild(locationId);
		return goTarget.position;
	}

	void Update() 
	{
		// Each counter change refreshes its text; the buff counter takes precedence for sound, so
		// only one coin sound timer advances per frame.
		bool ignoreSoundBuff = false;
		
		if (_curBuffedMeters != _lastBuffedMeters)
		{
			textBuffedMeters.text = SWHelper.GetMetersFormatWithUnit(_curBuffedMeters);
			_lastBuffedMeters = _curBuffedMeters;
			ignoreSoundBuff = true;

			// Time is added only on frames where the value changed, and 0.1 s is subtracted per
			// sound so the remainder carries over: at 0.033 s per frame the fourth frame reaches
			// 0.132, plays, and keeps 0.032.
			_timeSound += Time.deltaTime;
			if(_timeSound >= 0.1f)
			{
				string soundFileLabel = _lastBuffedMeters < _curBuffedMeters ? "coin3" : "coin4";
				MasterAudio.PlaySound("CoinCollect", 1, null, 0, soundFileLabel, false);
				_timeSound = _timeSound - 0.1f;
			}
		}
		if (_curMeters != _lastMeters)
		{
			textWorldProgress.text = SWHelper.GetMetersFormatWithUnit(_curMeters);
			_lastMeters = _curMeters;

			if(!ignoreSoundBuff)
			{
				_timeSound += Time.deltaTime;
				if(_timeSound >= 0.1f)
				{
					string soundFileLabel = _lastMeters < _curMeters ? "coin1" : "coin2";
					MasterAudio.PlaySound("CoinCollect", 1, null, 0, soundFileLabel, false);
					_timeSound = _timeSound - 0.1f;
				}
			}
		}
		
		// While the tweened position differs from the start value, the marker and shadow follow
		// the path point for it every frame.
		if (_curPlayerPos != _lastPlayerPos)
		{
			Vector3 posPlayer = mapPathController.GetPositionOnPath(_curPlayerPos);
			playerElement.transform.position = new Vector3(posPlayer.x, posPlayer.y, playerElement.transform.position.z) + playerMapAdjust;
			playerElement.shadow.transform.position = new Vector3(posPlayer.x, posPlayer.y, playerElement.shadow.transform.position.z);
		}
		
		if (inputAllowed && Input.GetKeyUp(KeyCode.Escape) && !TutorialManager.isLockingInterface && !WindowManager.current.ProgressIndicatorIsShowing())
		{
			OnButtonCloseMap();
		}
	}

	
	private void CenterMapOnPlayer()
	{
		Vector3 posCamMap = scrollableArea.contentContainer.transform.localPosition;
		float yValue = Mathf.Min (scrollableArea.ContentLength - scrollableArea.VisibleAreaLength, Mathf.Max (0, -playerElement.transform.localPosition.y));
		scrollableArea.contentContainer.transform.localPosition = new Vector3(posCamMap.x, yValue, posCamMap.z);
	}
	
	public static bool PlayerHasActionEnabled (long meters, string actionType)
	{
		long passedMeters = 0;
		Hashtable dictMapData = SWGM.shared.mapData;
		for (int i=0; i < current.mapPathController.spline.SplineNodes.Length; i++)
		{
			if (dictMapData.ContainsKey("n"+i))
			{
				Hashtable htLocationData = (Hashtable) dictMapData["n"+i];
				
				passedMeters += SWHelper.SafeLongCast(htLocationData["distance"]);
				
				if (passedMeters <= meters) //Only check locations that are before the player
				{
					Hashtable action = (Hashtable)htLocationData["action"];
					if (action != null)
					{
						Hashtable actionData = (Hashtable)action["action"];
						if (actionData != null)
						{
							string sActionType = SWHelper.SafeStringCast(actionData["type"]);
							if (sActionType.Equals(actionType))
							{
								return true;
							}
						}
					}
				}
				else
				{
					return false;
				}
			}
		}
		return false;
	}

	#region button callbacks
	private void ButtonCallbackContinue ()
	{
		OnButtonCloseMap();
	}
	#endregion

	
	private void OnButtonCloseMap()
	{
		SetActive(false);
		if (isProgressView)
		{
			Go.killAllTweensWithTarget( goProgress.transform );
			Go.killAllTweensWithTarget( goBuffedMeters.transform );
			Go.killAllTweensWithTarget( playerElement.transform );
			Go.killAllTweensWithTarget( this );
			_lastStateViewIsProgressView = true;
			newLocationCleared = false;
			SWGM.shared.SetTemporaryValue("mapProgressData", null);
			SWGM.shared.ssc.OnMapProgressClosed();
		}
		
		TutorialManager.InterfaceButtonPressed("Map:ContinueOrClosed");
	}
	
	private void OnDestroy()
	{
		// Disposes a picture download that is still running.
		if (www != null)
			if (!www.isDone)
				www.Dispose();
		
		if (listMapPlayerElements != null && listMapPlayerElements.Count > 0)
		{
			// Each downloaded picture sprite was created with its own sprite collection, which is
			// destroyed here along with the map.
			foreach (MapPlayerElement mpe in listMapPlayerElements)
			{
				if (mpe.spriteImage != null && mpe.spriteImage.Collection != null)
					Destroy(mpe.spriteImage.Collection.gameObject);
			}
		}
	}
}
