/*
 * Sets up the player at scene start, loads its character, mount and pets from asset bundles, and
 * drives each frame of the run. Start records screen-dependent flight sensitivity and the original
 * local transforms of the effects and colliders, so that mount changes can restore them later. It
 * also looks up the shared scene objects. LoadCharacters runs a coroutine that loads bundles in a
 * fixed order: character, optional relay character, mount, flying pet, running pet. The coroutine
 * reports progress and broadcasts the FSM event DONE at the end, but it stops early without DONE
 * if a required bundle path is null or missing. Update advances effect timers, lets MovementUpdate
 * dispatch on gameMode and moveMode, then aligns rotation to the motion. The death methods set
 * deathType, which ShowDeath reads to pick its animation before it broadcasts FINAL GAME OVER.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System;

using DarkTonic.MasterAudio;


#region Character Movement
public partial class playerController : MonoBehaviour{
	void Start()
	{
		// The screen size lives in shared SWGM.constants, so it is read from the tk2dCamera pixel
		// rect only while its stored height is still zero; later runs reuse the stored value.
		if(SWGM.constants.screenSizeInPixel.y == 0)
		{
			Rect rectScreen = (FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera).ScreenCamera.pixelRect;
			SWGM.constants.screenSizeInPixel = new Vector2(rectScreen.width, rectScreen.height);
		}
		
		SWDebug.Log("Screen height:" + SWGM.constants.screenSizeInPixel.y);
		// Sensitivity is inversely proportional to screen height, so a drag over the same fraction
		// of the screen gives the same vertical speed. For a 768-pixel-high screen this is 1536 /
		// 768 * 0.4 = 0.8, and for 1536 pixels it is 0.4. FlyingMode_MoveFlyer multiplies the
		// touch delta by this value.
		flightModeSensitivity = 1536f / SWGM.constants.screenSizeInPixel.y * 0.4f;
		SWDebug.Log("Sensitivity:" + flightModeSensitivity);
		
		// Bit mask with only the GroundLayer bit set; the downward raycasts in dash, running,
		// grounding and downhill movement pass it so they hit ground colliders only.
		groundLayerMask = 1 << LayerMask.NameToLayer("GroundLayer");
		
		// These original local transforms are captured before any mount is assigned. AssignMount
		// overwrites them with mount-specific offsets, and changeMount writes these stored values
		// back when the mount is removed.
		origDashPosition = goDashEffect.transform.localPosition;
		origDashScale = goDashEffect.transform.localScale;
		
		offsetFootCollider = footCollider.transform.localPosition;
		scaleFootCollider = footCollider.transform.localScale;
		offsetBodyCollider = bodyCollider.transform.localPosition;
		scaleBodyCollider = bodyCollider.transform.localScale;
		
		origShieldPosition = goShield.transform.localPosition;
		origShieldScale = goShield.transform.localScale;
		origDizzyOffset = goDizzyEffect.transform.localPosition;
		origMagnetPosition = goMagnet.transform.localPosition;
		
		characterController = GetComponent<CharacterController>();
		// A skeleton already under the player, if present, supplies offsetBoneAnimation, which
		// changeMount restores after detaching the rider from a mount.
		skeletonAnimation = gameObject.GetComponentInChildren<SkeletonAnimation>();
		if(skeletonAnimation != null)
			offsetBoneAnimation = skeletonAnimation.transform.localPosition;
		
		// Requires a scene object named shadowNosferatu with a ShadowController and a
		// FlyingModeController somewhere in the scene. The flying-mode view starts hidden and is
		// only shown when the lift-off into flight completes.
		shadowController = GameObject.Find("shadowNosferatu").GetComponent<ShadowController>();
		hud = FindObjectOfType(typeof(HudController)) as HudController;
		tempContainerTransform = SWGM.shared.tempContainerTransform;
		flyingModeController = FindObjectOfType(typeof(FlyingModeController)) as FlyingModeController;
		flyingModeController.Hide();
		
		if(SWGM.shared.isGameSceneStandalone)
			SWGM.shared.InitSingletonsTestData();
		
		// The camera starts on the player's position before any movement happens.
		cam2d.transform.position = transform.position;
		
		SWDebug.Log("ValidatorPoints: " + validatorPoints);
		
		// Post effects such as sepia on death and resurrection are only started later if an
		// EchoPFXManager existed when Start ran.
		if(FindObjectOfType<EchoPFXManager>() != null)
			isPostFxActive = true;
		
		// On low-spec settings the giant effects and the jump trail are destroyed outright, and
		// trailJumpEffect is nulled so EnableJumpTrail and OnDestroy skip it. Otherwise they are
		// only disabled, and the trail's time is set to 0 so it draws nothing until
		// EnableJumpTrail tweens it up.
		if(SWGM.shared.OptionsLowSpecsEnabled)
		{
			Destroy(goGiantEffect);
			Destroy(goGiantEffectMount);
			Destroy(trailJumpEffect.gameObject);
			trailJumpEffect = null;
		}
		else
		{
			if(goGiantEffect != null)
				goGiantEffect.SetActive(false);
			if(goGiantEffectMount != null)
				goGiantEffectMount.SetActive(false);
			if(trailJumpEffect != null)
				trailJumpEffect.time = 0;
		}
		
		// Reads the enemy score buff from user data once for this run.
		buffValues.Init();
	}
	
	/// <summary>
	/// Only used to call the FSM action event "DONE" when all asset bundles for the characters and the mount
	/// have been loaded 
	/// </summary>
	public void LoadCharacters()
	{
		StartCoroutine(LoadCharactersAndCompanionsAsync());
	}
	
	/// <summary>
	/// Coroutine behind LoadCharacters. For each bundle it waits for the WWW read, loads the named
	/// prefab asynchronously, instantiates it and unloads the bundle with false, so the
	/// instantiated objects keep their assets. Progress goes 0, 0.25, 0.5, 0.75 and 1.0 as the
	/// stages pass. Any yield break ends the coroutine before the DONE broadcast, so the FSM
	/// waiting on it does not advance.
	/// </summary>
	private IEnumerator LoadCharactersAndCompanionsAsync()
    {
		if(SWGM.shared.tsc != null)
			SWGM.shared.tsc.SetProgress(0.0f);
		
		string scCharacter = SWUserData.shared.GetCurrentCharacterShortCode();
		
		string pathBundleChar = SWUserData.shared.GetCharacterAssetBundlePath(scCharacter);
		
		if(pathBundleChar == null)	
		{
			yield break;
		}
		
		if(!ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundleChar))
		{
			Debug.Log("File not found:" + pathBundleChar);
			
			yield break;	
		}
		
		// The bundle path is read through WWW, and the yield below resumes once the read has
		// finished.
		WWW wwwChar = new WWW(pathBundleChar);
		
        yield return wwwChar; // Wait for download to complete
	
		AssetBundleRequest requestChar = wwwChar.assetBundle.LoadAssetAsync(SWUserData.shared.GetCharacterPrefabNameInAssetBundle(scCharacter),typeof(GameObject));
		
		yield return requestChar;
		
		GameObject goCharacter = (GameObject)Instantiate(requestChar.asset); 	
		
		// The prefab's own local x and y are kept after parenting to the player; scale is reset to
		// 1 and z is set to -0.5.
		Vector3 pos = goCharacter.transform.localPosition;
		goCharacter.transform.parent = this.transform;
		goCharacter.transform.localScale = new Vector3(1,1,1);
		goCharacter.transform.localPosition = new Vector3(pos.x, pos.y, -0.5f);
		
		// A skeleton that existed under the player at Start is destroyed and replaced by the
		// freshly loaded one.
		if(skeletonAnimation != null)
			Destroy(skeletonAnimation.gameObject);
	
		skeletonAnimation = goCharacter.GetComponent<SkeletonAnimation>();
		
		if(skeletonAnimation != null)	
		{
			skeletonAnimation.skeleton.SetSkin(SWUserData.shared.GetCharacterAnimationSkin());
			skeletonAnimation.skeleton.SetSlotsToSetupPose();
		}
		
		if(SWGM.shared.tsc != null)
			SWGM.shared.tsc.SetProgress(0.25f);
		SWDebug.Log("AB: Character loaded!");
		
		// The relay character comes from the same character bundle and has to be loaded before
		// that bundle is unloaded below. It stays inactive until CheckForRelay swaps it in through
		// ChangeRelayCharacter. Strings of four characters or fewer count as no relay, the same
		// test CheckForRelay uses.
		string relayCharacter = SWUserData.shared.ActivePPU_GetRelayCharacter();
		if(relayCharacter != null && relayCharacter.Length > 4)
		{ 
			AssetBundleRequest requestRelayChar = wwwChar.assetBundle.LoadAssetAsync(SWUserData.shared.GetCharacterPrefabNameInAssetBundle(relayCharacter),typeof(GameObject));
		
			yield return requestRelayChar;
			
			this.goRelayCharacter = (GameObject)Instantiate(requestRelayChar.asset); 		
			goRelayCharacter.transform.parent = skeletonAnimation.gameObject.transform.parent;
			goRelayCharacter.transform.localScale = new Vector3(1,1,1);
			goRelayCharacter.transform.localPosition = new Vector3(0,0,-0.5f);
			
			SkeletonAnimation saRelay = goRelayCharacter.GetComponent<SkeletonAnimation>();
		
			if(saRelay != null)	
			{
				saRelay.skeleton.SetSkin(SWUserData.shared.GetCharacterAnimationSkin(relayCharacter));
				saRelay.skeleton.SetSlotsToSetupPose();
			}
			
			goRelayCharacter.SetActive(false);
		}
		
		// Unload(false) releases the bundle but leaves the instantiated character and relay
		// objects intact.
		wwwChar.assetBundle.Unload(false);
       	
		// Load mount bundle////////////////////////////////////////////////////////////
		strMount = SWUserData.shared.GetCurrentMountShortCode();
		
		// strMount is overwritten here, so its field initializer matters only if loading never
		// gets this far. A null mount code skips the mount block entirely and the character stays
		// unmounted.
		if(strMount != null)
		{
		string pathBundleMount = SWUserData.shared.GetMountAssetBundlePath(strMount);
		
		if(pathBundleMount == null)	
		{
			yield break;
		}
		
		if(!ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundleMount))
		{
			Debug.Log("File not found:" + pathBundleMount);
			
			yield break;	
		}
		
		WWW wwwMount = new WWW(pathBundleMount);
		
		
        yield return wwwMount; // Wait for download to complete
		
		AssetBundleRequest request = wwwMount.assetBundle.LoadAssetAsync(SWUserData.shared.GetMountPrefabNameInAssetBundle(strMount),typeof(GameObject));
		yield return request;
		
		GameObject goMount = (GameObject)Instantiate(request.asset); 
		goMount.transform.parent = this.gameObject.transform;
		goMount.transform.localScale = new Vector3(1,1,1);
		mountController = goMount.GetComponent<MountController>();
		goMount.transform.localPosition = mountController.mountOffset;
		
		// The rider skeleton is reparented under the mount skeleton, and a BoneFollower keeps it
		// on the named mount bone while ignoring z, so the rider keeps its own depth.
		skeletonAnimation.transform.parent = mountController.skeletonMount.transform;
		BoneFollower bc = skeletonAnimation.gameObject.AddComponent<BoneFollower>();
		bc.skeletonRenderer = mountController.skeletonMount;
		bc.boneName = "sattel";
		bc.followZPosition = false;
		
		// The inactive relay character is moved to the same parent and local position as the
		// rider, so activating it later puts it in place; its BoneFollower is added only when
		// ChangeRelayCharacter activates it.
		if(this.goRelayCharacter != null)
		{
			goRelayCharacter.transform.parent = skeletonAnimation.transform.parent;
			goRelayCharacter.transform.localPosition = skeletonAnimation.transform.localPosition;
		}
			
		wwwMount.assetBundle.Unload(false);
		// mountController is already set at this point, so AssignMount only applies the mount's
		// collider, effect, shield and camera offsets and starts the run animation.
		AssignMount();
		SWDebug.Log("AB: Mount loaded!");
		}
		
		if(SWGM.shared.tsc != null)
			SWGM.shared.tsc.SetProgress(0.50f);
		
		
		// Load flying pet bundle
		string scFlyingPet = SWUserData.shared.GetCurrentFlyingPetShortCode();
		if(scFlyingPet != null)
		{
			string pathBundle = SWUserData.shared.GetPetAssetBundlePath(scFlyingPet);
			if(pathBundle == null)	
			{
				yield break;
			}
		
			if(!ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundle))
			{
				Debug.Log("File not found:" + pathBundle);
				yield break;	
			}
			
			WWW www = new WWW(pathBundle);
			
	        yield return www; // Wait for download to complete
			AssetBundleRequest request = www.assetBundle.LoadAssetAsync(SWUserData.shared.GetPetPrefabNameInAssetBundle(scFlyingPet),typeof(GameObject));
			yield return request;
			
			GameObject goPet = (GameObject)Instantiate(request.asset); 	
			// The flying pet is placed at a fixed world point one unit in front of the game layer
			// in z; the running pet below uses the same depth.
			goPet.transform.position = new Vector3(5,3,SWGM.shared.gameLayer.transform.position.z-1);
			goPet.transform.parent = SWGM.shared.gameLayer.transform;
			PetController pc = goPet.GetComponent<PetController>();
			flyingPet = pc;
			pc.petShortCode = scFlyingPet;
			pc.SetPlayerController(this);
			www.assetBundle.Unload(false);
			SWDebug.Log("AB: Flying Pet loaded!");
		}
		
		if(SWGM.shared.tsc != null)
			SWGM.shared.tsc.SetProgress(0.75f);
		
		// Load running pet bundle
		string scRunningPet = SWUserData.shared.GetCurrentRunningPetShortCode();
		if(scRunningPet != null)
		{
			string pathBundle = SWUserData.shared.GetPetAssetBundlePath(scRunningPet);
			if(pathBundle == null)	
			{
				yield break;
			}
			
			if(!ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundle))
			{
				Debug.Log("File not found:" + pathBundle);
				yield break;	
			}
			
			WWW www = new WWW(pathBundle);
			
	        yield return www; // Wait for download to complete
			AssetBundleRequest request = www.assetBundle.LoadAssetAsync(SWUserData.shared.GetPetPrefabNameInAssetBundle(scRunningPet),typeof(GameObject));
			yield return request;
			
			GameObject goPet = (GameObject)Instantiate(request.asset); 	
			// The running pet is parented before it is positioned; since position is world space,
			// the resulting location is the same as setting it first.
			goPet.transform.parent = SWGM.shared.gameLayer.transform;
			goPet.transform.position = new Vector3(4.8f,5,SWGM.shared.gameLayer.transform.position.z-1);
			PetController pc = goPet.GetComponent<PetController>();
			runningPet = pc;
			pc.petShortCode = scRunningPet;
			pc.SetPlayerController(this);
			www.assetBundle.Unload(false);
			SWDebug.Log("AB: Running Pet loaded!");
		}
		if(SWGM.shared.tsc != null)
			SWGM.shared.tsc.SetProgress(1.0f);
		
		SWDebug.Log("Player: AssetBundles loaded successfully");
		// switch to next level
		PlayMakerFSM.BroadcastEvent("DONE");
    }
	
	/// <summary>
	/// Drops the player onto the ground at x = 1.5. It is placed at y = 100, and
	/// CharacterController.Move then sweeps 1000 units down, stopping at the first collider, so the
	/// player lands on whatever lies below. The running pet is dropped the same way from the
	/// player's spot, and both pets are activated.
	/// </summary>
	public void SetStartPosition()
	{
		transform.position = new Vector3(1.5f,100,transform.position.z);
		cam2d.transform.position = transform.position;
		characterController.Move(new Vector3(0,-1000,0));
		particlesRunning.Stop();
		if(runningPet != null)
		{
			runningPet.transform.position = transform.position;
			CharacterController cc = runningPet.gameObject.GetComponent<CharacterController>();
			if(cc != null)
			{cc.Move(new Vector3(0,-1000,0));}
			runningPet.isActive = true;
		}
		if(flyingPet != null)
		{
			flyingPet.isActive = true;
		}
			
		cam2d.ResetCamera();
	}
	
	public void SetSkin()
	{
		skeletonAnimation.skeleton.SetSkin(SWUserData.shared.GetCharacterAnimationSkin());
		skeletonAnimation.skeleton.SetSlotsToSetupPose();
	}
	
	public void CharacterIsOutOfBounds()
	{
		PlayMakerFSM.BroadcastEvent("DEATH_BY_OUTOFBOUNDS");	
	}
	
	/// <summary>
	/// The order inside Update matters. Timers may end effects first, and ending a dash can change
	/// moveMode through PlayAnimationFall. Movement then runs. curPlayerPosition is sampled after
	/// moving, so AdjustCharacterRotation compares this frame's position with the previous one.
	/// Paused frames skip everything, including timeRun.
	/// </summary>
	void Update()
	{
		if(isPaused)
			return;
		
		if(!isDead)
			timeRun += Time.deltaTime;
		
		lastPlayerPosition = curPlayerPosition;
		
		// Timed effects count elapsed time upward and a duration of 0 means inactive. For example,
		// a 5 s dash ends on the first frame where the accumulated time exceeds 5.
		if(effectDurationDash > 0)
		{
			_curEffectDurationDash += Time.deltaTime;
			if(_curEffectDurationDash > effectDurationDash)
				EndPowerUpEffect(PowerUpType.Speedburst);
		}
		
		if(effectDurationMagnet > 0)
		{
			_curEffectDurationMagnet += Time.deltaTime;
			if(_curEffectDurationMagnet > effectDurationMagnet)
				EndPowerUpEffect(PowerUpType.Magnet);
		}
		
		if(effectDurationBridge > 0)
		{
			_curEffectDurationBridge += Time.deltaTime;
			if(_curEffectDurationBridge > effectDurationBridge)
				EndPowerUpEffect(PowerUpType.Bridge);
		}
		
		if(effectDurationGiant > 0)
		{
			_curEffectDurationGiant += Time.deltaTime;
			if(_curEffectDurationGiant > effectDurationGiant)
				EndPowerUpEffect(PowerUpType.Giant);
		}
		
		// The shield invincibility counts down instead. It is clamped to exactly 0 so isInvincible
		// turns false and FinishedPostInvincibility runs only once.
		if(_curTimeShieldPostInvincibility > 0)
		{
			_curTimeShieldPostInvincibility -= Time.deltaTime;
			if(_curTimeShieldPostInvincibility <= 0)
			{
				_curTimeShieldPostInvincibility = 0;
				FinishedPostInvincibility();
			}
		}
		
		// Dizziness counts down from maxTimeDizzy; reaching zero ends the effect and its sound.
		if(timeCurDizzy > 0)
		{
			timeCurDizzy -= Time.deltaTime;
			if(timeCurDizzy <= 0)
				EndDizzy();
		}
		
		MovementUpdate();
		
		curPlayerPosition = transform.position;
		
		AdjustCharacterRotation();
	}
	
	/// <summary>
	/// Dispatches movement by gameMode. During TransitToFlyerStep1 the player still runs or dashes
	/// normally, because InitFlyingMode starts a dash. After moving, meters are counted and two
	/// zone checks start the flight transitions. The lift-off starts once tempMeters reaches
	/// zoneTransitFlying. The descent starts once x passes zoneTransitRunning, which stays -1, and
	/// so disabled, until FlyingMode_LastPatternAdded sets it. The descent is not started while
	/// dizzy.
	/// </summary>
	private void MovementUpdate()
	{
		if(isDead)
			return;
		
		// The collision lock set by SetCollisionLock counts down one per frame and stops at zero.
		if(lockedCollisionFrames > 0)
			lockedCollisionFrames--;
		
		if(gameMode == GameMode.Runner || gameMode == GameMode.TransitToFlyerStep1)
		{
			if(moveMode == MoveMode.Dash)
				MoveDash();
			else if(moveMode != MoveMode.Inactive)
				MoveCharacter();
		}
		else if(gameMode == GameMode.TransitToFlyerStep2)
			FlyingMode_MoveTransitionToFlyerStep2();
		else if(gameMode == GameMode.TransitToRunnerStep1)
			FlyingMode_MoveTransitionToRunnerStep1();
		else if(gameMode == GameMode.Flyer || gameMode == GameMode.BossFightPreparation || gameMode == GameMode.BossFight)
			FlyingMode_MoveFlyer();
		else if(gameMode == GameMode.TransitToRunnerStep2)
			FlyingMode_MoveTransitionToRunnerStep2();
		
		CountMeters();
		
		if(gameMode == GameMode.TransitToFlyerStep1)
		{
			if(tempMeters >= zoneTransitFlying)
				FlyingMode_InitTransitionFlyingUp();
		}
		else if(gameMode == GameMode.Flyer && timeCurDizzy <= 0 && zoneTransitRunning > 0)
		{
			if(transform.position.x >= zoneTransitRunning)
				FlyingMode_InitTransitionFlyingDown();
		}
	}
	
	/// <summary>
	/// Turns the player so its local right axis points along this frame's motion. This happens only
	/// while adjustCharacterRotation is set, which PlayDashEffect does, and only in the
	/// ground-aligned modes. Equal positions are skipped because a zero displacement has no
	/// direction to align to.
	/// </summary>
	private void AdjustCharacterRotation()
	{
		if(adjustCharacterRotation && FlyingMode_useAlignToGroundRotation() && lastPlayerPosition != curPlayerPosition)
			transform.rotation = Quaternion.FromToRotation(Vector3.right, Vector3.Normalize(curPlayerPosition - lastPlayerPosition));
	}
	
	/// <summary>
	/// Sets isPaused, which stops Update and touch starts. It also freezes the dash sprite
	/// animation, the rider skeleton, the mount and every tween on this object; OnResumeGame undoes
	/// each of these in the same order.
	/// </summary>
	private void OnPauseGame()
	{
		isPaused = true;
		// Pause animations
		if(goDashEffect.activeSelf)
			goDashEffect.transform.GetComponentInChildren<tk2dSpriteAnimator>().Pause();
		if(skeletonAnimation != null)
			skeletonAnimation.timeScale = 0;
		if(mountController != null)
			mountController.Pause();
		SWHelper.PauseAllTweensForObject(this);
	}
	
	private void OnResumeGame()
	{
		isPaused = false;
		if(goDashEffect.activeSelf)
			goDashEffect.transform.GetComponentInChildren<tk2dSpriteAnimator>().Resume();
		if(skeletonAnimation != null)
			skeletonAnimation.timeScale = 1;
		if(mountController != null)
			mountController.Resume();
		
		SWHelper.ResumeAllTweensForObject(this);
	}
	
	/// <summary>
	/// Touch handlers are subscribed while the player is enabled. OnDisable and OnDestroy both
	/// remove them; removing a handler that is not subscribed leaves a C# event unchanged.
	/// </summary>
	void OnEnable()
	{
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchUp += On_TouchUp;
		EasyTouch.On_TouchDown += On_TouchDown;
	}
	
	void OnDisable()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchUp -= On_TouchUp;
		EasyTouch.On_TouchDown -= On_TouchDown;
	}
	
	void OnDestroy()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchUp -= On_TouchUp;
		EasyTouch.On_TouchDown -= On_TouchDown;
			
		// Tweens started on the trail by EnableJumpTrail are killed together with the player.
		if(trailJumpEffect != null)
			Go.killAllTweensWithTarget(trailJumpEffect);
	}
	
	#region Death
	/// <summary>
	/// Sets deathType before broadcasting, so SetIsDead and ShowDeath, run later, pick the
	/// collision animation.
	/// </summary>
	public void DeathByCollision(EnemyPlaceholderType enemyType)
	{
		deathType = PlayerDeath.CollisionWithGarlian;
		PlayMakerFSM.BroadcastEvent("DEATH_BY_COLLISION");
	}
	
	public void DeathByFalling()
	{
		deathType = PlayerDeath.FallingDown;
		PlayMakerFSM.BroadcastEvent("DEATH_BY_DEATHZONE");
	}
	
	/// <summary>
	/// Stops input, the character controller and the running particles, and sets isDead so
	/// MovementUpdate, CountMeters and AddPoints do nothing more. Speed drops to 0 and ShowDeath
	/// starts. The death is tracked with the level, the current pattern's name, the meters and the
	/// player's offset from that pattern.
	/// </summary>
	public void SetIsDead()
	{
		shadowController.gameObject.SetActive(false);
		isDead = true;
		EnableTouches(false);
		characterController.enabled = false;
		particlesRunning.gameObject.SetActive(false);
		
		hud.DeactivatePPU(PPUType.Relay);
		hud.ShowPauseButton(false);
		
		// The shield object and HUD indicator are turned off if shield charges remain.
		if(SWUserData.shared.ActivePPU_GetShield() > 0)
			DeactivateShield();
		
		speed = 0;
		
		StartCoroutine(ShowDeath());
		
		StartPFX_SepiaFilm();
		
		PatternController currentPattern = SWGM.shared.lg.GetCurrentPattern();
		SWTracking.trackEvent("Died:" + SWGM.shared.lg.currentLevel + ":" + currentPattern.pureName, getMeters(), transform.position - currentPattern.transform.position);
	}
	
	/// <summary>
	/// Plays the death voice, and with music enabled slows the pitch to 0.5 and the volume to 0.2
	/// over 2 s. The animation then depends on deathType. For a collision the player moves to z =
	/// -10, grows to 4x scale over 1 s and arcs away, and is hidden after a 1 s wait. A final dash
	/// explodes, hides at once and waits 1 s. Other types explode, lift the camera 2 units unless
	/// the type is CollisionWithZombieHand, hide, and wait 0.5 s. Every branch then broadcasts
	/// FINAL GAME OVER.
	/// </summary>
	private IEnumerator ShowDeath()
	{
		MasterAudio.PlaySound("Voice Die", 1, null, 0, "fall");
		
		if(SWGM.shared.OptionsMusicEnabled)
		{
			Go.to(MasterAudio.OnlyPlaylistController.CurrentPlaylistSource, 2, new GoTweenConfig().floatProp("pitch", 0.5f));
			Go.to(MasterAudio.OnlyPlaylistController.CurrentPlaylistSource, 2, new GoTweenConfig().floatProp("volume", 0.2f));
		}
		
		switch(deathType)
		{
			case PlayerDeath.CollisionWithGarlian:
			{
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -10);
				
				GoTweenConfig configScale = new GoTweenConfig();
				configScale.easeType = GoEaseType.Linear;
				configScale.vector3Prop("localScale", new Vector3(4,4,1));
				Go.to(transform, 1, configScale);
				
				// Both tween targets are computed from the position before either tween runs, so
				// the down tween ends 4 right of and 8 below the starting point, not below the
				// peak.
				GoTween tweenUp = Go.to(transform, 0.5f, new GoTweenConfig().vector3Prop("localPosition", transform.localPosition + new Vector3(2,2,0)).setEaseType(GoEaseType.SineOut));
				GoTween tweenDown = Go.to(transform, 0.5f, new GoTweenConfig().vector3Prop("localPosition", transform.localPosition + new Vector3(4,-8,0)).setEaseType(GoEaseType.SineIn));
				
				GoTweenChain chain = new GoTweenChain();
				chain.autoRemoveOnComplete = true;
				chain.append(tweenUp).append(tweenDown);
				chain.play();
				
				yield return new WaitForSeconds(1);
				
				HideCharacterOnDeath();
				
				PlayMakerFSM.BroadcastEvent("FINAL GAME OVER");
				break;
			}
			case PlayerDeath.FinalDash:
				PlayDeathExplosion();
				
				HideCharacterOnDeath();
				
				yield return new WaitForSeconds(1);
				
				PlayMakerFSM.BroadcastEvent("FINAL GAME OVER");
				break;
			default:
				PlayDeathExplosion();
				
				if(deathType != PlayerDeath.CollisionWithGarlian && deathType != PlayerDeath.CollisionWithZombieHand)
				{
					GoTweenConfig configCamera = new GoTweenConfig();
					configCamera.easeType = GoEaseType.QuartOut;
					configCamera.vector3Prop("position", cam2d.transform.position + new Vector3(0,2,0));
					Go.to(cam2d.transform, 1, configCamera);
				}
				
				HideCharacterOnDeath();
				
				yield return new WaitForSeconds(0.5f);
				
				PlayMakerFSM.BroadcastEvent("FINAL GAME OVER");
				break;
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Spawns the explosion from the Particles pool and reparents it to the temp container, so it
	/// stays where the player died; it is placed 0.1 lower in z than the player.
	/// </summary>
	private void PlayDeathExplosion()
	{
		Transform deathParticles = PathologicalGames.PoolManager.Pools["Particles"].Spawn(PathologicalGames.PoolManager.Pools["Particles"].prefabs["Explosion"]);
		
		if(deathParticles != null)
		{
			ParticleSystem particles = deathParticles.GetComponent<ParticleSystem>();
			particles.transform.parent = SWGM.shared.tempContainer.transform;
			Vector3 targetPos = transform.position;
			targetPos.z -= 0.1f;
			particles.transform.position = targetPos;
			particles.Play(true);
		}
	}
	
	/// <summary>
	/// With a mount, hiding is left to MountController.Hide; the rider skeleton is a child of the
	/// mount skeleton in that case. Without one, only the character skeleton is deactivated.
	/// </summary>
	private void HideCharacterOnDeath()
	{
		if(mountController != null)
			mountController.Hide();
		else
			skeletonAnimation.gameObject.SetActive(false);
	}
	#endregion
	
	public void StopTransformTweens()
	{
		Go.killAllTweensWithTarget(transform);
	}
	
	/// <summary>
	/// Spawns the coin sparkle from the Particles pool under the temp container at the given
	/// position and plays it at double speed.
	/// </summary>
	public void PlayParticleEffectCoinsCollecting(Vector3 spawnPos)
	{
		Transform spawnedObj = PathologicalGames.PoolManager.Pools["Particles"].Spawn(PathologicalGames.PoolManager.Pools["Particles"].prefabs["klitzer"]);
		
		if(spawnedObj != null)
		{
			ParticleSystem ps = spawnedObj.GetComponent<ParticleSystem>();
			spawnedObj.parent = tempContainerTransform;
			spawnedObj.position = spawnPos;
			ps.playbackSpeed = 2;
			ps.Play(true);
		}
	}
}

#endregion
