/*
 * Shows a reward popup that lays reward entries out in a centred grid. It can first download and
 * show an image, and it can hide the rewards behind a treasure chest the player must tap. The
 * setters only store flags and values, and Start and OnPopInFinished read them, so they take
 * effect only if called before those run. After pop-in, the image is loaded from the cache or from
 * a URL got through GameSparks, and ShowReward then reveals either the content or the frozen
 * chest. Pop-out delivers the stored confirm callback, game action and tracking event.
 */
using System.Collections;
using UnityEngine;

public class WindowReward : Window
{
	public tk2dTextMesh textHeadline;
	public tk2dTextMesh textDescription;

	public RewardElementController baseEntry;
	public GameObject goRewardContent;
	public tk2dUIItem buttonConfirm;
	
	private bool hasDescription;
	private bool hasCustomHeadline;
	private bool anchorSet;

	private Vector3 offsetImage = Vector3.zero;
	private Vector3 _descOffset = Vector3.zero;
	
	private string scImage;
	public GameObject goImagePlaceholder;
	
	public SkeletonAnimation saTreasureChest;
	
	private tk2dSprite spriteImage;
	
	private WWW wwwReward;

	private bool showTreasureAnimation;
	
	/// <summary>
	/// Shrinks the headline to fit 80% of the width of its parent sliced-sprite plate, so a 10-unit
	/// plate gives 8 units of text; it does nothing without a parent or plate.
	/// </summary>
	void AdjustHeadline ()
	{
		if (textHeadline.transform.parent != null) {
			tk2dSlicedSprite headlinePlate = textHeadline.transform.parent.gameObject.GetComponent<tk2dSlicedSprite> ();
			
			if (headlinePlate!=null) {
				SWHelper.AdjustHorizontalTextSize (textHeadline, headlinePlate.GetComponent<Renderer>().bounds.size.x * 0.8f, true, false);
			}
		}
	}

	/// <summary>
	/// ShowReward reads this flag, so it must be set before pop-in finishes.
	/// </summary>
	public void SetTreasureAnimation ()
	{
		showTreasureAnimation = true;
	}

	/// <summary>
	/// Extents of the description text area, passed to SWHelper.SetTextByAnchor.
	/// </summary>
	public Vector2 descExtents;

	public override void Awake ()
	{
		base.Awake ();

		// InitWithContent reads this to pick 4 entries per row instead of 3, so it must run after
		// Awake.
		if (textDescription != null) {
			hasDescription = true;
		}
		
		// The chest and the reward content stay hidden until ShowReward or the chest animation
		// reveals them.
		saTreasureChest.gameObject.SetActive (false);
		goRewardContent.gameObject.SetActive (false);

		tutFinger = GetComponentInChildren<TutFingerController> ();

		if (tutFinger != null) {
			tutFinger.gameObject.SetActive (false);
		}
	}
	
	public override void OnPopInFinished ()
	{	
		DarkTonic.MasterAudio.MasterAudio.PlaySound ("Reward");
		
		base.OnPopInFinished ();
		
		// With an image pending, ShowReward is deferred until the image loads or the URL lookup
		// fails.
		if (scImage != null) {
			GameSpark_getDownloadableImage ();
		} else {
			ShowReward();
		}

		TutorialManager.HandleTutorial ("windowOpenedReward");
	}

	private TutFingerController tutFinger;

	private GameObject confirmSender;
	private string confirmMethodName;
	[HideInInspector]
	public object confirmMethodParam;
	private bool _isLockTillChestAnimationIsFinished;
	
	public override void OnPopOutFinished ()
	{			
		// A non-null parameter is sent along; otherwise the method is sent without one if a name
		// is set, and nothing is sent if it is not.
		if (confirmSender != null) {
			if (confirmMethodParam != null)
				confirmSender.SendMessage (confirmMethodName, confirmMethodParam);
			else if (confirmMethodName != null)
				confirmSender.SendMessage (confirmMethodName);		
		}
		
		if (OnConfirmGameAction != GameAction.none) {
			WindowManager.ProcessGameAction (OnConfirmGameAction, OnConfirmGameActionData);
		}
		
		if (onConfirmTrackEvent != null) {
			SWTracking.trackEvent (onConfirmTrackEvent);
		}
		
		// The window has no cancel path, so a cancel action is only logged.
		if (OnCancelGameAction != GameAction.none) {
			Debug.LogError ("RewardWindow doesn't have a cancel button! OnCancelGameAction won't have any effect!");
		}

		TutorialManager.HandleTutorial ("windowClosedReward");
	}
	
