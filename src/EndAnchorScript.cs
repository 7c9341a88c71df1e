/*
 * Empty component; both its Start and OnBecameInvisible handlers do nothing.
 */
using UnityEngine;

public class EndAnchorScript : MonoBehaviour {
	void Start () {
	}
	
	void OnBecameInvisible()
	{
	}
}
