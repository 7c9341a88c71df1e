/*
 * Handles scoring, touch input, mount assignment, animation state and the runner movement step.
 * Points go through AddPoints, which applies multipliers, feeds the flight tally and keeps each
 * score counter paired with its validator. Touch starts trigger jumps up to maxJumpCount, and
 * touch-down events in flight feed the vertical drag used by the flyer movement. The animation
 * helpers choose mount or rider animations and set moveMode, which MoveCharacter and
 * MovementUpdate read. MoveCharacter combines jump lift, gravity and slope snapping into one
 * CharacterController.Move per frame. CountMeters turns x into meters and ends distance-based
 * dashes.
 */
using UnityEngine;

using System;

using DarkTonic.MasterAudio;

// Points, Movement of the character, Grounded, Jumping, Meters
public partial class playerController
{
	/// <summary>
	/// Jumps allowed before landing: 2, or 3 with the triple-jump flag.
	/// </summary>
	int maxJumpCount {
		get
		{ 
			if(SWUserData.shared.flagTripleJump)
				return 3;
			else
				return 2; 
		}
	}
	
	#region Points
	/// <summary>
	/// Resets score counters and their validators; FlyingMode_Finished calls it when the tutorial
	/// ends.
	/// </summary>
	private void ResetPoints()
	{
		validatorPoints = System.Int64.MaxValue;
		valCurrentPoints = 0;
		valItemPoints = 0;
		valCoinGroupsCollected = 0;
		valEventItems = 0;
		validatorEventItems = System.Int64.MaxValue;
		valCrownsCollected = 0;
		valKills = 0;
	}
	
	/// <summary>
	/// Multipliers add up rather than compound. With a start-dash multiplier of 0.5 and a flight
	/// multiplier of 1.0, 100 points become round(100 * 2.5) = 250. The adjusted amount goes to the
	/// flight tally, the score, the relay score and, during a start or final dash, the item points.
	/// Nothing is added once dead.
	/// </summary>
	public void AddPoints(int addPoints, bool addToMulti = true, bool addToFlightLevel = true)
	{
		if(isDead) return;
		
		if(addToMulti)
		{
			float multi = 1;
			if(flagStartDashActive) multi += SWUserData.shared.totalStartDashPointsMultiplier;
			if(gameMode == GameMode.Flyer) multi += SWUserData.shared.totalFlyLevelPointsMulti;
			
			addPoints = Mathf.RoundToInt(addPoints*multi);
		}
		
		if(addToFlightLevel)
			AddPointsInFlightLevel(addPoints);
		
		valCurrentPoints += addPoints;
		// The validator moves opposite to the score, so Int64.MaxValue minus it always equals the
		// points added since reset.
		validatorPoints -= addPoints;
		
		// Relay counters only grow after CheckForRelay has set relayCharacter.
		if(relayCharacter != null)
		{
			RelayValCurrentPoints += addPoints;
			RelayValidatorPoints -= addPoints;
		}


		
		if(flagStartDashActive || isFinalDashing)
			valItemPoints += addPoints;
		
		hud.UpdatePoints(valCurrentPoints);
	}
	
	/// <summary>
	/// In flight the bonus is first multiplied by the user's coin-group bonus. AddPoints then
	/// applies the point multipliers internally, so the HUD and valCoinGroupBonusTotal get the
	/// figure before those multipliers.
	/// </summary>
	public void AddBonus(int bonus)
	{
		if(isDead) return;
		
		if(gameMode == GameMode.Flyer)
			bonus *= SWUserData.shared.GetFlightModeCoinGroupBonus(); 

		AddPoints(bonus);
		hud.ShowBonus(bonus);
		
		valCoinGroupsCollected++;
		valCoinGroupBonusTotal += bonus;
	}
	
	public void AddBabyNosPoints(int points)
	{
		if(isDead) return;
		AddPoints(points);
	}
	
	public void AddGarlianKill(int kills)
	{
		valKills += kills;
	}
	
	public void AddCrown(int crown)
	{
		valCrownsCollected += crown;
	}
	
	public void AddEventItem(int amount)
	{
		valEventItems += amount;
		validatorEventItems -= amount;
	}
	
