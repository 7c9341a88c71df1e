/*
 * Drives a loading screen shown between scenes. It lays out a stretched background, character
 * sprites, a random localized tip and a progress bar, and works alongside an attached
 * PlayMakerFSM. Results go back to that state machine as events such as "GameSparks: Request
 * Successful" or "COMES_FROM_STARTSCENE". Network replies pass through the GameSparksController,
 * and only when WindowManager.HandleErrorWindow returns true is data stored in SWUserData or SWGM
 * and success reported. Load progress comes from the AsyncOperation in asyncOp, polled by Update,
 * and FadeOutTransitionScene finally slides the screen away and destroys it with its 2d camera.
 */
#region

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

#endregion

/// <summary>
/// Class <c>TransitionSceneController</c> is the Controller of the Transition Scene.
/// </summary>
public class TransitionSceneController : MonoBehaviour
{
	public GameObject GOTipWindow; // Reference to the Tip Window object
	public GameObject GOProgress; // Reference to the progress object
	public tk2dUIProgressBar pbLoading; // Reference to the progress bar object
	public tk2dTextMesh textTipDesc; // Reference to the tip description object
	public tk2dTextMesh textStatus; // Reference to the status description object

	private WindowManager windowManager; // Referenze to the windowmanager object
	private GameSparksController gsc; // Reference to the gamesparks controller

	/// <summary>
	/// Reference to the Progress text object
	/// </summary>
	public tk2dTextMesh textProgress;
	
	/// <summary>
	/// Holds the running additive load; Update reads its progress each frame while it is non-null.
	/// </summary>
	private AsyncOperation asyncOp;

	public tk2dSprite background; // Reference to the background object
	public tk2dClippedSprite foreground; // Reference to the foreground object
	public tk2dSprite spriteCharacter; // Reference to the character object
	public tk2dSprite spritePets; // Reference to the pet object
	public tk2dTextMesh textHeadlineTips; // Reference to the tip headline object

	public tk2dCamera Cam2d; // Reference to the 2d camera object
	public Camera MainCam; // Reference to the 3d camera object
	public PlayMakerGUI pmGUI; // Reference to the PlayMakerGUI object

	private PlayMakerFSM fsm; // Reference to the finite state machine

	private void Start()
	{
		ResourceHolder.ResetContainer();

		fsm = GetComponent<PlayMakerFSM>();
		
		// A missing FSM is only logged; the methods below call fsm.SendEvent without checking it.
		if (fsm == null) { 
			SWDebug.Log("No FSM found!");
		}

		// Find the windowmanager
		windowManager = FindObjectOfType(typeof(WindowManager)) as WindowManager;
		// May be null; GameSparks_getUserAccountDetails checks for that, while the other request
		// methods use gsc directly.
		gsc = FindObjectOfType(typeof(GameSparksController)) as GameSparksController;
	}

	private void Update()
	{
		if ( asyncOp != null ) {
			// An AsyncOperation's progress runs from 0 to 1, the range SetProgress turns into a
			// percentage.
			if( !asyncOp.isDone ) {
				var progress = asyncOp.progress;
				SetProgress( progress );
			}
			else {
				// Passing 100 still shows "100%" because SetProgress caps the text.
				SetProgress( 100f );
			}
		}
	}

	/// <summary>
	/// Sets the progress.
	/// </summary>
	/// <param name="progress">The progress.</param>
	public void SetProgress( float progress ) {
		pbLoading.Value = progress;
		// Example: 0.456 gives FloorToInt(45.6) = 45, so "45%"; 100f would give 10000 and is
		// capped to 100.
		textProgress.text = string.Empty + Mathf.Min(100, Mathf.FloorToInt(progress * 100f)) + "%";
	}

