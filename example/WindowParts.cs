using System;
using System.Reflection;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The parts a window prefab has beyond its fields' blank placeholders, as the code expects
	/// them: labels on buttons, counters and sliders; the rows, cards and tabs that the window
	/// clones or reads as real objects; each tab's content under its tab; and the buttons wired to
	/// the window's (or card's) methods.
	/// </summary>
	public static class WindowParts
	{
		const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static void Add(Window window)
		{
			if (window is WindowResults) {
				// The run's results window has its own parts (Prefabs.ResultsWindowParts).
				return;
			}
			switch (window) {
			case WindowOptions w: Options(w); break;
			case WindowMissions w: Missions(w); break;
			case WindowLiveStock w: LiveStock(w); break;
			case WindowInbox w: Inbox(w); break;
			case WindowLeaderboards w: Leaderboards(w); break;
			case WindowSocialResults w: SocialResults(w); break;
			case WindowLogin w: Login(w); break;
			case WindowFriendDetails w: FriendDetails(w); break;
			case WindowShop w: Shop(w); break;
			case WindowFuse w: Fuse(w); break;
			case WindowFriendGiftRequest w: FriendGiftRequest(w); break;
			case WindowLevelUpOverview w: LevelUpOverview(w); break;
			case WindowInviteFacebookFriends w: InviteFacebookFriends(w); break;
			case WindowActiveMissions w: ActiveMissions(w); break;
			case WindowActiveEvents w: ActiveEvents(w); break;
			case WindowDailyLeagueFinishedContest w: FinishedContest(w); break;
			case WindowFacebookLogin w: FacebookLogin(w); break;
			case WindowWatchRewardedVideo w: WatchRewardedVideo(w); break;
			case WindowPetDetails w: PetDetails(w); break;
			case WindowCountrySelector w: CountrySelector(w); break;
			}
			Common(window);
		}

		/// <summary>
		/// What tells apart two window prefabs of one window type: the heart request window asks
		/// for hearts where its twin sends lucky bags.
		/// </summary>
		public static GameObject ForField(string field, GameObject prefab)
		{
			if (field == "prefabGOAskForHeartsWindow") {
				prefab.GetComponent<WindowFriendGiftRequest>().giftRequestType = SWFriendGiftRequestType.sendHeartRequest;
			}
			return prefab;
		}

		/// <summary>
		/// For every component under the window: each button (tk2dUIItem) has a collider and a
		/// label, each toggle's item a collider, each counter object and slider a label; a row's or
		/// card's link to a window is left unwired (no blank windows).
		/// </summary>
		static void Common(Window window)
		{
			foreach (Component c in window.GetComponentsInChildren<Component>(true)) {
				if (c == null || c is Transform) {
					continue;
				}
				// The window that fills a row or card sets its link.
				if (c != window) {
					UnsetWindowLinks(c);
				}
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
					foreach (FieldInfo field in t.GetFields(Instance | BindingFlags.DeclaredOnly)) {
						object value = field.GetValue(c);
						if (value is tk2dUIItem item && item != null) {
							Parts.Collider(item.gameObject);
							Parts.Label(item.gameObject);
						} else if (value is tk2dUIBaseItemControl control && control != null && control.uiItem != null) {
							Parts.Collider(control.uiItem.gameObject);
						} else if (value is tk2dUIScrollbar bar && bar != null) {
							Parts.Label(bar.gameObject);
						} else if (value is GameObject go && go != null && field.Name.EndsWith("Counter")) {
							Parts.Label(go);
						}
					}
				}
			}
		}

		/// <summary>Leaves the component's fields of a window type unwired (no placeholder windows).</summary>
		static void UnsetWindowLinks(Component c)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo field in t.GetFields(Instance | BindingFlags.DeclaredOnly)) {
					if (typeof(Window).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && field.GetValue(c) is Window link && link != null) {
						Parts.Unset(c, field.Name);
					}
				}
			}
		}

		/// <summary>A button on the object of owner's field, sending method to target.</summary>
		static void Wire(Component owner, string field, Component target, string method)
		{
			Parts.Button(owner, field, target.gameObject, method);
		}

		/// <summary>A toggle whose tap flips it and then sends method to target.</summary>
		static void Toggle(tk2dUIToggleControl toggle, Component target, string method)
		{
			toggle.sendMessageTarget = target.gameObject;
			toggle.SendMessageOnToggleMethodName = method;
		}

		/// <summary>
		/// The template star of a rarity row on a node of its own: laying out the stars clears every
		/// other sprite beside the template.
		/// </summary>
		static void Stars(Component owner, string field)
		{
			Parts.Under(owner, Parts.Make("stars", owner.transform).transform, field);
		}

		//===================================
		// Windows
		//===================================

		/// <summary>Three tabs: sound and graphics, the account, the statistics.</summary>
		static void Options(WindowOptions w)
		{
			Parts.Under(w, w.Content1.transform, "Content1_Music", "Content1_Sound", "Content1_DeathAnimations",
				"Content1_LowSpecsVersion", "Content1_SliderSensitivityFlightMode", "textVersion");
			Parts.Under(w, w.Content2.transform, "Content2_Headline_nickName", "Content2_nickname", "Content2_buttonChangeNick",
				"Content2_textChangeNick", "Content2_buttonChangeCountry", "Content2_textChangeCountry", "Content2_textCountry",
				"Content2_spriteFlag", "Content2_GameCenter");
			Parts.Under(w, w.Content3.transform, "Content3_Headline_records", "Content3_gamesPlayed", "Content3_gamesPlayed_value",
				"Content3_bestHighscore", "Content3_bestHighscore_value", "Content3_bestDistance", "Content3_bestDistance_value");
			Parts.Under(w, w.buttonClose.transform, "textClose");
			Parts.Under(w, w.buttonSupport.transform, "textSupport");
			Parts.Under(w, w.buttonFacebook.transform, "textFacebook");
			Wire(w, "buttonClose", w, "ButtonOkPressed");
			Wire(w, "buttonSupport", w, "ButtonSupportPressed");
			Wire(w, "buttonFacebook", w, "ButtonFacebook");
			Wire(w, "Content2_buttonChangeNick", w, "ButtonChangeNickPressed");
			Wire(w, "Content2_buttonChangeCountry", w, "ButtonChangeCountryPressed");
			Toggle(w.Content1_Music, w, "ToggleMusic");
			Toggle(w.Content1_Sound, w, "ToggleSound");
			Toggle(w.Content1_DeathAnimations, w, "ToggleDeathAnimations");
			Toggle(w.Content1_LowSpecsVersion, w, "ToggleLowSpecsVersion");
			Toggle(w.Content2_GameCenter, w, "ToggleConnectGameCenter");
			// The tab buttons carry the tab labels.
			for (int i = 1; i <= 3; i++) {
				GameObject tab = Parts.Make("Tab" + i, w.transform);
				Parts.Under(w, tab.transform, "textTab" + i);
				Parts.Button(tab, w.gameObject, "TabButton" + i + "Pressed");
			}
		}

		/// <summary>Four cards: missions, daily reward (inbox, calendar), events, the world map.</summary>
		static void Missions(WindowMissions w)
		{
			Wire(w, "C1_button1", w, "ButtonCallback_OpenMissions");
			Wire(w, "C2_button1", w, "ButtonCallback_OpenInbox");
			Wire(w, "C2_button2", w, "ButtonCallback_OpenCalendar");
			Wire(w, "C3_button1", w, "ButtonCallback_OpenActiveEvents");
			Wire(w, "C4_button1", w, "ButtonCallback_OpenMap");
			// The events card: its images sit on the card, which is tapped to open the events.
			GameObject card3 = Parts.Make("Card3", w.transform);
			Parts.Under(w, card3.transform, "C3_textHeadline", "C3_textDescription", "C3_button1",
				"C3_downloadableImage", "C3_defaultImage", "C3_goCounter");
			Parts.Button(card3, w.gameObject, "ButtonCallback_OpenActiveEvents");
			Parts.Button(Parts.Make("buttonClose", w.transform), w.gameObject, "ButtonCallback_Close");
		}

		/// <summary>
		/// Characters, mounts and pets: the template cards (real objects, so that their advantage
		/// rows and buttons are whole), the tabs with their labels, the paging and close buttons.
		/// </summary>
		static void LiveStock(WindowLiveStock w)
		{
			Transform content = Parts.Make("Content", w.transform).transform;
			LiveStockCardController card = Parts.Own<LiveStockCardController>(w, "baseCard", content);
			AdvantageDisplayController advantage = Parts.Own<AdvantageDisplayController>(card, "baseAdvantage", card.transform);
			Wire(card, "buttonLevelUp", card, "ButtonLevelUpCallback");
			Wire(card, "buttonPurchase", card, "ButtonPurchaseCallback");
			Parts.Under(card, card.buttonLevelUp.transform, "textButtonLevelUp");
			Parts.Under(card, card.buttonPurchase.transform, "textButtonPurchase");
			Toggle(card.buttonToggleSelect, card, "ButtonSelectCallback");
			Toggle(card.buttonToggleRelay, card, "ButtonSetRelayCallback");
			Parts.Under(card, card.buttonToggleSelect.transform, "textButtonToggleSelect");
			Parts.Under(card, card.buttonToggleRelay.transform, "textButtonToggleRelay");

			PetCardController pet = Parts.Own<PetCardController>(w, "baseCardPet", content);
			Toggle(pet.buttonSelect, pet, "ButtonSelectCallback");
			Stars(pet, "spriteStar");
			Parts.Under(pet, pet.goCounter.transform, "textCounter");
			Parts.Button(pet.spritePortrait.gameObject, pet.gameObject, "ButtonOpenPetDetailsCallback");

			string[] tabs = {"Tab1", "Tab2", "Tab3"};
			for (int i = 0; i < tabs.Length; i++) {
				SWUISelectableItem tab = (SWUISelectableItem)Parts.Get(w, tabs[i]);
				Parts.Button(tab.uiItem.gameObject, w.gameObject, tabs[i] + "Callback");
				Parts.Label(tab.gameObject);
			}
			Parts.Under(w, w.goPreviousAndNextButtons.transform, "trPreviousButton", "trNextButton");
			Parts.Button(w.trPreviousButton.gameObject, w.gameObject, "OnButtonPrevious");
			Parts.Button(w.trNextButton.gameObject, w.gameObject, "OnButtonNext");
			GameObject fusion = Parts.Make("buttonFusion", w.goPetSideCard.transform);
			Parts.Under(w, fusion.transform, "textButtonFusion");
			Parts.Button(fusion, w.gameObject, "OnButtonFuse");
			GameObject shop = Parts.Make("buttonShop", w.transform);
			Parts.Under(w, shop.transform, "textButtonShop");
			Parts.Button(shop, w.gameObject, "ButtonOpenShop");
			Wire(w, "buttonClose", w, "ButtonOkPressed");
		}

		/// <summary>The message rows (a template row whose button claims, reads or deletes) and the buttons.</summary>
		static void Inbox(WindowInbox w)
		{
			Transform content = w.scrollableArea.contentContainer.transform;
			MessageElementController row = Parts.Own<MessageElementController>(w, "baseElement", content);
			Parts.Row(row.refBackground.gameObject);
			Parts.Under(row, row.buttonClaim.transform, "textButtonClaim");
			Wire(row, "buttonClaim", w, "ButtonCallbackClaim");
			Wire(w, "buttonClaimAll", w, "ButtonCallbackClaimAll");
			Wire(w, "buttonClose", w, "ButtonCallbackClose");
			Wire(w, "buttonEnterGiftCode", w, "ButtonOpenEnterGiftCodeWindow");
			Wire(w, "buttonSendLuckyBag", w, "ButtonOpenSendGiftBoxes");
			Wire(w, "buttonGetHearts", w, "ButtonOpenGetHearts");
			Parts.Under(w, w.goClaimInfo.transform, "tmClaimableCounter");
		}

		/// <summary>
		/// Up to four tabs (one a leaderboard), the "my position" and "my country" toggles and the
		/// rows (the template row, its flag on a part of its own, its name opening the user's details).
		/// </summary>
		static void Leaderboards(WindowLeaderboards w)
		{
			for (int i = 1; i <= 4; i++) {
				GameObject tab = (GameObject)Parts.Get(w, "goTab" + i);
				Parts.Button(tab, w.gameObject, "ButtonTab" + i);
			}
			GameObject myPosition = Parts.Make("buttonMyPosition", w.transform);
			Parts.Under(w, myPosition.transform, "textButtonMyPosition", "goCheckerMyPosition");
			Parts.Button(myPosition, w.gameObject, "ButtonToggleMyPosition");
			Parts.Under(w, w.goButtonMyCountry.transform, "textButtonMyCountry", "goCheckerMyCountry");
			Parts.Button(w.goButtonMyCountry, w.gameObject, "ButtonToggleMyCountry");
			GameObject ok = Parts.Make("buttonOk", w.transform);
			Parts.Under(w, ok.transform, "textButtonOk");
			Parts.Button(ok, w.gameObject, "ButtonCancelPressed");

			LeaderboardEntryController row = Parts.Own<LeaderboardEntryController>(w, "baseLeaderboardEntry", w.scrollableArea.contentContainer.transform);
			Parts.Row(row.background.gameObject);
			row.spriteFlag.transform.parent = Parts.Make("flag", row.transform).transform;
			Parts.Button(row.textName.gameObject, row.gameObject, "ButtonUserDetails");
		}

		/// <summary>Last week's results: the template row (a sliced sprite the row height is measured by) and the Ok button.</summary>
		static void SocialResults(WindowSocialResults w)
		{
			Parts.Row(w.baseLeaderboardElement.gameObject);
			Parts.Button(Parts.Make("buttonOk", w.transform), w.gameObject, "ButtonOkPressed");
		}

		/// <summary>Registration and login: the password fields, Continue sending the fields, the switch changing the mode.</summary>
		static void Login(WindowLogin w)
		{
			w.tiPassword.isPasswordField = w.tiReenterPassword.isPasswordField = true;
			Wire(w, "buttonContinue", w, "ButtonContinue");
			Wire(w, "buttonSwitchRegisterLogin", w, "ButtonSwitchRegisterLogin");
		}

		/// <summary>
		/// A player's profile: the mount and each pet on a stand of its own (hidden when the player
		/// has none), each pet's stars in a row of their own, the games played on a row of its own.
		/// </summary>
		static void FriendDetails(WindowFriendDetails w)
		{
			Parts.Under(w, Parts.Make("mountStand", w.transform).transform, "spriteMount", "textLevelMount");
			Parts.Under(w, Parts.Make("runningPetStand", w.transform).transform, "spriteRunningPet");
			Parts.Under(w, Parts.Make("flyingPetStand", w.transform).transform, "spriteFlyingPet");
			Parts.Under(w, Parts.Make("runningPetStars", w.spriteRunningPet.transform.parent).transform, "starRankRunningPet");
			Parts.Under(w, Parts.Make("flyingPetStars", w.spriteFlyingPet.transform.parent).transform, "starRankFlyingPet");
			Parts.Under(w, Parts.Make("gamesPlayedRow", w.transform).transform, "textGamesPlayed", "valueGamesPlayed");
			Wire(w, "buttonCancel", w, "ButtonCallbackClose");
		}

		/// <summary>
		/// The shop: three tabs (skulls, gold, hearts and extras) and the entry templates (small,
		/// tab 1's, big), each with a buy button that carries its label and hands the tap to the
		/// window.
		/// </summary>
		static void Shop(WindowShop w)
		{
			Wire(w, "buttonTab1", w, "Tab1Pressed");
			Wire(w, "buttonTab2", w, "Tab2Pressed");
			Wire(w, "buttonTab3", w, "Tab3Pressed");
			Wire(w, "buttonClose", w, "ButtonCancelPressed");
			Transform content = w.scrollView.contentContainer.transform;
			foreach (string field in new[] {"baseEntry", "baseEntry2", "baseBigEntry"}) {
				ShopEntryController entry = Parts.Own<ShopEntryController>(w, field, content);
				GameObject buy = Parts.Make("buttonBuy", entry.transform);
				Parts.Under(entry, buy.transform, "textBuy", "textPrice");
				Parts.Button(buy, w.gameObject, "ButtonPurchasePressed");
				Parts.Under(entry, entry.goBonusBanner.transform, "textBonusBanner");
				Parts.Under(entry, entry.goProposal.transform, "textProposal", "bgProposal");
			}
		}

		/// <summary>
		/// Combining pets: the fuse page (two pet slots, the combine button, the summon buttons,
		/// each on a stand in a panel of its own, which the window hides for rarities the store
		/// lacks) and the pet selection page with its template card.
		/// </summary>
		static void Fuse(WindowFuse w)
		{
			Transform fuse = w.goContentFuse.transform;
			Parts.Under(w, fuse, "CF_description", "CF_P1_headline", "CF_P1_rarityBackground", "CF_P1_defaultBackground",
				"CF_P1_pet", "CF_P1_name", "CF_P1_rarityStar", "CF_P1_button", "CF_P2_headline", "CF_P2_rarityBackground",
				"CF_P2_defaultBackground", "CF_P2_pet", "CF_P2_name", "CF_P2_rarityStar", "CF_P2_button", "CF_RP_cost",
				"CF_RP_button", "CF_RP_buttonPortrait");
			Wire(w, "CF_P1_button", w, "ButtonCallback_SelectFirstPet");
			Wire(w, "CF_P2_button", w, "ButtonCallback_SelectSecondPet");
			Wire(w, "CF_RP_button", w, "ButtonCallback_FusePets");
			string[] summons = {"buttonSummonRarePet", "buttonSummonVeryRarePet", "buttonSummonEpicPet"};
			string[] methods = {"ButtonRarePetForGems", "ButtonVeryRarePetForGems", "ButtonEpicPetForGems"};
			for (int i = 0; i < summons.Length; i++) {
				Transform panel = Parts.Make(summons[i] + "Panel", fuse).transform;
				Parts.Under(w, Parts.Make(summons[i] + "Stand", panel).transform, summons[i]);
				Wire(w, summons[i], w, methods[i]);
			}
			Parts.Under(w, w.goHudRareGems.transform, "textHudRareGems");
			Parts.Under(w, w.goHudVeryRareGems.transform, "textHudVeryRareGems");
			Parts.Under(w, w.goHudEpicGems.transform, "textHudEpicGems");

			Transform select = w.goContentSelect.transform;
			PetCardController pet = Parts.Own<PetCardController>(w, "baseCardPet", select);
			Toggle(pet.buttonSelect, pet, "ButtonSelectCallback");
			Stars(pet, "spriteStar");
			Parts.Under(pet, pet.goCounter.transform, "textCounter");
			Parts.Under(w, select, "textSideCardDescription", "goSideButtons", "textHint");
			GameObject back = Parts.Make("buttonBack", select);
			Parts.Under(w, back.transform, "textButtonBack");
			Parts.Button(back, w.gameObject, "ButtonCallback_Back");
			Parts.Button(Parts.Make("buttonNext", w.goSideButtons.transform), w.gameObject, "ButtonCallback_NextPage");
			Parts.Button(Parts.Make("buttonPrevious", w.goSideButtons.transform), w.gameObject, "ButtonCallback_PreviousPage");
		}

		/// <summary>Lucky bags or heart requests to friends: send, select all, paging, close.</summary>
		static void FriendGiftRequest(WindowFriendGiftRequest w)
		{
			Parts.Under(w, w.buttonSend.transform, "textSend");
			Parts.Under(w, w.buttonSelectAll.transform, "textSelectAll");
			Wire(w, "buttonSend", w, "ButtonCallbackSend");
			Wire(w, "buttonSelectAll", w, "ToggleSelectAll");
			Wire(w, "buttonNext", w, "ButtonCallbackNext");
			Wire(w, "buttonPrev", w, "ButtonCallbackPrevious");
			Parts.Button(Parts.Make("buttonClose", w.transform), w.gameObject, "ButtonCallbackClose");
			FriendGiftRequestElementController row = Parts.Own<FriendGiftRequestElementController>(w, "baseEntry", w.transform);
			Toggle(row.checkbox, row, "ToggleCheckbox");
			Parts.Under(row, row.goTimer.transform, "textTimer");
		}

		/// <summary>
		/// The level-up overview: the character's and the mount's card, whose price button levels
		/// up and whose other button changes the character or mount; the pets, the second pet slot.
		/// </summary>
		static void LevelUpOverview(WindowLevelUpOverview w)
		{
			foreach (LiveStockCardController card in new[] {w.cardCharacter, w.cardMount}) {
				Parts.Under(card, card.buttonLevelUp.transform, "textButtonLevelUp");
				Parts.Under(card, card.buttonPurchase.transform, "textButtonPurchase", "iconCustom1");
				Wire(card, "buttonLevelUp", card, "ButtonChangeCallback");
				Wire(card, "buttonPurchase", card, "ButtonLevelUpCallback");
			}
			Parts.Under(w, w.goGetSecondPet.transform, "textGetSecondPet");
			Parts.Under(w, w.buttonBuySecondPet.transform, "textButtonBuySecondPet");
			Wire(w, "buttonBuySecondPet", w, "ButtonCallback_BuySecondPetSlot");
			Wire(w, "uiItemMount", w, "ButtonCallback_OpenMountsView");
			GameObject pets = Parts.Make("buttonMyPets", w.transform);
			Parts.Under(w, pets.transform, "textButtonMyPets");
			Parts.Button(pets, w.gameObject, "ButtonCallback_OpenPetsView");
		}

		/// <summary>A pet's details: its select toggle and the paging to the other pets.</summary>
		static void PetDetails(WindowPetDetails w)
		{
			Toggle(w.buttonToggleSelect, w, "ButtonSelectPressed");
			Stars(w, "spriteStar");
			Parts.Button(Parts.Make("buttonNext", w.transform), w.gameObject, "OnButtonNext");
			Parts.Button(Parts.Make("buttonPrevious", w.transform), w.gameObject, "OnButtonPrevious");
		}

		/// <summary>The countries: the template row (its background gives the row height) and the confirm button.</summary>
		static void CountrySelector(WindowCountrySelector w)
		{
			CountryElementController row = Parts.Own<CountryElementController>(w, "baseElement", w.scrollableArea.contentContainer.transform);
			Parts.Row(row.background.gameObject);
			Wire(row, "buttonSelect", row, "ButtonSelectPressed");
			Parts.Button(Parts.Make("buttonConfirm", w.transform), w.gameObject, "ButtonConfirmPressed");
		}

		/// <summary>
		/// The friend invitations: the Facebook badge's reward row is whole; the friends' template
		/// row (its background gives the row height) with its checkbox and a place for the picture,
		/// which the window loads.
		/// </summary>
		static void InviteFacebookFriends(WindowInviteFacebookFriends w)
		{
			Parts.Own<RewardElementController>(w.facebookBadge, "baseReward", w.facebookBadge.transform);
			FacebookFriendElementController row = Parts.Own<FacebookFriendElementController>(w, "baseEntry", w.scrollableArea.contentContainer.transform);
			Parts.Row(row.spriteBackground.gameObject);
			Toggle(row.checkbox, row, "ToggleCheckbox");
			Parts.Unset(row, "spriteImage");
		}

		/// <summary>The rewarded video: WATCH, and the next reward on a row of its own.</summary>
		static void WatchRewardedVideo(WindowWatchRewardedVideo w)
		{
			Wire(w, "buttonConfirm", w, "ButtonWatchPressed");
			Parts.Under(w, Parts.Make("nextRewardRow", w.transform).transform, "nextReward", "textNextReward");
		}

		/// <summary>The Facebook login: its badge's reward row is whole.</summary>
		static void FacebookLogin(WindowFacebookLogin w)
		{
			Parts.Own<RewardElementController>(w.badgeController, "baseReward", w.badgeController.transform);
		}

		/// <summary>
		/// The missions: the daily mission's row and the template row of the other missions (each
		/// with its stars, its rewards and its timer; the other missions' with a claim button), in
		/// the scrolled list.
		/// </summary>
		static void ActiveMissions(WindowActiveMissions w)
		{
			Transform content = w.scrollableArea.contentContainer.transform;
			foreach (string field in new[] {"dailyMissionController", "baseController"}) {
				ActiveMissionElementController row = Parts.Own<ActiveMissionElementController>(w, field, content);
				Parts.Row(row.background.gameObject);
				Parts.Own<RewardElementController>(row, "baseRewardController", row.transform);
				Parts.Under(row, row.goTimer.transform, "textTimer");
				Parts.Label(row.goCompleted);
				Parts.Label(row.goNewMission);
				Wire(row, "buttonClaim", row, "ButtonClaimTouched");
			}
			// The daily mission's row has no claim button: the game neither labels nor uses one there.
			Parts.Unset(w.dailyMissionController, "buttonClaim");
		}

		/// <summary>
		/// The events: three tabs, each event's description under its tab's content, no banner
		/// until one is loaded, and the template event button in a container of its own (the
		/// window clears that container's buttons).
		/// </summary>
		static void ActiveEvents(WindowActiveEvents w)
		{
			for (int i = 1; i <= 3; i++) {
				Wire(w, "buttonTab" + i, w, "TabButton" + i + "Pressed");
				Parts.Under(w, Parts.Obj(w, "Content" + i).transform, "textDescription" + i);
				Parts.Unset(w, "spriteImage" + i);
			}
			Parts.Under(w, Parts.Make("EventButtons", w.transform).transform, "baseEventButton");
			Wire(w, "baseEventButton", w, "ButtonEventPressed");
		}

		/// <summary>
		/// A finished contest: the race's scene with its scrolling background, and the curtain that
		/// holds the loading text and bar until the race starts.
		/// </summary>
		static void FinishedContest(WindowDailyLeagueFinishedContest w)
		{
			Parts.Under(w, w.goCurtain.transform, "textGettingResult", "progressBar");
			Parts.Make("Parallax", w.goScene.transform).AddComponent<CustomParallaxController>();
		}
	}
}
