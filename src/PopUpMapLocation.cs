/*
 * Fills a map-location popup from a location Hashtable and sends the claim request for it.
 * Init(Hashtable, MapLocationElement) sets the headline, description and claim-frequency text. It
 * then shows either a countdown, the claim button, a row of cloned reward elements, or one special
 * action (summoning a pet or activating a buff). For locations that are not enabled it shows the
 * distance instead. Init keeps references to the location table and its action table, and the
 * claim handler later reads "id" and "name" from them, so Init must run before the claim button is
 * pressed. The server response can hide the button, restart the shared claim timer, open a summon
 * window and update the map element and account data.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class PopUpMapLocation : PopUp {
	public tk2dTextMesh textHeadline;
	public GameObject goTimer;
	public tk2dTextMesh textTimer;
	public tk2dTextMesh textDescription;
	public RewardElementController baseReward;

	public GameObject goSpecialActions;
	public GameObject goSASummonNormalPet;
	public GameObject goSASummonPremiumPet;

    public GameObject goBuff;
	public tk2dUIItem buttonClaim;

	public GameObject goDistance;
	public tk2dTextMesh textDistance;
	public tk2dTextMesh valueDistance;
	public tk2dTextMesh textInterval;

    public tk2dSprite spriteBuff;
    public tk2dTextMesh textBuffTitle;
    public tk2dTextMesh textBuffDescription;
    public GameObject goBuffTimer;
    public tk2dTextMesh textBuffTimer;

	/// <summary>
	/// timerBuff counts down a buff that is already active. timerClaim counts down to the next
	/// claim; SetTimer creates it lazily and ClaimTimerFinished sets it back to null.
	/// </summary>
	private SWTimer timerBuff;
	private SWTimer timerClaim;

	/// <summary>
	/// The same object as the location's "action" entry, not a copy. Edits to "claimable" and
	/// "tRemClaim" in the claim handler therefore also change the caller's location data.
	/// </summary>
	private Hashtable _htAction;
	private Hashtable _htLocation;

	private MapLocationElement mapLocationElement;

	void Start () {
	}

	public override void Init() {
		base.Init();
	}

	/// <summary>
	/// Everything depends on the "name" key. Without it no field is touched and the popup keeps its
	/// prefab state. "description" is read without a key check.
	/// </summary>
	public void Init(Hashtable locationData, MapLocationElement mle) {
		base.Init();
		mapLocationElement = mle;
		_htLocation = locationData;

		if(locationData.ContainsKey("name")) {
			textHeadline.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(locationData[("name")]));

			textDescription.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(locationData["description"]));
			textInterval.text = "";
			
			bool claimable = false;
			bool enabled = false;

			if(locationData.ContainsKey("enabled")) {
				// The direct (bool) cast throws if "enabled" holds anything other than a boxed
				// bool.
				if((bool)locationData["enabled"]) {
					enabled = true;
				}
			}
		
			if(locationData.ContainsKey("action")) {
				Hashtable actionData = (Hashtable)locationData["action"];
				_htAction = actionData;
				string actionType = SWHelper.SafeStringCast(actionData["type"]);

				if(actionType.Equals("claimInterval")) {
					float interval = SWHelper.SafeFloatCast(actionData["interval"]);
					if(interval > 0) {
						// The interval is scaled by 0.001 before formatting, so 86400000 becomes
						// 86400 seconds, shown as one day.
						textInterval.text = SWHelper.GetLocalizedPlaceholderExchangedString("Every #time#", new Hashtable{{"#time#", SWHelper.timeRepresentationOfTimeInSeconds(interval * 0.001f, SWTimerRepresentation.ddDhhHmmM)}});
					}
				}
				else if(actionType.Equals("claimOnce")) {
					textInterval.text = SWHelper.GetLocalizedString("Once");
				}

				// Only enabled locations can become claimable; for disabled ones claimable stays
				// false, so the button at the end stays hidden.
				if(enabled) { 
					goDistance.SetActive(false);
						
					// "claimable" takes precedence over "tRemClaim": when both are present, no
					// countdown is shown.
					if(actionData.ContainsKey("claimable") && (bool)actionData["claimable"]) {
						claimable = true;
						goTimer.SetActive(false);
					}
					else {
						if(actionData.ContainsKey("tRemClaim")) {
							goTimer.SetActive(true);
							SetTimer(SWHelper.SafeIntCast(actionData["tRemClaim"]));
						}
						else {
							goTimer.SetActive(false);		
						}
					}
				}
				else {
					goTimer.SetActive(false);
				}

				// A "reward" entry wins over a nested "action", so the popup shows rewards or a
				// special action, never both.
				if(actionData.ContainsKey("reward")) {
					goSpecialActions.SetActive(false);
					baseReward.gameObject.SetActive(true);
					Hashtable rewardData = (Hashtable)actionData["reward"];

					//offset based on size
					Vector3 offset = new Vector3(2.7f, 0f, 0f);
					int count = rewardData.Count;

					// Clones are 2.7 apart, and the start is shifted left by half the extra width.
					// For 3 rewards xOffset is -2.7, so the clones sit at -2.7, 0 and +2.7 around
					// the template. For 1 reward, or for 5 or more, the shift is 0.
					float xOffset = count == 2 ? -offset.x * 0.5f : count == 3 ? -offset.x * 1f : count == 4 ? -offset.x * 1.5f : 0;

					

					
					Vector3 origPos = baseReward.transform.localPosition + new Vector3(xOffset, 0f, 0f);
					// One clone per reward key under the template's parent. The template itself is
					// only a pattern and is hidden again at the end of Init.
					foreach(string key in rewardData.Keys) {
						RewardElementController rec = (RewardElementController)Instantiate(baseReward);
						rec.transform.parent = baseReward.transform.parent;
						rec.transform.localScale = Vector3.one;
						rec.transform.localPosition = origPos;
						// SetReward reads rewardData[key] for the amount, so the whole table is
						// passed along with the key.
						rec.SetReward(key, rewardData);
						origPos = origPos + offset;
					}

					// Only the label is set here; the button's visibility is decided by claimable
					// at the end of Init.
					buttonClaim.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Claim");
				}
				else if(actionData.ContainsKey("action")) {
					goSpecialActions.SetActive(true);
					Hashtable specialActionData = (Hashtable)actionData["action"];
					string saType = SWHelper.SafeStringCast(specialActionData["type"]);

					if(saType != null) {
						if(saType.Equals("summonPet")) {
							
							goBuff.SetActive(false);
							
							int tokenType = SWHelper.SafeIntCast(specialActionData["tokenType"]);
							// A token type of 0 shows the normal summon graphic; every other value
							// shows the premium one.
							if(tokenType == 0) {
								goSASummonNormalPet.SetActive(true);
								goSASummonPremiumPet.SetActive(false);
							}
							else {
								goSASummonNormalPet.SetActive(false);
								goSASummonPremiumPet.SetActive(true);
							}

							buttonClaim.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Summon!");
							SWHelper.AdjustHorizontalTextSize(buttonClaim.GetComponentInChildren<tk2dTextMesh>(), 3.4f, false);
						}
						else if(saType.Equals("activateBuff")) {
							goSASummonNormalPet.SetActive(false);
							goSASummonPremiumPet.SetActive(false);

							goBuff.SetActive(true);

							// Buff data is looked up only when "buffShortCode" exists. Otherwise
							// the error is logged and the buff panel stays visible with its prefab
							// content.
							Hashtable buffData = specialActionData.ContainsKey("buffShortCode") ? SWVStoreData.shared.GetBuffData(SWHelper.SafeStringCast(specialActionData["buffShortCode"])) : null;
							if(buffData != null) {
                                var buffShortCode = SWHelper.SafeStringCast(specialActionData["buffShortCode"]);
                                var icon = SWHelper.SafeStringCast(buffData["icon"]);
                                var buffName = SWHelper.SafeStringCast(buffData["name"]);

								textBuffTitle.text = buffName != null ? SWHelper.GetLocalizedString(icon) : "null";
								textBuffDescription.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(buffData["desc"]));
								spriteBuff.SetSprite(icon);
								buttonClaim.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Activate");
								
								
								int remainingTime = SWUserData.shared.GetActiveBuffRemainingTime(buffShortCode);
								// A positive remaining time means the buff is already running, so
								// a fresh SWTimer shows its countdown. Otherwise the buff timer is
								// hidden.
								if(remainingTime > 0) {
									goBuffTimer.SetActive(true);
									timerBuff = new SWTimer();
									timerBuff.GOTimerDisplay = goBuffTimer;
									timerBuff.textCounter = textBuffTimer;
									timerBuff.SetTimer(remainingTime, SWTimerRepresentation.hhhmmss);	
								}
								else {
									goBuffTimer.SetActive(false);
								}
							}
							else {
								Debug.LogError("Buff Data is null!");
							}
						}
					}
				}
				else {
					goSpecialActions.SetActive(false);
					goTimer.SetActive(false);
				}
			}
			else {
				goTimer.SetActive(false);
				goSpecialActions.SetActive(false);
			}
			
			// The distance row reads mapLocationElement.locationDistance, so mle must not be null
			// for disabled locations.
			if(enabled) {
				goDistance.SetActive(false);
			}
			else {
				goDistance.SetActive(true);
				textDistance.text = SWHelper.GetLocalizedString("location distance");
				valueDistance.text = SWHelper.GetKilometersFormatWithUnit(mapLocationElement.locationDistance);
			}
		
			// Hides the template after any clones were made from it; the clones stay visible.
			baseReward.gameObject.SetActive(false);
			buttonClaim.gameObject.SetActive(claimable);
		}
	}

	/// <summary>
	/// Only the first call creates the timer and registers its finish callback. Later calls reuse
	/// it and restart it with the new remaining time.
	/// </summary>
	private void SetTimer(int remainingTimeInterval) {
		if(timerClaim == null) {
			timerClaim = new SWTimer();
			timerClaim.GOTimerDisplay = goTimer;
			timerClaim.textCounter = textTimer;
			// The callback is found by method name on this GameObject, so renaming
			// ClaimTimerFinished breaks it.
			timerClaim.SetCallbackReceiverTimerFinished(gameObject, "ClaimTimerFinished", null);
		}
		timerClaim.SetTimer(remainingTimeInterval, SWTimerRepresentation.ddDhhHmmM_short);
	}

	/// <summary>
	/// Shows the claim button once the countdown ends. Clearing timerClaim makes the next SetTimer
	/// build a new timer with its callback.
	/// </summary>
	private void ClaimTimerFinished() {
		goTimer.SetActive(false);
		buttonClaim.gameObject.SetActive(true);
		timerClaim = null;
	}

	private void OnButtonClaimPressed() {
		// Disabling the tk2dUIItem blocks repeated presses while the request is pending.
		buttonClaim.enabled = false;

		Hashtable htArgs = new Hashtable();
		// Reads the stored action and location tables, so Init with an "action" entry must have
		// run.
		htArgs.Add("id", _htAction["id"]);
		htArgs.Add("locationName", _htLocation["name"]);
		
		Hashtable ht = new Hashtable();
		ht.Add("data", htArgs);

		WindowManager wm = WindowManager.current;
		GameSparksController gsc = GameSparksController.current;
		
		wm.ShowProgressIndicator();
		gsc.StartEventTimer("EVT_PROCMAPACTION");
		
		gsc.SendAsyncEventRequest("EVT_PROCMAPACTION", ht, delegate(IDictionary<string,object> obj) {
			gsc.StopTimer();

			Hashtable responseHashtable = GameSparksController.DictionaryToHashtable(obj);

			//common response handling (events, currency, buffs)
			gsc.HandleCommonResponse(responseHashtable);

			// When the error window handles the response, the callback stops here: the popup stays
			// open, but the tutorial is still told that the claim button was pressed.
			if(!wm.HandleErrorWindow(responseHashtable)) {
				TutorialManager.InterfaceButtonPressed("Map:PopUp:Claim");
				return;
			}

			wm.HideProgressIndicator();
			
			Hashtable htScriptData = (Hashtable)responseHashtable["scriptData"];
			if(htScriptData != null) {
				if(htScriptData.ContainsKey("hideButton")) {
					if((bool)htScriptData["hideButton"]) {
						buttonClaim.gameObject.SetActive(false);
					}
				}

				//remove the old claimable key, so we're sure, if non existing, that we can't press the button again!
				if(_htAction.ContainsKey("claimable")) {
					_htAction.Remove("claimable");
				}

				if(htScriptData.ContainsKey("tRemClaim")) {
					goTimer.SetActive(true);
					// Hashtable.Add throws on an existing key, so the old "tRemClaim" is removed
					// first.
					if(_htAction.ContainsKey("tRemClaim")) {
						_htAction.Remove("tRemClaim");
					}
					_htAction.Add("tRemClaim", htScriptData["tRemClaim"]);
					SetTimer(SWHelper.SafeIntCast(htScriptData["tRemClaim"]));
				}

				if(htScriptData.ContainsKey("summon")) {
					// A direct cast; a non-string "summon" value throws.
					string petShortCode = (string)htScriptData["summon"];
					
					WindowSummon wd = wm.CreateSummonWindow();
					wd.Init(petShortCode);
					wm.InsertWindowAsChild(wd, WindowPosition.UseWindowLocalPosition);
				}
			}

			//location element:
			mapLocationElement.OnActionProcessed(responseHashtable);

			//update account data:
			SWUserData.shared.UpdateAccountData(responseHashtable);
			
			wm.HandleSWMessagesWindow(responseHashtable);
	
			SWGM.shared.ssc.rvGeneralRightInterfaceController.UpdateMissionCounter();

			OnCloseCallback(true);

			TutorialManager.InterfaceButtonPressed("Map:PopUp:Claim");
		}, false);
	}
}
