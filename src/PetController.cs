/*
 * Moves a pet companion along with the player. Flying pets follow at a fixed horizontal offset and
 * hover above the ground with a sine bob, while running pets follow on the ground with a shadow
 * and fall with capped gravity when not grounded. Update does nothing until SetPlayerController
 * supplies the player and isActive is true. FlyTo and JumpTo start Go tweens on varYPos, which
 * Update reads as the height while they run; for flying pets, a positive targetPoint.x marks a
 * running FlyTo. OnPauseGame and OnResumeGame freeze and restore the animation and tweens.
 */
using UnityEngine;
using PathologicalGames;
using Spine;


public class PetController : MonoBehaviour {

	public PetType petType;
	public float flyingSpeed = 1f;
	public float flyingMinDistance = 0.1f;
	public float jumpMulti = 0.5f;
	private bool isJumping;
	[HideInInspector] public bool isActive;
	[HideInInspector] public string petShortCode = "PET01";
	/// <summary>
	/// Built in Start as a bit mask holding only the "GroundLayer" layer; every ground raycast here
	/// uses it.
	/// </summary>
	private LayerMask groundLayerMask = 0;
	private tk2dSprite shadow;
	private float totalGravity;

	private CharacterController cc;
	private Vector3 targetPoint = Vector3.zero;
	private Vector3 refVelo = Vector3.zero;
	private float flyingPetSineMulti = 0.2f;

	//babypoints
	[HideInInspector] public int totalBabyPoints; 

	SkeletonAnimation saPet;
	
	private float tempVelo;

	protected bool isPaused = false;
	playerController pc;
	/// <summary>
	/// Holds the animation speed from before a pause so that OnResumeGame restores it rather than
	/// forcing 1.
	/// </summary>
	float _storedTimeScale;


	public Vector3 offsetDash = new Vector3(0 , 0.25f, -0.2f);
	public Vector3 scaleDash = new Vector3(5, 5 ,0);


	private Transform _transform;
	/// <summary>
	/// Hides Component.transform and caches the Transform on first use.
	/// </summary>
	new public Transform transform
	{
		get
		{
			if (_transform == null)
			{
				_transform = GetComponent<Transform>();
			}
			return _transform;
		}
	}


	void OnPauseGame() {
		_storedTimeScale = saPet.timeScale; 
		saPet.timeScale = 0;
		SWHelper.PauseAllTweensForObject(this);
		// The jump chain is paused on its own as well as the pet's tweens.
		if(chainJump != null) chainJump.pause();
		isPaused = true; 
	}
	
	void OnResumeGame() {
		saPet.timeScale = _storedTimeScale; 
		SWHelper.ResumeAllTweensForObject(this);
		if(chainJump != null) chainJump.play();
		isPaused = false;
	}






	//shadow control
	private float shadowOpacity = 0.6f;
	
	//flying control
	private Vector3 newPos = Vector3.zero;
	
	
	//JumpControl
	private float _varYPos;
	private GoTweenChain chainJump;
	
	
	
	//SineOps
	private float _sinVal;
	public float sinVal{
		get{
			return _sinVal;
		}
		set{
			_sinVal = value;
		}
	}
	
	private void StartSine(){
		GoTweenConfig config = new GoTweenConfig();
		config.setEaseType(GoEaseType.Linear);
		// sinVal rises linearly to 2π over three seconds and restarts, so Update's
		// Mathf.Sin(sinVal) * 0.2 gives a ±0.2 bob with a three-second period.
		config.floatProp("sinVal", Mathf.PI*2, false); 
		config.setLoopType(GoLoopType.RestartFromBeginning);
		config.setIterations(-1); // loop forever
		Go.to(this, 3f, config);
	}
	
	
	
	//DashEffect
	private GameObject _dashEffect;
	
	

	

