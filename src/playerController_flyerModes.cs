/*
 * Runs the flight section as a chain of states, each step started by the completion of a tween.
 * InitFlyingMode starts a dash in TransitToFlyerStep1, and the meter check in MovementUpdate then
 * calls FlyingMode_InitTransitionFlyingUp. A tween on _curFlyingUpSpeed lifts the player, and its
 * completion shows the flight view and enters Flyer. When the player passes zoneTransitRunning, an
 * optional boss fight runs first. Then FlyingMode_AnimateTransitionToFinalStep descends,
 * FlyingMode_InitFinalStep follows the ground in TransitToRunnerStep2, and FlyingMode_Finished
 * returns to Runner. Tweens address the properties _curFlyingUpSpeed, curDownhillXSpeed and
 * curDownhillYDistance by name, so renaming them breaks the chain.
 */
using UnityEngine;

using DarkTonic.MasterAudio;

public partial class playerController
{
	
	#region Flying Mode
	public void InitFlyingMode()
	{			// After DashStarted, all object have a time to leave the screen
		// Clears the coin and point tallies of the previous flight section.
		ResetCounterForFlightLevel();
		EnableJumpTrail(false);
		// Clears the stored touch so the first drag in flight starts from a zero delta.
		_lastTouchPos = null;
		
		// update stats
		if(!SWGM.shared.lg.isTutorial)
			ingameStatistics.flyLevelReached++;
		
		// According to existing pattern speed, speed is set for the flying level
		flyingXSpeed = SWGM.shared.lg.getHighestSpeed();
		
		// anything, that has to be done before actually flying
		SWGM.shared.lg.PrepareFlyingLevel();
		
		// all platforms and enemies are in general destroyed. The control of that behavior
		// remains to the level itself and how the patterns decide to set the objects-properties destroyOnCollision and destroyOnIsGhost
		destroyOnCollision = true;
		
		// Resets the HUD flight-coin gauge to 0 of 100.
		hud.SetCoinsToFlightLevel(0,100);
		
		moveDirection = Vector3.zero;
		
		// The dash timer is zeroed first, because InitDash returns early while effectDurationDash
		// > 0 and meters is 0.
		effectDurationDash = 0;
		dashEndsAtMeters = 0;
		
		gameMode = GameMode.TransitToFlyerStep1;
		
		// A 100 s time-based dash carries the player toward the transition zone;
		// FlyingMode_StartFlyingMode ends it explicitly through EndPowerUpEffect.
		InitDash(100, 0);
		
		// For example, at 240 meters with metersToTransition 10, the lift-off starts when
		// tempMeters reaches 250.
		zoneTransitFlying = tempMeters+metersToTransition;
		
		if(flyingPet != null)
			flyingPet.HidePet();
		
		if(runningPet != null)
			runningPet.HidePet();
	}
	
	/// <summary>
	/// Switches to TransitToFlyerStep2 so MovementUpdate moves the player with
	/// FlyingMode_MoveTransitionToFlyerStep2. It then eases the upward speed from 0 to
	/// maxCurFlyingSpeed over 1 s, and the completion continues the chain.
	/// </summary>
	public void FlyingMode_InitTransitionFlyingUp()
	{	 
		_curFlyingUpSpeed = 0;
		gameMode = GameMode.TransitToFlyerStep2;
		GoTweenConfig config = new GoTweenConfig();
		config.easeType = GoEaseType.CubicOut;
		config.floatProp("_curFlyingUpSpeed", maxCurFlyingSpeed);
		config.onComplete( delegate(AbstractGoTween tween) {
			FlyingMode_TransitToFlyerStep1Finished();
		});
		Go.to(this, 1f, config);
	}
	
