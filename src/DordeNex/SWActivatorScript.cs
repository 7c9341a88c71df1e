/*
 * Shows or hides a GameObject's subtree, spreading the work of activating descendants over several
 * frames. The first call only caches the descendants and sets the root's own active flag. Later
 * activations turn the root on and start a coroutine that walks the cached list, spawns each
 * SpriteCollector's sprites and swaps EnemyPlaceholder objects. It yields whenever more real time
 * than a static budget has passed since the last yield. The counter and budget are static, so
 * every instance shares them, and reset restores their starting values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace DordeNex
{
public class SWActivatorScript : MonoBehaviour
{
	/// <summary>
	/// Stays null until the first SetActiveTimeBased call and is never rebuilt, so children added
	/// later are not walked.
	/// </summary>
	private List<GameObject> listObjects;
	
	/// <summary>
	/// The 10-second starting budget means early activations nearly always finish in one frame.
	/// </summary>
	static float curTimeForActivationPerFrame = 10f; 
	static float timeForActivationPerFrame = 0.0015f;
	static int curPattern = 0;

	void Start ()
	{
	}

	void Update ()
	{
	}

	public static void reset()
	{
		curPattern = 0;
		curTimeForActivationPerFrame = 10f; 
	}

	public void SetActiveTimeBased(bool activate)
	{
		if(listObjects == null)
		{
			populateList();
			gameObject.SetActive(activate);
			return;
		}
	
		if(curPattern < (-10) && activate == true)
		{
			gameObject.SetActive(true);
			StartCoroutine("delayedActivation");
			curPattern++;
			return;
		}

		// Calls on the first-call path are not counted. After reset, the fourth counted call makes
		// curPattern 4, and from then on the budget drops to 1.5 ms.
		curPattern++;
		if(curPattern>3)
			curTimeForActivationPerFrame = timeForActivationPerFrame;

		if(activate == false)
		{
			gameObject.SetActive(false);
			return;
		}

		if(activate == true)
		{
			gameObject.SetActive(true);
		}

		// The root is activated just above because a coroutine cannot be started on an inactive
		// GameObject.
		StartCoroutine("activateList", activate);
	}

	IEnumerator delayedActivation()
	{
		yield return new WaitForSeconds(0.1f);
		gameObject.BroadcastMessage("OnActivated", SendMessageOptions.DontRequireReceiver);
	}

	void populateList()
	{
		listObjects = new List<GameObject>();
		AddGameObjectToList(gameObject);
		// The root is removed so the coroutine toggles only descendants, never the object running
		// it.
		listObjects.Remove(gameObject);
	}
	
	/// <summary>
	/// Recursive pre-order walk: a parent is added before its children.
	/// </summary>
	void AddGameObjectToList(GameObject go)
	{
		listObjects.Add(go);
		
		foreach(Transform child in go.transform)
		{	
			AddGameObjectToList(child.gameObject);
		}
	}

	IEnumerator activateList(bool state)

	{
		
		SWDebug.Log("Activate Pattern: " + this.name + " Entries:" + listObjects.Count);

		int count = 0;
		// Real time is used, so Time.timeScale does not change the budget.
		float time = Time.realtimeSinceStartup;

		foreach(GameObject go in listObjects)
		{			
			// Destroyed objects compare equal to null in Unity; they are logged and skipped.
			if(go == null)
			{
				Debug.Log("Missing gameObject!");
			}
			else
			{
				count ++;
				go.SetActive(state);

				SpriteCollector sc = go.GetComponent<SpriteCollector>();
				if(sc != null && sc.listSprites != null && sc.listSprites.Count> 0)
				{
					foreach(spriteDummy dSprite in sc.listSprites)
					{
						sc.spawnSprite(dSprite);

						// Checking inside the sprite loop lets one object with many sprites span
						// several frames.
						if(Time.realtimeSinceStartup - time >= curTimeForActivationPerFrame)
						{
							count = 0;
							yield return null;
							time = Time.realtimeSinceStartup; 
						}	
					} 
				}

				EnemyPlaceholder eph = go.GetComponent<EnemyPlaceholder>();
				if(eph != null)
					eph.ExchangePlaceholderWithEnemy();
			}


			if(Time.realtimeSinceStartup - time >= curTimeForActivationPerFrame)
			{
				count = 0;
				yield return null;
				time = Time.realtimeSinceStartup; 
			}	
		}

		if(state == false)
			gameObject.SetActive(false);

		// OnActivated is sent to the root and its active descendants, and having no receiver is
		// not an error.
		if(state == true)
			gameObject.BroadcastMessage("OnActivated", SendMessageOptions.DontRequireReceiver);



	}

}
}
