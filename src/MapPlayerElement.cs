/*
 * Holds references to a player marker's image, anonymous sprite, shadow and remaining-distance
 * display, and toggles that display when it is assigned.
 */
using UnityEngine;

public class MapPlayerElement : MonoBehaviour
{
	public void ShowRemainingDistance(bool show)
	{
		if (this.goRemainingDistance != null)
		{
			this.goRemainingDistance.SetActive(show);
		}
	}

	public string linkImage;

	public tk2dSprite spriteImage;

	public tk2dSprite spriteAnonymous;

	public Transform imageParent;

	public tk2dSprite shadow;

	public GameObject goRemainingDistance;

	public tk2dTextMesh textDistance;
}
