/*
 * Maps server-supplied action names to GameAction values and carries the actions out on the
 * WindowManager singleton: opening windows in a requested order, sending GameSparks events,
 * stepping the tutorial, calling ssc highlights and starting purchases. Actions run at once or
 * after a delay through a coroutine. The server round trips share one pattern: show the progress
 * indicator, send the event, and let HandleErrorWindow stop the rest, registering the callback by
 * name for retry. After that they update account data and open any windows the response asks for.
 * It also holds helpers for alert images, closing all windows, fund checks, background policy and
 * the progress indicator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameSparks;
using GameSparks.Api;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;

public partial class WindowManager : MonoBehaviour {
	
	/// <summary>
	/// Known names are matched explicitly and any other name goes to Enum.Parse, which is
	/// case-sensitive and throws ArgumentException for non-members. Example: "mapUnlock" is not in
	/// the list but parses to GameAction.mapUnlock. A null name throws at the first Equals call.
	/// </summary>
	public static GameAction GetGameAction(string gameAction){
		if (gameAction.Equals("restartGame")) {
			return GameAction.restartGame;
		} else if (gameAction.Equals ("startRun")) {
			return GameAction.startRun;
		} else if (gameAction.Equals ("openShopSkulls")) {
			return GameAction.openShopSkulls;
		} else if (gameAction.Equals ("openShopHearts")) {
			return GameAction.openShopHearts;
		} else if (gameAction.Equals ("openShopGold")) {
			return GameAction.openShopGold;
		} else if (gameAction.Equals ("openFriendInvite")) {
			return GameAction.openFriendInvite;
		} else if (gameAction.Equals ("openMountsWindow")) {
			return GameAction.openMountsWindow;
		} else if (gameAction.Equals ("openCharacterWindow")) {
			return GameAction.openCharacterWindow;
		} else if (gameAction.Equals ("openPetsWindow")) {
			return GameAction.openPetsWindow;
		} else if (gameAction.Equals ("openLevelUpOverview")) {
			return GameAction.openLevelUpOverview;
		} else if (gameAction.Equals ("loginFacebook")) {
			return GameAction.loginFacebook;
		} else if (gameAction.Equals ("openExternLink")) {
			return GameAction.openExternLink;
		} else if (gameAction.Equals ("highlightLevelUpChar")) {
			return GameAction.highlightLevelUpChar;
		} else if (gameAction.Equals ("highlightLevelUpMount")) {
			return GameAction.highlightLevelUpMount;
		} else if (gameAction.Equals("highlightGetMount")){
			return GameAction.highlightGetMount;
		} else if (gameAction.Equals("highlightGetSecondPet")){
			return GameAction.highlightGetSecondPet;
		} else if (gameAction.Equals("highlightSummon")){
			return GameAction.highlightSummon;
		} else if (gameAction.Equals ("openInbox")) {
			return GameAction.openInbox;
		} else if (gameAction.Equals ("summonFreeNormalPet")) {
			return GameAction.summonFreeNormalPet;
		} else if (gameAction.Equals ("fbShareMessage")) {
			return GameAction.fbShareMessage;
		} else if (gameAction.Equals ("purchaseInAppProduct")) {
			return GameAction.purchaseInAppProduct;
		} else if (gameAction.Equals("mapStartProgressLocked")){
			return GameAction.mapStartProgressLocked;
		} else {
			return (GameAction)Enum.Parse(typeof(GameAction), gameAction);
		}
	}
	
	/// <summary>
	/// Needs the singleton. The coroutine runs on that object, so the action is lost if the manager
	/// is disabled or destroyed before the delay ends.
	/// </summary>
	public static void ProcessGameAction(GameAction gameAction, float delay, Hashtable data = null){
		current.StartCoroutine(current.DelayedProcessingGameAction(gameAction,delay,data));
	}
	
	public IEnumerator DelayedProcessingGameAction(GameAction gameAction, float delay, Hashtable data = null){
		// WaitForSeconds counts scaled time, so with Time.timeScale at 0 the action stays pending.
		yield return new WaitForSeconds(delay);
		ProcessGameAction(gameAction,data);
		yield return null;
	}

	/// <summary>
	/// Runs one action right away; actions without a branch here are ignored. Actions that need ssc
	/// only log an error when it is missing. openExternLink needs a url in data, and
	/// purchaseInAppProduct needs productIdIOS.
	/// </summary>
	public static void ProcessGameAction(GameAction gameAction, Hashtable data = null){
		if (gameAction == GameAction.restartGame) {
			StartSceneController.RestartGame();
		}
		else if (gameAction == GameAction.startRun) {
			if (SWGM.shared.ssc != null){
				SWGM.shared.ssc.StartGame();
			}else{
				Debug.LogError("WindowsManager:ProcessGameAction:startRun - No StartSceneController found!");
			}
		}
		else if (gameAction == GameAction.loginFacebook){
			if (SWGM.shared.ssc != null){
				SWGM.shared.ssc.LoginFacebook();
			}else{
				Debug.LogError("WindowsManager:ProcessGameAction:loginFacebook - No StartSceneController found!");
			}
		} else if (gameAction == GameAction.fbShareMessage){
			FacebookController.current.ShareMessage(data);
		}else if (gameAction == GameAction.openExternLink){
			if (data != null){
				string url = SWHelper.SafeStringCast(data["url"]);
				Application.OpenURL(url);
			}else{
				Debug.LogError("openExternLink: additional data is missing");
			}
		}else if (gameAction == GameAction.purchaseInAppProduct){
			// productIdIOS is required on every store path. The Playphone build uses ppBillingId,
			// or derives it from productIdIOS when absent. Other builds record the shortCode on
			// UniBillWrapper before calling InitPurchase, so it is in place when the purchase
			// starts.
			if (data != null && data.ContainsKey("productIdIOS")){
				if (SWProjectSettings.androidVersion == AndroidVersion.Playphone){
					string ppBillingId = SWHelper.SafeStringCast(data["ppBillingId"]);
					if (ppBillingId == null){
						ppBillingId = PlayphoneWrapper.GetBillingIdForInAppProduct(SWHelper.SafeStringCast(data["productIdIOS"]));
					}
					PlayphoneWrapper.PurchaseProduct(ppBillingId);
				}else{
					UniBillWrapper.current.currentPurchaseShortCode = SWHelper.SafeStringCast(data["shortCode"]);
					UniBillWrapper.current.InitPurchase((string)data["productIdIOS"]);
				}
			}else{
				Debug.LogError("data is null or productIdIOS is missing!");
			}
		}else if (gameAction == GameAction.openFriendInvite){
			// With data, windowOrder from the data picks the insertion, and a missing order queues
			// the window at the end. Without data, the window goes on top.
			WindowManager wm = WindowManager.current;
			Window window = wm.CreateInviteFacebookFriendsWindow();
			if (data != null){
				string windowOrder = SWHelper.SafeStringCast(data["windowOrder"]);
				wm.InsertWindow(window,windowOrder);
			}else{
				wm.InsertWindowOnTopOfAllOthers(window);
			}
		}else if (gameAction == GameAction.openInbox){
			WindowManager wm = WindowManager.current;
			WindowInbox inbox = wm.CreateInboxWindow();
			if (data != null){
				string windowOrder = SWHelper.SafeStringCast(data["windowOrder"]);
				wm.InsertWindow(inbox,windowOrder);
			}else{
				wm.InsertWindowOnTopOfAllOthers(inbox);
			}
		}else if (gameAction == GameAction.openMountsWindow){
			WindowManager wm = WindowManager.current;
			WindowLiveStock live = wm.CreateLiveStockWindow();
			// LiveStock windows are initialised for a card type before insertion; the false flag
			// is passed through unchanged.
			live.Init(CardType.Mount, false);
			if (data != null){
				string windowOrder = SWHelper.SafeStringCast(data["windowOrder"]);
				wm.InsertWindow(live,windowOrder);
			}else{
				wm.InsertWindowOnTopOfAllOthers(live);
			}
		}else if (gameAction == GameAction.openCharacterWindow){
			WindowManager wm = WindowManager.current;
			WindowLiveStock live = wm.CreateLiveStockWindow();
			live.Init(CardType.Character, false);
			if (data != null){
				string windowOrder = SWHelper.SafeStringCast(data["windowOrder"]);
				wm.InsertWindow(live,windowOrder);
			}else{
				wm.InsertWindowOnTopOfAllOthers(live);
			}
		}else if (gameAction == GameAction.openLevelUpOverview){
			WindowManager wm = WindowManager.current;
			WindowLevelUpOverview levelUpOverview = wm.CreateLevelUpOverviewWindow();
			levelUpOverview.Init();
			if (data != null){
				string windowOrder = SWHelper.SafeStringCast(data["windowOrder"]);
				wm.InsertWindow(levelUpOverview,windowOrder);
			}else{
				wm.InsertWindowOnTopOfAllOthers(levelUpOverview);
			}
		}else if (gameAction == GameAction.openPetsWindow){
			WindowManager wm = WindowManager.current;
			WindowLiveStock live = wm.CreateLiveStockWindow();
			live.Init(CardType.Pet, false);
			if (data != null){
				string windowOrder = SWHelper.SafeStringCast(data["windowOrder"]);
				wm.InsertWindow(live,windowOrder);
			}else{
				wm.InsertWindowOnTopOfAllOthers(live);
			}
		}else if (gameAction == GameAction.highlightLevelUpChar){
			if (SWGM.shared.ssc != null){
				SWGM.shared.ssc.highlightLevelUpChar();
			}else{
				Debug.LogError("WindowsManager:ProcessGameAction:highlightLevelUpChar - No StartSceneController found!");
			}
		}else if (gameAction == GameAction.highlightLevelUpMount){
			if (SWGM.shared.ssc != null){
				SWGM.shared.ssc.highlightLevelUpMount();
			}else{
				Debug.LogError("WindowsManager:ProcessGameAction:highlightLevelUpMount - No StartSceneController found!");
			}
		}else if (gameAction == GameAction.highlightGetMount){
			if (SWGM.shared.ssc != null){
				SWGM.shared.ssc.highlightGetMount();
			}else{
				Debug.LogError("WindowsManager:ProcessGameAction:highlightGetMount - No StartSceneController found!");
			}
		}else if (gameAction == GameAction.highlightGetSecondPet){
			if (SWGM.shared.ssc != null){
				SWGM.shared.ssc.highlightGetSecondPet();
			}else{
				Debug.LogError("WindowsManager:ProcessGameAction:highlightGetSecondPet - No StartSceneController found!");
			}
		}else if (gameAction == GameAction.highlightSummon){
			if (SWGM.shared.ssc != null){
				SWGM.shared.ssc.highlightSummon();
			}else{
				Debug.LogError("WindowsManager:ProcessGameAction:highlightSummon - No StartSceneController found!");
			}
		}else if (gameAction == GameAction.summonFreeNormalPet){
			WindowManager wm = WindowManager.current;
			wm.GamesparksAction_summonFreePet(data);
		}else if (gameAction == GameAction.openShopGold || gameAction == GameAction.openShopHearts || gameAction == GameAction.openShopSkulls){
			// An open shop is re-initialised to the requested tab instead of a second shop being
			// stacked on it; otherwise a new shop opens as a child.
			WindowShop oldShop = GameObject.FindObjectOfType<WindowShop>();
			if (oldShop != null){
				oldShop.Init(gameAction, true);
			}else{
				WindowManager wm = WindowManager.current;
				WindowShop shop = wm.CreateShopWindow();
				shop.Init(gameAction);
				wm.InsertWindowAsChild(shop);
			}
		}else if (gameAction == GameAction.mapStartProgressLocked){
			// Map actions do nothing when no MapController is present.
			MapController mc = MapController.current;
			if (mc != null){
				mc.ShowMapProgressLocked();
			}
		}else if (gameAction == GameAction.mapUnlock){
			MapController mc = MapController.current;
			if (mc != null){
				mc.LockMapInput(false);
			}
		}else if (gameAction == GameAction.processNextTutorialStep){
			TutorialManager.HandleTutorial ("followUp");
		}else if (gameAction == GameAction.openChangeNameWindow){
			WindowManager wm = WindowManager.current;
			// Prefills the current display name, or empty if there is none. Confirm calls
			// CallbackNickChanged on the manager by method name with the typed text.
			WindowInputText inputWindow = wm.CreateInputTextWindow();
			inputWindow.SetContent("Change Nickname",string.Empty);
			inputWindow.textInput.emptyDisplayText = SWHelper.GetLocalizedString("Nickname");
			inputWindow.textInput.emptyDisplayLabel.text = inputWindow.textInput.emptyDisplayText;
			inputWindow.textInput.Text = string.IsNullOrEmpty(SWUserData.shared.DisplayName) ? string.Empty : SWUserData.shared.DisplayName;
			inputWindow.SetConfirmCallback(wm.gameObject,"CallbackNickChanged");
			wm.InsertWindowAsChild(inputWindow);
		}else if (gameAction == GameAction.openEnterReferralCodeWindow){
			WindowManager wm = WindowManager.current;
			WindowInputText inputWindow = wm.CreateInputTextWindow();
			inputWindow.SetContent("Enter Referral Code","Enter your friend's referral code here!");
			inputWindow.textInput.emptyDisplayText = SWHelper.GetLocalizedString("Referral Code");
			inputWindow.textInput.emptyDisplayLabel.text = inputWindow.textInput.emptyDisplayText;
			inputWindow.textInput.Text = string.Empty;
			inputWindow.SetConfirmCallback(wm.gameObject,"CallbackReferralCodeEntered");
			wm.InsertWindowAsChild(inputWindow);
		}else if (gameAction == GameAction.openInviteFriendByReferral){
				WindowManager wm = WindowManager.current;
				WindowInputText inputWindow = wm.CreateInputTextWindow();
				inputWindow.SetContent("friend request","Enter the receiver's referral code here");
				inputWindow.textInput.emptyDisplayText = SWHelper.GetLocalizedString("Referral Code");
				inputWindow.textInput.emptyDisplayLabel.text = inputWindow.textInput.emptyDisplayText;
				inputWindow.textInput.Text = string.Empty;
				inputWindow.SetConfirmCallback(wm.gameObject,"CallbackFriendInviteByReferral");
				wm.InsertWindowAsChild(inputWindow);
			}else if (gameAction == GameAction.openLeaderboardsWindow){
				// data.leaderboards must be an ArrayList; without data or that entry, only an
				// error is logged.
				if (data != null){
					ArrayList listLeaderboardsToShow =  (ArrayList)data["leaderboards"];
					if (listLeaderboardsToShow != null){
						WindowManager wm = WindowManager.current;
						WindowLeaderboards leaderboardsWindow = wm.CreateLeaderboardsWindow();
						leaderboardsWindow.InitWithLeaderboards(listLeaderboardsToShow);
						wm.InsertWindowAsChild(leaderboardsWindow);
					}else{
						Debug.LogError("'leaderboards' entry is missing!!");
					}
				}else{
					Debug.LogError("action data is missing! there must be action data for leaderboards to show!");
				}
			}else if (gameAction == GameAction.logEvent){
				// Blocking event send. The data and action are saved for retry, data.data is
				// wrapped under a "data" key (or null is sent when absent), and the indicator
				// runs. If HandleErrorWindow reports an error, its retry button calls
				// CallbackRetryProcessingGameAction. On success the tutorial hook name is
				// "CallbackLogEvent" plus the event name, for example "CallbackLogEventEVT_FOO".
				// data must not be null.
				GameSparksController gsc = GameSparksController.current;
				
				if (data.ContainsKey("event")){
					string eventName = SWHelper.SafeStringCast(data["event"]);
					WindowManager wm = WindowManager.current;
					wm.tempData = data;
					wm.tempGameAction = GameAction.logEvent;
					
					wm.ShowProgressIndicator();
					
					Hashtable requestDataCopy = null;
					Hashtable gameSparksData = (Hashtable)data["data"];
					if (gameSparksData != null){
						Hashtable dicData = new Hashtable();
						dicData["data"] = gameSparksData;
						requestDataCopy = dicData;
					}
					
					gsc.StartEventTimer(eventName);
					gsc.SendAsyncEventRequest(eventName, requestDataCopy, response => {
						gsc.StopTimer();
						Hashtable htResult = GameSparksController.DictionaryToHashtable(response);
						gsc.HandleCommonResponse(htResult);
						if (!wm.HandleErrorWindow(htResult,wm.gameObject,"CallbackRetryProcessingGameAction",null)){
							return;
						}
		
						wm.HideProgressIndicator();
						SWUserData.shared.UpdateAccountData(htResult);
						wm.HandleSWMessagesWindow(htResult);
						
						TutorialManager.HandleTutorial("CallbackLogEvent"+eventName);
					}, false);
				}else{
					Debug.LogError("Data doesn't contain 'event'!");
				}
			}else if (gameAction == GameAction.logEventAsync){
				GameSparksController gsc = GameSparksController.current;
				
				if (data.ContainsKey("event")){
					string eventName = SWHelper.SafeStringCast(data["event"]);
					WindowManager wm = WindowManager.current;
					
					Hashtable gameSparksData = null;
					Hashtable gameSparksData2 =  (Hashtable)data["data"];
					if (gameSparksData2 != null){
						Hashtable dicData = new Hashtable();
						dicData["data"] = gameSparksData2;
						gameSparksData = dicData;
					}

					gsc.SendAsyncEventRequest(eventName, gameSparksData, response => {
						Hashtable htResult = GameSparksController.DictionaryToHashtable(response);

						SWUserData.shared.UpdateAccountData(htResult);
						wm.HandleSWMessagesWindow(htResult);
						
						gsc.HandleCommonResponse(htResult);
						
						TutorialManager.HandleTutorial("CallbackLogEvent"+eventName);
					}, false);
				}else{
					Debug.LogError("Data doesn't contain 'event'!");
				}
			}else if (gameAction == GameAction.finishTutorialId){
				GameSparksController gsc = GameSparksController.current;
				const string GS_EVENT_NAME = "EVT_TUTMANAGERCALLBACK";
				WindowManager wm = WindowManager.current;
				
				Hashtable gameSparksData = null;

				Hashtable htData2 = data;
				// Adds "action" to the caller's own table; Hashtable.Add throws if that table
				// already has an "action" key, for example when it is reused. data must not be
				// null.
				htData2.Add("action","finishTutorialId");
				
				string tutId = SWHelper.SafeStringCast(data["id"]);
				
				Hashtable gameSparksData2 =  htData2;
				if (gameSparksData2 != null){
					Hashtable dicData = new Hashtable();
					dicData["data"] = gameSparksData2;
					gameSparksData = dicData;
				}
				
				gsc.SendAsyncEventRequest(GS_EVENT_NAME, gameSparksData, response => {
					Hashtable htResult = GameSparksController.DictionaryToHashtable(response);
					
					SWUserData.shared.UpdateAccountData(htResult);
					wm.HandleSWMessagesWindow(htResult);
					
					
					gsc.HandleCommonResponse(htResult);
					
					TutorialManager.HandleTutorial("CallbackLogEvent"+GS_EVENT_NAME);
				}, false);
				
				// The tutorial id is marked finished locally right after sending, without waiting
				// for the response.
				SWUserData.shared.AddTutorialFinishedId(tutId);
			}else if (gameAction == GameAction.lockWindowRewardWhileAnimation){
				// Affects whichever active WindowReward FindObjectOfType returns, if any.
				WindowReward rewardWindow = GameObject.FindObjectOfType<WindowReward>();
				if (rewardWindow != null){
					rewardWindow.LockWindowTillChestAnimationIsFinished();
				}
			}else if (gameAction == GameAction.openSelectOwnCountryWindow){
				WindowManager wm = WindowManager.current;
				WindowCountrySelector countrySelector = wm.CreateCountrySelectorWindow();
				countrySelector.SetOnWindowClosedWithConfirmDelegate(delegate(string countryCode) {
					// "UNKNOWN" or the current country sends nothing. Otherwise EVT_SETCOUNTRY is
					// sent and the local code is taken from scriptData.country in the reply. The
					// indicator is hidden before the error check here.
					if (!countryCode.Equals("UNKNOWN") && !SWUserData.shared.CountryCode.Equals(countryCode)){
						wm.ShowProgressIndicator();
						
						GameSparksController gsc = GameSparksController.current;
						Dictionary<string,object> requestData = new Dictionary<string, object>();
						requestData["countryCode"] = countryCode;
						gsc.SendAsyncEventRequest("EVT_SETCOUNTRY", requestData, response => {
							Hashtable htResult = GameSparksController.DictionaryToHashtable(response);
							wm.HideProgressIndicator();
							if (!wm.HandleErrorWindow(htResult)){
								return;
							}
							
							Hashtable htScriptData = (Hashtable)htResult["scriptData"];
							if (htScriptData != null && htScriptData.ContainsKey("country")){
								SWUserData.shared.CountryCode = SWHelper.SafeStringCast(htScriptData["country"]);

								SWGM.shared.RaiseEvent_UpdateOwnCountryFlag();
							}
						}, false);
					}

					Debug.Log("CountryCode:" + countryCode);
				});
				wm.InsertWindowAsChild(countrySelector);
		}
	}

	/// <summary>
	/// Replays the last logEvent with its saved data; any later logEvent overwrites what is
	/// replayed.
	/// </summary>
	private void CallbackRetryProcessingGameAction(){
		ProcessGameAction(tempGameAction,tempData);
	}

	/// <summary>
	/// Sends the new name. On error it registers itself, with the same name, as the retry target.
	/// On success it sets DisplayName locally, reloads the social leaderboard when ssc exists,
	/// applies account data and messages, and fires the changeNameWindowCallback tutorial hook.
	/// </summary>
	private void CallbackNickChanged(string newNick){
		Hashtable gameSparksData = new Hashtable();
		gameSparksData.Add("name",newNick);
		
		ShowProgressIndicator();
		
		GameSparksController gsc = GameSparksController.current;
		gsc.StartEventTimer("EVT_CHANGEDISPLAYNAME");
		gsc.SendAsyncEventRequest("EVT_CHANGEDISPLAYNAME", gameSparksData, response => {
			gsc.StopTimer();
			Hashtable htResult = GameSparksController.DictionaryToHashtable(response);
			gsc.HandleCommonResponse(htResult);
			if (!HandleErrorWindow(htResult,this.gameObject,"CallbackNickChanged",newNick)){
				return;
			}
			
			HideProgressIndicator();
			
			SWUserData.shared.DisplayName = newNick;
			
			if (SWGM.shared.ssc != null){
				SWGM.shared.ssc.ReloadSocialLeaderboard();
			}
			
			SWUserData.shared.UpdateAccountData(htResult);
			HandleSWMessagesWindow(htResult);
			
			TutorialManager.HandleTutorial("changeNameWindowCallback");
		}, false);
	}

	private void CallbackReferralCodeEntered(string referralCode){
		// Empty input closes silently without a request.
		if (string.IsNullOrEmpty(referralCode)){
			return;
		}
		
		Hashtable gameSparksData = new Hashtable();
		gameSparksData.Add("referralCode",referralCode);
		
		ShowProgressIndicator();
		
		GameSparksController gsc = GameSparksController.current;
		gsc.StartEventTimer("EVT_ENTERREFERRALCODE");
		gsc.SendAsyncEventRequest("EVT_ENTERREFERRALCODE", gameSparksData, response => {
			gsc.StopTimer();
			Hashtable htResult = GameSparksController.DictionaryToHashtable(response);
			gsc.HandleCommonResponse(htResult);
			if (!HandleErrorWindow(htResult,this.gameObject,"CallbackReferralCodeEntered",referralCode)){
				return;
			}
			
			HideProgressIndicator();
			
			Hashtable htScriptData = (Hashtable)htResult["scriptData"];
			// scriptData is expected in every successful reply; only result "OK" marks the code as
			// submitted, hides the enter-code button and advances the tutorial.
			string result = SWHelper.SafeStringCast(htScriptData["result"]);
			
			if (result != null && result.Equals("OK")){
				SWUserData.shared.hasSubmittedFriendsReferralCode = true;
				WindowInviteFriends windowInviteFriends = FindObjectOfType<WindowInviteFriends>();
				if (windowInviteFriends != null){
					windowInviteFriends.ShowEnterReferralCodeButton(false);
				}
				
				TutorialManager.HandleTutorial("referralCodeSubmitted");
			}
			
			SWUserData.shared.UpdateAccountData(htResult);
			HandleSWMessagesWindow(htResult);
		}, false);
	}

	private void CallbackFriendInviteByReferral(string referralCode){
		if (string.IsNullOrEmpty(referralCode)){
			return;
		}
		
		// A code that already belongs to a known friend shows an alert naming them and sends no
		// request.
		Hashtable htFriendData = SWUserData.shared.GetGameFriendDataByReferralCode(referralCode);
		
		if (htFriendData != null){
			WindowAlert confirmWindow = this.CreateAlertWindow();
			confirmWindow.SetContent("friend request",string.Empty);
			
			
			// The #name# placeholder is replaced with the friend's displayName.
			confirmWindow.textDescription.text = SWHelper.GetLocalizedPlaceholderExchangedString("you're already friends with #name#", new Hashtable(){{"#name#",SWHelper.SafeStringCast(htFriendData["displayName"])}});
			
			this.InsertWindowAsChild(confirmWindow);
			return;
		}
		
		Hashtable gameSparksData = new Hashtable();
		gameSparksData.Add("referralCode",referralCode);
		
		GameSparksController gsc = GameSparksController.current;
		
		ShowProgressIndicator();
		
		gsc.StartEventTimer("EVT_SENDFRIENDREQUEST");
		gsc.SendAsyncEventRequest("EVT_SENDFRIENDREQUEST", gameSparksData, response => {
			gsc.StopTimer();
			Hashtable htResult = GameSparksController.DictionaryToHashtable(response);
			gsc.HandleCommonResponse(htResult);
			if (!HandleErrorWindow(htResult,this.gameObject,"CallbackFriendInviteByReferral",referralCode)){
				return;
			}
			
			HideProgressIndicator();
			
			SWUserData.shared.UpdateAccountData(htResult);
			HandleSWMessagesWindow(htResult);
			
		}, false);
	}
	
	/// <summary>
	/// Sends EVT_GAMEACTIONCALLBACK with "action":"summonPet" added to the caller's table, which
	/// therefore must not already hold "action". If the reply's scriptData has a summon card code,
	/// a summon window is queued at the end, before the reply's message windows are handled.
	/// </summary>
	private void GamesparksAction_summonFreePet(Hashtable srcData){
		Hashtable tempHtData = srcData != null ? srcData : new Hashtable();
		tempHtData.Add("action","summonPet");
		
		Hashtable gameSparksData = new Hashtable();
		gameSparksData.Add("data",tempHtData);
		
		WindowManager wm = WindowManager.current;
		wm.ShowProgressIndicator();
		
		GameSparksController gsc = GameSparksController.current;
		gsc.StartEventTimer("EVT_GAMEACTIONCALLBACK");
		gsc.SendAsyncEventRequest("EVT_GAMEACTIONCALLBACK", gameSparksData, response => {
			gsc.StopTimer();
			Hashtable htResult = GameSparksController.DictionaryToHashtable(response);
			gsc.HandleCommonResponse(htResult);
			if (!wm.HandleErrorWindow(htResult)){
				return;
			}
			
			wm.HideProgressIndicator();
			
			SWUserData.shared.UpdateAccountData(htResult);
			
			Hashtable htScriptData = (Hashtable)htResult["scriptData"];
			if (htScriptData != null && htScriptData.ContainsKey("summon")){
				string summonedCardShortCode = (string)htScriptData["summon"];
				WindowSummon summonWindow = wm.CreateSummonWindow();
				
				summonWindow.Init(summonedCardShortCode);
				// Queued at the end so the summon window appears only after the windows in front
				// of it have closed.
				wm.InsertWindowAtTheEnd(summonWindow);
			}
			
			wm.HandleSWMessagesWindow(htResult);
			
		}, false);
	}

	//#########################HELPER#############################
	public void SetWindowImage(WindowConfirm window,WindowConfirmImageType imageType){
		// Adds a sprite made from an ImageResourceManager texture under the window's image
		// placeholder and lays the description out beside it. Pirate and unknown types change
		// nothing.
		switch (imageType){
		case WindowConfirmImageType.ConnectionLost:
			window.SetDescriptionAnchor("upperLeft");
			window.textDescription.wordWrapWidth = 130;
			window.textDescription.scale = new Vector3(0.2f,0.2f,1f);
			window.textDescription.LineSpacing = 0f;
			window.textDescription.Spacing = 0f;
			
			GameObject objConnLost = SWHelper.GetSpriteObjectFromTexture(imgResourceManager.imgConnectionInterrupted);
			objConnLost.GetComponent<tk2dSprite>().scale = new Vector3(1.4f,1.4f,1f);
			objConnLost.transform.parent = window.goImagePlaceholder.transform;
			// The sprite takes the placeholder's layer so the window's camera renders it along
			// with the window.
			objConnLost.layer = window.goImagePlaceholder.layer;
			objConnLost.transform.localScale = Vector3.one;
			objConnLost.transform.localPosition = new Vector3(-1.31f,5.1f,-0.01f);
			break;
		case WindowConfirmImageType.NoFunds:
			window.SetDescriptionAnchor("upperLeft");
			window.textDescription.wordWrapWidth = 130;
			
			GameObject objNoFunds = SWHelper.GetSpriteObjectFromTexture(imgResourceManager.imgPirateInGold);
			objNoFunds.GetComponent<tk2dSprite>().scale = new Vector3(0.6f,0.6f,1f);
			objNoFunds.transform.parent = window.goImagePlaceholder.transform;
			objNoFunds.layer = window.goImagePlaceholder.layer;
			objNoFunds.transform.localScale = Vector3.one;
			objNoFunds.transform.localPosition = new Vector3(1.71f,4.24f,-0.01f);
			break;
		case WindowConfirmImageType.Pirate:
			//nothing
			break;
			
		default:
			break;
		}
	}

	/// <summary>
	/// Tears the stack down at once: the appearance-controller list is cleared without sending
	/// OnWindowDisappears, the active count is set to 0, and every window in the nextWindow chain
	/// from the front is destroyed. Then input is unlocked.
	/// </summary>
	public void ForceCloseAllWindows(){
		if (_hiddenWindowAppearanceControllers != null){
			_hiddenWindowAppearanceControllers.Clear();
		}
		Window.countWindowsActive = 0;
		while (_curWindow != null){
			// The next link is read before DestroyImmediate, because the window object is gone
			// right after that call.
			Window nextWindow = _curWindow.nextWindow;
			DestroyImmediate(_curWindow.gameObject);
			_curWindow = nextWindow;
		}
		UnlockView();
	}

	/// <summary>
	/// Checks coin cost, then skull cost, against the player's totals; a cost of 0 is skipped. The
	/// first shortfall shows its alert (unless showWindows is false) and returns false. Example:
	/// 500 coins against 300 owned gives the coins alert. An unknown shortCode returns false with
	/// no alert.
	/// </summary>
	public static bool CheckIfFundsAreSufficientForPurchaseOfVirtualGood(string shortCode, bool showWindows = true){
		Hashtable htItemData = SWVStoreData.shared.GetVirtualItemData(shortCode);
		if (htItemData != null){
			int currency1Cost = SWHelper.SafeIntCast(htItemData["currency1Cost"]);
			int currency2Cost = SWHelper.SafeIntCast(htItemData["currency2Cost"]);
			if (currency1Cost != 0 && currency1Cost > SWUserData.shared.Coins){
				if (showWindows){
					current.ShowAlertWindow(AlertWindowType.insufficientCurrency1);
				}
				return false;
			}
			if (currency2Cost != 0 && currency2Cost > SWUserData.shared.Skulls){
				if (showWindows){
					current.ShowAlertWindow(AlertWindowType.insufficientCurrency2);
				}
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// True in MainScene, while the map is visible, or while the ssc splash screen is active.
	/// SetBackground then dims for every window instead of notifying the appearance controllers.
	/// </summary>
	public static bool IsOnlyBlackBackgroundOnFirstWindow {
		get {
			if (SWGM.shared.gameScene == GameScene.MainScene){
				return true;
			}
			if (MapController.MapIsVisible){
				return true;
			}
			if (SWGM.shared.ssc != null && SWGM.shared.ssc.splashScreen.activeSelf){
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Gift code input is limited to 48 characters. Confirm calls
	/// SpecialWindowCallback_EnteredGiftCode on the manager by method name.
	/// </summary>
	public static void OpenWindow_EnterGiftCode(){
		WindowManager wm = WindowManager.current;
		WindowInputText inputWindow = wm.CreateInputTextWindow();
		inputWindow.SetContent("Enter Gift Code","Enter Gift Code Description");
		inputWindow.textInput.emptyDisplayText = SWHelper.GetLocalizedString("Gift Code");
		inputWindow.textInput.emptyDisplayLabel.text = inputWindow.textInput.emptyDisplayText;
		inputWindow.textInput.maxCharacterLength = 48;
		inputWindow.textInput.Text = string.Empty;
		inputWindow.SetConfirmCallback(wm.gameObject,"SpecialWindowCallback_EnteredGiftCode");
		wm.InsertWindowAsChild(inputWindow);
	}

	/// <summary>
	/// Sends the code together with SystemInfo.deviceUniqueIdentifier. HandleErrorWindow is given
	/// no retry target, so failures offer no retry.
	/// </summary>
	private void SpecialWindowCallback_EnteredGiftCode(string code){
		Debug.Log("Device Id:" + SystemInfo.deviceUniqueIdentifier);
		Hashtable gameSparksData = new Hashtable();
		gameSparksData.Add("deviceId",SystemInfo.deviceUniqueIdentifier);
		gameSparksData.Add("giftcode",code);
		
		GameSparksController gsc = GameSparksController.current;
		WindowManager wm = WindowManager.current;
		wm.ShowProgressIndicator();
		
		gsc.StartEventTimer("EVT_ENTERGIFTCODE");
		gsc.SendAsyncEventRequest("EVT_ENTERGIFTCODE", gameSparksData, response => {
			gsc.StopTimer();
			Hashtable htResult = GameSparksController.DictionaryToHashtable(response);
			gsc.HandleCommonResponse(htResult);
			if (!wm.HandleErrorWindow(htResult)){
				return;
			}
			
			wm.HideProgressIndicator();
			SWUserData.shared.UpdateAccountData(htResult);
			wm.HandleSWMessagesWindow(htResult);
		}, false);
	}

	public bool ProgressIndicatorIsShowing(){
		// An unassigned indicator counts as not showing.
		return goCustomProgressIndicator != null ? goCustomProgressIndicator.activeSelf : false;
	}

	public void ShowProgressIndicator(){
		if (goCustomProgressIndicator != null){
			goCustomProgressIndicator.SetActive(true);
		}
	}

	public void HideProgressIndicator(){
		if (goCustomProgressIndicator != null){
			goCustomProgressIndicator.SetActive(false);
		}
	}

	/// <summary>
	/// Picks the layout SetWindowImage applies to a confirm window.
	/// </summary>
	public enum WindowConfirmImageType {
		ConnectionLost = 0,
		NoFunds = 1,
		Pirate = 2,
	}
}
