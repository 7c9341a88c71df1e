/*
 * Spawns amountEnemies copies of one of two prefabs, picked by isKeyFrame, as children of this
 * object at random local positions, so many animated objects of one kind can be compared on
 * screen.
 */
using System;
using UnityEngine;

public class _PerformanceTest : MonoBehaviour {

	public GameObject goKeyFrame;
	public GameObject goSpineAnimation;
	
	public int amountEnemies = 10;
	public bool isKeyFrame = true;

	void Start() {
		tk2dCamera guiCamera = SWGM.shared.guiCamera;

		for (int i = 0; i < amountEnemies; i++) {
			GameObject go = null;
			if (isKeyFrame) {
				go = (GameObject)Instantiate(goKeyFrame);
			} else {
				go = (GameObject)Instantiate(goSpineAnimation);
			}

			go.transform.localScale = Vector3.one;
			go.transform.parent = transform;
			// x and y are drawn from a range centred on zero that spans the GUI camera's screen
			// extents, and z is fixed at -0.01.
			go.transform.localPosition = new Vector3(
				UnityEngine.Random.Range(-guiCamera.ScreenExtents.width*0.5f,guiCamera.ScreenExtents.width*0.5f),
				UnityEngine.Random.Range(-guiCamera.ScreenExtents.height*0.5f,guiCamera.ScreenExtents.height*0.5f),
			    -0.01f);
		}

	}

	void Update () {
	
	}
}
