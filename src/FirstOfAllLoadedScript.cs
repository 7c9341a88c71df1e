/*
 * At Awake, picks the tk2d sprite platform from the screen width, one step lower when low specs
 * are enabled, and sets the target frame rate to 60. In Start, it initializes the shared game
 * manager.
 */
using UnityEngine;

public class FirstOfAllLoadedScript : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		SWDebug.Log("FIRST OF ALL SCRIPTS LOADED");

		// A width above 800 gives 4x and above 320 gives 2x. For example, 1080 gives 4x, lowered
		// to 2x with low specs. At 320 or below the platform is left as it was.
		if (Screen.currentResolution.width > 800) {
			tk2dSystem.CurrentPlatform = "4x";
		} else if (Screen.currentResolution.width > 320) {
			tk2dSystem.CurrentPlatform = "2x";
		}
		if (SWGM.shared.OptionsLowSpecsEnabled)
		{
			SWDebug.Log("LOWSPECS ACTIVE");
			if (tk2dSystem.CurrentPlatform.Equals("4x"))
			{
				tk2dSystem.CurrentPlatform = "2x";
			} else if (tk2dSystem.CurrentPlatform.Equals("2x")) {
				tk2dSystem.CurrentPlatform = "1x";
			}
		}
		SWDebug.Log("Memory:"+SystemInfo.systemMemorySize);
		SWDebug.Log("ResolutionWidth:"+Screen.currentResolution.width+" Set Platform:"+tk2dSystem.CurrentPlatform);
		Application.targetFrameRate = 60;
	}
	void Start(){
		SWGM.shared.init();
	}
}