	void Start(){
		groundLayerMask = (1 << LayerMask.NameToLayer("GroundLayer"));

		//RunningPet
		if(petType == PetType.RunningPet){
			
			//create shadow for running pet
			GameObject shadowContainer = (GameObject)Instantiate(Resources.Load("Prefabs/Pets/Misc/PetShadow"));
			// The shadow is parented to the game layer, not to the pet, so it has to be moved and
			// destroyed separately.
			shadow = shadowContainer.GetComponent<tk2dSprite>();
			shadow.transform.parent = SWGM.shared.gameLayer.transform;
			shadow.transform.localPosition = new Vector3(0 , 0, -0.9f);
			
			//get character controller
			cc = GetComponent<CharacterController>();
			if(cc == null){
				SWDebug.LogError("A running pet must have a CharacterController attached!!");
			}
			
			
		}

		//Dash Effect
		InitDashEffect();
		// Must follow InitDashEffect, which creates the object being hidden; hiding also zeroes
		// targetPoint.x.
		ShowDashEffect(false);



        saPet = transform.GetComponentInChildren<SkeletonAnimation>();

        if (saPet == null)
        {
            SWDebug.LogError("No SkeletonAnimation found!");
        }
	}


	











	// Update is called once per frame
	void Update () {
		if(pc == null || pc.isDead || isPaused || !isActive) return;

		

		//FlyingPet
		if(petType == PetType.FlyingPet){
			
			if(!pc.isDead){
				// Outside runner mode the pet is pinned to the player with no smoothing.
				if(pc.gameMode != GameMode.Runner){
					newPos = transform.position;
					newPos.x = pc.gameObject.transform.position.x + pc.offsetFlyingPet.x;
					newPos.y = pc.transform.position.y + 0.5f;

				}
				else{
					if(pc.isDashing){
						targetPoint = pc.transform.position + pc.offsetDashFlyingPet;
						// A smooth time of one frame's length makes the pet catch up with the dash
						// target almost at once.
						newPos = Vector3.SmoothDamp(transform.position, targetPoint, ref refVelo , Time.deltaTime);
					}
					else{
						//horizontal
						newPos = this.gameObject.transform.position;
						newPos.x = pc.gameObject.transform.position.x + pc.offsetFlyingPet.x;
						
						//vertical
						if(targetPoint.x > 0){
							newPos.y = varYPos;
							
						}
						else{
							RaycastHit hit;
							if( Physics.Raycast (transform.position+Vector3.up*2, Vector3.down, out hit,10, groundLayerMask) ){
								targetPoint.y = hit.point.y + pc.offsetFlyingPet.y;
								// Setting x to -1 keeps this branch tracking the ground, each
								// frame re-reading the ground height below the pet.
								targetPoint.x = -1;
							}
							newPos.y = Mathf.SmoothDamp(newPos.y, targetPoint.y, ref tempVelo , Time.deltaTime);
						}
						newPos.y += (Mathf.Sin(sinVal)*flyingPetSineMulti );
					}
				}
				transform.position = newPos;
				
			}
			
			
			
		}
		else{
			if(pc.gameMode != GameMode.Runner){
				newPos = transform.position;
				// During a Speedburst the running pet keeps a fixed 0.5 ahead of the player
				// instead of xOffsetRunningPet.
				if(pc.activePowerUp == PowerUpType.Speedburst) 	newPos.x = pc.gameObject.transform.position.x + 0.5f;
				else  					 												newPos.x = pc.gameObject.transform.position.x + pc.xOffsetRunningPet;
				newPos.y = pc.transform.position.y - 0.5f;
				
			}
			else{
				if(pc.isDashing){
					targetPoint = pc.transform.position + pc.offsetDashRunningPet;
					newPos = Vector3.SmoothDamp(transform.position, targetPoint, ref refVelo , Time.deltaTime);
				}
				else if(isJumping){
					newPos = transform.position;
					newPos.x = pc.gameObject.transform.position.x + pc.xOffsetRunningPet;
					newPos.y = varYPos;
				}
				else{
					
					newPos = transform.position;
					targetPoint.x = pc.transform.position.x + pc.xOffsetRunningPet;
					newPos.x = Mathf.SmoothDamp(transform.position.x, targetPoint.x, ref tempVelo , Time.deltaTime);
					RaycastHit hit;
					// Counts as grounded only if the controller is grounded and ground lies within
					// 2 units below the pet (ray from 2 above, length 4).
					if(cc.isGrounded && (Physics.Raycast (transform.position+Vector3.up*2, Vector3.down, out hit,4, groundLayerMask)) ){
						newPos.y = hit.point.y;
						if(shadow != null){
							shadow.transform.position = new Vector3(newPos.x , newPos.y , shadow.transform.position.z);
							shadow.color = new Color( 1 , 1 , 1 ,  shadowOpacity);
							// Tilts the shadow to match the slope under the pet.
							shadow.transform.rotation = Quaternion.FromToRotation( Vector3.up, hit.normal );
						}
						
						totalGravity = 0;
					}
					else{
						
						if(shadow != null){
							
							shadow.color = new Color( 1 , 1 , 1 ,  0);
						}
						if(!isJumping){
							// Fall speed grows by pc.gravity per second but is capped at a tenth
							// of it; with gravity 20 and 0.02 s frames it rises 0.4 per frame to
							// the cap of 2 units per second after five frames.
							totalGravity = Mathf.Min ( totalGravity + pc.gravity * Time.deltaTime , pc.gravity * 0.1f );
							newPos.y -= (totalGravity * Time.deltaTime );
						}
						
					}
					
				}
			}
			transform.position = newPos;
		}
	}