	/// <summary>
	/// Only coins taken while running and outside a final dash count toward the next flight.
	/// Reaching the threshold starts flight at once unless a dash is running; in that case EndDash
	/// starts it. The threshold then grows: 50 with a multiplier of 1.2 becomes round(60) = 60.
	/// </summary>
	public void AddCoin()
	{
		if(!isFinalDashing && gameMode == GameMode.Runner){
			valCoinsCollectedForNextFlightMode++;
			hud.SetCoinsToFlightLevel(valCoinsCollectedForNextFlightMode, SWGM.shared.lg.coinsForNextFlightMode);
			if(valCoinsCollectedForNextFlightMode >= SWGM.shared.lg.coinsForNextFlightMode)
			{
				if(effectDurationDash <= 0)
				{
					InitFlyingMode();
					valCoinsCollectedForNextFlightMode = 0;
					SWGM.shared.lg.coinsForNextFlightMode = Mathf.RoundToInt(SWGM.shared.lg.coinsForNextFlightMode * SWGM.shared.lg.multiForNextFlightMode);
				}
			}
		}

		// Statistics and the flight tally are updated for every coin; AddCoinForFlightLevel
		// ignores coins outside Flyer.
		RecordStatistics_CoinCollected(1);
		
		AddCoinForFlightLevel();
	}
	
	#endregion	
	
	public void EnableTouches(bool enable)
	{
		mTouchEnabled = enable;
	}
	
	// called by input controller when clicked
	public void On_TouchStart(Gesture gesture)
	{	
		// No jump while touches are disabled, while dead, dashing or paused, or when touching UI;
		// flight modes and the tutorial ignore taps too.
		if(!mTouchEnabled || isDead || moveMode == MoveMode.Dash || isPaused || gesture.IsOverUIElement())
			return;
		
		if(gameMode == GameMode.Flyer || gameMode == GameMode.BossFightPreparation || gameMode == GameMode.BossFight)
			return;
		
		if(SWGM.shared.lg.isTutorial)
			return;
		
		// The first jump plays the single-jump sound and animation, and any later jump up to
		// maxJumpCount plays the double-jump ones; giant mode swaps in its own sound. Setting
		// isJumping makes MoveCharacter push upward until curJumpHeight reaches maxJumpHeight.
		if(countJump < maxJumpCount)
		{
			countJump++;
			
			isJumping = true;

			jumpType = JumpType.Large;
			if(countJump >= 2)
			{
				if(effectDurationGiant > 0f)
					MasterAudio.PlaySound("Giant Jump");
				else
					MasterAudio.PlaySound("Double Jump");
				
				PlayAnimationDoubleJump();
				EnableJumpTrail(true);
			}
			else
			{
				if(effectDurationGiant > 0f)
					MasterAudio.PlaySound("Giant Jump");
				else
					MasterAudio.PlaySound("Jump");
				
				PlayAnimationJump();
				EnableJumpTrail(true);
			}
		}
	}
	
	/// <summary>
	/// Release clears the flight drag and stored touch. Unless the jump is fixed, it also ends the
	/// upward push early by clearing isJumping and curJumpHeight.
	/// </summary>
	public void On_TouchUp(Gesture gesture)
	{
		if(!mTouchEnabled)
			return;
		
		if(gameMode == GameMode.Flyer || gameMode == GameMode.BossFightPreparation || gameMode == GameMode.BossFight)
		{
			flyingDeltaPos = Vector2.zero;
			_lastTouchPos = null;
		}
		
		if(!isFixedJump)
		{
			curJumpHeight = 0;
			isJumping = false;
		}
	}
	
	private Vector2? _lastTouchPos=null;
	
	/// <summary>
	/// In flight, the difference between consecutive touch positions becomes flyingDeltaPos, of
	/// which only y is used. The first event after a release gives zero because _lastTouchPos was
	/// cleared. For example, touches at y 300 then 312 give a delta of 12 pixels.
	/// </summary>
	public void On_TouchDown(Gesture gesture)
	{
		if(gameMode == GameMode.Flyer || gameMode == GameMode.BossFightPreparation || gameMode == GameMode.BossFight)
		{
			if(_lastTouchPos != null)
			{
				flyingDeltaPos = (gesture.position - _lastTouchPos.Value);
			}
			else
			{
				flyingDeltaPos = Vector2.zero;
			}
			_lastTouchPos = gesture.position;
		}
	}
	
