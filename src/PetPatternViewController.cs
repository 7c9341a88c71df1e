/*
 * Shows every pet in the store as a paged grid, dimming pets the player doesn't own, and opens
 * detail, fusion and summon actions. SetContent lays out one page of clones of basePetPattern,
 * sorted by descending rarity through SortPetsByRarity, which the fusion view also uses.
 * UpdateAllVisiblePets then sets each cell's name, sprite colour, count, sprite height and rarity
 * frame. Paging always rebuilds from the store's full pet list. Awake looks up the scene's
 * GameSparksController and WindowManager, which the button handlers use.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Obsolete]
public class PetPatternViewController : MonoBehaviour
{
	public PetPatternController basePetPattern;
	
	public tk2dSlicedSprite spriteSelectionRunningPet;
	
	public tk2dSlicedSprite spriteSelectionFlyingPet;
	
	public float maxWidth = 5f;
	
	public float maxHeight = 3f;
	
	public float xOffset = -1f;
	
	public int maxItemsWidth = 5;
	
	public int maxItemsHeight = 3;
	
	private GameSparksController gsc;
	
	/// <summary>
	/// Found once in Awake; the button handlers create and insert their windows through it.
	/// </summary>
	private WindowManager windowManager;

	private int curSideIndex;

	/// <summary>
	/// Set when a summon press is handled so further presses are ignored; cleared when the player
	/// lacks coins.
	/// </summary>
	private bool buttonsLocked;
	
    private void Awake()
    {
	 	gsc = FindObjectOfType(typeof(GameSparksController)) as GameSparksController;
		windowManager = FindObjectOfType(typeof(WindowManager)) as WindowManager;
	}
	
	public void SetContent( Hashtable htContent )
	{
		float xStart = -maxWidth*0.5f + xOffset;
		float yStart = maxHeight*0.5f;

		float xStep = maxItemsWidth > 1 ? maxWidth/(maxItemsWidth-1) : 0;
		float yStep = maxItemsHeight > 1 ? maxHeight/(maxItemsHeight-1) : 0;
		
		float xPos = xStart;
		float yPos = yStart;
		int count = 0;
		
		int numPetsInView = maxItemsWidth*maxItemsHeight;
		
		int itemCount = 0;

		ArrayList orderedPetList = SortPetsByRarity(htContent);
		
		// Unlike the fusion grid there is no rarity filter here, so each index on the page takes a
		// cell.
		for( count=curSideIndex*numPetsInView; count<(curSideIndex+1)*numPetsInView; count++ )
		{
			if( count < orderedPetList.Count )
			{
				Hashtable htData = (Hashtable)htContent[orderedPetList[count]];
				
				PetPatternController ppc = (PetPatternController)Instantiate(basePetPattern);
				ppc.gameObject.SetActive(true);
				ppc.shortCode = (string)htData["shortCode"];
				
				ppc.gameObject.transform.parent = transform;
				ppc.gameObject.transform.localPosition = new Vector3(xPos, yPos, -0.1f);
				ppc.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				
				xPos += xStep;
				itemCount++;
				
				if( itemCount % maxItemsWidth == 0 )
				{
					xPos = xStart;
					yPos -= yStep;
				}
			}
		}
		
		basePetPattern.gameObject.SetActive(false);
		UpdateAllVisiblePets();
	}
	
	/// <summary>
	/// Orders by descending rarity, and a pet without a rarity entry counts as 0. Example: rarities
	/// 3 and 1 compare as -1, so the rarity 3 pet comes first.
	/// </summary>
	private class PetRarityCompare : IComparer
	{
		public int Compare( object x, object y )
		{
			int rarityX = SWVStoreData.shared.GetPetData((string)x).Contains("rarity") ? SWHelper.SafeIntCast(SWVStoreData.shared.GetPetData((string)x)["rarity"]) : 0;
			
			int rarityY = SWVStoreData.shared.GetPetData((string)y).Contains("rarity") ? SWHelper.SafeIntCast(SWVStoreData.shared.GetPetData((string)y)["rarity"]) : 0;
			
			// Ties return 0, and ArrayList.Sort is not stable, so pets of equal rarity have no
			// fixed order.
			return ( rarityX > rarityY ) ? -1 : ( rarityX == rarityY ) ? 0 : 1;
		}
	}
	
	public static ArrayList SortPetsByRarity(Hashtable petsData)
	{
		// The keys are copied into a new list, so sorting leaves the hashtable itself unchanged.
		ArrayList returnList = new ArrayList(petsData.Keys);
		returnList.Sort(new PetRarityCompare());
		return returnList;
	}
	
	private void ButtonOpenFusionWindow()
	{
		WindowFuse fusionWindow = windowManager.CreateFusionWindow();
		windowManager.InsertWindowAtTheEnd( fusionWindow, WindowPosition.UseWindowLocalPosition );
		// The window just inserted at the end becomes curWindow and is popped out.
		windowManager.curWindow.popOut();           
	}
	
	private void ButtonPetTouched(tk2dUIItem uitem)
	{
		PetPatternController ppc = uitem.gameObject.GetComponent<PetPatternController>();
		
		if( ppc != null )
		{
			WindowPetDetails windowPetDetails = windowManager.CreatePetsDetailsWindow();
			// The second argument is passed as false for pets opened from this grid.
			windowPetDetails.Init(ppc.shortCode, false);
			windowManager.InsertWindowAsChild(windowPetDetails,WindowPosition.UseWindowLocalPosition);
		}
	}
	
	private void ButtonSummonPet(tk2dUIItem uitem)
	{
		if( buttonsLocked )
		{
			return;
		}
		
		buttonsLocked = true;
		
		int summonType = 0;
		// The button's object name picks the summon type: "ButtonSummon" is type 0 and any other
		// name is type 1.
		if( uitem.gameObject.name.Equals("ButtonSummon") )
		{
			summonType = 0;
		}
		else
		{
			summonType = 1;
		}
		
		int cost = SWVStoreData.shared.GetSummonPetCost(summonType);
		
		// When coins are short, an alert shows and the lock is released so the player can try
		// again.
		if( cost > SWUserData.shared.Coins )
		{
			SWDebug.Log("Open Coin Shop!");
			windowManager.ShowAlertWindow(AlertWindowType.insufficientCurrency1);
			buttonsLocked = false;
		}
		else
		{
			if( summonType == 0 )
			{
				// The coroutine is started by name with the token's short code for the chosen
				// summon type.
				StartCoroutine("PurchaseSummonToken", SWGM.constants.scTokenSummon);
			}
			else
			{
				StartCoroutine("PurchaseSummonToken", SWGM.constants.scTokenSummonPremium);
			}
		}
	}
	
	private IEnumerator PurchaseSummonToken(string shortCode)
	{
		yield return new WaitForEndOfFrame();
	}

	private void UpdatePetPattern( string shortCode )
	{
		// Refreshes only the cells showing this pet: unowned pets show as a black silhouette with
		// no count.
		if( shortCode == null ) return;
		
		PetPatternController[] ppcArray = transform.gameObject.GetComponentsInChildren<PetPatternController>();
		foreach( PetPatternController ppc in ppcArray )
		{
			if( ppc.shortCode.Equals(shortCode) == true )
			{
				bool petOwned = SWUserData.shared.HasPet( shortCode );
				
				if( petOwned == false )
				{
					ppc.spritePet.color = Color.black;
				}
				else
				{
					ppc.spritePet.color = Color.white;
				}
				
				if( petOwned == true )
				{
					int quantity = SWUserData.shared.GetPetCount( shortCode );
					ppc.textQuantity.text = quantity > 1 ? ""+quantity : string.Empty;
					ppc.textQuantity.Commit();
				}
				else
				{
					ppc.textQuantity.text = string.Empty;
					ppc.textQuantity.Commit();
				}
			}
		}
	}
	
	private void ButtonNext()
	{
		// The page total is the full store list, matching the unfiltered data SetContent receives
		// here.
		if( (curSideIndex+1) * (maxItemsHeight * maxItemsWidth) < SWVStoreData.shared.GetPetDataList().Count )
		{
			curSideIndex++;
		}
		else
		{
			curSideIndex = 0;
		}
		DeleteCurrentItems();
		SetContent(SWVStoreData.shared.GetPetDataList());
	}
	
	private void ButtonPrevious()
	{
		if( curSideIndex > 0 )
		{
			curSideIndex--;
		}
		else
		{
			// From page 0 this goes to the last page by integer division, as in the fusion grid.
			curSideIndex = Mathf.FloorToInt((SWVStoreData.shared.GetPetDataList().Count - 1) / (maxItemsHeight * maxItemsWidth));
		}
		DeleteCurrentItems();
		SetContent(SWVStoreData.shared.GetPetDataList());
	}
	
	public void UpdateAllVisiblePets()
	{
		// The current running and flying pets decide which cells get the highlighted frame.
		string scCurrentRunningPet = SWUserData.shared.GetCurrentRunningPetShortCode();
		string scCurrentFlyingPet = SWUserData.shared.GetCurrentFlyingPetShortCode();
		
		PetPatternController[] ppcArray = transform.gameObject.GetComponentsInChildren<PetPatternController>();
		
		foreach( PetPatternController ppc in ppcArray )
		{
			Hashtable htPetData = SWVStoreData.shared.GetPetData( ppc.shortCode );
			
			string petName = (string)htPetData["name"];
			if( petName != null )
			{
				ppc.textName.text = petName;
				ppc.textName.Commit();
			}
			
			bool isPetOwned = SWUserData.shared.HasPet( ppc.shortCode );

			string petSprite = (string)htPetData["prvname"];
			ppc.spritePet.SetSprite( ResourceHolder.sharedHolder.scdPetPreview, petSprite );
				
			// Unowned pets are drawn black and owned ones white, so the same cell shows both
			// states.
			if( isPetOwned == false )
			{
				ppc.spritePet.color = Color.black;
			}
				
			if( isPetOwned == true )
			{
				ppc.spritePet.color = Color.white;
				int quantity = SWUserData.shared.GetPetCount( ppc.shortCode );
				ppc.textQuantity.text = quantity > 1 ? ""+quantity : string.Empty;
				ppc.textQuantity.Commit();
			}
			else
			{
				ppc.textQuantity.text = string.Empty;
				ppc.textQuantity.Commit();
			}
			
			int rarity = SWHelper.SafeIntCast( htPetData["rarity"] );
			
			bool isPetGrounded = SWVStoreData.shared.IsPetGrounded(ppc.shortCode);
			bool isHighlighted = false;
			
			// Grounded pets are lifted so the sprite's half-height sits above the shadow. Example:
			// shadow y -0.5, extents.y 0.4 and scale 1 give y -0.1. Other pets go back to the
			// position stored in Awake.
			if(isPetGrounded)
			{
				Bounds bounds = ppc.spritePet.GetBounds();
				ppc.spritePet.transform.localPosition = new Vector3(ppc.origPetPosition.x, ppc.shadow.transform.localPosition.y + bounds.extents.y * ppc.spritePet.scale.y, ppc.origPetPosition.z);
			}
			else
			{
				ppc.spritePet.transform.localPosition = ppc.origPetPosition;
			}
			
			if( scCurrentRunningPet != null && scCurrentRunningPet.Equals(ppc.shortCode) )
			{
				// isHighlighted only selects the frame variant passed to GetPetFrameName below.
				isHighlighted = true;
				spriteSelectionRunningPet.gameObject.transform.localPosition = new Vector3( ppc.transform.localPosition.x, ppc.transform.localPosition.y, spriteSelectionRunningPet.gameObject.transform.localPosition.z );
			}
			
			if( scCurrentFlyingPet != null && scCurrentFlyingPet.Equals(ppc.shortCode) )
			{
				isHighlighted = true;
				spriteSelectionFlyingPet.gameObject.transform.localPosition = new Vector3( ppc.transform.localPosition.x, ppc.transform.localPosition.y, spriteSelectionFlyingPet.gameObject.transform.localPosition.z );
			}
		
			tk2dSprite background = ppc.GOBackground.GetComponent<tk2dSprite>();
			if(background != null)
			{
				background.SetSprite( SWGM.shared.GetPetFrameName(rarity, isHighlighted) );
			}
		}
		
		// Both selection sprites end inactive whatever was matched above; the highlight here is
		// carried by the background frame.
		spriteSelectionFlyingPet.gameObject.SetActive(false);
		spriteSelectionRunningPet.gameObject.SetActive(false);
	}

	
	private void DeleteCurrentItems()
	{
		// DestroyImmediate lets the rebuild in the same frame see only the new clones; the
		// template is spared.
		PetPatternController[] ppcArray = basePetPattern.transform.parent.gameObject.GetComponentsInChildren<PetPatternController>();
		foreach( PetPatternController ppc in ppcArray )
		{
			if(ppc != basePetPattern)
			{
				DestroyImmediate(ppc.gameObject);
			}
		}
	}	
}
