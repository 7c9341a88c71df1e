/*
 * Calls DeathByFalling when the player's collider enters, unless dashing; if already dead, only
 * stops transform tweens.
 */
using UnityEngine;

public class DeathZoneController : MonoBehaviour {
	
	void Start () {
	}
	
	private void OnTriggerEnter(Collider colider){
		if(colider != SWGM.shared.pc.GetComponent<Collider>() || SWGM.shared.pc.effectDurationDash > 0 ) return;
		
		if(SWGM.shared.pc.isDead){
			SWGM.shared.pc.StopTransformTweens();
		}
		else{
			SWGM.shared.pc.DeathByFalling();
		}
	}
}
