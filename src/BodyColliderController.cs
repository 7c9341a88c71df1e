using UnityEngine;

public class BodyColliderController : MonoBehaviour
{
	public BodyColliderController ()
	{
	}

	void Start ()
	{
	}

	/// <summary>
	/// Collisions are ignored while the player is dead, invincible, dashing, giant, or in locked
	/// collision frames.
	/// </summary>
	void OnTriggerEnter (Collider otherCollider)
	{
		if (SWGM.shared.pc.isDead || SWGM.shared.pc.isLockedCollisionFrames () ||
			SWGM.shared.pc.isInvincible || SWGM.shared.pc.effectDurationDash > 0 || SWGM.shared.pc.effectDurationGiant > 0) {
			return;
		}
		if (otherCollider.tag == "EnemyKillCollider") {
			EnemyColliderController ecc = otherCollider.gameObject.GetComponent<EnemyColliderController> ();
			// In Flyer mode a UFO dizzies the player instead of killing them, and it gives no
			// points.
			if (SWGM.shared.pc.gameMode == GameMode.Flyer && ecc.ec.enemyType == EnemyPlaceholderType.UFO) {
				SWGM.shared.pc.InitDizzy ();
				ecc.ec.points = 0;
				ecc.ec.EnemyDied ("ImpactMetal");
				return;
			}
			if (ecc.ec.enemyType == EnemyPlaceholderType.Garlian || ecc.ec.enemyType == EnemyPlaceholderType.BigGarlian) {
				// When the enemy gives priority to the jump collider, touching it while falling
				// with the feet also inside counts as a stomp, not a death.
				if (ecc.ec.killColliderPriority == KillColliderPriority.Jump) {
					// Check if the foot collider is also triggered and the player is falling
					if (SWGM.shared.pc.footCollider.bounds.Intersects (otherCollider.bounds)) {
                        if (SWGM.shared.pc.characterController.velocity.y < 0.0f)
                        {
                            SWDebug.Log("Also intersects foot collider");
                            ecc.CharacterJump();
                            return;
                        }
					}
				} 
			}
			if (ecc != null) {
				SWDebug.Log ("Die by " + ecc.transform.parent.name);
			}
			// Is there a shield?
			if (!SWGM.shared.pc.UseShield ()) {
				SWGM.shared.pc.DeathByCollision (ecc.ec.enemyType);
			}
		}
	}
}
