/*
 * Loops a tutorial finger diagonally back and forth across a point, starting from the object's own
 * position on Start.
 */
using UnityEngine;
using GameSparks.Core;

public class TutFingerController : MonoBehaviour {

	public GoEaseType easeType = GoEaseType.SineInOut;

	// Use this for initialization
	void Start () {
		StartAnimation(transform.position);
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnDestroy () {
		Go.killAllTweensWithTarget(transform);
	}

	public void StartAnimation (Vector3 startPosition, bool fromBelow = true) {
		// fromBelow starts the finger 0.6 left and 0.8 below; the relative move of 1.7 times the
		// offset overshoots the point, ping-ponging endlessly.
		var offsetVec = fromBelow ? new Vector3(0.6f, 0.8f, 0) : new Vector3(-0.6f, -0.8f, 0);
		transform.position = startPosition - offsetVec;
		Go.killAllTweensWithTarget(transform);
		Go.to(transform, 0.5f, new GoTweenConfig()
		      .vector3Prop("localPosition", offsetVec*1.7f, true)
		      .setEaseType(easeType)
		      .setIterations(-1, GoLoopType.PingPong));
	}
}
