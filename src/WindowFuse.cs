/*
 * Runs a pet-fusion window with two panels. The fuse panel shows two pet slots and a combine
 * button; the select panel lists owned pets as paged cards. Opening a slot switches to the select
 * panel, filtered by the rarity of any pet already placed, and picking a card returns to the fuse
 * panel and redraws it. Combining buys a rarity-specific token, sends a fuse event, refreshes the
 * account, then shows either a summon window or a failure message. Summon buttons separately spend
 * fusion gems on a token, trade it for a random pet and show the result.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class WindowFuse : WindowPurchase
{
    /// <summary>
    /// HUD gem counters; the very rare and epic pairs are hidden by UpdateCurrencies when the
    /// store's maximum pet rarity is too low for them.
    /// </summary>
    public GameObject goHudRareGems;
    public tk2dTextMesh textHudRareGems;
    public GameObject goHudVeryRareGems;
    public tk2dTextMesh textHudVeryRareGems;
	public GameObject goHudEpicGems;
	public tk2dTextMesh textHudEpicGems;
	#region Member
	
	// Content Fuse
	public GameObject goContentFuse;
	public tk2dTextMesh CF_description;
	// Content Fuse - Pet 1
	public tk2dTextMesh CF_P1_headline;
    public tk2dSlicedSprite CF_P1_rarityBackground;
    public tk2dSprite CF_P1_defaultBackground;
    public tk2dSprite CF_P1_pet;
	public tk2dTextMesh CF_P1_name;
	public tk2dSprite CF_P1_rarityStar;
	public tk2dUIItem CF_P1_button;	
	// Content Fuse - Pet 2
	public tk2dTextMesh CF_P2_headline;
    public tk2dSlicedSprite CF_P2_rarityBackground;
    public tk2dSprite CF_P2_defaultBackground;
    public tk2dSprite CF_P2_pet;
	public tk2dTextMesh CF_P2_name;
	public tk2dSprite CF_P2_rarityStar;
	public tk2dUIItem CF_P2_button;
	// Content Fuse - Pet Operator
	public tk2dTextMesh CF_RP_cost;
	public tk2dUIItem CF_RP_button;
	public tk2dUIItem CF_RP_buttonPortrait;
	// Content Fuse - Summon
	public tk2dUIItem buttonSummonRarePet;
    public tk2dUIItem buttonSummonVeryRarePet;
	public tk2dUIItem buttonSummonEpicPet;
	
	// Content Select
	public GameObject goContentSelect;
	/// <summary>
	/// Template card that is cloned once per visible pet; it is kept inactive except while a page
	/// is being built, and DeleteCurrentItems never destroys it.
	/// </summary>
	public PetCardController baseCardPet;
	public tk2dTextMesh textButtonBack;
	public tk2dTextMesh textSideCardDescription;
	public GameObject goSideButtons;
	public tk2dTextMesh textHint;

	/// <summary>
	/// Clones on the current page, iterated by UpdateAllVisiblePets to refresh them.
	/// </summary>
	private ArrayList listVisiblePets;
	/// <summary>
	/// Zero-based page index into the sorted pet list; reset to 0 whenever a slot is opened.
	/// </summary>
	private int curSideIndex = 0;
	/// <summary>
	/// Cards per page; with four cards per row this gives two rows.
	/// </summary>
	private int maxItemsCount = 8;
	
	// Fuse Data
	private int curRarity = -1;
	private string scFirstPet;
	private string scSecondPet;
	/// <summary>
	/// The pet currently in the slot being edited, so GetPetsForRarity does not count it as already
	/// taken.
	/// </summary>
	private string scSelectedPet;
	/// <summary>
	/// Decides which slot a picked pet fills and which hint text the select panel shows.
	/// </summary>
	private bool selectedIsFirst;
	
	// Response Server
	private Hashtable htContent;
	/// <summary>
	/// Kept until the follow-up account request finishes, because that callback reads its
	/// scriptData to learn the fuse outcome.
	/// </summary>
	private Hashtable htFuseResponse;
	/// <summary>
	/// Kept for the same reason as htFuseResponse, read by
	/// GameSparks_getAccountDetailsOnPetForToken.
	/// </summary>
	private Hashtable htPetForTokenResponse;
	
	#endregion
	public override void OnPopInFinished()
	{
		// Lets the tutorial react to this window opening; the matching close hook is in
		// OnPopOutFinished.
		TutorialManager.HandleTutorial("windowOpenedFuse");
		base.OnPopInFinished();
	}
	
	public override void OnPopOutFinished()
	{
		TutorialManager.HandleTutorial("windowClosedFuse");
		base.OnPopOutFinished();
	}
	
	#region Extends
	
	/// <summary>
	/// Resets both slots to their empty look and hides the combine button, then labels the summon
	/// buttons with cost and gem symbol. Summon options above the store's maximum rarity are
	/// hidden.
	/// </summary>
	public void Start()
	{
        goContentFuse.SetActive(true);
        goContentSelect.SetActive(false);

        UpdateCurrencies();

		this.textHeadline.text = SWHelper.GetLocalizedString("Combine Pets");
		this.CF_description.text = SWHelper.GetLocalizedString("desc_Fusion");

		this.CF_P1_headline.text = SWHelper.GetLocalizedString("FirstPet (SafePet)");
		this.CF_P2_headline.text = SWHelper.GetLocalizedString("Second Pet");

        CF_P1_rarityBackground.gameObject.SetActive(false);
        CF_P2_rarityBackground.gameObject.SetActive(false);
        CF_P1_defaultBackground.gameObject.SetActive(true);
        CF_P2_defaultBackground.gameObject.SetActive(true);

		CF_P1_pet.gameObject.SetActive(false);
		CF_P2_pet.gameObject.SetActive(false);
		CF_P1_rarityStar.gameObject.SetActive(false);
		CF_P2_rarityStar.gameObject.SetActive(false);
		CF_P1_name.text = String.Empty;
		CF_P2_name.text = String.Empty;
		CF_P1_button.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Select");
		CF_P2_button.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Select");
		CF_RP_button.gameObject.SetActive(false);
		// The portrait combine button's collider stays off until both slots are filled, so it
		// cannot be tapped early.
		CF_RP_buttonPortrait.GetComponent<Collider>().enabled = false;
		CF_RP_cost.text = String.Empty;
		
		this.textButtonBack.text = SWHelper.GetLocalizedString("Back");
				
		// Rarity gating used below: very rare summons need a maximum above 2, epic summons a
		// maximum above 3.
		int maxPetRarity = SWVStoreData.shared.MaximumPetRarity;
		
		// Button Summon Rare Pet
		{
			buttonSummonRarePet.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedPlaceholderExchangedString("format_summon_fusiongem",
				new Hashtable()
				{
					{ "#cost#", String.Empty + SWVStoreData.shared.costRarePetCost },
					{ "#currency#", String.Empty + SWGM.constants.charFuseGemRare },
				});
		}
		// Button Summon Very Rare Pet
        if (maxPetRarity > 2)
		{
            buttonSummonVeryRarePet.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedPlaceholderExchangedString("format_summon_fusiongem",
				new Hashtable()
				{
					{ "#cost#", String.Empty + SWVStoreData.shared.costVeryRarePetCost },
					{ "#currency#", String.Empty + SWGM.constants.charFuseGemVeryRare },
				});
		}
		else
		{
            (buttonSummonVeryRarePet.transform.parent.parent).gameObject.SetActive(false);
		}
		// Button Summon Epic Pet
		if (maxPetRarity > 3)
		{
			buttonSummonEpicPet.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedPlaceholderExchangedString("format_summon_fusiongem",
				new Hashtable()
				{
					{ "#cost#", String.Empty + SWVStoreData.shared.costEpicPetCost },
					{ "#currency#", String.Empty + SWGM.constants.charFuseGemEpic },
				});
		}
		else
		{
			(buttonSummonEpicPet.transform.parent.parent).gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Refreshes gem counts using the same rarity gating as Start, hiding counters for rarities the
	/// store does not offer.
	/// </summary>
	public override void UpdateCurrencies()
	{
        base.UpdateCurrencies();

		int maxPetRarity = SWVStoreData.shared.MaximumPetRarity;

		textHudRareGems.text = SWHelper.GetCurrencyFormat(SWUserData.shared.RareFusionGems, false);
		if (maxPetRarity > 2)
		{
            textHudVeryRareGems.text = SWHelper.GetCurrencyFormat(SWUserData.shared.VeryRareFusionGems, false);
		}
        else
		{
			goHudVeryRareGems.SetActive(false);
		}
		if (maxPetRarity > 3)
		{
            textHudEpicGems.text = SWHelper.GetCurrencyFormat(SWUserData.shared.EpicFusionGems, false);
		}
		else
		{
			goHudEpicGems.SetActive(false);
		}
	}
	
	void ButtonCallback_SelectFirstPet()
	{
		this.curSideIndex = 0;
		this.scSelectedPet = this.scFirstPet;
		this.selectedIsFirst = true;
		this.goContentFuse.SetActive(false);
		this.goContentSelect.SetActive(true);
		// If either slot already holds a pet, curRarity limits the list to that rarity, so both
		// pets always share one rarity.
		this.InitSelectPetWithRarity(this.curRarity);
	}
	
	void ButtonCallback_SelectSecondPet()
	{
		this.curSideIndex = 0;
		this.scSelectedPet = this.scSecondPet;
		this.selectedIsFirst = false;
		this.goContentFuse.SetActive(false);
		this.goContentSelect.SetActive(true);
		this.InitSelectPetWithRarity(this.curRarity);
	}
	
	void ButtonCallback_FusePets()
	{
		// Funds are checked inside GameSparks_purchaseFuseToken before anything is sent.
		this.GameSparks_purchaseFuseToken();
	}
	
	private void ButtonRarePetForGems()
	{
		// A local balance check avoids a server round trip when the player clearly cannot pay.
		if (SWUserData.shared.RareFusionGems < SWVStoreData.shared.costRarePetCost)
		{
			this.windowManager.ShowAlertWindow(AlertWindowType.insufficientFusionGems);
			return;
		}
		PurchaseSummonTokenWithVItem(SWGM.constants.scFusionTokenPetRarityR2);
	}
	
	private void ButtonVeryRarePetForGems()
	{
		if (SWUserData.shared.VeryRareFusionGems < SWVStoreData.shared.costVeryRarePetCost)
		{
			this.windowManager.ShowAlertWindow(AlertWindowType.insufficientFusionGems);
			return;
		}
		PurchaseSummonTokenWithVItem(SWGM.constants.scFusionTokenPetRarityR3);
	}
	
	private void ButtonEpicPetForGems()
	{
		if (SWUserData.shared.EpicFusionGems < SWVStoreData.shared.costEpicPetCost)
		{
			this.windowManager.ShowAlertWindow(AlertWindowType.insufficientFusionGems);
			return;
		}
		PurchaseSummonTokenWithVItem(SWGM.constants.scFusionTokenPetRarityR4);
	}
	
	/// <summary>
	/// Called from a pet card after the window is set as its parent. It stores the pet in the slot
	/// chosen by selectedIsFirst and takes curRarity from that pet.
	/// </summary>
	public void ButtonCallback_PetSelected(string scPet)
	{
		if(this.selectedIsFirst)
		{
			this.scFirstPet = scPet;
		}
		else
		{
			this.scSecondPet = scPet;
		}
		if(this.scFirstPet == null && this.scSecondPet == null)
		{
			this.curRarity = -1;
		}
		else
		{
			Hashtable petData = SWVStoreData.shared.GetPetData(scPet);
			// Example: picking a rarity 2 pet sets curRarity to 2, so the other slot only lists
			// rarity 2 pets and combining buys "TOKEN_FUSEPETR2".
			this.curRarity = SWHelper.SafeIntCast(petData["rarity"]);
		}
		this.goContentSelect.SetActive(false);
		this.goContentFuse.SetActive(true);
		this.UpdateContentFuse();
	}
	
	private void ButtonCallback_NextPage()
	{
		// Advances one page or wraps to the first. With 10 pets and 8 per page: page 0 checks 8 <
		// 10 and moves to page 1; page 1 checks 16 < 10, fails, and wraps to 0.
		if((this.curSideIndex+1) * this.maxItemsCount < this.htContent.Count)
		{
			this.curSideIndex++;
		}
		else
		{
			this.curSideIndex = 0;
		}
		this.InitSelectPetWithRarity(this.curRarity);
	}
	
	void ButtonCallback_PreviousPage()
	{
		if(this.curSideIndex > 0)
		{
			this.curSideIndex--;
		}
		else
		{
			// From page 0, jumps to the last page. Count / maxItemsCount is integer division
			// before the float cast. With 10 pets, 10/8 = 1, so page 1. With 16 pets, 16/8 = 2,
			// but the remainder is 0, so it steps back to page 1. With no pets it stays at 0.
			this.curSideIndex = Mathf.FloorToInt((float)(this.htContent.Count / this.maxItemsCount));
			if(this.htContent.Count % this.maxItemsCount == 0 && this.curSideIndex > 0)
			{
				this.curSideIndex--;
			}
		}
		this.InitSelectPetWithRarity(this.curRarity);
	}
	
	/// <summary>
	/// Leaves the panel without changing either slot.
	/// </summary>
	void ButtonCallback_Back()
	{
		this.goContentSelect.SetActive(false);
		this.goContentFuse.SetActive(true);
	}
	
	#endregion
	
	#region Content Fuse
	
	/// <summary>
	/// Redraws both slots and the combine button from scFirstPet and scSecondPet. Each filled slot
	/// shows its rarity background, stars, preview sprite and a "Change" label; an empty slot goes
	/// back to the default look and "Select".
	/// </summary>
	private void UpdateContentFuse()
	{
		if(this.scFirstPet != null)
		{
            CF_P1_rarityBackground.gameObject.SetActive(true);
            CF_P1_defaultBackground.gameObject.SetActive(false);
			Hashtable petData = SWVStoreData.shared.GetPetData(this.scFirstPet);
			this.CF_P1_name.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(petData["name"]));
			int rarity = SWHelper.SafeIntCast(petData["rarity"]);
            CF_P1_rarityBackground.color = Color.white;
            CF_P1_rarityBackground.SetSprite(SWGM.shared.GetPetBackgroundName(rarity));
			SWHelper.CreateRankingCentered(CF_P1_rarityStar, rarity, true);
			CF_P1_pet.gameObject.SetActive(true);
			CF_P1_pet.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, SWHelper.SafeStringCast(petData["prvname"]));
			CF_P1_button.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Change");
		}
		else
		{
            CF_P1_rarityBackground.gameObject.SetActive(false);
            CF_P1_defaultBackground.gameObject.SetActive(true);
			CF_P1_pet.gameObject.SetActive(false);
			SWHelper.CreateRankingCentered(CF_P1_rarityStar, 0, true);
			CF_P1_name.text = String.Empty;
			CF_P1_button.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Select");
		}
		
		if(this.scSecondPet != null)
		{
            CF_P2_rarityBackground.gameObject.SetActive(true);
            CF_P2_defaultBackground.gameObject.SetActive(false);
			Hashtable petData = SWVStoreData.shared.GetPetData(this.scSecondPet);
			this.CF_P2_name.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(petData["name"]));
			int rarity = SWHelper.SafeIntCast(petData["rarity"]);
            CF_P2_rarityBackground.color = Color.white;
            CF_P2_rarityBackground.SetSprite(SWGM.shared.GetPetBackgroundName(rarity));
			SWHelper.CreateRankingCentered(CF_P2_rarityStar, rarity, true);
			CF_P2_pet.gameObject.SetActive(true);
			CF_P2_pet.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, SWHelper.SafeStringCast(petData["prvname"]));
			CF_P2_button.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Change");
		}
		else
		{
            CF_P2_rarityBackground.gameObject.SetActive(false);
            CF_P2_defaultBackground.gameObject.SetActive(true);
			CF_P2_pet.gameObject.SetActive(false);
			SWHelper.CreateRankingCentered(CF_P2_rarityStar, 0, true);
            CF_P2_name.text = String.Empty;
			CF_P2_button.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Select");
		}

		// Combining is offered only with both slots filled. The cost is looked up from the same
		// token code that the purchase uses.
		if(this.scFirstPet != null && this.scSecondPet != null)
		{
			CF_RP_button.gameObject.SetActive(true);
			CF_RP_buttonPortrait.GetComponent<Collider>().enabled = true;
			CF_RP_button.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Combine!");
			string cost = SWHelper.GetPriceStringForVirtualItem("TOKEN_FUSEPETR" + this.curRarity);
			CF_RP_cost.text = cost;
			// Scale flashing effect
			Go.killAllTweensWithTarget(CF_RP_button.transform);
			CF_RP_button.transform.localScale = Vector3.one;
			GoTweenConfig tgCfg = new GoTweenConfig();
			tgCfg.setEaseType(GoEaseType.SineInOut);
			tgCfg.vector3Prop("localScale", new Vector3(1.1f, 1.1f, 1f));
			tgCfg.setIterations(-1, GoLoopType.PingPong);
			Go.to(CF_RP_button.transform, 0.25f, tgCfg);
		}
		else
		{
			CF_RP_button.gameObject.SetActive(false);
			CF_RP_buttonPortrait.GetComponent<Collider>().enabled = false;
			CF_RP_cost.text = String.Empty;
		}
		
		this.textSideCardDescription.text = SWHelper.GetLocalizedString("fusewindow_select_desc");
		this.textButtonBack.text = SWHelper.GetLocalizedString("Back");
	}

	/// <summary>
	/// Empties both slots and the rarity filter; called after every fuse attempt, whether it
	/// succeeded or failed.
	/// </summary>
	private void ClearPetSlots()
	{
		this.curRarity = -1;
		this.scFirstPet = null;
		this.scSecondPet = null;
		this.UpdateContentFuse();
	}
	
	#endregion
	
	#region Content Select
	
	/// <summary>
	/// Rebuilds the select panel for the current page. Old clones are destroyed, the template is
	/// briefly activated and cloned for each pet on the page, and the cards are refreshed.
	/// </summary>
	private void InitSelectPetWithRarity(int rarity)
	{
		DeleteCurrentItems();
		this.baseCardPet.gameObject.SetActive(true);
		this.htContent = this.GetPetsForRarity(rarity);
		this.textHint.text = this.selectedIsFirst ? SWHelper.GetLocalizedString("fusion_selectwindow_text_protect") : SWHelper.GetLocalizedString("fusion_selectwindow_text_risk");
		if(this.listVisiblePets == null)
		{
			this.listVisiblePets = new ArrayList();
		}
		else
		{
			this.listVisiblePets.Clear();
		}
		// Layout: each card sits 5 units right of the previous one. After every fourth card, the
		// position resets to the template's position 6 units lower, giving a second row.
		int maxRowCount = 4;
		Vector3 pcPos = baseCardPet.transform.localPosition;
		int beginIndex = 0;
		int visibleItemCount = this.maxItemsCount; // visible PetCards in one window
		int counterTemp = 0;
		// Page buttons appear only when the pets fill more than one page.
		if(this.htContent.Count > this.maxItemsCount)
		{
			this.goSideButtons.gameObject.SetActive(true);
		}
		else
		{
			this.goSideButtons.gameObject.SetActive(false);
		}
		// Sorted keys give a stable order; each key indexes back into htContent for the pet's
		// data.
		ArrayList listPets = WindowLiveStock.SortPetsByRarity(this.htContent);
		beginIndex = this.curSideIndex * visibleItemCount;

		// The loop covers one full page, and the Count check skips missing slots on the last page.
		// With 10 pets on page 1, i runs 8 to 15 but only 8 and 9 make cards.
		for(int i = beginIndex; i < (this.curSideIndex + 1) * visibleItemCount; i++)// we need to handle into within these borders,to prevent out of index errors
		{
			if(i < listPets.Count)
			{
				Hashtable petHashtable = (Hashtable)htContent[listPets[i]];
				PetCardController pc = (PetCardController)GameObject.Instantiate(this.baseCardPet);
				pc.gameObject.SetActive(true);
				pc.shortCode = (string)petHashtable["shortCode"];
				pc.transform.parent = this.baseCardPet.transform.parent;
				pc.transform.localPosition = pcPos;
				pc.transform.localScale = new Vector3(1f, 1f, 1f);
				pc.SetParentWindow(this);
				pcPos += new Vector3(5f, 0, 0);
				counterTemp++;
				if(counterTemp % maxRowCount == 0)
				{
					pcPos = baseCardPet.transform.localPosition - new Vector3(0f, 6f, 0f);
				}
                // add it so we have a complete overview about what is inside this window (out of number etc)
				this.listVisiblePets.Add(pc);
			}
		}
		this.UpdateAllVisiblePets();
		
		// Hiding the template again keeps it out of later GetComponentsInChildren searches.
		this.baseCardPet.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears all cloned cards under the template's parent. GetComponentsInChildren without
	/// includeInactive finds only active cards, and DestroyImmediate removes them before new clones
	/// are made in the same frame.
	/// </summary>
	private void DeleteCurrentItems()
	{
		PetCardController[] cards = baseCardPet.transform.parent.gameObject.GetComponentsInChildren<PetCardController>();
		foreach( PetCardController card in cards)
		{
			if(card != baseCardPet)
			{
				GameObject.DestroyImmediate(card.gameObject);
			}
		}
	}

	/// <summary>
	/// Refreshes every card on the page. Unowned pets show a black portrait with no counter and no
	/// select button; owned pets show a white portrait, their count and an unpressed select button.
	/// </summary>
	public void UpdateAllVisiblePets()
	{
		foreach(PetCardController pc in this.listVisiblePets)
		{
			Hashtable petdata = SWVStoreData.shared.GetPetData(pc.shortCode);
			// If the data has no name, the card keeps the text it had.
			string petName = (string)petdata["name"];
			if(petName != null)
			{
				pc.textName.text = petName;
			}
			bool petOwned = SWUserData.shared.HasPet(pc.shortCode);
			string petPreview = (string)petdata["prvname"];
			pc.spritePortrait.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, petPreview);
			if(!petOwned)
			{
				pc.spritePortrait.color = Color.black;
			}
			if(petOwned)
			{
				pc.goCounter.SetActive(true);
				pc.spritePortrait.color = Color.white;
				int petCount = SWUserData.shared.GetPetCount(pc.shortCode);
				pc.textCounter.text = SWHelper.GetMultiplicatorFormat(petCount);
			}
			else
			{
				pc.goCounter.SetActive(false);
			}
			int rarity = SWHelper.SafeIntCast(petdata["rarity"]);
			pc.SetRarity(rarity);
			// Always false, so every shown select button starts in the off state.
			bool popup = false;
			if(pc.spriteBackgroundPortrait != null)
			{
				pc.spriteBackgroundPortrait.SetSprite(SWGM.shared.GetPetBackgroundName(rarity));
			}
			if(petOwned)
			{
				pc.buttonSelect.gameObject.SetActive(true);
				pc.buttonSelect.IsOn = popup;
			}
			else
			{
				pc.buttonSelect.gameObject.SetActive(false);
			}
		}
	}
	
	#endregion
	
	#region GS Operator
	
	/// <summary>
	/// Builds the fuse token code from curRarity; the funds check may stop the purchase before any
	/// request is sent.
	/// </summary>
	private void GameSparks_purchaseFuseToken()
	{
		string scToken = "TOKEN_FUSEPETR" + this.curRarity;
		if(!WindowManager.CheckIfFundsAreSufficientForPurchaseOfVirtualGood(scToken, true))
		{
			return;
		}
		this.PurchaseFuseToken(scToken);
	}
	
	/// <summary>
	/// First step of the fuse chain. It buys one token, applies the returned account data, then
	/// logs the fuse event. On an error response the chain stops at HandleErrorWindow.
	/// </summary>
	private void PurchaseFuseToken(string scTokenId)
	{
		GameSparksController gsc = GameSparksController.current;
		gsc.StartTimer(new Hashtable() { { "@class", ".BuyVirtualGoodsRequest" }});

		// The progress indicator is hidden only at the end of the chain, in
		// RequestAccountDetailsAfterFusingPets.
		windowManager.ShowProgressIndicator();
		
		gsc.PurchaseItemWithCurrencyAsync(scTokenId, 1, (IDictionary<string, System.Object> obj) =>
	   	{
	   		gsc.StopTimer();
		
            Hashtable responseHashtable = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(responseHashtable);
            if(!this.windowManager.HandleErrorWindow(responseHashtable))
                return;
			
            SWUserData.shared.UpdateAccountData(responseHashtable);
			GameSparks_LogFuseEvent();
	   	});
	}

	private void GameSparks_LogFuseEvent()
	{
		this.LogFuseEvent();
	}
	
	/// <summary>
	/// Second step: sends both slot pet codes in an "EVT_FUSEPETS" event. The response is stored in
	/// htFuseResponse for the final step.
	/// </summary>
	private void LogFuseEvent()
	{
		Hashtable data = new Hashtable();
		data.Add("pet1", this.scFirstPet);
		data.Add("pet2", this.scSecondPet);
		
		Hashtable requestHashtable = new Hashtable();
		requestHashtable.Add("data", data);

		GameSparksController gsc = GameSparksController.current;
		// StartEventTimer starts the event's timer, and the callback stops it with gsc.StopTimer.
		gsc.StartEventTimer("EVT_FUSEPETS");

		windowManager.ShowProgressIndicator();
		
		gsc.SendAsyncEventRequest("EVT_FUSEPETS", requestHashtable, (IDictionary<string, System.Object > obj) =>
   		{
   			gsc.StopTimer();
			htFuseResponse = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(htFuseResponse);

			// clear fuse data independent of outcome
			this.ClearPetSlots();

			if(!this.windowManager.HandleErrorWindow(htFuseResponse))
                return;
			GameSparks_RequestAccountDetailsAfterFusingPets();
   		}, false);
	}
	
	private void GameSparks_RequestAccountDetailsAfterFusingPets()
	{
		this.RequestAccountDetailsAfterFusingPets();
	}
	
	/// <summary>
	/// Final step: reloads account details, raises currency and pet-view refresh events, then reads
	/// the stored fuse response. A "pet" entry opens a summon window for that pet. Otherwise a
	/// failure message reports compensation from the first of FGRARE, FGVERYRARE or FGEPIC that is
	/// present.
	/// </summary>
	private void RequestAccountDetailsAfterFusingPets()
	{
		GameSparksController gsc = GameSparksController.current;
		gsc.StartTimer(".AccountDetailsRequest");
	
		new GameSparks.Api.Requests.AccountDetailsRequest().Send((response) =>
		{
			gsc.StopTimer();
			Hashtable responseData = GameSparksController.DictionaryToHashtable(response.JSONData);
			gsc.HandleCommonResponse(responseData);
            if(!this.windowManager.HandleErrorWindow(responseData, base.gameObject, "RequestAccountDetailsAfterFusingPets"))
                return;
            this.windowManager.HideProgressIndicator();
			SWUserData.shared.SetAccountDetails(responseData);
            SWGM.shared.RaiseEvent_UpdateCurrencies();
            SWGM.shared.RaiseEvent_UpdatePetViews();

			//check if the pet is in the data,if not generate different message
			Hashtable data = (Hashtable)this.htFuseResponse["scriptData"];
			if(data.Contains("pet"))
			{
				string scSummon = (string)data["pet"];
				// create summon window
				WindowSummon windowSummon = this.windowManager.CreateSummonWindow();
				windowSummon.Init(scSummon);
				this.windowManager.InsertWindowAsChild(windowSummon, WindowPosition.UseWindowLocalPosition);
			}
			else
			{
				// The key doubles as fallback text; the #val# and #typefusegem# placeholders stay
				// unreplaced if no gem key is present.
				string text = Lang.GetText(SWGM.constants.LocDefault, "fusion failed but you got #val# #typefusegem#", "fusion failed but you got #val# #typefusegem#");
				if(data.Contains("FGRARE")) 
				{
					text = text.Replace("#val#", String.Empty + SWHelper.SafeIntCast(data["FGRARE"]));
					text = text.Replace("#typefusegem#", SWGM.constants.charFuseGemRare);
				}
				else if(data.Contains("FGVERYRARE"))
				{
					text = text.Replace("#val#", String.Empty + SWHelper.SafeIntCast(data["FGVERYRARE"]));
					text = text.Replace("#typefusegem#", SWGM.constants.charFuseGemVeryRare);
				}
				else if(data.Contains("FGEPIC"))
				{
					text = text.Replace("#val#", String.Empty + SWHelper.SafeIntCast(data["FGEPIC"]));
					text = text.Replace("#typefusegem#", SWGM.constants.charFuseGemEpic);
				}
				
				// message
				WindowConfirm wc = this.windowManager.CreateConfirmWindow();
				wc.SetSoundToPlayOnPoppedIn("Fail");
				wc.textHeadline.text = Lang.GetText(SWGM.constants.LocDefault, "fusion failed", "fusion failed");
				wc.SetButtonNames("Ok", null);
				wc.SetDescriptionAnchor("middleCenter");
				// Shrinks the description text to fit the longer failure message.
				wc.textDescription.scale = new Vector3(0.15f, 0.15f, 1f);
				wc.textDescription.text = text;
				this.windowManager.InsertWindowAsChild(wc, WindowPosition.UseWindowLocalPosition);
			}
		});
	}
	
	/// <summary>
	/// Summon chain: buys one token with fusion gems, trades it for a random pet, refreshes the
	/// account and shows the pet. The gem type follows the token: R3 uses very rare gems, R4 epic
	/// gems, anything else rare gems.
	/// </summary>
	private void PurchaseSummonTokenWithVItem(string shortCode)
	{
		string currency = SWGM.constants.scFusionGemRare;
		if(shortCode.Equals(SWGM.constants.scFusionTokenPetRarityR3))
		{
			currency = SWGM.constants.scFusionGemVeryRare;
		}
		else if(shortCode.Equals(SWGM.constants.scFusionTokenPetRarityR4))
		{
			currency = SWGM.constants.scFusionGemEpic;
		}

		this.windowManager.ShowProgressIndicator();
		GameSparksController gsc = GameSparksController.current;
		gsc.StartEventTimer("EVT_PVITEMWVI");
		
		gsc.PurchaseItemWithItemAsync(shortCode, 1, currency, (IDictionary<string, System.Object> obj) => 
		{
			gsc.StopTimer();
			
			Hashtable responseHashtable = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(responseHashtable);
			
			if(!this.windowManager.HandleErrorWindow(responseHashtable))
				return;
			
			// The server returns the purchased token in scriptData["scPurchase"]; a missing
			// scriptData shows an undefined-error alert instead.
			Hashtable scriptData = (Hashtable)responseHashtable["scriptData"];
			if(scriptData!=null) {
				// check if Purchase is true
				string scPurchase = (string)scriptData["scPurchase"];
				if(scPurchase!=null) {
					// get Random Pet For Token will fire an event to complete
    				GameSparks_getRandomPetForToken(scPurchase);
    			}
			}
			else
			{
				this.windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
			}
   		});
	}
	
	/// <summary>
	/// Trades a purchased token for a random pet through "EVT_PETFORTOKEN". The response is stored
	/// so the account-details callback can read which pet was granted.
	/// </summary>
	private void GameSparks_getRandomPetForToken(string token)
	{
		Hashtable requestHashtable = new Hashtable();
		requestHashtable.Add("token", token);

		GameSparksController gsc = GameSparksController.current;
		gsc.StartEventTimer("EVT_PETFORTOKEN");

		gsc.SendAsyncEventRequest("EVT_PETFORTOKEN", requestHashtable, (IDictionary<string, System.Object > obj) =>
   		{
			gsc.StopTimer();
			htPetForTokenResponse = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(htPetForTokenResponse);

			if(!this.windowManager.HandleErrorWindow(htPetForTokenResponse, base.gameObject, "GameSparks_getRandomPetForToken", token))
				return;
			
			GameSparks_getAccountDetailsOnPetForToken();
   		}, false);
	}
	
	/// <summary>
	/// Reloads account details after the pet grant, hides the progress indicator, raises the
	/// currency refresh event, then opens a summon window for scriptData["pet"] from the stored
	/// response.
	/// </summary>
	private void GameSparks_getAccountDetailsOnPetForToken()
	{
		GameSparksController gsc = GameSparksController.current;
		gsc.StartTimer(".AccountDetailsRequest");
	
		new GameSparks.Api.Requests.AccountDetailsRequest().Send((response) =>
		{
			gsc.StopTimer();
			Hashtable responseData = GameSparksController.DictionaryToHashtable(response.JSONData);
			gsc.HandleCommonResponse(responseData);
	
			if(!this.windowManager.HandleErrorWindow(responseData, base.gameObject, "GameSparks_getAccountDetailsOnPetForToken"))
				return;
			
			this.windowManager.HideProgressIndicator();
			SWUserData.shared.SetAccountDetails(responseData);
			SWGM.shared.RaiseEvent_UpdateCurrencies();

			// shortCode pet
			Hashtable scriptData = (Hashtable)this.htPetForTokenResponse["scriptData"];
			if(scriptData!=null) {
				string scSummon = (string)scriptData["pet"];
				// create summon window
				WindowSummon windowSummon = this.windowManager.CreateSummonWindow();
				windowSummon.Init(scSummon);
				this.windowManager.InsertWindowAsChild(windowSummon, WindowPosition.UseWindowLocalPosition);
			}
		});
	}
	
	#endregion
	
	/// <summary>
	/// Lists owned pets that can be picked for a slot. A pet's count drops by one for each other
	/// slot holding it. Pets with rarity 0 or at the store maximum are excluded, and when rarity is
	/// positive, pets of other rarities are too.
	/// </summary>
	private Hashtable GetPetsForRarity(int rarity)
	{
		Hashtable petHt = SWVStoreData.shared.GetPetDataList();
		Hashtable availablePetHt = new Hashtable();
		int maxRarity = SWVStoreData.shared.MaximumPetRarity;
		foreach(string petKey in petHt.Keys)
		{
			if(SWUserData.shared.HasPet(petKey))
			{
				int petMultiplicator = SWUserData.shared.GetPetCount(petKey);
				// Example: owning one of a pet already in the first slot while editing the second
				// gives 1 - 1 = 0, so it is not listed. Owning two gives 1, so it is.
				if(this.scFirstPet!=null && this.scFirstPet.Equals(petKey) && this.scSelectedPet != this.scFirstPet)
					petMultiplicator--;
				if(this.scSecondPet!=null && this.scSecondPet.Equals(petKey) && this.scSelectedPet != this.scSecondPet)
					petMultiplicator--;
				bool petIsSummonable = true;
				Hashtable petData = SWVStoreData.shared.GetPetData(petKey);
				int thisRarity = SWHelper.SafeIntCast(petData["rarity"]);
				// A rarity of -1 passes the last test, so with no pet chosen every fusable rarity
				// from 1 up to one below the maximum is listed.
				if(thisRarity==0 || thisRarity>=maxRarity || (rarity>0 && thisRarity != rarity))
				{
					petIsSummonable = false;
				}
				if(petIsSummonable && petMultiplicator>0)
				{
					availablePetHt.Add(petKey, petHt[ petKey ]);
				}
			}
		}
		return availablePetHt;
	}
    
    /// <summary>
    /// Stops the endless pulse tween on the combine button so it does not outlive the window.
    /// </summary>
    public override void OnDestroy()
    {
        if(CF_RP_button != null && CF_RP_button.transform != null)
        {
            Go.killAllTweensWithTarget(CF_RP_button.transform);
        }

        base.OnDestroy();
    }
}
