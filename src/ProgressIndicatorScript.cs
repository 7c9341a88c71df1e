/*
 * Sets the localized "please wait" text and resizes its box collider to the tk2d camera's screen
 * extents, so the indicator spans the whole view.
 */
using UnityEngine;

public class ProgressIndicatorScript : MonoBehaviour {
	public tk2dTextMesh textDescription; 
	
	public Transform trAnimation;
	
	void Start () {
		tk2dCamera camera = (tk2dCamera) FindObjectOfType(typeof(tk2dCamera));
		
		textDescription.text = SWHelper.GetLocalizedString("please wait");
		
		if(GetComponent<Collider>()!=null){
			BoxCollider bc = (BoxCollider)(GetComponent<Collider>());
			bc.size = new Vector3(camera.ScreenExtents.width, camera.ScreenExtents.height, 1f);
		}
		
	}
	
	void Update () {
	
	}
}