	public override void Start ()
	{
		base.Start ();

		// A custom headline is passed through localization, so it acts as a lookup key.
		if (!hasCustomHeadline) {
			SWHelper.SetShadowText (textHeadline, SWHelper.GetLocalizedString ("Reward"));
		} else {
			SWHelper.SetShadowText (textHeadline, SWHelper.GetLocalizedString (textHeadline.text));
		}

		AdjustHeadline ();

		// The description defaults to an upperCenter anchor unless SetDescriptionAnchor already
		// anchored it.
		if (!anchorSet) {
			SWHelper.SetTextByAnchor (textDescription, "upperCenter", descExtents); 
		}

		// While an image is pending, the description is re-shown later by LoadImage or the failed
		// lookup; this class never reactivates the entry container.
		if (scImage != null) {
			textDescription.gameObject.SetActive (false);
			baseEntry.transform.parent.gameObject.SetActive (false);
		}

		if (textDescription != null) {
			// The offset is added once, on top of the anchored position.
			textDescription.transform.localPosition += _descOffset;
		}
	}
	
	public void SetConfirmCallback (GameObject sender, string method, object param = null)
	{
		confirmSender = sender;
		confirmMethodName = method;
		confirmMethodParam = param;
	}
	
	void ButtonCallbackClose ()
	{
		TutorialManager.InterfaceButtonPressed ("Window:Reward:Close");
		
		popOut();
	}
	
	/// <summary>
	/// A null list only hides the template. Otherwise the valid keys are counted to centre the
	/// grid, then the template is cloned once per valid key, filling rows left to right and
	/// downwards.
	/// </summary>
	public void InitWithContent(Hashtable htRewardList) {
		if (htRewardList == null) {
			baseEntry.gameObject.SetActive(false);
			return;
		}
		
		// Horizontal spacing between entries and vertical spacing between rows, in local units.
		var entrySize = hasDescription ? 2.8f : 2.8f;
		var rowSize = hasDescription ? 2.6f : 2.6f;
		
		var cEntries = 0;
		foreach(string keyName in htRewardList.Keys) {
			if(isValidEntry(keyName)) {
				cEntries++;
			}
		}

		var initX = baseEntry.transform.localPosition.x;
		var initY = baseEntry.transform.localPosition.y;

		// With a description and 6 entries, initY rises by 1.3 and initX drops by 4.2, so row one
		// spans x0-4.2 to x0+4.2 and row two starts back at x0-4.2. Without one, 7 entries give
		// rows at y0+2.6, y0 and y0-2.6.
		if (hasDescription) {
			if (cEntries > 4) {
				initY += rowSize * 0.5f;
			}

			if (cEntries >= 4) {
				initX -= entrySize  * 1.5f;
			}
			else if (cEntries == 2) {
				initX -= entrySize * 0.5f;
			}
			else if (cEntries == 3) {
				initX -= entrySize;
			}
		}
		else {
			if (cEntries > 6) {
				initY += rowSize;
			} else if (cEntries > 3) {
				initY += rowSize * 0.5f;
			}
			
			if (cEntries == 2) {
				initX -= entrySize * 0.5f;
			}
			else if (cEntries >= 3) {
				initX -= entrySize;
			}
		} 
		
		var iPosX = initX;
		var cRealEntries = 0;
		
		// Number of entries per row before wrapping.
		var mod = hasDescription ? 4 : 3;
		
		foreach(string keyName in htRewardList.Keys) {
			if(!isValidEntry(keyName))
				continue;
	
			var instance = (RewardElementController) Instantiate(baseEntry);
			instance.transform.parent = baseEntry.transform.parent;
			instance.transform.localScale = Vector3.one;
			instance.transform.localPosition = new Vector3(iPosX, initY, baseEntry.transform.localPosition.z);
			
			instance.SetReward(keyName, htRewardList);
			
			cRealEntries++;
			
			// After every mod-th entry, the next one starts a new row at the left edge.
			if(cRealEntries % mod == 0) {
				// jump to new line
				initY -= rowSize;
				iPosX = initX;
			} else {
				iPosX += entrySize;
			}

			cEntries--;
		}
		
		// The clones were made while the template was active, so hiding the template afterwards
		// leaves them visible.
		baseEntry.gameObject.SetActive(false);
	}
	
