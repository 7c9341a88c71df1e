/*
 * A level-up overview popup shows the current character card, the mount card and two pet slots,
 * and offers buttons to level up, open the livestock window or buy a second pet slot. Init fills
 * every view from SWUserData and SWVStoreData. It runs again whenever SWGM raises
 * On_UpdatePetViews while the window is enabled, and after a second-slot purchase. Level-up
 * buttons first compare the price with the local coin balance, then send a GameSparks event
 * through the gsc cached in Awake. The response writes back balance and level, refreshes the card,
 * raises update events, opens a WindowLevelUp and pops this window out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WindowLevelUpOverview : WindowPurchase {

	/// <summary>
	/// Cached in Awake and used by the two level-up requests; the second-slot purchase reads
	/// GameSparksController.current into a local of the same name instead.
	/// </summary>
	private GameSparksController gsc;

	public LiveStockCardController cardCharacter;
	public LiveStockCardController cardMount;

	public tk2dSlicedSprite pet1Background;
	public tk2dSprite pet1Portrait;
	public tk2dTextMesh pet1Name;

	public tk2dSlicedSprite pet2Background;
	public tk2dSprite pet2Portrait;
	public tk2dTextMesh pet2Name;

	/// <summary>
	/// Its collider is disabled once a second pet is shown, so the slot stops reacting to taps.
	/// </summary>
	public tk2dUIItem uiItemSecondPet;
	public GameObject goGetSecondPet;

	public tk2dTextMesh textGetSecondPet;
	public tk2dTextMesh textButtonMyPets;

	public tk2dUIItem buttonBuySecondPet;
	public tk2dTextMesh textButtonBuySecondPet;

	/// <summary>
	/// Its collider is enabled only while no mount is equipped.
	/// </summary>
	public tk2dUIItem uiItemMount;

	public override void ButtonOkPressed () {
		TutorialManager.InterfaceButtonPressed("Window:LevelUpOverview:Close");
		base.ButtonOkPressed();
	}

	public override void OnPopInFinished () {
		TutorialManager.HandleTutorial("windowOpenedLevelUpOverview");
		base.OnPopInFinished ();
	}

	public override void OnPopOutFinished () {
		TutorialManager.HandleTutorial("windowClosedLevelUpOverview");
		base.OnPopOutFinished ();
	}

	public override void OnEnable () {
		base.OnEnable ();
		// Subscribed here and removed in OnDisable, so the pet-view event refreshes only an
		// enabled window and repeated enables do not stack handlers.
		SWGM.On_UpdatePetViews += Init;
	}

	public override void OnDisable () {
		base.OnDisable ();
		SWGM.On_UpdatePetViews -= Init;
	}

	public override void Awake () {
		base.Awake ();
		gsc = GameSparksController.current;
	}

	public override void Start () {
		base.Start ();
		textHeadline.text = SWHelper.GetLocalizedString("LEVEL UP");
		textButtonMyPets.text = SWHelper.GetLocalizedString("My Pets");
	}

	/// <summary>
	/// Rebuilds all card and pet views from current user data, so it must reset everything that an
	/// earlier call may have hidden, recoloured or disabled.
	/// </summary>
	public void Init () {
		// Character
		string toCharacterShortCode = SWUserData.shared.GetCurrentCharacterShortCode();

		// With no current character the character card is left exactly as it was.
		if(toCharacterShortCode != null) {
			Hashtable characterData = SWVStoreData.shared.GetCharacterData(toCharacterShortCode);
			string characterName = (string) characterData["name"];
			if(characterName != null) {
				cardCharacter.textName.text = characterName;
				SWHelper.AdjustHorizontalTextSize(cardCharacter.textName, 4.2f, false, false);
			}
			cardCharacter.SetType(CardType.Character);
			cardCharacter.SetParentWindow(this);

			UpdateCharacterLevel();
		}

		// Mount

		string toMountShortCode = SWUserData.shared.GetCurrentMountShortCode();

		// The parent window is set in both branches so the card's buttons can call back here
		// whether or not a mount is owned.
		cardMount.SetParentWindow(this);

		cardMount.textButtonLevelUp.text = SWHelper.GetLocalizedString("change_something");
		if(toMountShortCode != null) {
			// Mount owned: the card-level tap area is switched off and the level, icon, name and
			// portrait views are turned back on.
			uiItemMount.GetComponent<Collider>().enabled = false;
			cardMount.iconCustom1.gameObject.SetActive(true);
			cardMount.textLevel.gameObject.SetActive(true);
			cardMount.textName.gameObject.SetActive(true);
			cardMount.spritePortrait.gameObject.SetActive(true);
			cardMount.spritePortraitBackground.color = Color.white;

			cardMount.SetType(CardType.Mount);

			Hashtable mountData = SWVStoreData.shared.GetMountData(toMountShortCode);
			string mountName = (string) mountData["name"];
			if(mountName != null) {
				cardMount.textName.text = mountName;
				SWHelper.AdjustHorizontalTextSize(cardMount.textName, 4.2f, false, false);
			}

			UpdateMountLevel();

		} else {
			// No mount: the card becomes a buy prompt, with its tap area enabled and level and
			// icon views hidden.
			uiItemMount.GetComponent<Collider>().enabled = true;
			cardMount.iconCustom1.gameObject.SetActive(false);
			cardMount.textLevel.gameObject.SetActive(false);
			cardMount.spritePortrait.gameObject.SetActive(true);

			// The preview uses MOUNT01's preview name with suffix "0", tinted to half-transparent
			// black so it reads as a silhouette of a mount not yet owned.
			Hashtable data = SWVStoreData.shared.GetMountData("MOUNT01");
			string portrait = (string) data["prvname"] + "0";
			cardMount.spritePortrait.SetSprite(ResourceHolder.sharedHolder.scdMountPreview, portrait);

			cardMount.spritePortrait.color = new Color(0, 0, 0, 0.5f);

			cardMount.textButtonPurchase.text = SWHelper.GetLocalizedString("My Mounts");
			cardMount.textName.text = SWHelper.GetLocalizedString("sb_buyMount");
			cardMount.textName.transform.localPosition = new Vector3(0.0f, 2.5f, cardMount.textName.transform.localPosition.z);
		}

		// Pet 1
		bool pet2Found = false;
		// The flying pet, if any, takes slot 1 and the running pet moves to slot 2. For example,
		// flying A and running B give pet1=A, pet2=B. With no flying pet and running B the result
		// is pet1=B, pet2=null, and with neither pet slot 1 is hidden.
		string pet1shortcode = SWUserData.shared.GetCurrentFlyingPetShortCode();
		string pet2shortcode = null;

		if(pet1shortcode == null) {
			pet1shortcode = SWUserData.shared.GetCurrentRunningPetShortCode();
		} else {
			pet2Found = true;
		}

		// All pet views are switched on first because a previous Init may have hidden them; the
		// branches below hide what is not needed.
		pet1Name.gameObject.SetActive(true);
		pet2Name.gameObject.SetActive(true);
		pet1Portrait.gameObject.SetActive(true);
		pet2Portrait.gameObject.SetActive(true);

		if(pet1shortcode != null) {
			Hashtable pet1Data = SWVStoreData.shared.GetPetData(pet1shortcode);
			int pet1Rarity = SWHelper.SafeIntCast(pet1Data["rarity"]);

			pet1Background.color = Color.white;
			pet1Background.SetSprite(SWGM.shared.GetPetBackgroundName(pet1Rarity));

			string pet1name = (string) pet1Data["name"];
			if(pet1name != null) {
				pet1Name.text = pet1name;
			}
			string pet1portrait = (string) pet1Data["prvname"];
			pet1Portrait.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, pet1portrait);


			// The running pet is read again for slot 2 only when slot 1 holds the flying pet;
			// otherwise it already sits in slot 1.
			if(pet2Found) {
				pet2shortcode = SWUserData.shared.GetCurrentRunningPetShortCode();
			}

			if(pet2shortcode != null) {
				Hashtable pet2Data = SWVStoreData.shared.GetPetData(pet2shortcode);
				int pet2Rarity = SWHelper.SafeIntCast(pet2Data["rarity"]);

				pet2Background.color = Color.white;
				pet2Background.SetSprite(SWGM.shared.GetPetBackgroundName(pet2Rarity));

				string pet2name = (string) pet2Data["name"];
				if(pet2name != null) {
					pet2Name.text = pet2name;
				}
				string pet2portrait = (string) pet2Data["prvname"];
				pet2Portrait.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, pet2portrait);
			} 
		} else {
			pet1Name.gameObject.SetActive(false);
			pet1Portrait.gameObject.SetActive(false);
		}


		// Slot owned: the buy button is hidden, and either a "select second pet" prompt replaces
		// the empty slot or the shown pet's tap area is disabled.
		if(SWUserData.shared.HasSecondPetSlot()) {
			buttonBuySecondPet.gameObject.SetActive(false);
			if(pet2shortcode == null) {
				pet2Name.gameObject.SetActive(false);
				pet2Portrait.gameObject.SetActive(false);

				goGetSecondPet.SetActive(true);
				textGetSecondPet.text = SWHelper.GetLocalizedString("select second pet");
			} else {
				goGetSecondPet.SetActive(false);
				uiItemSecondPet.GetComponent<Collider>().enabled = false;
			}
		} else {
			// Slot not owned: the slot is blacked out and the prompt shows the price and currency
			// symbol of the second-pet virtual item through the #value# and #currency#
			// placeholders.
			pet2Background.color = Color.black;
			pet2Name.gameObject.SetActive(false);
			pet2Portrait.gameObject.SetActive(false);

			goGetSecondPet.SetActive(true);

			string shortCode = SWGM.constants.scPropertySecondPet;

			buttonBuySecondPet.gameObject.SetActive(true);
			textButtonBuySecondPet.text = SWHelper.GetLocalizedString("additional Pet");
			textGetSecondPet.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_additional_pet", new Hashtable() {
				{"#value#", SWHelper.GetPriceForVirtualItem(shortCode)},
				{"#currency#", SWHelper.GetCurrencySymbolForVirtualItem(shortCode)},
			});
		}
	}

	/// <summary>
	/// Assumes a current character exists; Init checks this, and the level-up response only follows
	/// a request for the current character.
	/// </summary>
	void UpdateCharacterLevel () {
		string toCharacterShortCode = SWUserData.shared.GetCurrentCharacterShortCode();
		Hashtable data = SWVStoreData.shared.GetCharacterData(toCharacterShortCode);
		int level = SWUserData.shared.GetCharacterLevel(toCharacterShortCode);
		cardCharacter.SetLevel(level);

		string portrait = (string) data["prvname"];
		// Portrait suffix is level / 5 with integer division, capped at 3. Level 4 gives 0, level
		// 12 gives 2, and level 17 or higher gives 3.
		portrait += Mathf.Min(3, Mathf.FloorToInt(level / 5));
		cardCharacter.spritePortrait.SetSprite(ResourceHolder.sharedHolder.scdCharacterPreview, portrait);

		cardCharacter.textButtonLevelUp.text = SWHelper.GetLocalizedString("change_something");
		// Below level 20 the purchase button shows the level-up cost; from 20 on it shows "Max
		// Level Reached" and its collider is disabled.
		if(level < 20) {
			cardCharacter.iconCustom1.gameObject.SetActive(true);
			cardCharacter.buttonPurchase.GetComponent<Collider>().enabled = true;
			cardCharacter.textButtonPurchase.text = SWHelper.GetLevelUpCostFormat(level, toCharacterShortCode, true);
		} else {
			cardCharacter.iconCustom1.gameObject.SetActive(false);
			cardCharacter.textButtonPurchase.text = SWHelper.GetLocalizedString("Max Level Reached");
			cardCharacter.buttonPurchase.GetComponent<Collider>().enabled = false;
		}
	}

	/// <summary>
	/// Same layout rules as UpdateCharacterLevel, applied to the current mount.
	/// </summary>
	void UpdateMountLevel () {

		string toMountShortCode = SWUserData.shared.GetCurrentMountShortCode();
		Hashtable data = SWVStoreData.shared.GetMountData(toMountShortCode);
		int level = SWUserData.shared.GetMountLevel(toMountShortCode);

		string portrait = (string) data["prvname"];
		portrait += Mathf.Min(3, Mathf.FloorToInt(level / 5));
		cardMount.spritePortrait.SetSprite(ResourceHolder.sharedHolder.scdMountPreview, portrait);

		// The null check comes after the portrait update, so only the level and button text are
		// guarded here; Init calls this only when a mount short code exists.
		if(toMountShortCode == null) {
			return;
		}

		cardMount.SetLevel(level);

		cardMount.textButtonLevelUp.text = SWHelper.GetLocalizedString("change_something");
		if(level < 20) {
			cardMount.iconCustom1.gameObject.SetActive(true);
			cardMount.buttonPurchase.GetComponent<Collider>().enabled = true;
			cardMount.textButtonPurchase.text = SWHelper.GetLevelUpCostFormat(level, toMountShortCode, true);
		} else {
			cardMount.iconCustom1.gameObject.SetActive(false);
			cardMount.textButtonPurchase.text = SWHelper.GetLocalizedString("Max Level Reached");
			cardMount.buttonPurchase.GetComponent<Collider>().enabled = false;
		}
	}

	/// <summary>
	/// The new window's previous-window action is openLevelUpOverview, which lets its back button
	/// return to this overview. It is inserted at the end of the window list before this one pops
	/// out.
	/// </summary>
	public void CallbackOpenLiveStockWindow (CardType cType) {
		WindowLiveStock window = windowManager.CreateLiveStockWindow();
		window.gameActionOnPreviousWindowButton = GameAction.openLevelUpOverview;
		window.Init(cType, true);
		windowManager.InsertWindowAtTheEnd(window, WindowPosition.UseWindowLocalPosition);

		popOut();
	}
	
	/// <summary>
	/// With no mount equipped, this button opens the mount list instead of levelling up.
	/// </summary>
	public void CallbackLevelUpMount() {
		TutorialManager.InterfaceButtonPressed("Window:LevelUpOverview:LevelUpMount");
		if(SWUserData.shared.GetCurrentMountShortCode() == null) {
			CallbackOpenLiveStockWindow(CardType.Mount);
			// Open LiveStock
			return;
		}
		// Cost times multiplier, truncated by the int cast. A cost of 100 with a multiplier of 1.5
		// gives 150, and 149 coins would then show the insufficient-currency alert without sending
		// anything.
		int price = (int) (SWUserData.shared.GetCurrentMountLevelUpCost() * SWUserData.shared.GetMountLevelUpCostMulti());
		if(price > SWUserData.shared.Coins) {
			windowManager.ShowAlertWindow(AlertWindowType.insufficientCurrency1);
			return;
		} else {
			GameSparks_levelUpMount();
		}
	}

	public void CallbackLevelUpCharacter () {
		TutorialManager.InterfaceButtonPressed("Window:LevelUpOverview:LevelUpCharacter");
		// Same local check as for the mount; the balance actually used is the one the server
		// returns.
		int price = (int)(SWUserData.shared.GetCurrentCharacterLevelUpCost() * SWUserData.shared.GetCharacterLevelUpCostMulti());
		if(price > SWUserData.shared.Coins) {
			windowManager.ShowAlertWindow(AlertWindowType.insufficientCurrency1);
			return;
		} else {
			GameSparks_levelUpCharacter();
		}
	}
	
	void ButtonCallback_OpenMountsView () {
		CallbackOpenLiveStockWindow(CardType.Mount);
	}

	void ButtonCallback_OpenPetsView () {
		CallbackOpenLiveStockWindow(CardType.Pet);
	}

	/// <summary>
	/// An owned slot just opens the pet list; otherwise a confirmation window is built with the
	/// item's localized name, price and currency.
	/// </summary>
	void ButtonCallback_BuySecondPetSlot () {
		if(SWUserData.shared.HasSecondPetSlot()) {
			CallbackOpenLiveStockWindow(CardType.Pet);
			return;
		}

		Hashtable newReplacements = new Hashtable();

		string shortCode = SWGM.constants.scPropertySecondPet;

		newReplacements.Add("#itemname#", SWHelper.GetLocalizedString("additional Pet"));
		newReplacements.Add("#cost#", SWHelper.GetPriceForVirtualItem(shortCode));
		newReplacements.Add("#currency#", SWHelper.GetCurrencySymbolForVirtualItem(shortCode));

		string messageText = SWHelper.GetLocalizedPlaceholderExchangedString("format_purchase_virtual_confirmation", newReplacements);
						
		WindowConfirm windowConfirm = windowManager.CreateConfirmWindow();
		windowConfirm.SetContentRaw(SWHelper.GetLocalizedString("additional Pet"), messageText);
		windowConfirm.SetButtonNames("Buy", "Cancel");
		// The confirm callback is looked up by method name on this GameObject, so renaming
		// GameSparks_PurchaseSecondPetSlot would break the Buy button.
		windowConfirm.SetConfirmCallback(gameObject, "GameSparks_PurchaseSecondPetSlot", null);
		windowManager.InsertWindowAsChild(windowConfirm, WindowPosition.UseWindowLocalPosition);
	}

	void GameSparks_PurchaseSecondPetSlot() {
		// Returns early, with no progress indicator shown, when funds are not sufficient for one
		// second-pet item.
		if(!WindowManager.CheckIfFundsAreSufficientForPurchaseOfVirtualGood(SWGM.constants.scPropertySecondPet, true)) {
			return;
		}
		GameSparksController gsc = GameSparksController.current;

		windowManager.ShowProgressIndicator();
		
		gsc.StartTimer(".BuyVirtualGoodsRequest");
		
		gsc.PurchaseItemWithCurrencyAsync(SWGM.constants.scPropertySecondPet, 1, delegate (IDictionary<string, object> obj) {
			gsc.StopTimer();
			Hashtable response = GameSparksController.DictionaryToHashtable(obj);
			
			gsc.HandleCommonResponse(response);
			if(!WindowManager.current.HandleErrorWindow(response)) {
				return;
			}

			windowManager.HideProgressIndicator();

			ArrayList boughtItems = (ArrayList) response["boughtItems"];
			
			if(boughtItems != null) {
				// Each bought entry whose shortCode matches the second-pet item adds one to that
				// item and reruns Init, so the slot switches from the buy prompt to the owned
				// layout.
				foreach(Hashtable item in boughtItems) {
					string shortCode = (string) item["shortCode"];
					if(shortCode != null && shortCode.Equals(SWGM.constants.scPropertySecondPet)) {
						SWUserData.shared.UpdateVirtualItem(shortCode, 1);
						Init();
					}
				}
			}
			
			// Account data and server messages are applied after the item loop, even if no
			// matching item was bought.
			SWUserData.shared.UpdateAccountData(response);
			WindowManager.current.HandleSWMessagesWindow(response);
		});
	}

	/// <summary>
	/// Sends the current character's short code under a parameter key equal to the event name.
	/// </summary>
	void GameSparks_levelUpCharacter() {

		string characterShortCode = SWUserData.shared.GetCurrentCharacterShortCode();

		Hashtable scriptParams = new Hashtable();
		scriptParams.Add("EVT_LVLUPCHAR", characterShortCode);
		
		windowManager.ShowProgressIndicator();
		gsc.StartEventTimer("EVT_LVLUPCHAR");
		gsc.SendAsyncEventRequest("EVT_LVLUPCHAR", scriptParams, delegate (IDictionary<string, object> obj) {
			gsc.StopTimer();
			
			Hashtable response = GameSparksController.DictionaryToHashtable(obj);
			
			gsc.HandleCommonResponse(response);
			if(!windowManager.HandleErrorWindow(response)) {
				return;
			}

			windowManager.HideProgressIndicator();

			Hashtable scriptData = (Hashtable) response["scriptData"];

			// BALANCE
			long tempCoinBalance = 0;
			// If the balance cannot be parsed, the local coin count stays unchanged and only a
			// debug line is logged.
			if (long.TryParse(scriptData["balance"].ToString(),out tempCoinBalance))
				SWUserData.shared.Coins = tempCoinBalance;
			else
				SWDebug.Log("Couldn't Parse Balance");

			int newLevel = SWHelper.SafeIntCast((scriptData["level"]));
			// The level is stored under the short code the server returns, but
			// UpdateCharacterLevel reads the current character again. The two match as long as the
			// current character does not change while the request is pending.
			SWUserData.shared.SetCharacterLevel((string)scriptData["shortcode"], newLevel);
			SWUserData.shared.GenerateCharactersData();

			UpdateCharacterLevel();

			SWGM.shared.RaiseEvent_UpdateCurrencies();
			SWGM.shared.RaiseEvent_UpdateStatsValues();

			// Character views are refreshed only on multiples of 5, the same step at which the
			// portrait suffix changes. For example, going from level 9 to 10 moves the suffix from
			// 1 to 2.
			if(newLevel % 5 == 0) {
				SWGM.shared.RaiseEvent_UpdateCharacterViews();
			}
			
			// LEVEL UP WINDOW

			WindowLevelUp windowLevelUp = windowManager.CreateLevelUpWindow();
			// The level-up window is opened for the server's short code and level, then this
			// overview pops out.
			windowLevelUp.Init((string)scriptData["shortcode"], SWHelper.SafeIntCast(scriptData["level"]));

			windowManager.InsertWindowAtTheEnd(windowLevelUp, WindowPosition.UseWindowLocalPosition);
			popOut();
		}, false);
	}

	void GameSparks_levelUpMount() {

		// Despite its name, characterShortCode holds the current mount's short code, sent as the
		// EVT_LVLUPMOUNT parameter.
		string characterShortCode = SWUserData.shared.GetCurrentMountShortCode();
		
		Hashtable scriptParams = new Hashtable();
		scriptParams.Add("EVT_LVLUPMOUNT", characterShortCode);
		
		windowManager.ShowProgressIndicator();
		gsc.StartEventTimer("EVT_LVLUPMOUNT");
		gsc.SendAsyncEventRequest("EVT_LVLUPMOUNT", scriptParams, delegate (IDictionary<string, object> obj) {
			gsc.StopTimer();
			
			Hashtable response = GameSparksController.DictionaryToHashtable(obj);
			
			gsc.HandleCommonResponse(response);
			if(!windowManager.HandleErrorWindow(response)) {
				return;
			}

			windowManager.HideProgressIndicator();

			Hashtable scriptData = (Hashtable) response["scriptData"];

			// BALANCE
			long tempCoinBalance = 0;
			// An unparsable balance leaves the coins untouched, as in the character flow.
			if (long.TryParse(scriptData["balance"].ToString(),out tempCoinBalance))
				SWUserData.shared.Coins = tempCoinBalance;
			else
				SWDebug.Log("Couldn't Parse Balance");

			int newLevel = SWHelper.SafeIntCast(scriptData["level"]);
			SWUserData.shared.SetMountLevel((string)scriptData["shortcode"], newLevel);
			SWUserData.shared.GenerateMountsData();

			UpdateMountLevel();
			
			SWGM.shared.RaiseEvent_UpdateCurrencies();
			SWGM.shared.RaiseEvent_UpdateStatsValues();

			// Mount views are refreshed only when the new level is a multiple of 5, matching the
			// portrait tier step in UpdateMountLevel.
			if(newLevel % 5 == 0) {
				SWGM.shared.RaiseEvent_UpdateMountViews();
			}
			
			// LEVEL UP WINDOW
			
			WindowLevelUp windowLevelUp = windowManager.CreateLevelUpWindow();
			// The level-up window shows the server's mount short code and new level before this
			// overview closes.
			windowLevelUp.Init((string)scriptData["shortcode"], newLevel);
			
			windowManager.InsertWindowAtTheEnd(windowLevelUp, WindowPosition.UseWindowLocalPosition);
			popOut();
		}, false);
	}
	
}
