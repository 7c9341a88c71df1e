/*
 * Moves a pooled crown ahead of the player, then lets it drift back while bobbing until the player
 * or a pet touches it for points, or it falls off-screen behind the player. Update moves it each
 * frame: it follows the ground with a downward raycast and moves sideways at a multiple of the
 * player's speed. Over a gap it follows a tweened height set by BypassGap, and while a dash or
 * magnet effect runs it is pulled to the player. OnSpawned resets state, SetCrownType then places
 * the crown and sets its tier, and RemoveSelf stops its tweens and returns it to the "Misc" pool.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;
using PathologicalGames;

public class FlyingCrownController : MonoBehaviour {
	

	// PUBLIC INSTANCE VARIABLES
	public float flyAheadDistance = 6f;
	public bool flyAheadDistancedReached;	// Indicates that the crown is close enough to being collected
	public float HighYOffset = 3f;
	public float LowYOffset;
	public float fastSpeedMulti = 1.1f;
	public float slowSpeedMulti = 0.9f;
	public Vector3 targetPoint = Vector3.zero;
	private Vector3 newPos = Vector3.zero;
	public bool isBypassingGap = false;
	public float sineYMulti = 2f;
	public float sineDuration = 1.5f;
	
	
	// PRIVATE INSTANCE VARIABLES
	private LayerMask groundLayerMask = 0;
	private CrownType typeCrown;	// Indicates the crown value of crown
	private tk2dSpriteAnimator saCrown;		// Crown sprite
	private float yOffset;	// Res value for crown height
	private bool collected;	// Indicates that crown was collected already
	public ParticleSystem psTrail;
	private Camera cam;
	private float orthoSizeWidth;
	
	private float magnetRange;
	private bool magnetActive;
	private float dampVelo;
	
	protected bool isPaused;
	
	private playerController pc;
	
	private Transform _transform;
	
	/// <summary>
	/// Looks up the Transform once and caches it, so later reads skip GetComponent.
	/// </summary>
	public Transform transform
    {
        get
        {
            if( _transform == null )
            {
                _transform = GetComponent<Transform>();
            }
            return _transform;
        }
    }
    
    
	
	/// <summary>
	/// A property rather than a field, because the Go tween in StartSineMovement animates it by the
	/// name "sinVal".
	/// </summary>
	public float sinVal
    {
        get { return _sinVal; }
        set {  _sinVal = value; }
    }
	
	/// <summary>
	/// Animated by name by the tween in BypassGap; Update adds yOffset to it while a gap is being
	/// crossed.
	/// </summary>
	public float varYPos
    {
        get { return _varYPos; }
        set {  _varYPos = value; }
    }
    
    /// <summary>
    /// Setting isPaused makes Update return at once; the sprite animation and this object's tweens
    /// are frozen too, so the bob and the gap tween stop in step.
    /// </summary>
    void OnPauseGame()
    {
    	isPaused = true;
    	saCrown.Pause();
    	SWHelper.PauseAllTweensForObject(this);
    }
    
    void OnResumeGame()
    {
    	isPaused = false;
    	saCrown.Resume();
    	SWHelper.ResumeAllTweensForObject(this);
    }
	
	// Use this for initialization
	void Awake () {
		// Player reference and magnet range are read once here, so a later change to
		// pc.MagnetRange does not reach crowns that already exist.
		saCrown = transform.GetComponentInChildren(typeof(tk2dSpriteAnimator)) as tk2dSpriteAnimator;
		
		pc = SWGM.shared.pc;
		magnetRange = pc.MagnetRange;
		
		if (psTrail == null) { psTrail = gameObject.transform.GetComponentInChildren<ParticleSystem>(); }
		
		// On low-spec settings the trail object is destroyed for good, not just hidden, and
		// psTrail is cleared.
		if (SWGM.shared.OptionsLowSpecsEnabled)
		{
			if (psTrail != null) 
			{ 
				Destroy(psTrail.gameObject);
				psTrail = null;
			}
		}
	}
	
	/// <summary>
	/// The instance is reused from the pool, so per-use flags and the sine phase go back to their
	/// start values each time it is spawned.
	/// </summary>
	void OnSpawned()
	{
		isBypassingGap = false;
		flyAheadDistancedReached = false;
		collected = false;
		sinVal = 0f;
		magnetActive = false;
	}
	
	void Start()
	{
		groundLayerMask = SWGM.shared.groundLayerMask;
		cam = SWGM.shared.mainCamera;
		// Half the visible width in world units, e.g. size 5 on a 1920x1080 screen gives 5 *
		// 1920/1080 ≈ 8.89.
		orthoSizeWidth = cam.orthographicSize * Screen.width/Screen.height;
		
		
	}
	
	// Called when collected by player
	void OnTriggerEnter(Collider collider)
	{
		// The crown can only be collected after it has flown ahead, and only once; collected stops
		// a second trigger in the same pass.
		if ( !collected && flyAheadDistancedReached )
		{
			if (collider.gameObject == pc.gameObject ||
				(pc.flyingPet != null && collider.gameObject == pc.flyingPet.gameObject) || 
				(pc.runningPet != null && collider.gameObject == pc.runningPet.gameObject) )
			{
				MasterAudio.PlaySound("CrownCollect");
				
				collected = true;
				
				int crownValue = (int)SWGM.shared.htCrownValue[typeCrown];
				
				// Worked example: a tier worth 10 with a crown-point bonus of 5 gives crownValue
				// 15, and with multiplier 1.5 the player gains (int)(15*1.5) = 22.
				crownValue += SWUserData.shared.totalCrownPoints; // Add all crown multis that you got (boost)
				
				float crownMulti = 0f;
				if (collider.gameObject == pc.gameObject)
				{
					// Player is close
					crownMulti = SWUserData.shared.totalCrownMulti; // for the player
				}
				else if (pc.flyingPet != null && collider.gameObject == pc.flyingPet.gameObject)
				{
					// Flying (Gull) is close
					crownMulti += pc.flyingPet.GetBabyMulti();
					pc.flyingPet.totalBabyPoints += (int)(crownValue*crownMulti); // yes, the baby gets this multiplier.
				}
				else if (pc.runningPet != null && collider.gameObject == pc.runningPet.gameObject)
				{
					// Running (Cub) is close
					crownMulti += pc.runningPet.GetBabyMulti();
					pc.runningPet.totalBabyPoints += (int)(crownValue*crownMulti); // yes, the baby gets this multiplier.
				} 
				else 
				{
					crownMulti += SWUserData.shared.totalCrownMulti;
				}
				
				pc.AddBabyNosPoints((int)(crownValue*crownMulti)); // yes, the player gets the baby multiplier
				
				pc.AddCrown(1);
				
				ShowDigit(crownValue, crownMulti);
				
				PlayParticleEffectPuff();
				
				magnetActive = false;
				
				RemoveSelf();
			}
		}
	}
	
	void Update() {
		
		if (isPaused) { return; }
		
		if (flyAheadDistancedReached)
		{
			// The magnet pull starts only when the crown is within a horizontal window around the
			// player while a dash or magnet effect runs; after that AddMagnetForce replaces all
			// other movement.
			if (SWGM.shared.pc.effectDurationDash > 0 || SWGM.shared.pc.effectDurationMagnet > 0)
			{
				if (!magnetActive)
				{
					if (transform.position.x > SWGM.shared.pc.transform.position.x - -SWGM.shared.pc.negMagnetRange && transform.position.x < SWGM.shared.pc.transform.position.x + magnetRange)
					{
						InitMagnetEffect(SWGM.shared.pc.activePowerUp);
					}
				}
			}
		}
	
		if (magnetActive) 
		{
			AddMagnetForce();
			return;
		}
		
		// Update flying crown movement
		newPos = transform.position;
		float finalSpeed = pc.moveMode == MoveMode.Dash ? pc.speedDash : pc.speed;
		// Player speed 10 gives 11 before the fly-ahead point, so the crown overtakes at 1 unit/s,
		// and 9 afterwards, so it falls back at 1 unit/s.
		finalSpeed = flyAheadDistancedReached ? finalSpeed * slowSpeedMulti : finalSpeed * fastSpeedMulti;
		
		if (isBypassingGap)
		{
			if (flyAheadDistancedReached)
			{
				targetPoint.y = varYPos + yOffset;
				// The sine term is added to y each frame and scaled by deltaTime, so it makes a
				// gentle bob and not a fixed offset.
				newPos.y = Mathf.SmoothDamp(newPos.y, targetPoint.y, ref dampVelo, 0.5f) + Mathf.Sin(sinVal) * sineYMulti * Time.deltaTime;
			} else {
				// Before the fly-ahead point the crown snaps straight to the tweened gap height.
				newPos.y = varYPos;
			}
			
			newPos.x += finalSpeed * Time.deltaTime;
			transform.position = newPos;
			return;
		}
		
		RaycastHit hit;
		// Casts from 5 units above the crown down to 100 units on the ground layers; on a miss
		// (over a gap) y only gets the bob.
		if (Physics.Raycast(transform.position + Vector3.up*5f, -Vector3.up, out hit, 100, groundLayerMask))
		{
			targetPoint.y = hit.point.y + yOffset;
			
			if (flyAheadDistancedReached)
			{
				newPos.y = Mathf.SmoothDamp(newPos.y, targetPoint.y, ref dampVelo, 0.5f) + Mathf.Sin(sinVal) * sineYMulti * Time.deltaTime;
			} else {
				newPos.y = Mathf.SmoothDamp(newPos.y, targetPoint.y, ref dampVelo, 0.5f);
			}
		} else {
			if (flyAheadDistancedReached)
			{
				newPos.y += Mathf.Sin(sinVal) * sineYMulti * Time.deltaTime;
			}
		}
		
		newPos.x += finalSpeed * Time.deltaTime;
		
		if (!flyAheadDistancedReached)
		{
			// E.g. player at x=0 and flyAheadDistance 6: the bob starts and the slowdown begins
			// once the crown passes x=6.
			if (newPos.x > pc.transform.position.x + flyAheadDistance)
			{
				// start sine movement
				StartSineMovement();
			
				flyAheadDistancedReached = true;
			}
		}
		
		
		transform.position = newPos;
		
		if (flyAheadDistancedReached)
		{
			// Check if it is off screen
			if (newPos.x < pc.transform.position.x - (orthoSizeWidth * 0.6f))
			{
				RemoveSelf();
			}
		}
	}
	

	
	
	// Sets the type of crown (starting point) and the animation sprite
	public void SetCrownType(CrownType cType, Vector3 StartingPoint)
	{
		// z is set one unit in front of the game layer.
		transform.position = new Vector3(StartingPoint.x, StartingPoint.y, SWGM.shared.gameLayer.transform.position.z-1);
		
		// Sets the crown value
		typeCrown = cType;
	
		// Sets the animation sprite and its value
		switch (typeCrown)
		{
			case CrownType.Tier1:
				saCrown.Play("Bronze1");
				break;
			case CrownType.Tier2:
				saCrown.Play("Bronze2");
				break;
			case CrownType.Tier3:
				saCrown.Play("Silver1");
				break;
			case CrownType.Tier4:
				saCrown.Play("Silver2");
				break;
			case CrownType.Tier5:
				saCrown.Play("Gold1");
				break;
			case CrownType.Tier6:
				saCrown.Play("Gold2");
				break;
		}
		
		// Sets y-offset for aggregating the crown, either higher or lower
		yOffset = (UnityEngine.Random.Range(0, 2) == 0) ? LowYOffset : HighYOffset;
	}
	
	private float _sinVal;
	
	/// <summary>
	/// Linear tween of sinVal from 0 to 2π, restarted without end (-1 iterations), so the bob
	/// finishes one full cycle every sineDuration seconds.
	/// </summary>
	private void StartSineMovement()
	{
		GoTweenConfig sinConfig = new GoTweenConfig();
		sinConfig.setEaseType(GoEaseType.Linear);
		sinConfig.floatProp("sinVal", Mathf.PI * 2, false);
		sinConfig.loopType = GoLoopType.RestartFromBeginning;
		sinConfig.setIterations(-1);
		Go.to(this, sineDuration, sinConfig);
	}
	
	
	
	public void SetNextFlightPoint(Vector3 nextPos)
	{
		// Gap points are ignored until the crown has flown ahead.
		if (flyAheadDistancedReached)
		{
			BypassGap(nextPos);
		}
	}
	
	private float _varYPos;
	
	public void BypassGap(Vector3 point)
	{
		RaycastHit hit;
		if (Physics.Raycast(point + Vector3.up*2f, -Vector3.up, out hit, 10, groundLayerMask))
		{
			point.y = hit.point.y;
		}
		
		// Starts the gap height at the current height minus yOffset, so the target Update builds
		// (varYPos + yOffset) begins where the crown already is.
		varYPos = transform.position.y - yOffset;
		
		float dist = point.x > transform.position.x ? point.x - transform.position.x : transform.position.x - point.x;
		float finalSpeed = pc.moveMode == MoveMode.Dash ? pc.speedDash : pc.speed;
		finalSpeed = flyAheadDistancedReached ? finalSpeed * slowSpeedMulti : finalSpeed * fastSpeedMulti;
		// The tween runs as long as the crown needs to cover the horizontal distance, e.g. 18
		// units at speed 9 takes 2 s, so the height arrives with the crown.
		float duration = dist / finalSpeed;
		
		GoTweenConfig varConfig = new GoTweenConfig();
		varConfig.setEaseType(GoEaseType.Linear);
		varConfig.floatProp("varYPos", point.y, false);
		// On completion Update goes back to ground-following by raycast.
		varConfig.onComplete(delegate(AbstractGoTween tween) {
			isBypassingGap = false;
		});
		
		Go.to(this, duration, varConfig);
		
		isBypassingGap = true;
		
	}
	
	private void PlayParticleEffectPuff()
	{
		
		// The puff is spawned from the "Particles" pool, parented to the temp container and placed
		// at the crown's position shifted by its collider extents.
		Transform t = PoolManager.Pools["Particles"].Spawn(PoolManager.Pools["Particles"].prefabs["KnobloidExplosion"]);
		
		if (t != null)
		{
			ParticleSystem par = t.GetComponent<ParticleSystem>();
			par.transform.parent = SWGM.shared.tempContainer.transform;
			
			Collider col = this.GetComponent<Collider>();
			par.transform.position = this.gameObject.transform.position + col.bounds.extents;
			par.Play(true);
		}
	}
	
	private void ShowDigit(int valueDigit, float multi)
	{
		Transform t = PoolManager.Pools["Misc"].Spawn(PoolManager.Pools["Misc"].prefabs["Digit"]);
		
		if (t != null)
		{
			DigitController dc = t.GetComponent<DigitController>();
			dc.transform.parent = SWGM.shared.tempContainer.transform;
			
			Collider col = this.GetComponent<Collider>();
		
			dc.SetColor(Color.yellow, true);
			// Shows text such as "15x1.5".
			dc.Play(valueDigit + "x" + multi, this.gameObject.transform.position + col.bounds.extents, true);
		}
	}
	
	// MAGNET EFFECT
	
	
    	
	private void InitMagnetEffect(PowerUpType pType)
	{
		// Forced so that a crown still on its way ahead also becomes collectible.
		flyAheadDistancedReached = true; // Always reach the player
		
		magnetActive = true;
		float duration = pType == PowerUpType.Speedburst ? 0.5f : 0.75f; // Just a bit faster for knobloid
		SWTweener.InitTweener(ref tweenerMagnet, 0.5f, 0f, duration);
	}
	private SWTweenData tweenerMagnet;
	
	private void AddMagnetForce() {
		
		// Each frame the crown steps toward the player's character-controller centre; the step
		// size comes from the tweener set up in InitMagnetEffect.
		transform.position = Vector3.MoveTowards(transform.position, SWGM.shared.pc.transform.position + SWGM.shared.pc.characterController.center, SWTweener.ProcessTweener(ref tweenerMagnet));
	}
	
	
	
	
	
	private void RemoveSelf()
    {
    	// Tweens are stopped first, so the sine and gap tweens do not keep writing to a pooled
    	// instance.
    	Go.killAllTweensWithTarget(this);
		
		transform.parent = SWGM.shared.lg.transform;
		PoolManager.Pools["Misc"].Despawn(transform);
    }

    void OnDestroy()
    {
    	Go.killAllTweensWithTarget(this);
    }
}
