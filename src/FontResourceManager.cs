/*
 * Holds a Cyrillic tk2d font reference set on the component.
 */
using UnityEngine;

public class FontResourceManager : MonoBehaviour {
	
	public tk2dFont cyrillicFont;
	
}