	/// <summary>
	/// Second lift phase. The flight view fades in over 1 s, and the parallax background is
	/// disabled at 1.1 s, just after the fades. The upward speed eases back to 0 over 1 s before
	/// flying starts. A Go.to on this object with no properties acts purely as a delay timer; the
	/// later steps use the same pattern. The current music volume is saved so the descent can
	/// restore it.
	/// </summary>
	private void FlyingMode_TransitToFlyerStep1Finished()
	{
		flyingModeController.Show();
		flyingModeController.FadeInBackground(1f);
		flyingModeController.FadeInClouds(1f);
		
		Go.to(this,1.1f,new GoTweenConfig().onComplete(delegate(AbstractGoTween obj) {
						parallaxBackground.gameObject.SetActive(false);
					}));
		
		GoTweenConfig config = new GoTweenConfig();
		config.easeType = GoEaseType.CubicIn;
		config.floatProp("_curFlyingUpSpeed",0);
		config.onComplete( delegate(AbstractGoTween tween) {
			FlyingMode_StartFlyingMode();
		});
		Go.to(this, 1.0f, config);
		
		// switch playlist
		if(SWGM.shared.OptionsMusicEnabled)
		{
			_curMusicVolume = MasterAudio.OnlyPlaylistController.CurrentPlaylistSource.volume;
			Go.to(MasterAudio.OnlyPlaylistController.CurrentPlaylistSource, 1 , new GoTweenConfig().floatProp("volume", 0.1f));
		}
		MasterAudio.PlaySound("windLoop");
	}
	
	/// <summary>
	/// Clears jump state and rotation and ends the dash. It then sets moveMode Flying and gameMode
	/// Flyer, so MovementUpdate switches to FlyingMode_MoveFlyer, and only after that creates the
	/// flying level.
	/// </summary>
	private void FlyingMode_StartFlyingMode()
	{
		particlesRunning.gameObject.SetActive(false);
		flyingDeltaPos = Vector2.zero;
		moveDirection = Vector3.zero;
		isJumping = false;
		countJump = 0;
		
		destroyOnCollision = false;
		
		transform.localRotation = Quaternion.Euler(Vector3.zero);
		
		EndPowerUpEffect(PowerUpType.Speedburst);
		
		moveMode = MoveMode.Flying;
		
		gameMode = GameMode.Flyer;

		SWGM.shared.lg.CreateFlyingLevel();
		
		PlayAnimationFlyUp();
	}
	
	/// <summary>
	/// The end-anchor x of the last flight pattern becomes the x at which MovementUpdate starts the
	/// descent.
	/// </summary>
	public void FlyingMode_LastPatternAdded(PatternController thisPattern)
	{
		zoneTransitRunning = thisPattern.endAnchor.transform.position.x;
	}
	
	/// <summary>
	/// Shows the flight result unless in the tutorial. With a boss, gameMode becomes
	/// BossFightPreparation, which is still moved by FlyingMode_MoveFlyer. After 1 s the horizontal
	/// speed is saved in tempSpeed and set to 0, and the camera is detached and reset in x. After 2
	/// s the battle starts. Without a boss the descent starts immediately.
	/// </summary>
	public void FlyingMode_InitTransitionFlyingDown()
	{
		if(!SWGM.shared.lg.isTutorial)
			ShowResultInFlightLevel();
		
		if(!SWGM.shared.lg.isTutorial && SWGM.shared.lg.ShowBossInFlightLevel())
		{
			gameMode = GameMode.BossFightPreparation;
			// Stop flying when totally close to the bosscloud
			Go.to(this, 1, new GoTweenConfig().onComplete(delegate(AbstractGoTween obj) {
				tempSpeed = flyingXSpeed;
				flyingXSpeed = 0;
				moveDirection = Vector3.zero;
				cameraIsAttached = false;
				cam2d.ResetCameraX();
			}));
			// When everything is prepared, let the battle begin
			Go.to(this, 2, new GoTweenConfig().onComplete(delegate(AbstractGoTween obj){
				BossBattle_InitBossBattle();
			}));
		}
		else
		{
			FlyingMode_AnimateTransitionToFinalStep();
		}
	}
	
	/// <summary>
	/// Restores the saved horizontal speed and reattaches the camera. windLoop is stopped here
	/// because FlyingMode_AnimateTransitionToFinalStep only stops it when no boss was shown.
	/// </summary>
	private void FlyingMode_ComingFromBossBattle()
	{
		flyingXSpeed = tempSpeed;
		moveDirection = Vector3.zero;
		cameraIsAttached = true;
		
		MasterAudio.StopAllOfSound("windLoop");
		
		flyingModeController.OnFinishBossFight();
		
		FlyingMode_AnimateTransitionToFinalStep();
	}
	
