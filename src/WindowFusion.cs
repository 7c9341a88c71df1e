/*
 * Drives a two-slot pet fusion screen that switches between a fusion view showing both slots and a
 * pet selection view, records the chosen pets' short codes, and prices and starts the fuse
 * purchase. Tapping a slot makes it the selected slot and opens the selection view; SetSelectedPet
 * writes the picked pet into that slot, and SwitchView(false) rebuilds the fusion view from
 * scFirstPet and scSecondPet. The fuse button is shown only when both slots are filled, and its
 * price comes from a token whose short code is built from the first pet's rarity. buttonsLocked is
 * set by the purchase paths and cleared whenever the fusion view is shown. Result handling clears
 * the slots and then opens either a summon window for a new pet or an alert listing the fusion
 * gems received.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// This class is deprecated. This was the previous Fusion Window.
/// </summary>
[Obsolete("Obsolete!")]
public class WindowFusion : WindowPurchase
{
	public GameObject SelectPetView;
	public GameObject FusionView;
	public PetPatternController ppcFirstPet;
	public PetPatternController ppcSecondPet;
	public tk2dTextMesh textDescription;
	public tk2dTextMesh textFirstPetPlaceholder;
	public tk2dTextMesh textSecondPetPlaceholder;
	public tk2dUIItem buttonFuse;
	public tk2dUIItem buttonDeselect;
	
	public PetFusionViewController fusionViewController;

	public tk2dTextMesh textNormalFusionGems;
	public tk2dTextMesh textNormalFusionGemsCost;


	/// <summary>
	/// Short code of the pet in the first slot; null means the slot is empty, and the visibility
	/// and pricing checks test for null.
	/// </summary>
	[HideInInspector]
	public string scFirstPet;
	[HideInInspector]
	public string scSecondPet;

	/// <summary>
	/// Slot tapped most recently; SetSelectedPet and ButtonDeselect compare it with ppcFirstPet and
	/// treat anything else as the second slot.
	/// </summary>
	[HideInInspector]
	public PetPatternController ppcSelectedPet;
	/// <summary>
	/// Read by RequestAccountDetailsAfterFusingPets for its "scriptData" table.
	/// </summary>
	private Hashtable htFuseResponse;
	/// <summary>
	/// Stops ButtonFuse from starting a second purchase while one is under way.
	/// </summary>
	private bool buttonsLocked;


	public tk2dTextMesh textRareGems;
	public GameObject goVeryRareGems;
	public tk2dTextMesh textVeryRareGems;

	/// <summary>
	/// Set in Start to whichever child text mesh of the fuse button is not named "Text";
	/// SetFuseButton writes the price into it.
	/// </summary>
	private tk2dTextMesh textCostFuse;
	private tk2dSprite iconCostFuse;

	public override void Awake()
	{
		base.Awake();
		// Both slots start empty so the first SwitchView shows the placeholders.
		scFirstPet = null;
		scSecondPet = null;
	}

	public void Start()
	{
		UpdateCurrencies();

		textDescription.text = Lang.GetText(SWGM.constants.LocDefault, "desc_Fusion");
		textFirstPetPlaceholder.text = Lang.GetText(SWGM.constants.LocDefault, "FirstPet (SafePet)");
		textSecondPetPlaceholder.text = Lang.GetText(SWGM.constants.LocDefault, "Second Pet");

		// Localize FUSE Button parts
		tk2dTextMesh[] textContainers = buttonFuse.transform.GetComponentsInChildren<tk2dTextMesh>();
		// The child named "Text" gets the localized label, shrunk to fit 90% of the button's
		// collider width; any other child becomes the cost label, so if there are several the last
		// one found wins.
		foreach (tk2dTextMesh textContainer in textContainers)
		{
			if (textContainer.name == "Text")
			{
				textContainer.text = Lang.GetText(SWGM.constants.LocDefault, "Fuse");
				SWHelper.AdjustHorizontalTextSize(textContainer, buttonFuse.GetComponent<Collider>().bounds.size.x*0.9f);
			}
			else
			{
				textCostFuse = textContainer;
			}
		}

		iconCostFuse = buttonFuse.transform.GetComponentInChildren<tk2dSprite>();

		tk2dTextMesh textDeselect = buttonDeselect.transform.GetComponentInChildren<tk2dTextMesh>();
		if (textDeselect != null)
		{
			textDeselect.text = Lang.GetText(SWGM.constants.LocDefault, "Deselect");
		}
		SWHelper.AdjustHorizontalTextSize(textDeselect, buttonDeselect.GetComponent<Collider>().bounds.size.x*0.9f);

		textNormalFusionGems.text = Lang.GetText(SWGM.constants.LocDefault, textNormalFusionGems.text);
		// Shows the same store cost that ButtonNormalSummon checks against the user's rare fusion
		// gems.
		textNormalFusionGemsCost.text = string.Empty+SWVStoreData.shared.costRarePetCost;

		UpdateGemButtons();

		// Opening in the fusion view also unlocks the buttons and hides the fuse button until both
		// slots are filled.
		SwitchView(false);
	}

	public override void UpdateCurrencies()
	{
		base.UpdateCurrencies();
	}

	private void UpdateGemButtons()
	{
	}

	private void ButtonPetViewTouched(tk2dUIItem uitem)
	{
		// Deselect is offered only when the tapped slot already holds a pet; tapping the empty
		// second slot while the first is filled hides it.
		PetPatternController ppc = uitem.gameObject.GetComponent<PetPatternController>();

		if((ppc == ppcFirstPet && scFirstPet != null) || (ppc == ppcSecondPet && scSecondPet != null))
		{
			buttonDeselect.gameObject.SetActive(true);
		}
		else
		{
			buttonDeselect.gameObject.SetActive(false);
		}
		
		ppcSelectedPet = ppc;

		SwitchView(true);

		fusionViewController.SetContent();
	}
	
	private void ButtonFuse()
	{
		if(buttonsLocked)
		{
			return;
		}
		buttonsLocked = true;

		GameSparks_purchaseFuseToken();
	}

	private void ButtonDeselect()
	{
		// Anything other than the first slot clears the second slot.
		if(ppcSelectedPet == ppcFirstPet)
		{
			scFirstPet = null;
		}
		else
		{
			scSecondPet = null;
		}
		
		SwitchView(false);
	}

	private void ButtonNormalSummon()
	{
		// With too few rare fusion gems an alert is shown and the coroutine is not started, so the
		// buttons stay unlocked.
		if(SWUserData.shared.RareFusionGems < SWVStoreData.shared.costRarePetCost)
		{
			windowManager.ShowAlertWindow(AlertWindowType.insufficientFusionGems);
			return;
		}

		// Started by name so the coroutine receives its one string argument; the R2 token maps to
		// the rare gem source inside it.
		StartCoroutine("PurchaseSummonTokenWithVItem", SWGM.constants.scFusionTokenPetRarityR2);
		buttonsLocked = true;
	}

	private void ClearPetSlots()
	{
		ppcSelectedPet = null;
		scFirstPet = null;
		scSecondPet = null;
		SwitchView(false);
	}

	public void SwitchView(bool toSelectView)
	{
		if(toSelectView)
		{
			SelectPetView.SetActive(true);
			FusionView.SetActive(false);
			// Hiding the fuse button here keeps it from being tapped while a pet is being picked.
			buttonFuse.gameObject.SetActive(false);
		}
		else
		{
			// Returning to the fusion view always unlocks the buttons.
			buttonsLocked = false;

			SelectPetView.SetActive(false);
			FusionView.SetActive(true);

			if(scFirstPet != null && scSecondPet != null)
			{
				buttonFuse.gameObject.SetActive(true);
				
				SetFuseButton();
			}
			else
			{				
				buttonFuse.gameObject.SetActive(false);
			}
			
			if(scFirstPet != null)
			{
				ppcFirstPet.gameObject.SetActive(true);
				ppcFirstPet.GOPetGraphic.SetActive(true);
				textFirstPetPlaceholder.gameObject.SetActive(false);
			}
			else
			{
				// An empty slot keeps its object and background visible but hides the pet graphic
				// and shows the placeholder text instead.
				ppcFirstPet.gameObject.SetActive(true);
				ppcFirstPet.GOPetGraphic.SetActive(false); // but Background

				ppcFirstPet.GOBackground.SetActive(true);
				
				textFirstPetPlaceholder.gameObject.SetActive(true);
			}
			
			if(scSecondPet != null)
			{
				ppcSecondPet.gameObject.SetActive(true);
				ppcSecondPet.GOPetGraphic.SetActive(true);
				textSecondPetPlaceholder.gameObject.SetActive(false);
			}
			else
			{
				ppcSecondPet.gameObject.SetActive(true);
				ppcSecondPet.GOPetGraphic.SetActive(false); // but Background

				ppcSecondPet.GOBackground.SetActive(true);
				
				textSecondPetPlaceholder.gameObject.SetActive(true);
			}
			
			// Star and quantity renderers are turned off on both slots in every case, while their
			// objects stay active.
			ppcFirstPet.spriteStar.GetComponent<Renderer>().enabled = false;
			ppcSecondPet.spriteStar.GetComponent<Renderer>().enabled = false;
			ppcFirstPet.textQuantity.GetComponent<Renderer>().enabled = false;
			ppcSecondPet.textQuantity.GetComponent<Renderer>().enabled = false;
			
			buttonDeselect.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Copies the name and preview sprite from the picked entry into the slot chosen by the last
	/// tap; the sprite name is the store's "prvname" value. ppcSelectedPet must already be set, and
	/// the view is not switched here.
	/// </summary>
	public void SetSelectedPet(PetPatternController thisPpc)
	{
		Hashtable htPetData = SWVStoreData.shared.GetPetData(thisPpc.shortCode);
		string prvName = (string)htPetData["prvname"];
		ppcSelectedPet.textName.text = thisPpc.textName.text;
		ppcSelectedPet.spritePet.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, prvName);

		if(ppcSelectedPet == ppcFirstPet)
		{
			scFirstPet = thisPpc.shortCode;
		}
		else
		{
			scSecondPet = thisPpc.shortCode;
		}
	}
	
	/// <summary>
	/// Prices the token "TOKEN_FUSEPETR" plus the first pet's rarity, so rarity 3 gives
	/// TOKEN_FUSEPETR3. A coin cost above zero wins and shows the gold icon; otherwise
	/// currency2Cost is used with the skull icon, and if both are zero the label reads 0 with the
	/// icon left unchanged.
	/// </summary>
	private void SetFuseButton()
	{
		if(scFirstPet != null && scSecondPet != null)
		{
			Hashtable htPetData = SWVStoreData.shared.GetPetData(scFirstPet);
			int rarity = SWHelper.SafeIntCast(htPetData["rarity"]);
			string tokenShortCode = "TOKEN_FUSEPETR" + rarity;
			Hashtable htTokenData = SWVStoreData.shared.GetTokenData(tokenShortCode);

			if(htTokenData != null)
			{
				int cost = htTokenData.Contains("currency1Cost") ? SWHelper.SafeIntCast(htTokenData["currency1Cost"]) : 0;
				if(cost > 0)
				{
					// Coins
					iconCostFuse.SetSprite("Gold");
				}
				else
				{
					cost = htTokenData.Contains("currency2Cost") ? SWHelper.SafeIntCast(htTokenData["currency2Cost"]) : 0;

					if(cost > 0)
					{
						// Gems/Skulls
						iconCostFuse.SetSprite("KristallSchaedel");
					}
				}

				textCostFuse.text = string.Empty+cost;
			}
			else
			{
				Debug.LogWarning("No Token Data found!");
			}
		}
	}

	private void GameSparks_purchaseFuseToken()
	{
		// Repeats SetFuseButton's token lookup, so the checked price matches the one displayed.
		Hashtable htPetData = SWVStoreData.shared.GetPetData(scFirstPet);
		int rarity = SWHelper.SafeIntCast(htPetData["rarity"]);
		string tokenShortCode = "TOKEN_FUSEPETR" + rarity;
		Hashtable htTokenData = SWVStoreData.shared.GetTokenData(tokenShortCode);
		
		if(htTokenData != null)
		{
			int cost = htTokenData.Contains("currency1Cost") ? SWHelper.SafeIntCast(htTokenData["currency1Cost"]) : 0;
			if(cost > 0)
			{
				// Coins
				if(cost > SWUserData.shared.Coins)
				{
					windowManager.ShowAlertWindow(AlertWindowType.insufficientCurrency1);
					return;
				}
			}
			else
			{
				// A missing currency2Cost entry reads as 0.
				cost = htTokenData.Contains("currency2Cost") ? SWHelper.SafeIntCast(htTokenData["currency2Cost"]) : 0;
				
				if(cost > SWUserData.shared.Skulls)
				{
					windowManager.ShowAlertWindow(AlertWindowType.insufficientCurrency1);
					return;
				}
			}
			
			// Start the fusion process
			StartCoroutine("PurchaseFuseToken");
		}
	}

	private IEnumerator PurchaseFuseToken()
	{
		yield return null;
	}

	private void GameSparks_LogFuseEvent()
	{
		StartCoroutine("LogFuseEvent");
	}

	private IEnumerator LogFuseEvent()
	{
		// The payload {"data": {"pet1", "pet2"}} is built before ClearPetSlots so it captures both
		// short codes before they are set to null.
		Hashtable htData = new Hashtable();
		htData.Add("pet1", scFirstPet);
		htData.Add("pet2", scSecondPet);

		Hashtable htParams = new Hashtable();
		htParams.Add("data", htData);

		htFuseResponse = null;

		// Dummy: lets clear pet slots already here, because GameSparks_RequestAccountDetailsAfterFusingPets is deprecated
		ClearPetSlots();

		// Account details are requested only when HandleErrorWindow accepts the response.
		if(windowManager.HandleErrorWindow(htFuseResponse))
		{
			GameSparks_RequestAccountDetailsAfterFusingPets();
		}

		yield return null;
	} 

	private void GameSparks_RequestAccountDetailsAfterFusingPets()
	{
		StartCoroutine("RequestAccountDetailsAfterFusingPets");
	}

	private IEnumerator RequestAccountDetailsAfterFusingPets()
	{
		Hashtable ret = null;

		if(windowManager.HandleErrorWindow(ret, gameObject, "GameSparks_RequestAccountDetailsAfterFusingPets", null, 0))
		{
			// Account details are stored before the currency and pet view events are raised, so
			// listeners see the new values.
			SWUserData.shared.SetAccountDetails(ret);

			// Update Menu Background Currencies
			SWGM.shared.RaiseEvent_UpdateCurrencies();
			
			SWGM.shared.RaiseEvent_UpdatePetViews();
			
			Hashtable scriptData = (Hashtable)htFuseResponse["scriptData"];
			
			// A "pet" entry means the fusion produced a pet, shown in a summon window; otherwise
			// the failure text is filled from FGRARE first, then FGEPIC, so FGRARE = 2 yields "2"
			// and the rare gem label. With neither key the placeholders stay in the text.
			if(scriptData.Contains("pet"))
			{
				string psc = (string)scriptData["pet"];
				
				WindowSummon window = windowManager.CreateSummonWindow();
				window.Init(psc);
				windowManager.InsertWindowAsChild(window, WindowPosition.UseWindowLocalPosition);
			}
			else
			{
				string desc = Lang.GetText(SWGM.constants.LocDefault, "fusion failed but you got #val# #typefusegem#");
				
				if(scriptData.Contains("FGRARE"))
				{
					desc = desc.Replace("#val#", string.Empty+SWHelper.SafeIntCast(scriptData["FGRARE"]));
					desc = desc.Replace("#typefusegem#", Lang.GetText(SWGM.constants.LocDefault, "fusegemrare"));
				}
				else if(scriptData.Contains("FGEPIC"))
				{
					desc = desc.Replace("#val#", string.Empty+SWHelper.SafeIntCast(scriptData["FGEPIC"]));
					desc = desc.Replace("#typefusegem#", Lang.GetText(SWGM.constants.LocDefault, "fusegemepic"));
				}
				
				UpdateGemButtons();
				
				WindowAlert window = windowManager.CreateAlertWindow();
				window.textHeadline.text = Lang.GetText(SWGM.constants.LocDefault, "fusion failed");
				window.textDescription.text = desc;
				windowManager.InsertWindowAsChild(window, WindowPosition.UseWindowLocalPosition);
			}
		}
		
		yield return new WaitForEndOfFrame();
	}

	private IEnumerator PurchaseSummonTokenWithVItem(string shortCode)
	{
		// Maps the token to a gem source: R3 to very rare, R4 to epic, and anything else,
		// including R2, to rare.
		string viSource = SWGM.constants.scFusionGemRare;

		if(shortCode.Equals(SWGM.constants.scFusionTokenPetRarityR3))
		{
			viSource = SWGM.constants.scFusionGemVeryRare;
		}
		else if(shortCode.Equals(SWGM.constants.scFusionTokenPetRarityR4))
		{
			viSource = SWGM.constants.scFusionGemEpic;
		}

		Hashtable retval = null;

		if(windowManager.HandleErrorWindow(retval))
		{
			Hashtable scriptData = (Hashtable)retval["scriptData"];
			
			if(scriptData != null)
			{
				string sc = (string)scriptData["scPurchase"];
				
				if(sc != null)
				{
					// Pick pet
					Hashtable htData = new Hashtable();
					htData.Add("token", sc);

					Hashtable rtPickPet = null;

					if(windowManager.HandleErrorWindow(rtPickPet))
					{
						// Update account
						Hashtable ret = null;

						// An "error" entry leads to the generic alert; otherwise the account is
						// stored and currencies are refreshed before the summon window opens.
						if(ret.Contains("error"))
						{
							windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
						}
						else
						{
							SWUserData.shared.SetAccountDetails(ret);
							// Update Menu Background Currencies
							SWGM.shared.RaiseEvent_UpdateCurrencies();
							
							Hashtable htScriptData = (Hashtable)rtPickPet["scriptData"];					

							if(htScriptData != null)
							{
								string psc = (string)htScriptData["pet"];

								WindowSummon window = windowManager.CreateSummonWindow();
								window.Init(psc);
								
								windowManager.InsertWindowAsChild(window, WindowPosition.UseWindowLocalPosition);
							}
						}
					}
				}
			} 
			else
			{
				windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
			}
		}

		// Reached on every path through the coroutine, so the buttons unlock after alerts as well.
		buttonsLocked = false;

		yield return new WaitForEndOfFrame();
	}
}
