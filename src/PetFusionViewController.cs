/*
 * Builds a paged grid of the player's own pets that can be picked as the first or second fusion
 * partner for the owning WindowFusion. SetContent() filters the store's pet list into htPets by
 * ownership, by copies left after the partners already chosen, and by matching the chosen
 * partner's rarity. It then clears the old grid and calls SetContent(Hashtable) to lay out the
 * current page. UpdateAllVisiblePets fills each cell and places the two selection frames.
 * ButtonNext and ButtonPrevious page through htPets, so SetContent() must run first to fill it;
 * touching a cell hands that pet to the window.
 */
using UnityEngine;
using System;
using System.Collections;

[Obsolete]
public class PetFusionViewController : MonoBehaviour
{
	/// <summary>
	/// Supplies the chosen partners (scFirstPet, scSecondPet) and the slot being edited
	/// (ppcSelectedPet), and receives the picked pet.
	/// </summary>
	public WindowFusion windowFusion;
	
	public PetPatternController basePetPattern;
	
	public tk2dSlicedSprite spriteSelectionFirstPet;
	
	public tk2dSlicedSprite spriteSelectionSecondPet;
	
	/// <summary>
	/// Total span of the grid in local units; cells are spread evenly across it.
	/// </summary>
	public float maxWidth = 5f;
	
	public float maxHeight = 3f;
	
	public float xOffset = -1f;
	
	/// <summary>
	/// Cells per row and per column; their product is the page size.
	/// </summary>
	public int maxItemsWidth = 5;
	
	public int maxItemsHeight = 3;
	
	/// <summary>
	/// Zero-based page index into the sorted pet list.
	/// </summary>
	private int curSideIndex;
	
	/// <summary>
	/// Filtered pets keyed by short code, holding the store data; created once and cleared on each
	/// SetContent() call.
	/// </summary>
	private Hashtable htPets;

    private void Awake()
    {
    }

