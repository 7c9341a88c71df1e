using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using PathologicalGames;

[RequireComponent(typeof(DordeNex.SWActivatorScript))]
public class PatternController : MonoBehaviour { 

	[HideInInspector] public List<PatternVariation> listVariations = new List<PatternVariation>();
	[HideInInspector] public Dictionary<object, bool> prefabVariationStates = new Dictionary<object, bool>();
	public GameObject startAnchor;
	public GameObject endAnchor;
	[HideInInspector] public GameObject storedStartAnchor;
	[HideInInspector] public GameObject storedEndAnchor;
	[HideInInspector] public string relatedLevel = "Level_01";
	[HideInInspector] public string testVariation;
	public List <SafetyBridgeController> listSafetyBridges = new List<SafetyBridgeController>();

	private Camera cam;
	private float orthoSizeWidth;



	[HideInInspector] public PatternLayerController plc;
	[HideInInspector] public LevelGenerator lg;
	[HideInInspector] public bool isStartPattern;
	[HideInInspector] public string activeVariation;
	private List<PowerUpController> listPowerUps;
	[HideInInspector] public int number = 0;
	private bool despawnInitialized; 
	
	//ferr2d
	private Ferr2D_Path[] ferrPathes;
	private static bool ferrPreparationsDone = false;


	private GameSceneController gameSceneController;


	//COINS
	private Hashtable htCoinGroups = new Hashtable(); //mangages the total amount of coin groups
	private Hashtable htCoinCroupCount = new Hashtable();// manages the current amount. decreases everytime a coin of the group is collected


	//how many coins are in the pattern in total
	private int totalCoinsInPattern = 0;

	//What kind of group the coins are
	private Hashtable htCoinGroupValue = new Hashtable();





	//DESPAWN
	public delegate void PositioningInWorldFinished();
	public event PositioningInWorldFinished
		On_PositioningInWorldFinished;

	public string pureName{
		get{
			// Strips the pool or instance suffix beginning at "(". A name without "(" makes
			// IndexOf return -1 and Substring throw.
			return (this.name.Substring(0, this.name.IndexOf("(")));
	
		}
	}



	private ArrayList listSpriteCollectors = new ArrayList();


	public static void Reset(){
		ferrPreparationsDone = false;

	}


	void Awake(){
		if(storedEndAnchor) endAnchor = storedEndAnchor;
		if(storedStartAnchor) startAnchor = storedStartAnchor;
		lg = SWGM.shared.lg;
		if(lg == null){
			SWDebug.Log("No Level Generator found");
		}


		activeVariation = lg.currentVariation;

		
		listPowerUps = new List<PowerUpController>();

		gameSceneController = SWGM.shared.gsc;


		//ensure disabled ferr2d colliders - they are unused!
		Ferr2DT_PathTerrain[] ferrPathTerrain = this.transform.GetComponentsInChildren<Ferr2DT_PathTerrain>();
		foreach(Ferr2DT_PathTerrain pathTerrain in ferrPathTerrain){
			// A terrain with no collider side enabled would still build an empty collider mesh.
			// Turning createCollider off skips that work for it.
			if(!pathTerrain.collidersBottom && !pathTerrain.collidersTop && !pathTerrain.collidersLeft && !pathTerrain.collidersRight){
				if(pathTerrain.createCollider) Debug.LogWarning("Create Collider should be disabled for: "+pureName);
				pathTerrain.createCollider = false;
			}
		}





		// The static flag means only the first pattern that has a Ferr2D_Path patches the shared
		// materials. Since sharedMaterials are shared assets, this affects every terrain using
		// them. Reset() clears the flag so the next scene patches again. The renderer needs at
		// least two shared materials.
		if(!ferrPreparationsDone){

			Ferr2D_Path mainPath = this.transform.GetComponentInChildren<Ferr2D_Path>();
			if(mainPath != null){

				mainPath.GetComponent<Renderer>().sharedMaterials[0].shader = QualitySelector.current.FillShader;
				mainPath.GetComponent<Renderer>().sharedMaterials[1].shader = QualitySelector.current.AlphaBlendingShader;

				ferrPreparationsDone = true;

			}
		}
	

	}


	// When a FerrTerrain gets created it needs to recalculate the collider meshes
	// This is an expansive Task! So we should reduce it to an necessary mininmum!
	// This Method is supposed to be called from the item game object when its in the right position in the world!
	public void CreateFerr2dColliders( ){
		Ferr2DT_PathTerrain[] ferrPathTerrain = this.transform.GetComponentsInChildren<Ferr2DT_PathTerrain>();
		foreach(Ferr2DT_PathTerrain pathTerrain in ferrPathTerrain){
			// createCollider is cleared after the rebuild, so a second call on the same instance
			// does no extra work.
			if(pathTerrain.createCollider){
				pathTerrain.RecreateCollider();
				// Do NOT re-enable the collider! This will lead to a double calculation on instantiation of the object in the world!
				// This method is supposed to be called from the item game object when its in the right position in the world!
				pathTerrain.createCollider = false;
			}
		}
		
	}