	#region Mount 
	/// <summary>
	/// Uses a mount already under the player, or in a standalone scene loads one from Resources.
	/// With a mount, the controller shape, running particles, effects, shield, colliders and camera
	/// offset follow the mount, and the giant effect is replaced by the mount version. Without one,
	/// the mount version of the giant effect is destroyed.
	/// </summary>
	public void AssignMount()
	{
		if(mountController == null)
			mountController = base.gameObject.transform.GetComponentInChildren<MountController>();
		
		// The string "null" also counts as no mount; changeMount writes that value.
		if(mountController == null && SWGM.shared.isGameSceneStandalone && strMount!=null && strMount != "null")
		{
			SWDebug.Log("No mount in children found");
			GameObject goMount = null;
			
			goMount = Instantiate(Resources.Load(SWUserData.shared.GetMountPrefabPath(strMount))) as GameObject;
			if( goMount !=null)
			{
				goMount.transform.parent = this.gameObject.transform;
				goMount.transform.localScale = new Vector3(1,1,1);
				mountController = goMount.GetComponent<MountController>();
				goMount.transform.localPosition = mountController.mountOffset;
				skeletonAnimation.transform.parent = mountController.skeletonMount.transform;
				skeletonAnimation.transform.localPosition = mountController.nosferatuOffset;
				BoneFollower bc = skeletonAnimation.gameObject.AddComponent<BoneFollower>();
				bc.skeletonRenderer = mountController.skeletonMount;
				bc.boneName = "sattel";
				bc.followZPosition = false;
			}
		}
		
		if(mountController != null)
		{
			characterController.center = mountController.ccCenter;
			characterController.radius = mountController.ccRadius;
			characterController.height = mountController.ccHeight;
			
			particlesRunning.transform.localPosition = mountController.particleRunningOffset;
			
			goDashEffect.transform.localPosition = new Vector3(0.03f, -0.06f, goDashEffect.transform.localPosition.z);
			
			// Multiplies the current scale by 1.5; changeMount writes origDashScale back.
			goDashEffect.transform.localScale *= 1.5f;
			
			goShield.transform.localPosition = mountController.offsetShield;
			goShield.transform.localScale = mountController.scaleShield;
			goShieldExplosion.transform.position = Vector3.zero;
				
			if(goShield.transform.localScale.x == 0 || goShield.transform.localScale.y == 0)
			{
				Debug.LogError("Mount Shield scale is 0!!!");
			}
			
			goMagnet.transform.localPosition = mountController.offsetMagnetEffect;
			
			goDizzyEffect.transform.localPosition = new Vector3(0.06f, 0.46f, goDizzyEffect.transform.localPosition.z);
			
			if(goGiantEffect != null)
				Destroy(goGiantEffect);
			
			goGiantEffect = goGiantEffectMount;
			
			if(trailJumpEffect != null)
				trailJumpEffect.transform.localPosition = new Vector3(0, 0, trailJumpEffect.transform.localPosition.z);
			
			footCollider.transform.localPosition = new Vector3(mountController.offsetFootCollider.x, mountController.offsetFootCollider.y, footCollider.transform.localPosition.z);
			footCollider.transform.localScale = mountController.scaleFootCollider;
			bodyCollider.transform.localPosition = new Vector3(mountController.offsetBodyCollider.x, mountController.offsetBodyCollider.y, footCollider.transform.localPosition.z);
			bodyCollider.transform.localScale = new Vector3(mountController.scaleBodyCollider.x, mountController.scaleBodyCollider.y, bodyCollider.transform.localScale.z);
			
			coinCollider.transform.localPosition = new Vector3(0, 0, 0);
			coinCollider.size = new Vector3(0.3f, 1.5f, 3.0f);
			
			cam2d.SetMountOffset(true);
			
			mountController.pc = this;
			
			// Standalone scenes take the mount animation suffix from the editor lookup.
			mountAnimationSuffix = (!SWGM.shared.isGameSceneStandalone) ? SWUserData.shared.GetMountAnimationSuffix() : SWUserData.shared.GetMountAnimationSuffixEditor();
			
			SWDebug.Log(" MountSuffix: "+mountAnimationSuffix);
			
			mountController.StopAnimations();
			
			PlayAnimationRun();
			
			shadowController.UpdateShadowAttributes();
		}
		else
		{
			if(goGiantEffectMount != null)
				Destroy(goGiantEffectMount);
		}
	}
	