	/// <summary>
	/// Descent to the ground. destroyOnCollision is set and a 100 s dash with the final-dash sound
	/// starts. In TransitToRunnerStep1 the player first moves only horizontally, because the upward
	/// speed is 0 until the delayed tween drives it to -maxCurFlyingSpeed after 1 s. Parallax
	/// returns at 0.9 s, clouds fade from 1 s, the background fades from 2 s, and
	/// FlyingMode_InitFinalStep runs at 3 s.
	/// </summary>
	private void FlyingMode_AnimateTransitionToFinalStep()
	{
		destroyOnCollision = true;
		gameMode = GameMode.TransitToRunnerStep1;
		
		InitDash(100, 0, false, 1);
		
		_curFlyingUpSpeed = 0;
		
		if(SWGM.shared.OptionsMusicEnabled)
			Go.to(MasterAudio.OnlyPlaylistController.CurrentPlaylistSource, 1, new GoTweenConfig().floatProp("volume", _curMusicVolume));
		
		if(SWGM.shared.lg.isTutorial || !SWGM.shared.lg.ShowBossInFlightLevel())
			MasterAudio.StopAllOfSound("windLoop");
		
		cam2d.CenterCameraOnCharacter(1);
		
		GoTweenConfig config = new GoTweenConfig();
		config.delay = 1;
		config.easeType = GoEaseType.CubicIn;
		config.floatProp("_curFlyingUpSpeed", -maxCurFlyingSpeed);
		Go.to(this, 1f, config);
		
		Go.to(this, 0.9f, new GoTweenConfig().onComplete(delegate(AbstractGoTween obj) {
			parallaxBackground.gameObject.SetActive(true);
		}));
		
		Go.to(this, 1f, new GoTweenConfig().onComplete(delegate(AbstractGoTween obj) {
			flyingModeController.FadeOutClouds(1f);
		}));
		
		Go.to(this, 2f, new GoTweenConfig().onComplete(delegate(AbstractGoTween obj) {
			flyingModeController.FadeOutBackground(1f);
		}));
		
		Go.to(this, 3f, new GoTweenConfig().onComplete(delegate(AbstractGoTween obj) {
			FlyingMode_InitFinalStep();
		}));
	}
	
	/// <summary>
	/// Horizontal flight speed saved during boss preparation and restored by
	/// FlyingMode_ComingFromBossBattle.
	/// </summary>
	private float tempSpeed;
	
	#region Boss Battle
	/// <summary>
	/// Creates the boss at once but makes it appear only after 3.5 s, together with the encounter
	/// HUD. With music on, the volume rises to 1 after the same delay and the playlist switches to
	/// Boss when the 3.5 s timer completes. The double-damage offer needs hearts above 0 and the
	/// level's approval.
	/// </summary>
	public void BossBattle_InitBossBattle()
	{
		SWGM.shared.lg.CreateEnemyBoss();
		hud.StartEnemyBossEncounterTextAnimations();
		
		flyingModeController.OnStartBossFight();
		
		if(SWUserData.shared.Hearts > 0 && SWGM.shared.lg.ShowOfferDoubleDamage())
			hud.ShowHudOffer(true);

		if(MasterAudio.OnlyPlaylistController != null) // Music changes to a more dynamic music during boss battle
		if(SWGM.shared.OptionsMusicEnabled)
			Go.to(MasterAudio.OnlyPlaylistController.CurrentPlaylistSource, 1 , new GoTweenConfig().floatProp("volume", 1f).setDelay(3.5f));
		Go.to(this, 3.5f, new GoTweenConfig().onComplete(delegate(AbstractGoTween obj) {
			if(SWGM.shared.OptionsMusicEnabled)
				MasterAudio.ChangePlaylistByName("Boss", true);
			
			enemyBoss = SWGM.shared.lg.enemyBossController;
			enemyBoss.Appear();
		}));
		
		Go.to(this, 3.5f, new GoTweenConfig().onComplete(delegate(AbstractGoTween obj) {
			hud.ShowEnemyBossEncounterHud();
		}));
	}
	
