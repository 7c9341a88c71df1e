/*
 * Drives one pooled power-up pickup placed by a pattern. When the pattern finishes positioning,
 * the pickup shows itself only if it lies beyond the static lastPickUpAtMeters mark, and random
 * pickups choose a concrete type at that point. Touching the player moves the mark forward by
 * minDistanceToNextPowerUp, hides the pickup and starts the matching effect on the player
 * controller. While the player's dash effect runs, nearby pickups are pulled toward the player
 * every frame. A looping scale tween pulses the sprite and is paused and resumed with the game.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PowerUpController : MonoBehaviour {
	//keep track of the type if we ever want to change the type depending on pattern  
	[HideInInspector]	public PowerUpType powerupType;
	private PowerUpType origPowerUpType = PowerUpType.None;
	private tk2dSprite sprite;	
	
    //store the last x position where we pick up a powerup to avoid clusters
    public static long lastPickUpAtMeters = 0;    
    /// <summary>
    /// Spacing added on pickup: collecting at 300 m with a value of 50 hides later pickups at or
    /// before 350 m.
    /// </summary>
    public static long minDistanceToNextPowerUp = 0;

	private PatternController patternController;
	private PatternLayerController plc;

	[HideInInspector]	public bool isOverrideValue = false;
	[HideInInspector]	public float overrideValue = 0;
	
	//for preserving the original position (fixed position after pool despawn
	private Vector3? origPosition = null;
	private Vector3 origScale = Vector3.zero;
	private float magnetRange;	
	private bool magnetActive;
	
	private SWTweenData tweenerMagnet;
	
	private Transform _transform;
	
	public Transform transform{
		get{
			if(_transform == null){
				_transform = this.GetComponent<Transform>();
			}
			return _transform; 
		}
	}
	
	// Use this for initialization
	void Awake () {
		sprite = this.GetComponent<tk2dSprite>();

		origScale = transform.localScale;
		// The authored type is kept so a RandomPowerUp rerolls on every positioning, even after
		// ChangePowerUpType has overwritten powerupType.
		origPowerUpType = powerupType;
		
		magnetRange = SWGM.shared.pc.MagnetRange;

		
		// The list is static and filled by the first Awake. It has exactly four concrete types, so
		// a random pickup never becomes None or RandomPowerUp.
		if(randomList == null){
			randomList = new List<PowerUpType>();
			randomList.Add(PowerUpType.Speedburst);
			randomList.Add(PowerUpType.Magnet);
			randomList.Add(PowerUpType.Bridge);
			randomList.Add(PowerUpType.Giant);
		}

		patternController = SWHelper.FindAppropriatePatternController(this.gameObject);
		if(patternController == null){
			SWDebug.LogError("No PatternController in parent found!");
		}

	}

	private void OnPauseGame(){
		SWHelper.PauseAllTweensForObject(transform);
	}
	
	private void OnResumeGame(){
		SWHelper.ResumeAllTweensForObject(transform);
	}

	void OnSpawned(){
		
		magnetActive = false;
		
		// The first spawn records the authored local position, and later spawns restore it,
		// undoing any magnet pull from the pickup's previous use.
		if(origPosition == null){//preserve original position the first time spawned
			origPosition = transform.localPosition;
		}
		else{
			transform.localPosition = origPosition.Value;		
		}
		
	}

	void OnEnable(){
		// Subscribing on enable and unsubscribing on disable keeps despawned pickups from reacting
		// to later positioning events.
		patternController.On_PositioningInWorldFinished += OnPatternControllerPositioningInWorldFinished;
	}
	void OnDisable(){
		patternController.On_PositioningInWorldFinished -= OnPatternControllerPositioningInWorldFinished;
	}

	void OnPatternControllerPositioningInWorldFinished(){

		// The layer controller is resolved once: first from the parents, then from anywhere in the
		// scene. Without one, the pickup deactivates itself.
		if(plc == null){
			plc = SWHelper.FindAppropriatePatternLayerController(this.gameObject);
			if(plc == null){
				plc = FindObjectOfType(typeof(PatternLayerController)) as PatternLayerController;
			}
			if(plc == null){
				SWDebug.LogError("No PatternLayerController in parent found!");
				this.gameObject.SetActive(false);
				return;
			}
		}

		// The comparison is strict, so a pickup exactly at the mark stays hidden; RecheckPosition
		// uses the matching <=.
		if(SWGM.shared.pc.getMeters(transform.position) > lastPickUpAtMeters){
			//activate
			GetComponent<Collider>().enabled = true; 
			GetComponent<Renderer>().enabled = true;
			
			
			PlayScaleEffect();
			
			if(origPowerUpType == PowerUpType.RandomPowerUp){
				PowerUpType type = GetRandomPowerup();
				ChangePowerUpType(type);
			}

			// Only pickups that were made visible are registered with the pattern.
			patternController.AddAvailablePowerUp(this);
		}
		else{
			//deactivate
			GetComponent<Collider>().enabled = false; 
			GetComponent<Renderer>().enabled = false;
		}

	}

	/// <summary>
	/// Only hides a pickup that now falls inside the no-pickup zone; it never shows one again.
	/// </summary>
	public void RecheckPosition(){

		if(SWGM.shared.pc.getMeters(transform.position) <= lastPickUpAtMeters){
			//deactivate
			GetComponent<Collider>().enabled = false; 
			GetComponent<Renderer>().enabled = false;
		}

	}

	
	void OnTriggerEnter (Collider colider) {
		
		if(colider.gameObject == SWGM.shared.pc.gameObject){
			
			// The mark is based on the player's current meters, not on the pickup's position.
			lastPickUpAtMeters = SWGM.shared.pc.getMeters() + minDistanceToNextPowerUp;
			
            GetComponent<Collider>().enabled = false;
			GetComponent<Renderer>().enabled = false;
			             
            // Stops the pulse and any magnet pull so the hidden pickup no longer moves.
            Go.killAllTweensWithTarget(transform);
            magnetActive = false;
            StartEffect();

			if(plc != null){
				plc.RecheckActivePatternsForPowerUps(this);
			}

		}
		
	}
	
	void Start () {
		
		PlayScaleEffect();
		
	}
	
	void Update () {
		
		if(SWGM.shared.pc.effectDurationDash > 0 && !magnetActive){
			// The magnet window runs from negMagnetRange behind the player to magnetRange ahead,
			// with both ends exclusive. With the player at x 100, negMagnetRange 5 and magnetRange
			// 20, pickups between 95 and 120 start moving. magnetRange is read only once, in
			// Awake.
			if(transform.position.x > (SWGM.shared.pc.transform.position.x - SWGM.shared.pc.negMagnetRange)){
				if(transform.position.x < (SWGM.shared.pc.transform.position.x + magnetRange)){
					InitMagnetEffect(SWGM.shared.pc.activePowerUp);			
				}
			}
		}
		
		if(magnetActive){
			AddMagnetForce();	
		}
		
	}

	void OnDrawGizmos(){
	}

	void OnBecameInvisible()
	{
	}
	
	private static List<PowerUpType> randomList = null;
	
	PowerUpType GetRandomPowerup()
	{
		// The int overload of Random.Range excludes its maximum, so the index is 0 to 3.
		return randomList[UnityEngine.Random.Range(0, randomList.Count)];
	}
	
	public void ChangePowerUpType(PowerUpType newType){
		 
		// The sprite name is looked up by type in the game manager's htPowerUpSpriteNames table.
		sprite.SetSprite((string)SWGM.shared.htPowerUpSpriteNames[newType]);
		
		powerupType = newType;
	
		
	}
	
	
	
	void PlayScaleEffect(){
		
		// Scale is reset first so repeated calls pulse from the authored size, between 1.0× and
		// 1.2× over 0.4 s each way; iterations -1 makes the loop endless.
		transform.localScale = origScale;
		GoTweenConfig config = new GoTweenConfig();
		config.easeType = GoEaseType.SineInOut; 
		config.vector3Prop("localScale", origScale * 1.2f, false);
		config.loopType = GoLoopType.PingPong;
		config.iterations = -1;
		Go.to(transform, 0.4f, config);		
		
	}	
	
	void PlayParticleEffectPuff(){
		
		Transform s = PathologicalGames.PoolManager.Pools["Particles"].Spawn( PathologicalGames.PoolManager.Pools["Particles"].prefabs["KnobloidExplosion"] );
		
		if( s!= null ) 
		{ 
			
			ParticleSystem particle = s.GetComponent<ParticleSystem>();
			
			particle.transform.parent = SWGM.shared.tempContainer.transform;
			
			SphereCollider sCollider = GetComponent<SphereCollider>();
			
			particle.transform.position =  gameObject.transform.position + sCollider.bounds.extents;
			
			particle.Play(true); 
			
			
		} 		
		
	}

	void StartEffect(){
		
		switch(powerupType){
			case PowerUpType.Speedburst:
				// Speedburst also needs AllowPowerUpDashInit to agree. Every type passes
				// overrideValue only when isOverrideValue is set, and unlisted types do nothing.
				if(SWGM.shared.pc.AllowPowerUpDashInit()){
					if(isOverrideValue){
						SWGM.shared.pc.InitDash(overrideValue);
					}
					else{
						SWGM.shared.pc.InitDash();
					}
				}
				break;
			case PowerUpType.Magnet:
				if(isOverrideValue){
					SWGM.shared.pc.InitMagnet(overrideValue);
				}
				else{
					SWGM.shared.pc.InitMagnet();
				}
				break;
			case PowerUpType.Bridge:
				if(isOverrideValue){
					SWGM.shared.pc.InitBridges(overrideValue);
				}
				else{
					SWGM.shared.pc.InitBridges();
				}
				break;
			case PowerUpType.Giant:
				if(isOverrideValue){
					SWGM.shared.pc.InitGiant(overrideValue);
				}
				else{
					SWGM.shared.pc.InitGiant();
				}
				break;
			default:
				break;
			
		}
		
	}
	
	void InitMagnetEffect(PowerUpType pType){
		
		magnetActive = true;
		
		// The multiplier is 0.5 when the player's active power-up is Speedburst and 0.75 for any
		// other. It goes into the magnet tweener, whose value AddMagnetForce uses as the step
		// length.
		float multiplier = (pType == PowerUpType.Speedburst ? 0.5f : 0.75f);
		
		SWTweener.InitTweener(ref tweenerMagnet, 0.5f, 0, multiplier);
		
	}
	
	void AddMagnetForce(){
		
		// Each frame the pickup moves at most the tweener's current value toward the player's
		// position plus the character controller's centre.
		transform.position = Vector3.MoveTowards(transform.position, SWGM.shared.pc.transform.position + SWGM.shared.pc.characterController.center, SWTweener.ProcessTweener(ref tweenerMagnet));
		
	}

	void OnDestroy(){
		Go.killAllTweensWithTarget(transform);
	}


}
