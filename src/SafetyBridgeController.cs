/*
 * Shows or hides a pooled safety bridge each time it is activated. It first finds its obstacle
 * controller on itself or the nearest ancestor that has one, and registers itself in the nearest
 * ancestor pattern controller's bridge list. It then caches its half-width from the mesh bounds
 * and uses it to decide whether the bridge is visible.
 */
using UnityEngine;

public class SafetyBridgeController : MonoBehaviour {

	private ObstacleController oc;

	public float xLeftExtent;

	// Use this for initialization
	void Start () {
	}

	private void OnSpawned(){
	}

	private void OnActivated(){
		oc = GetComponent<ObstacleController>();
		if(oc == null){
			oc = FindAppropriateObstacleController(gameObject);
		}

		PatternController pc = FindAppropriatePatternController(gameObject);
		if(pc != null){
			pc.listSafetyBridges.Add(this);
		}

		MeshRenderer meshR =  GetComponent<MeshRenderer>();
		if(meshR != null){
			xLeftExtent = meshR.bounds.extents.x;
		}
		
		// Visible only when bridges are switched on and either a dash is active or the left edge
		// is within reach. For example, with the player at x 10, a remaining duration of 2 and a
		// speed of 5, the reach is 20, so a bridge at x 22 with an extent of 3 has its edge at 19
		// and is shown.
		if(SWGM.shared.gsc.safetyBridgesAreOn && (SWGM.shared.pc.effectDurationDash > 0 || transform.position.x - xLeftExtent <= SWGM.shared.pc.transform.position.x + SWGM.shared.pc.remainingSafetyBridgeDuration * SWGM.shared.lg.GetCurrentSpeed())){
			gameObject.SetActive(true);
		}
		else
			gameObject.SetActive(false);

	}

	public bool IsValidSafetyBridgeForActivation(){
		if(oc != null){
			// Valid only if the obstacle has the pattern's active variation; a bridge without an
			// obstacle controller is always valid.
			return oc.HasVariation(oc.patternController.activeVariation);
		}
		
		return true;
	}

	public void ActivateBridge(){
		gameObject.SetActive(true);
	}

	public void DeactivateBridge(){
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Starts at go itself and walks up through its parents; returns null once the root is passed
	/// without a match.
	/// </summary>
	private PatternController FindAppropriatePatternController(GameObject go){

		PatternController pc = null;

		while(go != null){
			pc = go.GetComponent<PatternController>();

			if(pc != null){
				break;
			}
			
			if(go.transform.parent != null)
				go = go.transform.parent.gameObject;
			else{
				return null;
			}
		}

		return pc;
	}

	private ObstacleController FindAppropriateObstacleController(GameObject go){
		
		ObstacleController oc= null;
		
		while(go != null){
			oc = go.GetComponent<ObstacleController>();
			
			if(oc != null){
				break;
			}
			
			if(go.transform.parent != null)
				go = go.transform.parent.gameObject;
			else{
				return null;
			}
		}
		
		return oc;
	}
}
