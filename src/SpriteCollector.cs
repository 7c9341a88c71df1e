/*
 * Spawns and despawns a pattern segment's pooled children from serialized descriptions. Each
 * spriteDummy names a type that selects the Misc pool prefab: a background sprite, a light, a
 * safety bridge or a coin. It also carries the local transform and either sprite appearance or
 * coin settings. spawnSprite parents the new object under this collector and applies the stored
 * transform. Despawning returns coins, then bridges, then every remaining tk2dSprite to their
 * pools, either all at once or spread over frames by a real-time budget. The frame-based path ends
 * by unregistering the collector from its pattern controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class spriteDummy{
	
	public string name;
	public SCType type;
	public Quaternion localRotation;
	public Vector3 localScale;
	public Vector3 localPosition;
	public Color spriteColor;
	public Vector3 spriteScale;
	public int spriteId;
	public CoinGroup coinGroup;
	public CoinType coinType;
}

public class SpriteCollector : MonoBehaviour {

	[HideInInspector]
	public bool commited;
	
	[HideInInspector]
	public List<spriteDummy> listSprites = new List<spriteDummy>();


	[HideInInspector]
	public LevelGenerator lg;

	private PathologicalGames.PrefabPool _prefabPoolCoins;
	private PathologicalGames.PrefabPool _prefabPoolSafetyBridges;
	private PathologicalGames.PrefabPool _prefabPoolSpriteDummy;

	private PatternController patController;

	/// <summary>
	/// Real seconds of despawning allowed per frame before yielding: 3 ms normally and 50 ms on
	/// low-spec devices.
	/// </summary>
	private float timePerFrameForDeactivation = 0.003f;
	private float timePerFrameForDeactivationLowSpec = 0.05f;

	private PathologicalGames.PrefabPool prefabPoolCoins{
		get {
			if(_prefabPoolCoins == null){
				// Looked up once on first use and cached afterwards.
				_prefabPoolCoins = PathologicalGames.PoolManager.Pools["Misc"].prefabPools["Coin"];
			}
			return _prefabPoolCoins;
		}
	}

	private PathologicalGames.PrefabPool prefabPoolSafetyBridges{
		get {
			if(_prefabPoolSafetyBridges == null){
				_prefabPoolSafetyBridges = PathologicalGames.PoolManager.Pools["Misc"].prefabPools["SafetyBridge"];
			}
			return _prefabPoolSafetyBridges;
		}
	}

	private PathologicalGames.PrefabPool prefabPoolSpriteDummy{
		get {
			if(_prefabPoolSpriteDummy == null){
				_prefabPoolSpriteDummy = PathologicalGames.PoolManager.Pools["Misc"].prefabPools["tk2dSpriteDummy"];
			}
			return _prefabPoolSpriteDummy;
		}
	}

	void Awake(){
		
		lg = SWGM.shared.lg;

		if(SWGM.shared.isLowSpecsVersion){
			timePerFrameForDeactivation = timePerFrameForDeactivationLowSpec;
		}
	}

	public void InitFrameBasedDespawn(){
		StartCoroutine(despawnSpritesFrameBased());
	}

	// Use this for initialization
	void Start () {
		patController = SWHelper.FindAppropriatePatternController(this.gameObject);
	}

	
	public void despawnSprites(){
		
		CoinController[] coins =  transform.GetComponentsInChildren<CoinController>();
		foreach(CoinController coin in coins){
			
			// Reparenting to the level generator takes each object out of this hierarchy, so the
			// later child searches no longer find it.
			coin.transform.parent = lg.transform;
			PathologicalGames.PoolManager.Pools["Misc"].FastDespawn(coin.transform, prefabPoolCoins);
		}
		
		SafetyBridgeController[] sbs =  transform.GetComponentsInChildren<SafetyBridgeController>();
		foreach(SafetyBridgeController sb in sbs){
			
			sb.transform.parent = lg.transform;
			PathologicalGames.PoolManager.Pools["Misc"].FastDespawn(sb.transform, prefabPoolSafetyBridges);
		}
		
		tk2dSprite[] sprites =  transform.GetComponentsInChildren<tk2dSprite>();
		foreach(tk2dSprite sprite in sprites){
			
			sprite.transform.parent = lg.transform;
			
			PathologicalGames.PoolManager.Pools["Misc"].FastDespawn(sprite.transform, prefabPoolSpriteDummy);
		}
	}

	/// <summary>
	/// After each despawn, the elapsed real time is checked. With a 0.003 s budget and coins that
	/// take 0.001 s each, it yields after the 3rd, 6th and 9th coins and so on.
	/// </summary>
	private IEnumerator despawnSpritesFrameBased(){
		float time = Time.realtimeSinceStartup;

		CoinController[] coins =  transform.GetComponentsInChildren<CoinController>();
		foreach(CoinController coin in coins){
			coin.transform.parent = lg.transform;
			// Coins are reset before they go back to the pool.
			coin.ResetBeforeDespawn();
			PathologicalGames.PoolManager.Pools["Misc"].FastDespawn(coin.transform, prefabPoolCoins);
			
			if(Time.realtimeSinceStartup - time >= timePerFrameForDeactivation){
				yield return null;
				time = Time.realtimeSinceStartup;
			}
		}
		
		SafetyBridgeController[] sbs =  transform.GetComponentsInChildren<SafetyBridgeController>();
		foreach(SafetyBridgeController sb in sbs){
			sb.transform.parent = lg.transform;
			PathologicalGames.PoolManager.Pools["Misc"].FastDespawn(sb.transform, prefabPoolSafetyBridges);

			if(Time.realtimeSinceStartup - time >= timePerFrameForDeactivation){
				yield return null;
				time = Time.realtimeSinceStartup;
			}
		}
		
		tk2dSprite[] sprites =  transform.GetComponentsInChildren<tk2dSprite>();
		foreach(tk2dSprite sprite in sprites){
			sprite.transform.parent = lg.transform;
			PathologicalGames.PoolManager.Pools["Misc"].FastDespawn(sprite.transform, prefabPoolSpriteDummy);

			if(Time.realtimeSinceStartup - time >= timePerFrameForDeactivation){
				yield return null;
				time = Time.realtimeSinceStartup;
			}
		}

		// Waits one more frame after the last despawn before unregistering from the pattern
		// controller found in Start.
		yield return null;

		patController.UnregisterSpriteCollector(this);


	}
	
	public void spawnSprite(spriteDummy dSprite){
		if(dSprite == null)
			return;

		LevelResources lRes = LevelResources.current;

		Transform go = null;
		bool changedCoinType = false;
		// Lights are spawned only on full-spec devices; on low-spec devices they fall through to
		// the final branch and nothing is spawned.
		if(dSprite.type == SCType.sprite || (dSprite.type == SCType.lights && !SWGM.shared.isLowSpecsVersion)){
			go = PathologicalGames.PoolManager.Pools["Misc"].Spawn(PathologicalGames.PoolManager.Pools["Misc"].prefabs["tk2dSpriteDummy"]);
			
			tk2dSprite sprite = go.gameObject.GetComponent<tk2dSprite>();
			
			if(dSprite.type == SCType.sprite){
				// spriteId indexes the background collection for sprites and the lights collection
				// for lights, both from the current level resources.
				sprite.SetSprite(lRes.scdBackground, dSprite.spriteId);
			}
			else {
				sprite.SetSprite(lRes.scdLights, dSprite.spriteId);
			}

			sprite.color = dSprite.spriteColor;
			sprite.scale = dSprite.spriteScale;
			
		}
		else if(dSprite.type == SCType.safetyBridge){
			
			go = PathologicalGames.PoolManager.Pools["Misc"].Spawn(PathologicalGames.PoolManager.Pools["Misc"].prefabs["SafetyBridge"]);
		}
		else if(dSprite.type == SCType.coin){
			
			go = PathologicalGames.PoolManager.Pools["Misc"].Spawn(PathologicalGames.PoolManager.Pools["Misc"].prefabs["Coin"]);
			CoinController cc = go.gameObject.GetComponent<CoinController>();
			if(cc == null){
				SWDebug.Log("CoinController is null!");
			}
			else{
				changedCoinType = cc.ChangeCoinType(dSprite.coinType, dSprite.localScale);
				if(changedCoinType){
					// A changed coin type gets unit scale, because ChangeCoinType has already
					// received the stored scale.
					go.localScale = Vector3.one;
				}

				cc.coinGroup = dSprite.coinGroup;
			}
		}
		else
			return;
		
		go.gameObject.name = dSprite.name;
		
		// Parented before the local values are set, so position, scale and rotation are relative
		// to this collector.
		go.parent = this.gameObject.transform;
		go.localPosition = dSprite.localPosition;
		// Unchanged objects take the stored scale; a changed coin keeps unit scale.
		if(!changedCoinType)
			go.localScale = dSprite.localScale;
		else
			go.localScale = Vector3.one;
		go.localRotation = dSprite.localRotation;
	}


}