	/// <summary>
	/// Sets the status message.
	/// </summary>
	/// <param name="message">The message.</param>
	public void SetStatusMessage( string message ) {
		// The message is passed both as the lookup key and as the third argument, so keys such as
		// "loadMessage1" are localized here.
		textStatus.text = Lang.GetText( SWGM.constants.LocDefault, message, message );
	}

	/// <summary>
	/// Init this instance. Sets the propper size and position of the GUI elements.
	/// </summary>
	private void Init()
	{
		SetStatusMessage( string.Empty );

		tk2dCamera _tk2dCam = FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;

		// Setup Background
		float sx = _tk2dCam.ScreenExtents.width / background.GetBounds().size.x;
		float sy = _tk2dCam.ScreenExtents.height / background.GetBounds().size.y;
		background.scale = new Vector3 (sx, sy + 0.1f, 1);

		foreground.scale = new Vector3(sx, sy, 1);

		// Setup Characters
		spriteCharacter.transform.position = new Vector3(_tk2dCam.ScreenExtents.width * 0.5f - 0.5f, -_tk2dCam.ScreenExtents.height * 0.5f + foreground.clipBottomLeft.y * _tk2dCam.ScreenExtents.height, spriteCharacter.transform.position.z);
		
		// Pets sit at the left screen edge at the same height as the character, the screen bottom
		// raised by clipBottomLeft.y times the height, e.g. height 10 and 0.2 give -5 + 2 = -3;
		// the character is placed at half the width minus 0.5, near the right edge.
		spritePets.transform.position = new Vector3(-_tk2dCam.ScreenExtents.width * 0.5f, -_tk2dCam.ScreenExtents.height * 0.5f + foreground.clipBottomLeft.y * _tk2dCam.ScreenExtents.height, spritePets.transform.position.z);
	
		// Setup Headline Position
		textHeadlineTips.text = SWHelper.GetLocalizedString("transitionscene_headline_tips");

		// Setup Random Tip
		var _localizTips = new[] {
			"tipDesc01",
			"tipDesc02",
			"tipDesc03",
			"tipDesc04",
			"tipDesc05",
			"tipDesc06",
			"tipDesc07",
			"tipDesc08",
			"tipDesc09",
			"tipDesc10",
			"tipDesc11",
			"tipDesc12",
			"tipDesc13",
			"tipDesc14",
			"tipDesc15",
			"tipDesc16"
		};

		// The int overload of Random.Range excludes its upper bound, so indices 0 to 15 cover all
		// sixteen keys; the key is stored first and replaced by its localized text on the next
		// line.
		textTipDesc.text = _localizTips[Random.Range(0, _localizTips.Length)];
		textTipDesc.text = Lang.GetText( SWGM.constants.LocDefault, textTipDesc.text, textTipDesc.text);

		// Setup Tip Text
		GOTipWindow.transform.position = new Vector3(-_tk2dCam.ScreenExtents.width * 0.5f + _tk2dCam.ScreenExtents.width * 0.3f, 0, GOTipWindow.transform.position.z);
		
		// Setup Progressbar
		GOProgress.transform.position = new Vector3(0, -_tk2dCam.ScreenExtents.height * 0.3f, GOProgress.transform.position.z);

		// Position the WindowManager
		windowManager.transform.position = new Vector3( 0f, 0f, -30f );
	}

	/// <summary>
	/// Only StartScene and MainScene raise an event; any other SWGM.shared.gameScene sends nothing.
	/// </summary>
	private void CheckComingFromScene() {
		if (SWGM.shared.gameScene == GameScene.StartScene) {
			fsm.SendEvent("COMES_FROM_STARTSCENE");
		}
		else if (SWGM.shared.gameScene == GameScene.MainScene) {
			fsm.SendEvent("COMES_FROM_MAINSCENE");
		}
	}

	private void LoadNextScene()
	{
		StartCoroutine("LoadLevelAsync", "GameScene");
	}

