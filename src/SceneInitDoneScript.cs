/*
 * Logs that scene setup finished, naming the main scene when it is active, then broadcasts
 * SCENE_INIT_DONE to every PlayMaker state machine.
 */
using UnityEngine;

public class SceneInitDoneScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if(SWGM.shared.gameScene == GameScene.MainScene){
			SWDebug.Log ("SCENE INIT DONE:  MainScene");
		}
		else{
			SWDebug.Log ("SCENE INIT DONE");
		}

		PlayMakerFSM.BroadcastEvent("SCENE_INIT_DONE");
	}
}
