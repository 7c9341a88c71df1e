/*
 * Runs the game's modal window stack from one persistent WindowManager object. Window prefabs are
 * instantiated as its children and given a local z 5 units in front of the current window. They
 * are linked into two chains: nextWindow/prevWindow queues windows behind the front one, and
 * parentWindow/childWindow nests a locked window under the one opened from it. WindowPoppedOut
 * walks these links when a window closes, and unlocks input and hides the dark background when
 * none remain. Server replies pass through HandleErrorWindow, which turns error payloads into
 * alerts, and HandleSWMessagesWindow, which turns server message descriptors into reward, alert
 * and confirm windows. High-score messages are buffered and later shown as boast windows.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using GameSparks.Api;


public partial class WindowManager : MonoBehaviour {
	
	/// <summary>
	/// Optional progress indicator object toggled by ShowProgressIndicator and
	/// HideProgressIndicator; each of them checks it for null first, so leaving it unassigned turns
	/// the indicator into a no-op.
	/// </summary>
	public GameObject goCustomProgressIndicator;
	
	/// <summary>
	/// Prefabs assigned in the inspector; each Create*Window method instantiates exactly one of
	/// these, so a missing assignment fails only when that window is requested.
	/// </summary>
	public GameObject prefabGOAlertWindow;
	public GameObject prefabGOAlertWindowBig;
	public GameObject prefabGOLoginWindow;
	public GameObject prefabGOPetsDetailsWindow;
	public GameObject prefabGOResultsWindow;
	public GameObject prefabGOSummonWindow;
	public GameObject prefabGOLevelUpWindow;
	public GameObject prefabGOFusionWindow;
	public GameObject prefabGOInboxWindow;
	public GameObject prefabGORewardWindow;
	public GameObject prefabGORewardWindow2;
	public GameObject prefabGOLeaderboardResultsWindow;
	public GameObject prefabGOFriendpointsWindow;
	public GameObject prefabGONewRankWindow;
	public GameObject prefabGOBoastScoreWindow;
	public GameObject prefabGOTutorialWindow;
	public GameObject prefabGODailyMissionWindow;
	public GameObject prefabGOOptionsWindow;
	public GameObject prefabGOShopWindow;
	public GameObject prefabGOConfirmWindow;
	public GameObject prefabGOThankYouWindow;
	public GameObject prefabGOCalendarWindow;
	public GameObject prefabGOInputTextWindow;
	public GameObject prefabGOActiveEventsWindow;
	public GameObject prefabGOInviteFacebookFriendsWindow;
	public GameObject prefabGOFriendDetailsWindow;
	public GameObject prefabGOConfirmWindowBig;
	public GameObject prefabGOPauseWindow;
	public GameObject prefabGOLiveStockWindow;
	public GameObject prefabGOLevelUpOverviewWindow;
	public GameObject prefabGOMissionsWindow;
	public GameObject prefabGOActiveMissionsWindow;
	public GameObject prefabGONewHighscoreWindow;
	public GameObject prefabGOSendGiftBoxsWindow;
	public GameObject prefabGOAskForHeartsWindow;
	public GameObject prefabGOFacebookLoginWindow;
	public GameObject prefabGOWatchRewardedVideoWindow;
	public GameObject prefabGODailyLeagueFinishedContestWindow;
	public GameObject prefabGOLeaderboardsWindow;
	public GameObject prefabGOCountrySelectorWindow;
	
	/// <summary>
	/// Input blocker. Awake sizes its BoxCollider to the full screen, and LockView/UnlockView
	/// switch it on while at least one window is active, so touches cannot reach the scene behind
	/// the windows.
	/// </summary>
	public GameObject _lockMask;
	/// <summary>
	/// Full-screen dimming sprite. Awake stretches it to the camera extents, and SetBackground
	/// places it 1 unit behind the front window, so it covers every window further back.
	/// </summary>
	public tk2dSlicedSprite _darkBackground;
	
	/// <summary>
	/// Front-most window and head of the nextWindow chain; null means no window is open. Every
	/// insert and pop-out method reads and rewrites it.
	/// </summary>
	private Window _curWindow = null;
	public Window curWindow {
		get {return _curWindow;}
	}

	/// <summary>
	/// Backing field for the singleton; Awake sets it, and the current getter fills it lazily if it
	/// is read before Awake has run.
	/// </summary>
	private static WindowManager _curWindowManager = null;
	public static WindowManager current{
		get {
			if (_curWindowManager == null){
				// The lazy lookup returns null when no WindowManager exists in the loaded scenes,
				// so static helpers that use current fail in such scenes.
				_curWindowManager = FindObjectOfType(typeof(WindowManager)) as WindowManager;
			}
			
			return _curWindowManager;
		}
	}

	/// <summary>
	/// Depth step between stacked windows. A window inserted over one at z -7.5 gets z -12.5, and
	/// the background at current z + 1 (-11.5) then lies between the new window and the older one.
	/// </summary>
	private float zDiff = 5f;
	/// <summary>
	/// Set to true by SetAdditionalWindowProperties when the message data carries nextWindowIsTut =
	/// true; it is not cleared anywhere in this class.
	/// </summary>
	public bool nextWindowHasTutFinger = false;
	/// <summary>
	/// When false, SetBackground and HideBackground leave the dark background alone.
	/// EnableBackground switches it, and CreateTutorialWindow turns it off.
	/// </summary>
	private bool backgroundIsEnabled = true;

	public ImageResourceManager imgResourceManager;
	public MiscInterfaceResources miscInterfaceResources;
	public FontResourceManager fontResourceManager;

	/// <summary>
	/// Last error table seen by HandleErrorWindow. When debug logging is on, the alert methods
	/// append it as JSON to the description and then clear it, so each error is printed only once.
	/// </summary>
	private Hashtable tempError;
	/// <summary>
	/// Action and data saved by the logEvent action, so that CallbackRetryProcessingGameAction can
	/// replay the same request when the user presses retry.
	/// </summary>
	public GameAction tempGameAction;
	public Hashtable tempData;

	/// <summary>
	/// Keeps one instance: a second WindowManager, for example one brought in by loading a scene
	/// again, destroys its own GameObject and stops. The survivor persists across scene loads and
	/// fits the lock mask and background to the tk2d camera. A tk2dCamera must be present and
	/// _lockMask must carry a BoxCollider, or this throws.
	/// </summary>
	void Awake(){
		
		// If the current getter already found this very object, _curWindowManager equals this and
		// setup continues normally.
		if (_curWindowManager != null && _curWindowManager != this) {
			SWDebug.Log("Found an existing WindowManager - destroying:" + this.name);
			Destroy(this.gameObject);
			return;
		}
		
		DontDestroyOnLoad(this);
		_curWindowManager = this;
		
		imgResourceManager = GetComponent<ImageResourceManager>();
		miscInterfaceResources = GetComponent<MiscInterfaceResources>();
		fontResourceManager = GetComponent<FontResourceManager>();

		tk2dCamera guiCam = FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;
		BoxCollider lockMaskBoxCol = (BoxCollider)_lockMask.GetComponent<Collider>();
		// The depth is only 0.02 because the collider exists only to catch touches across the
		// screen area.
		lockMaskBoxCol.size = new Vector3(guiCam.ScreenExtents.width,guiCam.ScreenExtents.height,0.02f);
		_darkBackground.transform.localPosition = Vector3.zero;
		// Scale is screen size divided by sprite size; a 960-wide screen extent over a sprite 10
		// units wide gives an x scale of 96, so the sprite covers the screen exactly.
		_darkBackground.transform.localScale = new Vector3(guiCam.ScreenExtents.width / _darkBackground.GetBounds().size.x,guiCam.ScreenExtents.height / _darkBackground.GetBounds().size.y,1f);
	}

	private void Start(){
		// Starts unlocked and undimmed. HideBackground raises _backgroundWasHiddenThisFrame, so
		// the flag is cleared again, or the first SetBackground call would be swallowed.
		UnlockView();
		HideBackground();
		_backgroundWasHiddenThisFrame = false;
	}
	
	private void OnDestroy(){
		if (_curWindowManager == this){
			SWDebug.Log("WindowManager.OnDestroy!");
		}
	}

	/// <summary>
	/// True after SendOnWindowAppearsMessage has notified the appearance controllers and before the
	/// matching disappear call. HideBackground checks it so OnWindowDisappears is sent once per
	/// appear.
	/// </summary>
	private bool _disappearMessageSent;
	public bool disappearMessageSent {
		get {return _disappearMessageSent;}
	}

	/// <summary>
	/// Raised by HideBackground; the next SetBackground call clears it and returns without doing
	/// anything, so a refresh that arrives while the last window is closing does not re-lock or
	/// re-dim the view.
	/// </summary>
	private bool _backgroundWasHiddenThisFrame;

	/// <summary>
	/// Controllers told OnWindowAppears. The disappear message goes back to exactly this set, so
	/// controllers created later are not told that windows disappeared.
	/// </summary>
	private ArrayList _hiddenWindowAppearanceControllers = new ArrayList();
	
	/// <summary>
	/// Hides the background right away whichever value is passed; when enabled again, the next
	/// SetBackground call brings it back.
	/// </summary>
	public void EnableBackground(bool enable){
		backgroundIsEnabled = enable;
		if (_darkBackground.gameObject.activeInHierarchy){
			_darkBackground.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Refreshes lock and dimming from Window.countWindowsActive. Outside the only-dim-first-window
	/// scenes, the first window notifies the appearance controllers instead of dimming. A second
	/// window (count 2) turns the dark background on, and returning to one window (count 1) turns
	/// it off again. In scenes where IsOnlyBlackBackgroundOnFirstWindow is true, the appear branch
	/// never runs, so every refresh shows the background.
	/// </summary>
	public void SetBackground(){
		if (_backgroundWasHiddenThisFrame){
			_backgroundWasHiddenThisFrame = false;
			return;
		}
		//lock/unlock other elements
		if (Window.countWindowsActive >= 1){
			// Any active window locks the scene and pop-ups; at zero windows both are released.
			LockView();
		}else{
			UnlockView();
		}
	
		if (backgroundIsEnabled){
			//we are here ... check if we have more than one window active
			if (_disappearMessageSent && Window.countWindowsActive <= 1){
				_darkBackground.gameObject.SetActive(false);
			}else if (!IsOnlyBlackBackgroundOnFirstWindow && !_disappearMessageSent){
				SendOnWindowAppearsMessage();
				_disappearMessageSent = true;
			}else if (!_darkBackground.gameObject.activeInHierarchy){
				_darkBackground.gameObject.SetActive(true);
			}
			
			//position background -- make sure it's above the highest window - we don't know the max window Z, so let's just take the current one
			if (_curWindow != null){
				// The background follows the front window only; windows further back keep larger z
				// and stay behind it.
				_darkBackground.transform.localPosition = new Vector3(0f,0f,_curWindow.transform.localPosition.z + 1f);
			}
		}
	}
	
	/// <summary>
	/// Counterpart of SetBackground for the last window closing; it only runs when the background
	/// is enabled.
	/// </summary>
	private void HideBackground(){
		if (backgroundIsEnabled){
			if (_darkBackground.gameObject.activeInHierarchy){
				_darkBackground.gameObject.SetActive(false);
			}
			if (_disappearMessageSent){
				// Reset after sending so a second HideBackground does not notify the controllers
				// twice.
				SendOnWindowDisappearsMessage();
				_disappearMessageSent = false;
			}
			_backgroundWasHiddenThisFrame = true;
		}
	}

	private void SendOnWindowAppearsMessage(){
		// The list is rebuilt on each appear so the disappear call later goes only to this
		// snapshot. FindObjectsOfType returns active objects only, so inactive controllers are
		// skipped.
		_hiddenWindowAppearanceControllers.Clear();
		
		OnWindowAppearanceController[] controllers = (OnWindowAppearanceController[])FindObjectsOfType(typeof(OnWindowAppearanceController));
		foreach (OnWindowAppearanceController controller in controllers){
			_hiddenWindowAppearanceControllers.Add(controller);
			controller.OnWindowAppears();
		}
	}
	
	private void SendOnWindowDisappearsMessage(){
		foreach (OnWindowAppearanceController controller in _hiddenWindowAppearanceControllers){
			// Controllers destroyed since the appear message compare equal to null through Unity's
			// object check and are skipped.
			if (controller != null){
				controller.OnWindowDisappears();
			}
		}
	}

	/// <summary>
	/// LockView and UnlockView also toggle PopUp locking, so pop-ups follow the same state as the
	/// input mask.
	/// </summary>
	public void LockView(){
		_lockMask.SetActive(true);
		PopUp.LockPopUps(true);
	}
	public void UnlockView(){
		_lockMask.SetActive(false);
		PopUp.LockPopUps(false);
	}
	
	/// <summary>
	/// Places the manager per scene: z 400 in StartScene, and in MainScene at the position of the
	/// camera object named guiCameraGS with z 100; in other scenes it stays where it is. MainScene
	/// must contain that object or the lookup throws.
	/// </summary>
	public void AdjustZOrder(){
		if (SWGM.shared.gameScene == GameScene.StartScene){
			this.transform.position = new Vector3(0f,0f,400f);
		}else if (SWGM.shared.gameScene == GameScene.MainScene){
			tk2dCamera cam = GameObject.Find("guiCameraGS").GetComponent<tk2dCamera>();
			this.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y,100);
		}else{
			//no window manager on other scenes
		}
	}

	/// <summary>
	/// Opens a window nested in the current one. The current window is locked and becomes the
	/// parent, and WindowPoppedOut unlocks it when the child closes. With no current window, the
	/// call falls back to InsertWindowOnTopOfAllOthers with the default position, ignoring
	/// windowPos. The BottomCenter extra shift is not applied on this path; that value falls into
	/// the offsetWindow branch.
	/// </summary>
	public void InsertWindowAsChild(Window thisWindow, WindowPosition windowPos = WindowPosition.UseWindowLocalPosition){
		if (_curWindow == null){
			InsertWindowOnTopOfAllOthers(thisWindow);
		}else{
			if (windowPos == WindowPosition.UseWindowLocalPosition){
				// Position modes: UseWindowLocalPosition centres x and y; CenterButUseWindowLocalY
				// keeps the window's offsetWindow.y; any other mode uses offsetWindow for both.
				// Each mode sets z 5 in front of the current window.
				thisWindow.transform.localPosition = new Vector3(0f,0f,_curWindow.transform.localPosition.z - zDiff);
			}else if (windowPos == WindowPosition.CenterButUseWindowLocalY){
				thisWindow.transform.localPosition = new Vector3(0f,thisWindow.offsetWindow.y,_curWindow.transform.localPosition.z - zDiff);
			}else {
				thisWindow.transform.localPosition = new Vector3(thisWindow.offsetWindow.x,
				                                                 thisWindow.offsetWindow.y,
				                                                 _curWindow.transform.localPosition.z - zDiff);
			}
			
			_curWindow.childWindow = thisWindow;
			thisWindow.parentWindow = _curWindow;
			
			// Lock runs before _curWindow moves, so the parent stops reacting before the child
			// pops in.
			_curWindow.Lock();
			_curWindow = thisWindow;
			_curWindow.popIn();
		}
	}
	
	/// <summary>
	/// Convenience overload with the default position mode.
	/// </summary>
	public void InsertWindowOnTopOfAllOthers(Window thisWindow){
		InsertWindowOnTopOfAllOthers(thisWindow, WindowPosition.UseWindowLocalPosition);
	}
	
	/// <summary>
	/// Puts a window in front of everything, with the previous front window queued behind it as its
	/// nextWindow. That window is locked but left active, and WindowPoppedOut pops it in again once
	/// the new window closes. With no window open, the new one gets z -7.5 (-zDiff × 1.5), or -12.5
	/// while the map is visible.
	/// </summary>
	public void InsertWindowOnTopOfAllOthers(Window thisWindow, WindowPosition windowPos){
		
		Vector3 additionalCenterOffset = Vector3.zero;
		
		if (windowPos == WindowPosition.BottomCenter){
			tk2dCamera cam = FindObjectOfType<tk2dCamera>();
			// BottomCenter adds half of the camera's ScreenExtents.y to the y position chosen by
			// the branches below. For example, an extents y of -320 shifts the window by -160.
			additionalCenterOffset.y = cam.ScreenExtents.y*0.5f;
		}
		
		if (_curWindow != null){
			if (windowPos == WindowPosition.UseWindowLocalPosition){
				thisWindow.transform.localPosition = new Vector3(0f,0f,_curWindow.transform.localPosition.z - zDiff);
			}else if (windowPos == WindowPosition.CenterButUseWindowLocalY){
				thisWindow.transform.localPosition = new Vector3(0f,thisWindow.offsetWindow.y,_curWindow.transform.localPosition.z - zDiff);
			}else {
				thisWindow.transform.localPosition = new Vector3(thisWindow.offsetWindow.x,
				                                                 thisWindow.offsetWindow.y,
				                                                 _curWindow.transform.localPosition.z - zDiff);
			}
			
			thisWindow.transform.localPosition += additionalCenterOffset;
			
			// nextWindow points to the window behind and prevWindow to the one in front;
			// _curWindow is always the head of this chain.
			thisWindow.nextWindow = _curWindow;
			_curWindow.prevWindow = thisWindow;
			
			_curWindow.Lock();
			_curWindow = thisWindow;
			thisWindow.popIn();
		}else{
			if (windowPos == WindowPosition.UseWindowLocalPosition){
				thisWindow.transform.localPosition = new Vector3(0f,0f,-zDiff*1.5f);
			}else if (windowPos == WindowPosition.CenterButUseWindowLocalY){
				thisWindow.transform.localPosition = new Vector3(0f,thisWindow.offsetWindow.y,-zDiff*1.5f);
			}else {
				thisWindow.transform.localPosition = new Vector3(thisWindow.offsetWindow.x,
				                                                 thisWindow.offsetWindow.y,
				                                                 -zDiff*1.5f);
			}
			
			thisWindow.transform.localPosition += additionalCenterOffset;
			
			if (MapController.MapIsVisible){
				thisWindow.transform.localPosition += new Vector3(0f,0f,-5f);
			}
			
			_curWindow = thisWindow;
			thisWindow.popIn();
		}
	}

	/// <summary>
	/// Queues a window behind everything already in the nextWindow chain and deactivates it. It
	/// appears only after every window in front has closed. Its z is taken from the front window,
	/// not the tail. It copies the tail's parentWindow, so closing it later returns to that parent.
	/// With no window open it is shown at once, like a top insertion but without the map or
	/// BottomCenter shifts.
	/// </summary>
	public void InsertWindowAtTheEnd(Window thisWindow, WindowPosition windowPos = WindowPosition.UseWindowLocalPosition){
		if (_curWindow != null){
			if (windowPos == WindowPosition.UseWindowLocalPosition){
				thisWindow.transform.localPosition = new Vector3(0f,0f,_curWindow.transform.localPosition.z - zDiff);
			}else if (windowPos == WindowPosition.CenterButUseWindowLocalY){
				thisWindow.transform.localPosition = new Vector3(0f,thisWindow.offsetWindow.y,_curWindow.transform.localPosition.z - zDiff);
			}else {
				thisWindow.transform.localPosition = new Vector3(thisWindow.offsetWindow.x,
				                                                 thisWindow.offsetWindow.y,
				                                                 _curWindow.transform.localPosition.z - zDiff);
			}
			
			Window tempWindow = _curWindow;
			// Walks to the tail of the queue. For a front window A queued before B, the new window
			// ends up after B.
			while(tempWindow.nextWindow != null){
				tempWindow = tempWindow.nextWindow;
			}
			thisWindow.prevWindow  =tempWindow;
			tempWindow.nextWindow = thisWindow;
			// Example: a child C over parent P, then queued window Q, gives Q.parentWindow = P.
			// When Q finally closes, WindowPoppedOut unlocks P.
			if (tempWindow.parentWindow != null){
				thisWindow.parentWindow = tempWindow.parentWindow;
			}
			
			// Hidden until WindowPoppedOut reaches it and calls SetActive(true) and popIn.
			thisWindow.gameObject.SetActive(false);
			
		}else{
			if (windowPos == WindowPosition.UseWindowLocalPosition){
				thisWindow.transform.localPosition = new Vector3(0f,0f,-zDiff*1.5f);
			}else if (windowPos == WindowPosition.CenterButUseWindowLocalY){
				thisWindow.transform.localPosition = new Vector3(0f,thisWindow.offsetWindow.y,-zDiff*1.5f);
			}else {
				thisWindow.transform.localPosition = new Vector3(thisWindow.offsetWindow.x,
				                                                 thisWindow.offsetWindow.y,
				                                                 -zDiff*1.5f);
			}
			
			_curWindow = thisWindow;
			thisWindow.popIn();
		}
	}
	
	/// <summary>
	/// Maps an order string to an insertion: "top" goes in front of everything, "child" nests in
	/// the current window, and null or any other value queues at the end. MainScene uses
	/// CenterButUseWindowLocalY so the prefab's vertical offset is kept.
	/// </summary>
	private void InsertWindow(Window window, string order){
		WindowPosition wPos = WindowPosition.UseWindowLocalPosition;
		if (SWGM.shared.gameScene == GameScene.MainScene){
			wPos = WindowPosition.CenterButUseWindowLocalY;
		}
		
		if ((order != null) && (order.Equals("top"))){
			InsertWindowOnTopOfAllOthers(window,wPos);
		}else if ((order != null) && (order.Equals("child"))){
			InsertWindowAsChild(window,wPos);
		}else{
			//default behave with dialogs opening at the end
			InsertWindowAtTheEnd(window,wPos);
		}
	}
	
	/// <summary>
	/// Unlinks a closed window and picks the next front window. Queued windows take precedence over
	/// the parent, and the parent over an empty stack. When the last one goes, input is unlocked
	/// and the background hidden. A window that is not in front is spliced out of both chains. With
	/// isPoolWindow, the window is kept deactivated in the single-window pool instead of being
	/// destroyed.
	/// </summary>
	public void WindowPoppedOut(Window thisWindow, bool isPoolWindow = false){
		if (thisWindow == _curWindow){
			if (thisWindow.nextWindow != null){ // there's another open "parent" window
				//show next window
				SWDebug.Log("pop in next window");
				_curWindow = thisWindow.nextWindow;

				if (isPoolWindow){
					despawnSingleWindow(thisWindow);
				}else{
					Destroy(thisWindow.gameObject);
				}
				// Queued windows were deactivated by InsertWindowAtTheEnd, so they must be
				// reactivated before popIn.
				_curWindow.gameObject.SetActive(true);
				
				_curWindow.popIn();
				
			}else if (thisWindow.parentWindow != null){ //no next window but there's a parentwindow - restore/unlock that one
				// Undoes the Lock done by InsertWindowAsChild, then makes the parent the front
				// window and drops its child link.
				thisWindow.parentWindow.Unlock();
				_curWindow = thisWindow.parentWindow;
				_curWindow.childWindow = null;
				
				if (isPoolWindow){
					despawnSingleWindow(thisWindow);
				}else{
					Destroy(thisWindow.gameObject);
				}
			}else{ // no parent window - all windows popped out
				// Cleared before HideBackground so nothing later treats the closed window as
				// current.
				_curWindow = null;
				
				if (isPoolWindow){
					despawnSingleWindow(thisWindow);
				}else{
					Destroy(thisWindow.gameObject);
				}
				
				UnlockView();
				HideBackground();
			}
		}else{
			// Middle-of-chain removal: with A in front of B in front of C, removing B makes
			// A.nextWindow C and C.prevWindow A. A tail window only cuts its predecessor's link.
			if (thisWindow.prevWindow != null){
				if (thisWindow.nextWindow != null){
					//orphan
					thisWindow.prevWindow.nextWindow = thisWindow.nextWindow;
					thisWindow.nextWindow.prevWindow = thisWindow.prevWindow;
				}else{
					thisWindow.prevWindow.nextWindow = null;
				}
			}
			// Same splice for the nesting chain: the closed window's child, if any, is reattached
			// to its parent.
			if (thisWindow.parentWindow != null){
				if (thisWindow.childWindow != null){
					thisWindow.parentWindow.childWindow = thisWindow.childWindow;
					thisWindow.childWindow.parentWindow = thisWindow.parentWindow;
				}else{
					thisWindow.parentWindow.childWindow = null;
				}
			}
			
			if (isPoolWindow){
				despawnSingleWindow(thisWindow);
			}else{
				Destroy(thisWindow.gameObject);
			}
			
			// Only called while some window is still in front after a background window was
			// removed.
			if (_curWindow != null){
				GameSparksController.ContinueActivityIndicator();
			}
		}
	}

	// single window pool ///////////////
	private Hashtable _poolSingleWindows = new Hashtable();
	
	/// <summary>
	/// Only the first despawned instance of a type enters the pool; a later instance of the same
	/// type is just deactivated and stays unreferenced here.
	/// </summary>
	private void despawnSingleWindow(Window window){
		if (!_poolSingleWindows.ContainsKey(window.GetWindowType())){
			_poolSingleWindows.Add(window.GetWindowType(),window);
		}
		
		window.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Returns the pooled instance without removing it, so the same object is handed out again
	/// after each despawn; null means the caller must instantiate.
	/// </summary>
	private Window getSinglePoolWindow(string type){
		if (_poolSingleWindows.ContainsKey(type)){
			return (Window)_poolSingleWindows[type];
		}else{
			return null;
		}
	}
	
	/// <summary>
	/// Drops the references only; pooled objects are not destroyed by this call.
	/// </summary>
	public void ClearSingleWindowPool(){
		_poolSingleWindows.Clear();
	}
	
	//window creation
	public WindowAlert CreateAlertWindow(){
		// Every Create*Window method instantiates its prefab under this manager and returns the
		// window component without inserting it; the caller must configure it and call one of the
		// Insert methods, or it never pops in.
		GameObject obj = Instantiate(prefabGOAlertWindow) as GameObject;
		obj.transform.parent = transform;
		WindowAlert res = obj.GetComponent<WindowAlert>();
		return res;
	}
	
	public WindowAlert CreateAlertWindowBig(){
		GameObject obj = Instantiate(prefabGOAlertWindowBig) as GameObject;
		obj.transform.parent = transform;
		WindowAlert res = obj.GetComponent<WindowAlert>();
		return res;
	}
	
	public WindowLogin CreateLoginWindow(){
		GameObject obj = Instantiate(prefabGOLoginWindow) as GameObject;
		obj.transform.parent = transform;
		WindowLogin res = obj.GetComponent<WindowLogin>();
		return res;
	}
	
	public WindowPetDetails CreatePetsDetailsWindow(){
		GameObject obj = Instantiate(prefabGOPetsDetailsWindow) as GameObject;
		obj.transform.parent = transform;
		WindowPetDetails res = obj.GetComponent<WindowPetDetails>();
		return res;
	}

	public WindowResults CreateResultsWindow(){
		GameObject obj = Instantiate(prefabGOResultsWindow) as GameObject;
		obj.transform.parent = transform;
		WindowResults res = obj.GetComponent<WindowResults>();
		return res;
	}
	
	public WindowSummon CreateSummonWindow(){
		GameObject obj = Instantiate(prefabGOSummonWindow) as GameObject;
		obj.transform.parent = transform;
		WindowSummon res = obj.GetComponent<WindowSummon>();
		return res;
	}
	
	public WindowLevelUp CreateLevelUpWindow(){
		GameObject obj = Instantiate(prefabGOLevelUpWindow) as GameObject;
		obj.transform.parent = transform;
		WindowLevelUp res = obj.GetComponent<WindowLevelUp>();
		return res;
	}
	
	public WindowFuse CreateFusionWindow(){
		GameObject obj = Instantiate(prefabGOFusionWindow) as GameObject;
		obj.transform.parent = transform;
		WindowFuse res = obj.GetComponent<WindowFuse>();
		return res;
	}
	
	public WindowInbox CreateInboxWindow(){
		GameObject obj = Instantiate(prefabGOInboxWindow) as GameObject;
		obj.transform.parent = transform;
		WindowInbox res = obj.GetComponent<WindowInbox>();
		return res;
	}
	
	public WindowReward CreateRewardWindow(){
		GameObject obj = Instantiate(prefabGORewardWindow) as GameObject;
		obj.transform.parent = transform;
		WindowReward res = obj.GetComponent<WindowReward>();
		return res;
	}
	
	public WindowReward CreateRewardWindowWithDescription(){
		GameObject obj = Instantiate(prefabGORewardWindow2) as GameObject;
		obj.transform.parent = transform;
		WindowReward res = obj.GetComponent<WindowReward>();
		return res;
	}
	
	public WindowSocialResults CreateSocialResultsWindow(){
		GameObject obj = Instantiate(prefabGOLeaderboardResultsWindow) as GameObject;
		obj.transform.parent = transform;
		WindowSocialResults res = obj.GetComponent<WindowSocialResults>();
		return res;
	}
	
	public WindowFriendpoints CreateFriendpointsWindow(){
		GameObject obj = Instantiate(prefabGOFriendpointsWindow) as GameObject;
		obj.transform.parent = transform;
		WindowFriendpoints res = obj.GetComponent<WindowFriendpoints>();
		return res;
	}
	
	public WindowNewRank CreateNewRankWindow(){
		GameObject obj = Instantiate(prefabGONewRankWindow) as GameObject;
		obj.transform.parent = transform;
		WindowNewRank res = obj.GetComponent<WindowNewRank>();
		return res;
	}
	
	public WindowBoastScore CreateBoastScoreWindow(){
		GameObject obj = Instantiate(prefabGOBoastScoreWindow) as GameObject;
		obj.transform.parent = transform;
		WindowBoastScore res = obj.GetComponent<WindowBoastScore>();
		return res;
	}
	
	public WindowTutorial CreateTutorialWindow(){
		// Dimming is switched off before each tutorial window. A pooled instance, if one exists,
		// is reactivated and reused instead of a new one being made.
		EnableBackground(false);
		//single window - check pool
		Window poolWindow = getSinglePoolWindow("WindowTutorial");
		if (poolWindow != null){
			poolWindow.gameObject.SetActive(true);
			return (WindowTutorial)poolWindow;
		}
		
		GameObject obj = Instantiate(prefabGOTutorialWindow) as GameObject;
		obj.transform.parent = transform;
		WindowTutorial res = obj.GetComponent<WindowTutorial>();
		return res;
	}
	
	public WindowDailyMission CreateDailyMissionWindow(){
		GameObject obj = Instantiate(prefabGODailyMissionWindow) as GameObject;
		obj.transform.parent = transform;
		WindowDailyMission res = obj.GetComponent<WindowDailyMission>();
		return res;
	}
	
	public WindowOptions CreateOptionsWindow(){
		GameObject obj = Instantiate(prefabGOOptionsWindow) as GameObject;
		obj.transform.parent = transform;
		WindowOptions res = obj.GetComponent<WindowOptions>();
		return res;
	}
	
	public WindowShop CreateShopWindow(){
		GameObject obj = Instantiate(prefabGOShopWindow) as GameObject;
		obj.transform.parent = transform;
		WindowShop res = obj.GetComponent<WindowShop>();
		return res;
	}
	
	public WindowConfirm CreateConfirmWindow(){
		GameObject obj = Instantiate(prefabGOConfirmWindow) as GameObject;
		obj.transform.parent = transform;
		WindowConfirm res = obj.GetComponent<WindowConfirm>();
		return res;
	}
	
	public WindowThankYou CreateThankYouWindow(){
		GameObject obj = Instantiate(prefabGOThankYouWindow) as GameObject;
		obj.transform.parent = transform;
		WindowThankYou res = obj.GetComponent<WindowThankYou>();
		return res;
	}
	
	public WindowCalendar CreateCalendarWindow(){
		GameObject obj = Instantiate(prefabGOCalendarWindow) as GameObject;
		obj.transform.parent = transform;
		WindowCalendar res = obj.GetComponent<WindowCalendar>();
		return res;
	}
	
	public WindowInputText CreateInputTextWindow(){
		GameObject obj = Instantiate(prefabGOInputTextWindow) as GameObject;
		obj.transform.parent = transform;
		WindowInputText res = obj.GetComponent<WindowInputText>();
		return res;
	}
	
	public WindowActiveEvents CreateActiveEventsWindow(){
		GameObject obj = Instantiate(prefabGOActiveEventsWindow) as GameObject;
		obj.transform.parent = transform;
		WindowActiveEvents res = obj.GetComponent<WindowActiveEvents>();
		return res;
	}
	
	/// <summary>
	/// Returns the plain Window component, so callers can only use base-class members on it.
	/// </summary>
	public Window CreateInviteFacebookFriendsWindow(){
		GameObject obj = Instantiate(prefabGOInviteFacebookFriendsWindow) as GameObject;
		obj.transform.parent = transform;
		Window res = obj.GetComponent<Window>();
		return res;
	}
	
	public WindowFriendDetails CreateFriendDetailsWindow(){
		GameObject obj = Instantiate(prefabGOFriendDetailsWindow) as GameObject;
		obj.transform.parent = transform;
		WindowFriendDetails res = obj.GetComponent<WindowFriendDetails>();
		return res;
	}
	
	public WindowConfirm CreateConfirmWindowBig(){
		GameObject obj = Instantiate(prefabGOConfirmWindowBig) as GameObject;
		obj.transform.parent = transform;
		WindowConfirm res = obj.GetComponent<WindowConfirm>();
		return res;
	}
	
	/// <summary>
	/// The pause prefab shares the WindowConfirm component with the confirm windows.
	/// </summary>
	public WindowConfirm CreatePauseWindow(){
		GameObject obj = Instantiate(prefabGOPauseWindow) as GameObject;
		obj.transform.parent = transform;
		WindowConfirm res = obj.GetComponent<WindowConfirm>();
		return res;
	}
	
	public WindowLiveStock CreateLiveStockWindow(){
		GameObject obj = Instantiate(prefabGOLiveStockWindow) as GameObject;
		obj.transform.parent = transform;
		WindowLiveStock res = obj.GetComponent<WindowLiveStock>();
		return res;
	}
	
	public WindowLevelUpOverview CreateLevelUpOverviewWindow(){
		GameObject obj = Instantiate(prefabGOLevelUpOverviewWindow) as GameObject;
		obj.transform.parent = transform;
		WindowLevelUpOverview res = obj.GetComponent<WindowLevelUpOverview>();
		return res;
	}
	
	public WindowMissions CreateMissionsWindow(){
		GameObject obj = Instantiate(prefabGOMissionsWindow) as GameObject;
		obj.transform.parent = transform;
		WindowMissions res = obj.GetComponent<WindowMissions>();
		return res;
	}
	
	public WindowActiveMissions CreateActiveMissionsWindow(){
		GameObject obj = Instantiate(prefabGOActiveMissionsWindow) as GameObject;
		obj.transform.parent = transform;
		WindowActiveMissions res = obj.GetComponent<WindowActiveMissions>();
		return res;
	}
	
	public WindowNewHighscore CreateNewHighscoreWindow(){
		GameObject obj = Instantiate(prefabGONewHighscoreWindow) as GameObject;
		obj.transform.parent = transform;
		WindowNewHighscore res = obj.GetComponent<WindowNewHighscore>();
		return res;
	}
	
	public WindowFriendGiftRequest CreateSendGiftBoxesWindow(){
		GameObject obj = Instantiate(prefabGOSendGiftBoxsWindow) as GameObject;
		obj.transform.parent = transform;
		WindowFriendGiftRequest res = obj.GetComponent<WindowFriendGiftRequest>();
		return res;
	}
	
	/// <summary>
	/// Same component type as CreateSendGiftBoxesWindow, built from a different prefab.
	/// </summary>
	public WindowFriendGiftRequest CreateAskForHeartsWindow(){
		GameObject obj = Instantiate(prefabGOAskForHeartsWindow) as GameObject;
		obj.transform.parent = transform;
		WindowFriendGiftRequest res = obj.GetComponent<WindowFriendGiftRequest>();
		return res;
	}
	
	public WindowFacebookLogin CreateFacebookLoginWindow(){
		GameObject obj = Instantiate(prefabGOFacebookLoginWindow) as GameObject;
		obj.transform.parent = transform;
		WindowFacebookLogin res = obj.GetComponent<WindowFacebookLogin>();
		return res;
	}
	
	public WindowWatchRewardedVideo CreateWatchRewardedVideoWindow(){
		GameObject obj = Instantiate(prefabGOWatchRewardedVideoWindow) as GameObject;
		obj.transform.parent = transform;
		WindowWatchRewardedVideo res = obj.GetComponent<WindowWatchRewardedVideo>();
		return res;
	}
	
	public WindowDailyLeagueFinishedContest CreateDailyLeagueFinishedContestWindow(){
		GameObject obj = Instantiate(prefabGODailyLeagueFinishedContestWindow) as GameObject;
		obj.transform.parent = transform;
		WindowDailyLeagueFinishedContest res = obj.GetComponent<WindowDailyLeagueFinishedContest>();
		return res;
	}
	
	public WindowLeaderboards CreateLeaderboardsWindow(){
		GameObject obj = Instantiate(prefabGOLeaderboardsWindow) as GameObject;
		obj.transform.parent = transform;
		WindowLeaderboards res = obj.GetComponent<WindowLeaderboards>();
		return res;
	}
	
	public WindowCountrySelector CreateCountrySelectorWindow(){
		GameObject obj = Instantiate(prefabGOCountrySelectorWindow) as GameObject;
		obj.transform.parent = transform;
		WindowCountrySelector res = obj.GetComponent<WindowCountrySelector>();
		return res;
	}

	//defaults
	public void ShowAlertWindow(AlertWindowType wType){
		// Shorthand with no retry target and error code 0.
		ShowAlertWindow(wType,null,null,null,0);
	}
	
	/// <summary>
	/// Builds a WindowConfirm for a predefined alert type and inserts it as a centred child. When
	/// sender is given, its retryMethod (with methodParameter) becomes the confirm callback, and
	/// for the connection and error types the cancel callback as well. Connection-lost and timeout
	/// alerts are dropped when WindowConfirm.alertWindowIsShown is set, so repeated network
	/// failures stack no more alerts. The progress indicator is hidden in every case.
	/// </summary>
	public void ShowAlertWindow(AlertWindowType wType, GameObject sender, string retryMethod, object methodParameter,int errorCode = 0){
		WindowConfirm alert = CreateConfirmWindow();
		bool buttonNamesAlreadyIsSet = false;
		
		HideProgressIndicator();
		
		switch (wType){
		case AlertWindowType.undefinedError:
			string errDescription = "An undefined error occured.";
			// With debug logging on, the raw error saved by HandleErrorWindow is shown under the
			// text and then cleared.
			if (SWProjectSettings.showDebugLog && (tempError != null)){
				errDescription += "\n\n" + SWMiniJSON.jsonEncode(tempError);
				tempError = null;
			}
			alert.SetContent("Sorry!",errDescription);
			if (sender != null){
				alert.SetCancelCallback(sender,retryMethod,methodParameter);
			}
			break;
		case AlertWindowType.errorCode:
			// A caller code of 7 yields the localized prefix followed by "7". Negative values,
			// such as the -1 that HandleErrorWindow uses when no code is present, show the
			// undefined variant.
			if (errorCode >= 0){
				alert.SetContentRaw(SWHelper.GetLocalizedString(("Sorry!")),SWHelper.GetLocalizedString("An error occured.Error Code:")+errorCode);
			}else{
				alert.SetContentRaw(SWHelper.GetLocalizedString(("Sorry!")),SWHelper.GetLocalizedString("An error occured.Error Code: undefined"));
			}
			if (sender != null){
				alert.SetCancelCallback(sender,retryMethod,methodParameter);
			}
			break;
		case AlertWindowType.notConnectedToServer:
			if (WindowConfirm.alertWindowIsShown){
				// The unused alert is destroyed at once, because it was already instantiated
				// before this check.
				Destroy(alert.gameObject);
				return;
			}
			alert.SetContent("No Connection!","There's no connection to the server");
			SetWindowImage(alert,WindowConfirmImageType.ConnectionLost);
			if (sender != null){
				alert.SetCancelCallback(sender,retryMethod,methodParameter);
			}
			break;
		case AlertWindowType.timeout5sec:
			if (WindowConfirm.alertWindowIsShown){
				Destroy(alert.gameObject);
				return;
			}
			alert.SetContent("Timeout!","Server timed out. Try again later.");
			SetWindowImage(alert,WindowConfirmImageType.ConnectionLost);
			if (sender != null){
				alert.SetCancelCallback(sender,retryMethod,methodParameter);
			}
			break;
		case AlertWindowType.insufficientCurrency1:
			alert.SetContent("Not enough funds!","You don't have enough coins.");
			SetWindowImage(alert,WindowConfirmImageType.NoFunds);
			// Marks the buttons as set so the "Ok" default further down does not replace the Shop
			// button; the confirm button then opens the matching shop tab.
			buttonNamesAlreadyIsSet = true;
			alert.SetButtonNames("Shop",null);
			alert.SetButtonConfirmType("button_standard_07");
			alert.OnConfirmGameAction = GameAction.openShopGold;
			break;
		case AlertWindowType.insufficientCurrency2:
			alert.SetContent("Not enough funds!","You don't have enough skulls.");
			SetWindowImage(alert,WindowConfirmImageType.NoFunds);
			buttonNamesAlreadyIsSet = true;
			alert.SetButtonNames("Shop",null);
			alert.SetButtonConfirmType("button_standard_07");
			alert.OnConfirmGameAction = GameAction.openShopSkulls;
			break;
		case AlertWindowType.insufficientCurrency3:
			alert.SetContent("Not enough funds!","You don't have enough hearts.");
			SetWindowImage(alert,WindowConfirmImageType.NoFunds);
			alert.SetButtonNames("Shop",null);
			alert.SetButtonConfirmType("button_standard_07");
			buttonNamesAlreadyIsSet = true;
			alert.OnConfirmGameAction = GameAction.openShopHearts;
			break;
		case AlertWindowType.insufficientCurrency6:
			alert.SetContent("Oops!","Something strange occured.");
			break;
		case AlertWindowType.insufficientFusionGems:
			alert.SetContent("Not enough funds!","You don't have enough fuse gems");
			break;
		case AlertWindowType.facebookNotAuthenticated:
			alert.SetContent("Not authenticated error!","Couldn't authenticate your facebook account.");
			break;
		case AlertWindowType.notAuthorized:
			alert.SetContent("Sorry!","Error: You're not authorized!. Please restart the app!");
			alert.SetButtonNames("Restart",null);
			buttonNamesAlreadyIsSet = true;
			alert.OnConfirmGameAction = GameAction.restartGame;
			break;
		case AlertWindowType.timerNotFinished:
			alert.SetContent("Sorry!","This is currently not possible.");
			break;
		case AlertWindowType.fileNotFound:
			alert.SetContent("File not found!","The expected file wasn't found.");
			break;
		case AlertWindowType.noInternetConnection:
			alert.SetContent("No Internet!","There's no connection to the internet!");
			if (sender != null){
				alert.SetCancelCallback(sender,retryMethod,methodParameter);
			}
			break;
		case AlertWindowType.rewardedVideoFailedToLoad:
			alert.SetContent("Sorry!","rewardedVideoFailedToLoadDescription");
			break;
		case AlertWindowType.rewardedVideoOutOfVideos:
			alert.SetContent("Sorry!","rewardedVideoOutOfVideosDescription");
			break;
		case AlertWindowType.userIdNotFound:
			alert.SetContent("User not found!","couldn't find user by userId");
			break;
		default:
			alert.SetContent("Oops!","Something strange occured.");
			break;
		}
		
		// Types that did not name their buttons get a single Ok button.
		if (!buttonNamesAlreadyIsSet){
			alert.SetButtonNames("Ok",null);
		}
		
		alert.SetIsAlertWindow();
		if (sender != null){
			// The same retry method is used for confirm. For types that also set a cancel
			// callback, both buttons therefore run the retry.
			alert.SetConfirmCallback(sender,retryMethod,methodParameter);
		}
		InsertWindowAsChild(alert,WindowPosition.Center);
		if (SWGM.shared.gameScene == GameScene.MainScene){
			// MainScene forces x and y to 0 while keeping the stacking z, overriding the prefab
			// offset applied by the Center insertion.
			alert.transform.localPosition = new Vector3(0f,0f,alert.transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// Plain WindowAlert with caller text; the saved debug error is appended in the same way as in
	/// the enum-based overload.
	/// </summary>
	public void ShowAlertWindow(string headline,string description){
		WindowAlert alert = CreateAlertWindow();
		if (SWProjectSettings.showDebugLog && (tempError != null)){
			description += "\n\n" + SWMiniJSON.jsonEncode(tempError);
			tempError = null;
		}
		alert.SetContent(headline,description);
		InsertWindowAsChild(alert,WindowPosition.Center);
	}

	public bool HandleErrorWindow(Hashtable htResult){
		// Shorthand with no retry target, so error alerts offer no retry.
		return HandleErrorWindow(htResult, null,null,null, 0);
	}
	
	/// <summary>
	/// Returns true when the response is null or has neither "error" nor "errors", so the caller
	/// may go on. Otherwise it hides the indicators, shows at most one alert and returns false;
	/// callers use this to abort. A positive errorCode from the caller skips all inspection and
	/// shows that code. The retry target is passed on to the alert.
	/// </summary>
	public bool HandleErrorWindow(Hashtable htResult, GameObject sender,string retryMethod, object methodParameter = null,int errorCode = 0){
		if (htResult != null){
			if (htResult.ContainsKey("error") || htResult.ContainsKey("errors")){
				HideProgressIndicator();
				
				GameSparksController.InterruptActivityIndicator();
				if (errorCode > 0){
					ShowAlertWindow(AlertWindowType.errorCode,sender,retryMethod,methodParameter,errorCode);
					return false;
				}
				Hashtable error = null;
				try
				{
					// The error table is cast to Hashtable; tempError keeps it for the debug text
					// in ShowAlertWindow.
					error = (Hashtable)htResult["error"];
					tempError = error;
				}catch (UnityException e){
					Debug.Log("Exception:" + e.Message.ToString());
				}
				// A string "errors" value only produces an alert for NOT_CONNECTED. A 5-second
				// internet check decides between the no-internet and server alerts and bumps the
				// matching session counter. Any other string returns false without a window.
				if (error == null && htResult.ContainsKey("errors")){
					string strError = (string)htResult["errors"];
					tempError = htResult["errors"] as Hashtable;
					if (strError.Equals("NOT_CONNECTED")){
						if (!SWHelper.HasInternetConnection(5f)){
							SWTracking.trackEvent("SWERROR:NoInternetConnection");
							SWGM.shared.sessionErrorNoInternetConnection += 1;
							ShowAlertWindow(AlertWindowType.noInternetConnection,sender,retryMethod,methodParameter);
						}else{
							SWTracking.trackEvent("SWERROR:NotConnectedToServer");
							SWGM.shared.sessionErrorNotConnectedToServer += 1;
							ShowAlertWindow(AlertWindowType.notConnectedToServer,sender,retryMethod,methodParameter);
						}
					}
					return false;
				}
				// An "error" key holding null ends in the generic undefined-error alert.
				if (error == null){
					ShowAlertWindow(AlertWindowType.undefinedError,sender,retryMethod,methodParameter);
				}else{
					//timeout
					if (error.ContainsKey("error")){
						string strError = SWHelper.SafeStringCast(error["error"]);
						if (strError.Equals("timeout")){
							// Timeout alerts are skipped while another alert is visible, but the
							// method still returns false.
							if (!WindowConfirm.alertWindowIsShown){
								if (!SWHelper.HasInternetConnection(5f)){
									SWTracking.trackEvent("SWERROR:NoInternetConnection");
									SWGM.shared.sessionErrorNoInternetConnection += 1;
									ShowAlertWindow(AlertWindowType.noInternetConnection,sender,retryMethod,methodParameter);
								}else{
									ShowAlertWindow(AlertWindowType.timeout5sec,sender,retryMethod,methodParameter);
									SWGM.shared.sessionErrorTimeOut += 1;
									SWTracking.trackEvent("SWERROR:Timeout");
								}
							}
						}
					}else
					if (error.ContainsKey("ERRORCODE")){
						// A nested code is read from ERRORCODE.code, and a missing code becomes
						// -1, which ShowAlertWindow turns into the undefined-code text.
						Hashtable htErrorcode = (Hashtable)error["ERRORCODE"];
						if (htErrorcode.ContainsKey("code")){
							errorCode = SWHelper.SafeIntCast(htErrorcode["code"]);
							SWTracking.trackEvent("SWERROR:ErrorCode_" + errorCode);
						}else{
							errorCode = -1;
						}
						ShowAlertWindow(AlertWindowType.errorCode,sender,retryMethod,methodParameter,errorCode);
					}else
					//timeout
					if (error.Contains("timeout")){
						if (!WindowConfirm.alertWindowIsShown){
							if (!SWHelper.HasInternetConnection(5f)){
								SWTracking.trackEvent("SWERROR:NoInternetConnection");
								SWGM.shared.sessionErrorNoInternetConnection += 1;
								ShowAlertWindow(AlertWindowType.noInternetConnection,sender,retryMethod,methodParameter);
							}else{
								ShowAlertWindow(AlertWindowType.timeout5sec,sender,retryMethod,methodParameter);
								SWGM.shared.sessionErrorTimeOut += 1;
								SWTracking.trackEvent("SWERROR:Timeout");
							}
						}
					}else
					if (error.Contains("currency1")){
						string result = (string) error["currency1"];
						// Only the two listed values act; any other currency1 value returns false
						// with no alert.
						if (result.Equals("INSUFFICIENT_FUNDS")){
							ShowAlertWindow(AlertWindowType.insufficientCurrency1);
						}else
						if (result.Equals("NOT_AVAILABLE")){
							// NOT_AVAILABLE is shown as the fixed error code 7 with the caller's
							// retry target.
							ShowAlertWindow(AlertWindowType.errorCode,sender,retryMethod,methodParameter,7);
						}
					}else
					if (error.Contains("currency2")){
						string result = (string) error["currency2"];
						if (result.Equals("INSUFFICIENT_FUNDS")){
							ShowAlertWindow(AlertWindowType.insufficientCurrency2);
						}
					}else
					if (error.Contains("currency3")){
						string result = (string) error["currency3"];
						if (result.Equals("INSUFFICIENT_FUNDS")){
							ShowAlertWindow(AlertWindowType.insufficientCurrency3);
						}
					}else
					if (error.Contains("currency6")){
						string result = (string) error["currency6"];
						if (result.Equals("INSUFFICIENT_FUNDS")){
							ShowAlertWindow(AlertWindowType.insufficientCurrency6);
						}
					}else
					if (error.Contains("INSUFFICIENT_VITEMS")){
						ShowAlertWindow(AlertWindowType.insufficientFusionGems);
					}else
					if (error.Contains("notoken")){
						// A notoken error shows the same not-enough-coins alert as currency1.
						ShowAlertWindow(AlertWindowType.insufficientCurrency1);
					}else if (error.Contains("accessToken")){
						string result = (string) error["accessToken"];
						if (result.Equals("NOTAUTHENTICATED")){
							ShowAlertWindow(AlertWindowType.facebookNotAuthenticated);
						}
					}else if (error.Contains("authentication")){
						string result = (string) error["authentication"];
						if (result.Equals("NOTAUTHORIZED")){
							ShowAlertWindow(AlertWindowType.notAuthorized);
						}else{
							ShowAlertWindow(AlertWindowType.undefinedError,sender,retryMethod,methodParameter);
						}
					}else if (error.Contains("currentUser")){
						// NOTSOCIAL, and the "silent" key below, deliberately show nothing but
						// still report failure to the caller.
						string result = (string) error["currentUser"];
						if (result.Equals("NOTSOCIAL")){
							//do nothing
						}
					}else if (error.ContainsKey("silent")){
						//do nothing
					}else if (error.Contains("timer")){
						string result = (string) error["timer"];
						if (result.Equals("notfinished")){
							ShowAlertWindow(AlertWindowType.timerNotFinished);
						}
					}else if (error.Contains("shortCode")){
						string result = (string) error["shortCode"];
						// The file-not-found alert appears only when the caller supplied a retry
						// method; otherwise this error is silent.
						if (result.Equals("NOTFOUND") && retryMethod != null){
							ShowAlertWindow(AlertWindowType.fileNotFound,sender,retryMethod,methodParameter);
						}
					}else if (error.Contains("verificationError")){
						string result = (string) error["verificationError"];
						// The server's verification text is put straight into a plain alert.
						ShowAlertWindow("Verification Error","Verification Error: " + result);
						SWTracking.trackEvent("SWERROR:VerificationError");
					}else if (error.Contains("NO_INTERNETCONNECTION")){
						ShowAlertWindow(AlertWindowType.noInternetConnection,sender,retryMethod,methodParameter);
						SWTracking.trackEvent("SWERROR:NoInternetConnection");
					}else if (error.Contains("USER_ID_NOT_FOUND")){
						ShowAlertWindow(AlertWindowType.userIdNotFound,sender,retryMethod,methodParameter);
						SWTracking.trackEvent("SWERROR:userIdNotFound");
					}else if (error.ContainsKey("REWARDEDVIDEO_EXCEEDED_TRIES")){
						ShowAlertWindow(AlertWindowType.rewardedVideoOutOfVideos,sender,retryMethod,methodParameter);
					}else{
						ShowAlertWindow(AlertWindowType.undefinedError,sender,retryMethod,methodParameter);
					}
				}
				return false;
			}
		}
		
		// Also reached for a null response, so callers treat a null response as success.
		return true;
	}

	/// <summary>
	/// Reads scriptData.swMessages from a server response and opens one window per message, in list
	/// order. htData itself must not be null.
	/// </summary>
	public void HandleSWMessagesWindow(Hashtable htData){
		if (htData.ContainsKey("scriptData")){
			Hashtable htScriptData = (Hashtable)htData["scriptData"];
			if (htScriptData != null){
				if (htScriptData.ContainsKey("swMessages")){
					ArrayList alMsgs = (ArrayList)htScriptData["swMessages"];
					foreach (Hashtable htMsg in alMsgs){
						CreateSWMessageWindow(htMsg);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Dispatches one server message descriptor on messageType. Optional fields (title,
	/// description, reward, placeholder, data) default to null, and unknown types, or a missing
	/// messageType, open nothing. Many types take their insertion order from data.windowOrder.
	/// </summary>
	private void CreateSWMessageWindow(Hashtable htData){
		if (htData.ContainsKey("messageType")){
			string messageType = (string) htData["messageType"];
			string title = htData.ContainsKey("title") ? (string)htData["title"] : null;
			string description = htData.ContainsKey("description") ? (string)htData["description"] : null;
			Hashtable htReward = htData.ContainsKey("reward") ? (Hashtable)htData["reward"] : null;
			Hashtable htPlaceholder = htData.ContainsKey("placeholder") ? (Hashtable)htData["placeholder"] : null;
			Hashtable htAdditionalData = htData.ContainsKey("data") ? (Hashtable)htData["data"] : null;

			if (messageType.Equals("friendpointsReward")){
				WindowReward rewardWindow = CreateRewardWindowWithDescription();
				// friendpointsReward also raises the currency and power-up shop update events, so
				// the amounts on screen follow the reward.
				rewardWindow.InitWithContent(htReward);
				
				rewardWindow.SetRawHeadline(GetLocalizedPlaceholderExchangedString(title, htPlaceholder));
				rewardWindow.textDescription.text = GetLocalizedPlaceholderExchangedString(description, htPlaceholder);
				
				InsertWindowAsChild(rewardWindow);
				
				SWGM.shared.RaiseEvent_UpdateCurrencies();
				SWGM.shared.RaiseEvent_UpdatePurchasablePowerUpShop();
			}else if (messageType.Equals("moreheartsInfo")){
				WindowAlert alert = CreateAlertWindow();
				alert.SetContentRaw(GetLocalizedPlaceholderExchangedString(title, htPlaceholder), 
				                    GetLocalizedPlaceholderExchangedString(description, htPlaceholder));
				InsertWindowAsChild(alert);
			}else if (messageType.Equals("startupMessage")){
				WindowAlert alert = CreateAlertWindowBig();
				alert.SetContentRaw(GetLocalizedPlaceholderExchangedString(title, htPlaceholder), 
				                    GetLocalizedPlaceholderExchangedString(description, htPlaceholder));
				InsertWindowAsChild(alert);
			}else if (messageType.Equals("dailyMissionCompletedInfo")){
				WindowDailyMission win = CreateDailyMissionWindow();
				win.SetIsCompleted();
				InsertWindowAsChild(win,WindowPosition.CenterButUseWindowLocalY);
			}else if (messageType.Equals("scoreReward")){
				WindowReward rewardWindow = CreateRewardWindowWithDescription();
				rewardWindow.InitWithContent(htReward);
				
				// scoreReward localizes its title without placeholder exchange and uses SWHelper's
				// placeholder method instead of the static one in this class.
				rewardWindow.SetRawHeadline(SWHelper.GetLocalizedString(title));
				rewardWindow.textDescription.text = SWHelper.GetLocalizedPlaceholderExchangedString(description, htPlaceholder);
				
				InsertWindowAsChild(rewardWindow,WindowPosition.CenterButUseWindowLocalY);
			}else if (messageType.Equals("heartsrefilledInfo")){
				WindowAlert alert = CreateAlertWindow();
				alert.SetContent(title,description);
				InsertWindowAsChild(alert,WindowPosition.CenterButUseWindowLocalY);
			}else if (messageType.StartsWith("rewardWithDescription")){
				WindowReward rewardWindow = CreateRewardWindowWithDescription();
				rewardWindow.InitWithContent(htReward);

				rewardWindow.SetRawHeadline(GetLocalizedPlaceholderExchangedString(title, htPlaceholder));
				rewardWindow.textDescription.text = GetLocalizedPlaceholderExchangedString(description, htPlaceholder);
				string order = null;
				if (htAdditionalData != null){
					SetAdditionalWindowProperties(rewardWindow,htAdditionalData,rewardWindow.textDescription);
					// A missing windowOrder key gives a null order, which is replaced by "child"
					// below.
					order = SWHelper.SafeStringCast(htAdditionalData["windowOrder"]);

					if ((htAdditionalData.ContainsKey("showTreasureChest")) && (bool)htAdditionalData["showTreasureChest"]){
						rewardWindow.SetTreasureAnimation();
					}
				}
				// Called even when htAdditionalData is null; the reward window has to cope with
				// that.
				rewardWindow.SetGuiElementContent(htAdditionalData);
				if (order == null){
					order = "child";
				}
				InsertWindow(rewardWindow,order);
			}else if (messageType.Equals("defaultReward")){

				WindowReward rewardWindow = CreateRewardWindow();
				rewardWindow.InitWithContent(htReward);
				
				if (title != null){
					rewardWindow.SetRawHeadline(SWHelper.GetLocalizedString(title));
				}
				
				string order = null;
				if (htAdditionalData != null){
					SetAdditionalWindowProperties(rewardWindow,htAdditionalData,rewardWindow.textDescription);
					if ((htAdditionalData.ContainsKey("showTreasureChest")) && (bool)htAdditionalData["showTreasureChest"]){
						rewardWindow.SetTreasureAnimation();
					}
					order = SWHelper.SafeStringCast(htAdditionalData["windowOrder"]);
				}
				rewardWindow.SetGuiElementContent(htAdditionalData);
				if (order == null){
					order = "child";
				}
				InsertWindow(rewardWindow,order);
			}else if (messageType.Equals("bigConfirm") || messageType.Equals("confirm") || messageType.Equals("reviewPrompt")){
				WindowConfirm win = null;
				if (messageType.Equals("bigConfirm")){
					win = CreateConfirmWindowBig();
				}else{
					win = CreateConfirmWindow();
				}
				win.SetContentRaw(GetLocalizedPlaceholderExchangedString(title, htPlaceholder), 
				                  GetLocalizedPlaceholderExchangedString(description, htPlaceholder));
				
				if (messageType.Equals("reviewPrompt")){
					// reviewPrompt wires the confirm button, by method name, to
					// SWMessageCallback_rateGame on this object.
					win.SetConfirmCallback(this.gameObject, "SWMessageCallback_rateGame");
				}
				
				string confirmButtonName = null;
				string cancelButtonName = null;
				string order = null;
				if (htAdditionalData != null){
					confirmButtonName = SWHelper.SafeStringCast(htAdditionalData["confirmButton"]);
					cancelButtonName = SWHelper.SafeStringCast(htAdditionalData["cancelButton"]);
					SetAdditionalWindowProperties(win,htAdditionalData,win.textDescription);
					order = SWHelper.SafeStringCast(htAdditionalData["windowOrder"]);
				}
				// Both names stay null when no data was sent; how the window treats null names
				// depends on WindowConfirm.
				win.SetButtonNames(confirmButtonName,cancelButtonName);
				
				// Unlike the other options, soundOnPoppedIn is read from the top-level message
				// rather than from its data table.
				if (htData.ContainsKey("soundOnPoppedIn")){
					win.SetSoundToPlayOnPoppedIn(SWHelper.SafeStringCast(htData["soundOnPoppedIn"]));
				}
				win.SetGuiElementContent(htAdditionalData);
				InsertWindow(win,order);
			}else if (messageType.Equals("facebookLoginPrompt")){
				WindowFacebookLogin win = CreateFacebookLoginWindow();
				
				string order = null;
				if (htAdditionalData != null){
					SetAdditionalWindowProperties(win,htAdditionalData);
					order = SWHelper.SafeStringCast(htAdditionalData["windowOrder"]);
				}
				if (order == null){
					order = "child";
				}
				InsertWindow(win,order);
			}
		}
	}
	
	/// <summary>
	/// Applies optional server-supplied layout and behaviour keys to a window. The image is set
	/// only when scImage is present. Action and track-event strings are set per button. Text tweaks
	/// apply only when a description mesh is passed. Flag values must be stored as bool, because
	/// they are cast directly.
	/// </summary>
	private void SetAdditionalWindowProperties(Window window, Hashtable htAdditionalData, tk2dTextMesh textDescription = null){
		if (htAdditionalData.ContainsKey("scImage")){
			string downloadPath = SWHelper.SafeStringCast(htAdditionalData["scImage"]);
			Hashtable htOffsetImage = (Hashtable)htAdditionalData["offsetImage"];
			// offsetImage may be absent or lack an axis; each missing axis stays 0.
			float offsetX = 0f; float offsetY =0f;
			if (htOffsetImage != null){
				if (htOffsetImage.ContainsKey("x")){
					offsetX = SWHelper.SafeFloatCast(htOffsetImage["x"]);
				}
				if (htOffsetImage.ContainsKey("y")){
					offsetY = SWHelper.SafeFloatCast(htOffsetImage["y"]);
				}
			}
			window.SetDownloadableImage(downloadPath, new Vector2(offsetX,offsetY));
			
			if (htAdditionalData.ContainsKey("scaleImage")){
				// These 0.5 defaults apply only to axes missing from a present scaleImage. With no
				// scaleImage key at all, SetDownloadableImageScale is not called.
				float scaleX = 0.5f;
				float scaleY = 0.5f;
				Hashtable scaleImage = (Hashtable)htAdditionalData["scaleImage"];
				if (scaleImage.ContainsKey("x")){
					scaleX = SWHelper.SafeFloatCast(scaleImage["x"]);
				}
				if (scaleImage.ContainsKey("y")){
					scaleY = SWHelper.SafeFloatCast(scaleImage["y"]);
				}
				window.SetDownloadableImageScale(scaleX, scaleY);
			}
		}
		if (htAdditionalData.ContainsKey("anchorDesc")){
			window.SetDescriptionAnchor(SWHelper.SafeStringCast(htAdditionalData["anchorDesc"]));
		}
		if (htAdditionalData.ContainsKey("onConfirmAction")){
			// Names are mapped through GetGameAction, which throws for names that are not
			// GameAction members.
			window.OnConfirmGameAction = GetGameAction(SWHelper.SafeStringCast(htAdditionalData["onConfirmAction"]));
		}
		if (htAdditionalData.ContainsKey("onCancelAction")){
			window.OnCancelGameAction = GetGameAction(SWHelper.SafeStringCast(htAdditionalData["onCancelAction"]));
		}
		if (htAdditionalData.ContainsKey("onConfirmActionData")){
			window.OnConfirmGameActionData = (Hashtable)htAdditionalData["onConfirmActionData"];
		}
		if (htAdditionalData.ContainsKey("onCancelActionData")){
			window.OnCancelGameActionData = (Hashtable)htAdditionalData["onCancelActionData"];
		}
		if (htAdditionalData.ContainsKey("onConfirmTrackEvent")){
			window.onConfirmTrackEvent = SWHelper.SafeStringCast(htAdditionalData["onConfirmTrackEvent"]);
		}
		if (htAdditionalData.ContainsKey("onCancelTrackEvent")){
			window.onCancelTrackEvent = SWHelper.SafeStringCast(htAdditionalData["onCancelTrackEvent"]);
		}
		if (htAdditionalData.ContainsKey("onConfirmType")){
			string type = SWHelper.SafeStringCast(htAdditionalData["onConfirmType"]);
			window.SetButtonConfirmType(type);
		}
		if (htAdditionalData.ContainsKey("onCancelType")){
			string type = SWHelper.SafeStringCast(htAdditionalData["onCancelType"]);
			window.SetButtonCancelType(type);
		}
		if (htAdditionalData.ContainsKey("onConfirmButtonData")){
			Hashtable ht = (Hashtable)htAdditionalData["onConfirmButtonData"];
			window.SetButtonConfirmData(ht);
		}
		if (htAdditionalData.ContainsKey("onCancelButtonData")){
			Hashtable ht = (Hashtable)htAdditionalData["onCancelButtonData"];
			window.SetButtonCancelData(ht);
		}
		
		if (textDescription != null){
			if (htAdditionalData.ContainsKey("textScale")){
				// Missing textScale axes keep the mesh's current scale; x 0.3 alone gives (0.3,
				// old y, old z).
				float scaleX = textDescription.scale.x;
				float scaleY = textDescription.scale.y;
				Hashtable textScale = (Hashtable)htAdditionalData["textScale"];
				if (textScale.ContainsKey("x")){
					scaleX = SWHelper.SafeFloatCast(textScale["x"]);
				}
				if (textScale.ContainsKey("y")){
					scaleY = SWHelper.SafeFloatCast(textScale["y"]);
				}
				textDescription.scale = new Vector3(scaleX,scaleY,textDescription.scale.z);
			}
			if (htAdditionalData.ContainsKey("textOffset")){
				// Missing textOffset axes fall back to 0 rather than to the current offset.
				float offsetX = 0f;
				float offsetY = 0f;
				Hashtable textOffset = (Hashtable)htAdditionalData["textOffset"];
				if (textOffset.ContainsKey("x")){
					offsetX = SWHelper.SafeFloatCast(textOffset["x"]);
				}
				if (textOffset.ContainsKey("y")){
					offsetY = SWHelper.SafeFloatCast(textOffset["y"]);
				}
				window.SetDescriptionOffset(new Vector3(offsetX,offsetY,0f));
			}
			if (htAdditionalData.ContainsKey("wordWrap")){
				int wordWrap = SWHelper.SafeIntCast(htAdditionalData["wordWrap"]);
				textDescription.wordWrapWidth = wordWrap;
			}
			if (htAdditionalData.ContainsKey("lineSpacing")){
				float lineSpacing = SWHelper.SafeFloatCast(htAdditionalData["lineSpacing"]);
				textDescription.LineSpacing = lineSpacing;
			}
		}
		
		if (htAdditionalData.ContainsKey("hideCloseButton") && (bool)htAdditionalData["hideCloseButton"]){
			window.HideCloseButton();
		}
		if (htAdditionalData.ContainsKey("hideConfirmButton") && (bool) htAdditionalData["hideConfirmButton"]){
			window.HideConfirmButton();
		}
		
		if (htAdditionalData.ContainsKey("nextWindowIsTut") && (bool)htAdditionalData["nextWindowIsTut"]){
			// Only raises the flag; nothing here lowers it again.
			nextWindowHasTutFinger = true;
		}
	}

	/// <summary>
	/// Review-prompt confirm: sets the server flag fHasRated to 1, then opens the ratings link
	/// chosen by SWProjectSettings.androidVersion. The link opens once the response arrives,
	/// whatever the response holds, since HandleErrorWindow's result is not checked.
	/// </summary>
	private void SWMessageCallback_rateGame(){
		Hashtable gameSparksData = new Hashtable();
		gameSparksData.Add("flagName","fHasRated");
		gameSparksData.Add("set",1);
		
		ShowProgressIndicator();
		
		GameSparksController gsc = GameSparksController.current;
		gsc.StartEventTimer("EVT_SETUSERFLAG");
		gsc.SendAsyncEventRequest("EVT_SETUSERFLAG", gameSparksData, response => {
			gsc.StopTimer();
			Hashtable htResult = GameSparksController.DictionaryToHashtable(response);
			gsc.HandleCommonResponse(htResult);
			HandleErrorWindow(htResult);
			
			HideProgressIndicator();
			
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon){
				Application.OpenURL(SWGM.constants.URL_ratingsLink_ANDROID_AMAZON);
			}else{
				Application.OpenURL(SWGM.constants.URL_ratingsLink_ANDROID_GOOGLE);
			}
		
		}, false);
	}

	/// <summary>
	/// Localizes sourceString through Lang.GetText, with the key itself as fallback, then replaces
	/// each placeholder key with its value; null input returns null. Example: "Win #n#" with
	/// {"#n#":"5"} gives "Win 5". For "$price$", the value is a product id and the localized price
	/// goes in, or "&lt;NA&gt;" when UniBillWrapper has no item or price. When
	/// UniBillWrapper.current is null, PlayphoneWrapper is asked for the price.
	/// </summary>
	public static string GetLocalizedPlaceholderExchangedString(string sourceString, Hashtable htPlaceholder){
		if (sourceString == null){
			return null;
		}
		string localizedString = Lang.GetText(SWGM.constants.LocDefault,sourceString,sourceString);
		if (htPlaceholder != null){
			// Hashtable key order is unspecified, so placeholders whose texts overlap may be
			// replaced in any order.
			foreach (string key in htPlaceholder.Keys){
				//special case for in app purchases if they arent available by unibill, they might be by playphone
				if (key.Equals("$price$")){
					if (UniBillWrapper.current != null){
						PurchasableItem pItem = UniBillWrapper.current.GetConsumablePurchasableItem(SWHelper.SafeStringCast(htPlaceholder[key]));
						if ((pItem != null) && (pItem.localizedPriceString != null)){
							localizedString = localizedString.Replace(key, pItem.localizedPriceString);
						}else{
							localizedString = localizedString.Replace(key,"<NA>");
						}
					}else{
						localizedString = localizedString.Replace(key,PlayphoneWrapper.GetPriceForInAppProduct(SWHelper.SafeStringCast(htPlaceholder[key])));
					}
				}else{
					localizedString = localizedString.Replace(key,SWHelper.SafeStringCast(htPlaceholder[key]));
				}
			}
		}
		
		return localizedString;
	}

	/// <summary>
	/// High-score messages kept by HandleGameSparksMessage until ProcessGameSparksMessages shows
	/// them.
	/// </summary>
	private ArrayList listStoredGameSparksMessages = new ArrayList();
	
	/// <summary>
	/// Feeds a made-up high-score message for the current social leaderboard (score 12345, no
	/// friends passed) through the normal handler, so it ends up buffered like a real one.
	/// </summary>
	public void TEST_ShowBoastMessage(){
		Hashtable htMessage1 = new Hashtable();
		htMessage1.Add("@class",".NewHighScoreMessage");
		
		htMessage1.Add("leaderboardData",new Hashtable(){{"score",12345},
														{"uniqueId",SWUserData.shared.CurrentSocialLeaderboardShortCode}});
		htMessage1.Add("rankDetails",new Hashtable(){{"friendsPassed",new ArrayList()}});
		
		HandleGameSparksMessage(htMessage1);
	}
	
	public void HandleGameSparksMessage(Hashtable htMessage){
		//special cases
		string keepNotificationMessage = "youve got mail!";
		bool doAddNotification = true;
		
		if (htMessage == null){
			Debug.LogError("message is NULL");
			return;
		}else
		if (htMessage.ContainsKey("@class") && ((string)htMessage["@class"]).Equals(".NewHighScoreMessage")){
			if (htMessage.ContainsKey("leaderboardData")){
				Hashtable htLeaderboardData2 = (Hashtable)htMessage["leaderboardData"];
				
				if (htMessage.ContainsKey("rankDetails") 
					&& ((Hashtable)htMessage["rankDetails"]).ContainsKey("friendsPassed")
					&& htLeaderboardData2.ContainsKey("uniqueId") && ((string)htLeaderboardData2["uniqueId"]).Equals(SWUserData.shared.CurrentSocialLeaderboardShortCode)){
					
					// Buffered but not shown yet; ProcessGameSparksMessages creates the boast
					// windows later.
					listStoredGameSparksMessages.Add(htMessage);
				}
			}
		}else if (htMessage.ContainsKey("@class") && ((string)htMessage["@class"]).Equals(".ScriptMessage")){
			Hashtable htData = (Hashtable)htMessage["data"];
			
			if (htData != null){
				if (htData.ContainsKey("swMessageId") 
				    && SWHelper.SafeStringCast(htData["swMessageId"]).Equals("contestGameFinishedMessage")){
					keepNotificationMessage = "a contest is finished!";
					// Finished contests bypass the ordinary message notification and update the
					// finished-contest notification instead.
					doAddNotification = false;
					if (SWGM.shared.ssc != null){
						Hashtable htGSContest = (Hashtable)htData["contestData"];
						if (htGSContest != null){
							if (SWUserData.shared.listDailyLeagueFinishedContests == null){
								SWUserData.shared.listDailyLeagueFinishedContests = new ArrayList();
							}
							
							if (SWUserData.shared.listDailyLeagueFinishedContests != null){
								SWUserData.shared.listDailyLeagueFinishedContests.Add(htGSContest);
							
								SWGM.shared.ssc.UpdateFinishedContestNotification();
								
								if (htGSContest.ContainsKey("id")){
									SWUserData.shared.RemoveContestFromOpenDailyLeagueList(SWHelper.SafeLongCast(htGSContest["id"]));
								}
								
								SWGM.shared.ssc.dailyLeagueFinishedContestController.ForceLeaderboardReset();
								
								//############################DISMISS MESSAGE#########################
								if (htMessage.ContainsKey("messageId")){
									// The dismiss request goes out only after the contest is
									// stored locally, and only when the message has a messageId.
									GameSparksController.current.SendAsyncDismissMessageRequest(SWHelper.SafeStringCast(htMessage["messageId"]));
								}
							}
						}
					}
				}
			}
		}
		
		if (SWGM.shared.ssc != null){
			if (doAddNotification){
				SWGM.shared.ssc.UpdateMessageNotification(htMessage);
			}
			MessageDisplayController.SetMessage(SWHelper.GetLocalizedString(keepNotificationMessage));
		}
	}
	
	/// <summary>
	/// Shows every buffered high-score message as a boast window and then empties the buffer, so
	/// each one is shown once.
	/// </summary>
	public void ProcessGameSparksMessages(){
		foreach(Hashtable htMessage in listStoredGameSparksMessages){
			ProcessGameSparksMessage(htMessage);
		}
		listStoredGameSparksMessages.Clear();
	}
	
	/// <summary>
	/// Re-checks the buffering conditions (current leaderboard, friendsPassed present) before
	/// inserting a boast window as a child.
	/// </summary>
	public void ProcessGameSparksMessage(Hashtable htMessage){
		if (htMessage.ContainsKey("@class") && ((string)htMessage["@class"]).Equals(".NewHighScoreMessage")){ //check for boast
			if (htMessage.ContainsKey("leaderboardData")){
				Hashtable htLeaderboardData = (Hashtable)htMessage["leaderboardData"];
				
				int onlyOneProcessingScore = SWHelper.SafeIntCast(htLeaderboardData["score"]);

				if (htMessage.ContainsKey("rankDetails") 
				    && ((Hashtable)htMessage["rankDetails"]).ContainsKey("friendsPassed")
				    && htLeaderboardData.ContainsKey("uniqueId") && ((string)htLeaderboardData["uniqueId"]).Equals(SWUserData.shared.CurrentSocialLeaderboardShortCode)
				    && htLeaderboardData.ContainsKey("score") && (SWHelper.SafeIntCast(htLeaderboardData["score"]) == onlyOneProcessingScore)){
					WindowBoastScore boastWindow = CreateBoastScoreWindow();
					boastWindow.InitWithContent(htMessage);
					
					InsertWindowAsChild(boastWindow,WindowPosition.CenterButUseWindowLocalY);
				}
			}
		}
	}
}
