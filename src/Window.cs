/*
 * Runs pop-up windows. Each window shrinks to a quarter of its size, then grows in when shown and
 * shrinks out when closed, with input locked while it animates. It also builds content from data
 * tables: AddGuiElementsToParent reads the "type" of each entry in a "guiElements" list and
 * creates the text, button, input, timer, scroller, reward or flag prefab, while image entries are
 * queued and then fetched one after another. Buttons and timers get callback tables in
 * htButtonCallbacks, and their clicks or finish events go to CustomCallback. CustomCallback either
 * runs a local game action or sends a server event whose reply can update elements by id.
 * Downloaded textures and their sprite collections are kept in the image tables so OnDestroy can
 * dispose and destroy them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Window : MonoBehaviour {
	/// <summary>
	/// When set, Awake checks the top edge of the lock mask's collider against the GUI camera's
	/// screen extent and moves the window up or down if the mask reaches past it.
	/// </summary>
	public bool adjustToScreen;
	public Window nextWindow;
	public Window prevWindow;
	public Window parentWindow;
	public Window childWindow;
	/// <summary>
	/// Set from WindowManager.current in Awake. Update, popIn, popOutFinished and CustomCallback
	/// use it without a null check, so a missing manager is only logged.
	/// </summary>
	public WindowManager windowManager;
	/// <summary>
	/// Lock turns this overlay on and Unlock turns it off. When adjustToScreen is set, Awake also
	/// reads its Collider bounds, so the mask needs a Collider then.
	/// </summary>
	public tk2dUIItem lockMask;
	public tk2dSlicedSprite background;
	/// <summary>
	/// Shared by every window: popIn adds one and popOut takes one away. popIn treats a value of
	/// exactly 1 as the first window on screen. ResetStatics sets it back to 0.
	/// </summary>
	public static int countWindowsActive = 0;
	
	/// <summary>
	/// popOut sets isPoppingOut and this class never clears it, so a second popOut on the same
	/// instance returns at the guard. popIn sets isPoppingIn until its tween completes, and
	/// popInFinished then sets isPoppedIn, which makes later popIn calls return at once.
	/// </summary>
	protected bool isPoppingOut = false;
	protected bool isPoppingIn = false;
	protected bool isPoppedIn = false;
	/// <summary>
	/// True between Lock and Unlock. While it is true, Update ignores the Escape key.
	/// </summary>
	protected bool isLocked = false;
	/// <summary>
	/// Sound name that popInFinished plays once the window is fully shown. Null means no sound.
	/// </summary>
	protected string soundPlayOnPoppedIn;
	
	public GameAction OnConfirmGameAction = GameAction.none;
	public GameAction OnCancelGameAction = GameAction.none;
	public Hashtable OnConfirmGameActionData; 
	public Hashtable OnCancelGameActionData;
	public string onConfirmTrackEvent;
	public string onCancelTrackEvent;
	
	// generic content children are added to as parent.
	// This is usually the under the Content GameObject with name "Content" which this script is attached to.
	// If its null, the top level window game object will be the parent.
	public Transform ContentParent;
	
	#region Standard Buttons
	/// <summary>
	/// HideCloseButton deactivates this button and then clears the reference, so a second call does
	/// nothing.
	/// </summary>
	public tk2dUIItem buttonCloseX;
	public tk2dUIItem buttonPreviousWindow;
	/// <summary>
	/// If left at none, Start hides buttonPreviousWindow. Otherwise ButtonPreviousWindowPressed
	/// runs this action with windowOrder "end" before the window pops out.
	/// </summary>
	public GameAction gameActionOnPreviousWindowButton = GameAction.none;
	
	/// <summary>
	/// SetGameActionProcessing sets this to true for a fixed group of actions. Nothing in this
	/// class sets it back to false.
	/// </summary>
	public bool processActionOnPopOut;
	#endregion
	
	#region Options
	/// <summary>
	/// Decides what Escape does in Update: ButtonConfirmPressed when true, ButtonCancelPressed when
	/// false.
	/// </summary>
	[HideInInspector]
	public bool backKeyIsConfirm = false;
	#endregion
	
	#region Misc
	/// <summary>
	/// Null until SetDownloadableImageScale is called. Until then GetDownloadableImageScale returns
	/// (0.5, 0.5, 1).
	/// </summary>
	private Vector3? _downloadableImageScale = null;
	
	#endregion
	
	/// <summary>
	/// HideCloseButton sets this. While it is true, Update skips Escape handling completely.
	/// </summary>
	protected bool closeButtonIsHidden = false;
	protected bool confirmButtonIsHidden = false;
	
	/// <summary>
	/// origScale is the scale the window had before Awake shrank it; popIn grows back to it.
	/// startScale is that scale times ScaleValue in x and y, with z fixed at 1, and popOut shrinks
	/// to it. origPos remembers the real position while the first window waits above the screen.
	/// </summary>
	protected Vector3 origScale = Vector3.zero;
	protected Vector3 startScale = Vector3.zero;
	protected Vector3 origPos = Vector3.zero;
	
	public Vector3 offsetWindow = Vector3.zero;
	
	/// <summary>
	/// Pop-in tween length in seconds. Pop-out tweens for duration plus 0.1 and deactivates the
	/// object after duration. The field is static, so changing it affects every window.
	/// </summary>
	public static float duration = .5f;
	
	/// <summary>
	/// When true, OnDestroy finishes by calling Resources.UnloadUnusedAssets.
	/// </summary>
	public bool unloadUnusedResourcesOnDestroy = true;
	
	/// <summary>
	/// Collapsed size factor. For example, an original scale of (2, 2, 1) gives a start scale of
	/// (0.5, 0.5, 1).
	/// </summary>
	private float ScaleValue = .25f;
	
	/// <summary>
	/// Maps a sender (a button, or an SWTimer) to its callback table. InitButton and InitTimer fill
	/// it, and CustomCallback reads it.
	/// </summary>
	private Hashtable _htButtonCallbacks;
	/// <summary>
	/// Image entries queued by AddGuiElementsToParent. While they are processed, each table gets
	/// downloadUrl, isCached and tk2dSprite entries.
	/// </summary>
	private ArrayList _listImages;
	/// <summary>
	/// SWTimer instances registered by InitTimer. UpdateTimers finds them again by the name of
	/// their display object.
	/// </summary>
	private ArrayList _listTimers;
	/// <summary>
	/// Kept in fields, not locals, so OnDestroy and AbortProfileLoading can dispose a download that
	/// is still running.
	/// </summary>
	private WWW www;
	private WWW wwwProfile;
	/// <summary>
	/// Profile image tables read by LoadProfilePictures. Each entry has a shortCode, or a link with
	/// an optional key, and a placeholder tk2dSprite whose parent the loaded picture takes.
	/// </summary>
	protected ArrayList listProfilePics = new ArrayList();

	/// <summary>
	/// Created on first access, so callers never get null. OnDestroy checks the backing fields
	/// directly, so teardown does not create empty collections.
	/// </summary>
	public Hashtable htButtonCallbacks {
		get {
			if(_htButtonCallbacks == null) {
				_htButtonCallbacks = new Hashtable();
			}
			return _htButtonCallbacks;
		}
	}

	public ArrayList listDownloadableImages {
		get {
			if(_listImages == null) {
				_listImages = new ArrayList();
			}
			return _listImages;
		}
	}

	public ArrayList listTimers {
		get {
			if(_listTimers == null) {
				_listTimers = new ArrayList();
			}
			return _listTimers;
		}
	}

	/// <summary>
	/// Gets the manager, optionally moves the window to fit the screen, then shrinks it to
	/// startScale so popIn has a small size to grow from. A window that is never popped in stays at
	/// that reduced size.
	/// </summary>
	public virtual void Awake() {
		windowManager = WindowManager.current;
		if(windowManager == null) {
			SWDebug.Log("WindowManager not found");
		}
		
		if(adjustToScreen) {
			// The collider's top edge is its center y plus its extent y. The window moves only
			// when that edge is more than 0.15 units past the absolute screen extent.
			if(lockMask.GetComponent<Collider>().bounds.extents.y + lockMask.GetComponent<Collider>().bounds.center.y - Mathf.Abs(SWGM.shared.guiCamera.ScreenExtents.y) > .15f) {
				// Worked example: screen extent y = 5, collider extent y = 2 and center y = 4 give
				// a top of 6, which is 1 unit over, so the window moves by 5 + 2 - 4 * 0.5 = 5
				// units.
				float posY = (SWGM.shared.guiCamera.ScreenExtents.y) + lockMask.GetComponent<Collider>().bounds.extents.y - lockMask.GetComponent<Collider>().bounds.center.y * 0.5f;
				transform.localPosition += new Vector3(0,posY, 0);
			}
		}
		
		//always scale window up
		origScale = gameObject.transform.localScale;
		SWDebug.Log("OrigScale:" + origScale);
		// Only x and y are scaled; z is set to 1.
		startScale = new Vector3(ScaleValue * origScale.x, ScaleValue * origScale.y, 1);
		gameObject.transform.localScale = startScale;
		
		// While the map is visible, the background switches to a different sprite.
		if(background != null && MapController.MapIsVisible) {
			background.SetSprite("background_06_90");
		}
	}

	// Use this for initialization
	public virtual void Start () {
		if(buttonPreviousWindow != null && gameActionOnPreviousWindowButton == GameAction.none) {
			buttonPreviousWindow.gameObject.SetActive(false);
		}
	}

	public virtual void Update() {
		// Escape acts only when the window is idle: not locked, not animating, close button still
		// shown, no progress indicator, this window is the manager's current window, and the
		// tutorial is not locking the interface.
		if(!isLocked && !isPoppingIn && !isPoppingOut && !closeButtonIsHidden) {
			if(windowManager.ProgressIndicatorIsShowing()) {
				//skip the other conditions
			} else if(windowManager.curWindow == this) {
				if(Input.GetKeyUp(KeyCode.Escape) && !TutorialManager.isLockingInterface) {
					if(backKeyIsConfirm) {
						ButtonConfirmPressed();
					} else {
						ButtonCancelPressed();
					}
				}
			}
		}
	}

	/// <summary>
	/// By default both buttons just close the window. They are virtual so a derived window can
	/// replace that.
	/// </summary>
	public virtual void ButtonCancelPressed() {	
		popOut();
	}
	
	public virtual void ButtonConfirmPressed() {
		popOut();
	}
	
	public virtual void ButtonPreviousWindowPressed() {
		if(gameActionOnPreviousWindowButton != GameAction.none) {
			GameAction gameAction = gameActionOnPreviousWindowButton;
			// The action receives windowOrder "end" as its data, and popOut runs afterwards either
			// way.
			Hashtable hashtable = new Hashtable();
			hashtable.Add("windowOrder","end");
			WindowManager.ProcessGameAction(gameAction, hashtable);
		}
		popOut();
	}
	
	/// <summary>
	/// Returns at once if the window is already popped in. When the counter reaches 1 and both
	/// IsOnlyBlackBackgroundOnFirstWindow and disappearMessageSent are false, the window moves up
	/// by one screen height and delayedPopIn brings it back later. In every other case it starts
	/// growing right away.
	/// </summary>
	public virtual void popIn() {		
		if(isPoppedIn) {
			return;
		}
		isPoppingIn = true;
		
		countWindowsActive ++;
		
		if(!WindowManager.IsOnlyBlackBackgroundOnFirstWindow && !windowManager.disappearMessageSent && countWindowsActive == 1) {
			origPos = transform.position;
			transform.position += new Vector3(0, SWGM.shared.guiCamera.ScreenExtents.height, 0);
			
			StartCoroutine(delayedPopIn());
		} else {
			doPopInEffect();
		}
	
		// Runs straight away, without waiting for the pop-in tween or the delay.
		windowManager.SetBackground();
	}
	
	/// <summary>
	/// Keeps the window off screen for OnWindowAppearanceController.duration, then puts it back at
	/// origPos and starts the grow tween.
	/// </summary>
	IEnumerator delayedPopIn() {
		yield return new WaitForSeconds(OnWindowAppearanceController.duration);
		
		transform.position = origPos;
		doPopInEffect();
		
		yield return null;
	}
	
	/// <summary>
	/// Tweens localScale from its current value to origScale over duration with a BackInOut ease.
	/// popInFinished runs when the tween completes.
	/// </summary>
	private void doPopInEffect() {
		GoTweenConfig tween = new GoTweenConfig();
		tween.easeType = GoEaseType.BackInOut;
		tween.vector3Prop("localScale", origScale);
		tween.onComplete((AbstractGoTween t) => {
			popInFinished();
		});
		Go.to(transform,duration,tween);
	}
	
	/// <summary>
	/// Unlocks before calling the OnPopInFinished hook, so the hook runs with input enabled,
	/// although isPoppingIn is still true at that point. Scrollers that InitTextScroller marked
	/// isStartManually are started here, after the window has fully appeared.
	/// </summary>
	private void popInFinished() {
		
		Unlock();
		
		OnPopInFinished();
		
		isPoppingIn = false;
		isPoppedIn = true;
		
		ScrollTextController[] arrayController = GetComponentsInChildren<ScrollTextController>();
		foreach(ScrollTextController stc in arrayController) {
			if(stc.isStartManually) {
				stc.OnStartManuallyOnPopInFinished();
			}
		}
		
		if(soundPlayOnPoppedIn != null) {
			DarkTonic.MasterAudio.MasterAudio.PlaySound(soundPlayOnPoppedIn);
		}
	}
	
	public virtual void OnPopInFinished() {
	}
	
	/// <summary>
	/// Lock runs before the re-entry guard, so repeated calls keep the mask on. Tweens still
	/// running on the transform, such as an unfinished pop-in, are killed before the shrink starts.
	/// </summary>
	public virtual void popOut() {
		Lock();
		
		if(isPoppingOut) {
			return;
		}
		
		countWindowsActive --;
		
		isPoppingOut = true;
		Go.killAllTweensWithTarget(transform);
		
		GoTweenConfig tween = new GoTweenConfig();
		tween.easeType = GoEaseType.BackOut;
		tween.vector3Prop("localScale", startScale);
		tween.onComplete((AbstractGoTween t) => {
			popOutFinished();
		});
		// The shrink runs for duration + 0.1 seconds, while disableWindow deactivates the object
		// after duration. With the default 0.5 that means 0.6 and 0.5 seconds.
		Go.to(transform,(duration + .1f),tween);
	
		StartCoroutine(disableWindow(duration));
	}
	
	/// <summary>
	/// The parameter hides the static duration field; popOut passes that field's value.
	/// </summary>
	IEnumerator disableWindow(float duration) {
		yield return new WaitForSeconds(duration);
		gameObject.SetActive(false);
		yield return null;
	}
	
	/// <summary>
	/// Moves the window up by one screen height, then tells the manager the window has gone,
	/// refreshes the background, and finally calls the OnPopOutFinished hook.
	/// </summary>
	private void popOutFinished() {
		transform.position += new Vector3(0, SWGM.shared.guiCamera.ScreenExtents.height, 0);
		windowManager.WindowPoppedOut(this);
		
		windowManager.SetBackground();
		
		OnPopOutFinished();
	}
	
	public Vector3 GetDownloadableImageScale() {
		Vector3? scale = _downloadableImageScale; //Prepare for weird Unity bug with Vector3?
		return scale != null ? _downloadableImageScale.Value : new Vector3(0.5f, 0.5f, 1);
	}
	
	
	
	/// <summary>
	/// z is always 1, whatever the caller wants for x and y.
	/// </summary>
	public virtual void SetDownloadableImageScale(float x, float y) {
		_downloadableImageScale = new Vector3(x, y, 1);
	}
	
	/// <summary>
	/// Empty hooks: this class ignores these values.
	/// </summary>
	public virtual void SetDownloadableImage(string shortCode, Vector2 offset) {
	}
	
	public virtual void SetDescriptionAnchor(string anchor) {
	}
	
	public virtual void SetDescriptionOffset(Vector3 offset) {
	}
	
	public virtual void OnPopOutFinished() {
		
	}
	
	public static void ResetStatics() {
		countWindowsActive = 0;
	}
	
	#region Locking
	/// <summary>
	/// lockMask is tested with Unity's object check, so a window without a mask still tracks
	/// isLocked.
	/// </summary>
	public void Unlock() {
		if(lockMask) {
			lockMask.gameObject.SetActive(false);
		}
		isLocked = false;
	}
	
	public void Lock() {
		if (lockMask) {
			lockMask.gameObject.SetActive(true);
		}
		isLocked = true;
	}
	#endregion
	
	#region Button Properties
	/// <summary>
	/// Empty hooks: this class ignores button types and data.
	/// </summary>
	public virtual void SetButtonConfirmType(string type) {
		
	}
	
	public virtual void SetButtonCancelType(string type) {
		
	}
	
	public virtual void SetButtonConfirmData(Hashtable data) {
	}
	
	public virtual void SetButtonCancelData(Hashtable data) {
	}
	
	public virtual void HideCloseButton() {
		if(buttonCloseX != null) {
			buttonCloseX.gameObject.SetActive(false);
			buttonCloseX = null;
			closeButtonIsHidden = true;
		}
	}
	
	public virtual void HideConfirmButton() {
	}
	
	#endregion
	
	#region Set Buttons
	/// <summary>
	/// Type "run" or "facebookLogin" creates a new button under the same parent, with the same
	/// local position and scale, and deactivates the original, so callers must use the returned
	/// item. Any other non-empty type is used as a sprite name on the button's sliced sprite. A
	/// button with no tk2dSlicedSprite child is returned unchanged.
	/// </summary>
	public static tk2dUIItem SetButtonType(tk2dUIItem button, string type) {
		tk2dSlicedSprite tkss = button.GetComponentInChildren<tk2dSlicedSprite>();
		if(tkss != null) {
			if(type == "run") {
				tk2dUIItem newButton = InstantiateButtonRun();
				newButton.transform.parent = button.transform.parent;
				newButton.transform.localPosition = button.transform.localPosition;
				newButton.transform.localScale = button.transform.localScale;
				
				// The run button copies the original's click message target and method. The login
				// button instead gets callbackFacebookLogin and a localized label.
				newButton.sendMessageTarget = button.sendMessageTarget;
				newButton.SendMessageOnClickMethodName = button.SendMessageOnClickMethodName;
				button.gameObject.SetActive(false);
				return newButton;
			} else if(type == "facebookLogin") {
				WindowManager wm = WindowManager.current;
				tk2dUIItem newButton = (tk2dUIItem) Instantiate(wm.miscInterfaceResources.buttonFacebookLogin);
				newButton.transform.parent = button.transform.parent;
				newButton.transform.localPosition = button.transform.localPosition;
				newButton.transform.localScale = button.transform.localScale;

				newButton.OnReleaseUIItem += callbackFacebookLogin;

				newButton.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("facebook_loginButton");
				button.gameObject.SetActive(false);
				
				return newButton;
			} else {
				if(!string.IsNullOrEmpty(type)) {
					tkss.SetSprite(type);
				}
			}
		}
		return button;
	}
	
	/// <summary>
	/// A width or height of zero or less keeps that side. For example, (0, 80) on a 200 by 60
	/// button gives 200 by 80. Afterwards the collider is refitted so the click area matches the
	/// new size.
	/// </summary>
	public static void SetButtonDimensions(tk2dUIItem button, float width, float height) {
		tk2dSlicedSprite tkss = button.GetComponentInChildren<tk2dSlicedSprite>();
		if(tkss != null) {
			Vector2 newDimension = tkss.dimensions;
			if(width > 0) {
				newDimension.x = width;
			}
			if(height > 0) {
				newDimension.y = height;
			}
			tkss.dimensions = newDimension;
			SWHelper.FixColliderBounds(button);
		}
	}
	
	/// <summary>
	/// Hides the pressed button, then starts login through the start scene controller if it exists,
	/// or else through the manager's current window.
	/// </summary>
	static void callbackFacebookLogin(tk2dUIItem button) {
		button.gameObject.SetActive(false);

		StartSceneController ssc = SWGM.shared.ssc;
		if(ssc != null) {
			ssc.LoginFacebook();
		} else {
			WindowManager wm = WindowManager.current;
			wm.curWindow.LoginFacebook();
		}
	}
	
	public void LoginFacebook() {

		FacebookController fbController = FacebookController.current;
		if(fbController == null) {
			Debug.LogError("No FacebookController found in scene!");
			return;
		}
		// This window is registered as the callback receiver before login starts, so
		// Callback_FacebookLogin receives the result.
		fbController.SetCallbackReceiver(gameObject, "Callback_FacebookLogin");
		fbController.LoginWithSubsequentGamesparkFacebookAuth();
	}
	
	public void Callback_FacebookLogin(bool wasSuccessful) {
		Debug.Log("Was successful" + wasSuccessful);
	}
	#endregion

	/// <summary>
	/// Null data is ignored. ContentParent falls back to the window's own transform, so later id
	/// lookups search the whole window. Only the "guiElements" list is read from the data.
	/// </summary>
	public void SetGuiElementContent(Hashtable htData) {
		if(htData == null) {
			return;
		}
		if(ContentParent == null) {
			ContentParent = transform;
		}
		ArrayList listGuiElements = htData.ContainsKey("guiElements") ? (ArrayList) htData["guiElements"] : null;
		if(listGuiElements != null && ContentParent != null) {
			AddGuiElementsToParent(listGuiElements, ContentParent);
		}
	}
	
	public void SetSoundToPlayOnPoppedIn(string soundName) {
		soundPlayOnPoppedIn = soundName;
	}
	
	#region Instantiators
	/// <summary>
	/// Each instantiator clones a prefab loaded from Resources by path and returns one component
	/// from the clone. The caller is responsible for parenting and scaling it.
	/// </summary>
	public static tk2dTextMesh InstantiateTextMeshFont1() {
		GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/Misc/TextFont1"));
		tk2dTextMesh tm = go.GetComponent<tk2dTextMesh>();
		return tm;
	}

	public static tk2dTextMesh InstantiateTextMeshFont2() {
		GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/Misc/TextFont2"));
		tk2dTextMesh tm = go.GetComponent<tk2dTextMesh>();
		return tm;		
	}
	
	public static tk2dUIItem InstantiateButtonDefault() {
		GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/Misc/ButtonTextLarge"));
		tk2dUIItem ui = go.GetComponent<tk2dUIItem>();
		return ui;	
	}		
	
	public static tk2dUIItem InstantiateButtonMedium() {
		GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/Misc/ButtonTextMedium"));
		tk2dUIItem ui = go.GetComponent<tk2dUIItem>();
		return ui;		
	}
	
	public static tk2dUIItem InstantiateButtonSmall() {
		GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/Misc/ButtonTextSmall"));
		tk2dUIItem ui = go.GetComponent<tk2dUIItem>();
		return ui;		
	}
	
	public static tk2dUIItem InstantiateButtonRun() {
		GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/Misc/ButtonRun"));
		tk2dUIItem ui = go.GetComponent<tk2dUIItem>();
		return ui;		
	}	
	
	public static tk2dUIItem InstantiateButtonFacebookLogin() {
		GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/Misc/ButtonFacebookLogin"));
		tk2dUIItem ui = go.GetComponent<tk2dUIItem>();
		return ui;		
	}

	public static tk2dUITextInput InstantiateInputTextField() {
		GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/Misc/InputTextField"));
		tk2dUITextInput ti = go.GetComponent<tk2dUITextInput>();
		return ti;		
	}
	#endregion
	
	#region Parsing
	// adds the list of gui elements to the parent
	public void AddGuiElementsToParent(ArrayList listGui, Transform parent) {
		// The instance form always builds into this window and always starts image downloads.
		AddGuiElementsToParent(listGui, parent, this, true);
	}

	/// <summary>
	/// Entries without "type" are skipped, and unknown types are ignored. Prefix matching sends
	/// every type starting with "text" to AddTextToParent and every type starting with "button" to
	/// AddButtonToParent. Most branches call methods on window, so window must not be null. After
	/// the loop, a non-empty image queue starts the download chain if autoDownloadImages is true.
	/// </summary>
	public static void AddGuiElementsToParent(ArrayList listGui, Transform parent, Window window, bool autoDownloadImages = true) {
		if(listGui != null) {
			foreach(Hashtable htElement in listGui) {
				if(htElement.ContainsKey("type")) {
					string type = SWHelper.SafeStringCast(htElement["type"]);
					if(type.StartsWith("text")) {
						window.AddTextToParent(htElement, parent);
					} else if(type.StartsWith("button")) {
						AddButtonToParent(htElement, parent, window);
					} else if(type.Equals("textInput")) {
						AddTextInputFieldToParent(htElement, parent, window);
					} else if(type.Equals("image")) {
						// The queue is never cleared here, so a later call processes earlier
						// entries again, and LoadCustomImages replaces their sprites.
						window.listDownloadableImages.Add(htElement);
					} else if(type.Equals("timer")) {
						window.AddTimerToParent(htElement, parent);
					} else if(type.Equals("scroller")) {
						window.AddTextScrollerToParent(htElement, parent);
					} else if(type.Equals("reward")) {
						window.AddRewardElementToParent(htElement, parent);
					} else if(type.Equals("countryFlag")) {
						window.AddCountryFlagElementToParent(htElement, parent);
					}
				}
			}
			if(autoDownloadImages && window.listDownloadableImages.Count > 0) {
				window.StartCustomImageDownload();
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Resets the index to the first queued image and starts resolving URLs.
	/// </summary>
	public void StartCustomImageDownload() {
		curDownloadableIndex = 0;
		GetDownloadableUrls();
	}
	
	/// <summary>
	/// Position in listDownloadableImages. It is -1 when idle, and GetDownloadableUrls does nothing
	/// then.
	/// </summary>
	int curDownloadableIndex = -1;

	/// <summary>
	/// Resolves one URL per queued image, one after another. A cached copy gives a local path with
	/// isCached set to true; otherwise a server request gives a url with isCached set to false.
	/// Each step moves the index on and calls this method again, either directly or from the
	/// response callback. After the last entry the index goes back to -1 and LoadCustomImages
	/// starts.
	/// </summary>
	void GetDownloadableUrls() {
		if(listDownloadableImages != null && listDownloadableImages.Count > 0 && curDownloadableIndex >= 0) {
			Hashtable htImage = (Hashtable) listDownloadableImages[curDownloadableIndex];
			string shortCode = SWHelper.SafeStringCast(htImage["shortCode"]);
			string cachePath = ResourcesDownloadManager.GetCachePath(shortCode);
			if(cachePath != null) {
				// Each key is removed before it is added because Hashtable.Add throws on a key
				// that already exists.
				if(htImage.ContainsKey("isCached")) {
					htImage.Remove("isCached");
				}
				htImage.Add("isCached", true);
				if(htImage.ContainsKey("downloadUrl")) {
					htImage.Remove("downloadUrl");
				}
				htImage.Add("downloadUrl", cachePath);
				curDownloadableIndex++;
				if(curDownloadableIndex >= listDownloadableImages.Count) {
					curDownloadableIndex = -1;
					StartCoroutine(LoadCustomImages());
				} else {
					// Cached entries recurse straight away, so a run of cached images nests one
					// call deeper per image.
					GetDownloadableUrls();
				}   
			} else {
				GameSparksController gsc = GameSparksController.current;
				// Only the response callback moves the index on, so no other image is requested
				// until this reply arrives. A failed reply leaves downloadUrl unchanged, and the
				// chain still continues.
				gsc.SendAsyncGetDownloadableResponse(shortCode, (obj) => {
					Hashtable htResponse = GameSparksController.DictionaryToHashtable(obj);
					gsc.HandleCommonResponse(htResponse);
					if(htResponse != null && htResponse.ContainsKey("url")) {
						if(htImage.ContainsKey("downloadUrl")) {
							htImage.Remove("downloadUrl");
						}
						htImage.Add("downloadUrl", htResponse["url"]);
						if(htImage.ContainsKey("isCached")) {
							htImage.Remove("isCached");
						}
						htImage.Add("isCached", false);
					} else {
						Debug.LogWarning("Get Downloadable Response for " + shortCode + " failed!");
					}
					curDownloadableIndex++;
					if(curDownloadableIndex >= listDownloadableImages.Count) {
						curDownloadableIndex = -1;
						StartCoroutine(LoadCustomImages());
					} else {
						GetDownloadableUrls();
					}
				});
			}
		}
	}
	
	/// <summary>
	/// Downloads each resolved URL in queue order, waiting for each download to finish. Entries
	/// whose downloadUrl is null are skipped. Fresh downloads (isCached false) are stored in the
	/// cache under their shortCode. Each texture becomes a new sprite under ContentParent, and
	/// InitImage then applies the entry's layout.
	/// </summary>
	IEnumerator LoadCustomImages() {
		foreach(Hashtable htImage in listDownloadableImages) {
			string url = (string) htImage["downloadUrl"];
			if(url != null) {
				www = new WWW(url);
				yield return www;
				SWDebug.Log("URL:" + url);
				
				if(htImage.ContainsKey("isCached") && !(bool) htImage["isCached"]) {
					ResourcesDownloadManager.StoreImageInCache(www, SWHelper.SafeStringCast(htImage["shortCode"]));
				}
			
				Texture2D tex = www.texture;
				// The sprite is anchored at the texture's center; for example, a 256 by 128
				// texture is anchored at (128, 64).
				GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(tex, tk2dSpriteCollectionSize.Explicit(10,640), new Rect(0,0,tex.width, tex.height), new Vector2(tex.width*.5f, tex.height*.5f));
				go.transform.parent = ContentParent;
				go.transform.localScale = Vector3.one;
			
				// A sprite left over from an earlier run has its collection's GameObject destroyed
				// before the new sprite replaces it in the table.
				if(htImage.ContainsKey("tk2dSprite")) {
					tk2dSprite oldSprite = (tk2dSprite) htImage["tk2dSprite"];
					if(oldSprite != null && oldSprite.Collection != null) {
						Destroy(oldSprite.Collection.gameObject);
					}
					htImage.Remove("tk2dSprite");
				}
				
				tk2dSprite sprite = go.GetComponent<tk2dSprite>();
			
				htImage.Add("tk2dSprite", sprite);
				// The sprite is placed at z -0.1 before InitImage runs, so this depth holds unless
				// the entry's position gives its own z.
				go.transform.localPosition = new Vector3(0,0,-.1f);
				InitImage(htImage, sprite);
				
				// Disposed and cleared so OnDestroy does not dispose it a second time.
				www.Dispose();
				www = null;
			}
		}
	}
	
	/// <summary>
	/// Every key is optional. Missing scale parts keep the sprite's current values. Missing
	/// position x or y become 0, while z keeps its current value. Missing color channels become 1,
	/// so {r: 0.5} gives (0.5, 1, 1, 1). Rotation is in degrees around z.
	/// </summary>
	public static void InitImage(Hashtable htImage, tk2dSprite sprite) {
		if(htImage.ContainsKey("id")) {
			sprite.name = SWHelper.SafeStringCast(htImage["id"]);
		}
		if(htImage.ContainsKey("scale")) {
			float x = sprite.scale.x;
			float y = sprite.scale.y;
			
			Hashtable htScale = (Hashtable) htImage["scale"];
			if(htScale.ContainsKey("x")) {
				x = SWHelper.SafeFloatCast(htScale["x"]);
			}
			
			if(htScale.ContainsKey("y")) {
				y = SWHelper.SafeFloatCast(htScale["y"]);
			}
			sprite.scale = new Vector3(x,y,sprite.scale.z);
		}
		
		if(htImage.ContainsKey("position")) {
			float x = 0;
			float y = 0;
			float z = sprite.transform.localPosition.z;
			
			Hashtable htPosition = (Hashtable) htImage["position"];
			if(htPosition.ContainsKey("x")) {
				x = SWHelper.SafeFloatCast(htPosition["x"]);
			}
			
			if(htPosition.ContainsKey("y")) {
				y = SWHelper.SafeFloatCast(htPosition["y"]);
			}
			
			if(htPosition.ContainsKey("z")) {
				z = SWHelper.SafeFloatCast(htPosition["z"]);
			}
			sprite.transform.localPosition = new Vector3(x,y,z);
		}
		if(htImage.ContainsKey("color")) {
			float r = 1;
			float g = 1;
			float b = 1;
			float a = 1;
			
			Hashtable ht = (Hashtable) htImage["color"];
			if(ht.ContainsKey("r")) {
				r = SWHelper.SafeFloatCast(ht["r"]);
			}
			
			if(ht.ContainsKey("g")) {
				g = SWHelper.SafeFloatCast(ht["g"]);
			}
			
			if(ht.ContainsKey("b")) {
				b = SWHelper.SafeFloatCast(ht["b"]);
			}
			
			if(ht.ContainsKey("a")) {
				a = SWHelper.SafeFloatCast(ht["a"]);
			}
			sprite.color = new Color(r,g,b,a);
		}
		if(htImage.ContainsKey("rotation")) {
			sprite.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, SWHelper.SafeFloatCast(htImage["rotation"])));
		}
	}
	
	/// <summary>
	/// The timer's display is a first-font text mesh: InitText styles it, then InitTimer links the
	/// timer to it.
	/// </summary>
	private void AddTimerToParent(Hashtable htTimer, Transform parent) {
		tk2dTextMesh textCounter = InstantiateTextMeshFont1();
		textCounter.transform.parent = parent;
		textCounter.transform.localScale = Vector3.one;
		InitText(htTimer, textCounter);
		InitTimer(htTimer, textCounter);
	}
	
	/// <summary>
	/// A timer is registered only when "time" is present; an existing timer passed in is
	/// reconfigured and stays in listTimers once. The default format is "hhmm". A callback entry
	/// re-registers under the timer, replacing any older one.
	/// </summary>
	public void InitTimer(Hashtable htTimer, tk2dTextMesh tm, SWTimer timer = null) {
		if(timer == null) {
			timer = new SWTimer();
		}
		if(htTimer.ContainsKey("time")) {
			// Without a "time" entry nothing is registered, and the text mesh only shows what
			// InitText set.
			long time = SWHelper.SafeLongCast(htTimer["time"]);
			timer.GOTimerDisplay = tm.gameObject;
			timer.textCounter = tm;

			// When the timer finishes it reports to CustomCallback with itself as sender, which
			// matches the key used for its entry in htButtonCallbacks.
			timer.SetCallbackReceiverTimerFinished(gameObject, "CustomCallback", timer);
			if(!listTimers.Contains(timer)) {
				listTimers.Add(timer);
			}
			
			string format = "hhmm";
			if(htTimer.ContainsKey("format")) {
				format = SWHelper.SafeStringCast(htTimer["format"]);
			}
			// The format string, "hhmm" by default, is turned into the display format by
			// SWHelper.timeRepresentation.
			timer.SetTimer(time, SWHelper.timeRepresentation(format));
			
			if(htTimer.ContainsKey("callback")) {
				if(htButtonCallbacks.ContainsKey(timer)) {
					htButtonCallbacks.Remove(timer);
				}
				htButtonCallbacks.Add(timer, (Hashtable) htTimer["callback"]);
			}
		}
	}
	
	/// <summary>
	/// Creates a RewardElement prefab under the parent and passes its controller to
	/// InitRewardElement.
	/// </summary>
	private void AddRewardElementToParent(Hashtable htReward, Transform parent) {
		GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/Misc/RewardElement"));
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one;
		RewardElementController re = go.GetComponent<RewardElementController>();
		InitRewardElement(htReward, re);
	}
	
	/// <summary>
	/// Scale and position follow the same rules as InitImage but are applied to the transform. The
	/// "reward" table is passed to the controller as it is.
	/// </summary>
	private void InitRewardElement(Hashtable htRewardElement, RewardElementController rec) {
		if(htRewardElement.ContainsKey("scale")) {
			float x = rec.transform.localScale.x;
			float y = rec.transform.localScale.y;
			
			Hashtable htScale = (Hashtable) htRewardElement["scale"];
			if(htScale.ContainsKey("x")) {
				x = SWHelper.SafeFloatCast(htScale["x"]);
			}
			
			if(htScale.ContainsKey("y")) {
				y = SWHelper.SafeFloatCast(htScale["y"]);
			}
			rec.transform.localScale = new Vector3(x,y,rec.transform.localScale.z);
		}
		
		if(htRewardElement.ContainsKey("position")) {
			float x = 0;
			float y = 0;
			float z = rec.transform.localPosition.z;
			
			Hashtable htPosition = (Hashtable) htRewardElement["position"];
			if(htPosition.ContainsKey("x")) {
				x = SWHelper.SafeFloatCast(htPosition["x"]);
			}
			
			if(htPosition.ContainsKey("y")) {
				y = SWHelper.SafeFloatCast(htPosition["y"]);
			}
			
			if(htPosition.ContainsKey("z")) {
				z = SWHelper.SafeFloatCast(htPosition["z"]);
			}
			rec.transform.localPosition = new Vector3(x,y,z);
		}
		if(htRewardElement.ContainsKey("reward")) {
			rec.SetReward((Hashtable ) htRewardElement["reward"]);
		}
	}
	
	private void AddTextScrollerToParent(Hashtable htScroller, Transform parent) {
		GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/Misc/TextScroller"));
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one;
		ScrollTextController stc = go.GetComponent<ScrollTextController>();
		InitTextScroller(htScroller, stc);
	}
	
	/// <summary>
	/// Each key is optional, and rotation is in degrees around z. Text goes through placeholder
	/// exchange when a placeholder table is given, and through plain localization otherwise.
	/// isStartManually is always set, so popInFinished starts the scroller once the window has
	/// appeared.
	/// </summary>
	public void InitTextScroller(Hashtable htScroller, ScrollTextController stc) {
		if(htScroller.ContainsKey("id")) {
			stc.name = SWHelper.SafeStringCast(htScroller["id"]);
		}
		if(htScroller.ContainsKey("speed")) {
			stc.scrollSpeed = SWHelper.SafeFloatCast(htScroller["speed"]);
		}
		if(htScroller.ContainsKey("scale")) {
			float x = stc.textScroll.scale.x;
			float y = stc.textScroll.scale.y;
			
			Hashtable htScale = (Hashtable) htScroller["scale"];
			if(htScale.ContainsKey("x")) {
				x = SWHelper.SafeFloatCast(htScale["x"]);
			}
			
			if(htScale.ContainsKey("y")) {
				y = SWHelper.SafeFloatCast(htScale["y"]);
			}
			
			stc.textScroll.scale = new Vector3(x,y,stc.textScroll.scale.z);
		}
		
		if(htScroller.ContainsKey("position")) {
			float x = 0;
			float y = 0;
			float z = stc.transform.localPosition.z;
			
			Hashtable htPosition = (Hashtable) htScroller["position"];
			if(htPosition.ContainsKey("x")) {
				x = SWHelper.SafeFloatCast(htPosition["x"]);
			}
			
			if(htPosition.ContainsKey("y")) {
				y = SWHelper.SafeFloatCast(htPosition["y"]);
			}
			
			if(htPosition.ContainsKey("z")) {
				z = SWHelper.SafeFloatCast(htPosition["z"]);
			}
			stc.transform.localPosition = new Vector3(x,y,z);
		}
		
		if(htScroller.ContainsKey("rotation")) {
			stc.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, SWHelper.SafeFloatCast(htScroller["rotation"])));
		}
		
		if(htScroller.ContainsKey("viewLength")) {
			stc.SetViewLength(SWHelper.SafeFloatCast(htScroller["viewLength"]));
		}

		if(htScroller.ContainsKey("text")) {
			if(htScroller.ContainsKey("placeholder")) {
				Hashtable htPlaceholder = (Hashtable) htScroller["placeholder"];
				stc.SetText(SWHelper.GetLocalizedPlaceholderExchangedString(SWHelper.SafeStringCast(htScroller["text"]), htPlaceholder));
			} else {
				stc.SetText(SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htScroller["text"])));
			}
		}
		stc.isStartManually = true;
	}
	
	#region Country Flag
	/// <summary>
	/// Creates a CountryFlag prefab under the parent and passes the new GameObject to
	/// InitCountryFlagElement.
	/// </summary>
	private void AddCountryFlagElementToParent(Hashtable htReward, Transform parent) {
		GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/Misc/CountryFlag"));
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one;
		RewardElementController re = go.GetComponent<RewardElementController>();
		InitCountryFlagElement(htReward, go);
	}
	
	/// <summary>
	/// Scale and position are applied to the flag sprite's transform, with the same defaults as
	/// elsewhere. Country "xx" looks up "flag_xx", and the sprite changes only when
	/// GetSpriteIdByName returns a value above 0, so otherwise the prefab's sprite stays. showFrame
	/// false hides the frame; true or missing leaves it as it is.
	/// </summary>
	private void InitCountryFlagElement(Hashtable htCountryFlag, GameObject goFlag) {
		tk2dSprite tkcsFlag = goFlag.GetComponent<tk2dSprite>();
		tk2dSlicedSprite tkssFrame = goFlag.GetComponentInChildren<tk2dSlicedSprite>();
		if(htCountryFlag.ContainsKey("scale")) {
			float x = tkcsFlag.transform.localScale.x;
			float y = tkcsFlag.transform.localScale.y;
			
			Hashtable htScale = (Hashtable) htCountryFlag["scale"];
			if(htScale.ContainsKey("x")) {
				x = SWHelper.SafeFloatCast(htScale["x"]);
			}
			
			if(htScale.ContainsKey("y")) {
				y = SWHelper.SafeFloatCast(htScale["y"]);
			}
			tkcsFlag.transform.localScale = new Vector3(x,y,tkcsFlag.transform.localScale.z);
		}
		
		if(htCountryFlag.ContainsKey("position")) {
			float x = 0;
			float y = 0;
			float z = tkcsFlag.transform.localPosition.z;
			
			Hashtable htPosition = (Hashtable) htCountryFlag["position"];
			if(htPosition.ContainsKey("x")) {
				x = SWHelper.SafeFloatCast(htPosition["x"]);
			}
			
			if(htPosition.ContainsKey("y")) {
				y = SWHelper.SafeFloatCast(htPosition["y"]);
			}
			
			if(htPosition.ContainsKey("z")) {
				z = SWHelper.SafeFloatCast(htPosition["z"]);
			}
			tkcsFlag.transform.localPosition = new Vector3(x,y,z);
		}
		if(htCountryFlag.ContainsKey("country")) {
			string flagName = "flag_"+SWHelper.SafeStringCast(htCountryFlag["country"]);
			if(tkcsFlag.GetSpriteIdByName(flagName) > 0) {
				tkcsFlag.SetSprite(flagName);
			}
		}
		if(htCountryFlag.ContainsKey("showFrame")) {
			if(!(bool) htCountryFlag["showFrame"]) {
				tkssFrame.gameObject.SetActive(false);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// A type ending in "2", such as "text2", uses the second font prefab. Every other text type
	/// uses the first.
	/// </summary>
	private void AddTextToParent(Hashtable htText, Transform parent) {
		string type = SWHelper.SafeStringCast(htText["type"]);
		tk2dTextMesh cmText = null;
		if(type != null && type.EndsWith("2")) {
			cmText = InstantiateTextMeshFont2();
		} else {
			cmText = InstantiateTextMeshFont1();
		}
		cmText.transform.parent = parent;
		cmText.transform.localScale = Vector3.one;
		InitText(htText, cmText);
	}
	
	/// <summary>
	/// Every key is optional. Text goes through placeholder exchange when a placeholder table is
	/// present. Missing scale parts keep their current values; missing position x or y become 0
	/// while z stays. The anchor is set before the position. wordWrap is read as an integer width.
	/// </summary>
	public static void InitText(Hashtable htText, tk2dTextMesh tm) {
		if(htText.ContainsKey("id")) {
			tm.name = SWHelper.SafeStringCast(htText["id"]);
		}
		if(htText.ContainsKey("text")) {
			if(htText.ContainsKey("placeholder")) {
				Hashtable htPlaceholder = (Hashtable) htText["placeholder"];
				tm.text = SWHelper.GetLocalizedPlaceholderExchangedString(SWHelper.SafeStringCast(htText["text"]), htPlaceholder);
			} else {
				tm.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htText["text"]));
			}
		}
		if(htText.ContainsKey("scale")) {
			float x = tm.scale.x;
			float y = tm.scale.y;
			
			Hashtable htScale = (Hashtable) htText["scale"];
			if(htScale.ContainsKey("x")) {
				x = SWHelper.SafeFloatCast(htScale["x"]);
			}
			
			if(htScale.ContainsKey("y")) {
				y = SWHelper.SafeFloatCast(htScale["y"]);
			}
			
			tm.scale = new Vector3(x,y,tm.scale.z);
		}
		
		if(htText.ContainsKey("anchor")) {
			SWHelper.SetTextByAnchor(tm, SWHelper.SafeStringCast(htText["anchor"]));
		} 
		
		if(htText.ContainsKey("position")) {
			float x = 0;
			float y = 0;
			float z = tm.transform.localPosition.z;
			
			Hashtable htPosition = (Hashtable) htText["position"];
			if(htPosition.ContainsKey("x")) {
				x = SWHelper.SafeFloatCast(htPosition["x"]);
			}
			
			if(htPosition.ContainsKey("y")) {
				y = SWHelper.SafeFloatCast(htPosition["y"]);
			}
			
			if(htPosition.ContainsKey("z")) {
				z = SWHelper.SafeFloatCast(htPosition["z"]);
			}
			tm.transform.localPosition = new Vector3(x,y,z);
		}
		
		if(htText.ContainsKey("rotation")) {
			tm.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, SWHelper.SafeFloatCast(htText["rotation"])));
		}
		
		if(htText.ContainsKey("wordWrap")) {
			int wordWrapWidth = SWHelper.SafeIntCast(htText["wordWrap"]);
			tm.wordWrapWidth = wordWrapWidth;
		}
		
		if(htText.ContainsKey("lineSpacing")) {
			System.Single value = SWHelper.SafeFloatCast(htText["lineSpacing"]);
			tm.LineSpacing = value;
		}
	}
	
	private void AddButtonToParent(Hashtable htButton, Transform parent) {
		AddButtonToParent(htButton, parent, this);
	}
	
	/// <summary>
	/// Picks the prefab by exact type, and any other button type falls back to the large default
	/// button. With a window, clicks are sent as a message to the window's CustomCallback. Without
	/// one, the button gets no click routing and no callback entry. The result of InitButton is
	/// returned because its color step can replace the button.
	/// </summary>
	public static tk2dUIItem AddButtonToParent(Hashtable htButton, Transform parent, Window window = null) {
		string type = SWHelper.SafeStringCast(htButton["type"]);
		tk2dUIItem uiBut = null;
		if(type.Equals("buttonMedium")) {
			uiBut = InstantiateButtonMedium();
		} else if(type.Equals("buttonSmall")) {
			uiBut = InstantiateButtonSmall();
		} else if(type.Equals("buttonRun")) {
			uiBut = InstantiateButtonRun();
		} else if(type.Equals("buttonFacebook")) {
			uiBut = InstantiateButtonFacebookLogin();
		} else {
			uiBut = InstantiateButtonDefault();
		}
		uiBut.transform.parent = parent;
		uiBut.transform.localScale = Vector3.one;
		if(window != null) {
			uiBut.sendMessageTarget = window.gameObject;
			uiBut.SendMessageOnClickMethodName = "CustomCallback";
		}
		//add new if else statements below order sensitive:
		return InitButton(htButton, uiBut, window);
	}
	
	/// <summary>
	/// Missing position fields keep the current x and y, but z defaults to -1, which places the
	/// button in front of the content. Dimension values of 0 keep the current size. The "color"
	/// value goes through SetButtonType, which can swap in a new button; the rest of this method
	/// then configures the replacement, which is returned.
	/// </summary>
	public static tk2dUIItem InitButton(Hashtable htButton, tk2dUIItem uiBut, Window window) {
		if(htButton.ContainsKey("position")) {
			Vector3 position = uiBut.transform.localPosition;
			position.z = -1;
			Hashtable htPosition = (Hashtable) htButton["position"];
			if(htPosition.ContainsKey("x")) {
				position.x = SWHelper.SafeFloatCast(htPosition["x"]);
			}
			
			if(htPosition.ContainsKey("y")) {
				position.y = SWHelper.SafeFloatCast(htPosition["y"]);
			}
			
			if(htPosition.ContainsKey("z")) {
				position.z = SWHelper.SafeFloatCast(htPosition["z"]);
			}
			uiBut.transform.localPosition = position;
		}
		
		if(htButton.ContainsKey("dimensions")) {
			float x = 0;
			float y = 0;
			Hashtable htDimension = (Hashtable) htButton["dimensions"];
			if(htDimension.ContainsKey("x")) {
				x = SWHelper.SafeFloatCast(htDimension["x"]);
			}
			
			if(htDimension.ContainsKey("y")) {
				y = SWHelper.SafeFloatCast(htDimension["y"]);
			}
			SetButtonDimensions(uiBut, x, y);
		}
		
		// Text settings are applied before the color step, so they go to the button passed in, not
		// to any replacement that SetButtonType creates.
		tk2dTextMesh cmButtonText = uiBut.GetComponentInChildren<tk2dTextMesh>();
		if(htButton.ContainsKey("title") && cmButtonText != null) {
			cmButtonText.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htButton["title"]));
		}
		
		if(cmButtonText != null && htButton.ContainsKey("textScale")) {
			float x = cmButtonText.scale.x;
			float y = cmButtonText.scale.y;
			
			Hashtable htScale = (Hashtable) htButton["textScale"];
			if(htScale.ContainsKey("x")) {
				x = SWHelper.SafeFloatCast(htScale["x"]);
			}
			
			if(htScale.ContainsKey("y")) {
				y = SWHelper.SafeFloatCast(htScale["y"]);
			}
			
			cmButtonText.scale = new Vector3(x,y,cmButtonText.scale.z);
		}
		
		if(cmButtonText != null && htButton.ContainsKey("wordWrap")) {
			int wordWrapWidth = SWHelper.SafeIntCast(htButton["wordWrap"]);
			cmButtonText.wordWrapWidth = wordWrapWidth;
		}
		
		if(cmButtonText != null && htButton.ContainsKey("lineSpacing")) {
			System.Single value = SWHelper.SafeFloatCast(htButton["lineSpacing"]);
			cmButtonText.LineSpacing = value;
		}
		
		if(htButton.ContainsKey("color")) {
			uiBut = SetButtonType(uiBut, SWHelper.SafeStringCast(htButton["color"]));
		}
		
		// locked true disables the tk2dUIItem component and false enables it again; if the key is
		// missing, nothing changes.
		if(htButton.ContainsKey("locked")) {
			if((bool) htButton["locked"]) {
				uiBut.enabled = false;
			} else {
				uiBut.enabled = true;
			}
		}

		// do this before the callback, so we can handle the id for close/back button
		if(htButton.ContainsKey("id")) {
			uiBut.name = SWHelper.SafeStringCast(htButton["id"]);
		}
		
		// Any existing entry for this button is replaced, so UpdateButtons can give an existing
		// button a new callback.
		if(window != null && htButton.ContainsKey("callback")) {
			if(window.htButtonCallbacks.ContainsKey(uiBut)) {
				window.htButtonCallbacks.Remove(uiBut);
			}
			window.htButtonCallbacks.Add(uiBut, (Hashtable) htButton["callback"]);
		}
		
		// hide true deactivates the button and false activates it; if the key is missing, nothing
		// changes.
		if(htButton.ContainsKey("hide")) {
			if((bool)htButton["hide"]) {
				uiBut.gameObject.SetActive(false);
			} else {
				uiBut.gameObject.SetActive(true);
			}
		}
		
		// Only "sineScale" is recognized; other animation names do nothing.
		if(htButton.ContainsKey("animate")) {
			string animation = SWHelper.SafeStringCast(htButton["animate"]);
			if(animation.Equals("sineScale")) {
				SWHelper.TweenScaleHighlight(uiBut.transform);
			}
		}
		return uiBut;
	}
	
	/// <summary>
	/// Position z defaults to -1, the same as for buttons. isPassword can only turn password mode
	/// on. textScale is copied to the cursor mesh so the cursor matches the label. dimensions
	/// resizes both the selected and unselected backgrounds to the same size, with missing parts
	/// taken from the unselected one, and then refits the collider.
	/// </summary>
	public static void AddTextInputFieldToParent(Hashtable htTextInput, Transform parent, Window window) {
		tk2dUITextInput tti = InstantiateInputTextField();
		tti.transform.parent = parent;
		tti.transform.localScale = Vector3.one;
		if(htTextInput.ContainsKey("id")) {
			tti.name = SWHelper.SafeStringCast(htTextInput["id"]);
		}
		if(htTextInput.ContainsKey("emptyText")) {
			tti.emptyDisplayText = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htTextInput["emptyText"]));
		}
		if(htTextInput.ContainsKey("fieldLength")) {
			tti.fieldLength = SWHelper.SafeFloatCast(htTextInput["fieldLength"]);
		}
		if(htTextInput.ContainsKey("maxCharacters")) {
			tti.maxCharacterLength = SWHelper.SafeIntCast(htTextInput["maxCharacters"]);
		}
		if(htTextInput.ContainsKey("isPassword")) {
			if((bool) htTextInput["isPassword"]) {
				tti.isPasswordField = true;
			}
		}
		
		if(htTextInput.ContainsKey("textScale")) {
			tk2dTextMesh txtText = tti.inputLabel;
			float x = txtText.scale.x;
			float y = txtText.scale.y;
			Hashtable htScale = (Hashtable) htTextInput["textScale"];
			if(htScale.ContainsKey("x")) {
				x = SWHelper.SafeFloatCast(htScale["x"]);
			}
			if(htScale.ContainsKey("y")) {
				y = SWHelper.SafeFloatCast(htScale["y"]);
			}
			txtText.scale = new Vector3(x,y,txtText.scale.z);
			tk2dTextMesh cursor = tti.cursor.GetComponent<tk2dTextMesh>();
			cursor.scale = txtText.scale;
		}
		
		if(htTextInput.ContainsKey("position")) {
			Vector3 position = tti.transform.localPosition;
			position.z = -1;
			Hashtable htPosition = (Hashtable) htTextInput["position"];
			if(htPosition.ContainsKey("x")) {
				position.x = SWHelper.SafeFloatCast(htPosition["x"]);
			}
			if(htPosition.ContainsKey("y")) {
				position.y = SWHelper.SafeFloatCast(htPosition["y"]);
			}
			if(htPosition.ContainsKey("z")) {
				position.z = SWHelper.SafeFloatCast(htPosition["z"]);
			}
			tti.transform.localPosition = position;
		}
		
		if(htTextInput.ContainsKey("dimensions")) {
			tk2dSlicedSprite selected = tti.selectedStateGO.GetComponent<tk2dSlicedSprite>();
			tk2dSlicedSprite unselected = tti.unSelectedStateGO.GetComponent<tk2dSlicedSprite>();
			float x = unselected.dimensions.x;
			float y = unselected.dimensions.y;
			Hashtable htDimension = (Hashtable) htTextInput["dimensions"];
			if(htDimension.ContainsKey("x")) {
				x = SWHelper.SafeFloatCast(htDimension["x"]);
			}
			
			if(htDimension.ContainsKey("y")) {
				y = SWHelper.SafeFloatCast(htDimension["y"]);
			}
			
			selected.dimensions = new Vector2(x,y);
			unselected.dimensions = new Vector2(x,y);
			
			tk2dUIItem uiButton = tti.GetComponent<tk2dUIItem>();
			SWHelper.FixColliderBounds(uiButton);
		}
	}
	
	/// <summary>
	/// A sender without an entry does nothing, because the Hashtable indexer returns null for a
	/// missing key. An "action" entry runs a local game action with its actionData. Otherwise the
	/// "params" table has its $-variables filled in, the progress indicator appears, and the
	/// "scEvent" is sent. The reply is checked for errors, and its scriptData can update elements
	/// by id, set active events, and run a follow-up action.
	/// </summary>
	void CustomCallback(object sender) {
		Hashtable htCallback = (Hashtable) htButtonCallbacks[sender];
		if(htCallback != null) {
			if(htCallback.ContainsKey("action")) {
				Hashtable actionData = (Hashtable) htCallback["actionData"];
				WindowManager.ProcessGameAction(WindowManager.GetGameAction(SWHelper.SafeStringCast(htCallback["action"])), actionData);
			} else {
				string eventname = SWHelper.SafeStringCast(htCallback["scEvent"]);
				Hashtable parameter = (Hashtable) htCallback["params"];
				// do additional processing here before firing off the callback, such as processing a variable within that callback and setting it as a parameter
				if(parameter != null) {
					// The params table is changed in place before it is sent.
					PrepareCallbackData(parameter);
				}
				if(eventname != null) {
					GameSparksController gsc = GameSparksController.current;
					windowManager.ShowProgressIndicator();
					gsc.StartEventTimer(eventname);
					gsc.SendAsyncEventRequest(eventname, parameter, (obj) => {
						gsc.StopTimer();
						Hashtable ht = GameSparksController.DictionaryToHashtable(obj);
						gsc.HandleCommonResponse(ht);
						windowManager.HideProgressIndicator();
						// A false result from HandleErrorWindow ends processing, so the scriptData
						// updates, account data update and message handling are all skipped.
						if(!windowManager.HandleErrorWindow(ht)) {
							//error occured so return
							return;
						}
						
						Hashtable htScriptData = (Hashtable) ht["scriptData"];
						if(htScriptData != null) {
							ArrayList listActiveEvents = (ArrayList) htScriptData["activeEvents"];
							if(listActiveEvents !=null && listActiveEvents.Count > 0) {
								SWGM.shared.SetActiveEvents(listActiveEvents);
							}
							
							if(htScriptData.ContainsKey("updateButtons")) {
								ArrayList listUpdateButtons = (ArrayList) htScriptData["updateButtons"];
								UpdateButtons(listUpdateButtons);
							}
							
							if(htScriptData.ContainsKey("updateTexts")) {
								ArrayList listUpdateTexts = (ArrayList) htScriptData["updateTexts"];
								UpdateTexts(listUpdateTexts);
							}
							
							if(htScriptData.ContainsKey("updateImages")) {
								ArrayList listUpdateImages = (ArrayList) htScriptData["updateImages"];
								UpdateImages(listUpdateImages);
							}
							
							if(htScriptData.ContainsKey("updateTimers")) {
								ArrayList listUpdateTimers = (ArrayList) htScriptData["updateTimers"];
								UpdateTimers(listUpdateTimers);
							}
				
							if(htScriptData.ContainsKey("onProcessAction")) {
								// The follow-up action works on the element that triggered this
								// callback.
								ProcessOnButtonPressedAction((tk2dUIItem) sender, SWHelper.SafeStringCast(htScriptData["onProcessAction"]), (Hashtable) htScriptData["onProcessActionData"]);
							}
						}
						// Runs for every successful reply, whether or not it carried scriptData.
						SWUserData.shared.UpdateAccountData(ht);
						windowManager.HandleSWMessagesWindow(ht);
					}, false);
				} else {
					Debug.Log("eventName is null! aborting...");
				}
			}
		}
	}
	
	/// <summary>
	/// Iterates over a copy of listTimers; InitTimer reconfigures each matching timer in place.
	/// Timers are matched by the display object name.
	/// </summary>
	private void UpdateTimers(ArrayList listTimers) {
		if(_listTimers != null) {
			ArrayList tempList = new ArrayList(_listTimers);
			foreach(SWTimer timer in tempList) {
				// Here listTimers is the update list from the server, not the property; the
				// window's own timers come from the copy of _listTimers.
				foreach(Hashtable htTimer in listTimers) {
					string id = SWHelper.SafeStringCast(htTimer["id"]);
					if(id != null && timer.GOTimerDisplay.name.Equals(id)) {
						InitText(htTimer, timer.textCounter);
						InitTimer(htTimer, timer.textCounter, timer);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Every child button whose name equals an update's id is reconfigured through InitButton, so
	/// buttons with the same name are all updated. An update without an id matches nothing.
	/// </summary>
	private void UpdateButtons(ArrayList listButtons) {
		if(ContentParent != null) {
			tk2dUIItem[] listChildren = ContentParent.GetComponentsInChildren<tk2dUIItem>();
			foreach(Hashtable htButton in listButtons) {
				foreach(tk2dUIItem childButton in listChildren) {
					string id = SWHelper.SafeStringCast(htButton["id"]);
					if(id != null && childButton.name.Equals(id)) {
						InitButton(htButton, childButton, this);
					}
				}
			}
		} else {
			Debug.LogError("ContentParent is null!");
		}
	}
	
	/// <summary>
	/// Same id matching as UpdateButtons, applied to text meshes through InitText. If ContentParent
	/// is null, nothing happens.
	/// </summary>
	private void UpdateTexts(ArrayList listTexts) {
		if(ContentParent != null) {
			tk2dTextMesh[] listChildren = ContentParent.GetComponentsInChildren<tk2dTextMesh>();
			foreach(Hashtable htText in listTexts) {
				foreach(tk2dTextMesh childText in listChildren) {
					string id = SWHelper.SafeStringCast(htText["id"]);
					if(id != null && childText.name.Equals(id)) {
						InitText(htText, childText);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Same id matching, applied to sprites through InitImage, so a downloaded image that got its
	/// id from InitImage can be updated later.
	/// </summary>
	private void UpdateImages(ArrayList listImages) {
		if(ContentParent != null) {
			tk2dSprite[] listChildren = ContentParent.GetComponentsInChildren<tk2dSprite>();
			foreach(Hashtable htImage in listImages) {
				foreach(tk2dSprite childImage in listChildren) {
					string id = SWHelper.SafeStringCast(htImage["id"]);
					if(id != null && childImage.name.Equals(id)) {
						InitImage(htImage, childImage);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the first input field whose name equals id, or null if there is none or
	/// ContentParent is not set.
	/// </summary>
	private tk2dUITextInput GetTextInputWithId(string id) {
		if(ContentParent!= null) {
			tk2dUITextInput[] listChildren = ContentParent.GetComponentsInChildren<tk2dUITextInput>();
			foreach(tk2dUITextInput childText in listChildren) {
				if(childText.name.Equals(id)) {
					return childText;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// "lockButton" disables the button, "hideButton" deactivates it, and "closeWindow" pops this
	/// window out. Any other string is converted to a game action and processed with htData.
	/// </summary>
	private void ProcessOnButtonPressedAction(tk2dUIItem button, string action, Hashtable htData) {
		if(action.Equals("lockButton")) {
			button.enabled = false;
		} else if(action.Equals("hideButton")) {
			button.gameObject.SetActive(false);
		} else if(action.Equals("closeWindow")) {
			popOut();
		} else {
			WindowManager.ProcessGameAction(WindowManager.GetGameAction(action), htData);
		}
	}
	
	/// <summary>
	/// A key starting with "$" holds a variable table with id and name. For keys starting with
	/// "$textInput", the text of the input field with that id is collected under name. For example,
	/// {"$textInput1": {id: "nick", name: "nickname"}} with field "nick" holding "abc" collects
	/// nickname = "abc". Nested tables are handled recursively, in place.
	/// </summary>
	public void PrepareCallbackData(Hashtable data) {
		Hashtable tmpData = new Hashtable();
		foreach(string key in data.Keys) {
			if(key.StartsWith("$")) {
				Hashtable htVariable = (Hashtable) data[key];
				string id = SWHelper.SafeStringCast(htVariable["id"]);
				string name = SWHelper.SafeStringCast(htVariable["name"]);
				if(key.StartsWith("$textInput")) {
					tk2dUITextInput textInput = GetTextInputWithId(id);
					if(textInput != null) {
						tmpData.Add(name, textInput.Text);
					}
					else {
						Debug.Log("No $textInput with id \"" + id + "\" found!");
					}
				}
			} else if(data[key].GetType() == typeof(Hashtable)) {
				PrepareCallbackData((Hashtable) data[key]);
			}
		}
		
		// Collected values are merged only after the loop, because adding to a Hashtable while its
		// Keys are being enumerated throws.
		SWHelper.MergeHashtables(data, tmpData);
	}
	
	/// <summary>
	/// Actions not listed leave processActionOnPopOut as it was.
	/// </summary>
	public void SetGameActionProcessing(GameAction action) {
		switch(action) {
		case GameAction.openFriendInvite:
		case GameAction.openMountsWindow:
		case GameAction.openCharacterWindow:
		case GameAction.openPetsWindow:
		case GameAction.openLevelUpOverview:
		case GameAction.openInbox:
		case GameAction.summonFreeNormalPet:
			processActionOnPopOut = true;
			break;
		}
	}
	
	/// <summary>
	/// For each entry, a shortCode is loaded only from the cache. A link uses the cache under its
	/// key when there is one, and the link itself otherwise. Entries that resolve to no URL are
	/// skipped. Fresh downloads are stored in the cache under key. The new sprite takes the
	/// placeholder's parent, the placeholder is hidden, the entry's tk2dSprite now points to the
	/// new sprite, and spriteSet is marked so teardown knows this window created that collection.
	/// </summary>
	protected IEnumerator LoadProfilePictures() {
		foreach(Hashtable htImage in listProfilePics) {
			string shortCode = SWHelper.SafeStringCast(htImage["shortCode"]);
			
			Hashtable htResponse = null;
			bool isCached = false;
			string key = null;
			if(shortCode != null) {
				key = shortCode;
				string cachePath = ResourcesDownloadManager.GetCachePath(shortCode);
				if(cachePath != null) {
					isCached = true;
					htResponse = new Hashtable();
					htResponse.Add("url", cachePath);
				} else {
					Debug.LogError("not implemented!");
				}
			} else if(htImage.ContainsKey("link")) {
				string link = SWHelper.SafeStringCast(htImage["link"]);
				if(htImage.ContainsKey("key")) {
					key = SWHelper.SafeStringCast(htImage["key"]);
				}
				string cachePath = key != null ? ResourcesDownloadManager.GetCachePath(key) : null;
				if(cachePath != null) {
					isCached = true;
					htResponse = new Hashtable();
					htResponse.Add("url", cachePath);
					
				} else {
					htResponse = new Hashtable();
					htResponse.Add("url", link);
				}
			}
			
			if(htResponse == null) {
				continue;
			}
		
			string url = (string) htResponse["url"];
			
			if(url != null) {
				wwwProfile = new WWW(url);
				yield return wwwProfile;
				
				if(!isCached) {
					ResourcesDownloadManager.StoreImageInCache(wwwProfile, key);
				}
				
				Texture2D tex = wwwProfile.texture;
				GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(tex, tk2dSpriteCollectionSize.Explicit(10,640), new Rect(0,0,tex.width, tex.height), new Vector2(tex.width*.5f, tex.height*.5f));
				
				tk2dSprite defaultPortrait = null;
				
				if(htImage.ContainsKey("tk2dSprite")) {
					defaultPortrait = (tk2dSprite) htImage["tk2dSprite"];
					htImage.Remove("tk2dSprite");
				}
				if(defaultPortrait == null) {
					Debug.LogError("Default Portrait shouldn't be null!");
				} else {
					go.transform.parent = defaultPortrait.transform.parent;
					go.transform.localScale = Vector3.one;
					defaultPortrait.gameObject.SetActive(false);
				}
				
				tk2dSprite sprite = go.GetComponent<tk2dSprite>();
				
				htImage.Add("tk2dSprite", sprite);
				if(!htImage.ContainsKey("spriteSet")) {
					htImage.Add("spriteSet",true);
				}
				// Set after parenting, so the picture sits at the placeholder parent's origin,
				// slightly in front at z -0.1.
				go.transform.localPosition = new Vector3(0,0,-.1f);
				
				wwwProfile.Dispose();
				wwwProfile = null;
			}
		}	
	}

	/// <summary>
	/// StopAllCoroutines also stops this window's image downloads and its delayed pop-in and
	/// disable coroutines, not only the profile loading. Collections made for profile pictures are
	/// destroyed immediately and the list is cleared, so a new load starts from an empty list.
	/// </summary>
	protected void AbortProfileLoading() {
		StopAllCoroutines();
		if(wwwProfile != null) {
			wwwProfile.Dispose();
			wwwProfile = null;
		}
		if(listProfilePics != null && listProfilePics.Count > 0) {
			foreach(Hashtable htImage in listProfilePics) {
				if(htImage.ContainsKey("tk2dSprite") && htImage.ContainsKey("spriteSet")) {
					tk2dSprite sprite = (tk2dSprite) htImage["tk2dSprite"];
					if(sprite != null && sprite.Collection != null) {
						DestroyImmediate(sprite.Collection.gameObject);
					}
				}
			}
			listProfilePics.Clear();
		}
	}
	
	#region Callback Actions
	/// <summary>
	/// Requests player details for userId. When a successful reply contains playerData, it builds a
	/// friend details window, passes whether userId is the current user's own id, and inserts it as
	/// a child window at that window's local position.
	/// </summary>
	public static void OpenUserDetailsWindow(string userId) {
		GameSparksController gsc = GameSparksController.current;
		WindowManager wm = WindowManager.current;
		
		wm.ShowProgressIndicator();
		gsc.SendAsyncEventRequest("EVT_GETPLAYERDETAILS", new Hashtable{{"userId", userId}}, (obj) => {
			Hashtable ht = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(ht);
			if(!wm.HandleErrorWindow(ht)) {
				//error occured so return
				return;
			}
			
			wm.HideProgressIndicator();
			
			Hashtable htScriptData = (Hashtable) ht["scriptData"];
			if(htScriptData != null && htScriptData.ContainsKey("playerData")) {
				Hashtable htPlayerData = (Hashtable) htScriptData["playerData"];
				if(htPlayerData != null) {
					WindowFriendDetails wfd = wm.CreateFriendDetailsWindow();
					wfd.InitWithUserData(htPlayerData, userId.Equals(SWUserData.shared.userId));
					wm.InsertWindowAsChild(wfd, WindowPosition.UseWindowLocalPosition);
				} else {
					Debug.LogError("GetPlayerDetails: playerData is null!");
				}
			}
			
		}, false);
	}
	#endregion
	
	public virtual string GetWindowType() {
		return "Window";
	}
    
	/// <summary>
	/// Stops coroutines and kills tweens on the window and on every child UI item, then disposes
	/// any downloads still running. It destroys the sprite collections this window created: profile
	/// pictures only when spriteSet is true and their collection object is still active, and
	/// downloaded images whenever their entry has a sprite with a collection.
	/// Resources.UnloadUnusedAssets runs last, when enabled.
	/// </summary>
	public virtual void OnDestroy() {
		StopAllCoroutines();
        
		tk2dUIItem[] items = transform.GetComponentsInChildren<tk2dUIItem>();
		if(items != null && items.Length > 0)
		{
			foreach(tk2dUIItem it in items)
			{
				Go.killAllTweensWithTarget(it.transform);
			}
		}
		Go.killAllTweensWithTarget(transform);
        
        
		if(wwwProfile != null) {
			wwwProfile.Dispose();
			wwwProfile = null;
		}
		
		if(listProfilePics != null && listProfilePics.Count > 0) {
			foreach(Hashtable htImage in listProfilePics) {
				if(htImage.ContainsKey("spriteSet") && (bool) htImage["spriteSet"] && htImage.ContainsKey("tk2dSprite")) {
					tk2dSprite sprite = (tk2dSprite) htImage["tk2dSprite"];
					
					if(sprite != null && sprite.Collection != null && sprite.Collection.gameObject != null && sprite.Collection.gameObject.activeSelf) {
						Destroy(sprite.Collection.gameObject);
					}
				}
			}
		}
		if(www != null) {
			www.Dispose();
			www = null;
		}
		if(_listImages != null && _listImages.Count > 0) {
			foreach(Hashtable htshortCode in listDownloadableImages) {
				if(htshortCode.ContainsKey("tk2dSprite")) {
					tk2dSprite sprite = (tk2dSprite) htshortCode["tk2dSprite"];
					if(sprite != null && sprite.Collection != null) {
						Destroy(sprite.Collection.gameObject);
					}
				}
			}
		}
		
		if(unloadUnusedResourcesOnDestroy) {
			Resources.UnloadUnusedAssets();
		}
	}
}
