/*
 * Runs the start scene: it hides the interface, loads server data step by step, shows the store or
 * rankings view, and sends the player into a game. A PlayMaker state machine on the same
 * GameObject drives the flow, and the private steps report back to it with events such as
 * "GameSparks: Request Successful", "YES"/"NO" or "DONE". Each server reply is turned into a
 * Hashtable, passed through the controller's common handler and the window manager's error check,
 * then stored in the shared SWUserData, SWVStoreData or SWGM singletons before the next event
 * fires. The GameSparks and Facebook controllers sit in static fields, so they outlive scene
 * reloads. Many callbacks are given as method-name strings, so renaming such a method silently
 * breaks its caller.
 */
using UnityEngine;
using System.Collections;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GameSparks.Api.Requests;
using System;
using DarkTonic.MasterAudio;
using System.Collections.Generic;

/// <summary>
/// Scene controller whose public fields are wired in the Inspector. Most private methods are
/// reached through the state machine or by name from window callbacks, not from code in this class.
/// </summary>
public class StartSceneController : MonoBehaviour {
	
	/// <summary>
	/// When false, AddGameSparksController creates no controller and GameSparks_ControllerAvailable
	/// answers "NO" to the state machine.
	/// </summary>
	public bool EnableGameSparks 			= true;
	public GameObject splashScreen;
	public MasterAudioWrapper refMAWPrefab;
	public GameObject topHUD;
	public GameObject viewStore;
	public GameObject viewRankings;
		
	public GameObject statusConnection;
	public tk2dTextMesh textStatus;
	
	public tk2dTextMesh hudTextCoins;
	public tk2dTextMesh hudTextHearts;
	public tk2dTextMesh hudTextSkulls;
	public tk2dTextMesh hudTextGoldDifference;
	
	public GameObject goButtonSkulls;
	public GameObject goButtonCoins;
	
	public GameObject goTimeHearts;
	public tk2dTextMesh tmTimeHearts;
	public tk2dTextMesh tmTimeSLB;
	
	public GeneralRightInterfaceController rvGeneralRightInterfaceController;
	public LeaderboardController leaderboard;
	public LevelUpBarController levelUpBarController;
	public PPUStoreController ppuStoreController;
		
	public tk2dUIProgressBar pbFriendpoints;
	public tk2dTextMesh textFriendpointsTitle;
	public tk2dTextMesh textFriendpointsCount;
	public tk2dTextMesh textButtonLeaderboards;
	
	public StatsOverviewController statsOverview;
	
	public FacebookBadgeController facebookLoginBadge;
	
	public GameObject goFriendLeaderboard;
	public GameObject goDailyLeague;
	
	public GameObject goFinishedContestCounter;
	public tk2dTextMesh textFinishedContestCounter;
	
	public DailyLeagueFinishedController dailyLeagueFinishedContestController;
	
	public GameObject goBottomFriendRankings;
	public GameObject goBottomDailyLeague;
	public tk2dTextMesh textTabFriendsRankings;
	public tk2dTextMesh textTabDailyLeague;
	
	public GameObject goRankingsTab1;
	public GameObject goRankingsTab2;
	
	public GameObject goPlayphoneButton;
	
	/// <summary>
	/// Exposes the static Facebook controller, so every instance of this scene reads the same
	/// object that Awake took from the GameSparks controller.
	/// </summary>
	public FacebookController facebookController {
		get {
			return fbc;
		}
	}
	
	/// <summary>
	/// Found in Awake. Every "SendEvent" call in this class goes through it, so a scene without a
	/// PlayMakerFSM only logs a message in Awake and fails later.
	/// </summary>
	private PlayMakerFSM fsmStartScene;
	private WindowManager windowManager;
	
	public bool accountDetailsGathered;
	
	public MapController mapController;
	public CharacterViewController characterViewController;
		
	/// <summary>
	/// Static, so it survives scene loads. Awake searches for or creates a controller only while it
	/// is still null.
	/// </summary>
	static GameSparksController gsc 			= null;
	private static FacebookController fbc;
	 	
	/// <summary>
	/// UTC tick count taken when the app is paused. OnApplicationPause compares it with the time of
	/// the next resume.
	/// </summary>
	long timeMovedInBackground;
	
	[HideInInspector]
	public MessageDisplayController messageDisplayController;
	
	/// <summary>
	/// Holds unique message id strings. Its Count is what UpdateMessageNotification writes to the
	/// mail counter.
	/// </summary>
	private ArrayList _listMessageIds		= new ArrayList();
	
	/// <summary>
	/// Counts down to the next heart. When it finishes it calls
	/// GameSparks_RequestAccountDetailsForTimeCheck by name, and that method restarts it.
	/// </summary>
	private SWTimer timerNextHeart;
	private SWTimer timerSLB;
	
	/// <summary>
	/// Colliders switched off by LockScreen. UnlockScreen turns on only the ones recorded here, so
	/// colliders that were already off stay off.
	/// </summary>
	private ArrayList lockedUIItems;
	/// <summary>
	/// Snapshot of the active power-up keys that PurchasePPU walks through one key per server round
	/// trip.
	/// </summary>
	private ArrayList ppuKeys;
	/// <summary>
	/// Cursor into ppuKeys. It stays at -1 until GameSparks_PurchasePPUs starts a purchase chain
	/// and sets it to 0.
	/// </summary>
	private int curPPUIndex					= -1;
	/// <summary>
	/// The button that the highlight methods pulse. OnDestroy kills its tweens.
	/// </summary>
	private Transform transformHighlight;
	
	/// <summary>
	/// Subscribes in OnEnable and unsubscribes in OnDisable, so currency updates reach the HUD only
	/// while this object is enabled.
	/// </summary>
	private void OnEnable(){
		SWGM.On_UpdateCurrencies += UpdateCurrencies;
	}
	
	private void OnDisable(){
		SWGM.On_UpdateCurrencies -= UpdateCurrencies;
	}
	
	//===================================
	// Threatment after background return
	//===================================
	
	private void OnApplicationPause(bool paused){
		// Pausing stores the UTC ticks. Resuming measures how long the app was away and asks for a
		// restart when that passes the configured limit. While the tutorial is visible, a resume
		// skips the check altogether.
		DateTime localDateTime = DateTime.UtcNow;
		if(paused){
			SWDebug.Log("Going in background:"+localDateTime.ToLongDateString());
			timeMovedInBackground 		= localDateTime.Ticks;
		}else if(!TutorialManager.isVisible){
			SWDebug.Log("Going in foreground "+localDateTime.ToLongDateString());
			// Ticks are 100 ns units, so multiplying by 1e-7 gives seconds. For example, 3 minutes
			// is 1,800,000,000 ticks, which gives 180.
			long diffTime				= Mathf.FloorToInt((localDateTime.Ticks-timeMovedInBackground)*0.0000001f);
			SWDebug.Log("Difftime:"+diffTime+"Ticks:"+localDateTime.Ticks+" time before:"+timeMovedInBackground);
			if(diffTime>SWGM.constants.timeMaxAppInBackgroundWithoutRestart){
				WindowAlert windowAlert = windowManager.CreateAlertWindow();
				windowAlert.SetContent("Attention!","The application has to be restarted!","Ok");
				// The retry button calls RestartApplication by name, so that method must keep its
				// name.
				windowAlert.SetRetry(gameObject, "RestartApplication");
				windowManager.InsertWindowOnTopOfAllOthers(windowAlert);
			}
		}
	}
	
	/// <summary>
	/// Only sets the flag. Nothing in this class reads it.
	/// </summary>
	public void OnGameSparksConnected(){
			
		accountDetailsGathered	= true;
	}
	
	//===================================
	// Restart Application
	//===================================
	
	public void RestartApplication(){
		// The instance wrapper exists so window callbacks, which address methods by name on this
		// GameObject, can reach the static restart.
		StartSceneController.RestartGame();
	}
	
	/// <summary>
	/// Stops audio, closes every window, detaches this controller from SWGM, destroys the window
	/// manager's GameObject and reloads the start-up scene. Windows are closed before their manager
	/// is destroyed, and the window manager steps are skipped when no current manager exists.
	/// </summary>
	public static void RestartGame(){
		Debug.Log("SSC: Restart Application!");
		MasterAudioWrapper mawInstance 	= GameObject.FindObjectOfType(typeof(MasterAudioWrapper)) as MasterAudioWrapper;
		mawInstance.Kill();
		
		WindowManager windowManager 		= WindowManager.current;
		if(windowManager != null){		
			windowManager.ForceCloseAllWindows();
		}
		
		// Clearing the shared reference makes UpdateTimerLastHeart a no-op while the scene is torn
		// down.
		SWGM.shared.ssc = null;
		
		if(windowManager != null){		
			Destroy(windowManager.gameObject);
		}
		
	 	Application.LoadLevel("StartUpScene");
	}
	
	//===================================
	// Init  
	//===================================
	
	private void Awake () {
		// The HUD, store, rankings and right panel are hidden first, so nothing half-initialised
		// shows before the data downloads finish.
		SWDebug.Log("StartScene: Awake");
		DisableInterfaceForStartUp();
		// Seeding the timestamp here means a resume that comes before any pause measures from
		// scene start instead of from zero ticks.
		timeMovedInBackground		= DateTime.UtcNow.Ticks;
		
		windowManager				= WindowManager.current;
		
		// An existing controller in the scene is reused; otherwise one is created from the prefab,
		// if GameSparks is enabled.
		if(gsc == null){
			gsc		= FindObjectOfType(typeof(GameSparksController)) as GameSparksController;	
			if(gsc != null){
				SWDebug.Log("GameSparksController found inscene!!!!");
			}else{
				AddGameSparksController();			
			}
		}
		
		// Take the Facebook controller from GSC
		if(gsc != null && fbc == null){
			// The Facebook controller is a component on the GameSparks controller's GameObject. It
			// is fetched once and then kept in the static field.
			fbc = gsc.GetComponent(typeof(FacebookController)) as FacebookController;
		}
		
		fsmStartScene = GetComponent(typeof(PlayMakerFSM)) as PlayMakerFSM;
		if (!fsmStartScene) {
			SWDebug.Log("No FSM found!");
		}
		
		// The back-reference lets the Facebook controller call into the current scene controller.
		if(fbc != null){
			fbc.ssc = this;
		}
		
		// The timers are built once per instance. Their display objects come from Inspector
		// fields, so those fields must be set before Awake runs.
		if(timerNextHeart == null){
			timerNextHeart = new SWTimer();
			timerNextHeart.GOTimerDisplay = goTimeHearts;
			timerNextHeart.textCounter = tmTimeHearts;
			timerNextHeart.SetCallbackReceiverTimerFinished(gameObject, "GameSparks_RequestAccountDetailsForTimeCheck");
		}
		
		if(timerSLB == null){
			timerSLB = new SWTimer();
			timerSLB.textCounter = tmTimeSLB;
			timerSLB.GOTimerDisplay	= tmTimeSLB.gameObject;
		}

		
		// The splash stays up until HideSplashScreen, which Callback_MapLoaded also calls.
		splashScreen.SetActive(true);
		hudTextGoldDifference.gameObject.SetActive(false);
		
		// Destroy only takes effect at the end of the frame, so the field is cleared at once so
		// later code sees the button as gone.
		if(SWProjectSettings.androidVersion != AndroidVersion.Playphone){
			Destroy(goPlayphoneButton);
			goPlayphoneButton = null;
		}
    }
	
	
	//===================================
	// Timer Methods  
	//===================================
	
	private float _timeSound 			= 0.0f;
	
    /// <summary>
    /// Start this instance.
    /// Called after all awake calls have been finished.
    /// Called once.
    /// </summary>
    /// <returns>void</returns> 
    private void Start() {	
		//Start Translating
		textTabFriendsRankings.text		= SWHelper.GetLocalizedString("friends ranking");
		// The tab and button labels are localised once at start. Their keys are the English texts.
		textTabDailyLeague.text			= SWHelper.GetLocalizedString("Contests");
		textButtonLeaderboards.text		= SWHelper.GetLocalizedString("Leaderboards");
		
		// Creates the audio wrapper only when none survives from an earlier scene, so reloads do
		// not stack several copies.
		if (FindObjectOfType(typeof(MasterAudioWrapper)) == null)  		{
		    Instantiate(refMAWPrefab);
		    SWDebug.Log("Couldn't Find Master Audio Wrapper. Instantiating... ");
		}
		
		SWDebug.Log("SWGM.constants.scaleBackground = " + SWGM.constants.scaleBackground);
		
		// Update scale for background sprite to fit to screen
		GameObject bg = GameObject.Find("StartSceneBackground");
		if(bg != null) {
			tk2dSprite backgroundSprite = GameObject.Find("StartSceneBackground").GetComponent(typeof(tk2dSprite)) as tk2dSprite;
			if(backgroundSprite != null) {
				tk2dCamera cam = FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;		
				// Takes the larger of the height and width ratios so the sprite covers the whole
				// screen, then adds 0.01 so no edge shows. For example, screen 20×12 and sprite
				// 16×10 give max(1.2, 1.25) + 0.01 = 1.26.
				float newScale = Mathf.Max(cam.ScreenExtents.height/backgroundSprite.GetBounds().size.y, cam.ScreenExtents.width/backgroundSprite.GetBounds().size.x)+0.01f;
				backgroundSprite.scale = new Vector3(newScale, newScale, 1.0f);		
			}
		}
				
		// CheckIsComingFromScene reads this marker, so it reports the previous scene only if the
		// state machine calls it before this line runs.
		SWGM.shared.gameScene = GameScene.StartScene;
		
		messageDisplayController			= MessageDisplayController.current;
		messageDisplayController.SetIsVisible(true);
		
		statsOverview.gameObject.SetActive(true);
		
    	if(facebookLoginBadge != null) {
    		facebookLoginBadge.gameObject.SetActive(false);	
    	}
	}
	