	private void OnDespawned()
	{
		listSafetyBridges.Clear();
	}




	//ATTENTION!!!!!
	//IF Activation occurs in Semi Coroutine Mode
	//SWActivatorScript.Activate() will break after finished because the callingComponent is null
	//ATTENTION!!!!!
	
	void OnActivated(){
		despawnInitialized = false;

		//reset the sprite collector list
		listSpriteCollectors.Clear();

		// Coin groups are counted only on the first activation, because pooled instances keep
		// their tables. totalCoinsInPattern adds up on every count, so this guard keeps it from
		// doubling.
		if(htCoinGroups.Count <= 0){
			CountCoinGroups();
		}
		// The per-activation counters are refilled from the fixed totals, so each respawn pays the
		// group bonus again.
		ResetCoinGroupCounter();
		SWGM.shared.pc.SetCoinsInFlightLevel(totalCoinsInPattern);
		
		listPowerUps.Clear();

		activeVariation = lg.currentVariation;
		if(storedEndAnchor){
			endAnchor = storedEndAnchor.GetComponent<Transform>().gameObject;
		}
		if(storedStartAnchor){
			startAnchor = storedStartAnchor.GetComponent<Transform>().gameObject;
		}

	}

	void OnSpawned(){

	}

	void Start(){
		cam = SWGM.shared.mainCamera;
		orthoSizeWidth = cam.orthographicSize * Screen.width/Screen.height;
		plc = SWGM.shared.plc;
	}


//////UPDATE
	void Update() { 

		if(!despawnInitialized && gameSceneController.gameState == GameState.running){
			// Despawn once the pattern's end anchor is two screen widths behind the camera, i.e.
			// fully off screen with margin. The despawnInitialized flag makes this fire only once
			// per activation, so RemovePattern, and the new pattern it requests, run once.
			if((cam.transform.position.x) > endAnchor.transform.position.x + orthoSizeWidth*2){
				despawnInitialized = true;
				SWDebug.Log("RemovePattern:"+this.name);
				plc.RemovePattern(this); 
			}
			else{
				// While the player is strictly between the anchors, this pattern is reported as
				// the running one. Both comparisons are exclusive, so a player exactly on an
				// anchor reports nothing that frame.
				if((SWGM.shared.pc.transform.position.x) > startAnchor.transform.position.x){
					if((SWGM.shared.pc.transform.position.x) < endAnchor.transform.position.x){
						lg.SetRunningPatternNumber(number);
					}
				}
			}

	

		}
	}






	void OnDrawGizmos(){
		if (startAnchor != null) {
			Gizmos.DrawIcon(startAnchor.transform.position , "StartAnker");
	} 

	if (endAnchor != null) {
		Gizmos.DrawIcon(endAnchor.transform.position , "EndAnker");
	}

		if(startAnchor != null && endAnchor != null){
			Gizmos.DrawLine(startAnchor.transform.position, endAnchor.transform.position);
	}	
	
	
	}




	public string GetCurrentVariation(){
		return lg.currentVariation;
	}






	public void SetStoredStartAnchor(){
		if(storedStartAnchor == null){
			storedStartAnchor = startAnchor;

		}
	}
	public void SetStoredEndAnchor(){
		if(storedEndAnchor == null){
			storedEndAnchor = endAnchor;
			
		}
	}












	//PowerUPS
	public void AddAvailablePowerUp(PowerUpController powerup){
		listPowerUps.Add(powerup);
	}

	public void RecheckPowerUpsRightToExist(PowerUpController activatedPowerUp){
		SWDebug.Log("PowerUps in List:"+listPowerUps.Count);
		foreach(PowerUpController pwUp in listPowerUps){
			if(pwUp != activatedPowerUp){
				pwUp.RecheckPosition();
			}
		}
	}







	//Despawn
	public void RaiseEvent_PositioningInWorldFinished(){
		if (On_PositioningInWorldFinished != null)
			On_PositioningInWorldFinished();  // Raise the event

		StartCoroutine(SendMessageFinalPositionSet()); //tell the Components like coinflyins that they can put their components now to memory
	}

