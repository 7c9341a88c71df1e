/*
 * Shows one pet card and forwards its select toggle to the live stock window, or to the fuse
 * window when the live stock window is unset. The details button opens a pet details window as a
 * child.
 */
using UnityEngine;

public class PetCardController : MonoBehaviour 
{
	public tk2dTextMesh textName;
	public GameObject goCounter;
	public tk2dTextMesh textCounter;
	
	public tk2dUIToggleControl buttonSelect;
	public tk2dTextMesh textButtonSelect;
	
	public tk2dSlicedSprite spriteBackgroundPortrait;
	public tk2dSprite spritePortrait;
	public tk2dSprite spriteStar;
	
	private WindowLiveStock parentWindow;
	private WindowFuse parentFuseWindow;
	
	[HideInInspector]
	public string shortCode;

	public void SetParentWindow(WindowLiveStock window)
	{
		parentWindow = window;
	}
	
	public void SetParentWindow(WindowFuse window)
	{
		parentFuseWindow = window;
	}
	
	void ButtonSelectCallback()
	{
		if(parentWindow != null)
		{
			if(buttonSelect.IsOn)
			{
				parentWindow.GameSparks_SetCurrentPet(shortCode , true);
			}
			else
			{
				parentWindow.GameSparks_SetCurrentPet(shortCode , false);
			}
		}
		else
		{
			// The fuse window gets the pet on every press, whatever the toggle state.
			parentFuseWindow.ButtonCallback_PetSelected(this.shortCode);
		}
	}
	
	void ButtonOpenPetDetailsCallback()
	{
		WindowManager wm = WindowManager.current;
		WindowPetDetails wpd = wm.CreatePetsDetailsWindow();
		wpd.Init(shortCode, false);
		wm.InsertWindowAsChild(wpd,WindowPosition.UseWindowLocalPosition);
	}
	
	/// <summary>
	/// Passes the rarity and the star sprite to SWHelper.CreateRankingCentered to lay out the
	/// stars.
	/// </summary>
	public void SetRarity(int rarity)
	{
		//set stars
		SWHelper.CreateRankingCentered(spriteStar, rarity, true);
	}
}