	//===================================
	// Update  
	//===================================
	
	public int _curGold { get; set; }
	/// <summary>
	/// The previous gold value drawn by Update. _curGold is a public property because the gold
	/// tween animates it by the name "_curGold", so renaming it breaks TopHud_AnimateGoldChange.
	/// </summary>
	private int _lastGold;
	private GoTween tweenerCount;
	
	/// <summary>
    /// Update this instance.
    /// Called once per frame.
    /// </summary>
    /// <returns>void</returns> 
	private void Update () {		
		
		// Runs every frame: buff timers, message overlay visibility, the Escape exit prompt, and
		// the animated gold counter.
		SWUserData.shared.UpdateActiveBuffTimers();
				
		// Toggle message display depending on active windows
		if(windowManager.curWindow != null || mapController.gameObject.activeInHierarchy || splashScreen.activeSelf){
			messageDisplayController.SetIsVisible(false);
		}else{
			messageDisplayController.SetIsVisible(true);			
		}
						
		// Button Escape pressed		
		if(windowManager.curWindow == null && !mapController.gameObject.activeInHierarchy 
			&& !TutorialManager.isVisible && !_exitWindowIsActive && !windowManager.ProgressIndicatorIsShowing() 
		   && Input.GetKeyUp(KeyCode.Escape)){
		
		   	_exitWindowIsActive	= true;
		
			var windowConfirm	= windowManager.CreateConfirmWindow();
			windowConfirm.SetContent("Exit game", "Do you want to leave the game?");
			windowConfirm.SetButtonNames("Leave", "Resume");
			// "Leave" calls AbortGame and "Resume" calls OnCancelExitWindow, both by name.
			windowConfirm.SetConfirmCallback(gameObject, "AbortGame");
			windowConfirm.SetCancelCallback(gameObject, "OnCancelExitWindow");
			windowManager.InsertWindowOnTopOfAllOthers(windowConfirm);
			
		}
		
		// Redraws the coin text only on frames where the tweened value moved. The coin sound is
		// throttled by adding up frame time on those frames. For example, at 0.03 s per frame the
		// sound plays on the fourth changing frame, and 0.02 s carries over.
		if (_curGold != _lastGold){
			hudTextCoins.text = SWHelper.GetCurrencyFormat(_curGold);
			_lastGold			= _curGold;
			
			_timeSound			+= Time.deltaTime;
			if (_timeSound >= 0.1f){
			
				if (_lastGold < _curGold){
					DarkTonic.MasterAudio.MasterAudio.PlaySound("CoinCollect", 1f, null, 0.0f, "coin1");
				} else {
					DarkTonic.MasterAudio.MasterAudio.PlaySound("CoinCollect", 1f, null, 0.0f, "coin2");
			    }
			    
				_timeSound		-= 0.1f;
			}
		}
	}
	
	/// <summary>
	/// Set by the Escape handler and cleared only by OnCancelExitWindow.
	/// </summary>
	private bool _exitWindowIsActive 		= false;
	
	private void OnCancelExitWindow(){
		_exitWindowIsActive	= false;
	}
	
	/// <summary>
	/// Shows the status line, picks its text from the map progress mode, and then asks the resource
	/// holder to load this scene's resources.
	/// </summary>
	private void LoadAssetBundleResources(){
		ShowConnectionStatus();
		if(MapController.isProgressView){
			SetConnectionStatusText("The journey is the reward");	
		}else{
			SetConnectionStatusText("starting...");	
		}
		ResourceHolder.sharedHolder.LoadResourcesForStartScene();
	}
	
	/// <summary>
	/// Maps the stored scene marker to one of three state machine events. Any value other than
	/// StartUpScene or MainScene counts as coming from the start scene.
	/// </summary>
	private void CheckIsComingFromScene(){
		if(SWGM.shared.gameScene == GameScene.StartUpScene){
			fsmStartScene.SendEvent("Coming from StartUpScene");
		}else if(SWGM.shared.gameScene == GameScene.MainScene){
			fsmStartScene.SendEvent("Coming from MainScene");
		}else{
			fsmStartScene.SendEvent("Coming from StartScene");	
		}
	}
		
	
	/// <summary>
	/// Logs the camera anchors, starts the intro music, applies sound volume, marks the game scene
	/// as not standalone, fixes window z-order, and frees unused memory.
	/// </summary>
	private void Init(){
			
		tk2dCameraAnchor[] anchors = FindObjectsOfType<tk2dCameraAnchor>();
		foreach (tk2dCameraAnchor anchor in anchors) {
			if(anchor.AnchorPoint == tk2dBaseSprite.Anchor.UpperLeft) {
				SWDebug.Log(anchor.name+" = upper left");
			}else{
				SWDebug.Log(anchor.name+" = "+anchor.AnchorPoint);
			}
		}
		SWDebug.Log("Anchors:"+anchors.Length);
		
		if(SWGM.shared.OptionsMusicEnabled){
			// Switches to "Intro" when there is no playlist controller, no current playlist, or a
			// different playlist. This avoids restarting the intro while it is already playing.
			if (MasterAudio.OnlyPlaylistController == null || MasterAudio.OnlyPlaylistController.CurrentPlaylist == null ||(MasterAudio.OnlyPlaylistController != null && MasterAudio.OnlyPlaylistController.CurrentPlaylist != null && !MasterAudio.OnlyPlaylistController.PlaylistName.Equals("Intro"))) {
			  	MasterAudio.PlaylistMasterVolume	= 1.0f;
				MasterAudio.ChangePlaylistByName("Intro");
			}
		}
		
		SWGM.shared.InitSoundVolume();
		
		SWGM.shared.isGameSceneStandalone			= false;
		
		windowManager.AdjustZOrder();	
		
		// Unused assets are released first, then the managed heap is collected. This keeps the
		// start scene light after leaving a game.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	private void InitFacebook(){
		fbc.Init();
	}
		
	/// <summary>
	/// Builds the GameSparks controller from a prefab in Resources. It does nothing when a
	/// controller already exists or GameSparks is disabled.
	/// </summary>
	private void AddGameSparksController(){
		if(gsc == null && EnableGameSparks){
			SWDebug.Log("Init gameSparks");
			GameObject gameSparksObject 			    	= Instantiate(Resources.Load("Prefabs/GameSparksManager")) as GameObject;	
	       	gsc                                             		= gameSparksObject.GetComponent(typeof(GameSparksController)) as GameSparksController;
		}
	}
		
	private void InitTestDataForDebug(){
		SWGM.shared.InitSingletonsTestData();
	}
		
	/// <summary>
	/// Called first in Awake. InitAfterDownloadingData and the view methods turn these parts back
	/// on.
	/// </summary>
	private void DisableInterfaceForStartUp(){
		topHUD.SetActive(false);							
		viewStore.SetActive(false);					
		viewRankings.SetActive(false);						
		rvGeneralRightInterfaceController.HideView();		
	}
	
	//===================================
	// Login/Register
	//===================================
	
	private void LoginDataIsAvailable(){
		// Sends the login event only when credentials were read from disc and both username and
		// password are non-null. Otherwise the state machine shows the login window.
		bool loginDataDownloaded		= SWGM.shared.getUserNameAndPasswordFromDisc();
		if(loginDataDownloaded && SWGM.shared.username != null && SWGM.shared.password != null){	
			fsmStartScene.SendEvent("GameSparks: Login");
		}else{			
			fsmStartScene.SendEvent("Show Login Window");
		}
	}
	
	/// <summary>
	/// Also used by name as the retry target of login errors, so it must keep its name.
	/// </summary>
	private void OpenLoginWindow(){
		WindowLogin windowLogin 		= windowManager.CreateLoginWindow();
		windowManager.InsertWindowOnTopOfAllOthers(windowLogin);					
	}

	/// <summary>
	/// Public so the login and register windows can tell the state machine about success.
	/// </summary>
	public void WindowCallback_LoginSuccessful (){
		fsmStartScene.SendEvent("GameSparks: Login Successful");
	}
	
	public void WindowCallback_RegisterSuccessful (){
		fsmStartScene.SendEvent("GameSparks: Registration Successful");
	}
	
	//===================================
	// Connection Status  
	//===================================
	
	private void ShowConnectionStatus(){
		// The activeInHierarchy checks skip redundant SetActive calls.
		if(!statusConnection.activeInHierarchy){
			statusConnection.SetActive(true);			
		}
	}
	private void HideConnectionStatus(){
		if(statusConnection.activeInHierarchy){
			statusConnection.SetActive(false);
		}
	}
		
	private void SetConnectionStatusText(string newText){
		// The text serves as both the lookup key and the fallback, so a missing translation shows
		// the English text.
		textStatus.text	= Lang.GetText(SWGM.constants.LocDefault, newText, newText);
	}
	
	//===================================
	// GameSparks
	//===================================
		
	//----------------------------------
	//Set Auth Token adress
	//----------------------------------
	
	private void GameSparks_SetAuthToken(){
		// Does nothing when no GameSparks controller exists.
		if(gsc != null){
			gsc.SetAuthToken();
		}
	}
	
	//----------------------------------
	// Login
	//----------------------------------
	
	private void GameSparks_Login(){
		RequestAuthentication();
	}
		
