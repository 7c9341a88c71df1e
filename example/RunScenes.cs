using System;
using PathologicalGames;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The scenes of a run: TransitionScene (loads the account, the active power-ups and the level,
	/// then loads GameScene additively and slides out) and GameScene (the run, the game over, the
	/// results), with their FSM graphs, and the run's prefabs (RunPrefabs).
	/// As in Scenes, each builder sets only the fields that must point at the scene's shared
	/// objects; the engine stand-in gives the other fields blank placeholders at the end of the
	/// build. A field that the scene leaves unwired gets Parts.Unset.
	/// </summary>
	public static class RunScenes
	{
		public const string TransitionScene = "TransitionScene";
		public const string GameScene = "GameScene";
		public const string Running = "Running";
		public const string Results = "Results";

		/// <summary>Top of the death zone: well below the level, which the runner falls through.</summary>
		public const float DeathZoneTop = -902f;

		public static void Register()
		{
			StandIn.RegisterScene(TransitionScene, BuildTransitionScene);
			StandIn.RegisterScene(GameScene, BuildGameScene);
			RunPrefabs.Register();
		}

		public static PlayMakerFSM GameSceneFsm {
			get {
				GameSceneController gsc = UnityEngine.Object.FindObjectOfType(typeof(GameSceneController)) as GameSceneController;
				return gsc == null ? null : gsc.GetComponent<PlayMakerFSM>();
			}
		}

		//===================================
		// TransitionScene
		//===================================

		/// <summary>
		/// The transition scene: its controller on the root that slides out (with the background,
		/// the tip window and the progress bar under it), its 2D camera and its main camera (both
		/// destroyed by the controller once GameScene is there) and the PlayMakerGUI.
		/// The main camera is not tagged MainCamera, so that the game scene's objects, which wake
		/// while both scenes are loaded, find their own camera by that tag.
		/// </summary>
		static void BuildTransitionScene()
		{
			GameObject goCam2d = Parts.Make("tk2dCamera");
			goCam2d.AddComponent<Camera>();
			tk2dCamera cam2d = goCam2d.AddComponent<tk2dCamera>();
			GameObject goMainCam = Parts.Make("Main Camera");
			Camera mainCam = goMainCam.AddComponent<Camera>();
			PlayMakerGUI pmGUI = Parts.Make("PlayMakerGUI").AddComponent<PlayMakerGUI>();

			GameObject go = Parts.Make("TransitionScene");
			TransitionSceneController tsc = go.AddComponent<TransitionSceneController>();
			tsc.Cam2d = cam2d;
			tsc.MainCam = mainCam;
			tsc.pmGUI = pmGUI;

			// The background slides the scene out by its renderer's width.
			GameObject goBackground = Parts.Make("background", go.transform);
			tsc.background = goBackground.AddComponent<tk2dSprite>();
			goBackground.AddComponent<MeshRenderer>();

			GameObject goProgress = Parts.Make("Progress", go.transform);
			tsc.GOProgress = goProgress;
			tsc.pbLoading = Parts.Make("pbLoading", goProgress.transform).AddComponent<tk2dUIProgressBar>();
			tsc.textProgress = Parts.Make("textProgress", goProgress.transform).AddComponent<tk2dTextMesh>();
			tsc.textStatus = Parts.Make("textStatus", goProgress.transform).AddComponent<tk2dTextMesh>();

			GameObject goTip = Parts.Make("TipWindow", go.transform);
			tsc.GOTipWindow = goTip;
			tsc.textHeadlineTips = Parts.Make("textHeadlineTips", goTip.transform).AddComponent<tk2dTextMesh>();
			tsc.textTipDesc = Parts.Make("textTipDesc", goTip.transform).AddComponent<tk2dTextMesh>();

			TransitionFsm(go.AddComponent<PlayMakerFSM>());
		}

		/// <summary>
		/// Init → CheckComingFromScene: COMES_FROM_STARTSCENE → GameSparks_getUserAccountDetails →
		/// GameSparks_getPPUData, COMES_FROM_MAINSCENE (a restart, whose start request has already
		/// brought the account up to date) → GameSparks_getPPUData; then GameSparks_getLevelData →
		/// LoadNextScene (GameScene, additively) → GameSceneLoaded, where the scene waits for the
		/// game scene to slide it out (LevelGenerator.RemoveTransitionScene).
		/// </summary>
		public static void TransitionFsm(PlayMakerFSM fsm)
		{
			foreach (string state in new[] {
				"Init", "CheckComingFromScene", "GameSparks_getUserAccountDetails", "GameSparks_getPPUData",
				"GameSparks_getLevelData", "LoadNextScene"
			}) {
				fsm.AddState(state, state);
			}
			fsm.AddState("GameSceneLoaded");
			fsm.StartState = "Init";

			const string success = "GameSparks: Request Successful";
			fsm.AddTransition("Init", "FINISHED", "CheckComingFromScene");
			fsm.AddTransition("CheckComingFromScene", "COMES_FROM_STARTSCENE", "GameSparks_getUserAccountDetails");
			fsm.AddTransition("CheckComingFromScene", "COMES_FROM_MAINSCENE", "GameSparks_getPPUData");
			fsm.AddTransition("GameSparks_getUserAccountDetails", success, "GameSparks_getPPUData");
			fsm.AddTransition("GameSparks_getPPUData", success, "GameSparks_getLevelData");
			fsm.AddTransition("GameSparks_getLevelData", success, "LoadNextScene");
			fsm.AddTransition("LoadNextScene", "FINISHED", "GameSceneLoaded");
		}

		//===================================
		// GameScene
		//===================================

		/// <summary>
		/// The game scene. Its FSM sits on the object "LevelGenerator", which carries both the
		/// LevelGenerator and the GameSceneController, as the FSM's states call methods of both.
		/// </summary>
		static void BuildGameScene()
		{
			// Cameras: the main camera follows the player (camera2d); the GUI camera carries the HUD.
			GameObject goMainCam = Parts.Make("MainCamera");
			goMainCam.tag = "MainCamera";
			goMainCam.transform.position = new Vector3(0f, 0f, -10f);
			goMainCam.AddComponent<Camera>();
			camera2d cam2d = goMainCam.AddComponent<camera2d>();

			GameObject goGuiCam = Parts.Make("guiCameraGS");
			goGuiCam.AddComponent<Camera>();
			goGuiCam.AddComponent<tk2dCamera>();

			// Master Audio with its playlist controller (the run's music and its slow-down on death).
			Scenes.Audio();

			GameObject gameLayer = Parts.Make("GameLayer");
			GameObject tempContainer = Parts.Make("TempContainer");
			tempContainer.tag = "TempContainer";

			// The player: character controller, foot, body (taking the enemies' hits) and coin colliders.
			GameObject goPlayer = Parts.Make("playerController", gameLayer.transform);
			goPlayer.transform.localPosition = new Vector3(1.5f, 0f, 0f);
			goPlayer.AddComponent<CharacterController>();
			playerController pc = goPlayer.AddComponent<playerController>();
			pc.footCollider = ChildCollider(goPlayer, "footCollider", new Vector3(0f, -0.9f, 0f), new Vector3(0.6f, 0.2f, 1f));
			pc.bodyCollider = ChildCollider(goPlayer, "bodyCollider", new Vector3(0f, 0f, 0f), new Vector3(0.8f, 1.6f, 1f));
			pc.coinCollider = ChildCollider(goPlayer, "coinCollider", new Vector3(0f, 0f, 0f), new Vector3(1.2f, 2f, 1f));
			pc.bodyCollider.gameObject.AddComponent<BodyColliderController>();
			pc.cam2d = cam2d;
			cam2d.target = goPlayer;
			// The dash effect, a sprite animation shown while dashing.
			pc.goDashEffect = Parts.Make("goDashEffect", goPlayer.transform, false);
			pc.goDashEffect.AddComponent<tk2dSpriteAnimator>();
			// The mount and the pets come from the user's choice (LoadCharacters); the scene has none.
			Parts.Unset(pc, "mountController");
			Parts.Unset(pc, "flyingPet");
			Parts.Unset(pc, "runningPet");

			// The player's shadow, found by name.
			GameObject goShadow = Parts.Make("shadowNosferatu", gameLayer.transform);
			goShadow.AddComponent<tk2dSprite>();
			ShadowController shadow = goShadow.AddComponent<ShadowController>();
			shadow.pc = pc;
			pc.shadowController = shadow;

			// The pattern layer, with its background parallax and the dummy start pattern that
			// LevelGenerator removes when it starts.
			GameObject goPatterns = Parts.Make("PatternLayer", gameLayer.transform);
			PatternLayerController plc = goPatterns.AddComponent<PatternLayerController>();
			plc.backgroundParallaxController = Parts.Make("BackgroundParallax", goPatterns.transform).AddComponent<ParallaxController>();
			GameObject goDummy = RunPrefabs.Pattern("DummyStartPattern");
			goDummy.transform.parent = goPatterns.transform;
			PatternController dummy = goDummy.GetComponent<PatternController>();
			dummy.isStartPattern = true;
			plc.listActivePatterns = new System.Collections.Generic.List<PatternController> {dummy};

			GameObject goHud = Parts.Make("HUD", goGuiCam.transform);
			HudController hud = goHud.AddComponent<HudController>();
			pc.hud = hud;

			Parts.Make("FlyingMode", goMainCam.transform).AddComponent<FlyingModeController>();

			// The death animation screen, sized by its 2D collider; GameSceneController hides it.
			GameObject goDeath = Parts.Make("DeathAnimation", goGuiCam.transform);
			goDeath.AddComponent<BoxCollider2D>().size = new Vector2(10f, 6f);
			DeathAnimationController dac = goDeath.AddComponent<DeathAnimationController>();

			// The pools: PatternsPool, MiscPool, EnemiesPool, ParticlesPool (named by their objects).
			SpawnPool misc = null;
			SpawnPool enemies = null;
			SpawnPool particles = null;
			foreach (string name in new[] {"Patterns", "Misc", "Enemies", "Particles"}) {
				SpawnPool pool = Parts.Make(name + "Pool").AddComponent<SpawnPool>();
				if (name == "Misc") {
					misc = pool;
				} else if (name == "Enemies") {
					enemies = pool;
				} else if (name == "Particles") {
					particles = pool;
				}
			}
			RunPrefabs.FillPools(misc, enemies, particles);

			// LevelGenerator and GameSceneController, and the FSM that runs them.
			GameObject goLg = Parts.Make("LevelGenerator", gameLayer.transform);
			LevelGenerator lg = goLg.AddComponent<LevelGenerator>();
			lg.plc = plc;
			lg.pc = pc;
			lg.hudController = hud;
			plc.lg = lg;
			GameSceneController gsc = goLg.AddComponent<GameSceneController>();
			gsc.pc = pc;
			gsc.plc = plc;
			gsc.deathAnimationController = dac;
			GameSparksController gameSparks = UnityEngine.Object.FindObjectOfType(typeof(GameSparksController)) as GameSparksController;
			if (gameSparks != null) {
				gsc.gsc = gameSparks;
			} else {
				Parts.Unset(gsc, "gsc");
			}
			MasterAudioWrapper maw = UnityEngine.Object.FindObjectOfType(typeof(MasterAudioWrapper)) as MasterAudioWrapper;
			if (maw != null) {
				gsc.refMAWPrefab = maw;
			}
			GameFsm(goLg.AddComponent<PlayMakerFSM>());

			// A trigger below the level: the runner falls into it and the run ends.
			GameObject goDeathZone = Parts.Make("DeathZone");
			goDeathZone.transform.position = new Vector3(0f, DeathZoneTop - 500f, 0f);
			BoxCollider zone = goDeathZone.AddComponent<BoxCollider>();
			zone.isTrigger = true;
			zone.size = new Vector3(1000000f, 1000f, 1000f);
			goDeathZone.AddComponent<DeathZoneController>();

			// Last, so that the FSM above has entered its start state when SCENE_INIT_DONE comes.
			Parts.Make("SceneInitDone").AddComponent<SceneInitDoneScript>();
		}

		static BoxCollider ChildCollider(GameObject parent, string name, Vector3 position, Vector3 size)
		{
			GameObject go = Parts.Make(name, parent.transform);
			go.transform.localPosition = position;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = size;
			return box;
		}

		/// <summary>
		/// SCENE_INIT_DONE → preInit → PreloadSpawnPools (DONE) → LoadCharacters (DONE) →
		/// PopulatePatternList → init → RemoveTransitionScene → Running.
		/// Running: DEATH_BY_DEATHZONE, DEATH_BY_COLLISION, DEATH_BY_OUTOFBOUNDS → GameOver
		/// (RESET: resurrected or relayed → Running; FINAL GAME OVER →) GameSparks_GetGameResults →
		/// ShowDeathAnimationScene (DONE) → GameSparks_GetMessageList → ShowResultsWindow → Results.
		/// Results: CLOSE_RESULTSWINDOW → QuitScene (the start scene); RESTART_GAME → RestartGame
		/// (ERROR: no hearts or funds → Results; DONE →) GameSparks_setActivePurchasablePowerUps →
		/// GameSparks_PurchasePPUs → ReloadScene (the transition scene).
		/// </summary>
		public static void GameFsm(PlayMakerFSM fsm)
		{
			foreach (string state in new[] {
				"preInit", "PreloadSpawnPools", "LoadCharacters", "PopulatePatternList", "init", "RemoveTransitionScene",
				"GameOver", "GameSparks_GetGameResults", "ShowDeathAnimationScene", "GameSparks_GetMessageList",
				"ShowResultsWindow", "QuitScene", "RestartGame", "GameSparks_setActivePurchasablePowerUps",
				"GameSparks_PurchasePPUs", "ReloadScene"
			}) {
				fsm.AddState(state, state);
			}
			fsm.AddState("WaitForSceneInit");
			fsm.AddState(Running);
			fsm.AddState(Results);
			fsm.StartState = "WaitForSceneInit";

			const string success = "GameSparks: Request Successful";
			fsm.AddTransition("WaitForSceneInit", "SCENE_INIT_DONE", "preInit");
			fsm.AddTransition("preInit", "FINISHED", "PreloadSpawnPools");
			fsm.AddTransition("PreloadSpawnPools", "DONE", "LoadCharacters");
			fsm.AddTransition("LoadCharacters", "DONE", "PopulatePatternList");
			fsm.AddTransition("PopulatePatternList", "FINISHED", "init");
			fsm.AddTransition("init", "FINISHED", "RemoveTransitionScene");
			fsm.AddTransition("RemoveTransitionScene", "FINISHED", Running);

			foreach (string death in new[] {"DEATH_BY_DEATHZONE", "DEATH_BY_COLLISION", "DEATH_BY_OUTOFBOUNDS"}) {
				fsm.AddTransition(Running, death, "GameOver");
			}
			fsm.AddTransition("GameOver", "RESET", Running);
			fsm.AddTransition("GameOver", "FINAL GAME OVER", "GameSparks_GetGameResults");
			fsm.AddTransition("GameSparks_GetGameResults", success, "ShowDeathAnimationScene");
			fsm.AddTransition("ShowDeathAnimationScene", "DONE", "GameSparks_GetMessageList");
			fsm.AddTransition("GameSparks_GetMessageList", success, "ShowResultsWindow");
			fsm.AddTransition("ShowResultsWindow", "FINISHED", Results);

			fsm.AddTransition(Results, "CLOSE_RESULTSWINDOW", "QuitScene");
			fsm.AddTransition(Results, "RESTART_GAME", "RestartGame");
			fsm.AddTransition("RestartGame", "ERROR", Results);
			fsm.AddTransition("RestartGame", "DONE", "GameSparks_setActivePurchasablePowerUps");
			fsm.AddTransition("GameSparks_setActivePurchasablePowerUps", "DONE", "GameSparks_PurchasePPUs");
			fsm.AddTransition("GameSparks_PurchasePPUs", "DONE", "ReloadScene");
		}
	}
}