	static public GameObject FindSattleObjectInMount(GameObject goMount)
	{
		return GameObject.Find("Sattel");
	}
	
	/// <summary>
	/// Toggles the mount. Without one, it assigns one. With one, it detaches the rider, destroys
	/// the mount and writes back the values recorded in Start. Either way the player is lifted 100
	/// units and swept 200 down, so it lands on the ground with its new shape.
	/// </summary>
	public void changeMount()
	{
		if(mountController == null)
		{
			AssignMount();
		}
		else
		{
			skeletonAnimation.transform.parent = this.gameObject.transform;
			skeletonAnimation.transform.localPosition = offsetBoneAnimation;
			BoneFollower bc = skeletonAnimation.GetComponent<BoneFollower>();
			if(bc != null)
				DestroyImmediate(bc);
			
			Destroy(mountController.gameObject);
			mountController = null;
			
			// reset offsets/transforms
			strMount = "null";
			
			characterController.center = ccCenter;
			characterController.radius = ccRadius;
			characterController.height = ccHeight;
			
			footCollider.transform.localPosition = offsetFootCollider;
			footCollider.transform.localScale = scaleFootCollider;
			
			bodyCollider.transform.localPosition = offsetBodyCollider;
			bodyCollider.transform.localScale = scaleBodyCollider;
			
			goDashEffect.transform.localPosition = origDashPosition;
			goDashEffect.transform.localScale = origDashScale;
			
			goShield.transform.localPosition = origShieldPosition;
			goShield.transform.localScale = origShieldScale;
			
			goMagnet.transform.localPosition = origMagnetPosition;
			
			goDizzyEffect.transform.localPosition = origDizzyOffset;
			
			particlesRunning.transform.localPosition = offsetParticlesRunning;
			
			transform.rotation = Quaternion.Euler(Vector3.zero);
			
			cam2d.SetMountOffset(false);
		}
		
		base.gameObject.transform.localPosition += new Vector3(0,100,0);
		characterController.Move(new Vector3(0,-200,0));
		
		if(mountController)
			mountController.setIdleInUpdate = true;
		
		shadowController.UpdateShadowAttributes();
	}
	
	/// <summary>
	/// Only acts in flight and boss modes, where FlyingMode_useAlignToGroundRotation is false, and
	/// only while mounted and alive. The condition groups as (running or idle, not dashing, z &gt;=
	/// 0 and angle &lt; 12) or angle &gt; 348; otherwise rotation is reset to zero.
	/// </summary>
	public void setCharacterRotation(Quaternion rotation, float angle)
	{
		if(FlyingMode_useAlignToGroundRotation()) return;
		
		if(mountController != null && !isDead)
		{
			if((moveMode == MoveMode.Running || moveMode == MoveMode.Idle ) 
				&& ( moveMode != MoveMode.Dash && rotation.z >=0 && angle < 12) || angle > 348)
					transform.rotation = rotation;
			else
				transform.rotation = Quaternion.Euler(Vector3.zero);
		}
	}
	#endregion
	
	#region Animation and Movement
	
	/// <summary>
	/// Each animation helper plays either the mount's animation or the rider's track 0 and sets
	/// moveMode. MoveCharacter checks moveMode so it does not restart an animation that is already
	/// playing.
	/// </summary>
	private void PlayAnimationRun()
	{
		if(mountController!=null)
		{
			if(skeletonAnimation!=null)
				skeletonAnimation.state.SetAnimation(0, "ride", true);
			
			mountController.PlayAnimationRun();
			
		}
		else
		{
			if(skeletonAnimation!=null)
				skeletonAnimation.state.SetAnimation(0, "run", true);
		}
		
		// Running dust plays only outside Flyer.
		if(gameMode != GameMode.Flyer)
			particlesRunning.Play();
		
		moveMode = MoveMode.Running;

	}
	
	private void PlayAnimationJump()
	{
		
		if(mountController != null)
		{
			mountController.PlayAnimationJump();
		}
		else
		{
			if(skeletonAnimation!=null)
				skeletonAnimation.state.SetAnimation(0, "jumpstart", false);
		}
		
		particlesRunning.Stop();
		
		moveMode = MoveMode.Jumping;
		
		PlayJumpParticleEffect();
	}
	
