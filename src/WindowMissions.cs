/*
 * Builds a hub window of four cards for missions, daily reward, events and the world map. Start
 * fills their texts and badge counters from shared user and game state, and the buttons open other
 * windows or the map. If the first active event has a preview image key, a download path either
 * reads a cached file or asks GameSparksController for a URL, and a coroutine then replaces the
 * default event picture with a sprite built from the texture. The map button only sets a flag, and
 * the map is switched on once pop-out has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindowMissions : Window
{
	public tk2dTextMesh C1_textHeadline;
	public tk2dTextMesh C1_textDescription;
	public tk2dUIItem C1_button1;
	public GameObject C1_goCounter;
	public tk2dTextMesh C2_textHeadline;
	public tk2dUIItem C2_button1;
	public tk2dUIItem C2_button2;
	public tk2dTextMesh C3_textHeadline;
	public tk2dTextMesh C3_textDescription;
	public tk2dUIItem C3_button1;
	public tk2dSprite C3_downloadableImage;
	public tk2dSprite C3_defaultImage;
	public GameObject C3_goCounter;
	public tk2dTextMesh C4_textHeadline;
	public tk2dTextMesh C4_textDescription;
	public tk2dUIItem C4_button1;
	public GameObject C4_goCounter;
	
	/// <summary>
	/// Resource key of the first active event's preview image. It stays null when there are no
	/// events or the event has no previewImg, and null skips the download at the end of Start. A
	/// freshly downloaded image is also cached under this key.
	/// </summary>
	private string scEventPreviewImage;
	
	/// <summary>
	/// Set only by ButtonCallback_OpenMap and read in OnPopOutFinished, so the map is activated
	/// after this window has finished closing.
	/// </summary>
	private bool _openMap;

	/// <summary>
	/// The current or last image request. It is held in a field so OnDestroy can dispose it if the
	/// window is destroyed mid-download, and LoadImage clears it to null when it finishes.
	/// </summary>
	WWW www;
	
	#region unity implementation
	
	public override void Start ()
	{
		base.Start();

		this.C1_textHeadline.text = SWHelper.GetLocalizedString("Missions");
		this.C1_textDescription.text = SWHelper.GetLocalizedString("window_missions_desc_missions");
		this.C1_button1.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Show Missions");

		int count = SWUserData.shared.GetActiveMissionsClaimCount();
		if(count > 0)
		{
			this.C1_goCounter.SetActive(true);
			this.C1_goCounter.GetComponentInChildren<tk2dTextMesh>().text = string.Empty + count;
		}
		else
		{
			this.C1_goCounter.SetActive(false);
		}
		
		this.C2_textHeadline.text = SWHelper.GetLocalizedString("Daily Reward");
		this.C2_button1.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Show Inbox");
		this.C2_button2.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Show Calendar");
		
		
		this.C3_textHeadline.text = SWHelper.GetLocalizedString("Events");
		
		if(SWGM.shared.GetActiveEventsCount() > 0)
		{
			this.C3_button1.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Show Events");
			
			ArrayList arrEvents = SWGM.shared.GetActiveEvents();
			
			// Only the first entry of the active event list feeds this card. The count check above
			// guarantees that index 0 exists.
			Hashtable htEvent = (Hashtable)arrEvents[0];
			
			if(htEvent.ContainsKey("previewDescription"))
			{
				this.C3_textDescription.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htEvent["previewDescription"]));
			}
			else
			{
				this.C3_textDescription.gameObject.SetActive(false);
			}

			if(htEvent.ContainsKey("previewImg"))
			{
				scEventPreviewImage = SWHelper.SafeStringCast(htEvent["previewImg"]);
			}
			
			// In this branch a positive counter only gets its text and keeps whatever active state
			// it has in the scene; at zero it is hidden.
			if(SWUserData.shared.CountActiveEventCounter > 0)
			{
				this.C3_goCounter.GetComponentInChildren<tk2dTextMesh>().text = string.Empty + SWUserData.shared.CountActiveEventCounter;
			}
			else
			{
				this.C3_goCounter.SetActive(false);
			}
		
		
		}
		else
		{
			// With no events the card is made inert: the collider on the image's parent is turned
			// off, the button is hidden and the description wraps at 208 for the fallback message.
			this.C3_defaultImage.transform.parent.GetComponent<Collider>().enabled = false;
			C3_button1.gameObject.SetActive(false);
			this.C3_textDescription.wordWrapWidth = 208;
			this.C3_textDescription.text = SWHelper.GetLocalizedString("no events active");
			this.C3_goCounter.gameObject.SetActive(false);
		}
		
		
		this.C4_textHeadline.text = SWHelper.GetLocalizedString("World Map");
		this.C4_textDescription.text = SWHelper.GetLocalizedString("window_missions_desc_worldmap");
		this.C4_button1.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Show World Map");
		
		if(SWUserData.shared.CountActiveMapObjects > 0)
		{
			this.C4_goCounter.GetComponentInChildren<tk2dTextMesh>().text = string.Empty + SWUserData.shared.CountActiveMapObjects;
		}
		else
		{
			this.C4_goCounter.SetActive(false);
		}

		if(this.scEventPreviewImage != null)
		{
			this.GameSpark_getDownloadableImage();
		}
	}

	
	#endregion
	
	#region buttons
	
	
	private void ButtonCallback_Close()
	{
		this.popOut();
	}
	
	/// <summary>
	/// Each open handler creates the target window, queues it at the end of the window order and
	/// pops this window out; the calendar also needs Init before it is inserted.
	/// </summary>
	private void ButtonCallback_OpenMissions()
	{
		WindowActiveMissions TempWindow = windowManager.CreateActiveMissionsWindow();
		windowManager.InsertWindowAtTheEnd(TempWindow);
		this.popOut();
	}
	
	private void ButtonCallback_OpenInbox()
	{
		WindowInbox TempWindow = windowManager.CreateInboxWindow();
		windowManager.InsertWindowAtTheEnd(TempWindow);
		this.popOut();
	}
	
	private void ButtonCallback_OpenCalendar()
	{
		WindowCalendar TempWindow = windowManager.CreateCalendarWindow();
		TempWindow.Init();
		windowManager.InsertWindowAtTheEnd(TempWindow);
		this.popOut();
	}
	
	private void ButtonCallback_OpenActiveEvents()
	{
		WindowActiveEvents TempWindow = windowManager.CreateActiveEventsWindow();
		windowManager.InsertWindowAtTheEnd(TempWindow);
		this.popOut();
	}
	
	private void ButtonCallback_OpenMap()
	{
		_openMap = true;
		this.popOut();
	}
	
	#endregion
	
	#region callbacks
	
	public override void OnPopInFinished ()
	{
		TutorialManager.HandleTutorial("windowOpenedMissions");

		base.OnPopInFinished ();
	}
	
	public override void OnPopOutFinished ()
	{
		TutorialManager.HandleTutorial("windowClosedMissions");
		base.OnPopOutFinished ();

		if (_openMap) {
			SWGM.shared.ssc.splashScreen.SetActive(true);
			SWGM.shared.ssc.mapController.SetActive(true);
		}
	}
	
	#endregion
	
	#region download
	
	
	/// <summary>
	/// A non-null cache path loads the local file with isCached true, so it is not written back to
	/// the cache. Otherwise the server is asked for a URL, and a response without a url key leaves
	/// the default image in place.
	/// </summary>
	private void GameSpark_getDownloadableImage()
	{
		string cachedPath = ResourcesDownloadManager.GetCachePath(this.scEventPreviewImage);
		
		if(cachedPath != null)
		{
			StartCoroutine(this.LoadImage(cachedPath, true));
		}
		else
		{
			GameSparksController.current.SendAsyncGetDownloadableResponse(this.scEventPreviewImage , delegate(IDictionary<string, object> response) {
				if(response.ContainsKey("url"))
				{
					StartCoroutine(this.LoadImage(SWHelper.SafeStringCast(response["url"])));
				}
			});
		}
	}
	
	/// <summary>
	/// Runs as a coroutine and waits for the request. On any error it stops and the default image
	/// stays visible. Network results are cached before a sprite is built from the texture and
	/// placed where the default image sits.
	/// </summary>
	private IEnumerator LoadImage(string url, bool isCached=false)
	{
		www = new WWW (url);
		
		yield return www;

		if (!string.IsNullOrEmpty(www.error)) {
			www.Dispose();
			www = null;
			yield break;
		}

		if (!isCached) {
			ResourcesDownloadManager.StoreImageInCache(www, scEventPreviewImage);
		}
		
		Texture2D tex = www.texture;
		GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite> (tex, tk2dSpriteCollectionSize.Explicit (10.0f, 640.0f), new Rect (0.0f, 0.0f, (float)tex.width, (float)tex.height), new Vector2 (tex.width * 0.5f, tex.height * 0.5f));
		go.transform.parent = this.C3_defaultImage.transform.parent;
		go.layer = LayerMask.NameToLayer ("HUD");
		this.C3_downloadableImage = go.GetComponent<tk2dSprite> ();
		// Wide images are halved relative to the default image's scale. With a default scale of
		// (2,2), a bounds width of 20 (over 13.75) gives (1,1,1), while a width of 10 keeps
		// (2,2,1). The transform scale is then reset to one, so only the sprite scale sets the
		// size.
		float scaleFactor = this.C3_downloadableImage.GetBounds().size.x > 13.75f ? 0.5f : 1f;
		this.C3_downloadableImage.scale = new Vector3 (scaleFactor * this.C3_defaultImage.scale.x, scaleFactor * this.C3_defaultImage.scale.y, 1.0f);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = this.C3_defaultImage.transform.localPosition;
		www.Dispose();  
		www = null;
		this.C3_defaultImage.gameObject.SetActive (false);
	}

	/// <summary>
	/// Disposes a request that is still pending. If a downloaded sprite was made, it destroys the
	/// game object of that sprite's runtime collection, then asks Unity to unload assets that are
	/// no longer referenced.
	/// </summary>
	public override void OnDestroy ()
	{
		base.OnDestroy ();
		if (www != null) {
			www.Dispose();
			www = null;
		}
		if (this.C3_downloadableImage != null) {
			Destroy (this.C3_downloadableImage.Collection.gameObject);
			Resources.UnloadUnusedAssets();
		}
	}
	
	#endregion
}