	/// <summary>
	/// Sends a raw authentication request with the stored credentials. It shows the progress
	/// indicator and starts the request timer before sending. The callback stops the timer and
	/// hides the indicator before it branches on errors, so the indicator never outlives the reply.
	/// Success goes through WindowCallback_LoginSuccessful.
	/// </summary>
	private void RequestAuthentication(){
		Hashtable requestHashtable	= new Hashtable();
		requestHashtable.Add("@class", ".AuthenticationRequest");
		requestHashtable.Add("userName", SWGM.shared.username);
		requestHashtable.Add("password", SWGM.shared.password);
				
		windowManager.ShowProgressIndicator();
		gsc.StartTimer(requestHashtable);
		
		gsc.SendAsyncRequest(requestHashtable, (IDictionary<string, object> result) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(result);
			gsc.HandleCommonResponse(ret);
			windowManager.HideProgressIndicator();
			
			// An "UNRECOGNISED" detail gets a specific alert that retries through the login
			// window. Any other detail is logged and, like a missing detail, goes to the generic
			// error window.
			if(ret.Contains("error") ){
				Hashtable htError	= ret["error"] as Hashtable;
				string dtError = htError["DETAILS"] as string;
				if(dtError != null){
					if(dtError.Equals("UNRECOGNISED")){
						WindowAlert windowAlert = windowManager.CreateAlertWindow();
						windowAlert.SetContent("Unknown User","No user with this name or password found!");
						windowAlert.SetRetry(gameObject, "OpenLoginWindow");
						windowManager.InsertWindowAsChild(windowAlert, WindowPosition.UseWindowLocalPosition);					
					}else{
						windowManager.HandleErrorWindow(ret, gameObject, "OpenLoginWindow");
					}
					SWDebug.Log("Error:"+dtError);
				}else{
					// Display errorCode Window
					windowManager.HandleErrorWindow(ret, gameObject, "OpenLoginWindow");
				}
			}else{	
				WindowCallback_LoginSuccessful();
			}
		});
	}
		
	//----------------------------------
	// Authentication
	//----------------------------------
	
	private void GameSparks_Authenticated(){
		// Uses BroadcastEvent, so every state machine in the scene gets the event, not only this
		// one. Nothing is sent when there is no controller.
		if(gsc != null){
			if(gsc.Authenticated()){
				PlayMakerFSM.BroadcastEvent("GameSparks: Login");			
			}else{				
				PlayMakerFSM.BroadcastEvent("GameSparks: DeviceAuth");
			}
		}
	}
	
	//----------------------------------
	// DeviceAuth
	//----------------------------------
	
	private void GameSparks_DeviceAuth() {
		// Uses the SDK's device authentication request. An error shows the error window with a
		// retry that calls this same method by name, and success is broadcast to all state
		// machines.
		SWDebug.Log("Device Auth!");		
		new DeviceAuthenticationRequest().Send((AuthenticationResponse obj) => {
		
			Hashtable hashtable = GameSparksController.DictionaryToHashtable(obj.JSONData);
			if(!windowManager.HandleErrorWindow(hashtable, gameObject, "GameSparks_DeviceAuth")) {
				return;
			}
			PlayMakerFSM.BroadcastEvent("GameSparks: DeviceAuth Succesful");
			
		});
	}

	[Obsolete("Obso!")]
	private IEnumerator DeviceAuth () {
		Hashtable ret = null;		

		if(windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_DeviceAuth")) {
			PlayMakerFSM.BroadcastEvent("GameSparks: DeviceAuth Succesful");		
		}
		yield return null;
	}
	
	//-----------------------------------------
	// Check if user is already authenticated
	//-----------------------------------------
	
	private void GameSparks_UserIsAlreadyAuthenticated(){
		// Any missing controller counts as "NO", so the state machine takes its login path.
		if(gsc != null && gsc.UserIsAuthenticated()){
			fsmStartScene.SendEvent("YES");
		}else{
			fsmStartScene.SendEvent("NO");
		}
	}
		
		
	//-----------------------------------------
	// Facebook
	//-----------------------------------------
	
	public void GameSparks_LikedFacebook(){
		// Sets a server flag after the player likes the Facebook page. The free-offer data is
		// refreshed from the reply. The local flag and any open shop window change only when the
		// server echoes the flag name back in scriptData.
		Hashtable requestHashtable = new Hashtable();
		requestHashtable.Add("flagName","fLikedFacebook");			
		requestHashtable.Add("set", 1);
		
		windowManager.ShowProgressIndicator();
		
		gsc.StartEventTimer("EVT_SETUSERFLAG");
		
		gsc.SendAsyncEventRequest("EVT_SETUSERFLAG", requestHashtable, (IDictionary<string, object> result) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(result);
			gsc.HandleCommonResponse(ret);
			
			windowManager.HideProgressIndicator();
			
			// This overload gets no retry target, so a failed flag request ends here without a
			// retry.
			if(!windowManager.HandleErrorWindow(ret)) {
				return;
			}
					
			SWVStoreData.shared.SetFreeOfferData(ret);
			
			if(ret.ContainsKey("scriptData")) {
        		Hashtable scriptData = ret["scriptData"] as Hashtable;
        		if(scriptData != null && scriptData.ContainsKey("flagSet")) {
        			string flagName		= SWHelper.SafeStringCast(scriptData["flagSet"]);
        			if(flagName.Equals("fLikedFacebook")){
			        	SWUserData.shared.hasLikedFacebook	= true;
			        	//check open shop windows and update content
			        	WindowShop open_shopWindow 		= FindObjectOfType(typeof(WindowShop)) as WindowShop;
						if(open_shopWindow != null){
							open_shopWindow.UpdateContent();
						}
        			}
		        }
	        }
	        
			// Account data and server messages are applied even when scriptData has no flag echo.
			SWUserData.shared.UpdateAccountData(ret);
					
			windowManager.HandleSWMessagesWindow(ret);
		}, false);
	}
	
	//----------------------------------
	// Controller Availability
	//----------------------------------
	
	private void GameSparks_ControllerAvailable() {
		// Reflects only the Inspector switch. Whether a controller object really exists is not
		// checked.
		if(EnableGameSparks){
			fsmStartScene.SendEvent("YES");
		}else{
			fsmStartScene.SendEvent("NO");
		}
	}
	
	//-----------------------------------------
	// Account Details
	//-----------------------------------------
	
	private void GameSparks_getUserAccountDetails(){
		// Unlike most requests here it starts no request timer. A NOTAUTHORIZED reply sends the
		// state machine "GameSparks: NotAuthorized" instead of a success event.
		new GameSparks.Api.Requests.AccountDetailsRequest().Send((AccountDetailsResponse obj) => {
			Hashtable ret = GameSparksController.DictionaryToHashtable(obj.JSONData);
			gsc.HandleCommonResponse(ret);
			
			// A NOTAUTHORIZED authentication error is routed to the FSM instead of an error
			// window. Any other error with an "authentication" key shows the error window with a
			// retry.
			if(ret.Contains("error") || ret.Contains("errors")) {
				Hashtable htError	= ret["error"] as Hashtable;
				if(htError != null && htError.Contains("authentication")) {
					if(!htError["authentication"].Equals("NOTAUTHORIZED")) {
						windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getUserAccountDetails");
					} else {
						fsmStartScene.SendEvent("GameSparks: NotAuthorized");
					}
				} else if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getUserAccountDetails")) {
					return;
				}
			}else {
				SWDebug.Log("AccountDetails:\n");
				// Account details and active power-ups both come from this one reply, and userId
				// is read back from SWUserData only after SetAccountDetails has run.
				SWUserData.shared.SetAccountDetails(ret);
				SWUserData.shared.SetActivePPUs(ret);
				
				//set userId for UserRelated Analytics
				gsc.userId	= SWUserData.shared.userId;
				
				fsmStartScene.SendEvent("GameSparks: Request Successful");						
			}
		});
	}
	
	[Obsolete("Obso since gamesparks V5")]
	private IEnumerator RequestAccountDetails () {
		Hashtable ret = null;		
		
		if(ret.Contains("error") || ret.Contains("errors")) {
			Hashtable htError	= ret["error"] as Hashtable;
			if(htError != null && htError.Contains("authentication")) {
				if(htError["authentication"].Equals("NOTAUTHORIZED")) {
					fsmStartScene.SendEvent("GameSparks: NotAuthorized");					
				}
			} else {
				windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getUserAccountDetails");
			}
		}else {
			SWDebug.Log("AccountDetails:\n");
			SWUserData.shared.SetAccountDetails(ret);
			SWUserData.shared.SetActivePPUs(ret);
			
			//set userId for UserRelated Analytics
			gsc.userId	= SWUserData.shared.userId;
			
			fsmStartScene.SendEvent("GameSparks: Request Successful");						
		}
		yield return new WaitForEndOfFrame();
	}
	
	//----------------------------------
	// Virtual Items
	//----------------------------------
	
	private void GameSparks_getVirtualItemsList() {
		
		// Stores the store catalogue, free offers, special packs and extra packs, all from the
		// same virtual goods reply.
		new ListVirtualGoodsRequest().Send((ListVirtualGoodsResponse obj) => {
			Hashtable ret = GameSparksController.DictionaryToHashtable(obj.JSONData);
			gsc.HandleCommonResponse(ret);
			SWDebug.Log("ret:\n"+ SWMiniJsonExtensions.toJson(ret));
			// Errors show a retry window that calls this method again by name. The state machine
			// is not advanced until a reply passes the check.
			if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getVirtualItemsList")) {
				SWDebug.Log("Error!");
				return;
			}
		
			SWDebug.Log("Virtual Items:\n");									
			SWVStoreData.shared.SetVStoreData(ret);
			SWVStoreData.shared.SetFreeOfferData(ret);
			SWVStoreData.shared.SetSpecialPacks(ret);			
			SWVStoreData.shared.SetExtrasAdditionalPacks(ret);					
					
			fsmStartScene.SendEvent("GameSparks: Request Successful");
		});
    }
	
  	[Obsolete("Obso since gamesparks V5")]
  	private IEnumerator RequestVirtualItemsList () {
		Hashtable ret = null;
		SWDebug.Log("ret:\n"+ ret.ToString());
		if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getVirtualItemsList")) {
			SWDebug.Log("Error!");
		}else {
			SWDebug.Log("Virtual Items:\n");									
			SWVStoreData.shared.SetVStoreData(ret);
			SWVStoreData.shared.SetFreeOfferData(ret);
			SWVStoreData.shared.SetSpecialPacks(ret);			
			SWVStoreData.shared.SetExtrasAdditionalPacks(ret);					
			
			fsmStartScene.SendEvent("GameSparks: Request Successful");						
		}
		yield return new WaitForEndOfFrame();
	}
	
	//----------------------------------
	// Virtual Store Data
	//----------------------------------
	[Obsolete("Obsolete!")]
	private void GameSparks_getVirtualStoreData() {
        StartCoroutine("DownloadVirtualStoreData");
    }
	
	[Obsolete("Obsolete!")]
    private IEnumerator DownloadVirtualStoreData () {
		Hashtable ret;
		ret 	= null;
		SWDebug.Log("ret:\n"+ SWMiniJsonExtensions.toJson(ret));
		if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getVirtualStoreData")) {
			SWDebug.Log("Error!");
		}else {
			string url	= ret["url"] as string;
			if(url != null)	{
				WWW www 		= new WWW(url);
				yield return www;
				
				Hashtable vsData 		= SWMiniJSON.jsonDecode(www.text) as Hashtable;
				
				SWVStoreData.shared.SetVStoreAdditionalData(vsData);			
				SWUserData.shared.GenerateCharactersData();
				SWUserData.shared.GenerateMountsData();
			
				SWDebug.Log("VSTOREADDitionalDATA: "+SWMiniJsonExtensions.toJson(vsData));					
				
				fsmStartScene.SendEvent("GameSparks: Request Successful");			
			}
		}
		yield return new WaitForEndOfFrame();
    }

	//----------------------------------
	// Interface Data
	//----------------------------------
	
	public void GameSparks_getInterface () {
		// The server call carries an empty payload. A separate table carrying the event key exists
		// only to start the request timer.
		Hashtable requestHashtable = new Hashtable();
		Hashtable timerHashtable = new Hashtable();
		timerHashtable.Add("@class", ".LogEventRequest");
		timerHashtable.Add("eventKey", "EVT_GETINTERFACE");
		gsc.StartTimer(timerHashtable);
        
		gsc.SendAsyncEventRequest("EVT_GETINTERFACE", requestHashtable, (IDictionary<string, object> result) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(result);
			gsc.HandleCommonResponse(ret);
			if( !windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getInterface")){
				return;
			}
			
			// scriptData is read without a null check, so the reply must contain it once the error
			// check passes.
			Hashtable sd 					= ret["scriptData"] as Hashtable;
			Hashtable interfaceHashtable 	= sd["interfaceData"] as Hashtable;  			
			if(interfaceHashtable != null) {
				SWGM.shared.SetUserInterfaceData(interfaceHashtable);
			}
			
			// The tutorial manager is created before its data and progress are set. An active
			// tutorial clears the pending start action, so HandleSystemGameActions runs no action
			// over the tutorial.
			if(sd.ContainsKey("tutorialData")) {
				TutorialManager.CreateTutorialManager();
				Hashtable tutorialData = sd["tutorialData"] as Hashtable;
				if(tutorialData.ContainsKey("data")){
					TutorialManager.SetTutorialData(tutorialData["data"] as Hashtable);
				}
				if(tutorialData.ContainsKey("progress")){ 
					SWUserData.shared.SetTutorialProgress(tutorialData["progress"] as Hashtable);
				}
				if(TutorialManager.IsActive){
					SWGM.shared.gameActionOnStart = GameAction.none;
				}
			}
			fsmStartScene.SendEvent("GameSparks: Request Successful");
			
		}, false);
	}
	
	//===================================
	// Games Data
	//===================================
	
	public void CheckTutorialLocationStartUpRankingsView(){
		// Gives the tutorial both hooks for this view, then lets the state machine go on
		// regardless of what the tutorial did.
		TutorialManager.HandleTutorial("startUpRankings");
		TutorialManager.HandleTutorial("forceShowRankingsView");
		fsmStartScene.SendEvent("DONE");
	}
	
	public void CheckTutorialLocationStartUpStoreView(){
		TutorialManager.HandleTutorial("startUpStore");
		TutorialManager.HandleTutorial("forceShowStoreView");
		fsmStartScene.SendEvent("DONE");
	}
	
	/// <summary>
	/// Loads the shared game configuration. It covers store and power-up data, misc and fusion
	/// constants, flags, active events and the smart button. It then rebuilds the character, mount
	/// and user data from the store data.
	/// </summary>
	public void GameSparks_getGameData () {
		Hashtable requestHashtable = new Hashtable();
		Hashtable timerHashtable = new Hashtable();
		timerHashtable.Add("@class", ".LogEventRequest");
		timerHashtable.Add("eventKey", "EVT_GETGAMEDATA");
       	gsc.StartTimer(timerHashtable);
		
		gsc.SendAsyncEventRequest("EVT_GETGAMEDATA", requestHashtable, (IDictionary<string, object> result) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(result);
			gsc.HandleCommonResponse(ret);
			if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getGameData")) {
				return;
			}
			
			Hashtable scriptData = ret["scriptData"] as Hashtable;

			SWVStoreData.shared.ProcessGameData(scriptData);
			
			// Store the virtual goods hasTable
			Hashtable vstoreData 			= scriptData["vstoreData"] as Hashtable;
			
			// Without vstoreData the callback returns without an event, so the state machine stays
			// in this step.
			if(vstoreData == null){
				SWDebug.LogError("No vstoreData found!");
				return;
			}
						
			SWVStoreData.shared.SetVStoreAdditionalData(vstoreData);
			// These generators run only after the additional store data has been stored on the
			// line above.
			SWUserData.shared.GenerateCharactersData();
			SWUserData.shared.GenerateMountsData();
			SWUserData.shared.GenerateUserData();
			
			Hashtable ppuData 				= scriptData["ppuData"] as Hashtable;
			if(ppuData != null){
				SWVStoreData.shared.SetAdditionalPPUData(ppuData);
			}else{
				SWDebug.LogError("No ppuData found!");
			}
			
			SWVStoreData.shared.SetPPUStoreList(scriptData["ppuStoreList"] as Hashtable);
			
			Hashtable miscValues 			= scriptData["gdMiscValues"] as Hashtable;
			if(miscValues != null){
				SWGM.shared.SetConstantsMisc(miscValues);
				// The frame time cap is chosen only after the misc constants are applied, and only
				// when they are present. Low-spec devices get their own limit.
				Time.maximumDeltaTime = SWGM.shared.isLowSpecsVersion ? SWGM.constants.maxTimeStepLowSpecs : SWGM.constants.maxTimeStepDefault;
			}else{
				SWDebug.LogError("No gdMiscValues found!");
			}
			
			Hashtable fusionData 			= scriptData["gdFusion"] as Hashtable;
			if(fusionData != null){
				SWGM.shared.SetFusionConstants(fusionData);
			}else{
				SWDebug.LogError("No gdMiscValues found!");
			}
			
			Hashtable flags 				= scriptData["gsFlags"] as Hashtable;
			if(flags != null){
				SWGM.shared.SetFlags(flags);
			}
			
			ArrayList activeEvents 			= scriptData["activeEvents"] as ArrayList;
			// An empty event list is stored as null, the same as a missing one.
			if(activeEvents != null && activeEvents.Count > 0){
				SWGM.shared.SetActiveEvents(activeEvents);
			}else{
				SWGM.shared.SetActiveEvents(null);
			}
			
			// Stored as is, so it is null when the reply has no smart button entry.
			SWGM.shared.smartButton			= scriptData["smartButton"] as Hashtable;
			
			SWUserData.shared.UpdateActiveBuffs(ret);
			
			fsmStartScene.SendEvent("GameSparks: Request Successful");
		}, false);
	}
	
	//===================================
	// Map Data
	//===================================
	
	public void GameSparks_getMapData () {
		// Stores the map data and the optional special locations. A missing map data entry is only
		// logged, and the state machine still advances.
		Hashtable requestHashtable = new Hashtable();
		gsc.StartEventTimer("EVT_GETMAPDATA");
		
		gsc.SendAsyncEventRequest("EVT_GETMAPDATA", requestHashtable, (IDictionary<string, object> result) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(result);
			gsc.HandleCommonResponse(ret);
			if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getMapData")) {
				return;
			}
			
			Hashtable scriptData 	= ret["scriptData"] as Hashtable;
			Hashtable mapData 		= scriptData["mapData"] as Hashtable;
			if(mapData != null){
				SWGM.shared.mapData = mapData;
			}else{
				Debug.LogError("mapData data not found");
			}
			
			if(scriptData.ContainsKey("gdSpecialMapLocations")){
				SWGM.shared.specialMapLocationData = scriptData["gdSpecialMapLocations"] as Hashtable;
			}
			
			fsmStartScene.SendEvent("GameSparks: Request Successful");
		}, false);
	}
	
	//===================================
	// Missions
	//===================================
	
	public void GameSparks_getActiveMissions () {
		// Checks only for errors. Nothing from the reply is stored here.
		Hashtable requestHashtable = new Hashtable();
		gsc.StartEventTimer("EVT_GETACTIVEMISSIONS");
		
		gsc.SendAsyncEventRequest("EVT_GETACTIVEMISSIONS", requestHashtable, (IDictionary<string, object> result) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(result);
			gsc.HandleCommonResponse(ret);
			if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getActiveMissions")) {
				return;
			}
			
			fsmStartScene.SendEvent("GameSparks: Request Successful");
		}, false);
	}
	
	//===================================
	// Daily Events
	//===================================
	
	public void GameSparks_checkDailyEvents () {
		// Applies the daily mission, daily friend points and calendar state, then advances the
		// state machine.
		Hashtable requestHashtable = new Hashtable();
		gsc.StartEventTimer("EVT_CHECKDAILY");
		
		gsc.SendAsyncEventRequest("EVT_CHECKDAILY", requestHashtable, (IDictionary<string, object> result) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(result);
			gsc.HandleCommonResponse(ret);
			if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_checkDailyEvents")) {
				return;
			}
			
			Hashtable scriptData = ret["scriptData"] as Hashtable;
			if(scriptData != null){
				if(scriptData.ContainsKey("mission")){
					Hashtable mission = scriptData["mission"] as Hashtable;
					SWDebug.Log("Mission:" + SWMiniJsonExtensions.toJson(mission));
					SWUserData.shared.UpdateScriptData("dailyMission", mission);
				}
				
				if(scriptData.ContainsKey("dfrps")){
					SWUserData.shared.dailyFriendPoints = SWHelper.SafeIntCast(scriptData["dfrps"]);
				}
				
				if(scriptData.ContainsKey("clCalDay")){
					SWUserData.shared.CalendarDaysClaimed = SWHelper.SafeIntCast(scriptData["clCalDay"]);
				}
				
				// When calDay is present, both counters take it; otherwise the rewarded count
				// follows the claimed one. For example, clCalDay 3 with calDay 4 gives 4 and 4,
				// while clCalDay 3 alone gives 3 and 3.
				if(scriptData.ContainsKey("calDay")){
					SWUserData.shared.CalendarDaysRewarded = SWHelper.SafeIntCast(scriptData["calDay"]);
					SWUserData.shared.CalendarDaysClaimed = SWUserData.shared.CalendarDaysRewarded;
				}else{
					SWUserData.shared.CalendarDaysRewarded = SWUserData.shared.CalendarDaysClaimed;
				}
				
				if(scriptData.ContainsKey("cal")){
					SWVStoreData.shared.CalendarData = scriptData["cal"] as Hashtable;
				}
				
				if(scriptData.ContainsKey("showCal")){
					// Only a flag is stored here. GameSparks_CheckSpecialWindows later reads it,
					// clears it and opens the calendar.
					SWGM.shared.SetTemporaryValue("showCalendar", true);
				}
				
				SWVStoreData.shared.SetExtrasAdditionalPacks(ret);
			}
			
			fsmStartScene.SendEvent("GameSparks: Request Successful");
		}, false);
	}
	
	//===================================
	// Friends
	//===================================
	
	public void GameSparks_getGameFriendsList () {
		// A failed friends list sets the list to null but still reports success, so startup goes
		// on without friends. Both paths stamp the update time.
		Hashtable requestHashtable = new Hashtable();
		requestHashtable.Add("@class", ".ListGameFriendsRequest");
		gsc.StartTimer(requestHashtable);
		
		new ListGameFriendsRequest().Send((ListGameFriendsResponse obj) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(obj.JSONData);
			gsc.HandleCommonResponse(ret);
			if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getGameFriendsList")) {
				SWUserData.shared.listGameFriends = null;
				fsmStartScene.SendEvent("GameSparks: Request Successful");
			}else{
				ArrayList friends = ret["friends"] as ArrayList;
				if(friends != null){
					Hashtable scriptData 			= ret["scriptData"] as Hashtable;
					// Each timer table is optional and is applied only when present. The friends
					// list itself is replaced first.
					Hashtable giftHeartTimes 		= scriptData != null ? scriptData["tFriendsGiftHeart"] as Hashtable : null;
					Hashtable giftBoxTimes 			= scriptData != null ? scriptData["friendsGiftGiftBox"] as Hashtable : null;
					Hashtable askForHeartsTimes 	= scriptData != null ? scriptData["friendsAskForHearts"] as Hashtable : null;
					
					SWUserData.shared.listGameFriends = friends;
					if(giftHeartTimes != null){
						SWUserData.shared.SetGameFriendsAdditionalHeartTimeData(giftHeartTimes);
					}
					if(giftBoxTimes != null){
						SWUserData.shared.SetGameFriendsAdditionalTimerData("timeGiftGiftBox", giftBoxTimes);
					}
					if(askForHeartsTimes != null){
						SWUserData.shared.SetGameFriendsAdditionalTimerData("timeAskForHearts", askForHeartsTimes);
					}
				}
				fsmStartScene.SendEvent("GameSparks: Request Successful");
			}
			SWGM.shared.timeLastGameFriendsListUpdate = Time.realtimeSinceStartup;
		});
	}
	
	//===================================
	// Social Leaderboard
	//===================================
	
	public void GameSparks_getSocialLeaderboardData () {
		// With no current leaderboard code it clears the list and advances at once, without a
		// request.
		string shortCode = SWUserData.shared.CurrentSocialLeaderboardShortCode;
		if(shortCode == null){
			SWUserData.shared.listSocialLeaderboard = null;
			fsmStartScene.SendEvent("GameSparks: Request Successful");
			return;
		}
		
		Hashtable requestHashtable = new Hashtable();
		requestHashtable.Add("@class", ".LeaderboardDataRequest");
		requestHashtable.Add("leaderboardShortCode", shortCode);
		requestHashtable.Add("social", "true");
		requestHashtable.Add("offset", "0");
		requestHashtable.Add("entryCount", SWGM.constants.maxSocialLeaderboardEntries);
		gsc.StartTimer(requestHashtable);
		
		gsc.SendAsyncRequest(requestHashtable, (IDictionary<string, object> result) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(result);
			gsc.HandleCommonResponse(ret);
			if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getSocialLeaderboardData")) {
				Hashtable htError 	= ret["error"] as Hashtable;
				// The error table is read without a null check, so a failed check is taken to mean
				// an "error" entry exists.
				string currentUser 	= htError["currentUser"] as string;
				if(currentUser != null && currentUser.Equals("NOTSOCIAL")){
					SWUserData.shared.listSocialLeaderboard = null;
					Hashtable scriptData = ret["scriptData"] as Hashtable;
					if(scriptData != null && scriptData.ContainsKey("leaderboard")){
						SWUserData.shared.listFakeLeaderboard = scriptData["leaderboard"] as ArrayList;
					}else{
						Debug.LogError(".LeaderboardDataRequest:Fake leaderboard missing in response!");
					}
					// The optional entries are read only when scriptData is present.
					if(scriptData != null && scriptData.ContainsKey("engagementHearts")){
						SWUserData.shared.engagementHeartsData = scriptData["engagementHearts"] as Hashtable;
					}
					if(scriptData != null && scriptData.ContainsKey("randomFriend")){
						SWUserData.shared.randomFriendProposal = scriptData["randomFriend"] as Hashtable;
					}
					fsmStartScene.SendEvent("GameSparks: Request Successful");
				}
			}else{
				SWUserData.shared.listFakeLeaderboard = null;
				ArrayList data 					= ret["data"] as ArrayList;
				Hashtable scriptData 			= ret["scriptData"] as Hashtable;
				Hashtable giftHeartTimes 		= scriptData != null ? scriptData["tFriendsGiftHeart"] as Hashtable : null;
				Hashtable giftBoxTimes 			= scriptData != null ? scriptData["friendsGiftGiftBox"] as Hashtable : null;
				Hashtable askForHeartsTimes 	= scriptData != null ? scriptData["friendsAskForHearts"] as Hashtable : null;
				
				if(data != null){
					SWUserData.shared.listSocialLeaderboard = data;
					if(giftHeartTimes != null){
						SWUserData.shared.SetSocialLeaderboardAdditionalHeartTimeData(giftHeartTimes);
					}
					if(giftBoxTimes != null){
						SWUserData.shared.SetSocialLeaderboardAdditionalTimers("timeGiftGiftBox", giftBoxTimes);
					}
					if(askForHeartsTimes != null){
						SWUserData.shared.SetSocialLeaderboardAdditionalTimers("timeAskForHearts", askForHeartsTimes);
					}
				}
				
				// The merge works on listGameFriends, which GameSparks_getGameFriendsList fills.
				// It runs even when no data arrived.
				SWUserData.shared.MergeSocialLeaderboardWithGameFriendsList();
				
				if(scriptData != null && scriptData.ContainsKey("aBoard")){
					SWUserData.shared.AddFakeBoardToSocialLeaderboard(scriptData["aBoard"] as ArrayList);
				}
				if(scriptData != null && scriptData.ContainsKey("engagementHearts")){
					SWUserData.shared.engagementHeartsData = scriptData["engagementHearts"] as Hashtable;
				}
				if(scriptData != null && scriptData.ContainsKey("randomFriend")){
					SWUserData.shared.randomFriendProposal = scriptData["randomFriend"] as Hashtable;
				}
				fsmStartScene.SendEvent("GameSparks: Request Successful");
			}
		});
	}
	
	/// <summary>
	/// Needs a Facebook login and a server proposal. It picks one invitable friend at random and
	/// merges that friend's fields into the proposal. Every failure clears the proposal, and every
	/// path reports success, so this step never blocks startup.
	/// </summary>
	public void Facebook_getRandomInvitableFriend () {
		if(FB.IsLoggedIn && SWUserData.shared.randomFriendProposal != null){
			FacebookController.current.GetInvitableFriendsList(result => {
				if(result != null && !string.IsNullOrEmpty(result.Text)){
					Hashtable response 			= SWMiniJSON.jsonDecode(result.Text) as Hashtable;
					Hashtable invitableFriends 	= response["invitable_friends"] as Hashtable;
					if(invitableFriends != null){
						ArrayList friends = invitableFriends["data"] as ArrayList;
						if(friends != null && friends.Count > 0){
							// The integer Range excludes its upper bound. With 5 friends the index
							// is 0 to 4.
							int index = UnityEngine.Random.Range(0, friends.Count);
							SWHelper.MergeHashtables(SWUserData.shared.randomFriendProposal, friends[index] as Hashtable);
							SWDebug.Log("RANDOM FRIEND DATA:" + SWMiniJsonExtensions.toJson(SWUserData.shared.randomFriendProposal));
							fsmStartScene.SendEvent("GameSparks: Request Successful");
							return;
						}
					}
				}
				SWUserData.shared.randomFriendProposal = null;
				fsmStartScene.SendEvent("GameSparks: Request Successful");
			});
		}else{
			SWUserData.shared.randomFriendProposal = null;
			fsmStartScene.SendEvent("GameSparks: Request Successful");
		}
	}
	
	//===================================
	// Messages
	//===================================
	
	public void GameSparks_getMessagesSummary () {
		// Feeds the message list into the notification counter. A failed request still reports
		// success, so startup goes on.
		Hashtable requestHashtable = new Hashtable();
		requestHashtable.Add("@class", ".ListMessageSummaryRequest");
		gsc.StartTimer(requestHashtable);
		
		gsc.SendAsyncRequest(requestHashtable, (IDictionary<string, object> result) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(result);
			gsc.HandleCommonResponse(ret);
			if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getMessagesSummary")) {
				SWUserData.shared.listGameFriends = null;
				fsmStartScene.SendEvent("GameSparks: Request Successful");
			}else{
				ArrayList messageList = ret["messageList"] as ArrayList;
				if(messageList != null){
					SWDebug.Log("MessageList Count:" + messageList.Count);
					UpdateMessageNotification(messageList);
				}
				fsmStartScene.SendEvent("GameSparks: Request Successful");
			}
		});
	}
	
	//===================================
	// Localization
	//===================================
	
	private void GameSparks_CheckForLocalizationUpdate () {
		// Sends the installed localisation version. When the server offers a newer file, its short
		// code and version go into temporary values for GameSparks_DownloadLocalization, and the
		// state machine gets "YES".
		Hashtable requestHashtable = new Hashtable();
		requestHashtable.Add("curVersion", SWGM.shared.currentLocalizationVersion);
		gsc.StartEventTimer("EVT_CHECKLOC");
		
		gsc.SendAsyncEventRequest("EVT_CHECKLOC", requestHashtable, (IDictionary<string, object> result) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(result);
			gsc.HandleCommonResponse(ret);
			if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_CheckForLocalizationUpdate")) {
				return;
			}
			
			Hashtable scriptData = ret["scriptData"] as Hashtable;
			if(scriptData != null && scriptData.ContainsKey("downloadable")){
				string downloadable = SWHelper.SafeStringCast(scriptData["downloadable"]);
				SWGM.shared.SetTemporaryValue("scLocalizable", downloadable);
				int latestVersion = SWHelper.SafeIntCast(scriptData["latest"]);
				SWGM.shared.SetTemporaryValue("versionLocalizable", latestVersion);
				fsmStartScene.SendEvent("YES");
			}else{
				fsmStartScene.SendEvent("NO");
			}
		}, false);
	}
	
	/// <summary>
	/// Resolves the short code stored by the update check to a URL and downloads it in a coroutine.
	/// A reply without a URL goes to the error window, which retries this method by name.
	/// </summary>
	private void GameSparks_DownloadLocalization () {
		string scDownloadable = SWGM.shared.GetTemporaryValue("scLocalizable") as string;
		GameSparksController.current.SendAsyncGetDownloadableResponse(scDownloadable, (IDictionary<string, object> response) => {
			if(response.ContainsKey("url")){
				StartCoroutine(LoadLocalization(SWHelper.SafeStringCast(response["url"])));
			}else{
				Hashtable ret = GameSparksController.DictionaryToHashtable(response);
				if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_DownloadLocalization")){
					Debug.LogError("Downloadable not found: " + scDownloadable);
				}
			}
		});
	}
	
	/// <summary>
	/// Downloads the file and writes it over the cached localisation. Only then does it store the
	/// new version and reload the dictionary. A frame passes before the state machine is told, so
	/// the reloaded texts are in place first.
	/// </summary>
	private IEnumerator LoadLocalization (string url) {
		WWW www = new WWW(url);
		yield return www;
		
		if(!string.IsNullOrEmpty(www.error)){
			// The alert retries the whole download step by name, and the coroutine stops before
			// anything is written.
			windowManager.ShowAlertWindow(AlertWindowType.errorCode, gameObject, "GameSparks_DownloadLocalization", null, 6);
			Debug.LogError("ErrorCode: 6 (" + www.error + ")");
			yield break;
		}
		
		string savePath = ResourcesDownloadManager.GetLocalizationPath(SWGM.constants.LocDefault);
		SWDebug.Log("PATH:" + savePath);
		System.IO.FileStream cache = new System.IO.FileStream(savePath.Substring(7, savePath.Length - 7), System.IO.FileMode.Create);
		cache.Write(www.bytes, 0, www.bytes.Length);
		cache.Close();
		Debug.Log("Localization saved: " + savePath);
		
		www.Dispose();
		www = null;
		
		// The version is saved only after the file is written, so a download that fails keeps the
		// old version number.
		SWGM.shared.currentLocalizationVersion = SWHelper.SafeIntCast(SWGM.shared.GetTemporaryValue("versionLocalizable"));
		Lang.GetDictionary(SWGM.constants.LocDefault).InitDictionary();
		yield return null;
		
		fsmStartScene.SendEvent("GameSparks: Request Successful");
	}
	
	//===================================
	// Top HUD
	//===================================
	
	private void UpdateCurrencies(){
		// Hooked to SWGM's currency event in OnEnable.
		UpdateTopHudValues();
	}
	
	/// <summary>
	/// Static entry point for code that has no reference to the scene. It does nothing while no
	/// controller is registered in SWGM.
	/// </summary>
	public static void UpdateTimerLastHeart(){
		StartSceneController ssc = SWGM.shared.ssc;
		if(ssc != null){
			ssc.SetTimerNextHeart();
		}
	}
	
	/// <summary>
	/// Also sets both gold fields to the new value, so Update sees no change and neither redraws
	/// nor plays a coin sound.
	/// </summary>
	private void TopHud_setCoins(long coins){
		hudTextCoins.text	= SWHelper.GetCurrencyFormat(coins, true);
		_curGold			= (int)coins;
		_lastGold			= _curGold;
	}
	
	/// <summary>
	/// Tweens the shown gold from its current value to the stored coin total over one second, and
	/// pops a coloured difference label. Zero or negative differences take the red branch. For
	/// example, +250 shows "+250" in green.
	/// </summary>
	public void TopHud_AnimateGoldChange(int difference){
		if(tweenerCount != null){
			tweenerCount.destroy();
		}
		// The previous counter tween is destroyed first, so two tweens never write _curGold at the
		// same time.
		tweenerCount = Go.to(this, 1f, new GoTweenConfig().intProp("_curGold", (int)SWUserData.shared.Coins));
		
		Go.killAllTweensWithTarget(hudTextGoldDifference.transform);
		hudTextGoldDifference.gameObject.SetActive(true);
		
		if(difference > 0){
			hudTextGoldDifference.color	= Color.green;
			hudTextGoldDifference.text	= "+" + SWHelper.GetCurrencyFormat(difference);
		}else{
			hudTextGoldDifference.color	= Color.red;
			hudTextGoldDifference.text	= SWHelper.GetCurrencyFormat(difference);
		}
		
		// The scale is reset because a killed tween can leave the label partway scaled, and the
		// new tween is relative.
		hudTextGoldDifference.transform.localScale = Vector3.one;
		
		GoTweenConfig config = new GoTweenConfig();
		config.easeType		= GoEaseType.SineInOut;
		config.vector3Prop("localScale", new Vector3(0.1f, 0.1f, 0f), true);
		config.loopType		= GoLoopType.PingPong;
		// A ping-pong with two iterations shrinks the label and grows it back once, and the
		// completion handler then hides it.
		config.iterations	= 2;
		config.onComplete(tween => {
			hudTextGoldDifference.gameObject.SetActive(false);
		});
		Go.to(hudTextGoldDifference.transform, 0.5f, config);
	}
	
	/// <summary>
	/// Formatted with the same extra flag as coins. Hearts use the default format.
	/// </summary>
	private void TopHud_setSkulls(long skulls){
		hudTextSkulls.text	= SWHelper.GetCurrencyFormat(skulls, true);
	}
	
	private void TopHud_setHearts(long hearts){
		hudTextHearts.text	= SWHelper.GetCurrencyFormat(hearts);
	}
	
	//===================================
	// Views
	//===================================
	
	private void ShowStartView(){
		// Always opens on the friends tab. The store view wins when any of the three start flags
		// asks for it; otherwise the rankings view is shown.
		goFriendLeaderboard.SetActive(true);
		goDailyLeague.SetActive(false);
		goBottomFriendRankings.SetActive(true);
		goBottomDailyLeague.SetActive(false);
		
		if(SWGM.shared.ShowStoreViewOnStart || MapController.isTutorialForceShow || TutorialManager.showStoreViewOnStart){
			ShowStoreView();
		}else{
			ShowRankingsView();
		}
	}
	
	/// <summary>
	/// Answers from the store view's own active flag, so any state other than the store view counts
	/// as rankings.
	/// </summary>
	private void CheckActiveView(){
		if(viewStore.activeSelf){
			fsmStartScene.SendEvent("Is Store View");
		}else{
			fsmStartScene.SendEvent("Is Rankings View");
		}
	}
	
	/// <summary>
	/// Runs the pending start action with windows added at the end of the queue, then clears it, so
	/// it runs only once.
	/// </summary>
	private void HandleSystemGameActions(){
		GameAction gameAction	= SWGM.shared.gameActionOnStart;
		Hashtable options		= new Hashtable();
		options.Add("windowOrder", "end");
		WindowManager.ProcessGameAction(gameAction, options);
		SWGM.shared.gameActionOnStart = GameAction.none;
		fsmStartScene.SendEvent("DONE");
	}
	
	private void HideSplashScreen(){
		splashScreen.SetActive(false);
	}
	
	/// <summary>
	/// Brings up the interface once all data is loaded. The panels are initialised, the HUD is
	/// filled, the status line is hidden, and the heart timer starts. The heart timer display is
	/// hidden when no heart is pending.
	/// </summary>
	private void InitAfterDownloadingData(){
		statsOverview.Init();
		characterViewController.init();
		rvGeneralRightInterfaceController.init();
		UpdateTopHudValues();
		HideConnectionStatus();
		topHUD.SetActive(true);
		SetTimerNextHeart();
		if(!timerNextHeart.IsActive()){
			goTimeHearts.SetActive(false);
		}
	}
	
	/// <summary>
	/// Switches off the store, hides the currency buttons, and refreshes the leaderboard content
	/// before handing control to the tutorial hook.
	/// </summary>
	private void ShowRankingsView(){
		SWDebug.Log("Show Rankings View");
		viewStore.SetActive(false);
		viewRankings.SetActive(true);
		rvGeneralRightInterfaceController.ShowSocialView();
		goButtonCoins.SetActive(false);
		goButtonSkulls.SetActive(false);
		levelUpBarController.SetIsRankingsView();
		SWDebug.Log("General Right Intefsace Updated!");
		statsOverview.gameObject.SetActive(true);
		UpdateRankingViewValues();
		TutorialManager.HandleTutorial("goingToRankingsView");
	}
	
	/// <summary>
	/// Shared by the currency event and the post-download setup.
	/// </summary>
	private void UpdateTopHudValues(){
		TopHud_setCoins(SWUserData.shared.Coins);
		TopHud_setSkulls(SWUserData.shared.Skulls);
		TopHud_setHearts(SWUserData.shared.Hearts);
	}
	
	/// <summary>
	/// Refreshes the friends list and then the social leaderboard in two chained requests. The
	/// progress indicator stays up across both and is hidden after the second reply or when there
	/// is no current leaderboard.
	/// </summary>
	public void ReloadSocialLeaderboard(){
		Hashtable htData = new Hashtable();
		htData.Add("@class", ".ListGameFriendsRequest");
		windowManager.ShowProgressIndicator();
		gsc.StartTimer(htData);
		
		new ListGameFriendsRequest().Send((ListGameFriendsResponse obj) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(obj.JSONData);
			gsc.HandleCommonResponse(ret);
			SWGM.shared.timeLastGameFriendsListUpdate = Time.realtimeSinceStartup;
			
			if(!windowManager.HandleErrorWindow(ret, gameObject, "ReloadSocialLeaderboard")){
				SWUserData.shared.listGameFriends = null;
				return;
			}
			
			ArrayList friends = ret["friends"] as ArrayList;
			if(friends != null){
				Hashtable scriptData 			= ret["scriptData"] as Hashtable;
				Hashtable giftHeartTimes 		= scriptData != null ? scriptData["tFriendsGiftHeart"] as Hashtable : null;
				Hashtable giftBoxTimes 			= scriptData != null ? scriptData["friendsGiftGiftBox"] as Hashtable : null;
				Hashtable askForHeartsTimes 	= scriptData != null ? scriptData["friendsAskForHearts"] as Hashtable : null;
				
				SWUserData.shared.listGameFriends = friends;
				if(giftHeartTimes != null){
					SWUserData.shared.SetGameFriendsAdditionalHeartTimeData(giftHeartTimes);
				}
				if(giftBoxTimes != null){
					SWUserData.shared.SetGameFriendsAdditionalTimerData("timeGiftGiftBox", giftBoxTimes);
				}
				if(askForHeartsTimes != null){
					SWUserData.shared.SetGameFriendsAdditionalTimerData("timeAskForHearts", askForHeartsTimes);
				}
			}
			
			// This runs as a second request only after the friends list has been stored, because
			// the leaderboard merge below uses it. With no current leaderboard, only the progress
			// indicator is hidden here.
			string shortCode = SWUserData.shared.CurrentSocialLeaderboardShortCode;
			if(shortCode == null){
				SWUserData.shared.listSocialLeaderboard = null;
				windowManager.HideProgressIndicator();
				return;
			}
			
			htData = new Hashtable();
			htData.Add("@class", ".LeaderboardDataRequest");
			htData.Add("leaderboardShortCode", shortCode);
			htData.Add("social", "true");
			htData.Add("offset", "0");
			htData.Add("entryCount", SWGM.constants.maxSocialLeaderboardEntries);
			gsc.StartTimer(htData);
			
			gsc.SendAsyncRequest(htData, (IDictionary<string, object> result) => {
				gsc.StopTimer();
				// Reuses the outer ret variable, so after this line it holds the leaderboard
				// reply, not the friends reply.
				ret = GameSparksController.DictionaryToHashtable(result);
				gsc.HandleCommonResponse(ret);
				
				if(!windowManager.HandleErrorWindow(ret, gameObject, "ReloadSocialLeaderboard")){
					Hashtable htError 	= ret["error"] as Hashtable;
					string currentUser 	= htError["currentUser"] as string;
					if(currentUser != null && currentUser.Equals("NOTSOCIAL")){
						SWUserData.shared.listSocialLeaderboard = null;
						Hashtable fakeScriptData = ret["scriptData"] as Hashtable;
						if(fakeScriptData != null && fakeScriptData.ContainsKey("leaderboard")){
							SWUserData.shared.listFakeLeaderboard = fakeScriptData["leaderboard"] as ArrayList;
						}else{
							Debug.LogError(".LeaderboardDataRequest:Fake leaderboard missing in response!");
						}
						if(fakeScriptData != null && fakeScriptData.ContainsKey("engagementHearts")){
							SWUserData.shared.engagementHeartsData = fakeScriptData["engagementHearts"] as Hashtable;
						}
						if(fakeScriptData != null && fakeScriptData.ContainsKey("randomFriend")){
							SWUserData.shared.randomFriendProposal = fakeScriptData["randomFriend"] as Hashtable;
						}
						fsmStartScene.SendEvent("GameSparks: Request Successful");
					}
				}else{
					SWUserData.shared.listFakeLeaderboard = null;
					ArrayList data 							= ret["data"] as ArrayList;
					Hashtable leaderboardScriptData 		= ret["scriptData"] as Hashtable;
					Hashtable leaderboardGiftHeartTimes 	= leaderboardScriptData != null ? leaderboardScriptData["tFriendsGiftHeart"] as Hashtable : null;
					Hashtable leaderboardGiftBoxTimes 		= leaderboardScriptData != null ? leaderboardScriptData["friendsGiftGiftBox"] as Hashtable : null;
					Hashtable leaderboardAskForHeartsTimes 	= leaderboardScriptData != null ? leaderboardScriptData["friendsAskForHearts"] as Hashtable : null;
					
					if(data != null){
						SWUserData.shared.listSocialLeaderboard = data;
						if(leaderboardGiftHeartTimes != null){
							SWUserData.shared.SetSocialLeaderboardAdditionalHeartTimeData(leaderboardGiftHeartTimes);
						}
						if(leaderboardGiftBoxTimes != null){
							SWUserData.shared.SetSocialLeaderboardAdditionalTimers("timeGiftGiftBox", leaderboardGiftBoxTimes);
						}
						if(leaderboardAskForHeartsTimes != null){
							SWUserData.shared.SetSocialLeaderboardAdditionalTimers("timeAskForHearts", leaderboardAskForHeartsTimes);
						}
					}
					
					SWUserData.shared.MergeSocialLeaderboardWithGameFriendsList();
					
					if(leaderboardScriptData != null && leaderboardScriptData.ContainsKey("aBoard")){
						SWUserData.shared.AddFakeBoardToSocialLeaderboard(leaderboardScriptData["aBoard"] as ArrayList);
					}
					if(leaderboardScriptData != null && leaderboardScriptData.ContainsKey("engagementHearts")){
						SWUserData.shared.engagementHeartsData = leaderboardScriptData["engagementHearts"] as Hashtable;
					}
					if(leaderboardScriptData != null && leaderboardScriptData.ContainsKey("randomFriend")){
						SWUserData.shared.randomFriendProposal = leaderboardScriptData["randomFriend"] as Hashtable;
					}
				}
				
				// Runs after either branch of the leaderboard reply, so the view is rebuilt from
				// whatever was stored.
				ForceLeaderboardUpdate();
				windowManager.HideProgressIndicator();
			});
		});
	}
	
	/// <summary>
	/// Clears the initialised flag so that InitContent rebuilds the rows instead of keeping the old
	/// ones.
	/// </summary>
	public void ForceLeaderboardUpdate(){
		leaderboard.ResetContentInitialized();
		UpdateRankingViewValues();
	}
	
	/// <summary>
	/// Does nothing unless both the rankings view and the friends tab are active. Hidden views are
	/// refreshed when they are next shown.
	/// </summary>
	public void UpdateRankingViewValues(){
		if(!viewRankings.activeSelf || !goFriendLeaderboard.activeSelf){
			return;
		}
		
		textFriendpointsTitle.text = Lang.GetText(SWGM.constants.LocDefault, "Friendpoints", "Friendpoints");
		UpdateFinishedContestNotification();
		UpdateFriendPoints();
		tmTimeSLB.gameObject.SetActive(true);
		leaderboard.InitContent();
		SetTimerSocialLeaderboard();
	}
	
	private void UpdateRankButton(){
		statsOverview.UpdateRankProgress();
	}
	
	/// <summary>
	/// The ready button's collider is switched off so a second tap cannot send the event twice.
	/// </summary>
	private void ButtonGoToStoreView(){
		TutorialManager.InterfaceButtonPressed("StartScene:ReadyButton");
		rvGeneralRightInterfaceController.buttonReady.GetComponent<Collider>().enabled = false;
		fsmStartScene.SendEvent("Go To Store View");
	}
	
	//===================================
	// Notifications
	//===================================
	
	public void RemoveMessageFromNotificationList(string messageId){
		// Removes the first matching id. The mail counter is not refreshed here.
		string foundId = null;
		foreach(string listedId in _listMessageIds){
			if(listedId.Equals(messageId)){
				foundId = listedId;
				break;
			}
		}
		if(foundId != null){
			_listMessageIds.Remove(foundId);
		}
	}
	
	/// <summary>
	/// Wraps a single message so it goes through the same dedupe path.
	/// </summary>
	public void UpdateMessageNotification(Hashtable message){
		ArrayList messages = new ArrayList();
		messages.Add(message);
		UpdateMessageNotification(messages);
	}
	
	/// <summary>
	/// Adds each message id not yet listed and skips entries without an id, then shows the total
	/// number of unique ids. For example, with A and B listed, incoming B and C give A, B, C and a
	/// count of 3. Every element must be a Hashtable.
	/// </summary>
	public void UpdateMessageNotification(ArrayList messages){
		foreach(Hashtable message in messages){
			string messageId = SWHelper.SafeStringCast(message["messageId"]);
			if(messageId != null){
				bool alreadyListed = false;
				foreach(string listedId in _listMessageIds){
					if(listedId.Equals(messageId)){
						alreadyListed = true;
						break;
					}
				}
				if(!alreadyListed){
					_listMessageIds.Add(messageId);
				}
			}
		}
		rvGeneralRightInterfaceController.UpdateMailCounter(_listMessageIds.Count);
	}
	
	/// <summary>
	/// Sets the counter directly, without touching the stored id list.
	/// </summary>
	public void UpdateMessageNotification(int numberOfMessages){
		rvGeneralRightInterfaceController.UpdateMailCounter(numberOfMessages);
	}
	
	/// <summary>
	/// Adds one to the counter display only. The id list does not change.
	/// </summary>
	public void UpdateMessageNotificationByOne(){
		rvGeneralRightInterfaceController.UpdateMailCounterAddOne();
	}
	
	/// <summary>
	/// Running tweens are killed first so the highlight does not stack. The badge shows the number
	/// of finished contests and is hidden when there are none.
	/// </summary>
	public void UpdateFinishedContestNotification(){
		Go.killAllTweensWithTarget(goFinishedContestCounter.transform);
		ArrayList finishedContests = SWUserData.shared.listDailyLeagueFinishedContests;
		if(finishedContests != null && finishedContests.Count > 0){
			goFinishedContestCounter.SetActive(true);
			textFinishedContestCounter.text = "" + finishedContests.Count;
			SWHelper.TweenScaleHighlight(goFinishedContestCounter.transform);
		}else{
			goFinishedContestCounter.SetActive(false);
		}
	}
	
	public void UpdateFriendPoints(){
		UpdateFriendPoints(SWUserData.shared.currentFriendPoints);
	}
	
	/// <summary>
	/// Float division drives the bar. For example, 30 of 50 shows "30 / 50" and fills 0.6. Points
	/// above the maximum give a value above 1.
	/// </summary>
	public void UpdateFriendPoints(int currentPoints){
		float maxPoints = SWGM.constants.maxFriendpointsForPresent;
		textFriendpointsCount.text	= currentPoints + " / " + (int)maxPoints;
		pbFriendpoints.Value		= currentPoints / maxPoints;
	}
	
	//===================================
	// Buttons
	//===================================
	
	private void OpenFriendPointsWindow(){
		WindowFriendpoints windowFriendpoints = windowManager.CreateFriendpointsWindow();
		windowFriendpoints.Init();
		windowManager.InsertWindowOnTopOfAllOthers(windowFriendpoints);
	}
	
	private void OpenLeaderboardsWindow(){
		// The leaderboards window opens only when the interface data has supplied the list.
		ArrayList leaderboards = SWGM.shared.userInterface.dailyLeagueLeaderboards;
		if(leaderboards != null){
			WindowManager currentWindowManager = WindowManager.current;
			WindowLeaderboards windowLeaderboards = currentWindowManager.CreateLeaderboardsWindow();
			windowLeaderboards.InitWithLeaderboards(leaderboards);
			currentWindowManager.InsertWindowAsChild(windowLeaderboards, WindowPosition.UseWindowLocalPosition);
		}
	}
	
	/// <summary>
	/// The mirror of ShowRankingsView. It also hides the stats overview, which the rankings view
	/// turns back on.
	/// </summary>
	private void ShowStoreView(){
		viewStore.SetActive(true);
		viewRankings.SetActive(false);
		rvGeneralRightInterfaceController.ShowShopView();
		goButtonCoins.SetActive(true);
		goButtonSkulls.SetActive(true);
		statsOverview.gameObject.SetActive(false);
		levelUpBarController.SetIsStoreView();
		TutorialManager.HandleTutorial("goingToStoreView");
	}
	
	private void ButtonGoToRankingsView(){
		SWDebug.Log("Goto Rankings View!");
		fsmStartScene.SendEvent("Go To Rankings View");
	}
	
	/// <summary>
	/// The three live-stock buttons share one window type and differ only in the card type passed
	/// to Init.
	/// </summary>
	private void ButtonOpenMountsWindow(){
		TutorialManager.InterfaceButtonPressed("StartScene:ChangeMountButton");
		WindowLiveStock windowLiveStock = windowManager.CreateLiveStockWindow();
		windowLiveStock.Init(CardType.Mount, true);
		windowManager.InsertWindowOnTopOfAllOthers(windowLiveStock);
	}
	
	private void ButtonOpenCharactersWindow(){
		TutorialManager.InterfaceButtonPressed("StartScene:ChangeCharacterButton");
		WindowLiveStock windowLiveStock = windowManager.CreateLiveStockWindow();
		windowLiveStock.Init(CardType.Character, true);
		windowManager.InsertWindowOnTopOfAllOthers(windowLiveStock);
	}
	
	private void ButtonOpenPetsWindow(){
		TutorialManager.InterfaceButtonPressed("StartScene:ChangePetsButton");
		WindowLiveStock windowLiveStock = windowManager.CreateLiveStockWindow();
		windowLiveStock.Init(CardType.Pet, true);
		windowManager.InsertWindowOnTopOfAllOthers(windowLiveStock);
	}
	
	private void ButtonOpenOptionsWindow(){
		WindowOptions windowOptions = windowManager.CreateOptionsWindow();
		windowManager.InsertWindowOnTopOfAllOthers(windowOptions);
	}
	
	/// <summary>
	/// The run button's collider is disabled before starting. StartGame and the start request turn
	/// it back on when they fail.
	/// </summary>
	private void ButtonStartNormalGame(){
		rvGeneralRightInterfaceController.buttonRun.GetComponent<Collider>().enabled = false;
		TutorialManager.InterfaceButtonPressed("StartScene:StartGame");
		StartGame();
	}
	
	private void ButtonOpenCoinShop(){
		TutorialManager.InterfaceButtonPressed("StartScene:OpenShop:Gold");
		WindowShop windowShop = windowManager.CreateShopWindow();
		windowShop.Init(GameAction.openShopGold, false);
		windowManager.InsertWindowOnTopOfAllOthers(windowShop);
	}
	
	private void ButtonOpenSkullShop(){
		TutorialManager.InterfaceButtonPressed("StartScene:OpenShop:Skulls");
		WindowShop windowShop = windowManager.CreateShopWindow();
		windowShop.Init(GameAction.openShopSkulls, false);
		windowManager.InsertWindowOnTopOfAllOthers(windowShop);
	}
	
	private void ButtonOpenCalendar(){
		WindowCalendar windowCalendar = windowManager.CreateCalendarWindow();
		windowCalendar.Init();
		windowManager.InsertWindowOnTopOfAllOthers(windowCalendar);
	}
	
	private void ButtonOpenMap(){
		mapController.SetActive(true);
	}
	
	/// <summary>
	/// Shows the friends leaderboard and its bottom bar and hides the daily league ones.
	/// </summary>
	private void ButtonTabFriendsLeaderboards(){
		TutorialManager.HandleTutorial("rankingsViewTab1");
		goFriendLeaderboard.SetActive(true);
		goDailyLeague.SetActive(false);
		goBottomFriendRankings.SetActive(true);
		goBottomDailyLeague.SetActive(false);
	}
	
	/// <summary>
	/// The daily league content is initialised on every switch to this tab.
	/// </summary>
	private void ButtonTabDailyLeague(){
		TutorialManager.HandleTutorial("rankingsViewTab2");
		goFriendLeaderboard.SetActive(false);
		goDailyLeague.SetActive(true);
		goBottomFriendRankings.SetActive(false);
		goBottomDailyLeague.SetActive(true);
		dailyLeagueFinishedContestController.InitContent();
	}
	
	private void ButtonTest(){
	}
	
	private void ButtonOpenDailyMissionWindow(){
		WindowDailyMission windowDailyMission = windowManager.CreateDailyMissionWindow();
		windowManager.InsertWindowOnTopOfAllOthers(windowDailyMission);
	}
	
	private void ButtonOpenMissionOverviewWindow(){
		WindowMissions windowMissions = windowManager.CreateMissionsWindow();
		windowManager.InsertWindowOnTopOfAllOthers(windowMissions);
	}
	
	private void ButtonOpenActiveEventsWindow(){
		WindowActiveEvents windowActiveEvents = windowManager.CreateActiveEventsWindow();
		windowManager.InsertWindowOnTopOfAllOthers(windowActiveEvents);
	}
	
	private void ButtonOpenPlayphoneDashboard(){
		PlayphoneWrapper.OpenPlayphoneDashboard();
	}
	
	//===================================
	// Screen Lock
	//===================================
	
	private void LockScreen(tk2dUIItem sender = null){
		// Disables the enabled colliders of every active UI item except the sender and records
		// them, so UnlockScreen can restore exactly that set.
		SWDebug.Log("Lock Screen");
		lockedUIItems = new ArrayList();
		tk2dUIItem[] uiItems = FindObjectsOfType<tk2dUIItem>();
		foreach(tk2dUIItem uiItem in uiItems){
			if(uiItem != sender && uiItem.gameObject.activeInHierarchy){
				Collider itemCollider = uiItem.GetComponent<Collider>();
				if(itemCollider != null && itemCollider.enabled){
					itemCollider.enabled = false;
					lockedUIItems.Add(uiItem);
				}
			}
		}
	}
	
	/// <summary>
	/// Restores only the recorded colliders, then clears the list. It only warns when no lock
	/// happened before.
	/// </summary>
	private void UnlockScreen(){
		SWDebug.Log("Unlock Screen");
		if(lockedUIItems == null){
			Debug.LogWarning("There's no list of items to unlock!");
		}else{
			foreach(tk2dUIItem uiItem in lockedUIItems){
				Collider itemCollider = uiItem.GetComponent<Collider>();
				if(itemCollider != null){
					itemCollider.enabled = true;
				}
			}
			lockedUIItems.Clear();
		}
	}
	
	//===================================
	// Start Game
	//===================================
	
	public void StartGame(){
		// The screen is locked and windows closed first. With no hearts, an alert is shown and the
		// lock and run button are undone before returning.
		LockScreen(null);
		windowManager.ForceCloseAllWindows();
		if(SWUserData.shared.Hearts <= 0){
			windowManager.ShowAlertWindow(AlertWindowType.insufficientCurrency3);
			rvGeneralRightInterfaceController.buttonRun.GetComponent<Collider>().enabled = true;
			UnlockScreen();
			return;
		}
		GameSparks_sendStartGameRequest();
	}
	
	private void GameSparks_sendStartGameRequest(){
		SendStartGameRequest();
	}
	
	/// <summary>
	/// Negative coins or skulls, reachable after power-up costs, block the start. Otherwise the
	/// start event is sent. On success the level data from scriptData is stored and "Start Normal
	/// Game" fires. Messages and the activity indicator are handled after either result.
	/// </summary>
	private void SendStartGameRequest(){
		if(SWUserData.shared.Coins < 0 || SWUserData.shared.Skulls < 0){
			WindowAlert windowAlert = windowManager.CreateAlertWindow();
			windowAlert.SetContent("Not enough funds!", "deactivate some of your Power Ups!");
			windowManager.InsertWindowAsChild(windowAlert, WindowPosition.UseWindowLocalPosition);
			rvGeneralRightInterfaceController.buttonRun.GetComponent<Collider>().enabled = true;
			UnlockScreen();
			return;
		}
		
		GameSparksController.ShowActivityIndicator();
		Hashtable requestHashtable = new Hashtable();
		requestHashtable.Add("EVT_STARTGAME", "0");
		gsc.StartEventTimer("EVT_STARTGAME");
		
		gsc.SendAsyncEventRequest("EVT_STARTGAME", requestHashtable, (IDictionary<string, object> result) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(result);
			gsc.HandleCommonResponse(ret);
			
			// While the tutorial is visible, the error window retries the start by name. Outside
			// the tutorial it shows without a retry. A false result unlocks the screen and the run
			// button.
			if((TutorialManager.isVisible && !windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_sendStartGameRequest"))
				|| (!TutorialManager.isVisible && !windowManager.HandleErrorWindow(ret))){
				rvGeneralRightInterfaceController.buttonRun.GetComponent<Collider>().enabled = true;
				UnlockScreen();
			}else{
				Hashtable scriptData = ret["scriptData"] as Hashtable;
				if(scriptData != null){
					SetLevelDataFromGamesparksResponse(scriptData);
				}
				fsmStartScene.SendEvent("Start Normal Game");
			}
			
			windowManager.HandleSWMessagesWindow(ret);
			GameSparksController.HideActivityIndicator();
		}, false);
	}
	
	/// <summary>
	/// Public and static, so it needs no scene instance. Each present key is copied into SWGM's
	/// temporary values, and isTutorial is true only when the level data is "Tutorial". Only the
	/// two animation entries are reset to null when missing; the others keep earlier values.
	/// </summary>
	public static void SetLevelDataFromGamesparksResponse(Hashtable scriptData){
		if(scriptData.ContainsKey("lvldat")){
			string levelData = SWHelper.SafeStringCast(scriptData["lvldat"]);
			SWGM.shared.SetTemporaryValue("lvldat", levelData);
			if(levelData.Equals("Tutorial")){
				SWGM.shared.SetTemporaryValue("isTutorial", true);
			}else{
				SWGM.shared.SetTemporaryValue("isTutorial", false);
			}
		}
		if(scriptData.ContainsKey("lvldatShortcode")){
			SWGM.shared.SetTemporaryValue("lvldatShortcode", SWHelper.SafeStringCast(scriptData["lvldatShortcode"]));
		}
		if(scriptData.ContainsKey("lvlname")){
			SWGM.shared.SetTemporaryValue("lvlname", SWHelper.SafeStringCast(scriptData["lvlname"]));
		}
		if(scriptData.ContainsKey("abMain")){
			SWGM.shared.SetTemporaryValue("abMain", SWHelper.SafeStringCast(scriptData["abMain"]));
		}
		if(scriptData.ContainsKey("abFly")){
			SWGM.shared.SetTemporaryValue("abFly", SWHelper.SafeStringCast(scriptData["abFly"]));
		}
		if(scriptData.ContainsKey("lvldatShortcode2")){
			SWGM.shared.SetTemporaryValue("lvldatShortcode2", SWHelper.SafeStringCast(scriptData["lvldatShortcode2"]));
		}
		if(scriptData.ContainsKey("abMain2")){
			SWGM.shared.SetTemporaryValue("abMain2", SWHelper.SafeStringCast(scriptData["abMain2"]));
		}
		if(scriptData.ContainsKey("abFly2")){
			SWGM.shared.SetTemporaryValue("abFly2", SWHelper.SafeStringCast(scriptData["abFly2"]));
		}
		if(scriptData.ContainsKey("enemyBoss")){
			SWGM.shared.SetTemporaryValue("enemyBoss", scriptData["enemyBoss"] as Hashtable);
		}
		if(scriptData.ContainsKey("enemyGarlianAnimation")){
			SWGM.shared.SetTemporaryValue("enemyGarlianAnimation", SWHelper.SafeStringCast(scriptData["enemyGarlianAnimation"]));
		}else{
			SWGM.shared.SetTemporaryValue("enemyGarlianAnimation", null);
		}
		if(scriptData.ContainsKey("enemyBigGarlianAnimation")){
			SWGM.shared.SetTemporaryValue("enemyBigGarlianAnimation", SWHelper.SafeStringCast(scriptData["enemyBigGarlianAnimation"]));
		}else{
			SWGM.shared.SetTemporaryValue("enemyBigGarlianAnimation", null);
		}
	}
	
	//===================================
	// Purchasable Power Ups
	//===================================
	
	private void GameSparks_setActivePurchasablePowerUps(){
		// An empty table is created when none exists, so the request always carries a data entry.
		Hashtable requestHashtable = new Hashtable();
		if(SWUserData.shared.activePPUs == null){
			SWUserData.shared.activePPUs = new Hashtable();
		}
		requestHashtable.Add("data", SWUserData.shared.activePPUs);
		gsc.StartEventTimer("EVT_SETACTIVEPPU");
		
		gsc.SendAsyncEventRequest("EVT_SETACTIVEPPU", requestHashtable, (IDictionary<string, object> result) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(result);
			if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_setActivePurchasablePowerUps")){
				return;
			}
			fsmStartScene.SendEvent("DONE");
		}, false);
	}
	
	/// <summary>
	/// Snapshots the keys and starts at index 0, so changes to activePPUs during the chain do not
	/// alter the order.
	/// </summary>
	private void GameSparks_PurchasePPUs(){
		ppuKeys		= new ArrayList(SWUserData.shared.activePPUs.Keys);
		curPPUIndex	= 0;
		PurchasePPU();
	}
	
	/// <summary>
	/// Buys one unit of the current power-up when it is switched on and none is owned. Otherwise it
	/// moves on. For example, A on with 0 owned, B off, and C on with 2 owned means only A is
	/// bought, then "DONE".
	/// </summary>
	private void PurchasePPU(){
		if(ppuKeys == null || curPPUIndex >= ppuKeys.Count){
			fsmStartScene.SendEvent("DONE");
			return;
		}
		
		string ppuKey = SWHelper.SafeStringCast(ppuKeys[curPPUIndex]);
		// Each value in activePPUs must be a bool, or this cast throws.
		if((bool)SWUserData.shared.activePPUs[ppuKey] && SWUserData.shared.GetVirtualItemCount(ppuKey) <= 0){
			gsc.PurchaseItemWithCurrencyAsync(ppuKey, 1, (IDictionary<string, object> result) => {
				Hashtable ret = GameSparksController.DictionaryToHashtable(result);
				// An error stops the chain. The retry calls PurchasePPU by name, which resumes at
				// the same index.
				if(!windowManager.HandleErrorWindow(ret, gameObject, "PurchasePPU")){
					return;
				}
				NextPPUPurchase();
			});
		}else{
			NextPPUPurchase();
		}
	}
	
	/// <summary>
	/// Advances the cursor and either ends the chain with "DONE" or goes on to the next key.
	/// </summary>
	private void NextPPUPurchase(){
		curPPUIndex++;
		if(ppuKeys != null && curPPUIndex >= ppuKeys.Count){
			fsmStartScene.SendEvent("DONE");
		}else{
			PurchasePPU();
		}
	}
	
	/// <summary>
	/// Stops character view coroutines and clears scene state and the shared reference before
	/// loading the transition scene.
	/// </summary>
	private void LoadGameScene(){
		characterViewController.AbortRunningCoroutines();
		SWGM.shared.ResetSceneSpecifics();
		SWGM.shared.ssc = null;
		Application.LoadLevel("TransitionScene");
	}
	
	//===================================
	// Timers
	//===================================
	
	private void SetTimerNextHeart(){
		// Restarting with the latest remaining time keeps the display in line with the account
		// data.
		timerNextHeart.SetTimer((long)SWUserData.shared.RemainingTimeToNextHeart);
	}
	
	private void SetTimerSocialLeaderboard(){
		// Uses the day-hour-minute format for the leaderboard countdown.
		timerSLB.SetTimer((long)SWUserData.shared.RemainingTimeSocialLeaderboard, SWTimerRepresentation.ddDhhHmmM);
	}
	
	private void GameSparks_RequestAccountDetailsForTimeCheck(){
		RequestAccountDetailsForTimeCheck();
	}
	
	/// <summary>
	/// Runs when the heart timer finishes. It refreshes the account, raises the currency event so
	/// the HUD redraws through UpdateCurrencies, and restarts the heart timer with the new
	/// remaining time.
	/// </summary>
	private void RequestAccountDetailsForTimeCheck(){
		gsc.StartTimer(".AccountDetailsRequest");
		
		new GameSparks.Api.Requests.AccountDetailsRequest().Send((AccountDetailsResponse obj) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(obj.JSONData);
			gsc.HandleCommonResponse(ret);
			
			if(ret.Contains("error")){
				Hashtable htError = ret["error"] as Hashtable;
				// Only a NOTAUTHORIZED value reaches the state machine. Other authentication
				// values send nothing and show no window.
				if(htError.Contains("authentication")){
					if(htError["authentication"].Equals("NOTAUTHORIZED")){
						fsmStartScene.SendEvent("GameSparks: NotAuthorized");
					}
				}else if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_RequestAccountDetailsForTimeCheck")){
					Debug.Log("Error");
				}
			}else{
				SWUserData.shared.SetAccountDetails(ret);
				SWGM.shared.RaiseEvent_UpdateCurrencies();
				SetTimerNextHeart();
			}
		});
	}
	
	//===================================
	// Right Top Buttons
	//===================================
	
	private void RightTopButtons_OpenInboxWindow(){
		// Inbox button handler; the window goes on top of all others.
		WindowInbox windowInbox = windowManager.CreateInboxWindow();
		windowManager.InsertWindowOnTopOfAllOthers(windowInbox);
	}
	
	private void RightTopButtons_LoginFacebook(){
		SWDebug.Log("Facebook Id:" + FB.UserId);
		LoginFacebook();
	}
	
	/// <summary>
	/// The Facebook controller calls Callback_FacebookLogin by name once login and the follow-up
	/// GameSparks authentication end.
	/// </summary>
	public void LoginFacebook(){
		fbc.SetCallbackReceiver(gameObject, "Callback_FacebookLogin");
		fbc.LoginWithSubsequentGamesparkFacebookAuth();
	}
	
	private void TEST_DelayedRestart(){
		Callback_FacebookLogin(true);
	}
	
	public void Callback_FacebookLogin(bool wasSuccessful){
		SWDebug.Log("Facebook Callback:" + wasSuccessful);
		StartCoroutine(DelayedRestart());
	}
	
	/// <summary>
	/// Shows the activity indicator for a quarter second, hides it, waits one frame and then
	/// restarts the app. The outcome of the login does not change this.
	/// </summary>
	private IEnumerator DelayedRestart(){
		GameSparksController.ShowActivityIndicator();
		yield return new WaitForSeconds(0.25f);
		GameSparksController.HideActivityIndicator();
		yield return null;
		RestartApplication();
	}
	
	//===================================
	// Finished Social Leaderboard
	//===================================
	
	private void Check_SocialLeaderboardChanged(){
		// The finished leaderboard results are skipped during the tutorial or when no leaderboard
		// has finished.
		if(SWUserData.shared.FinishedSocialLeaderboardShortCode == null || TutorialManager.IsActive){
			fsmStartScene.SendEvent("DONE");
		}else{
			GameSparks_GetFinishedSocialLeaderboard();
		}
	}
	
	/// <summary>
	/// Fetches the finished leaderboard and queues a results window, plus a reward window when the
	/// reply has one. NOTSOCIAL clears the leaderboard and advances; other errors return without
	/// "DONE". For example, rank 3 turns "#rank#" into "Congratulations! You ranked 3."
	/// </summary>
	private void GameSparks_GetFinishedSocialLeaderboard(){
		Hashtable requestHashtable = new Hashtable();
		requestHashtable.Add("@class", ".LeaderboardDataRequest");
		requestHashtable.Add("leaderboardShortCode", SWUserData.shared.FinishedSocialLeaderboardShortCode);
		requestHashtable.Add("social", "true");
		requestHashtable.Add("offset", "0");
		requestHashtable.Add("entryCount", SWGM.constants.maxSocialLeaderboardEntries);
		gsc.StartTimer(requestHashtable);
		
		gsc.SendAsyncRequest(requestHashtable, (IDictionary<string, object> result) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(result);
			gsc.HandleCommonResponse(ret);
			
			if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_GetFinishedSocialLeaderboard")){
				Hashtable htError 	= ret["error"] as Hashtable;
				string currentUser 	= htError["currentUser"] as string;
				if(currentUser != null && currentUser.Equals("NOTSOCIAL")){
					SWUserData.shared.listSocialLeaderboard = null;
					fsmStartScene.SendEvent("DONE");
				}
				return;
			}
			
			if(ret.ContainsKey("data")){
				ArrayList data 			= ret["data"] as ArrayList;
				Hashtable scriptData 	= ret["scriptData"] as Hashtable;
				ArrayList fakeBoard 	= scriptData != null ? scriptData["aBoard"] as ArrayList : null;
				WindowSocialResults windowSocialResults = windowManager.CreateSocialResultsWindow();
				if(fakeBoard != null){
					SWUserData.shared.AddFakeBoardToLeaderboard(fakeBoard, data);
				}
				windowSocialResults.InitContent(data);
				windowManager.InsertWindowAtTheEnd(windowSocialResults, WindowPosition.UseWindowLocalPosition);
				
				if(scriptData != null && scriptData.ContainsKey("reward")){
					Hashtable reward = scriptData["reward"] as Hashtable;
					WindowReward windowReward = windowManager.CreateRewardWindowWithDescription();
					windowReward.InitWithContent(reward);
					string description = Lang.GetText(SWGM.constants.LocDefault, "Congratulations! You ranked #rank#.", "Congratulations! You ranked #rank#.");
					description = description.Replace("#rank#", "" + SWHelper.SafeIntCast(scriptData["rank"]));
					windowReward.textDescription.text = description;
					windowManager.InsertWindowAtTheEnd(windowReward, WindowPosition.UseWindowLocalPosition);
				}
			}
			
			SWUserData.shared.UpdateAccountData(ret);
			fsmStartScene.SendEvent("DONE");
		});
	}
	
	//===================================
	// Special Windows
	//===================================
	
	private void GameSparks_CheckSpecialWindows(){
		// Applies account data and server messages, opens event windows outside the tutorial, and
		// opens the calendar when the daily check asked for it. Then it refreshes the mission
		// counter and advances the state machine.
		Hashtable requestHashtable = new Hashtable();
		gsc.StartEventTimer("EVT_CHECKSPECIAL");
		
		gsc.SendAsyncEventRequest("EVT_CHECKSPECIAL", requestHashtable, (IDictionary<string, object> result) => {
			gsc.StopTimer();
			Hashtable ret = GameSparksController.DictionaryToHashtable(result);
			gsc.HandleCommonResponse(ret);
			if(!windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_CheckSpecialWindows")){
				return;
			}
			
			SWUserData.shared.UpdateAccountData(ret);
			if(!TutorialManager.IsActive){
				WindowActiveEvents.HandleInYourFace();
			}
			windowManager.HandleSWMessagesWindow(ret);
			
			// The null check comes before the bool cast, and the flag is cleared before the window
			// opens, so the calendar opens once per request.
			if(SWGM.shared.GetTemporaryValue("showCalendar") != null && (bool)SWGM.shared.GetTemporaryValue("showCalendar")){
				SWGM.shared.SetTemporaryValue("showCalendar", null);
				WindowCalendar windowCalendar = windowManager.CreateCalendarWindow();
				windowCalendar.Init();
				windowManager.InsertWindowAtTheEnd(windowCalendar, WindowPosition.UseWindowLocalPosition);
			}
			
			rvGeneralRightInterfaceController.UpdateMissionCounter();
			fsmStartScene.SendEvent("DONE");
		}, false);
	}
	
	//===================================
	// Highlights
	//===================================
	
	public void highlightLevelUpChar(){
		// When the level-up button is hidden, this switches to the store view and pulses the
		// button after 0.6 s, giving the view time to appear.
		StopCoroutine("delayedHighlight");
		transformHighlight = levelUpBarController.buttonLevelUpCharacter.transform;
		if(levelUpBarController.buttonLevelUpCharacter.gameObject.activeInHierarchy){
			showHighlightEffect();
		}else{
			ButtonGoToStoreView();
			StartCoroutine(delayedHighlight(0.6f));
		}
	}
	
	public void highlightLevelUpMount(){
	}
	
	public void highlightGetMount(){
		StopCoroutine("delayedHighlight");
		transformHighlight = levelUpBarController.buttonChangeMount.transform;
		if(levelUpBarController.buttonChangeMount.gameObject.activeInHierarchy){
			showHighlightEffect();
		}
	}
	
	public void highlightGetSecondPet(){
		StopCoroutine("delayedHighlight");
	}
	
	public void highlightSummon(){
		StopCoroutine("delayedHighlight");
	}
	
	private IEnumerator delayedHighlight(float delay){
		yield return new WaitForSeconds(delay);
		showHighlightEffect();
	}
	
	/// <summary>
	/// Kills earlier tweens on the same button, then scales it to 1.1 and back once with an elastic
	/// ease.
	/// </summary>
	private void showHighlightEffect(){
		Go.killAllTweensWithTarget(transformHighlight);
		GoTweenConfig config = new GoTweenConfig();
		config.easeType		= GoEaseType.ElasticOut;
		config.vector3Prop("localScale", new Vector3(1.1f, 1.1f, 1f), false);
		config.loopType		= GoLoopType.PingPong;
		config.iterations	= 2;
		Go.to(transformHighlight, 0.5f, config);
	}
	
	public void OpenFriendInvitesWindow(){
		SWTracking.trackEvent("Interface:StartScreen:InviteFriendsButtonTouched");
		Window windowInvite = windowManager.CreateInviteFacebookFriendsWindow();
		windowManager.InsertWindowOnTopOfAllOthers(windowInvite);
	}
	
	//===================================
	// Map
	//===================================
	
	private void CheckIsShowMapWithProgress(){
		// Answers the state machine from MapController's progress-view flag.
		if(MapController.isProgressView){
			fsmStartScene.SendEvent("YES");
		}else{
			fsmStartScene.SendEvent("NO");
		}
	}
	
	private void ShowMapWithProgress(){
		mapController.SetActive(true);
	}
	
	/// <summary>
	/// The map calls this by reference once it has loaded, which ends the splash screen.
	/// </summary>
	public void Callback_MapLoaded(){
		HideSplashScreen();
	}
	
	/// <summary>
	/// Lets the state machine leave the map progress step.
	/// </summary>
	public void OnMapProgressClosed(){
		fsmStartScene.SendEvent("DONE");
	}
	
	public void ShowActivityIndicator(){
		GameSparksController.ShowActivityIndicator();
	}
	
	public void HideActivityIndicator(){
		GameSparksController.HideActivityIndicator();
	}
	
	public void AbortGame(){
		Application.Quit();
	}
	
	/// <summary>
	/// Resets the shared timer manager and kills tweens still aimed at this scene's objects,
	/// skipping any that are already destroyed.
	/// </summary>
	private void OnDestroy(){
		SWTimerManager.ResetManager();
		if(transformHighlight != null){
			Go.killAllTweensWithTarget(transformHighlight);
		}
		if(goFinishedContestCounter != null){
			Go.killAllTweensWithTarget(goFinishedContestCounter.transform);
		}
	}
}