	public void SetContent()
	{
		if( htPets == null )
		{
			htPets = new Hashtable();
		}
		
		// Back to the first page, because the new filter may leave fewer pages than before.
		curSideIndex = 0;
		
		htPets.Clear();
		
		// -1 means no rarity constraint, which is the case when neither partner is chosen yet.
		int rarityConstraint = -1;
		// The first partner wins when both are set; either one gives the rarity the other must
		// match.
		string shortCode = windowFusion.scFirstPet != null ? windowFusion.scFirstPet : windowFusion.scSecondPet;
		
		if( shortCode != null )
		{
			Hashtable htPetData = SWVStoreData.shared.GetPetData(shortCode);
			rarityConstraint = SWHelper.SafeIntCast(htPetData["rarity"]);
		}
		
		Hashtable htContent = SWVStoreData.shared.GetPetDataList();
		foreach( string key in htContent.Keys )
		{
			if( SWUserData.shared.HasPet(key) )
			{
				int petCount = SWUserData.shared.GetPetCount(key);
				
				// A copy already placed in the other slot is not free to pick, but the copy in the
				// slot being edited is about to be replaced, so it still counts. Example: own 2,
				// first slot holds this pet, editing the second slot: 2-1 = 1 left, so the pet is
				// listed.
				if( windowFusion.scFirstPet != null && windowFusion.scFirstPet.Equals(key) && windowFusion.ppcSelectedPet != windowFusion.ppcFirstPet )
				{
					petCount--;
				}
				
				if( windowFusion.scSecondPet != null && windowFusion.scSecondPet.Equals(key) && windowFusion.ppcSelectedPet != windowFusion.ppcSecondPet )
				{
					petCount--;
				}
				
				bool isMatchingRarity = true;
				
				if( rarityConstraint >= 0 )
				{
					Hashtable htPetData = SWVStoreData.shared.GetPetData(key);
					int rarity = SWHelper.SafeIntCast( htPetData["rarity"] );
					if( rarity != rarityConstraint )
					{
						isMatchingRarity = false;
					}
				}
				
				// Pets whose every copy is already used drop out of the list.
				if(isMatchingRarity && petCount > 0 )
				{
					htPets.Add( key, htContent[key] );
				}
			}
		}
		
		// Old clones go first so the new page doesn't overlay them.
		DeleteCurrentItems();
		
		SetContent(htPets);
	}
	
	
	public void SetContent(Hashtable htContent)
	{
		// Example with the defaults: xStart = -2.5-1 = -3.5 and xStep = 5/4 = 1.25 give columns at
		// -3.5, -2.25, -1, 0.25 and 1.5; yStart 1.5 and yStep 1.5 give rows at 1.5, 0 and -1.5.
		float xStart = -maxWidth*0.5f + xOffset;
		float yStart = maxHeight*0.5f;

		// A single column or row gets step 0 instead of dividing by zero.
		float xStep = maxItemsWidth > 1 ? maxWidth/(maxItemsWidth-1) : 0;
		float yStep = maxItemsHeight > 1 ? maxHeight/(maxItemsHeight-1) : 0;
		
		float xPos = xStart;
		float yPos = yStart;
		int count = 0;
		
		// With 5 by 3 cells a page holds 15, so page 1 covers sorted indices 15 to 29.
		int numPetsInView = maxItemsWidth*maxItemsHeight;
		
		int itemCount = 0;
		
		ArrayList orderedPetList = PetPatternViewController.SortPetsByRarity(htContent);
		
		for( count=curSideIndex*numPetsInView; count<(curSideIndex+1)*numPetsInView; count++ )
		{
			if( count < orderedPetList.Count )
			{
				Hashtable htData = (Hashtable)htContent[orderedPetList[count]];
				int rarity = SWHelper.SafeIntCast( htData["rarity"] );
				
				// Pets above the fusion rarity limit are skipped without taking a cell; itemCount
				// counts only placed cells, so the grid stays packed even though the page still
				// spends those indices.
				if( rarity <= SWGM.constants.fusion.fuseRarityLimit )
				{
					PetPatternController ppc = (PetPatternController)Instantiate(basePetPattern);
					ppc.gameObject.SetActive(true);
					ppc.shortCode = (string)htData["shortCode"];
					
					ppc.gameObject.transform.parent = transform;
					ppc.gameObject.transform.localPosition = new Vector3(xPos, yPos, -0.1f);
					ppc.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				
					xPos += xStep;
					itemCount++;
				
					// After every maxItemsWidth placed cells, x goes back to the left edge and y
					// steps down one row.
					if( itemCount % maxItemsWidth == 0 )
					{
						xPos = xStart;
						yPos -= yStep;
					}
				}
			}
		}
		
		// The template is hidden after cloning, and each clone is activated explicitly above
		// because clones copy the template's inactive state.
		basePetPattern.gameObject.SetActive(false);
		UpdateAllVisiblePets();
	}
	
