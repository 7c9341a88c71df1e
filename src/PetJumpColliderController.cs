/*
 * Marks jump start and end points for objects moving along a runner track. Start triggers send
 * pets, flying crowns and event items toward the nearest end marker ahead of them on the x axis.
 * End markers lose their box collider at Start, and start triggers are stretched to 10 units tall.
 * Nothing fires while the player is dashing or outside runner mode.
 */
using UnityEngine;

public class PetJumpColliderController : MonoBehaviour
{
	private void Start () {
	
		BoxCollider bs = GetComponent<BoxCollider>(); 

		if(bs!=null){
			if(this.tag=="PetJumpEnd"){// Destroy end Collider
				SWDebug.Log("Destroy Collider");
				Destroy(bs);
			}
			else{
				// Only the height changes and x and z stay as authored, so a 2×1×3 start trigger
				// becomes 2×10×3.
				bs.size = new Vector3(bs.size.x,10,bs.size.z);
			}
		}
		
	}
	

	
	void OnTriggerEnter(Collider col) {

		if(SWGM.shared.pc.moveMode==MoveMode.Dash) return;
		if(SWGM.shared.pc.gameMode != GameMode.Runner) return;

		if(col.tag=="RunningPet"){
			PetController controller = col.gameObject.GetComponent<PetController>();
			if(controller!=null){
				// The search starts from the entering object's own position, so the target is the
				// next end marker to its right.
				GameObject closestJumpEnd = GetClosestJumpEndCollider(controller.transform.position);
				if(closestJumpEnd!=null){
					controller.JumpTo(closestJumpEnd.transform.position);
				}
				else{
					SWDebug.LogError("No closest Jump End found!");
				}
			}
		}
		else if(col.tag=="FlyingPet"){
			PetController controller = col.gameObject.GetComponent<PetController>();
			if(controller!=null){
				GameObject closestJumpEnd = GetClosestJumpEndCollider(controller.transform.position);
				if(closestJumpEnd!=null){
					controller.FlyTo(closestJumpEnd.transform.position);
				}
				else{
					SWDebug.LogError("No closest Jump End found!");
				}
			}
		}
		else if(col.tag=="FlyingCrown"){
			FlyingCrownController controller = col.gameObject.GetComponent<FlyingCrownController>();
			if(controller!=null){
				GameObject closestJumpEnd = GetClosestJumpEndCollider(controller.transform.position);
				if(closestJumpEnd!=null){
					controller.SetNextFlightPoint(closestJumpEnd.transform.position);
				}
				else{
					SWDebug.LogError("No closest Jump End found!");
				}
			}
		}
		else if(col.tag=="EventItem"){
			EventItemController controller = col.gameObject.GetComponent<EventItemController>();
			if(controller!=null){
				GameObject closestJumpEnd = GetClosestJumpEndCollider(controller.transform.position);
				if(closestJumpEnd!=null){
					controller.SetNextFlightPoint(closestJumpEnd.transform.position);
				}
				else{
					SWDebug.LogError("No closest Jump End found!");
				}
			}
		}
		

	}



	/// <summary>
	/// Scans every object tagged PetJumpEnd on each call and keeps the one with the smallest x
	/// strictly greater than curPos.x, ignoring y and z. With ends at x 5, 12 and 20 and curPos.x
	/// 8, it returns the one at 12. It returns null when no end lies ahead.
	/// </summary>
	public static GameObject GetClosestJumpEndCollider(Vector3 curPos)
	{
		GameObject[] gos;
		gos = GameObject.FindGameObjectsWithTag("PetJumpEnd");    
		GameObject closestGO = null;
		foreach (GameObject go in gos){ 
			if(go.transform.position.x > curPos.x){
				if(closestGO==null || (closestGO.transform.position.x > go.transform.position.x)){
					closestGO = go;
				}
			}
		}     
		return closestGO; 
	}


	void OnDrawGizmos(){
		// Draw huge Icons, quite useful
		if(this.tag=="PetJumpEnd"){
			Gizmos.DrawIcon(transform.position , "Aufkommen");
		}
		else{
			Gizmos.DrawIcon(transform.position , "Absprung");
		}

	}



}
