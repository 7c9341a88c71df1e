using System;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The scene builders and their FSM graphs: the objects each scene holds, with the project's
	/// components, and the fields that must point at the scene's shared objects. Other serialized
	/// fields are left to the engine stand-in's blank placeholders; a placeholder that a real scene
	/// object would give a part (a button's collider and label) gets that part here.
	/// A root whose fields must be set before its Awake is built inactive and activated when complete.
	/// </summary>
	public static class Scenes
	{
		public const string StartUpScene = "StartUpScene";
		public const string StartScene = "StartScene";
		public const string Idle = "Idle";

		public static void Register()
		{
			StandIn.RegisterScene(StartUpScene, BuildStartUpScene);
			StandIn.RegisterScene(StartScene, BuildStartScene);
		}

		//===================================
		// Shared objects
		//===================================

		/// <summary>Master Audio and its playlist controller.</summary>
		internal static void Audio()
		{
			Parts.Make("MasterAudio").AddComponent<DarkTonic.MasterAudio.MasterAudio>();
			Parts.Make("PlaylistController").AddComponent<DarkTonic.MasterAudio.PlaylistController>();
		}

		static GameObject GuiCamera()
		{
			GameObject go = Parts.Make("guiCamera");
			go.AddComponent<Camera>();
			go.AddComponent<tk2dCamera>();
			return go;
		}

		/// <summary>
		/// The window manager with its resource managers, its lock mask (a collider) and the window
		/// prefabs, which are registered by path (Prefabs.WindowPath).
		/// </summary>
		static GameObject WindowManagerObject()
		{
			GameObject go = Parts.Make("WindowManager", null, false);
			WindowManager wm = go.AddComponent<WindowManager>();
			// The alert windows' pictures: blank textures in place of the art.
			ImageResourceManager images = go.AddComponent<ImageResourceManager>();
			images.imgConnectionInterrupted = new Texture2D(2, 2) {name = "imgConnectionInterrupted"};
			images.imgNoFunds = new Texture2D(2, 2) {name = "imgNoFunds"};
			images.imgPirateInGold = new Texture2D(2, 2) {name = "imgPirateInGold"};
			go.AddComponent<MiscInterfaceResources>();
			go.AddComponent<FontResourceManager>();
			Parts.Collider(wm._lockMask);
			Parts.Row(wm._darkBackground.gameObject);
			go.SetActive(true);
			// Assigned after Awake: a window prefab's own placeholders must meet the running manager.
			foreach (string field in Prefabs.WindowFields.Keys) {
				Parts.Set(wm, field, Resources.Load(Prefabs.WindowPath(field)) as GameObject);
			}
			return go;
		}

		//===================================
		// StartUpScene
		//===================================

		static void BuildStartUpScene()
		{
			GuiCamera();
			Audio();
			Parts.Make("FirstOfAllLoadedScript").AddComponent<FirstOfAllLoadedScript>();
			WindowManagerObject();

			// Found by StartUpSceneManager.Awake, so it is active first; the manager deactivates it.
			GameObject goRdm = Parts.Make("ResourcesDownloadManager", null, false);
			ResourcesDownloadManager rdm = goRdm.AddComponent<ResourcesDownloadManager>();
			Parts.Under(rdm, Parts.Obj(rdm, "progBar").transform, "textDownload", "textProgress");
			goRdm.SetActive(true);

			GameObject go = Parts.Make("StartUpSceneManager", null, false);
			StartUpSceneManager manager = go.AddComponent<StartUpSceneManager>();
			Parts.Under(manager, manager.goStatus.transform, "textStatus");
			PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
			StartUpFsm(fsm);
			go.SetActive(true);
		}

		/// <summary>
		/// Init → CheckInternetConnection (DONE) → InitFacebook (Facebook initialized) →
		/// GameSparks_Authenticated: Login →
		/// GetVersions, DeviceAuth → GameSparks_DeviceAuth → GetVersions, Connecting → wait for
		/// the availability event. GetVersions: VERSION VALID → CheckAssetBundleVersion, VERSION
		/// INVALID → OpenUpdateClientWindow. CheckAssetBundleVersion: INVALID → download the
		/// update list, VALID → CheckMissingAssetBundles: MISSES ASSETBUNDLE → download the missing
		/// ones, DONE → LoadStartScene.
		/// </summary>
		public static void StartUpFsm(PlayMakerFSM fsm)
		{
			fsm.AddState("Init", "Init");
			fsm.AddState("CheckInternetConnection", "CheckInternetConnection");
			fsm.AddState("InitFacebook", "InitFacebook");
			fsm.AddState("GameSparks_Authenticated", "GameSparks_Authenticated");
			fsm.AddState("WaitForGameSparks");
			fsm.AddState("GameSparks_DeviceAuth", "GameSparks_DeviceAuth");
			fsm.AddState("GameSparks_GetVersions", "GameSparks_GetVersions");
			fsm.AddState("OpenUpdateClientWindow", "OpenUpdateClientWindow");
			fsm.AddState("CheckAssetBundleVersion", "CheckAssetBundleVersion");
			fsm.AddState("InitDownloadAssetBundles", "InitDownloadAssetBundles");
			fsm.AddState("CheckMissingAssetBundles", "CheckMissingAssetBundles");
			fsm.AddState("InitDownloadMissingAssetBundles", "InitDownloadMissingAssetBundles");
			fsm.AddState("LoadStartScene", "LoadStartScene");
			fsm.StartState = "Init";

			fsm.AddTransition("Init", "FINISHED", "CheckInternetConnection");
			fsm.AddTransition("CheckInternetConnection", "DONE", "InitFacebook");
			fsm.AddTransition("InitFacebook", "Facebook initialized", "GameSparks_Authenticated");
			fsm.AddTransition("GameSparks_Authenticated", "GameSparks: Login", "GameSparks_GetVersions");
			fsm.AddTransition("GameSparks_Authenticated", "GameSparks: DeviceAuth", "GameSparks_DeviceAuth");
			fsm.AddTransition("GameSparks_Authenticated", "GameSparks: Connecting", "WaitForGameSparks");
			fsm.AddTransition("WaitForGameSparks", "GameSparks: AVAILABLE", "GameSparks_Authenticated");
			fsm.AddTransition("WaitForGameSparks", "GameSparks: NOT AVAILABLE", "GameSparks_Authenticated");
			fsm.AddTransition("GameSparks_DeviceAuth", "GameSparks: DeviceAuth Succesful", "GameSparks_GetVersions");
			fsm.AddTransition("GameSparks_GetVersions", "VERSION VALID", "CheckAssetBundleVersion");
			fsm.AddTransition("GameSparks_GetVersions", "VERSION INVALID", "OpenUpdateClientWindow");
			fsm.AddTransition("CheckAssetBundleVersion", "VERSION INVALID", "InitDownloadAssetBundles");
			fsm.AddTransition("CheckAssetBundleVersion", "VERSION VALID", "CheckMissingAssetBundles");
			fsm.AddTransition("InitDownloadAssetBundles", "RDM: Download successful", "CheckMissingAssetBundles");
			fsm.AddTransition("CheckMissingAssetBundles", "MISSES ASSETBUNDLE", "InitDownloadMissingAssetBundles");
			fsm.AddTransition("CheckMissingAssetBundles", "DONE", "LoadStartScene");
			fsm.AddTransition("InitDownloadMissingAssetBundles", "RDM: Download successful", "LoadStartScene");
		}

		//===================================
		// StartScene
		//===================================

		static void BuildStartScene()
		{
			GuiCamera();
			Audio();
			// The start-up scene's window manager lives on (DontDestroyOnLoad); this one, there for a
			// scene started on its own, then removes itself.
			WindowManagerObject();
			Parts.Make("ResourceHolder").AddComponent<ResourceHolder>();
			Parts.Make("AdvertizingManager").AddComponent<AdvertizingManager>();

			GameObject go = Parts.Make("StartSceneController", null, false);
			StartSceneController ssc = go.AddComponent<StartSceneController>();
			PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
			StartSceneFsm(fsm);
			StartSceneObjects(ssc);
			go.SetActive(true);
		}

		/// <summary>
		/// Places the start scene's objects in their views and wires the buttons to the scene
		/// controller's methods.
		/// </summary>
		static void StartSceneObjects(StartSceneController ssc)
		{
			GameObject me = ssc.gameObject;
			Transform root = me.transform;

			// Audio: the scene's wrapper, and the prefab the controller instantiates when none is found.
			Parts.Make("MasterAudioWrapper").AddComponent<MasterAudioWrapper>();
			Parts.Clear(ssc, "refMAWPrefab");
			ssc.refMAWPrefab = Resources.Load<MasterAudioWrapper>(Prefabs.MasterAudioWrapperPath);

			// Top HUD: currencies and the heart timer.
			Transform hud = ssc.topHUD.transform;
			Parts.Under(ssc, hud, "hudTextCoins", "hudTextHearts", "hudTextSkulls", "hudTextGoldDifference",
				"goButtonSkulls", "goButtonCoins", "goTimeHearts");
			Parts.Under(ssc, ssc.goTimeHearts.transform, "tmTimeHearts");
			Parts.Button(ssc.goButtonCoins, me, "ButtonOpenCoinShop");
			Parts.Button(ssc.goButtonSkulls, me, "ButtonOpenSkullShop");

			// Connection status.
			Parts.Under(ssc, ssc.statusConnection.transform, "textStatus");

			// Rankings view: friends leaderboard, daily league, profile and friend points.
			Transform rankings = ssc.viewRankings.transform;
			Parts.Under(ssc, rankings, "goFriendLeaderboard", "goDailyLeague", "goBottomFriendRankings",
				"goBottomDailyLeague", "goRankingsTab1", "goRankingsTab2", "goFinishedContestCounter");
			Parts.Own<StatsOverviewController>(ssc, "statsOverview", rankings);
			Parts.Own<LeaderboardController>(ssc, "leaderboard", ssc.goFriendLeaderboard.transform);
			Parts.Under(ssc, ssc.goFriendLeaderboard.transform, "pbFriendpoints",
				"textFriendpointsTitle", "textFriendpointsCount", "textButtonLeaderboards", "tmTimeSLB");
			ContestParts(Parts.Own<DailyLeagueFinishedController>(ssc, "dailyLeagueFinishedContestController", ssc.goDailyLeague.transform));
			Parts.Under(ssc, ssc.goFinishedContestCounter.transform, "textFinishedContestCounter");
			Parts.Under(ssc, ssc.goRankingsTab1.transform, "textTabFriendsRankings");
			Parts.Under(ssc, ssc.goRankingsTab2.transform, "textTabDailyLeague");
			Parts.Button(ssc.goRankingsTab1, me, "ButtonTabFriendsLeaderboards");
			Parts.Button(ssc.goRankingsTab2, me, "ButtonTabDailyLeague");
			Parts.Button(ssc.textButtonLeaderboards.gameObject, me, "OpenLeaderboardsWindow");
			Parts.Button(ssc.pbFriendpoints.gameObject, me, "OpenFriendPointsWindow");
			Parts.Button(Parts.Make("buttonMap", rankings), me, "ButtonOpenMap");
			Parts.Button(Parts.Make("buttonDailyMission", rankings), me, "ButtonOpenDailyMissionWindow");
			LeaderboardParts(ssc.leaderboard);

			// Store view: power-up store and the level-up bar.
			Transform store = ssc.viewStore.transform;
			Parts.Own<PPUStoreController>(ssc, "ppuStoreController", store);
			PowerUpStoreParts(ssc.ppuStoreController);
			Parts.Own<LevelUpBarController>(ssc, "levelUpBarController", store);
			LevelUpBarParts(ssc.levelUpBarController, me);

			// The character, its mount and pets, the right-hand interface, the map and the ticker.
			Parts.Own<CharacterViewController>(ssc, "characterViewController", root);
			Parts.Own<GeneralRightInterfaceController>(ssc, "rvGeneralRightInterfaceController", root);
			RightInterfaceParts(ssc.rvGeneralRightInterfaceController, me);
			Parts.Own<MessageDisplayController>(ssc, "messageDisplayController", root);
			// The map is opened on demand, so it starts hidden.
			MapController map = Parts.Own<MapController>(ssc, "mapController", root);
			MapParts(map);
			map.gameObject.SetActive(false);

			// Hidden views, as DisableInterfaceForStartUp leaves them, before anything under them wakes.
			ssc.topHUD.SetActive(false);
			ssc.viewStore.SetActive(false);
			ssc.viewRankings.SetActive(false);
		}

		/// <summary>
		/// The map: its scroll area (a collider) holding the map asset, the locations and the player
		/// markers; the background; the HUD with the close and continue buttons. The location
		/// template points at its map. Renderers get the sizes the map lays itself out by.
		/// </summary>
		static void MapParts(MapController map)
		{
			GameObject me = map.gameObject;
			Parts.Collider(map.scrollableArea.gameObject);
			Transform content = map.scrollableArea.contentContainer.transform;
			Parts.Under(map, content, "MapAssetParent", "baseLocationElement", "baseFriendElement", "playerElement",
				"goFireworks", "transformCinema", "transformShop");
			Prefabs.MapAsset().transform.parent = map.MapAssetParent;
			map.slicedBackground.GetComponent<Renderer>().localBounds = new Bounds(Vector3.zero, new Vector3(20f, 12f, 0f));

			MapLocationElement location = map.baseLocationElement;
			location.mapController = map;
			// The location and its touch area open its pop-up.
			Parts.Button(location.gameObject, location.gameObject, "OnButtonInfoPressed");
			Parts.Button(location.colliderLocation.gameObject, location.gameObject, "OnButtonInfoPressed");
			location.slicedBackground.GetComponent<Renderer>().localBounds = new Bounds(Vector3.zero, new Vector3(5f, 1f, 0f));

			Transform hud = map.goHUD.transform;
			Parts.Under(map, hud, "buttonClose", "buttonContinue", "goProgress", "goBuffedMeters", "goBuff");
			Parts.Under(map, map.goProgress.transform, "textWorldProgress");
			Parts.Under(map, map.goBuffedMeters.transform, "textBuffedMeters");
			Parts.Under(map, map.goBuff.transform, "textBuffCounter", "textBuffAdvantage", "valueBuffAdvantage", "iconBuff");
			Parts.Button(map.buttonClose.gameObject, me, "OnButtonCloseMap");
			Parts.Button(map.buttonContinue.gameObject, me, "ButtonCallbackContinue");
		}

		/// <summary>
		/// The friends board: each row's buttons (the share button posts the player's score through
		/// the board), the suggested friend's row (a tap invites that friend), a friend's row's lucky
		/// bag, and the free hearts banner.
		/// </summary>
		static void LeaderboardParts(LeaderboardController leaderboard)
		{
			foreach (LeaderboardElementController element in new[] {leaderboard.baseElement, leaderboard.randomFriendElement}) {
				Parts.Row(element.gameObject);
				foreach (string field in new[] {"ButtonSendHeart", "ButtonShowDetails"}) {
					// ButtonX sends ButtonCallbackX to its row, when the row has it.
					string method = "ButtonCallback" + field.Substring(6);
					Parts.Button(element, field, element.gameObject, Parts.HasMethod(element.gameObject, method) ? method : null);
				}
				Parts.Button(element, "ButtonFacebookPost", leaderboard.gameObject, "ButtonCallback_PostOnFacebook");
			}
			Parts.Button(leaderboard.randomFriendElement.gameObject, leaderboard.gameObject, "ButtonCallback_InviteRandomFriend");
			GameObject row = leaderboard.baseElement.gameObject;
			Parts.Button(Parts.Make("ButtonSendLuckybag", row.transform), row, "ButtonCallbackSendLuckybag");
			if (leaderboard.goEngagementHearts != null) {
				Parts.Label(leaderboard.goEngagementHearts);
				Parts.Row(Parts.Make("Background", leaderboard.goEngagementHearts.transform));
				Parts.Button(leaderboard.goEngagementHearts, leaderboard.gameObject, "ButtonCallback_GetFreeHearts");
			}
		}

		/// <summary>
		/// The finished contests: each row (its background gives the row height) with its Show
		/// button, and the contest leaderboards button carrying its label.
		/// </summary>
		static void ContestParts(DailyLeagueFinishedController contests)
		{
			DailyLeagueFinishedElementController row = contests.baseElement;
			Parts.Row(row.background.gameObject);
			Parts.Button(row.textButtonShow.gameObject, row.gameObject, "ButtonShow");
			Parts.Button(contests.textButtonLeaderboards.gameObject, contests.gameObject, "ButtonOpenDailyLeagueRankings");
		}

		/// <summary>
		/// The power-up store's three tabs (boosters, summoning, extras), each label on its tab
		/// button, each booster's checkbox, and the summoning tab's two summon buttons (normal and
		/// premium).
		/// </summary>
		static void PowerUpStoreParts(PPUStoreController store)
		{
			// The boosters and the extras are listed on their own tabs' pages.
			Parts.Under(store, store.Content_1.transform, "baseElement");
			// A booster's checkbox: a tap flips it, then tells the booster.
			tk2dUIToggleControl checkbox = store.baseElement.checkbox;
			Parts.Button(Parts.Own<tk2dUIItem>(checkbox, "uiItem", checkbox.transform).gameObject, store.baseElement.gameObject, "CheckboxToggled");
			Parts.Under(store, store.Content_3.transform, "baseBuffElement");
			Parts.Button(store.baseBuffElement, "buttonPurchase", store.baseBuffElement.gameObject, "ButtonBuyTouched");
			Parts.Under(store.baseBuffElement, store.baseBuffElement.goCounter.transform, "textCounter");
			for (int i = 1; i <= 3; i++) {
				GameObject rider = Parts.Make("Rider" + i, store.transform);
				Parts.Under(store, rider.transform, "textRider" + i);
				Parts.Button(rider, store.gameObject, "ButtonRider" + i + "Touched");
			}
			foreach (SummonButtonType type in new[] {SummonButtonType.normal, SummonButtonType.premium}) {
				GameObject go = Parts.Make("buttonSummon_" + type, store.Content_2.transform, false);
				go.AddComponent<ButtonSummonController>().buttonType = type;
				Parts.Button(go, go, "ButtonSummonPet");
				go.SetActive(true);
			}
		}

		static void LevelUpBarParts(LevelUpBarController bar, GameObject me)
		{
			Parts.Collider(bar.buttonLevelUpCharacter.gameObject);
			Parts.Button(bar.buttonChangeCharacter.gameObject, me, "ButtonOpenCharactersWindow");
			Parts.Button(bar.buttonChangeMount.gameObject, me, "ButtonOpenMountsWindow");
			Parts.Button(bar.buttonChangePet.gameObject, me, "ButtonOpenPetsWindow");
			Parts.Button(bar.buttonLevelUpCharacter.gameObject, bar.gameObject, "ButtonPressed_LevelUp");
		}

		static void RightInterfaceParts(GeneralRightInterfaceController right, GameObject me)
		{
			// Each label and counter sits on its button.
			Parts.Under(right, right.buttonBottomBack.transform, "textButtonBack");
			Parts.Under(right, right.buttonMails.transform, "tmMails", "goMailCounter");
			Parts.Under(right, right.buttonMission.transform, "tmMissions", "goMissionCounter");
			Parts.Button(right.buttonReady.gameObject, me, "ButtonGoToStoreView");
			Parts.Button(right.buttonRun.gameObject, me, "ButtonStartNormalGame");
			Parts.Button(right.buttonBottomBack.gameObject, me, "ButtonGoToRankingsView");
			Parts.Button(right.buttonOptions.gameObject, me, "ButtonOpenOptionsWindow");
			Parts.Button(right.buttonShop.gameObject, me, "ButtonOpenCoinShop");
			Parts.Button(right.buttonMission.gameObject, me, "ButtonOpenMissionOverviewWindow");
			Parts.Button(right.buttonMails.gameObject, me, "RightTopButtons_OpenInboxWindow");
			// The hearts display is carried by the pulsing part of the ready and run buttons.
			foreach (tk2dUIItem button in new[] {right.buttonReady, right.buttonRun}) {
				Parts.Make("Pulse", button.transform).AddComponent<SWUITweenItem>();
			}
			Parts.Under(right, right.goMissionCounter.transform, "textMissionCounter");
			Parts.Under(right, right.goMailCounter.transform, "textMailCounter");
		}

		/// <summary>
		/// CheckIsComingFromScene → Init → LoadAssetBundleResources → (Resources Loaded)
		/// GameSparks_ControllerAvailable → GameSparks_UserIsAlreadyAuthenticated (NO →
		/// GameSparks_Authenticated → device or login authentication) → the data requests, each
		/// moving on with "GameSparks: Request Successful": account details, virtual items,
		/// interface, game data, map data, missions, daily events, friends, social leaderboard,
		/// random invitable friend, messages, localization (YES → download it) →
		/// InitAfterDownloadingData → CheckIsShowMapWithProgress (YES → map, NO → hide the splash
		/// screen) → ShowStartView → CheckActiveView → the tutorial check of that view →
		/// Check_SocialLeaderboardChanged → GameSparks_CheckSpecialWindows →
		/// HandleSystemGameActions → Idle. From Idle: Go To Store View, Go To Rankings View and
		/// Start Normal Game (set the active power-ups, buy them, load the game).
		/// </summary>
		public static void StartSceneFsm(PlayMakerFSM fsm)
		{
			string[] requests = {
				"GameSparks_getUserAccountDetails", "GameSparks_getVirtualItemsList", "GameSparks_getInterface",
				"GameSparks_getGameData", "GameSparks_getMapData", "GameSparks_getActiveMissions",
				"GameSparks_checkDailyEvents", "GameSparks_getGameFriendsList", "GameSparks_getSocialLeaderboardData",
				"Facebook_getRandomInvitableFriend", "GameSparks_getMessagesSummary",
				"GameSparks_CheckForLocalizationUpdate"
			};
			string[] states = {
				"CheckIsComingFromScene", "Init", "LoadAssetBundleResources", "GameSparks_ControllerAvailable",
				"InitTestDataForDebug", "GameSparks_UserIsAlreadyAuthenticated", "GameSparks_Authenticated",
				"LoginDataIsAvailable", "GameSparks_Login", "OpenLoginWindow", "GameSparks_DeviceAuth",
				"GameSparks_DownloadLocalization", "InitAfterDownloadingData", "CheckIsShowMapWithProgress",
				"ShowMapWithProgress", "HideSplashScreen", "ShowStartView", "CheckActiveView",
				"CheckTutorialLocationStartUpStoreView", "CheckTutorialLocationStartUpRankingsView",
				"Check_SocialLeaderboardChanged", "GameSparks_CheckSpecialWindows", "HandleSystemGameActions",
				"ShowStoreView", "ShowRankingsView", "GameSparks_setActivePurchasablePowerUps",
				"GameSparks_PurchasePPUs", "LoadGameScene"
			};
			foreach (string state in states) {
				fsm.AddState(state, state);
			}
			foreach (string state in requests) {
				fsm.AddState(state, state);
			}
			fsm.AddState(Idle);
			fsm.StartState = "CheckIsComingFromScene";

			fsm.AddTransition("CheckIsComingFromScene", "Coming from StartUpScene", "Init");
			fsm.AddTransition("CheckIsComingFromScene", "Coming from MainScene", "Init");
			fsm.AddTransition("CheckIsComingFromScene", "Coming from StartScene", "Init");
			fsm.AddTransition("Init", "FINISHED", "LoadAssetBundleResources");
			fsm.AddTransition("LoadAssetBundleResources", "Resources Loaded", "GameSparks_ControllerAvailable");
			fsm.AddTransition("GameSparks_ControllerAvailable", "YES", "GameSparks_UserIsAlreadyAuthenticated");
			fsm.AddTransition("GameSparks_ControllerAvailable", "NO", "InitTestDataForDebug");
			fsm.AddTransition("InitTestDataForDebug", "FINISHED", "InitAfterDownloadingData");

			// Authentication, when the start-up scene has not signed in.
			fsm.AddTransition("GameSparks_UserIsAlreadyAuthenticated", "YES", requests[0]);
			fsm.AddTransition("GameSparks_UserIsAlreadyAuthenticated", "NO", "GameSparks_Authenticated");
			fsm.AddTransition("GameSparks_Authenticated", "GameSparks: Login", "LoginDataIsAvailable");
			fsm.AddTransition("GameSparks_Authenticated", "GameSparks: DeviceAuth", "GameSparks_DeviceAuth");
			fsm.AddTransition("LoginDataIsAvailable", "GameSparks: Login", "GameSparks_Login");
			fsm.AddTransition("LoginDataIsAvailable", "Show Login Window", "OpenLoginWindow");
			fsm.AddTransition("GameSparks_Login", "GameSparks: Login Successful", requests[0]);
			fsm.AddTransition("OpenLoginWindow", "GameSparks: Login Successful", requests[0]);
			fsm.AddTransition("OpenLoginWindow", "GameSparks: Registration Successful", requests[0]);
			fsm.AddTransition("GameSparks_DeviceAuth", "GameSparks: DeviceAuth Succesful", requests[0]);
			fsm.AddGlobalTransition("GameSparks: NotAuthorized", "LoginDataIsAvailable");

			// The data requests, one after the other.
			for (int i = 0; i + 1 < requests.Length; i++) {
				fsm.AddTransition(requests[i], "GameSparks: Request Successful", requests[i + 1]);
			}
			string localization = requests[requests.Length - 1];
			fsm.AddTransition(localization, "YES", "GameSparks_DownloadLocalization");
			fsm.AddTransition(localization, "NO", "InitAfterDownloadingData");
			fsm.AddTransition("GameSparks_DownloadLocalization", "GameSparks: Request Successful", "InitAfterDownloadingData");

			// The start view.
			fsm.AddTransition("InitAfterDownloadingData", "FINISHED", "CheckIsShowMapWithProgress");
			fsm.AddTransition("CheckIsShowMapWithProgress", "YES", "ShowMapWithProgress");
			fsm.AddTransition("CheckIsShowMapWithProgress", "NO", "HideSplashScreen");
			fsm.AddTransition("ShowMapWithProgress", "DONE", "ShowStartView");
			fsm.AddTransition("HideSplashScreen", "FINISHED", "ShowStartView");
			fsm.AddTransition("ShowStartView", "FINISHED", "CheckActiveView");
			fsm.AddTransition("CheckActiveView", "Is Store View", "CheckTutorialLocationStartUpStoreView");
			fsm.AddTransition("CheckActiveView", "Is Rankings View", "CheckTutorialLocationStartUpRankingsView");
			fsm.AddTransition("CheckTutorialLocationStartUpStoreView", "DONE", "Check_SocialLeaderboardChanged");
			fsm.AddTransition("CheckTutorialLocationStartUpRankingsView", "DONE", "Check_SocialLeaderboardChanged");
			fsm.AddTransition("Check_SocialLeaderboardChanged", "DONE", "GameSparks_CheckSpecialWindows");
			fsm.AddTransition("GameSparks_CheckSpecialWindows", "DONE", "HandleSystemGameActions");
			fsm.AddTransition("HandleSystemGameActions", "DONE", Idle);

			// Idle: the views and the start of a run.
			fsm.AddTransition(Idle, "Go To Store View", "ShowStoreView");
			fsm.AddTransition(Idle, "Go To Rankings View", "ShowRankingsView");
			fsm.AddTransition("ShowStoreView", "FINISHED", Idle);
			fsm.AddTransition("ShowRankingsView", "FINISHED", Idle);
			fsm.AddTransition(Idle, "Start Normal Game", "GameSparks_setActivePurchasablePowerUps");
			fsm.AddTransition("GameSparks_setActivePurchasablePowerUps", "DONE", "GameSparks_PurchasePPUs");
			fsm.AddTransition("GameSparks_PurchasePPUs", "DONE", "LoadGameScene");
		}
	}
}
