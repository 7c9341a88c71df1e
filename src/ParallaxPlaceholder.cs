/*
 * Swaps a placeholder sprite for a pooled decoration prefab and later returns that prefab to the
 * pool. ExchangePlaceholder spawns the prefab named for ppType from the Misc pool. It copies the
 * placeholder's local transform and tint onto it, hides the placeholder, and keeps the instance in
 * goObject. OnAboutToDespawn gives that instance back to the pool.
 */
using UnityEngine;
using PathologicalGames;

public class ParallaxPlaceholder : MonoBehaviour {
	
	[HideInInspector]
	public ParallaxPlaceholderType ppType;
	
	private LevelGenerator lg;
	
	private tk2dSprite sprite2dTk;
	
	[HideInInspector]
	public GameObject goObject;
	
	// Use this for initialization
	void Awake () {
		lg = FindObjectOfType(typeof(LevelGenerator)) as LevelGenerator;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	void OnAboutToDespawn()
	{
		despawnObject();
	}
	
	private void despawnObject()
	{
		if(goObject != null)
		{						
			// Parents the instance under the level generator before despawning it, then clears
			// goObject so a second call does nothing.
			goObject.transform.parent = lg.transform;
			PoolManager.Pools["Misc"].Despawn(goObject.transform);
			goObject = null;
		}
		
	}
	
	public GameObject ExchangePlaceholder()
	{
	
		
		string prefabName = GetPrefabName(ppType);
		Vector3 position = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z);
		Transform prefabTransform = PoolManager.Pools["Misc"].Spawn(PoolManager.Pools["Misc"].prefabs[prefabName]);
		
		GameObject prefab = prefabTransform.gameObject;		
		goObject = prefab;
		
		prefab.transform.parent = this.transform.parent;
		
		prefab.transform.localPosition = position;
		prefab.transform.localRotation = this.transform.localRotation;
		prefab.transform.localScale = this.transform.localScale;
		
		sprite2dTk = this.GetComponent<tk2dSprite>();
		
		tk2dSprite prefab2dSprite = prefab.GetComponent<tk2dSprite>();

		if(prefab2dSprite != null && sprite2dTk != null)
		{
			prefab2dSprite.color = sprite2dTk.color;
		}
		
		if(sprite2dTk != null)
		{
			// Only the renderer is switched off, so the placeholder object itself stays active in
			// the hierarchy.
			sprite2dTk.GetComponent<Renderer>().enabled = false;
		}
		
		
		
		return prefab;
		
	}
	
	
	/// <summary>
	/// Returns null for any type without a case.
	/// </summary>
	public static string GetPrefabName(ParallaxPlaceholderType pType)
	{
		string prefabName = null;
		
		switch(pType)
		{
		case ParallaxPlaceholderType.BackgroundTree01: prefabName="SPLX_Tree01"; break;
		case ParallaxPlaceholderType.ForegroundIsle01: prefabName="SPLX_FIsle01"; break;
		case ParallaxPlaceholderType.ForegroundIsle02: prefabName="SPLX_FIsle02"; break;
		case ParallaxPlaceholderType.BackgroundIsle01: prefabName="SPLX_BIsle01"; break;	
		}
		
		return prefabName;
				
	}
}
