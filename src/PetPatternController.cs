/*
 * Holds the parts of one pet grid cell, the pet's short code set by the grid views, and the pet
 * sprite's starting local position, captured in Awake for later restoring.
 */
using UnityEngine;

public class PetPatternController : MonoBehaviour
{
	public tk2dTextMesh textName;
	
	public tk2dSprite spritePet;
	
	public tk2dSprite shadow;
	
	public tk2dSprite spriteStar;
	
	public tk2dTextMesh textQuantity;	
	
	public GameObject GOBackground;
	
	public GameObject GOPetGraphic;

	[HideInInspector]
	public string shortCode;

	[HideInInspector]
	public Vector3 origPetPosition = Vector3.zero;
		
	private void Awake()
	{
		origPetPosition = spritePet.transform.localPosition;
	}
}