	public void SetPlayerController(playerController plc){
		pc = plc;
		// Snaps a running pet onto the ground as soon as the player is assigned.
		SetPetOnGround();
	}


    public void SetPetOnGround()
    {
		if(petType == PetType.RunningPet){
			newPos = transform.position;
			newPos.x = pc.gameObject.transform.position.x + pc.xOffsetRunningPet;
			RaycastHit hit;
			// The ray starts 4 units above the pet and is 10 long, so ground up to 6 units below
			// is found.
			if((Physics.Raycast (transform.position+Vector3.up*4, Vector3.down, out hit,10, groundLayerMask)) ){
				newPos.y = hit.point.y;
				if(shadow != null){
					shadow.transform.position = new Vector3(newPos.x , newPos.y , shadow.transform.position.z);
					shadow.color = new Color( 1 , 1 , 1 ,  shadowOpacity);
					shadow.transform.rotation = Quaternion.FromToRotation( Vector3.up, hit.normal );
				}
				
				totalGravity = 0;
			}
			transform.position = newPos;
		}
	}



	public void FlyTo(Vector3 point){
		RaycastHit hit;
		if( Physics.Raycast (point+Vector3.up*2, Vector3.down, out hit,10, groundLayerMask) ){
			point.y = hit.point.y;
		}
		varYPos = transform.position.y;
		// Only horizontal distance counts; divided by the current speed, it gives the flight time,
		// so 6 units at speed 12 take 0.5 s.
		float distX = (point.x > transform.position.x ? point.x - transform.position.x : transform.position.x  - point.x);
		float speedFactor = pc.moveMode == MoveMode.Dash ? pc.speedDash : pc.speed; 	
		float time = distX / speedFactor;
		float yPos = point.y + pc.offsetFlyingPet.y; 	
		
		targetPoint.x = point.x;
		GoTweenConfig config = new GoTweenConfig();
		config.setEaseType(GoEaseType.SineInOut);
		config.floatProp("varYPos", yPos, false); 
		config.onComplete(delegate (AbstractGoTween tween){
			// Ends the FlyTo state so Update goes back to ground tracking.
			targetPoint.x = -1;
	    });
		Go.to(this, time, config);
	}

	
	
