/*
 * Holds the UI parts of one store card, which CardContentManager fills in and toggles, while
 * shortCode names the card's item at runtime.
 */
using UnityEngine;

public class CardController : MonoBehaviour {

	public tk2dTextMesh textName;
	public tk2dTextMesh textAdvantages;
	public tk2dClippedSprite spriteIcon;

	public GameObject goPrice;
	public tk2dSprite spriteIconCurrency;
	public tk2dTextMesh textPrice;

	public tk2dTextMesh textLevel;

	public tk2dSprite iconRelay;
	public tk2dUIItem buttonSetRelay;
	public tk2dTextMesh textSetRelay;

	/// <summary>
	/// Assigned per clone by code, so it is hidden in the Inspector.
	/// </summary>
	[HideInInspector]
	public string shortCode = null;

	// Use this for initialization
	void Start () {
		// Cards without a relay button skip localizing its label.
		if(buttonSetRelay!=null) {
			textSetRelay.text = SWHelper.GetLocalizedString("Set Relay");
			SWHelper.AdjustHorizontalTextSize(textSetRelay, 2.0f);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}	
}
