/*
 * Holds the text mesh that SetButtons fills with the localized level-up label.
 */
using UnityEngine;

public class LevelUpButton : MonoBehaviour {

	public tk2dTextMesh textMain;
	

}