	public float varYPos{
		get{
			return _varYPos;
		}
		set{
			_varYPos = value;
		}
	}
	public void JumpTo(Vector3 point){
		if(isJumping) return;
		// Relies on the shadow created in Start, which only running pets get.
		shadow.GetComponent<Renderer>().enabled = false;
		
		RaycastHit hit;
		if( Physics.Raycast (point+Vector3.up*2, Vector3.down, out hit,4, groundLayerMask) ){
			point.y = hit.point.y;
		}
		
		varYPos = transform.position.y;
		float distX = (point.x > transform.position.x ? point.x - transform.position.x : transform.position.x  - point.x);
		// The peak is measured from the higher of the start and landing heights.
		float yPos = point.y > transform.position.y ? point.y : transform.position.y; 	
		float speedFactor = pc.moveMode == MoveMode.Dash ? pc.speedDash : pc.speed; 	
		float time = distX / speedFactor;
		// With a distance of 4, speed 8 and jumpMulti 0.5 the jump lasts 0.5 s and peaks 2 above
		// that height, reached in 0.25 s.
		float targetYMax = yPos + (distX * jumpMulti);
		float targetYMin = point.y;
		isJumping = true;
		
		//up
		GoTweenConfig configUp = new GoTweenConfig();
		configUp.setEaseType(GoEaseType.SineOut);
		configUp.setIterations(1);
		configUp.floatProp("varYPos", targetYMax, false); 
		GoTween tweenUp = new GoTween (this, time * .5f, configUp);
		
		//down
		GoTweenConfig configDown = new GoTweenConfig();
		configDown.setEaseType(GoEaseType.SineIn);
		configDown.setIterations(1);
		configDown.floatProp("varYPos", targetYMin, false); 
		configDown.onComplete(delegate (AbstractGoTween tween){
			// Clearing isJumping here is what lets the next JumpTo through, since the guard at the
			// top rejects overlapping jumps.
			isJumping = false;
			shadow.GetComponent<Renderer>().enabled = true;
			chainJump = null;
		});
		GoTween tweenDown = new GoTween (this, time * .5f, configDown);
		
		
		
		//combine them
		chainJump = new GoTweenChain();
		chainJump.autoRemoveOnComplete = true;
		chainJump.append( tweenUp ).append( tweenDown );
		chainJump.play();
	}
	
	
	//dash effect
	private void InitDashEffect(){
		_dashEffect  = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Effects/DashEffect") );
		_dashEffect.transform.parent = this.transform;
		_dashEffect.transform.localScale = scaleDash;
		_dashEffect.transform.localPosition = offsetDash;

	}

	public void ShowDashEffect(bool show){
		_dashEffect.SetActive(show);
		if(!show){
			targetPoint.x = 0;
		}
	}







	[System.Obsolete("This method appears to be of no use!")]
	public void DestroySelf(){
		if(shadow != null){
			// The shadow is not a child of the pet, so it is destroyed first and on its own.
			DestroyImmediate(shadow.gameObject);
			shadow = null;
		}
		
		DestroyImmediate(this.gameObject);
	}
	
	
	void OnDestroy(){
		// Stops Go from writing varYPos or sinVal on a pet that no longer exists.
		Go.killAllTweensWithTarget(this);
	}






	public void ShowPet(){
		saPet.gameObject.SetActive(true);
	}
	public void HidePet(){
		saPet.gameObject.SetActive(false);
		if(_dashEffect != null)	_dashEffect.gameObject.SetActive(false);
		ResetState();
	}
	public void ResetState(){
		isJumping = false;
		// Killing all of the pet's tweens also stops a running sine loop, and it lets the next
		// JumpTo start a jump.
		Go.killAllTweensWithTarget(this);	
	}

	public float GetBabyMulti(){					
		// Codes longer than three characters, such as the default "PET01", are looked up in the
		// store data; shorter ones get a neutral multiplier of 1.
		float multi = petShortCode.Length > 3 ? SWVStoreData.shared.GetPetAdvantageBabyMulti(petShortCode) : 1.0f;
		return multi;
	
	}
}
