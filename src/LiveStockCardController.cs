/*
 * Shows one character or mount card in the live stock and level-up windows. UpdateCard is the
 * entry point: for an owned item it shows the level, the next level-up cost and the select and
 * relay toggles, and otherwise shows only the purchase price; it then picks the portrait sprite.
 * SetType, shortCode and htItemData must be set before UpdateCard is called. The button callbacks
 * pass the player's choice on to whichever parent window SetParentWindow stored.
 */
using UnityEngine;
using System.Collections;

public class LiveStockCardController : MonoBehaviour
{
	/// <summary>
	/// Decides whether the card reads character or mount data; it is set with SetType.
	/// </summary>
	private CardType type;

	public AdvantageDisplayController baseAdvantage;
	/// <summary>
	/// Set in inspector
	/// </summary>
	public tk2dTextMesh textName;
	public tk2dTextMesh textLevel;

	public tk2dUIItem buttonLevelUp;
	public tk2dTextMesh textButtonLevelUp;

	public tk2dSlicedSprite spritePortraitBackground;
	public tk2dSprite spritePortrait;
	
	public tk2dUIItem buttonPurchase;
	public tk2dTextMesh textButtonPurchase;
	
	
	public tk2dUIToggleControl buttonToggleSelect;
	public tk2dTextMesh textButtonToggleSelect;
	
	public tk2dUIToggleControl buttonToggleRelay;
	public tk2dTextMesh textButtonToggleRelay;
	

	public tk2dSprite iconCustom1;

	[HideInInspector]
	public string shortCode;
	
	/// <summary>
	/// The select, purchase and relay callbacks call this window directly, so it must be set for
	/// those buttons to work.
	/// </summary>
	private WindowLiveStock parentWindowLiveStock;
	private WindowLevelUpOverview parentWindowLevelUpOverview;

	/// <summary>
	/// Store item table. UpdateCard reads prvname from it for the portrait and passes it to
	/// SetPriceButton when the item is not owned.
	/// </summary>
	[HideInInspector]
	public System.Collections.Hashtable htItemData;

	public void SetType(CardType cardType)
	{
		type = cardType;
	}
	
	public void SetPriceButton(System.Collections.Hashtable htItem)
	{		
		buttonPurchase.gameObject.SetActive (true);
		int market1Cost = SWHelper.SafeIntCast (htItem ["currency1Cost"]);
		int market2Cost = SWHelper.SafeIntCast (htItem ["currency2Cost"]);

		// The second currency wins when both costs are set, as the purchase charges it; e.g.
		// 100 and 5 gives "5" with the second currency's sign.
		int price = market2Cost > 0 ? market2Cost : market1Cost;
		string market = market2Cost > 0 ? SWGM.constants.charSkulls : SWGM.constants.charGold;
		
		Hashtable placeholders = new Hashtable ();
		placeholders.Add ("#price#", "" + price);
		placeholders.Add ("#currency#", market);
		textButtonPurchase.text = SWHelper.GetLocalizedPlaceholderExchangedString ("format_card_purchase_button", placeholders);
	}
	
	public void SetParentWindow(WindowLiveStock window)
	{
		parentWindowLiveStock = window;
	}
	
	public void SetParentWindow(WindowLevelUpOverview window)
	{
		parentWindowLevelUpOverview = window;
	}
	
