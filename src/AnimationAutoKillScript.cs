/*
 * Removes a tk2d sprite animation once its clip completes. The completion handler is attached
 * whenever the object is spawned from a pool, and Kill either destroys the object or returns it to
 * the pool named by SpawnPoolName.
 */
using UnityEngine;

public class AnimationAutoKillScript : MonoBehaviour
{
    tk2dSpriteAnimator animator;
    public string SpawnPoolName;

    // Use this for initialization
    void Start ()
    {
        animator = GetComponent<tk2dSpriteAnimator>();
        if(animator == null)
        {
            SWDebug.LogError("No Animator Component found!");
        }
    }

    void OnSpawned()
    {
        Debug.Log("On Spawn");
        animator = GetComponent<tk2dSpriteAnimator>();
        // Assigning rather than adding replaces any earlier handler, so respawning the same object
        // does not stack calls.
        animator.AnimationCompleted = AnimationCompleted;
    }

    void AnimationCompleted(tk2dSpriteAnimator thisAnimator, tk2dSpriteAnimationClip thisClip)
    {
        Kill();
    }

    void Kill()
    {
        if(animator != null)
        {
            // Both a null name and the literal text "null" mean the object is not pooled and is
            // destroyed.
            if (SpawnPoolName == null || SpawnPoolName == "null")
            {
                Destroy(animator.gameObject);
                Debug.Log("Destroy Animator:" + animator.name);
            }
            else
            {
                Debug.Log("Despawn Animator:" + animator.name);
                transform.parent = SWGM.shared.lg.transform;
                PathologicalGames.PoolManager.Pools[SpawnPoolName].Despawn(transform);
            }
        }
    }

    void OnDestroy()
    {
        if (animator != null)
        {
            // Detaching the handler stops the animator from calling back into this destroyed
            // component.
            animator.AnimationCompleted = null;
        }
    }
}