	public void UpdateAllVisiblePets()
	{
		bool isFirstPetHighlighted = false;
		bool isSecondPetHighlighted = false;
		
		// GetComponentsInChildren without includeInactive skips the inactive template, so only the
		// clones are filled.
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
			
			string petSprite = (string)htPetData["prvname"];
			ppc.spritePet.SetSprite( ResourceHolder.sharedHolder.scdPetPreview, petSprite );
			ppc.spritePet.color = Color.white;
				
			int quantity = SWUserData.shared.GetPetCount( ppc.shortCode );
			
			// Same slot adjustment as the filter in SetContent(), so the shown count matches what
			// can still be picked.
			if( windowFusion.scFirstPet != null && windowFusion.scFirstPet.Equals(ppc.shortCode) && windowFusion.ppcSelectedPet != windowFusion.ppcFirstPet )
			{
				quantity--;
			}
			
			if( windowFusion.scSecondPet != null && windowFusion.scSecondPet.Equals(ppc.shortCode) && windowFusion.ppcSelectedPet != windowFusion.ppcSecondPet )
			{
				quantity--;
			}
				
			// A count appears only for more than one copy.
			ppc.textQuantity.text = quantity > 1 ? ""+quantity : string.Empty;
			
			int rarity = SWHelper.SafeIntCast( htPetData["rarity"] );
			
			// The stars are centred on the cell: the original star moves to the leftmost spot and
			// rarity-1 clones follow it. Example: rarity 3 and star width 1 give stars at -1, 0
			// and 1.
			if( rarity > 1 )
			{
				float starSize = ppc.spriteStar.GetBounds().size.x;
				float xPos = -(rarity - 1) * starSize * 0.5f;
				ppc.spriteStar.transform.localPosition = new Vector3( xPos, ppc.spriteStar.transform.localPosition.y, ppc.spriteStar.transform.localPosition.z );
				xPos += starSize;
				
				for( int i = 1; i < rarity; i++ )
				{
					GameObject starClone = (GameObject)Instantiate( ppc.spriteStar.gameObject );
					starClone.transform.parent = ppc.spriteStar.transform.parent;
					starClone.transform.localPosition = new Vector3( xPos, ppc.spriteStar.transform.localPosition.y, ppc.spriteStar.transform.localPosition.z );
					starClone.transform.localScale = ppc.spriteStar.gameObject.transform.localScale;
					xPos += starSize;
				}
			}
			
			// The selection frame moves onto the chosen partner's cell, keeping its own depth.
			if( windowFusion.scFirstPet != null && windowFusion.scFirstPet.Equals(ppc.shortCode) )
			{
				isFirstPetHighlighted = true;
				spriteSelectionFirstPet.gameObject.transform.localPosition = new Vector3( ppc.transform.localPosition.x, ppc.transform.localPosition.y, spriteSelectionFirstPet.gameObject.transform.localPosition.z );
			}
			
			if( windowFusion.scSecondPet != null && windowFusion.scSecondPet.Equals(ppc.shortCode) )
			{
				isSecondPetHighlighted = true;
				spriteSelectionSecondPet.gameObject.transform.localPosition = new Vector3( ppc.transform.localPosition.x, ppc.transform.localPosition.y, spriteSelectionSecondPet.gameObject.transform.localPosition.z );
			}
		}

		// A frame shows only when its partner is on this page and has a non-empty code.
		if( !isFirstPetHighlighted || windowFusion.scFirstPet == null || windowFusion.scFirstPet.Length == 0 )
		{
			spriteSelectionFirstPet.gameObject.SetActive(false);
		}
		else
		{
			spriteSelectionFirstPet.gameObject.SetActive(true);
		}
		
		if( !isSecondPetHighlighted || windowFusion.scSecondPet == null || windowFusion.scSecondPet.Length == 0 )
		{
			spriteSelectionSecondPet.gameObject.SetActive(false);
		}
		else
		{
			spriteSelectionSecondPet.gameObject.SetActive(true);
		}
	}
	
	
	private void ButtonNext()
	{
		// Wraps to page 0 when the next page would start past the end. Example: 20 pets, 15 per
		// page: page 0 goes to 1 because 15 < 20, and page 1 goes back to 0 because 30 is not
		// below 20.
		if( (curSideIndex+1) * (maxItemsHeight * maxItemsWidth) < htPets.Count )
		{
			curSideIndex++;
		}
		else
		{
			curSideIndex = 0;
		}
		DeleteCurrentItems();
		SetContent(htPets);
	}
	
	private void ButtonPrevious()
	{
		if( curSideIndex > 0 )
		{
			curSideIndex--;
		}
		else
		{
			// From page 0 this goes to the last page: (20-1)/15 = 1 by integer division; an empty
			// list gives -1/15 = 0.
			curSideIndex = Mathf.FloorToInt((htPets.Count - 1) / (maxItemsHeight * maxItemsWidth));
		}
		DeleteCurrentItems();
		SetContent(htPets);
	}
	
	private void ButtonPetTouched(tk2dUIItem uitem)
	{
		// The touched UI item sits on the cell's own object, which carries the controller.
		PetPatternController ppc = uitem.gameObject.GetComponent<PetPatternController>();
		if( ppc != null )
		{
			windowFusion.SetSelectedPet(ppc);
			windowFusion.SwitchView(false);
		}
	}
	
	private void DeleteCurrentItems()
	{
		// DestroyImmediate removes the clones at once, so the GetComponentsInChildren call in
		// UpdateAllVisiblePets in this same frame doesn't find them; the template is spared by the
		// reference check.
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
