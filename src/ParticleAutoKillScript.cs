/*
 * Removes a particle effect once it finishes. After the system starts playing, it is destroyed, or
 * despawned to the pool named SpawnPoolName, when no particles remain or after 5 seconds.
 */
using UnityEngine;
using PathologicalGames;

public class ParticleAutoKillScript : MonoBehaviour {

	private ParticleSystem ps;
	
	public string SpawnPoolName; 
	
	private float maxDuration=5;
	
	private bool _isStarted = false;
	private bool _isEnded = false;
	
	private float curDuration =0;
	
	// Use this for initialization
	void Start () 
	{
		ps = this.GetComponent<ParticleSystem>();
		if(ps == null)
		{
			SWDebug.LogError("No ParticleSystem Component found!");
		}
		_isStarted = false;
		_isEnded = false;
		curDuration = 0;
	}
	
	void OnSpawned()
	{
		if(ps != null)
		{
			ps = this.GetComponent<ParticleSystem>();
		}
		// Resets the state for each reuse from a pool.
		_isStarted = false;
		_isEnded = false;
		curDuration = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(ps != null && !_isEnded)
		{							
			if(_isStarted)
			{		
				if(!ps.IsAlive(false) || curDuration > maxDuration)
				{
					// A null name or the text "null" destroys the object instead of despawning it.
					if(SpawnPoolName == null || SpawnPoolName.Equals("null"))
					{
						Destroy(ps.gameObject);	
					}
					else
					{
						this.transform.parent = SWGM.shared.lg.transform;
						PoolManager.Pools[SpawnPoolName].Despawn(this.transform);
					}
					_isEnded = true;
					return;
				}
			}
			
			curDuration += Time.deltaTime;
			
			if(!_isStarted && ps.isPlaying)
			{
				_isStarted = true;				
				// Timing restarts when playback is first seen, so maxDuration counts from the
				// start of playback.
				curDuration = 0;
			}
			
		}
	}
}
