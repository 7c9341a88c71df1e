/*
 * Starts and ends the player's effects: magnet, giant, safety bridges and dash, plus shield, final
 * dash, resurrection, relay and dizziness. Each timed effect has a duration field and an elapsed
 * counter. The Init methods set the duration, Update counts elapsed time, and EndPowerUpEffect
 * zeroes both and calls the matching End method. Triggering an effect that is already active only
 * restarts its timer. Many events go through InitDash, which destroys hostile objects on screen,
 * and EndDash decides whether a final dash ends the run or whether pending coins start flight.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

using DarkTonic.MasterAudio;


// PowerUp Effects
public partial class playerController
{

	#region Powerups
	
	[HideInInspector]
	public GameObject goMagnet;
	
	/// <summary>
	/// activePowerUp is reset to None after the switch whenever effectDurationDash is 0.
	/// </summary>
	private void EndPowerUpEffect(PowerUpType pType)
	{
		switch(pType)
		{
			case PowerUpType.Speedburst:
				effectDurationDash = 0;
				_curEffectDurationDash = 0;
				dashEndsAtMeters = 0;
				EndDash();
				break;
			case PowerUpType.Magnet:
				effectDurationMagnet = 0;
				_curEffectDurationMagnet = 0;
				EndMagnet();
				break;
			case PowerUpType.Bridge:
				effectDurationBridge = 0;
				_curEffectDurationBridge = 0;
				EndBridges();
				break;
			case PowerUpType.Giant:
				effectDurationGiant = 0;
				_curEffectDurationGiant = 0;
				EndGiant();
				break;
		}
		
		if(effectDurationDash == 0)
			activePowerUp = PowerUpType.None;
	}
	
	/// <summary>
	/// The parameterless variants take their duration from the user's upgrade totals.
	/// </summary>
	public void InitMagnet()
	{
		float advantageTime = SWUserData.shared.GetTotalAdvantageMagnet();

		
		InitMagnet(advantageTime);
	}
	
	public void InitMagnet(float duration)
	{
		SWDebug.Log("Init Magnet");
		// Already active: elapsed time restarts with the new duration, without sound or visuals.
		if(effectDurationMagnet>0)
		{
			_curEffectDurationMagnet = 0;
			effectDurationMagnet = duration;
		}
		else
		{
			MasterAudio.PlaySound("PowerUp");
			effectDurationMagnet = duration;
			// A running dash keeps its place as activePowerUp.
			if(activePowerUp != PowerUpType.Speedburst)
				activePowerUp = PowerUpType.Magnet;
			
			goMagnet.SetActive(true);
		}
	}
	
	public void EndMagnet()
	{
		goMagnet.SetActive(false);
	}
	
	public void InitGiant()
	{
		float advantageTime = SWUserData.shared.GetTotalAdvantageGiant();
		InitGiant(advantageTime);
	}
	
	public void InitGiant(float duration)
	{
		if(effectDurationGiant>0)
		{
			_curEffectDurationGiant = 0;
			effectDurationGiant = duration;
		}
		else
		{	
			MasterAudio.PlaySound("PowerUp Giant");
			effectDurationGiant = duration;
			if(activePowerUp != PowerUpType.Speedburst)
				activePowerUp = PowerUpType.Giant;
			// Giant doubles x and y scale. A grounded player is snapped to the ground for the new
			// size, and an airborne one is lifted by one controller radius.
			transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
			
			if(characterController.isGrounded || wasGrounded)
			{
				SetCharacterOnGround();
			}
			else
			{
				transform.position += new Vector3(0, characterController.radius, 0); 
			}
			
			
			if(goGiantEffect != null)
				goGiantEffect.SetActive(true);
			
			shadowController.UpdateShadowAttributes();
			
			SWDebug.Log("Init Giant:"+effectDurationGiant);
		}
	}
	
	/// <summary>
	/// Ending giant also destroys hostile objects on screen through
	/// RaiseEvent_DestroyAllHostileObjectsOnScreen.
	/// </summary>
	public void EndGiant()
	{
		transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		if(goGiantEffect != null)
			goGiantEffect.SetActive(false);
		
		RaiseEvent_DestroyAllHostileObjectsOnScreen();
		
		shadowController.UpdateShadowAttributes();
	}
	
	public void InitBridges()
	{
		float advantageTime = SWUserData.shared.GetTotalAdvantageBridge();
		InitBridges(advantageTime);
	}
	
	public void InitBridges(float duration)
	{
		SWDebug.Log("Init Bridges");
		
		if(effectDurationBridge>0)
		{
			_curEffectDurationBridge = 0;
			effectDurationBridge = duration;
		}
		else
		{	
			MasterAudio.PlaySound("PowerUp Tree Bridge");
			effectDurationBridge = duration;
			if(activePowerUp != PowerUpType.Speedburst)
				activePowerUp = PowerUpType.Bridge;
			
			// The bridges reach ahead by the remaining time times the level speed: 6 s at speed 10
			// from x 100 reach x 160.
			SWGM.shared.gsc.ActivateSafetyBridges( transform.position.x + remainingSafetyBridgeDuration * SWGM.shared.lg.GetCurrentSpeed());
		}
	}
	
	/// <summary>
	/// Clamped to 0 so it never goes negative after the effect expires.
	/// </summary>
	public float remainingSafetyBridgeDuration
	{
		get
		{
			return Mathf.Max(0f, effectDurationBridge-_curEffectDurationBridge);
		}
	}
	
	public void EndBridges()
	{
		SWGM.shared.gsc.safetyBridgesAreOn = false;
	}
	
	/// <summary>
	/// Dash power-ups are only allowed while running.
	/// </summary>
	public bool AllowPowerUpDashInit()
	{
		if(gameMode != GameMode.Runner)
			return false;
		
		return true;
	}

	// The dash-end can either be reached by a duration-value or a distance value.
	public void InitDash()
	{
		float advantageTime = SWUserData.shared.GetTotalAdvantageSpeedburst();
		InitDash(advantageTime, 0);
	}
	
	/// <summary>
	/// A new time-based dash during a dash is ignored, but a distance-based one (meters &gt; 0)
	/// replaces it. Distance dashes set a 100000 s duration and end through CountMeters at
	/// lastMeters + meters, so at 300 meters with 50 requested the dash ends past 350. dashFX 0
	/// plays the speed sound, 1 the final-dash sound, and other values play no sound.
	/// </summary>
	public void InitDash(float duration, float meters=0, bool resetPosition=false, int dashFX=0)
	{
		SWDebug.Log("Init Dash - Duration:"+ duration + " Meters:"+meters);
		if(effectDurationDash > 0 && meters <= 0)
			return;
			
		EnableJumpTrail(false);
		
		if(dashFX==0) 
		{
			MasterAudio.PlaySound("PowerUp Speed Flight");
		}
		else if(dashFX==1) 
		{
			MasterAudio.PlaySound("Final Dash");
		}
		
		SWDebug.Log("Init Dash:"+ duration+" Meters:"+meters); 
		
		if(meters > 0)
		{
			dashEndsAtMeters = lastMeters + meters;
			effectDurationDash = 100000;
		}
		else
		{
			effectDurationDash = duration;
		}
			
		wasGrounded = false;
		
		activePowerUp = PowerUpType.Speedburst;
			 
		lastPlayerPosition = transform.position;
	
		// The animation, safety bridges and dash effect start only when not already dashing.
		if(moveMode != MoveMode.Dash)
		{
			PlayAnimationDash();
			
			SWGM.shared.gsc.ActivateSafetyBridges();
			PlayDashEffect();
		}
		
		// A final dash and a reset-position dash put the player on the ground. If no ground is
		// found, the player moves to the height of the nearest pet jump-end collider.
		if(isFinalDashing || resetPosition)
		{
			if(!SetCharacterOnGround())
			{
				 GameObject goCollider = PetJumpColliderController.GetClosestJumpEndCollider(transform.position);
				 transform.position = new Vector3(transform.position.x, goCollider.transform.position.y, transform.position.z);
				
			}
		}
		
		if(runningPet != null)
			runningPet.ResetState();
		
		if(flyingPet != null)
			flyingPet.ResetState();
		
		RaiseEvent_DestroyAllHostileObjectsOnScreen();
	}
	
	/// <summary>
	/// Glides heightDash above the ground found by a ray from 1 ahead and 2 up. The vertical speed
	/// is curveDashDampY evaluated at the remaining distance, signed toward the target. Without
	/// ground, the target is the current height, so the distance is 0.
	/// </summary>
	private void MoveDash()
	{
		float targetY = transform.position.y;
		
		RaycastHit hit;
		
		if(Physics.Raycast(transform.position+ new Vector3(1,2,0), Vector3.down, out hit, 300, groundLayerMask)) {
			targetY = hit.point.y + heightDash;
		}
		
		moveDirection.x = flagStartDashActive? speedStartDash : speedDash;
		
		float yDistance = Mathf.Abs(targetY - transform.position.y);
		
		moveDirection.y = (targetY < transform.position.y) ? 
			-curveDashDampY.Evaluate(yDistance) :  
			curveDashDampY.Evaluate(yDistance);
		
		transform.position += moveDirection * Time.deltaTime;
	}
	
	/// <summary>
	/// Ends the dash. It resets jumps and the start dash, falls if running, sets safety bridges up
	/// to durationBridgesAfterDash seconds ahead at level speed (4 s at speed 10 is 40 units),
	/// stops the effects and clears hostiles. A final dash then sets the FinalDash death type and
	/// reports its end. Otherwise flight starts if enough coins were collected meanwhile.
	/// </summary>
	public void EndDash()
	{
		SWDebug.Log("End Dash!");
		countJump = 0;
		
		moveDirection.x = speed;
		
		if(flagStartDashActive)
			hud.DeactivatePPU(PPUType.StartDash);
		
		flagStartDashActive = false;
		
		if(gameMode == GameMode.Runner)
			PlayAnimationFall();
		
		SWGM.shared.gsc.ActivateSafetyBridges( transform.position.x + durationBridgesAfterDash * SWGM.shared.lg.GetCurrentSpeed());
		SWGM.shared.gsc.safetyBridgesAreOn = false;

		StopDashEffect();
		
		RaiseEvent_DestroyAllHostileObjectsOnScreen();
		
		if(isFinalDashing)
		{
			hud.DeactivatePPU(PPUType.FinalDash);
			deathType = PlayerDeath.FinalDash;
			SWGM.shared.gsc.FinalDashEnded();
		}
		else if(valCoinsCollectedForNextFlightMode >= SWGM.shared.lg.coinsForNextFlightMode)
		{
			InitFlyingMode();
			valCoinsCollectedForNextFlightMode = 0;
			SWGM.shared.lg.coinsForNextFlightMode = Mathf.RoundToInt(SWGM.shared.lg.coinsForNextFlightMode * SWGM.shared.lg.multiForNextFlightMode);
		}
	}
	
	#region DashEffect
	public void PlayDashEffect()
	{
		goDashEffect.SetActive(true);
		goSpeedEffect.SetActive(true);
		
		adjustCharacterRotation = true;
		
		// Pet dash effects are shown only while running.
		if((gameMode == GameMode.Runner)  && gameMode != GameMode.TransitToFlyerStep1)
		{
			if(runningPet != null)
			{
				runningPet.ShowDashEffect(true);
			}
			if(flyingPet != null)
			{
				flyingPet.ShowDashEffect(true);
			}
		}
		
	}
	
	public void StopDashEffect()
	{
		goDashEffect.SetActive(false);
		goSpeedEffect.SetActive(false);
	
		adjustCharacterRotation = false;
		
		transform.rotation = Quaternion.Euler(Vector3.zero);
		
		if(runningPet != null)
			{
				runningPet.ShowDashEffect(false);
			}
		if(flyingPet != null)
			{
				flyingPet.ShowDashEffect(false);
			}
	}
	
	#endregion
	
	#region StartDash
	/// <summary>
	/// Standalone scenes use the level's override distance. A positive distance, plus the bonus,
	/// starts a distance-based dash with zero duration.
	/// </summary>
	public void CheckForStartDash()
	{ 
		float distance = SWGM.shared.isGameSceneStandalone ? SWGM.shared.lg.ppuOverrideStartDash : SWUserData.shared.totalStartDash;
		
		if(distance>0)
		{
			distance += SWUserData.shared.totalStartDashBonus;
			
			flagStartDashActive = true;
			
			hud.SetFeedbackText("Start Dash");
			
			hud.ActivatePPU(PPUType.StartDash);
			
			InitDash(0,distance);
		}
	}
	#endregion
	
	#region Shield
	public void CheckForShield()
	{
		if(SWUserData.shared.ActivePPU_GetShield()>0)
			ActivateShield();
	}
	
	/// <summary>
	/// Uses up one shield charge. When no charges remain the shield visual goes, and a short
	/// invincibility follows. Returns false without changes when there is no charge.
	/// </summary>
	public bool UseShield()
	{
		if(SWUserData.shared.ActivePPU_GetShield()>0) {
			SWUserData.shared.ActivePPU_UseShield();
			
			if(SWUserData.shared.ActivePPU_GetShield() <= 0)
				DeactivateShield();
			
			ShowShieldExplosion();
			ActivatePostShieldEffect();
			
			return true;
		}
		
		return false;	
	}
	
	private void ActivatePostShieldEffect() {
		goInvincibility.SetActive(true);
		_curTimeShieldPostInvincibility = timeShieldPostInvincibility;
	}
	
	
	public void ActivateShield()
	{
		goShield.SetActive(true);
		
		hud.ActivatePPU(PPUType.Shield);
	}
	
	public void DeactivateShield()
	{
		goShield.SetActive(false);
		
		hud.DeactivatePPU(PPUType.Shield);
	}
	
	private void ShowShieldExplosion()
	{
		goShieldExplosion.SetActive(true);
		
		MasterAudio.PlaySound("ElectricSpark");
		
		StartCoroutine(delayedShieldExplosionDeactivation());
	}
	
	private IEnumerator delayedShieldExplosionDeactivation()
	{
		yield return new WaitForSeconds(2.0f);
		goShieldExplosion.SetActive(false);
	}
	
	#region Post Invincibility
	
	private void FinishedPostInvincibility()
	{
		goInvincibility.SetActive(false);
	}
	
	/// <summary>
	/// Also true for the whole tutorial.
	/// </summary>
	public bool isInvincible {
		get{
			return _curTimeShieldPostInvincibility > 0 || SWGM.shared.lg.isTutorial; 
		}
	}
	#endregion
	#endregion
	
	#region SpecialFX
	
	/// <summary>
	/// The null check keeps the sepia effect to one instance even though the final dash and death
	/// both request it.
	/// </summary>
	private void StartPFX_SepiaFilm()
	{	
		if(isPostFxActive && pfxSepiaFilm == null)
		{
			pfxSepiaFilm =  new EchoPFX("R1", "sepiaFilm");
			pfxSepiaFilm.Start();
		}
	}
	
	private void StartPFX_Ressurection()
	{
		if(isPostFxActive)
		{
			pfxRessurection = new EchoPFX("R1", "ressurection");
			pfxRessurection.Start();
		}
	}
	#endregion

	#region FinalDash
	/// <summary>
	/// Returns true when a final dash starts. isFinalDashing then makes EndDash set the FinalDash
	/// death type instead of starting flight.
	/// </summary>
	public bool CheckForFinalDash()
	{
		float distance = SWGM.shared.isGameSceneStandalone ? SWGM.shared.lg.ppuOverrideFinalDash : SWUserData.shared.totalFinalDash;
		
		if(distance > 0)
		{
			distance += SWUserData.shared.totalFinalDashBonus;
			
			StartPFX_SepiaFilm();

			hud.SetFeedbackText("Final Dash");
			isFinalDashing = true;
			
			InitDash(0, distance,false,1);
			
			hud.ActivatePPU(PPUType.FinalDash);
			
			return true;
		}
		
		return false;
	}
	#endregion
	
	#region PetSkip
	public void SetOnNextPetJump()
	{
		Vector3 targetPos = PetJumpColliderController.GetClosestJumpEndCollider(transform.position).transform.position;
		
		// Places the player 1 right of and 2 above the nearest pet jump-end collider.
		transform.position = targetPos = targetPos + new Vector3(1,2,0);
	}
	#endregion
	
	#region Ressurection
	/// <summary>
	/// A one-time revive: clears the flag, starts the effect and begins a 1 s dash that puts the
	/// player on the ground.
	/// </summary>
	public bool CheckForRessurection()
	{
		if(SWUserData.shared.flagRessurection)
		{
			MasterAudio.PlaySound("Choir");
			hud.SetFeedbackText("Ressurection");
			SWUserData.shared.flagRessurection = false;
			
			StartPFX_Ressurection();
			
			
			InitDash(1, 0, true);

			
			return true;
		}
		
		return false;
	}
	#endregion
	
	#region Relay
	/// <summary>
	/// Swaps to the relay character. It records the start character, which GetScoreData makes
	/// current again, and activates the preloaded relay skeleton. It then resets user data for the
	/// relay and restarts relay meters at the current x before a 1 s grounding dash.
	/// </summary>
	public bool CheckForRelay()
	{
		string  relayChar = SWUserData.shared.ActivePPU_GetRelayCharacter();
	
		if( relayChar != null && relayChar.Length > 4)
		{
			hud.SetFeedbackText("Relay");
		
			startCharacter = SWUserData.shared.GetCurrentCharacterShortCode();
			
			relayCharacter = relayChar;
			
			SWUserData.shared.SetCurrentCharacterShortCode(relayCharacter);
			SWUserData.shared.ActivePPU_UseRelayCharacter();
			hud.ActivatePPU(PPUType.Relay);
			
			ChangeRelayCharacter();
			
			SWUserData.shared.ResetDataOnRelay();
			
			_xStartPosRelay = transform.position.x;
			
			InitDash(1, 0, true);

			return true;
		}
		
		return false;
	}
	
	private void ChangeCharacter(string shortCode)
	{
		string path = SWUserData.shared.GetCharacterPrefabPath(shortCode);
		GameObject goCharacter =  (GameObject)Instantiate(Resources.Load(path));
		goCharacter.transform.parent = skeletonAnimation.gameObject.transform.parent;
		goCharacter.transform.localScale = new Vector3(1,1,1);
		goCharacter.transform.localPosition = skeletonAnimation.transform.localPosition;
		Destroy (skeletonAnimation.gameObject);
	
		skeletonAnimation = goCharacter.GetComponent<SkeletonAnimation>();
	}
	
	/// <summary>
	/// Acts only if the load coroutine preloaded a relay character. The current skeleton is
	/// destroyed, and on a mount the relay gets its own BoneFollower on the mount bone.
	/// </summary>
	private void ChangeRelayCharacter()
	{
		if(goRelayCharacter != null)
		{
			goRelayCharacter.SetActive(true);
			
			Destroy (skeletonAnimation.gameObject);
			
			skeletonAnimation = goRelayCharacter.GetComponent<SkeletonAnimation>();
			
			if(mountController != null)
			{
				BoneFollower bc = skeletonAnimation.gameObject.AddComponent<BoneFollower>();
				bc.skeletonRenderer = mountController.skeletonMount;
				bc.boneName = "sattel";
				bc.followZPosition = false;
			}
		}
	}
	#endregion
	
	#region Dizzy
	/// <summary>
	/// Restarts dizziness for maxTimeDizzy, 1 s, and kills every tween targeting this object first.
	/// speedDizzy then ping-pongs for 2 iterations of 0.3 s between flight speed and a quarter of
	/// it backward; with 8.5 it swings to -2.125 and returns.
	/// </summary>
	public void InitDizzy()
	{
		if(timeCurDizzy<=0)
			MasterAudio.PlaySound("Bird");
		
		goDizzyEffect.SetActive(true);
		timeCurDizzy = maxTimeDizzy;
		speedDizzy = flyingXSpeed;
		
		Go.killAllTweensWithTarget(this);
		GoTweenConfig config = new GoTweenConfig();
		config.easeType = GoEaseType.CircOut;
		config.floatProp("speedDizzy",-flyingXSpeed*0.25f);
		config.loopType = GoLoopType.PingPong;
		config.iterations = 2;
		Go.to(this, 0.3f, config);
	}
	
	private void EndDizzy()
	{
		goDizzyEffect.SetActive(false);
		timeCurDizzy = 0f;
		
		MasterAudio.StopAllOfSound("Bird");
	}
	
	/// <summary>
	/// Visual-only dizziness for the boss fight; it does not set timeCurDizzy.
	/// </summary>
	private void ShowDizzyEffect()
	{
		MasterAudio.PlaySound("Bird");
		goDizzyEffect.SetActive(true);
	}
	
	private void EndDizzyEffect()
	{
		goDizzyEffect.SetActive(false);
		MasterAudio.StopAllOfSound("Bird");
	}
	
	public bool isDizzy 
	{
		get{
			return ((timeCurDizzy > 0) ? true : false);	
		}
	}
	
	#endregion
	#endregion
}
