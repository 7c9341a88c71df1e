/*
 * One row of a country list that reports its countryCode to parentWindow when its select button is
 * pressed, so parentWindow has to be assigned before then.
 */
using UnityEngine;


public class CountryElementController : MonoBehaviour {

	public tk2dSlicedSprite background;
	public tk2dSprite spriteFlag;
	public tk2dTextMesh textCountry;
	public tk2dUIItem buttonSelect;
	public GameObject goChecker;

	public string countryCode = "UNKNOWN";

	[HideInInspector]
	public WindowCountrySelector parentWindow = null;

	private void ButtonSelectPressed() {
		parentWindow.OnSelectElementButtonPressed(countryCode);
	}
}