	IEnumerator SendMessageFinalPositionSet()
	{
		// The delay lets the placed pattern settle before children receive
		// PatternControllerHasFinalPosition. Receivers are optional.
		yield return new WaitForSeconds(.25f);
		gameObject.BroadcastMessage("PatternControllerHasFinalPosition", SendMessageOptions.DontRequireReceiver);
		yield return null;
	}



	//sending a message to the pattern's components that we are going to despawn (DespawnSelf sends it just before the pattern goes back to the pool)
	//This can be used by coin flyins e.g. to reset their collected flag that prevents them from despawning themselves
	//This prevents them from remaining in the dormant state after the despawning has initiated even if that element is inside the activation zone
	public void SendAboutToDespawnMessage(){
		gameObject.BroadcastMessage("OnAboutToDespawn", SendMessageOptions.DontRequireReceiver);		
	}


	


	//Coins
	private void ResetCoinGroupCounter(){
		// Hashtable keys are enumerated while values are written. This works because each value is
		// stored under a key that already exists, so the key set does not change.
		foreach(CoinGroup group in htCoinGroups.Keys){
			htCoinCroupCount[group] = htCoinGroups[group];
		}
	}





	void CountCoinGroups(){
		//coins
		CoinController[] coins = this.GetComponentsInChildren<CoinController>();
		totalCoinsInPattern += coins.Length;
		foreach(CoinController cc in coins){
			// Per group this keeps the coin count and the summed valuerInCoinGroup. For example,
			// three coins with value 2 give a count of 3 and a value of 6.
			if(htCoinGroups.Contains(cc.coinGroup)){
				int count = (int)htCoinGroups[cc.coinGroup];
				htCoinGroups[cc.coinGroup] = count + 1;


				float sum = SWHelper.SafeFloatCast(htCoinGroupValue[cc.coinGroup]);
				htCoinGroupValue[cc.coinGroup] = sum + cc.valuerInCoinGroup;
			}
			else{
				htCoinGroupValue[cc.coinGroup] = cc.valuerInCoinGroup;
				htCoinGroups[cc.coinGroup] = 1;
			}
		}
	}

	
	public void CoinGotCollected(CoinController cc){

		// Coins whose group was not counted at activation are logged and ignored.
		if(!htCoinCroupCount.Contains(cc.coinGroup)){
			SWDebug.Log ("Group Not found:"+cc.coinGroup );
			return;
		}
		int count = (int)htCoinCroupCount[cc.coinGroup];

		count -= 1;
		// The bonus is paid when the last coin of the group is collected. Later collections push
		// the count below zero and pay again, since the test is <= 0. The summed group value is
		// rounded to an int before the bonus lookup.
		if(count <= 0){
			int bonusCoins = SWGM.shared.GetCoinBonusForCoinGroupValue(Mathf.RoundToInt(SWHelper.SafeFloatCast(htCoinGroupValue[cc.coinGroup])));
			SWGM.shared.pc.AddBonus(bonusCoins );
		}

		htCoinCroupCount[cc.coinGroup ] = count;
	}












	//SafetyBridges
	public void ActivateSafetyBridges(float xPosRightBorder){
		float xLimit = SWGM.shared.pc.transform.position.x - 6f;
		if(listSafetyBridges != null){
			foreach(SafetyBridgeController bridgeController in listSafetyBridges){
				float xPos = bridgeController.GetComponent<Collider>() != null ? bridgeController.GetComponent<Collider>().bounds.center.x : bridgeController.transform.position.x;
				// A bridge is on whenever the player is dashing, or when its left edge (its center
				// x minus xLeftExtent) is at or left of the given border. Otherwise it is switched
				// off. It uses the collider center when there is a collider, else the transform
				// position.
				if(SWGM.shared.pc.effectDurationDash > 0 || (xPos - bridgeController.xLeftExtent) <= xPosRightBorder){
					bridgeController.ActivateBridge();
				}
				else{
					bridgeController.DeactivateBridge();
				}
			}
		}
	}












	//Frame Based Despawn
	public void InitDespawn(){
		float time = Time.realtimeSinceStartup;


		//find sprite collectors and add to list
		SpriteCollector[]  spriteCollectors = transform.GetComponentsInChildren<SpriteCollector>();
		// The list was cleared on activation. Calling this twice in one activation would add every
		// collector twice.
		foreach(SpriteCollector sc in spriteCollectors){
			listSpriteCollectors.Add(sc);
		}


		// Sprite collectors are despawned one at a time. Each one calls UnregisterSpriteCollector
		// when it is done, which starts the next. The pattern returns itself to the pool only
		// after the list empties.
		if(listSpriteCollectors.Count == 0){
			DespawnSelf();
		}
		else{
			SpriteCollector sc = (SpriteCollector)listSpriteCollectors[0];
				sc.InitFrameBasedDespawn();

		}


	}