	private void PlayAnimationDoubleJump()
	{
		if(mountController != null)
		{
			mountController.PlayAnimationDoubleJump();
		}
		else {
			skeletonAnimation.state.SetAnimation(0, "dopplejump", false);
		}
		
		moveMode = MoveMode.DoubleJump;
	
		PlayJumpParticleEffect();
	}
	
	private void PlayJumpParticleEffect()
	{
		// The jump puff is skipped in low-spec mode; it spawns at the player, 0.1 lower in z,
		// under the temp container.
		if(!SWGM.shared.OptionsLowSpecsEnabled)
		{
			Transform spawnedObj = PathologicalGames.PoolManager.Pools["Particles"].Spawn(PathologicalGames.PoolManager.Pools["Particles"].prefabs["JumpEffect"]);
			
			if(spawnedObj != null)
			{
				ParticleSystem ps = spawnedObj.GetComponent<ParticleSystem>();
				ps.transform.parent = SWGM.shared.tempContainer.transform;
				Vector3 targetPos = base.gameObject.transform.position;
				targetPos.z -= 0.1f;
				ps.transform.position = targetPos;
				ps.Play(true);
			}
		}
	}
	
	private void PlayAnimationIdle()
	{
		
		if(mountController != null)
		{
			mountController.PlayAnimationIdle();
			
			if(skeletonAnimation!=null)
				skeletonAnimation.state.SetAnimation(0, "ride", true);
		}
		else if(skeletonAnimation!=null)
		{
			skeletonAnimation.state.SetAnimation(0, "run", true);
		}
		
		particlesRunning.Stop();
		
		moveMode = MoveMode.Idle;
	}
	
	
	private void PlayAnimationFall()
	{
		moveMode = MoveMode.Falling;
		
		if (mountController)
			mountController.PlayAnimationFall();
		else if (skeletonAnimation!=null)
			skeletonAnimation.state.SetAnimation(0, "fallidle", true);
		
		particlesRunning.Stop();
	}
	
	private void PlayAnimationDash()
	{
		if(mountController != null)
		{
			mountController.PlayAnimationFly();
			skeletonAnimation.state.SetAnimation(0, "ride", true);
		}
		else
		{
			skeletonAnimation.state.SetAnimation(0, "dash", true);
		}
		
		particlesRunning.Stop();
		
		moveMode = MoveMode.Dash;
	}
	
	private void PlayAnimationFlyUp()
	{
		if(mountController != null)
		{
			mountController.PlayAnimationFlyUp();
		}
		else {
			skeletonAnimation.state.SetAnimation(0, "flap", true);
		}
	}
	
	private void PlayAnimationFlyDown()
	{
		if(mountController != null)
		{
			mountController.PlayAnimationFlyDown();
		}
		else {
			skeletonAnimation.state.SetAnimation(0, "flap", true);
		}
	}
	
	/// <summary>
	/// Scripted jumps set the jump count directly; an auto jump counts as one jump and stops at
	/// smallJumpHeight.
	/// </summary>
	public void DoLittleAutoJump()
	{
		jumpType = JumpType.Small;
		countJump = 1;
		isJumping = true;
		PlayAnimationJump();
		EnableJumpTrail(true);
	}
	
	public void DoJump()
	{
		MasterAudio.PlaySound("Jump");
		jumpType = JumpType.Large;
		countJump = 1;
								  
		isJumping = true;

		PlayAnimationJump();
		
		EnableJumpTrail(true);
	}
	
	public void DoDoubleJump()
	{
		MasterAudio.PlaySound("Double Jump");
		jumpType = JumpType.Large;
		countJump = 2;
								  
		isJumping = true;

		PlayAnimationDoubleJump();
		
		EnableJumpTrail(true);
	}
	
	public void ShowJumpFlash()
	{
		Transform spawnedObj = PathologicalGames.PoolManager.Pools["Misc"].Spawn(PathologicalGames.PoolManager.Pools["Misc"].prefabs["JumpOffFlash"]);
		
		if(spawnedObj != null)
		{
			spawnedObj.parent = SWGM.shared.tempContainer.transform;
			
			Vector3 targetPos = transform.position;
			targetPos.z -= 0.1f;
			spawnedObj.position = targetPos;
		}
	}
	#endregion