	/// <summary>
	/// Shows the results for a defeated boss; the return to running waits for
	/// BossBattle_OnEnemyBossFinishedDying.
	/// </summary>
	public void BossBattle_OnEnemyBossDies()
	{
		hud.ShowEnemyBossResultsSuccess(enemyBoss.bossName, enemyBoss.points);
		
		RecordStatistics_KilledBoss(1);
	}
	
	public void BossBattle_OnEnemyBossFinishedDying()
	{
		hud.DismissEnemyBossEncounterHud();
		FlyingMode_ComingFromBossBattle();
	}
	
	/// <summary>
	/// A hit ends the fight as a loss: an explosion, the dizzy visuals without starting the dizzy
	/// timer, the boss leaving and the lost results. BossBattle_OnEnemyBossDisappearedVictorious
	/// resumes the descent.
	/// </summary>
	public void BossBattle_OnHitByEnemy()
	{
		MasterAudio.PlaySound("Voice Die", 1, 2f);
		
		Transform spawnedObj = PathologicalGames.PoolManager.Pools["Particles"].Spawn(PathologicalGames.PoolManager.Pools["Particles"].prefabs["KnobloidExplosion"]);
		
		if(spawnedObj != null)
		{
			ParticleSystem ps = spawnedObj.GetComponent<ParticleSystem>();
			ps.transform.parent = SWGM.shared.tempContainer.transform;
			ps.transform.position = transform.position + new Vector3(0,0,-0.1f);
			ps.Play(true);
		}
		
		ShowDizzyEffect();
		
		enemyBoss.DisappearVictorious();
		
		hud.ShowEnemyBossResultsLost();
	}
	
	public void BossBattle_OnEnemyBossDisappearedVictorious()
	{
		EndDizzyEffect();
		
		hud.DismissEnemyBossEncounterHud();
		
		FlyingMode_ComingFromBossBattle();
	}
	
	/// <summary>
	/// Doubles damage per attack, from the default 1 to 2, and records the acceptance, which
	/// GetScoreData reports.
	/// </summary>
	public void OnAcceptedDoubleDamageOffer()
	{
		// Show Floating Text
		MasterAudio.PlaySound("PowerUp", 1.0f, 1.2f);
		hud.SetFeedbackText("Double Damage!");
		
		damageVsBoss *= 2;
		hasAcceptedDoubleDamageOffer = true;
	}
	
	public int GetDamagePerAttackAgainstBoss()
	{
		return damageVsBoss;
	}
			
	#endregion
	
	/// <summary>
	/// Per-section tallies, cleared by ResetCounterForFlightLevel and combined in
	/// ShowResultInFlightLevel.
	/// </summary>
	private float maxCoinsFlightMode = 0;
	private float curCoinsFlightMode = 0;
	
	private int curPointsInFlightMode = 0;
	
	/// <summary>
	/// Adds to the number of coins placed in the current section; counts that arrive outside Flyer
	/// mode are ignored.
	/// </summary>
	public void SetCoinsInFlightLevel(int count)
	{
		if(gameMode == GameMode.Flyer)
			maxCoinsFlightMode += SWHelper.SafeFloatCast(count);
	}
	
	public void AddCoinForFlightLevel()
	{
		if(gameMode == GameMode.Flyer)
			curCoinsFlightMode++;
	}
	
	public void AddPointsInFlightLevel(int points)
	{
		if(gameMode == GameMode.Flyer)
			curPointsInFlightMode += points;
	}
	
	/// <summary>
	/// Accumulates over every flight section of the run, is not cleared by
	/// ResetCounterForFlightLevel, and is reported as tpfm.
	/// </summary>
	private long totalPointsInFlightMode = 0;
	
	public void AddTotalPointsInFlightLevel(int points)
	{
		totalPointsInFlightMode += points;
	}
	
