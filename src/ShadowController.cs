/*
 * Keeps a ground shadow under the player and tilts the player to match the ground slope. Each
 * frame it casts rays down from the player's left edge, right edge and centre onto the ground
 * layer, adding an offset taken from the mount if there is one, otherwise from the player. The
 * shadow is placed and faded only while both edge rays hit; otherwise it becomes invisible and the
 * player's rotation is reset.
 */
using UnityEngine;

public class ShadowController : MonoBehaviour {

	public playerController pc;

	private tk2dSprite sprite;

	private Vector3 newPosition = Vector3.zero;

	private float xExtents;
	private Vector3 offset = Vector3.zero;

	private LayerMask groundLayerMask = 0;
	
	private float distanceRay = 10;
	// Use this for initialization
	void Start () {

		if(pc.mountController != null){
			transform.localScale = pc.mountController.shadowScale;
			offset = pc.mountController.shadowOffset;
		}
		else{
			transform.localScale = pc.shadowScale;
			offset = pc.shadowOffset;
		}

		// The shadow keeps its own depth; only x and y are rewritten in LateUpdate.
		newPosition.z = transform.position.z;
		sprite = GetComponent<tk2dSprite>();
		groundLayerMask = 1 << LayerMask.NameToLayer("GroundLayer");
		SWDebug.Log ("Layer:" + groundLayerMask.value );
		// Half-width in world units, so the edge rays start at the outer edges of the scaled
		// shadow.
		xExtents = sprite.GetUntrimmedBounds().extents.x * transform.localScale.x;
	}
	
	void LateUpdate () {

		RaycastHit hit;

			if (Physics.Raycast(new Vector3(pc.transform.position.x - xExtents, pc.transform.position.y + 1f, transform.position.z) + offset,Vector3.down, out hit, distanceRay, groundLayerMask)) {

			RaycastHit hit2;
			
			if (Physics.Raycast(new Vector3(pc.transform.position.x + xExtents, pc.transform.position.y + 1f, transform.position.z) + offset,Vector3.down, out hit2, distanceRay, groundLayerMask)) {

				RaycastHit hit3;

				// The centre ray starts one unit above the player and uses a literal 10, matching
				// distanceRay's default.
				if(Physics.Raycast(pc.transform.position + offset + Vector3.up,Vector3.down, out hit3,10, groundLayerMask)){
					// Fades linearly with height, so with distanceRay 10 and a 2 unit hit
					// distance fade is (10 - 2) / 10 = 0.8.
					float fade = (distanceRay - Vector3.Distance(hit3.point,pc.transform.position))/distanceRay;

					sprite.color = new Color(1,1,1,fade);
					
					// Aligns the shadow with the ground normal, and passes the player that
					// rotation along with the slope angle from vertical.
					transform.rotation = Quaternion.FromToRotation(Vector3.up, hit3.normal);
					pc.setCharacterRotation(transform.rotation,Vector3.Angle(Vector3.up, hit3.normal));
					// y changes only when the centre ray hits; otherwise the shadow keeps its last
					// height but still follows x.
					newPosition.y = hit3.point.y + offset.y;
				}

				newPosition.x = pc.transform.position.x + offset.x;
				transform.position = newPosition;
			}
			else{
				pc.setCharacterRotation(Quaternion.Euler(Vector3.zero),0f);
				sprite.color = new Color(1f,1f,1f,0f);

			}

		}
		else{
			pc.setCharacterRotation(Quaternion.Euler(Vector3.zero),0f);

			sprite.color = new Color(1,1,1,0);
		}

	}

	public void UpdateShadowAttributes(){

		if(pc.mountController != null){
			transform.localScale = pc.mountController.shadowScale;
			offset = pc.mountController.shadowOffset;
		}
		else{
			transform.localScale = pc.shadowScale;
			offset = pc.shadowOffset;
		}

		// Giant mode doubles whatever base scale was just assigned, so the doubling must come
		// after it.
		if(pc.effectDurationGiant > 0){
			transform.localScale *= 2;
		}
		// Recomputed so the edge rays match the new scale.
		xExtents = sprite.GetUntrimmedBounds().extents.x * transform.localScale.x;
	}

}
