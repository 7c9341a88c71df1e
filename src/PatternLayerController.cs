/*
 * Keeps the list of patterns currently in the level, retires them when asked and hands the
 * background parallax settings to a child ParallaxController. A pattern leaving through
 * RemovePattern is dropped from the list, then either despawned through its frame-based despawn or
 * destroyed if it is the start pattern, and the level generator is asked for the next random
 * pattern each time.
 */
using UnityEngine;
using System.Collections.Generic;


public class PatternLayerController : MonoBehaviour {
	
	[HideInInspector] public LevelGenerator lg;
	public List<PatternController> listActivePatterns;

//Player Padding Moves
	[HideInInspector] public float BackRatio = 0.5f; 
	[HideInInspector] public float BackYSmoothFactor = 0.01f;
	[HideInInspector] public float FrontRatio = 1.2f;
	[HideInInspector] public float FrontYSmoothFactor = 0.01f;

	[HideInInspector] public bool BackYMovement;
	[HideInInspector] public bool FrontYMovement;

	private playerController pc;
	private float playerStartSpeed;

	//Background Moves 
	[HideInInspector] public float BackgroundRatio = 0.7f;
	[HideInInspector] public float xBackgroundSmoothOffset = 0.1f; 

	[HideInInspector] public ParallaxController backgroundParallaxController;





	void Awake(){
		// The generator is found by the scene object name "LevelGenerator", so that object must
		// keep this exact name.
		lg = GameObject.Find ("LevelGenerator").GetComponent<LevelGenerator>();
		pc = FindObjectOfType(typeof(playerController)) as playerController;
		playerStartSpeed = pc.speed; //this one is needed to be able to reset the playerspeed game object state
		SWDebug.Log ("Start Speed is:"+playerStartSpeed);
	}

	void Start(){
		SWDebug.Log("PatternLayerController: START");


		//parallax
		backgroundParallaxController = transform.GetComponentInChildren<ParallaxController>();
		// Start runs after every Awake, so these hidden values (0.1 and 0.7 by default) reach the
		// parallax controller once; later changes to the two fields here are not forwarded.
		backgroundParallaxController.xSmoothOffset = xBackgroundSmoothOffset;
		backgroundParallaxController.BackgroundRatio = BackgroundRatio;
	}



	public void AddNewPattern(PatternController thisPattern){
		listActivePatterns.Add(thisPattern);
	}	

	public void RemovePattern(PatternController thisPattern){
		// The Contains guard means a pattern that is not in the list is still retired and still
		// causes a new pattern to be requested.
		if(listActivePatterns.Contains(thisPattern)) listActivePatterns.Remove(thisPattern);
		if(!thisPattern.isStartPattern){
			thisPattern.InitDespawn();
		} 
		else{
			// Only non-start patterns go back to the pool through InitDespawn; the start pattern
			// is destroyed outright.
			Destroy(thisPattern.gameObject);
		}
		lg.AddNextRandomPattern();
	}


	public void RemoveAllPatternsImmediate(){
		// This path asks the level generator for no replacements, unlike RemovePattern.
		foreach(PatternController otherPattern in listActivePatterns){
			otherPattern.DespawnImmediate();
		}
		// The list is cleared after the loop because removing entries inside the foreach would
		// break the enumerator.
		listActivePatterns.Clear();
	}

	public void DeletePattern(PatternController thisPattern){
		// Unlike RemovePattern, this leaves listActivePatterns and the level generator untouched.
		thisPattern.InitDespawn();
	}

	public void RecheckActivePatternsForPowerUps(PowerUpController activatingPowerUp){
		foreach(PatternController activePattern in listActivePatterns){
			// Skips entries that Unity reports as destroyed.
			if(activePattern != null){
				activePattern.RecheckPowerUpsRightToExist(activatingPowerUp);
			}
		}
	}
}