	public void ShowResultInFlightLevel()
	{
		// Collected coins as a floored percentage: 37 of 50 gives floor(74.0) = 74.
		int percentage = Mathf.FloorToInt(curCoinsFlightMode/maxCoinsFlightMode * 100);
		
		hud.ShowFlightModeResults(percentage, curPointsInFlightMode);
	}
	
	public void ResetCounterForFlightLevel()
	{
		curCoinsFlightMode = 0;
		maxCoinsFlightMode = 0;
		curPointsInFlightMode = 0;
	}

	/// <summary>
	/// Starts following the ground at dash speed. In the tutorial the level is switched first, and
	/// leftTutorial tells FlyingMode_Finished to reset the run. curDownhillYDistance starts at the
	/// current height above the point returned by CreateTransitionToRunnerLevel and eases to
	/// downhillYDistance (1) over 1 s, so the player settles to 1 unit above the ground.
	/// </summary>
	private void FlyingMode_InitFinalStep()
	{
		curDownhillXSpeed = speedDash;
		
		// Returning to runner mode
		flyingModeController.Hide();
		
		gameMode = GameMode.TransitToRunnerStep2;
		
		// if the character is in tutorial, he will return to the runner world by a different sequence (the tutorial level was spawned in the flying-zone!)
		if(SWGM.shared.lg.isTutorial)
		{
			SWGM.shared.lg.SwitchToSecondLevel();
			leftTutorial = true;
		}
		
		Vector3 oldCharPos = SWGM.shared.lg.CreateTransitionToRunnerLevel();
		
		curDownhillYDistance = transform.position.y-oldCharPos.y;
		
		GoTweenConfig config = new GoTweenConfig();
		config.easeType = GoEaseType.CubicOut;
		config.floatProp("curDownhillYDistance", downhillYDistance);
		config.onComplete( delegate(AbstractGoTween tween) {
			FlyingMode_TransitToRunnerStep3();
		});
		Go.to(this, 1f, config);	
	}
	
	/// <summary>
	/// Eases horizontal speed from dash speed to the current running speed over 1 s, then finishes
	/// the flight.
	/// </summary>
	private void FlyingMode_TransitToRunnerStep3()
	{
		GoTweenConfig config = new GoTweenConfig();
		config.easeType = GoEaseType.CubicIn;
		config.floatProp("curDownhillXSpeed", speed);
		config.onComplete( delegate(AbstractGoTween tween) {
			FlyingMode_Finished();
		});
		Go.to(this, 1f, config);
	}
	
	private bool leftTutorial=false;
	
	/// <summary>
	/// Returns to Runner: jump state is cleared, running particles come back and the pets are
	/// shown. After the tutorial, the meter origin moves to the current x and points, the last
	/// pickup distance and the HUD are reset, so the real run counts from zero.
	/// </summary>
	private void FlyingMode_Finished()
	{
		jumpType = JumpType.None;
		isJumping = false;
		curJumpHeight = 0;
		
		particlesRunning.gameObject.SetActive(true);
		
		destroyOnCollision = false;
		gameMode = GameMode.Runner;
		
		EndPowerUpEffect(PowerUpType.Speedburst);
		
		if(flyingPet != null)
			flyingPet.ShowPet();
		
		if(runningPet != null)
			runningPet.ShowPet();
		
		if(leftTutorial)
		{
			leftTutorial = false;
			
			SetXStartPos();
			
			ResetPoints();
			PowerUpController.lastPickUpAtMeters = 0;
			
			hud.HideHUDForTutorial(false);
			hud.tmBonus.text = string.Empty;
			hud.UpdatePoints(0);
			hud.UpdateMeters(0);
			hud.SetFeedbackText("RUN");
		}
	}
	
	#region Flyingmode Move functions
	/// <summary>
	/// Moves through the transform rather than the CharacterController, so no collider stops the
	/// climb. x advances at dash speed and y at the tweened upward speed.
	/// </summary>
	private void FlyingMode_MoveTransitionToFlyerStep2()
	{
		moveDirection.x = speedDash;
		moveDirection.y = _curFlyingUpSpeed;
		transform.position += moveDirection*Time.deltaTime;
	}
	