	public void SetLevel(int level)
	{
		Hashtable placeholders = new Hashtable ();
		placeholders.Add ("#level#", "" + level);
		textLevel.text = SWHelper.GetLocalizedPlaceholderExchangedString ("format_level_short", placeholders);
	}

	
	/// <summary>
	/// Precondition for levels below 20: levelUpData holds the next level under the key l plus
	/// level+1, with a cost, and may hold a costmulti under this shortCode.
	/// </summary>
	public void SetLevelUpButton(string shortCode, int level, Hashtable levelUpData)
	{
		if ( level < 20) 
		{
			buttonLevelUp.gameObject.SetActive(true);
			string lKey = "l" + (level+1);
			Hashtable htData =(Hashtable)levelUpData[lKey];
			int cost = SWHelper.SafeIntCast(htData["cost"]);
			
			if(levelUpData.Contains(shortCode) == true)
			{
				Hashtable costMultiData = (Hashtable) levelUpData[shortCode];
				if(costMultiData.ContainsKey("costmulti") == true)
				{
					
					// The multiplied cost is floored. For example, level 4 reads l5, and a cost of
					// 125 with costmulti 1.5 gives 187.
					cost = Mathf.FloorToInt(cost * SWHelper.SafeFloatCast(costMultiData["costmulti"]));
				}
			}
			
			Hashtable placeholders = new Hashtable ();
			placeholders.Add ("#value#", SWHelper.GetCurrencyFormat (cost, false));
			placeholders.Add ("#currency#", SWGM.constants.charGold);
			textButtonLevelUp.text = SWHelper.GetLocalizedPlaceholderExchangedString ("format_levelup_cost", placeholders);
		} 
		else 
		{
			buttonLevelUp.gameObject.SetActive(false);		
		}

	}
	
	public void SetSelectButton(string shortCode)
	{
		buttonToggleSelect.gameObject.SetActive (true);
		textButtonToggleSelect.text = SWHelper.GetLocalizedString ("Select");
		
		// On when the card is the current character or the current mount; the mount check first
		// makes sure a current mount exists.
		if ((shortCode.StartsWith ("CHAR")) && (shortCode.Equals (SWUserData.shared.GetCurrentCharacterShortCode ()))
		               || ((shortCode.StartsWith ("MOUNT")) && (SWUserData.shared.GetCurrentMountShortCode () != null) && (shortCode.Equals (SWUserData.shared.GetCurrentMountShortCode ())))) 
		{
			buttonToggleSelect.IsOn = true;
		} 
		else 
		{
			buttonToggleSelect.IsOn = false;
		}
		
		// The toggle takes no input when a character card has fewer than two characters to choose
		// from, or when it is the current character, so the current character cannot be
		// deselected.
		if(((type == CardType.Character) && (SWUserData.shared.GetVirtualItemCountForItemsStartingWith("CHAR") < 2))
		   || (shortCode.Equals (SWUserData.shared.GetCurrentCharacterShortCode ())))
		{
			buttonToggleSelect.uiItem.GetComponent<Collider>().enabled = false;
		}
		else
		{
			buttonToggleSelect.uiItem.GetComponent<Collider>().enabled = true;
		}
	}
	
	public void SetRelayButton()
	{
		string relayShortCode = SWUserData.shared.GetRelayCharacterShortCode ();
		// Relay is offered only on a character card that is not the current character, and only
		// when more than one character is owned.
		if ( (type == CardType.Character) && (SWUserData.shared.GetVirtualItemCountForItemsStartingWith ("CHAR") > 1)
		    && (!shortCode.Equals(SWUserData.shared.GetCurrentCharacterShortCode()))) 
		{
			textButtonToggleRelay.text = SWHelper.GetLocalizedString ("Relay");
			buttonToggleRelay.gameObject.SetActive (true);
			
			if ((relayShortCode != null) && (relayShortCode.Equals (shortCode))) 
			{
				buttonToggleRelay.IsOn = true;
			} 
			else 
			{
				buttonToggleRelay.IsOn = false;
			}
		}
		else
		{
			buttonToggleRelay.gameObject.SetActive (false);
		}
	}
	
