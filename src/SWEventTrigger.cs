/*
 * Reacts when the player's body collider enters this object's trigger. Depending on the trigger
 * type, it either pauses and shows a tutorial window built from a WindowTemplate, or starts or
 * ends flight mode directly. When the window's button is pressed, OnPauseAndShowWindowClosed runs
 * the template's close action: a jump, a flight change, an extra shield, or leaving the scene.
 * Leaving goes through two chained server events, tutorial-played and then start-game, before the
 * scene is quit.
 */
using UnityEngine;
using System.Collections;

public class SWEventTrigger : MonoBehaviour {
	#region Trigger Settings
	[HideInInspector]
	public SWEventTriggerType triggerType = global::SWEventTriggerType.PauseAndShowWindow;
	[HideInInspector]
	public WindowTemplate windowTemplate;
	#endregion
	[HideInInspector]
	public static bool isLoadStartScene = false;
	#region Main
	void Start() {
	}
	
	void OnTriggerEnter(Collider otherCollider) {
		// Any other collider is ignored.
		if(otherCollider == SWGM.shared.pc.bodyCollider) {
			if(triggerType == SWEventTriggerType.PauseAndShowWindow) {
				Process_PauseAndShowWindow();
			} else if(triggerType == SWEventTriggerType.InitFlightMode) {
				SWGM.shared.pc.InitFlyingMode();
			} else if(triggerType == SWEventTriggerType.EndFlightMode) {
				SWGM.shared.pc.FlyingMode_InitTransitionFlyingDown();
			}
		}
	}
	#endregion
	
	
	#region PauseAndInform
	void Process_PauseAndShowWindow() {
		SWGM.shared.pc.hud.SwitchPauseAndResumeGame(false);
		WindowManager windowManager = FindObjectOfType<WindowManager>();
		WindowTutorial window = windowManager.CreateTutorialWindow();
		window.SetContent(windowTemplate.headline, windowTemplate.description);
		window.trackingEventName = windowTemplate.trackingEvent;
		// The close handler is given by name, so renaming OnPauseAndShowWindowClosed breaks the
		// button.
		window.SetButtonCallback(gameObject, "OnPauseAndShowWindowClosed");
		
		windowManager.InsertWindowOnTopOfAllOthers(window, WindowPosition.BottomCenter);
		// After insertion, x is reset to 0 while the y and z chosen by the window manager are
		// kept.
		window.transform.localPosition = new Vector3(0, window.transform.localPosition.y, window.transform.localPosition.z);
	}
	
	void OnPauseAndShowWindowClosed() {
		// The same pause call made when the window opened runs again here, for every action except
		// LoadMainGame.
		if(windowTemplate.actionOnWindowClose != WindowActionType.LoadMainGame) {
			SWGM.shared.pc.hud.SwitchPauseAndResumeGame(false);
		}
		if(windowTemplate.actionOnWindowClose == WindowActionType.CharacterJump) {
			SWGM.shared.pc.DoJump();
		} else if(windowTemplate.actionOnWindowClose == WindowActionType.CharacterDoubleJump) {
			SWGM.shared.pc.DoDoubleJump();
		} else if(windowTemplate.actionOnWindowClose == WindowActionType.InitFlightMode) {
			SWGM.shared.pc.InitFlyingMode();
		} else if(windowTemplate.actionOnWindowClose == WindowActionType.EndFlightMode) {
			SWGM.shared.pc.FlyingMode_InitTransitionFlyingDown();
		} else if(windowTemplate.actionOnWindowClose == WindowActionType.LoadMainGame) {
			LoadMainGame();
		} else if(windowTemplate.actionOnWindowClose == WindowActionType.LoadStartScene) {
			isLoadStartScene = true;
			LoadMainGame();
		} else if(windowTemplate.actionOnWindowClose == WindowActionType.GiveExtraShield) {
			// Sets one shield, then clears and rebuilds the HUD's active power-up display before
			// activating the shield on the character.
			SWUserData.shared.ActivePPU_SetShield(1);
			SWGM.shared.pc.hud.ClearActivePPUs();
			SWGM.shared.pc.hud.SetActivePPUs();
			SWGM.shared.pc.ActivateShield();
		}
	}
	#endregion
	
	private void LoadMainGame() {
		SetTutorialPlayedAndLoadMainGame();
	}
	
	private void SetTutorialPlayedAndLoadMainGame() {
		// REQUEST 1: TUT_PLAYED
		System.Collections.Hashtable puParams = new System.Collections.Hashtable();
		GameSparksController gsc = GameSparksController.current;
		gsc.StartEventTimer("EVT_TUTPLAYED");
		gsc.SendAsyncEventRequest(
			"EVT_TUTPLAYED", puParams,
			(obj) => {
				gsc.StopTimer();
				System.Collections.Hashtable dict = GameSparksController.DictionaryToHashtable(obj);
				gsc.HandleCommonResponse(dict);
				// Both error handlers get "LoadMainGame" as the callback name, and that method
				// starts again from request 1. So a failure in the second request also leads back
				// to resending the tutorial-played event.
				if(!WindowManager.current.HandleErrorWindow(dict, gameObject, "LoadMainGame")) {
					return;
				} else {
					// REQUEST 2: STARTGAME
					System.Collections.Hashtable puParams2 = new System.Collections.Hashtable();
					puParams2.Add("EVT_STARTGAME", "0");
					
					gsc.StartEventTimer("EVT_STARTGAME");
					gsc.SendAsyncEventRequest(
						"EVT_STARTGAME", puParams2,
						(obj2) => {
							gsc.StopTimer();
							System.Collections.Hashtable dict2 = GameSparksController.DictionaryToHashtable(obj2);
							gsc.HandleCommonResponse(dict2);
							if(!WindowManager.current.HandleErrorWindow(dict2, gameObject, "LoadMainGame")) {
								return;
							} else {
								if(!isLoadStartScene) {
									// Only keys present in scriptData are copied, and missing keys
									// leave earlier temporary values in place. If scriptData
									// itself is absent, nothing is copied.
									System.Collections.Hashtable sD = (System.Collections.Hashtable)dict2["scriptData"];
									if(sD != null) {
										if(sD.ContainsKey("lvldat")) {
											SWGM.shared.SetTemporaryValue("lvldat", SWHelper.SafeStringCast(sD["lvldat"]));
										}
										if(sD.ContainsKey("lvldatShortcode")) {
											SWGM.shared.SetTemporaryValue("lvldatShortcode", SWHelper.SafeStringCast(sD["lvldatShortcode"]));
										}
										if(sD.ContainsKey("lvlname")) {
											SWGM.shared.SetTemporaryValue("lvlname", SWHelper.SafeStringCast(sD["lvlname"]));
										}
										if(sD.ContainsKey("abMain")) {
											SWGM.shared.SetTemporaryValue("abMain", SWHelper.SafeStringCast(sD["abMain"]));
										}
										if(sD.ContainsKey("abFly")) {
											SWGM.shared.SetTemporaryValue("abFly", SWHelper.SafeStringCast(sD["abFly"]));
										}
									}
								}
								
								// Runs in both cases, after the level values have been stored when
								// there were any.
								SWGM.shared.gsc.QuitScene();
							}
						}, false);
				}
			}, false);
	}
}