	/// <summary>
	/// Vertical speed comes from the last touch delta: a 10-pixel delta with sensitivity 0.8 gives
	/// 8 units per second. The delta stays until the next touch event updates or clears it. While
	/// dizzy, x uses speedDizzy, which InitDizzy tweens backward and back.
	/// </summary>
	private void FlyingMode_MoveFlyer()
	{
		moveDirection.x = (timeCurDizzy > 0) ? speedDizzy : flyingXSpeed;
		moveDirection.y = flyingDeltaPos.y * flightModeSensitivity;
		
		// Move in X and Y direction
		characterController.Move(moveDirection*Time.deltaTime);
	}
	
	/// <summary>
	/// In flight and boss modes, clamps y to the camera's visible range, inset by the character's
	/// half height. With camera y 10, orthographicSize 5 and extents.y 0.5, y stays within 5.5 to
	/// 14.5. Running in LateUpdate applies the clamp after the frame's movement.
	/// </summary>
	void LateUpdate() 
	{
      // Clamp the position to the bounds.
        if(gameMode == GameMode.Flyer || gameMode == GameMode.BossFightPreparation || gameMode == GameMode.BossFight)
		{
			if(transform.position.y > cam2d.transform.position.y+cam2d.orthographicSize - BoundsCharacter.extents.y)
			{
				transform.position = new Vector3(transform.position.x, cam2d.transform.position.y+cam2d.orthographicSize - BoundsCharacter.extents.y, transform.position.z);
			}
			else if(transform.position.y < cam2d.transform.position.y -cam2d.orthographicSize + BoundsCharacter.extents.y )
			{
				transform.position = new Vector3(transform.position.x, cam2d.transform.position.y -cam2d.orthographicSize + BoundsCharacter.extents.y, transform.position.z);
			}
		}
	}
	/// <summary>
	/// The collider bounds are cached on first access, and those extents are reused even if the
	/// player's scale changes later.
	/// </summary>
	private Bounds? _boundsCharacter;
	
	public Bounds BoundsCharacter
	{
		get{
			if(_boundsCharacter == null)
				_boundsCharacter = GetComponent<Collider>().bounds;
			
			return _boundsCharacter.Value;
		}
	}
							   
	/// <summary>
	/// Same motion as the climb, with _curFlyingUpSpeed tweened negative to bring the player down.
	/// </summary>
	private void FlyingMode_MoveTransitionToRunnerStep1()
	{
		moveDirection.x = speedDash;
		moveDirection.y = _curFlyingUpSpeed;
		transform.position += moveDirection*Time.deltaTime;
	}
	
	/// <summary>
	/// Follows the ground: a ray cast down from the next x finds the ground, and the player is
	/// placed curDownhillYDistance above it. If nothing is hit within 300 units, the player moves
	/// by moveDirection with x set to the downhill speed and y left as it was.
	/// </summary>
	private void FlyingMode_MoveTransitionToRunnerStep2()
	{
		float targetY = transform.position.y;
		
		float targetX = transform.position.x + curDownhillXSpeed * Time.deltaTime;
		
		RaycastHit hit;
		if(Physics.Raycast(new Vector3(targetX,transform.position.y,transform.position.z), Vector3.down*5, out hit, 300, (int)groundLayerMask))
		{	
			targetY = hit.point.y + curDownhillYDistance;
			
			transform.position = new Vector3 (targetX, targetY, transform.position.z);
		}
		else
		{
			moveDirection.x = curDownhillXSpeed;
			transform.position += moveDirection*Time.deltaTime;
		}
	}
	
	/// <summary>
	/// True for running and the transition steps. It is false in Flyer and the boss modes, where
	/// AdjustCharacterRotation does nothing and setCharacterRotation is allowed to act.
	/// </summary>
	public bool FlyingMode_useAlignToGroundRotation()
	{
		if(gameMode == GameMode.TransitToFlyerStep1 
		   || gameMode == GameMode.TransitToFlyerStep2
		   || gameMode == GameMode.Runner
		   || gameMode == GameMode.TransitToRunnerStep1
		   || gameMode == GameMode.TransitToRunnerStep2)
			return true;
		
		return false;
	}
	#endregion
	#endregion
}