	private bool isValidEntry(string keyName) {
		return RewardElementController.RewardIsValidEntry(keyName);
	}
	
	public void SetRawHeadline (string text)
	{
		hasCustomHeadline = true;
		
		textHeadline.text = text;
	}
	
	/// <summary>
	/// A non-null short code switches Start and OnPopInFinished to the image path; the 2D offset
	/// gets z = 0.
	/// </summary>
	public override void SetDownloadableImage (string shortCode, Vector2 offset)
	{
		scImage = shortCode;

		offsetImage = new Vector3 (offset.x, offset.y, 0.0f);
	}

	public override void SetDescriptionAnchor (string anchor)
	{
		SWHelper.SetTextByAnchor (textDescription, anchor, descExtents); 
		anchorSet = true;
	}

	public override void SetDescriptionOffset (Vector3 offset)
	{
		base.SetDescriptionOffset (offset);
		_descOffset = offset;
	}
	
	/// <summary>
	/// Tries the local cache first, then asks GameSparks for a URL. A response without "url" shows
	/// the description and rewards with no image.
	/// </summary>
	private void GameSpark_getDownloadableImage ()
	{
		var cachePath = ResourcesDownloadManager.GetCachePath(scImage);
		if (cachePath != null) {
			StartCoroutine(LoadImage (cachePath, true));
		} else {
			GameSparksController.current.SendAsyncGetDownloadableResponse (scImage, 
			                                                delegate (System.Collections.Generic.IDictionary<string, object> response) {
				if (response.ContainsKey("url")) {
						StartCoroutine(LoadImage (SWHelper.SafeStringCast(response["url"]), false));
				} else {
					textDescription.gameObject.SetActive (true);
					ShowReward();
				}
			});
		}
	}

	/// <summary>
	/// Downloads the texture and caches it only when it came from a remote URL. It builds a
	/// centre-pivoted sprite under the placeholder, then reveals the description and rewards.
	/// </summary>
	private IEnumerator LoadImage (string url, bool isCached = false)
	{
		wwwReward = new WWW (url);
		
		yield return wwwReward;

		if(!isCached) {
			ResourcesDownloadManager.StoreImageInCache(wwwReward, scImage);
		}

		var upVec = SWHelper.GetWorldScale (goImagePlaceholder);

		Texture2D texReward = wwwReward.texture;

		GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite> (texReward, 
		    tk2dSpriteCollectionSize.Explicit(10.0f, 640.0f), 
			new Rect(0.0f, 0.0f, texReward.width, texReward.height), new Vector2(0.5f, 0.5f)); 

		go.transform.parent = goImagePlaceholder.transform;
		go.layer = LayerMask.NameToLayer ("HUD");

		go.transform.localScale = Vector3.one;

		spriteImage = go.GetComponent<tk2dSprite> ();
		// Textures wider than 368 pixels are drawn at half scale.
		if (texReward.width > 368.0f) {
			spriteImage.scale = new Vector3(0.5f, 0.5f, 1.0f);
		}

		// Moves the sprite left by half its width and up by half its height. World extents are
		// divided by the placeholder's world scale to get local units, so an extent of 2 at scale
		// 0.5 becomes 4, and the image offset is then added.
		go.transform.localPosition = new Vector3 (-go.GetComponent<Renderer>().bounds.extents.x / upVec.x, go.GetComponent<Renderer>().bounds.extents.y / upVec.y, 0.0f) + offsetImage;
	
		// Cleared after use so OnDestroy does not dispose it a second time.
		wwwReward.Dispose ();
		wwwReward = null;

		textDescription.gameObject.SetActive (true);

		ShowReward();
	}
	
