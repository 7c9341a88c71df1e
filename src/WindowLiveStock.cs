/*
 * Drives a paged window listing mounts, characters or pets from the store catalog, building one
 * card per item and marking which ones the player has selected. Init is the hub: it destroys the
 * previous cards, loads the catalog for the chosen tab, filters and sorts the keys, then clones
 * template cards for the current page only. Tab, page and pet-update callbacks change
 * liveStockType or curSideIndex and call Init again. The GameSparks_ methods send selection,
 * purchase and relay requests to the server; their callbacks update SWUserData, raise view-update
 * events and refresh the affected cards. Sorting lives in two nested comparers, shared with static
 * helpers other code can call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;

public class WindowLiveStock : WindowPurchase
{
	/// <summary>
	/// Orders store keys with the highest price first. The currency2 cost decides whenever either
	/// item has one above zero; otherwise the currency1 cost decides. For example, X costing 0/5 in
	/// currency2 and Y costing 0 in currency2 gives -1, so X comes first. Whether both keys are
	/// read as mounts or as characters depends only on the prefix of x.
	/// </summary>
	private class PriceCompare : IComparer
	{
		public int Compare(object x, object y)
		{
			Hashtable dataX = null;
			Hashtable dataY = null;
			if (((string)x).StartsWith("MOUNT"))
			{
				dataX = SWVStoreData.shared.GetMountData((string)x);
				dataY = SWVStoreData.shared.GetMountData((string)y);
			}
			else
			{
				dataX = SWVStoreData.shared.GetCharacterData((string)x);
				dataY = SWVStoreData.shared.GetCharacterData((string)y);
			}
			int currency1CostX = SWHelper.SafeIntCast(dataX["currency1Cost"]);
			int currency1CostY = SWHelper.SafeIntCast(dataY["currency1Cost"]);
			int currency2CostX = SWHelper.SafeIntCast(dataX["currency2Cost"]);
			int currency2CostY = SWHelper.SafeIntCast(dataY["currency2Cost"]);
			if (currency2CostX > 0 || currency2CostY > 0)
			{
				return (currency2CostX > currency2CostY) ? (-1) : ((currency2CostX == currency2CostY) ? 0 : 1);
			}
			return (currency1CostX > currency1CostY) ? (-1) : ((currency1CostX == currency1CostY) ? 0 : 1);
		}
	}

	/// <summary>
	/// Orders pet keys by the "rarity" entry, highest first; a pet with no "rarity" entry counts as
	/// rarity 0.
	/// </summary>
	private class PetRarityCompare : IComparer
	{
		public int Compare(object x, object y)
		{
			int rarityX = (!SWVStoreData.shared.GetPetData((string)x).Contains("rarity")) ? 0 : SWHelper.SafeIntCast((ValueType)SWVStoreData.shared.GetPetData((string)x)["rarity"]);
			int rarityY = (!SWVStoreData.shared.GetPetData((string)y).Contains("rarity")) ? 0 : SWHelper.SafeIntCast((ValueType)SWVStoreData.shared.GetPetData((string)y)["rarity"]);
			return (rarityX > rarityY) ? (-1) : ((rarityX == rarityY) ? 0 : 1);
		}
	}

	public LiveStockCardController baseCard;

	public PetCardController baseCardPet;

	public GameObject goPreviousAndNextButtons;

	public Transform trPreviousButton;

	public Transform trNextButton;

	public GameObject frameSelection;

	public GameObject frameSelectionRunningPet;

	public GameObject frameSelectionFlyingPet;

	public GameObject goCharacterAndMountSideCard;

	public GameObject goPetSideCard;

	public tk2dTextMesh textButtonFusion;

	public SWUISelectableItem Tab1;

	public SWUISelectableItem Tab2;

	public SWUISelectableItem Tab3;

	public tk2dSprite spriteArrow;

	public GameObject goPicCharacters;

	public GameObject goPicMounts;

	public tk2dTextMesh textButtonShop;

	public GameObject goButtonSummon;

	/// <summary>
	/// Tab currently shown; Init writes it and the tab callbacks and OnPetViewUpdate read it.
	/// </summary>
	private CardType liveStockType;

	/// <summary>
	/// Raw catalog table for the current tab, keyed by short code; the shown cards are built from a
	/// filtered and sorted list of its keys.
	/// </summary>
	private Hashtable htContent;

	/// <summary>
	/// Number of keys left after hidden, unowned items are filtered out; paging in OnButtonNext and
	/// OnButtonPrevious is computed from this, not from htContent.Count.
	/// </summary>
	private int totalItems;

	/// <summary>
	/// Zero-based page index. Page p shows list positions p*maxItemsCount up to
	/// (p+1)*maxItemsCount-1.
	/// </summary>
	private int curSideIndex;

	private GameSparksController gsc;

	/// <summary>
	/// Items per page: Init sets 8 for pets (a 2x4 grid) and 3 for mounts and characters.
	/// </summary>
	private int maxItemsCount = 3;

	/// <summary>
	/// Pet cards built for the current page, reused across rebuilds and cleared at the start of
	/// each pet-tab Init, so UpdateAllVisiblePets touches only cards on screen.
	/// </summary>
	private ArrayList listVisiblePets;

	/// <summary>
	/// The pet-view subscription is added here and removed in OnDisable, so pet changes rebuild the
	/// list only while the window is enabled.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();
		SWGM.On_UpdatePetViews += OnPetViewUpdate;
	}

	public override void OnDisable()
	{
		base.OnDisable();
		SWGM.On_UpdatePetViews -= OnPetViewUpdate;
	}

	/// <summary>
	/// The arrow stays hidden until the pop-in animation ends; until then Init leaves its position
	/// alone and OnPopInFinished places it.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		gsc = GameSparksController.current;
		spriteArrow.gameObject.SetActive(false);
	}

	public override void Start()
	{
		base.Start();
		Tab1.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Mounts");
		Tab2.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Characters");
		Tab3.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Pets");
		textButtonShop.text = SWHelper.GetLocalizedString("Shop");
		textButtonFusion.text = SWHelper.GetLocalizedString("Combine Pets");
	}

	public override void OnPopInFinished()
	{
		TutorialManager.HandleTutorial("windowOpenedLiveStock");
		base.OnPopInFinished();
		spriteArrow.gameObject.SetActive(true);
		SetArrow(liveStockType);
	}

	public override void OnPopOutFinished()
	{
		TutorialManager.HandleTutorial("windowClosedLiveStock");
		base.OnPopOutFinished();
	}

	public override void ButtonOkPressed()
	{
		TutorialManager.InterfaceButtonPressed("Window:LiveStock:Close");
		base.ButtonOkPressed();
	}

	/// <summary>
	/// Rebuilds the current tab at the current page; used after page changes and pet updates.
	/// </summary>
	private void Init()
	{
		Init(liveStockType);
	}

	/// <summary>
	/// Builds the cards for one tab and one page. forceTabSet selects the matching tab button when
	/// a caller opens the window straight to a type. Old cards are removed before liveStockType and
	/// htContent change. The previous/next buttons show only when the raw catalog has more entries
	/// than fit on one page.
	/// </summary>
	public void Init(CardType cardType, bool forceTabSet = false)
	{
		if (cardType == CardType.Character)
		{
			TutorialManager.HandleTutorial("windowLiveStockTabCharacter");
		}
		else if (cardType == CardType.Mount)
		{
			TutorialManager.HandleTutorial("windowLiveStockTabMount");
		}
		else
		{
			TutorialManager.HandleTutorial("windowLiveStockTabPets");
		}
		goPicCharacters.SetActive(cardType == CardType.Character);
		goPicMounts.SetActive(cardType == CardType.Mount);
		if (forceTabSet)
		{
			if (cardType == CardType.Character)
			{
				Tab2.isSelected = true;
			}
			else if (cardType == CardType.Mount)
			{
				Tab1.isSelected = true;
			}
			else if (cardType == CardType.Pet)
			{
				Tab3.isSelected = true;
			}
		}
		if (spriteArrow.gameObject.activeSelf)
		{
			SetArrow(cardType);
		}
		// Runs before any new card is cloned, so old cards never mix with the new page.
		DeleteCurrentItems();
		liveStockType = cardType;
		htContent = ((cardType == CardType.Mount) ? SWVStoreData.shared.GetMountDataList() : ((cardType == CardType.Character) ? SWVStoreData.shared.GetCharacterDataList() : SWVStoreData.shared.GetPetDataList()));
		textHeadline.text = SWHelper.GetLocalizedString((cardType == CardType.Mount) ? "My Mounts" : ((cardType == CardType.Character) ? "My Characters" : "My Pets"));
		// The pet branch uses the same page size through petsPerPage (4 columns times 2 rows), so
		// paging stays consistent for every tab.
		maxItemsCount = ((cardType == CardType.Pet) ? 8 : 3);
		if (htContent.Count <= maxItemsCount)
		{
			goPreviousAndNextButtons.SetActive(false);
		}
		else
		{
			goPreviousAndNextButtons.SetActive(true);
		}
		if (cardType == CardType.Mount || cardType == CardType.Character)
		{
			// Hidden items the player does not own are dropped, and the rest are sorted by price,
			// before the page slice is taken.
			ArrayList preparedMountOrCharacterList = GetPreparedMountOrCharacterList(htContent);
			totalItems = preparedMountOrCharacterList.Count;
			goCharacterAndMountSideCard.SetActive(true);
			goPetSideCard.SetActive(false);
			string currentShortCode = ((cardType == CardType.Character) ? SWUserData.shared.GetCurrentCharacterShortCode() : SWUserData.shared.GetCurrentMountShortCode());
			bool isSelectionVisible = false;
			// Cards start at the template's x and step 6.6 units to the right, so a 3-card page
			// sits at x, x+6.6 and x+13.2.
			float cardPositionX = baseCard.transform.localPosition.x;
			float cardSpacing = 6.6f;
			// Walks one page of the sorted list; with curSideIndex 1 and 3 per page it visits
			// positions 3, 4 and 5. Positions past totalItems are skipped, so the last page may
			// hold fewer cards.
			for (int i = curSideIndex * maxItemsCount; i < (curSideIndex + 1) * maxItemsCount; i++)
			{
				if (i >= totalItems)
				{
					continue;
				}
				string itemShortCode = (string)preparedMountOrCharacterList[i];
				Hashtable itemData = (Hashtable)htContent[itemShortCode];
				LiveStockCardController liveStockCardController = (LiveStockCardController)UnityEngine.Object.Instantiate(baseCard);
				liveStockCardController.gameObject.SetActive(true);
				liveStockCardController.gameObject.transform.parent = baseCard.transform.parent;
				// z of -0.1 keeps the clone in front of the template's plane.
				liveStockCardController.gameObject.transform.localPosition = new Vector3(cardPositionX, baseCard.transform.localPosition.y, -0.1f);
				liveStockCardController.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				liveStockCardController.SetType(cardType);
				liveStockCardController.shortCode = itemShortCode;
				liveStockCardController.SetParentWindow(this);
				liveStockCardController.htItemData = itemData;
				string itemName = (string)itemData["name"];
				if (itemName != null)
				{
					liveStockCardController.textName.text = itemName;
					SWHelper.AdjustHorizontalTextSize(liveStockCardController.textName, 4.2f, false);
				}
				// The selection frame is moved over the card whose short code matches the player's
				// current character or mount.
				if (currentShortCode != null && currentShortCode.Equals(itemShortCode))
				{
					isSelectionVisible = true;
					frameSelection.transform.localPosition = new Vector3(liveStockCardController.transform.localPosition.x, frameSelection.transform.localPosition.y, frameSelection.transform.localPosition.z);
				}
				// Each advantage entry gets a clone of the card's advantage template, stacked 0.5
				// units lower than the one before; the template itself is hidden afterwards.
				Hashtable advantages = (Hashtable)itemData["advantages"];
				Vector3 advantagePosition = liveStockCardController.baseAdvantage.transform.localPosition;
				if (advantages != null)
				{
					foreach (string advantageKey in advantages.Keys)
					{
						AdvantageDisplayController advantageDisplayController = (AdvantageDisplayController)UnityEngine.Object.Instantiate(liveStockCardController.baseAdvantage);
						advantageDisplayController.transform.parent = liveStockCardController.baseAdvantage.transform.parent;
						advantageDisplayController.transform.localScale = Vector3.one;
						advantageDisplayController.transform.localPosition = advantagePosition;
						advantageDisplayController.SetContent(advantageKey, advantages[advantageKey]);
						advantagePosition += new Vector3(0f, -0.5f, 0f);
					}
				}
				liveStockCardController.baseAdvantage.gameObject.SetActive(false);
				liveStockCardController.UpdateCard();
				// Runs on every placed card, so after the loop the frame is visible only if the
				// current item was on this page.
				frameSelection.gameObject.SetActive(isSelectionVisible);
				cardPositionX += cardSpacing;
			}
			// The pet selection frames belong to the pet tab and are hidden here.
			frameSelectionFlyingPet.SetActive(false);
			frameSelectionRunningPet.SetActive(false);
		}
		else
		{
			goPicCharacters.SetActive(false);
			goPicMounts.SetActive(false);
			// The list is created once and cleared on later builds, so it holds only this page's
			// pet cards.
			if (listVisiblePets == null)
			{
				listVisiblePets = new ArrayList();
			}
			else
			{
				listVisiblePets.Clear();
			}
			int rowCount = 2;
			int columnCount = 4;
			Vector3 petPosition = baseCardPet.transform.localPosition;
			int petIndex = 0;
			int petsPerPage = columnCount * rowCount;
			goCharacterAndMountSideCard.SetActive(false);
			goPetSideCard.SetActive(true);
			int placedPets = 0;
			ArrayList preparedPetsList = GetPreparedPetsList(htContent);
			totalItems = preparedPetsList.Count;
			// Pets fill a 4-wide grid, 5 units apart in x. After every fourth placed card the
			// position resets to the template's x and 6 units lower, which starts the second row.
			for (petIndex = curSideIndex * petsPerPage; petIndex < (curSideIndex + 1) * petsPerPage; petIndex++)
			{
				if (petIndex >= totalItems)
				{
					continue;
				}
				// Cards are built from htContent, but a card's short code comes from the pet
				// data's own "shortCode" entry.
				Hashtable petData = (Hashtable)htContent[preparedPetsList[petIndex]];
				PetCardController petCardController = (PetCardController)UnityEngine.Object.Instantiate(baseCardPet);
				petCardController.gameObject.SetActive(true);
				petCardController.shortCode = (string)petData["shortCode"];
				petCardController.transform.parent = baseCardPet.transform.parent;
				petCardController.transform.localPosition = petPosition;
				petCardController.transform.localScale = new Vector3(1f, 1f, 1f);
				petCardController.SetParentWindow(this);
				petPosition += new Vector3(5f, 0f, 0f);
				placedPets++;
				if (placedPets % columnCount == 0)
				{
					petPosition = baseCardPet.transform.localPosition - new Vector3(0f, 6f, 0f);
				}
				listVisiblePets.Add(petCardController);
			}
			frameSelection.SetActive(false);
			// Names, portraits, counters and selection frames are filled in after placement, the
			// same way a pet update refreshes them.
			UpdateAllVisiblePets();
		}
		// Both templates stay inactive; only their clones are shown.
		baseCardPet.gameObject.SetActive(false);
		baseCard.gameObject.SetActive(false);
	}

	/// <summary>
	/// Removes every cloned card below the templates' parents while keeping the templates.
	/// DestroyImmediate removes them at once rather than at the end of the frame, so
	/// GetComponentsInChildren lookups later in the same frame, such as GetLiveStockCard, find only
	/// the new cards.
	/// </summary>
	private void DeleteCurrentItems()
	{
		LiveStockCardController[] componentsInChildren = baseCard.transform.parent.gameObject.GetComponentsInChildren<LiveStockCardController>();
		LiveStockCardController[] liveStockCards = componentsInChildren;
		foreach (LiveStockCardController liveStockCardController in liveStockCards)
		{
			if (liveStockCardController != baseCard)
			{
				UnityEngine.Object.DestroyImmediate(liveStockCardController.gameObject);
			}
		}
		PetCardController[] petComponentsInChildren = baseCardPet.transform.parent.gameObject.GetComponentsInChildren<PetCardController>();
		PetCardController[] petCards = petComponentsInChildren;
		foreach (PetCardController petCardController in petCards)
		{
			if (petCardController != baseCardPet)
			{
				UnityEngine.Object.DestroyImmediate(petCardController.gameObject);
			}
		}
	}

	/// <summary>
	/// Refreshes every pet card on the page from store and user data. Pets the player does not own
	/// get a black portrait, no counter and no select button. Owned pets show their count and a
	/// toggle that is on when the pet is the current running or flying pet. Both selection frames
	/// are hidden first and shown again only over a matching card.
	/// </summary>
	public void UpdateAllVisiblePets()
	{
		string currentRunningPetShortCode = SWUserData.shared.GetCurrentRunningPetShortCode();
		string currentFlyingPetShortCode = SWUserData.shared.GetCurrentFlyingPetShortCode();
		frameSelectionRunningPet.SetActive(false);
		frameSelectionFlyingPet.SetActive(false);
		foreach (PetCardController petCard in listVisiblePets)
		{
			Hashtable petData = SWVStoreData.shared.GetPetData(petCard.shortCode);
			string petName = (string)petData["name"];
			if (petName != null)
			{
				petCard.textName.text = petName;
			}
			bool ownsPet = SWUserData.shared.HasPet(petCard.shortCode);
			string previewName = (string)petData["prvname"];
			petCard.spritePortrait.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, previewName);
			if (!ownsPet)
			{
				petCard.spritePortrait.color = Color.black;
			}
			if (ownsPet)
			{
				petCard.goCounter.SetActive(true);
				petCard.spritePortrait.color = Color.white;
				int petCount = SWUserData.shared.GetPetCount(petCard.shortCode);
				petCard.textCounter.text = SWHelper.GetMultiplicatorFormat(petCount);
			}
			else
			{
				petCard.goCounter.SetActive(false);
			}
			int rarity = SWHelper.SafeIntCast(petData["rarity"]);
			petCard.SetRarity(rarity);
			bool isSelected = false;
			// A pet can match the running slot, the flying slot or both; each match moves its own
			// frame onto the card.
			if (currentRunningPetShortCode != null && currentRunningPetShortCode.Equals(petCard.shortCode))
			{
				frameSelectionRunningPet.gameObject.SetActive(true);
				isSelected = true;
				frameSelectionRunningPet.transform.localPosition = new Vector3(petCard.transform.localPosition.x, petCard.transform.localPosition.y, frameSelectionRunningPet.transform.localPosition.z);
			}
			if (currentFlyingPetShortCode != null && currentFlyingPetShortCode.Equals(petCard.shortCode))
			{
				frameSelectionFlyingPet.gameObject.SetActive(true);
				isSelected = true;
				frameSelectionFlyingPet.transform.localPosition = new Vector3(petCard.transform.localPosition.x, petCard.transform.localPosition.y, frameSelectionFlyingPet.transform.localPosition.z);
			}
			if (petCard.spriteBackgroundPortrait != null)
			{
				petCard.spriteBackgroundPortrait.SetSprite(SWGM.shared.GetPetBackgroundName(rarity));
			}
			if (ownsPet)
			{
				petCard.buttonSelect.gameObject.SetActive(true);
				petCard.buttonSelect.IsOn = isSelected;
			}
			else
			{
				petCard.buttonSelect.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Filters and sorts the keys of a mount or character table. Keys starting with "CHAR" are read
	/// as characters and all others as mounts. An item is dropped only when it is marked "hidden"
	/// and the player holds none of it, so owned hidden items stay listed.
	/// </summary>
	public static ArrayList GetPreparedMountOrCharacterList(Hashtable htData)
	{
		ArrayList preparedList = new ArrayList();
		foreach (string key in htData.Keys)
		{
			Hashtable itemData = ((!key.StartsWith("CHAR")) ? SWVStoreData.shared.GetMountData(key) : SWVStoreData.shared.GetCharacterData(key));
			if (itemData != null && itemData.ContainsKey("hidden") && (bool)itemData["hidden"] && SWUserData.shared.GetVirtualItemCount(key) <= 0)
			{
				continue;
			}
			preparedList.Add(key);
		}
		preparedList.Sort(new PriceCompare());
		return preparedList;
	}

	/// <summary>
	/// Sorts all keys by price with no hidden-item filtering.
	/// </summary>
	public static ArrayList SortListByPrice(Hashtable data)
	{
		ArrayList sortedKeys = new ArrayList(data.Keys);
		sortedKeys.Sort(new PriceCompare());
		return sortedKeys;
	}

	/// <summary>
	/// The pet version of the filter: hidden pets the player owns none of are dropped, and the rest
	/// are sorted by rarity, highest first.
	/// </summary>
	public static ArrayList GetPreparedPetsList(Hashtable petsData)
	{
		ArrayList preparedList = new ArrayList();
		foreach (string key in petsData.Keys)
		{
			Hashtable petData = SWVStoreData.shared.GetPetData(key);
			if (petData != null && petData.ContainsKey("hidden") && (bool)petData["hidden"] && SWUserData.shared.GetVirtualItemCount(key) <= 0)
			{
				continue;
			}
			preparedList.Add(key);
		}
		preparedList.Sort(new PetRarityCompare());
		return preparedList;
	}

	/// <summary>
	/// Sorts all pet keys by rarity with no hidden-item filtering.
	/// </summary>
	public static ArrayList SortPetsByRarity(Hashtable petsData)
	{
		ArrayList sortedKeys = new ArrayList(petsData.Keys);
		sortedKeys.Sort(new PetRarityCompare());
		return sortedKeys;
	}

	/// <summary>
	/// Asks the server to make shortCode the current mount; the string "null" clears it. The
	/// progress indicator stays up until the reply. On success the local mount, the advantage data
	/// and the mount views are updated before cards are changed. Then the previous card's toggle is
	/// turned off and the frame moves to the new card, or is hidden if that card is not on this
	/// page.
	/// </summary>
	public void GameSparks_SetCurrentMount(string shortCode)
	{
		if (gsc == null)
		{
			Debug.LogError("GSC == null!");
			return;
		}
		windowManager.ShowProgressIndicator();
		Hashtable eventData = new Hashtable();
		eventData.Add("EVT_SCURMOUNT", shortCode);
		gsc.StartEventTimer("EVT_SCURMOUNT");
		gsc.SendAsyncEventRequest("EVT_SCURMOUNT", eventData, delegate(IDictionary<string, object> obj)
		{
			gsc.StopTimer();
			Hashtable response = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(response);
			if (response.Contains("error"))
			{
				windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
			}
			else
			{
				windowManager.HideProgressIndicator();
				// Read before SetCurrentMountShortCode overwrites it, so the previously selected
				// card can still be found and unchecked.
				string currentMountShortCode = SWUserData.shared.GetCurrentMountShortCode();
				SWUserData.shared.SetCurrentMountShortCode(shortCode);
				SWUserData.shared.ResetAdvantageData();
				SWGM.shared.RaiseEvent_UpdateMountViews();
				if (currentMountShortCode != null)
				{
					LiveStockCardController previousCard = GetLiveStockCard(currentMountShortCode);
					if (previousCard != null)
					{
						previousCard.buttonToggleSelect.IsOn = false;
					}
				}
				if (shortCode.Equals("null"))
				{
					frameSelection.gameObject.SetActive(false);
				}
				else
				{
					LiveStockCardController selectedCard = GetLiveStockCard(shortCode);
					if (selectedCard != null)
					{
						selectedCard.buttonToggleSelect.IsOn = true;
						frameSelection.SetActive(true);
						frameSelection.transform.localPosition = new Vector3(selectedCard.transform.localPosition.x, frameSelection.transform.localPosition.y, frameSelection.transform.localPosition.z);
					}
					else
					{
						frameSelection.SetActive(false);
					}
				}
			}
		});
	}

	/// <summary>
	/// Asks the server to make shortCode the current character. The reply's scriptData may name a
	/// relay character, which is stored, and an "affected" character; the cards for both are
	/// redrawn. The affected card is skipped when it is the relay card, so that card is not redrawn
	/// twice.
	/// </summary>
	public void GameSparks_SetCurrentCharacter(string shortCode)
	{
		Hashtable eventData = new Hashtable();
		eventData.Add("EVT_SCURCHAR", shortCode);
		windowManager.ShowProgressIndicator();
		gsc.StartEventTimer("EVT_SCURCHAR");
		gsc.SendAsyncEventRequest("EVT_SCURCHAR", eventData, delegate(IDictionary<string, object> obj)
		{
			gsc.StopTimer();
			Hashtable response = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(response);
			if (response.Contains("error"))
			{
				windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
			}
			else
			{
				windowManager.HideProgressIndicator();
				SWUserData.shared.SetCurrentCharacterShortCode(shortCode);
				SWGM.shared.RaiseEvent_UpdateCharacterViews();
				Hashtable scriptData = (Hashtable)response["scriptData"];
				if (scriptData != null)
				{
					string relayShortCode = (string)scriptData["relay"];
					if (relayShortCode != null)
					{
						SWUserData.shared.SetRelayCharacterShortCode(relayShortCode);
						LiveStockCardController relayCard = GetLiveStockCard(relayShortCode);
						if (relayCard != null)
						{
							relayCard.UpdateCard();
						}
					}
					string affectedShortCode = (string)scriptData["affected"];
					if (affectedShortCode != null && affectedShortCode != relayShortCode)
					{
						LiveStockCardController affectedCard = GetLiveStockCard(affectedShortCode);
						if (affectedCard != null)
						{
							affectedCard.UpdateCard();
						}
					}
				}
				// The frame is turned on before the card lookup; it moves and the card is redrawn
				// only when the selected character is on the current page.
				frameSelection.SetActive(true);
				LiveStockCardController selectedCard = GetLiveStockCard(shortCode);
				if (selectedCard != null)
				{
					frameSelection.transform.localPosition = new Vector3(selectedCard.transform.localPosition.x, frameSelection.transform.localPosition.y, frameSelection.transform.localPosition.z);
					selectedCard.UpdateCard();
				}
			}
		});
	}

	/// <summary>
	/// Buys one unit of the card's item with in-game currency, but only after the local funds check
	/// passes. The follow-up runs only when HandleErrorWindow returns true for the purchase reply.
	/// An account-details request then reloads the balances, and the currency displays and the card
	/// are refreshed from them.
	/// </summary>
	public void GameSparks_PurchaseItem(LiveStockCardController cardController)
	{
		if (WindowManager.CheckIfFundsAreSufficientForPurchaseOfVirtualGood(cardController.shortCode))
		{
			windowManager.ShowProgressIndicator();
			gsc.StartTimer(".BuyVirtualGoodsRequest");
			gsc.PurchaseItemWithCurrencyAsync(cardController.shortCode, 1, delegate(IDictionary<string, object> obj)
			{
				gsc.StopTimer();
				Hashtable response = GameSparksController.DictionaryToHashtable(obj);
				gsc.HandleCommonResponse(response);
				if (windowManager.HandleErrorWindow(response))
				{
					gsc.StartTimer(".AccountDetailsRequest");
					new AccountDetailsRequest().Send(delegate(AccountDetailsResponse accountDetailsResponse)
					{
						gsc.StopTimer();
						Hashtable accountDetails = GameSparksController.DictionaryToHashtable(accountDetailsResponse.JSONData);
						gsc.HandleCommonResponse(accountDetails);
						if (accountDetails.Contains("error"))
						{
							windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
						}
						else
						{
							windowManager.HideProgressIndicator();
							SWUserData.shared.SetAccountDetails(accountDetails);
							SWGM.shared.RaiseEvent_UpdateCurrencies();
							cardController.UpdateCard();
						}
						// Runs whether or not the account-details reply carried an error.
						if (SWUserData.shared.GetCharacterCount() == 2)
						{
							TutorialManager.HandleTutorial("purchasedSecondCharacter");
						}
					});
				}
			});
		}
	}

	/// <summary>
	/// Asks the server to set the relay character. The server can replace the requested code
	/// through scriptData "relay", and that replacement is what gets stored. The relay card is
	/// redrawn unless the code is null or the string "null"; any "affected" card is redrawn too,
	/// followed by the purchasable power-up shop.
	/// </summary>
	public void GameSparks_SetRelayCharacter(string shortCode)
	{
		Hashtable eventData = new Hashtable();
		eventData.Add("shortCode", shortCode);
		windowManager.ShowProgressIndicator();
		gsc.StartEventTimer("EVT_SETRELCHAR");
		gsc.SendAsyncEventRequest("EVT_SETRELCHAR", eventData, delegate(IDictionary<string, object> obj)
		{
			gsc.StopTimer();
			Hashtable response = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(response);
			if (windowManager.HandleErrorWindow(response))
			{
				windowManager.HideProgressIndicator();
				Hashtable scriptData = (Hashtable)response["scriptData"];
				string affectedShortCode = null;
				if (scriptData != null)
				{
					if (scriptData.Contains("relay"))
					{
						shortCode = (string)scriptData["relay"];
					}
					if (scriptData.Contains("affected"))
					{
						affectedShortCode = (string)scriptData["affected"];
					}
				}
				SWUserData.shared.SetRelayCharacterShortCode(shortCode);
				if (shortCode != null && !shortCode.Equals("null"))
				{
					LiveStockCardController relayCard = GetLiveStockCard(shortCode);
					if (relayCard != null)
					{
						relayCard.UpdateCard();
					}
				}
				if (affectedShortCode != null)
				{
					LiveStockCardController affectedCard = GetLiveStockCard(affectedShortCode);
					if (affectedCard != null)
					{
						affectedCard.UpdateCard();
					}
				}
				SWGM.shared.RaiseEvent_UpdatePurchasablePowerUpShop();
			}
		});
	}

	/// <summary>
	/// Sets or clears the current pet. The event key depends on the pet type: grounded pets go to
	/// the running slot, others to the flying slot. The type is looked up before shortCode may be
	/// replaced by "null", because "null" is not a pet code. The reply carries both current pet
	/// codes, which are stored together; the pet-view event then rebuilds this window through
	/// OnPetViewUpdate.
	/// </summary>
	public void GameSparks_SetCurrentPet(string shortCode, bool select)
	{
		bool isGrounded = SWVStoreData.shared.IsPetGrounded(shortCode);
		string eventKey = ((!isGrounded) ? "EVT_SCURFPET" : "EVT_SCURRPET");
		Hashtable eventData = new Hashtable();
		if (!select)
		{
			shortCode = "null";
		}
		eventData.Add(eventKey, shortCode);
		windowManager.ShowProgressIndicator();
		gsc.StartEventTimer(eventKey);
		gsc.SendAsyncEventRequest(eventKey, eventData, delegate(IDictionary<string, object> obj)
		{
			gsc.StopTimer();
			Hashtable response = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(response);
			if (response.Contains("error"))
			{
				windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
			}
			else
			{
				windowManager.HideProgressIndicator();
				if (response.ContainsKey("scriptData"))
				{
					Hashtable scriptData = (Hashtable)response["scriptData"];
					string runningPetShortCode = SWHelper.SafeStringCast(scriptData["curRpet"]);
					string flyingPetShortCode = SWHelper.SafeStringCast(scriptData["curFpet"]);
					SWUserData.shared.SetCurrentRunningPetShortCode(runningPetShortCode);
					SWUserData.shared.SetCurrentFlyingPetShortCode(flyingPetShortCode);
				}
				SWGM.shared.RaiseEvent_UpdatePetViews();
			}
		});
	}

	/// <summary>
	/// Opens the level-up overview with a back action pointing to that overview, queues it and pops
	/// this window out.
	/// </summary>
	public void Callback_OpenLevelUpOverviewWindow()
	{
		WindowLevelUpOverview windowLevelUpOverview = windowManager.CreateLevelUpOverviewWindow();
		windowLevelUpOverview.gameActionOnPreviousWindowButton = GameAction.openLevelUpOverview;
		windowLevelUpOverview.Init();
		windowManager.InsertWindowAtTheEnd(windowLevelUpOverview);
		popOut();
	}

	/// <summary>
	/// Moves to the next page, or wraps to the first. With 7 items and 3 per page the pages are 0
	/// to 2; on page 2, (2+1)*3 = 9 is not below 7, so it wraps to 0.
	/// </summary>
	private void OnButtonNext()
	{
		if ((curSideIndex + 1) * maxItemsCount < totalItems)
		{
			curSideIndex++;
		}
		else
		{
			curSideIndex = 0;
		}
		Init();
		TutorialManager.InterfaceButtonPressed("Window:LiveStock:NextPage");
	}

	/// <summary>
	/// Moves to the previous page, or wraps from the first to the last. With 7 items and 3 per
	/// page, 7/3 gives 2 and the remainder 1 keeps it at 2. With 6 items, 6/3 gives 2 and the zero
	/// remainder steps back to page 1.
	/// </summary>
	private void OnButtonPrevious()
	{
		if (curSideIndex > 0)
		{
			curSideIndex--;
		}
		else
		{
			curSideIndex = Mathf.FloorToInt(totalItems / maxItemsCount);
			if (totalItems % maxItemsCount == 0)
			{
				curSideIndex--;
			}
		}
		Init();
		TutorialManager.InterfaceButtonPressed("Window:LiveStock:PreviousPage");
	}

	/// <summary>
	/// Opens the fusion window with a back action that reopens the tab now shown, then pops this
	/// window out.
	/// </summary>
	private void OnButtonFuse()
	{
		TutorialManager.InterfaceButtonPressed("Window:LiveStock:Fuse");
		WindowFuse windowFuse = windowManager.CreateFusionWindow();
		if (liveStockType == CardType.Mount)
		{
			windowFuse.gameActionOnPreviousWindowButton = GameAction.openMountsWindow;
		}
		else if (liveStockType == CardType.Character)
		{
			windowFuse.gameActionOnPreviousWindowButton = GameAction.openCharacterWindow;
		}
		else
		{
			windowFuse.gameActionOnPreviousWindowButton = GameAction.openPetsWindow;
		}
		windowManager.InsertWindowAtTheEnd(windowFuse);
		popOut();
	}

	/// <summary>
	/// Reselecting the tab already shown does nothing; switching tabs resets to the first page
	/// because the page count differs per type.
	/// </summary>
	private void Tab1Callback()
	{
		if (liveStockType != CardType.Mount)
		{
			curSideIndex = 0;
			Init(CardType.Mount);
		}
	}

	private void Tab2Callback()
	{
		if (liveStockType != CardType.Character)
		{
			curSideIndex = 0;
			Init(CardType.Character);
		}
	}

	private void Tab3Callback()
	{
		if (liveStockType != CardType.Pet)
		{
			curSideIndex = 0;
			Init(CardType.Pet);
		}
	}

	/// <summary>
	/// Returns the first active card below this window whose short code matches, or null when the
	/// item is not on the current page.
	/// </summary>
	private LiveStockCardController GetLiveStockCard(string shortCode)
	{
		LiveStockCardController[] componentsInChildren = base.gameObject.GetComponentsInChildren<LiveStockCardController>();
		LiveStockCardController[] liveStockCards = componentsInChildren;
		foreach (LiveStockCardController liveStockCardController in liveStockCards)
		{
			if (liveStockCardController.shortCode.Equals(shortCode))
			{
				return liveStockCardController;
			}
		}
		return null;
	}

	/// <summary>
	/// Moves the arrow horizontally over the scene node for the given type: the character node, the
	/// mount node, or the running-pet node for pets. The arrow keeps its own y and z. Any other
	/// type puts it at x = 0.
	/// </summary>
	private void SetArrow(CardType cardType)
	{
		Vector3 targetPosition = Vector3.zero;
		if (cardType == CardType.Character)
		{
			targetPosition = SWGM.shared.ssc.characterViewController.nodeCharacter.transform.position;
		}
		else if (cardType == CardType.Mount)
		{
			targetPosition = SWGM.shared.ssc.characterViewController.nodeMount.transform.position;
		}
		else if (cardType == CardType.Pet)
		{
			targetPosition = SWGM.shared.ssc.characterViewController.nodeRunningPet.transform.position;
		}
		spriteArrow.transform.position = new Vector3(targetPosition.x, spriteArrow.transform.position.y, spriteArrow.transform.position.z);
	}

	/// <summary>
	/// Only the pet tab is rebuilt; a pet update while mounts or characters are shown leaves those
	/// cards as they are.
	/// </summary>
	private void OnPetViewUpdate()
	{
		if (liveStockType == CardType.Pet)
		{
			Init();
		}
	}
}