	#region Speed Functionality
	/// <summary>
	/// Tween state for speed. Reading speed advances it through SWTweener.ProcessTweener, so the
	/// property can return an in-between value while _speed already holds the target.
	/// </summary>
	SWTweenData speedTweener;
	public float speed
	{
		get
		{
			return SWTweener.ProcessTweener(ref this.speedTweener);
		}
		
		// Assigning speed cancels any running ease by setting the tween duration to 0.
		set
		{
			_speed = value;
			speedTweener.curValue = _speed;
			speedTweener.curTime = 0;
			speedTweener.duration = 0;
		}
	}
	
	/// <summary>
	/// Eases over 0.7 s from _speed, the previous target, to newSpeed, unless instant is set.
	/// </summary>
	public void SetSpeed(float newSpeed, bool instant=false)
	{
		if(instant)
		{
			_speed = newSpeed;
			speedTweener.curValue = newSpeed;
			speedTweener.curTime = 0;
			speedTweener.duration= 0;
		}
		else
		{
			SWTweener.InitTweener(ref speedTweener, 0.7f, _speed, newSpeed);
			_speed = newSpeed;
		}
	}
	#endregion
	
	#region Meters Functionality
	/// <summary>
	/// The HUD updates only when meters grow, so moving backward never lowers the display. A
	/// distance-based dash ends once lastMeters passes dashEndsAtMeters.
	/// </summary>
	private void CountMeters()
	{
		if(isDead)
			return;
		
		tempMeters = getMeters();
		if(tempMeters > lastMeters) 
		{
			hud.UpdateMeters(tempMeters);
			lastMeters = tempMeters;
			
			if(moveMode == MoveMode.Dash && dashEndsAtMeters > 0 && lastMeters > dashEndsAtMeters)
				EndPowerUpEffect(PowerUpType.Speedburst);
		}

	}
	
	public void SetXStartPos()
	{
		_xStartPos = transform.position.x;
		_xStartPosRelay = _xStartPos;
		hud.UpdateMeters(0);
		lastMeters = 0;
	}
	
	/// <summary>
	/// Each world unit in x counts as 2 meters, and the fraction is truncated: 10.3 units past the
	/// start gives (long)20.6 = 20.
	/// </summary>
	public long getMeters()
	{
		return  (long)((transform.position.x-_xStartPos) / 0.5f);
	}
	
	public long getMeters(Vector3 pos)
	{
		return  (long)((pos.x-_xStartPos) / 0.5f);
	}
	
	public long getRelayMeters()
	{
		return  (long)((transform.position.x-_xStartPosRelay) / 0.5f);
	}
	
	#endregion