	public void UpdateCard()
	{
		bool bHaveChar = type == CardType.Character ? SWUserData.shared.HasCharacter (shortCode) : SWUserData.shared.HasMount(shortCode);

		string portraitString = (string)htItemData["prvname"];
		
		//activate / deavtivate elements
		if (bHaveChar) 
		{
			buttonToggleSelect.gameObject.SetActive (true);
			textLevel.gameObject.SetActive (true);
			
			SetRelayButton ();
			buttonPurchase.gameObject.SetActive (false);
			int level = type == CardType.Character ? SWUserData.shared.GetCharacterLevel (shortCode) : SWUserData.shared.GetMountLevel (shortCode);
			
			SetLevel (level);
			
			// The suffix is the portrait stage: level/5 is integer division capped at 3. For
			// example, level 12 gives 2, levels 17 and 20 both give 3, and unowned cards use 0.
			portraitString += Mathf.Min(3, Mathf.FloorToInt((float)(level / 5)));

			Hashtable levelUpData = type == CardType.Character ? SWVStoreData.shared.GetGameDataLevelUpCharacters () : SWVStoreData.shared.GetGameDataLevelUpMounts();

			SetLevelUpButton(shortCode, level, levelUpData);
			SetSelectButton (shortCode);
		} 
		else
		{
			portraitString += "0";

			buttonToggleSelect.gameObject.SetActive (false);
			textLevel.gameObject.SetActive (false);
			buttonLevelUp.gameObject.SetActive (false);
			buttonToggleRelay.gameObject.SetActive (false);
			
			SetPriceButton (htItemData);
		}

		
		if (type == CardType.Character) 
		{
			// The sprite name is looked up in the character or mount preview collection, depending
			// on type.
			spritePortrait.SetSprite(ResourceHolder.sharedHolder.scdCharacterPreview, portraitString);
		} 
		else
		{
			spritePortrait.SetSprite(ResourceHolder.sharedHolder.scdMountPreview, portraitString);
		}
	}

	


	//button callbacks

	void ButtonSelectCallback()
	{
		// Switching on selects this item. Switching off clears only a mount, by sending the string
		// null, and does nothing for a character.
		if(buttonToggleSelect.IsOn)
		{
			if(type == CardType.Mount)
			{
				parentWindowLiveStock.GameSparks_SetCurrentMount(shortCode);
			}
			else if(type == CardType.Character)
			{
				parentWindowLiveStock.GameSparks_SetCurrentCharacter(shortCode);

			}
		}
		else
		{
			if(type == CardType.Mount)
			{
				parentWindowLiveStock.GameSparks_SetCurrentMount("null");

			}
		}
	}
	
	void ButtonPurchaseCallback()
	{
		parentWindowLiveStock.GameSparks_PurchaseItem(this);
	}
	
	void ButtonLevelUpCallback() 
	{
		// When the live stock window is set, it opens the level-up overview; otherwise the
		// overview levels up the mount or character directly.
		if (parentWindowLiveStock != null) {
				parentWindowLiveStock.Callback_OpenLevelUpOverviewWindow ();
		} else if (parentWindowLevelUpOverview != null) {
			if (type == CardType.Mount) {
				parentWindowLevelUpOverview.CallbackLevelUpMount();
			} else if (type == CardType.Character) {
				parentWindowLevelUpOverview.CallbackLevelUpCharacter();
			}
		}
	}
	
	void ButtonSetRelayCallback()
	{
		string relayShortCode = SWUserData.shared.GetRelayCharacterShortCode();
		
		// Toggles relay: a card that is not the relay becomes it, and pressing the current relay
		// sends the string null.
		if((relayShortCode == null) || (!relayShortCode.Equals(shortCode)))
		{
			parentWindowLiveStock.GameSparks_SetRelayCharacter(shortCode);
		}
		else
		{
			parentWindowLiveStock.GameSparks_SetRelayCharacter("null");
		}
		
	}

	void ButtonChangeCallback()
	{
		if (parentWindowLevelUpOverview != null) 
		{
				parentWindowLevelUpOverview.CallbackOpenLiveStockWindow(type);
		} else 
		{

			Debug.Log ("parentWindowLevelUpOverview is null");
		}
	}

}
