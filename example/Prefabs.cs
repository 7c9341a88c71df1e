using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The prefabs: those the code loads by path (Resources.Load), the window manager's window
	/// prefabs (registered under Example/Windows/FIELD) and the assets of the asset bundles the
	/// flow downloads (registered by asset name; the bundle files themselves are blank).
	/// </summary>
	public static class Prefabs
	{
		/// <summary>Each window prefab field of WindowManager and the window component it carries.</summary>
		public static readonly Dictionary<string, string> WindowFields = new Dictionary<string, string> {
			{"prefabGOAlertWindow", "WindowAlert"},
			{"prefabGOAlertWindowBig", "WindowAlert"},
			{"prefabGOLoginWindow", "WindowLogin"},
			{"prefabGOPetsDetailsWindow", "WindowPetDetails"},
			{"prefabGOResultsWindow", "WindowResults"},
			{"prefabGOSummonWindow", "WindowSummon"},
			{"prefabGOLevelUpWindow", "WindowLevelUp"},
			{"prefabGOFusionWindow", "WindowFuse"},
			{"prefabGOInboxWindow", "WindowInbox"},
			{"prefabGORewardWindow", "WindowReward"},
			{"prefabGORewardWindow2", "WindowReward"},
			{"prefabGOLeaderboardResultsWindow", "WindowSocialResults"},
			{"prefabGOFriendpointsWindow", "WindowFriendpoints"},
			{"prefabGONewRankWindow", "WindowNewRank"},
			{"prefabGOBoastScoreWindow", "WindowBoastScore"},
			{"prefabGOTutorialWindow", "WindowTutorial"},
			{"prefabGODailyMissionWindow", "WindowDailyMission"},
			{"prefabGOOptionsWindow", "WindowOptions"},
			{"prefabGOShopWindow", "WindowShop"},
			{"prefabGOConfirmWindow", "WindowConfirm"},
			{"prefabGOThankYouWindow", "WindowThankYou"},
			{"prefabGOCalendarWindow", "WindowCalendar"},
			{"prefabGOInputTextWindow", "WindowInputText"},
			{"prefabGOActiveEventsWindow", "WindowActiveEvents"},
			{"prefabGOInviteFacebookFriendsWindow", "WindowInviteFacebookFriends"},
			{"prefabGOFriendDetailsWindow", "WindowFriendDetails"},
			{"prefabGOConfirmWindowBig", "WindowConfirm"},
			{"prefabGOPauseWindow", "WindowConfirm"},
			{"prefabGOLiveStockWindow", "WindowLiveStock"},
			{"prefabGOLevelUpOverviewWindow", "WindowLevelUpOverview"},
			{"prefabGOMissionsWindow", "WindowMissions"},
			{"prefabGOActiveMissionsWindow", "WindowActiveMissions"},
			{"prefabGONewHighscoreWindow", "WindowNewHighscore"},
			{"prefabGOSendGiftBoxsWindow", "WindowFriendGiftRequest"},
			{"prefabGOAskForHeartsWindow", "WindowFriendGiftRequest"},
			{"prefabGOFacebookLoginWindow", "WindowFacebookLogin"},
			{"prefabGOWatchRewardedVideoWindow", "WindowWatchRewardedVideo"},
			{"prefabGODailyLeagueFinishedContestWindow", "WindowDailyLeagueFinishedContest"},
			{"prefabGOLeaderboardsWindow", "WindowLeaderboards"},
			{"prefabGOCountrySelectorWindow", "WindowCountrySelector"},
		};

		public const string MasterAudioWrapperPath = "Example/MasterAudioWrapper";

		public static string WindowPath(string field)
		{
			return "Example/Windows/" + field;
		}

		/// <summary>
		/// The assets in the downloaded bundles, by name: the preview sprite collections (one per
		/// tk2d platform), the map, and the character, mount and pets of the answers' store.
		/// </summary>
		public static readonly string[] PreviewCollections = {"SCPetPreview", "SCCharacterPreview", "SCMountPreview"};
		public static readonly string[] Characters = {"CharNosferatu", "CharVampiress"};
		public static readonly string[] Mounts = {"MountBat", "MountWolf"};
		public static readonly string[] FlyingPets = {"PetRaven"};
		public static readonly string[] RunningPets = {"PetPug", "PetRat"};

		public static void Register()
		{
			// Loaded by path.
			StandIn.RegisterPrefab("Prefabs/GameSparksManager", GameSparksManager);
			StandIn.RegisterPrefab("Prefabs/Misc/TextFont1", () => Text("TextFont1"));
			StandIn.RegisterPrefab("Prefabs/Misc/TextFont2", () => Text("TextFont2"));
			StandIn.RegisterPrefab("Prefabs/Interface/TutorialManager", TutorialManagerPrefab);
			StandIn.RegisterPrefab("Prefabs/Interface/PopUpMapLocation", () => MapPopUp<PopUpMapLocation>("buttonClaim", "OnButtonClaimPressed"));
			StandIn.RegisterPrefab("Prefabs/Interface/PopUpMapCinema", () => MapPopUp<PopUpMapCinema>("buttonWatch", "ButtonWatchPressed"));
			// The buttons that a window (and a tutorial step's window) adds from data.
			foreach (string name in new[] {"ButtonTextLarge", "ButtonTextMedium", "ButtonTextSmall", "ButtonRun", "ButtonFacebookLogin"}) {
				StandIn.RegisterPrefab("Prefabs/Misc/" + name, () => Parts.Button(new GameObject(name), null, null).gameObject);
			}
			StandIn.RegisterPrefab("Prefabs/Pets/Misc/PetShadow", () => One<tk2dSprite>("PetShadow"));
			StandIn.RegisterPrefab(MasterAudioWrapperPath, () => One<MasterAudioWrapper>("MasterAudioWrapper"));
			StandIn.RegisterPrefab("NosferatuSettings", ProjectSettings);

			// The window manager's windows.
			foreach (KeyValuePair<string, string> entry in WindowFields) {
				string typeName = entry.Value;
				string field = entry.Key;
				StandIn.RegisterPrefab(WindowPath(field), () => WindowParts.ForField(field, WindowPrefab(typeName)));
			}

			// The asset bundles' contents.
			foreach (string collection in PreviewCollections) {
				foreach (string platform in new[] {"1x", "2x", "4x"}) {
					string name = collection + "@" + platform;
					StandIn.RegisterPrefab(name, () => One<tk2dSpriteCollectionData>(name));
				}
			}
			StandIn.RegisterPrefab("MapAsset", MapAsset);
			foreach (string name in Characters) {
				StandIn.RegisterPrefab(name, () => Model(One<SkeletonAnimation>(name).GetComponent<SkeletonAnimation>(), name));
			}
			foreach (string name in Mounts) {
				StandIn.RegisterPrefab(name, () => Mount(name));
			}
			foreach (string name in FlyingPets) {
				StandIn.RegisterPrefab(name, () => Pet(name, PetType.FlyingPet));
			}
			foreach (string name in RunningPets) {
				StandIn.RegisterPrefab(name, () => Pet(name, PetType.RunningPet));
			}
		}

		internal static GameObject One<T>(string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.AddComponent<T>();
			return go;
		}

		static GameObject Text(string name)
		{
			return One<tk2dTextMesh>(name);
		}

		/// <summary>The project's settings asset (a Resources asset, not a prefab): tracking on, every other value at its default.</summary>
		static SWProjectSettings ProjectSettings()
		{
			SWProjectSettings settings = ScriptableObject.CreateInstance<SWProjectSettings>();
			Parts.Set(settings, "_enableTracking", true);
			return settings;
		}

		/// <summary>A Spine model: its skeleton data named after the art it shows.</summary>
		static GameObject Model(SkeletonAnimation skeleton, string name)
		{
			skeleton.skeletonDataAsset.name = name;
			return skeleton.gameObject;
		}

		/// <summary>
		/// The tutorial manager: all it shows sits under its content (the overlay, the hole with its
		/// colliders, the finger, the highlight, the tutor window with its texts and portraits, the
		/// explanation window with its sign), so hiding the content hides the step.
		/// </summary>
		static GameObject TutorialManagerPrefab()
		{
			GameObject go = One<TutorialManager>("TutorialManager");
			TutorialManager tm = go.GetComponent<TutorialManager>();
			Parts.Under(tm, tm.goContent.transform, "transformSphere", "background", "topCollider", "bottomCollider",
				"leftCollider", "rightCollider", "goWindow", "goExplanationSign", "tutFingerController",
				"transformHighlight", "goExplanationWindow");
			Parts.Under(tm, tm.goWindow.transform, "backgroundWindow", "textWindowDescription", "textWindowIndicator",
				"goTutor1", "goTutor2");
			Parts.Under(tm, tm.goExplanationWindow.transform, "textExplanationWindowDescription");
			return go;
		}

		/// <summary>
		/// A map pop-up: the close area (a collider stretched over the screen) and the close button
		/// close it, its action button (a location's claim, the cinema's watch) sends method; the
		/// cinema's next reward sits on a row of its own.
		/// </summary>
		static GameObject MapPopUp<T>(string button, string method) where T : PopUp
		{
			GameObject go = One<T>(typeof(T).Name);
			T popUp = go.GetComponent<T>();
			Parts.Button(popUp._CloseArea.gameObject, go, "OnCloseCallback");
			Parts.Button(popUp._closeButtonX.gameObject, go, "OnCloseCallback");
			Parts.Button(popUp, button, go, method);
			if (popUp is PopUpMapCinema cinema) {
				Parts.Under(cinema, Parts.Make("nextRewardRow", go.transform).transform, "nextReward", "textNextReward");
			}
			return go;
		}

		/// <summary>The GameSparks manager: the SDK object, the controller and Facebook.</summary>
		static GameObject GameSparksManager()
		{
			GameObject go = new GameObject("GameSparksManager");
			GameSparksUnity gsu = go.AddComponent<GameSparksUnity>();
			GameSparksController gsc = go.AddComponent<GameSparksController>();
			FacebookController fbc = go.AddComponent<FacebookController>();
			// Wired to each other on the same object; the start scene controller is set at run time.
			Parts.Clear(gsc, "gsu");
			Parts.Clear(fbc, "gsc");
			Parts.Unset(fbc, "ssc");
			gsc.gsu = gsu;
			fbc.gsc = gsc;
			return go;
		}

		/// <summary>
		/// The map's asset: two stacked tiles (sprites whose renderers give the tile size) and the
		/// path, a spline through one node per location of the answers' map data (n0, n1, n2).
		/// </summary>
		public static GameObject MapAsset()
		{
			GameObject go = new GameObject("MapAsset");
			MapAssetController mac = go.AddComponent<MapAssetController>();
			GameObject tiles = Parts.Make("Tiles", go.transform);
			mac.mapTiles = new tk2dSprite[2];
			for (int i = 0; i < mac.mapTiles.Length; i++) {
				GameObject tile = Parts.Make("MapTile" + (i + 1), tiles.transform);
				tile.transform.localPosition = new Vector3(0f, i * 30f, 0f);
				mac.mapTiles[i] = tile.AddComponent<tk2dSprite>();
				tile.GetComponent<Renderer>().localBounds = new Bounds(Vector3.zero, new Vector3(20f, 30f, 0f));
			}
			GameObject path = Parts.Make("MapPath", go.transform);
			Spline spline = path.AddComponent<Spline>();
			spline.SplineNodes = new SplineNode[3];
			for (int i = 0; i < spline.SplineNodes.Length; i++) {
				GameObject node = Parts.Make("Node" + i, path.transform);
				node.transform.localPosition = new Vector3(i % 2 == 0 ? -4f : 4f, -10f + i * 25f, 0f);
				spline.SplineNodes[i] = node.AddComponent<SplineNode>();
			}
			mac.mapPathController = path.AddComponent<MapPathController>();
			mac.mapPathController.spline = spline;
			return go;
		}

		static GameObject Mount(string name)
		{
			GameObject go = new GameObject(name);
			MountController mount = go.AddComponent<MountController>();
			// The player that rides it is set in the game scene; the start scene only shows it.
			Parts.Unset(mount, "pc");
			// The shield the player wears on it, at its natural size.
			mount.scaleShield = Vector3.one;
			Model(mount.skeletonMount, name);
			return go;
		}

		static GameObject Pet(string name, PetType type)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<PetController>().petType = type;
			// A running pet runs on the ground with its own character controller.
			if (type == PetType.RunningPet) {
				go.AddComponent<CharacterController>();
			}
			Model(Parts.Make("Skeleton", go.transform).AddComponent<SkeletonAnimation>(), name);
			return go;
		}

		/// <summary>
		/// A window prefab: the window component, its links to other windows unset (the window
		/// manager links a window when it opens; a window finds the manager when it wakes), and its buttons with a collider and label; a button named
		/// buttonX sends ButtonXPressed when the window has it, the close button ButtonCancelPressed.
		/// </summary>
		static GameObject WindowPrefab(string typeName)
		{
			Type type = typeof(Window).Assembly.GetType(typeName);
			GameObject go = new GameObject(typeName);
			Window window = (Window)go.AddComponent(type);
			foreach (string link in new[] {"nextWindow", "prevWindow", "parentWindow", "childWindow", "windowManager"}) {
				Parts.Unset(window, link);
			}
			Parts.Collider(window.lockMask.gameObject);
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
					if (field.FieldType != typeof(tk2dUIItem) || !field.Name.StartsWith("button") || field.Name.Length < 7) {
						continue;
					}
					tk2dUIItem item = field.GetValue(window) as tk2dUIItem;
					if (item == null) {
						continue;
					}
					string method = field.Name == "buttonCloseX" ? "ButtonCancelPressed"
						: "Button" + char.ToUpperInvariant(field.Name[6]) + field.Name.Substring(7) + "Pressed";
					Parts.Button(item.gameObject, go, Parts.HasMethod(go, method) ? method : null);
					// Tab buttons show which tab is selected.
					if (field.Name.StartsWith("buttonTab")) {
						item.gameObject.AddComponent<SWUISelectableItem>();
					}
				}
			}
			if (window is WindowResults results) {
				ResultsWindowParts(results);
			}
			WindowParts.Add(window);
			return go;
		}

		/// <summary>
		/// The results window's parts: the rows that Init hides or clears as a whole (the treasure
		/// row, the mount's level bar, each pet's stars), the labels of the advantage hints, the
		/// buttons whose methods are not named after them (Back is ButtonOkPressed), the share button
		/// with its label, and the ticker of the finished missions with its scroller.
		/// </summary>
		static void ResultsWindowParts(WindowResults results)
		{
			GameObject go = results.gameObject;
			Parts.Own<MessageDisplayController>(results, "messageDisplay", go.transform);
			foreach (string field in new[] {"textTreasureFound", "progBarMountLevel", "starRunningPet", "starFlyingPet"}) {
				Parts.Under(results, Parts.Make(field + "Row", go.transform).transform, field);
			}
			Parts.Under(results, results.textTreasureFound.transform.parent, "rewardTreasure");
			Parts.Under(results, results.progBarMountLevel.transform.parent, "textProgressMountLevel");
			foreach (GameObject hint in new[] {results.goMountAdvantageDescription, results.goPetsAdvantageDescription, results.goItemsAdvantageDescription}) {
				Parts.Label(hint);
			}
			Parts.Button(results.buttonBack.gameObject, go, "ButtonOkPressed");
			Parts.Button(results.buttonCharacter.gameObject, go, "ButtonCharacters");
			Parts.Button(results.buttonMount.gameObject, go, "ButtonMounts");
			Parts.Button(results.buttonPet.gameObject, go, "ButtonPets");
			Parts.Button(results.buttonItem.gameObject, go, "ButtonItems");
			Parts.Button(results.buttonBuyCoins.gameObject, go, "ButtonOpenShop");
			Parts.Under(results, results.buttonBuyCoins.transform, "textBuyCoins");
			Parts.Under(results, results.buttonAgain.transform, "textHearts");
			GameObject share = Parts.Make("buttonShare", go.transform);
			Parts.Under(results, share.transform, "textButtonShare");
			Parts.Button(share, go, "ButtonSharePressed");
		}
	}
}
