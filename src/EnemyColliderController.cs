/*
 * Handles trigger contacts between one collider of an enemy and the player. While the player is
 * giant, dashing or set to destroy on collision, a touch by any of the player's three colliders
 * kills the enemy. Otherwise, only a JumpCollider touched by the falling foot collider counts, and
 * CharacterJump then places the player on top, bounces them, kills the enemy and sets a collision
 * lock.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class EnemyColliderController : MonoBehaviour
{
    public EnemyColliderType colliderType;
    [HideInInspector]
    public EnemyController ec;

    // Use this for initialization
    void Start()
    {

    }

    void OnTriggerEnter(Collider colider)
    {
        if (ec == null || ec.isDead)
        {
            return;
        }

        // Power-up kills are checked before the player-death test, so they apply regardless of it.
        if (SWGM.shared.pc.effectDurationGiant > 0.0f || SWGM.shared.pc.effectDurationDash > 0.0f || SWGM.shared.pc.destroyOnCollision)
        {
            if (SWGM.shared.pc.GetComponent<Collider>() == colider || SWGM.shared.pc.bodyCollider == colider || SWGM.shared.pc.footCollider == colider)
            {
                ec.EnemyDied();
                return;
            }
        }


        if (SWGM.shared.pc.isDead)
        {
            return;
        }

        if (colliderType == EnemyColliderType.JumpCollider)
        {
            if (colider == SWGM.shared.pc.footCollider)
            {
                // A negative vertical velocity means the player is falling, so only landings from
                // above count.
                if (SWGM.shared.pc.characterController.velocity.y < 0)
                {
                    CharacterJump();
                }
            }
        }
    }

    public void CharacterJump()
    {
        RaycastHit raycast;
        // The player is placed only if a ray cast from one unit above them hits within 4 units.
        // The collider top is center.y + extents.y; when mounted, the mount's local y is
        // subtracted so the mount sits on the surface.
        if (Physics.Raycast(SWGM.shared.pc.gameObject.transform.position + Vector3.up, Vector3.down, out raycast, 4.0f))
        {
            if (SWGM.shared.pc.mountController != null)
            {
                SWGM.shared.pc.gameObject.transform.position = new Vector3(SWGM.shared.pc.transform.position.x,
                    GetComponent<Collider>().bounds.center.y + GetComponent<Collider>().bounds.extents.y - SWGM.shared.pc.mountController.transform.localPosition.y,
                    SWGM.shared.pc.transform.position.z);
            }
            else
            {
                SWGM.shared.pc.gameObject.transform.position = new Vector3(SWGM.shared.pc.transform.position.x,
                    GetComponent<Collider>().bounds.center.y + GetComponent<Collider>().bounds.extents.y,
                    SWGM.shared.pc.transform.position.z);
            }
        }

        // While the lock is active, the player is still placed on top, but no bounce or kill
        // happens.
        if (SWGM.shared.pc.isLockedCollisionFrames())
        {
            return;
        }

        SWGM.shared.pc.DoLittleAutoJump();

        if (ec != null)
        {
            ec.EnemyDied("ED Jump");
        }

        SWGM.shared.pc.RecordStatistics_JumpedOnEnemy(ec.enemyType);

        SWGM.shared.pc.SetCollisionLock();
    }

    public void SetEnemyController(EnemyController thisEc)
    {
        ec = thisEc;
    }
}