	/// <summary>
	/// Disabling the collider stops a second tap, and a time scale of 1 resumes the chest animation
	/// that ShowReward froze.
	/// </summary>
	void ButtonCallbackOpenChest ()
	{
		TutorialManager.InterfaceButtonPressed ("Window:Reward:Chest");

		if (tutFinger != null) {
			tutFinger.gameObject.SetActive (false);
		}
		
		saTreasureChest.GetComponent<Collider>().enabled = false;

		saTreasureChest.timeScale = 1.0f;

		StartCoroutine (ShowRewardAnimation ());
	}

	void ShowReward ()
	{
		if (showTreasureAnimation) {
			if (tutFinger != null) {
				tutFinger.gameObject.SetActive (true);
			}

			saTreasureChest.gameObject.SetActive (true);

			// The chest stays frozen until it is tapped; its animation events drive the sound
			// effects.
			saTreasureChest.timeScale = 0.0f;
			saTreasureChest.state.Event += SkeletonEvent;
		}
		else {
			goRewardContent.gameObject.SetActive (true);
		}
	}

	public void SkeletonEvent (Spine.AnimationState state, int trackIndex, Spine.Event e) {
		// Events are matched by their string form against fixed names.
		if (e.ToString ().Equals ("openChest")) {		
			DarkTonic.MasterAudio.MasterAudio.PlaySound ("DA Chest");
		}
		else if (e.ToString ().Equals ("impactChest")) {
			DarkTonic.MasterAudio.MasterAudio.PlaySound ("DA ImpactWood");
		}
		else if (e.ToString ().Equals ("jump")) {
			DarkTonic.MasterAudio.MasterAudio.PlaySound ("DA Whoosh");
		}
		else if (e.ToString ().Equals ("impactHeavyChest")) {
			DarkTonic.MasterAudio.MasterAudio.PlaySound ("DA Bombshot");
		}
	}

	/// <summary>
	/// Shrinks the content to 5% while the chest plays for 3 seconds. It then bobs the content 3
	/// units up relative to its position and back, and from 0.5 seconds grows it to full scale over
	/// 1 second.
	/// </summary>
	private IEnumerator ShowRewardAnimation ()
	{
		goRewardContent.transform.localScale = new Vector3 (0.05f, 0.05f, 1.0f);

		yield return new WaitForSeconds (3.0f);

		goRewardContent.gameObject.SetActive (true);

		Go.to(goRewardContent.transform, 0.5f, new GoTweenConfig()
			.setEaseType(GoEaseType.SineOut)
		      	.vector3Prop("localPosition", new Vector3(0.0f,3.0f,0.0f), true)
		      	.setIterations(2, GoLoopType.PingPong));
		
		Go.to(goRewardContent.transform, 1.0f, new GoTweenConfig()
		        .setDelay(0.5f)
		        .setEaseType(GoEaseType.BackOut)
		        .vector3Prop("localScale", Vector3.one)
		        .onComplete(delegate(AbstractGoTween obj) {
					if (_isLockTillChestAnimationIsFinished) {
						_isLockTillChestAnimationIsFinished = false;
						Unlock ();
					}

					TutorialManager.HandleTutorial ("windowRewardChestAnimationFinished");
		        }));
		
		yield return null;
	}

	/// <summary>
	/// The lock is released only in the completion handler of the grow tween in
	/// ShowRewardAnimation, so the window stays locked until the chest has been opened.
	/// </summary>
	public void LockWindowTillChestAnimationIsFinished ()
	{
		_isLockTillChestAnimationIsFinished = true;
		Lock ();
	}

	public override void SetButtonConfirmType (string type)
	{
		buttonConfirm = SetButtonType (buttonConfirm, type);
	}
	
	public override void SetButtonCancelType (string type)
	{
		
	}
	
	public override void OnDestroy ()
	{
		base.OnDestroy ();
		
		if (wwwReward != null) {
			wwwReward.Dispose ();
			wwwReward = null;
		}
		
		if (spriteImage != null) {
			// Destroys the sprite collection object made for the downloaded image together with
			// its sprite.
			Destroy(spriteImage.Collection.gameObject);
		}
	}
}