	public void DespawnImmediate(){
		SpriteCollector[]  spriteCollectors = transform.GetComponentsInChildren<SpriteCollector>();
		foreach(SpriteCollector sc in spriteCollectors){
			sc.despawnSprites();
		}
		DespawnSelf();

	}


	/// <summary>
	/// Removing a collector that is not listed still triggers the next step. A repeat call after
	/// the list is empty despawns the pattern again.
	/// </summary>
	public void UnregisterSpriteCollector(SpriteCollector thisSC){
		listSpriteCollectors.Remove(thisSC);
		if(listSpriteCollectors.Count == 0){
			DespawnSelf();
		}
		else{
			SpriteCollector sc = (SpriteCollector)listSpriteCollectors[0];
			sc.InitFrameBasedDespawn();
		}
	}

	private void DespawnSelf(){
		SendAboutToDespawnMessage();
		PathologicalGames.PoolManager.Pools["Patterns"].Despawn(this.transform);

	}






	//LOW SPECS
	/// <summary>
	/// Method to get rid of all back- and foreground stuff.
	/// Only Platforms, stones etc. remain
	/// </summary>
	public void AdjustLowSpecs(){

		Ferr2DT_PathTerrain[] ferrPathTerrain = this.gameObject.GetComponentsInChildren<Ferr2DT_PathTerrain>();
		foreach(Ferr2DT_PathTerrain pathTerrain in ferrPathTerrain){
			// Terrain named with a "Y-" or "Z-" prefix counts as back or foreground and is
			// destroyed outright. Everything else stays.
			if(pathTerrain.name.StartsWith("Y-") || pathTerrain.name.StartsWith("Z-")){
				DestroyImmediate( pathTerrain.gameObject);
			}
		}


		//remove particle systems
		ParticleSystem[] particleSystems = this.gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem particle in particleSystems){
			if (particle != null){
				DestroyImmediate(particle.gameObject);	
			}
		}

	}


	/// <summary>
	/// Default Color arguments are all-zero (transparent black). They are used only when setColor
	/// is true.
	/// </summary>
	public void SetForeAndBackgroundMaterial(Ferr2DT_TerrainMaterial aMaterial, bool setColor = false, Color yColor = new Color(), Color zColor = new Color()){
		Ferr2DT_PathTerrain[] ferrPathTerrain = this.GetComponentsInChildren<Ferr2DT_PathTerrain>();
		foreach(Ferr2DT_PathTerrain pathTerrain in ferrPathTerrain){
			if(pathTerrain.name.StartsWith("Y-") || pathTerrain.name.StartsWith("Z-")){
				if(pathTerrain.transform.GetComponent<SafetyBridgeController>() == null){ //dont set the material of safetybridges
					pathTerrain.SetMaterial(aMaterial);
					if(setColor){
						// Only "Y-" and "Z-" names reach here. A "Y" start takes yColor and all
						// others take zColor.
						if(pathTerrain.name.StartsWith("Y")){
							pathTerrain.vertexColor = yColor;
						}
						else{
							pathTerrain.vertexColor = zColor;
						}
					}
				}
			}
		}
	}




	

	
	public void SetDefaultMaterial(Ferr2DT_TerrainMaterial aMaterial){
		Ferr2DT_PathTerrain[] ferrPathTerrain = this.GetComponentsInChildren<Ferr2DT_PathTerrain>();
		foreach(Ferr2DT_PathTerrain pathTerrain in ferrPathTerrain){
			// Only terrain without a "Y-"/"Z-" prefix gets this material. Safety bridges are
			// excluded here and get theirs through SetSafetyBridgeMaterial.
			if(!pathTerrain.name.StartsWith("Y-") && !pathTerrain.name.StartsWith("Z-")){
				if(pathTerrain.transform.GetComponent<SafetyBridgeController>() == null){ //dont set the material of safetybridges
					pathTerrain.SetMaterial(aMaterial);		
				}	
			}
		}
	}





	
	public void SetSafetyBridgeMaterial(Ferr2DT_TerrainMaterial aMaterial){
		Ferr2DT_PathTerrain[] ferrPathTerrain = this.GetComponentsInChildren<Ferr2DT_PathTerrain>();
		foreach(Ferr2DT_PathTerrain pathTerrain in ferrPathTerrain){
			if(pathTerrain.transform.GetComponent<SafetyBridgeController>() != null){ //set the material of safetybridges
				pathTerrain.SetMaterial(aMaterial);		
				
			}		
		}
	}
	
}
