using UnityEngine;

public class CalendarElementController : MonoBehaviour {

	public	tk2dTextMesh	textCount;				// Zahler der PPU

	public	tk2dSprite		spritePPU;				// Angezeigtes Bild der PPU
	public	tk2dSprite		spriteCurrency;			// Angezeigte Währung
	public	tk2dTextMesh	textDay;				// Tag der Belohnung
	public	tk2dSprite		spriteChecker;			// Angezeigtes Bild des Schecks

	public	tk2dTextMesh	textHidden;				// Unsichtbare Belohnung durch das Geheimnis
	public	tk2dSprite		spriteArrow;			// Angezeigtes Bild des Pfeils, 
	// falls keine Bewegung vorhanden
	public GameObject goSelectedBackground;		// hellblaues Hintergrund
	public GameObject goUnselectedBackground;	// blaues Hintergrund
	/// <summary>
	/// Hides the reward content and shows the arrow; background and day text are left as they were.
	/// </summary>
	public void SetEmpty()
	{
		textCount.gameObject.SetActive(false);
		spritePPU.gameObject.SetActive(false);
		spriteCurrency.gameObject.SetActive(false);

		textHidden.gameObject.SetActive(false);
		spriteArrow.gameObject.SetActive(true);
	}

	/// <summary>
	/// Exactly one of the two backgrounds is active after each call.
	/// </summary>
	public void SetSelected(bool isSelected)
	{
		
		if(isSelected) {
			goSelectedBackground.SetActive(true);
			goUnselectedBackground.SetActive(false);
		}
		else  {
			goSelectedBackground.SetActive(false);
			goUnselectedBackground.SetActive(true);
		}
	}
}