	#region Movement Functionality
	/// <summary>
	/// One frame of runner physics. While jumping, the vertical speed is set to jumpPower and the
	/// height gained is tracked. In the air, gravity lowers the vertical speed. On the first
	/// airborne frame after being grounded, a ray looks for ground within one scaled unit. If that
	/// ground slopes more than 5 degrees, the player is pulled onto it instead of leaving it, and
	/// wasAttachedToGround forces one more airborne pass.
	/// </summary>
	private void MoveCharacter()
	{
		dTime = Time.deltaTime;
		
		if(isJumping)
		{
			wasGrounded = false;
			
			moveDirection.y = jumpPower;
			curJumpHeight += jumpPower * dTime;
			
			// && binds tighter than ||, so each jump type is checked against its own height limit.
			if(jumpType == JumpType.Large && curJumpHeight >= maxJumpHeight || jumpType == JumpType.Small && curJumpHeight >= smallJumpHeight)
			{
				jumpType = JumpType.None;
				isJumping = false;
				curJumpHeight = 0;
			}
		}
		
		if (!characterController.isGrounded || wasAttachedToGround)
		{		
			moveDirection.y += -gravity * dTime;
			
			moveDirection.x = speed;
			
			// only one frame after leaving ground, check for a slope... Because characterController looses ground very easily with little ramps/bumps
			wasAttachedToGround = false;
			
			if(wasGrounded)
			{
				RaycastHit hit;
				if(Physics.Raycast(transform.position, Vector3.down*2*transform.localScale.y, out hit, Mathf.Infinity, groundLayerMask))
				{
					if(hit.distance < 1*transform.localScale.y)
					{
						float angle = Vector3.Angle(Vector3.up, hit.normal);
						
						if(angle > 5 || angle < -5)
						{
							// Subtracting 1/dTime makes the Move below travel one extra unit down
							// this frame: at 60 fps that is -60 units per second times 1/60 s.
							moveDirection.y -= 1/dTime;
							wasAttachedToGround = true;
						}
					}
					else
					{
					 	wasGrounded = false;
					}
				}
				else
				{
					wasGrounded = false;
				}
			}
			
			// Switches to the fall animation once falling faster than fallAnimTriggerFactor,
			// except after a double jump without a mount.
			if(wasGrounded == false && moveDirection.y < -fallAnimTriggerFactor)
			{
				if(moveMode != MoveMode.Falling && (moveMode != MoveMode.DoubleJump || mountController != null))
					PlayAnimationFall();
			}
			
			if(characterController.velocity.y < -fallJump1Count)
			{
				countJump = Mathf.Max(1, countJump); 
			}
			
		}
		else
		{
			// Grounded with speed 0: the idle animation starts once and motion stops.
			if(speed == 0)
			{
				if(moveMode != MoveMode.Idle)
				{
					PlayAnimationIdle();
					moveDirection = Vector3.zero;
				}
			}
			else
			{
				if(!isJumping && moveMode != MoveMode.Running)
				{
					EnableJumpTrail(false);
					PlayAnimationRun();
					
					if(effectDurationGiant>0)
						cam2d.InitGroundShake(Mathf.Abs(moveDirection.y));
				}
				
				// On the ground without a jump, the vertical speed and jump count reset, and the
				// same 5-degree slope snap keeps the controller on the slope.
				if(!isJumping)
				{
					moveDirection.y = 0;
					countJump = 0;
					
					if(wasGrounded)
					{
						RaycastHit hit;
						
						if(Physics.Raycast(transform.position, Vector3.down*2, out hit, Mathf.Infinity, groundLayerMask))
						{
							if(hit.distance < 1)
							{	
								float angle = Vector3.Angle(Vector3.up, hit.normal);
								
								if(angle > 5 || angle < -5)
								{
									moveDirection.y -= 1/dTime;
								}
						}}
						else
						{
							wasGrounded = false;
						}
					}
					
				}
				
				moveDirection.x = speed;
			}
			// Marks the player grounded for the next frame's slope check.
			wasGrounded = true;
		}
		
		// No Move call is made on frames without motion.
		if(moveDirection != Vector3.zero)
			characterController.Move( moveDirection * dTime);
	}
	
	/// <summary>
	/// Casts down from 10 units above the player and puts its pivot one scaled radius above the hit
	/// point. Returns false, leaving the position unchanged, when no ground lies within 300 units
	/// of the ray start.
	/// </summary>
	private bool SetCharacterOnGround()
	{
		RaycastHit hit;
		
		if(Physics.Raycast(transform.position + new Vector3(0,10,0), Vector3.down, out hit, 300, groundLayerMask))
		{
			transform.position = new Vector3(transform.position.x, hit.point.y + (characterController.radius*transform.localScale.y), transform.position.z);
			return true;
		}
		
		return false;
		
	}
	
	/// <summary>
	/// Tweens the trail's time to 0.25 and end width to 1 over 0.3 s, or both to 0 over 0.05 s.
	/// Calls matching the current state return early, so tweens are not restarted every frame.
	/// </summary>
	private void EnableJumpTrail(bool enable)
	{
		if(trailJumpEffect != null)
		{
			if(jumpTrailIsEnabled && enable || (!jumpTrailIsEnabled && !enable))
				return;
			
			jumpTrailIsEnabled = enable;
			
			float timeTarget = enable ? 0.25f : 0;
			float widthTarget = enable ? 1 : 0;
			float duration = enable ? 0.3f : 0.05f;
			
			Go.killAllTweensWithTarget(trailJumpEffect);
			Go.to(trailJumpEffect, duration, 
				new GoTweenConfig().floatProp("time",timeTarget)
				);
			Go.to(trailJumpEffect, duration, 
				new GoTweenConfig().floatProp("endWidth",widthTarget)
				);
		}
	}
	
	private void EnableFootCollider(bool enable)
	{
		footCollider.enabled = enable;
	}
	
	/// <summary>
	/// Blocks collisions for numberCollisionFramesWait frames, counted down in MovementUpdate.
	/// </summary>
	public void SetCollisionLock()
	{
		lockedCollisionFrames = numberCollisionFramesWait;
	}
	
	public bool isLockedCollisionFrames()
	{
		return (lockedCollisionFrames == 0) ? false : true;
	}
	
	#endregion
}
