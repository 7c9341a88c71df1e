/*
 * Moves one parallax layer by a fraction of the camera's motion each frame. The ratio, whether y
 * also moves and the y smoothing come from the nearest ancestor layer controller, or from any
 * layer controller in the scene, chosen by front or back depth. Scrolling starts only once the
 * object has become visible, and respawning from a pool restores the original local position and
 * stops scrolling until it is visible again.
 */
using UnityEngine;

public class SingleParallaxController : MonoBehaviour {
	
	private PatternLayerController plc;
	public ParallaxDepth depth;
	[HideInInspector]
	public bool yAxisMovement;
	[HideInInspector]
	public float ySmoothFactor = 0.05f;

	private bool isActive;
	private float slowRatio;

	private Vector3 lastCamPosition = Vector3.zero;
	private Vector3 origPosition = Vector3.zero;

	private Camera cam;
	
	void Awake(){
		// Captured once, so every respawn starts from the authored position.
		origPosition = transform.localPosition;
	}

	private void OnSpawned(){
		transform.localPosition = origPosition;
		isActive = false;
	}
	
	// Use this for initialization
	void Start () {
		
		plc = FindAppropriatePatternLayerController(gameObject);
		if(plc == null){
			plc = FindObjectOfType(typeof(PatternLayerController)) as PatternLayerController;
		}
		if(plc != null){
			if(depth == ParallaxDepth.Front){
				slowRatio = plc.FrontRatio;
				yAxisMovement = plc.FrontYMovement;
				ySmoothFactor = plc.FrontYSmoothFactor;
			}
			else{
				slowRatio = plc.BackRatio;
				yAxisMovement = plc.BackYMovement;
				ySmoothFactor = plc.BackYSmoothFactor;
			}
		}
		else{
			SWDebug.Log("Pattern Layer Controller not found!");
		}
		

		
		// Needs an object tagged MainCamera to exist when Start runs.
		cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		lastCamPosition = cam.transform.position;
	}
	
	void LateUpdate () {
		
		if(isActive && lastCamPosition != cam.transform.position ) {
			
			Scroll();
		}
		
		// Updated every frame, even while inactive, so the first scroll after becoming visible
		// uses only that frame's camera movement.
		lastCamPosition = cam.transform.position;
	}

	void OnBecameVisible() {
		isActive = true;
	}
	
	
	private PatternLayerController FindAppropriatePatternLayerController(GameObject go){

		PatternLayerController plc = null;
		
		while(go != null){
			plc = go.GetComponent<PatternLayerController>();
			
			if(plc != null){
				break;
			}

			if(go.transform.parent != null){
				go = go.transform.parent.gameObject;
			}
			else{
				return null;
			}
		}
		
		return plc;
	}
	
	private void Scroll()
	{

		// The layer moves with the camera, scaled down: a camera step of 4 with a ratio of 0.5
		// moves the layer by 2.
		float camDeltaX = cam.transform.position.x - lastCamPosition.x;
		float positionX = transform.position.x;

		if(yAxisMovement){
			float positionY = transform.position.y;
			float camDeltaY = cam.transform.position.y - lastCamPosition.y;
			// y is damped twice: a camera rise of 4 with a ratio of 0.5 and a smoothing of 0.05
			// moves the layer by 0.1.
			transform.position = new Vector3(positionX + camDeltaX * slowRatio, positionY + camDeltaY * slowRatio * ySmoothFactor, transform.position.z);
		}
		else{
			transform.position = new Vector3(positionX + camDeltaX * slowRatio, transform.position.y, transform.position.z);
		}
	}
}