	private IEnumerator LoadLevelAsync(string levelname)
	{
		SetStatusMessage( "loadMessage1" );
		
		// Additive loading keeps this scene's objects alive next to the new ones, so its main
		// camera and PlayMakerGUI still exist afterwards and RemoveDoublets destroys them.
		asyncOp = Application.LoadLevelAdditiveAsync( levelname );
		yield return asyncOp;

		SetProgress( 100f );
		// Clearing asyncOp stops Update from polling the finished operation.
		asyncOp = null;

		RemoveDoublets();
		// One short pause after the destroys, then a forced garbage collection.
		yield return new WaitForSeconds(0.1f);

		System.GC.Collect();
	}

	private void GameSparks_getUserAccountDetails()
	{
		// Without a GameSparksController no request is sent and the FSM never receives the success
		// event.
		if (gsc)
		{
			gsc.StartTimer(".AccountDetailsRequest");
			new AccountDetailsRequest().Send(obj => {
				gsc.StopTimer();
				// The reply's JSONData becomes a Hashtable, shared handling runs, and only a true
				// result from HandleErrorWindow saves the account details and reports success.
				var ret = GameSparksController.DictionaryToHashtable(obj.JSONData);
				gsc.HandleCommonResponse(ret);

				if (windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getUserAccountDetails", null, 0))
				{		
					SWUserData.shared.SetAccountDetails(ret);
					fsm.SendEvent("GameSparks: Request Successful");
				}
			});
		}
	}
	
	
	[System.Obsolete("Obso since gamesparks v5", false)]
	private IEnumerator RequestAccountDetails() {
		Hashtable ret = null;

		if (windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getUserAccountDetails", null, 0))
		{		
			// Save the currency to the client
			SWUserData.shared.SetAccountDetails( ret );
			fsm.SendEvent("GameSparks: Request Successful");		
		}
		yield return new WaitForEndOfFrame();
	}

	private void GameSparks_getPPUData () 
	{
		// The event carries no parameters, only this empty Hashtable.
		var data = new Hashtable();
		// call gamesparks event with privately defined name and pass parameter
		gsc.StartEventTimer("EVT_PROCESSPPU");
		gsc.SendAsyncEventRequest("EVT_PROCESSPPU", data, obj => {
			gsc.StopTimer();
			var ret = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(ret);
			if (windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getPPUData", null, 0))
			{			
				// scriptData and its ppuAbilities entry are both optional; the flight mode bonus
				// is read from the whole response either way.
				var scriptData = (Hashtable)ret["scriptData"];
				if (scriptData != null)
				{
					var abilityData = (Hashtable)scriptData["ppuAbilities"];
					if (abilityData != null)
					{	 
						SWUserData.shared.SetActivePPUData(abilityData);
					}
				}
				SWUserData.shared.SetFlightModeBonus(ret);
				fsm.SendEvent("GameSparks: Request Successful");		
			}
			
		}, false);
	}

	[System.Obsolete("Obso since gamesparks v5", false)]
	private IEnumerator GetPPUData () {
		
		var data = new Hashtable();
		Hashtable ret = null;

		if (windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getPPUData", null, 0))
		{			
			var scriptData = (Hashtable)ret["scriptData"];
			if (scriptData != null) {
				var abilityData = (Hashtable)scriptData["ppuAbilities"];
				if (abilityData != null) {	 
					SWUserData.shared.SetActivePPUData(abilityData);
				}
			}
			SWUserData.shared.SetFlightModeBonus(ret);
			yield return null;
			fsm.SendEvent("GameSparks: Request Successful");		
		}
		yield return null;
	}
	
	private void GameSparks_getLevelData () {
		// A temporary "lvldatShortcode" value overrides the level's own short code when set.
		string scLevel = SWHelper.SafeStringCast(SWGM.shared.GetTemporaryValue("lvldatShortcode"));
		if (scLevel == null) scLevel = SWGM.shared.levelShortCode;
		
		// download assets
		gsc.SendAsyncGetDownloadableResponse (scLevel, obj => {
			var ret = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(ret);
			
			if (windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_getLevelData", null, 0))
			{			
				
				// url1 is kept in the closure so it can be handed to DownloadLevelData together
				// with url2 once the second reply arrives.
				string url1 = SWHelper.SafeStringCast(ret["url"]);
				// A second short code means two downloads; without it, DownloadLevelData gets only
				// url1.
				scLevel = SWHelper.SafeStringCast(SWGM.shared.GetTemporaryValue("lvldatShortcode2"));
				if (scLevel != null) {
					gsc.SendAsyncGetDownloadableResponse (scLevel, obj2 => {
						var ret2 = GameSparksController.DictionaryToHashtable(obj2);
						gsc.HandleCommonResponse(ret2);
						
						if (windowManager.HandleErrorWindow(ret2, gameObject, "GameSparks_getLevelData", null, 0))
						{			
							string url2 = SWHelper.SafeStringCast(ret2["url"]);
							StartCoroutine (DownloadLevelData (url1, url2));
						}});
				}
				else {
					StartCoroutine (DownloadLevelData (url1, null));
				}
			}		
		});
	}

	private IEnumerator DownloadLevelData (string url1, string url2) {
		
		// A null url skips that download; an empty reply (size 0) opens an error window with code
		// 1 instead of being parsed.
		if (url1 != null) {
			WWW www = new WWW (url1);
			yield return www;
			if (www.size == 0)
			{
				windowManager.HandleErrorWindow(new Hashtable { {"error", "1"} }, gameObject, "GameSparks_getLevelData", null, 1);
			}
			else {
				var vsData = (Hashtable)SWMiniJSON.jsonDecode(www.text);
				SWGM.shared.htCurLevel = vsData;
				// While a second level is pending, success is held back until url2 has been stored
				// in htCurLevel2.
				if (SWGM.shared.GetTemporaryValue("lvldatShortcode2") == null) {
					fsm.SendEvent("GameSparks: Request Successful");
				}
			}
			
		}
		yield return null;

		if (url2 != null) {
			WWW www = new WWW (url2);
			yield return www;
			if (www.size == 0)
			{
				windowManager.HandleErrorWindow(new Hashtable { {"error", "1"} }, gameObject, "GameSparks_getLevelData", null, 1);
			}
			else {
				var vsData = (Hashtable)SWMiniJSON.jsonDecode(www.text);
				SWGM.shared.htCurLevel2 = vsData;
				yield return null;
				fsm.SendEvent("GameSparks: Request Successful");
			}
		}
		yield return null;
	}

	private void RemoveDoublets()
	{
		// DestroyImmediate removes both at once, in the same frame the load finishes.
		DestroyImmediate(MainCam.gameObject);
		DestroyImmediate(pmGUI.gameObject);
	}
	
	public void FadeOutTransitionScene()
	{
		var oConfig = new GoTweenConfig();
		oConfig.easeType = GoEaseType.ExpoIn;
		// Tweens the whole screen right by the background's rendered width over one second; false
		// makes the target an absolute position.
		oConfig.vector3Prop( "position", new Vector3( transform.position.x + background.GetComponent<Renderer>().bounds.size.x, transform.position.y, transform.position.z ), false);
		
		oConfig.onComplete( tween => { FadeOutCompleted();});
		Go.to(gameObject.transform, 1.0f, oConfig);
	}
	
	private void FadeOutCompleted() {
		DestroyImmediate(Cam2d.gameObject);
		// The 2d camera goes first, then this object, and only then is the GameSparksController
		// told the fade has finished.
		DestroyImmediate(gameObject);
		SWGM.shared.gsc.OnTransitionSceneFadeOutFinished();
	}

	private void OnDestroy()
	{
		// Stops the fade tween if this object is destroyed before it completes.
		Go.killAllTweensWithTarget(gameObject.transform);
	}
}
