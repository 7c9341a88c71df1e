/*
 * Lays out a paged row of store cards for either characters or mounts from a Hashtable of entries
 * keyed by short code. SetContent sorts the keys by price, clones baseCard for the current page
 * and fills each clone's name, preview, level or price, relay controls and advantages; buttonNext
 * and buttonPrevious change curSideIndex, delete the clones and call SetContent again with the
 * stored content. Touching a card either selects an owned item or checks the player's currencies
 * before starting PurchaseItem, and the coroutines then refresh single cards through UpdateCard
 * and move spriteSelection onto the selected card. SetIsCharacterWindow has to be called before
 * SetContent, because windowIsCharacterWindow decides which data every method reads.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The error flag on Obsolete turns any reference to this class into a compile error rather than a
/// warning.
/// </summary>
[Obsolete("this class is obsolete!", true)]
public class CardContentManager : MonoBehaviour {

	/// <summary>
	/// Template that SetContent clones for each shown item; it is hidden after cloning, and
	/// DeleteCurrentItems skips it, so it stays in the hierarchy as a template.
	/// </summary>
	public CardController baseCard;
	/// <summary>
	/// Highlight that is moved to the x and y of the selected card while keeping its own z.
	/// </summary>
	public tk2dSlicedSprite spriteSelection;
	/// <summary>
	/// Hidden when all items fit on one page; nothing in this class shows it again.
	/// </summary>
	public GameObject SideButtons;

	/// <summary>
	/// Found in Awake; when it is null, the Set coroutines apply changes locally and the touch
	/// handlers log an error instead of buying.
	/// </summary>
	private GameSparksController gsc = null;
	private WindowManager windowManager = null;
	/// <summary>
	/// Stays false unless SetIsCharacterWindow is called, which makes every method here work on
	/// mounts.
	/// </summary>
	private bool windowIsCharacterWindow = false;

	/// <summary>
	/// Cards are spread evenly from -maxWidth/2 to +maxWidth/2 in local x.
	/// </summary>
	public float maxWidth = 5.0f; // total width for the elements
	public int maxItemsWidth = 3; // number of cards per side
	/// <summary>
	/// Page p shows sorted indexes p*maxItemsWidth through (p+1)*maxItemsWidth-1.
	/// </summary>
	private int curSideIndex = 0; // side currently shows
	/// <summary>
	/// Set to 1 or 2 by the touch handlers just before PurchaseItem starts; while it is still -1,
	/// PurchaseItem only shows undefinedError.
	/// </summary>
	private int storedCurrencyType = -1;

	/// <summary>
	/// Kept so the page buttons can rebuild the row from the same data.
	/// </summary>
	Hashtable content = null;

	/// <summary>
	/// Looks up the scene controllers once; either one stays null if it is not in the scene.
	/// </summary>
	void Awake() {
		gsc = FindObjectOfType(typeof(GameSparksController)) as GameSparksController;
		windowManager = FindObjectOfType(typeof(WindowManager)) as WindowManager;
	}

	public void SetIsCharacterWindow() {
		windowIsCharacterWindow = true;
	}

	[Obsolete("this method is obsolete!", true)]
	public void SetContent(Hashtable htContent) {
		content = htContent;
		float startx = -maxWidth*0.5f;
		// Example: maxWidth 5 and maxItemsWidth 3 give startx -2.5 and stepx 2.5, so the cards sit
		// at -2.5, 0 and 2.5. A single card per page gets stepx 0, which avoids dividing by zero,
		// and sits at -2.5.
		float stepx = maxItemsWidth>1 ? (maxWidth/(maxItemsWidth-1)) : 0;

		float curx = startx;
		int i = 0;

		if(htContent.Count<=maxItemsWidth) {
			SideButtons.SetActive(false);
		}

		// Find matching selection
		string curShortCode = windowIsCharacterWindow ? SWUserData.shared.GetCurrentCharacterShortCode() : SWUserData.shared.GetCurrentMountShortCode();
		bool foundShortCode = false;

		// Keys come back in descending price order, and the page loop indexes this list rather
		// than the Hashtable.
		ArrayList sortedList = SortListByPrice(htContent);

		// Slots past Count are skipped, so the last page can be partly filled: 7 items at 3 per
		// page leave page 2 with index 6 only. curx moves on only for cards that are created.
		for(i=(curSideIndex*maxItemsWidth); i < (curSideIndex+1)*maxItemsWidth; ++i) {
			if(i < htContent.Count)	{
				string key = (string)sortedList[i];
				Hashtable value = (Hashtable)htContent[key];
				CardController go = (CardController)Instantiate(baseCard);
				go.gameObject.SetActive(true);

				// Set Name
				string name = (string)value["name"];
				if(name != null) {
					go.textName.text = name;
					SWHelper.AdjustHorizontalTextSize(go.textName, 3.0f);
				}
				go.shortCode = key;
				// The local position and scale are set after parenting, so the clone lands at the
				// layout position inside this transform.
				go.gameObject.transform.parent = this.transform;
				go.gameObject.transform.localPosition = new Vector3(curx, 0, -0.1f);
				go.gameObject.transform.localScale = new Vector3(1,1,1);

				string prvname = (string)value["prvname"];
				if(windowIsCharacterWindow) {
					go.spriteIcon.SetSprite(ResourceHolder.sharedHolder.scdCharacterPreview, prvname);
				}
				else {
					go.spriteIcon.SetSprite(ResourceHolder.sharedHolder.scdMountPreview, prvname);
				}

				// Check if this is the current selected one
				if(curShortCode != null && curShortCode.Equals(key)) {
					foundShortCode = true;
					spriteSelection.gameObject.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, spriteSelection.gameObject.transform.localPosition.z);
				}

				// Check if we have the mount for non shop mode
				bool hasMount = windowIsCharacterWindow ? SWUserData.shared.HasCharacter(key) : SWUserData.shared.HasMount(key);
				if(hasMount) {
					// For an owned character, the relay character shows its relay icon and hides
					// the set button; any other character hides the icon, and the current
					// character also hides the set button, since it cannot be the relay.
					if(windowIsCharacterWindow) {
						// Relay char?
						string curRelayShortCode = SWUserData.shared.GetRelayCharacterShortCode();
						if(curRelayShortCode != null && curRelayShortCode.Equals(key)) {
							go.buttonSetRelay.gameObject.SetActive(false);
						}
						else {
							go.iconRelay.gameObject.SetActive(false);

							if(key.Equals(SWUserData.shared.GetCurrentCharacterShortCode())) {
								go.buttonSetRelay.gameObject.SetActive(false);
							}
						}
					}
					else {
						// These objects are null-checked here, unlike in the character branch, so
						// cards without them are allowed.
						if(go.iconRelay) {
							go.iconRelay.gameObject.SetActive(false);
						}
						if(go.buttonSetRelay) {
							go.buttonSetRelay.gameObject.SetActive(false);
						}
					}

					// Set already purchased
					go.goPrice.SetActive(false);

					// Set level
					int curLevel = windowIsCharacterWindow ? SWUserData.shared.GetCharacterLevel(go.shortCode) : SWUserData.shared.GetMountLevel(go.shortCode);
					go.textLevel.text = Lang.GetText(SWGM.constants.LocDefault, "lvl.", "lvl.") + " " + curLevel;
				}
				else {
					if(go.iconRelay) {
						go.iconRelay.gameObject.SetActive(false);
					}
					if(go.buttonSetRelay) {
						go.buttonSetRelay.gameObject.SetActive(false);
					}
					go.textLevel.gameObject.SetActive(false);

					// Set Price
					int price1 = SWHelper.SafeIntCast(value["currency1Cost"]);
					int price2 = SWHelper.SafeIntCast(value["currency2Cost"]);
					// Currency 1 wins when both costs are set, as the purchase charges it; the
					// currency icon follows the price.
					int price = price1>0 ? price1 : price2;
					// The icon is swapped only for items priced in currency 2 alone; otherwise the
					// template's icon stays. With both costs at zero, the text shows 0.
					if(price1<=0 && price2>0) {
						go.spriteIconCurrency.SetSprite("KristallSchaedel");
					}
					go.textPrice.text = "" + price;
				}
				go.textAdvantages.text = windowIsCharacterWindow ? SWVStoreData.shared.GetCharacterAdvantageDescription(key, false, true) : SWVStoreData.shared.GetMountAdvantageDescription(key, false, true);
				SWHelper.AdjustHorizontalTextSize(go.textAdvantages, 3.2f);

				curx += stepx;
			}
		}

		// The template is hidden so that only the clones show.
		baseCard.gameObject.SetActive(false);

		// Hidden when there is no current short code or the current item is not on this page.
		if(!foundShortCode || curShortCode == null || curShortCode.Length == 0)	{
			spriteSelection.gameObject.SetActive(false);
		}
		else {
			spriteSelection.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Only the mount window can deselect. The literal "null" is a short code that SetCurrentMount
	/// treats as no selection and uses to hide the highlight.
	/// </summary>
	private void buttonDeselect() {
		if(!windowIsCharacterWindow && SWUserData.shared.GetCurrentMountShortCode()!=null) {
			StartCoroutine("SetCurrentMount", "null");
		}
	}

	/// <summary>
	/// The card is looked up below the touched UI item, and its shortCode decides what the touch
	/// does.
	/// </summary>
	private void buttonCardTouched(tk2dUIItem thisItem) {

		CardController cc = thisItem.gameObject.transform.GetComponentInChildren<CardController>();
		if(windowIsCharacterWindow) {
			HandleCharacterTouched(cc.shortCode);
		}
		else {
			HandleMountTouched(cc.shortCode);
		}
	}

	/// <summary>
	/// Wraps to page 0 after the last page. With 7 items at 3 per page, page 2 checks 3*3=9 &lt; 7,
	/// which fails, so it returns to 0. The old clones are deleted before the rebuild so the two
	/// sets never overlap.
	/// </summary>
	private void buttonNext() {
		if((curSideIndex+1)*maxItemsWidth < content.Count) {
			++curSideIndex;
		}
		else {
			curSideIndex = 0;
		}
		DeleteCurrentItems();
		SetContent(content);
	}

	private void buttonPrevious() {
		if(curSideIndex>0) {
			--curSideIndex;
		}
		else {
			// Jumps from page 0 to the last page by integer division: 7 items at 3 per page give
			// (7-1)/3 = 2.
			curSideIndex = Mathf.FloorToInt((content.Count-1)/maxItemsWidth);
		}
		DeleteCurrentItems();
		SetContent(content);
	}

	/// <summary>
	/// An owned character is selected unless it is already current. An unowned one needs gsc and
	/// store data: currency 1 is recorded when its cost is positive, otherwise currency 2. Coins
	/// are checked before skulls, and a zero cost skips its own check.
	/// </summary>
	private void HandleCharacterTouched(string shortCode) {
		if(SWUserData.shared.HasCharacter(shortCode)) {
			if(!shortCode.Equals(SWUserData.shared.GetCurrentCharacterShortCode())) {
				StartCoroutine("SetCurrentCharacter", shortCode);
			}
		}
		else {
			if(gsc == null) {
				SWDebug.LogError(" No GameSparkController found!");
				return;
			}

			Hashtable charData = SWVStoreData.shared.GetCharacterData(shortCode);
			if(charData != null) {
				int curr1Cost = SWHelper.SafeIntCast(charData["currency1Cost"]);
				int curr2Cost = SWHelper.SafeIntCast(charData["currency2Cost"]);
				storedCurrencyType = curr1Cost>0 ? 1 : 2;

				if(curr1Cost!=0 && curr1Cost > SWUserData.shared.Coins) {
					windowManager.ShowAlertWindow(AlertWindowType.insufficientCurrency1);
				}
				else if(curr2Cost!=0 && curr2Cost > SWUserData.shared.Skulls) {
					windowManager.ShowAlertWindow(AlertWindowType.insufficientCurrency2);
				}
				else {
					StartCoroutine("PurchaseItem", shortCode);
				}
			}
			else {
				SWDebug.LogError("There's no such character:" + shortCode);
			}
		}
	}

	/// <summary>
	/// Same flow as HandleCharacterTouched, but with mount ownership, mount data and the current
	/// mount.
	/// </summary>
	private void HandleMountTouched(string shortCode) {
		if(SWUserData.shared.HasMount(shortCode)) {
			if(!shortCode.Equals(SWUserData.shared.GetCurrentMountShortCode())) {
				StartCoroutine("SetCurrentMount", shortCode);
			}
		}
		else {
			if(gsc == null) {
				SWDebug.LogError(" No GameSparkController found!");
				return;
			}

			Hashtable mountData = SWVStoreData.shared.GetMountData(shortCode);
			if(mountData != null) {
				int curr1Cost = SWHelper.SafeIntCast(mountData["currency1Cost"]);
				int curr2Cost = SWHelper.SafeIntCast(mountData["currency2Cost"]);
				storedCurrencyType = curr1Cost>0 ? 1 : 2;

				if(curr1Cost!=0 && curr1Cost > SWUserData.shared.Coins) {
					windowManager.ShowAlertWindow(AlertWindowType.insufficientCurrency1);
				}
				else if(curr2Cost!=0 && curr2Cost > SWUserData.shared.Skulls) {
					windowManager.ShowAlertWindow(AlertWindowType.insufficientCurrency2);
				}
				else {
					StartCoroutine("PurchaseItem", shortCode);
				}
			}
			else {
				SWDebug.LogError("There's no such mount:" + shortCode);
			}
		}
	}

	/// <summary>
	/// Without gsc, the selection is applied locally: it stores the code, raises the character
	/// update event and resets advantage data. The short code "null" hides the highlight; otherwise
	/// the highlight moves to the card if it is on this page.
	/// </summary>
	private IEnumerator SetCurrentCharacter(string shortCode) {
		if(gsc == null) {
			SWUserData.shared.SetCurrentCharacterShortCode(shortCode);
			SWGM.shared.RaiseEvent_UpdateCharacterViews();
			SWUserData.shared.ResetAdvantageData();

			if(shortCode.Equals("null")) {
				spriteSelection.gameObject.SetActive(false);
			}
			else {
				spriteSelection.gameObject.SetActive(true);

				// Find matching selection
				CardController curCard = GetCard(shortCode);
				if(curCard!=null) {
					spriteSelection.transform.localPosition = new Vector3(curCard.transform.localPosition.x, curCard.transform.localPosition.y, spriteSelection.gameObject.transform.localPosition.z);
				}
			}
			yield break;
		}

		Hashtable data = new Hashtable();
		data.Add("EVT_SCURCHAR", shortCode);

		Hashtable retVal = null;
		if(retVal.Contains("error")) {
			windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
		}
		else {
			SWUserData.shared.SetCurrentCharacterShortCode(shortCode);
			SWGM.shared.RaiseEvent_UpdateCharacterViews();

			// Script data may name a relay character, which is stored and its card refreshed, and
			// an affected card, which is refreshed only when it differs from the relay so it is
			// not refreshed twice.
			Hashtable htScriptData = (Hashtable)retVal["scriptData"];
			if(htScriptData!=null) {
				string relay = (string)htScriptData["relay"];
				if(relay != null) {
					SWUserData.shared.SetRelayCharacterShortCode(relay);
					UpdateCard(relay);
				}

				string affected = (string)htScriptData["affected"];
				if(affected!=null && affected!=relay) {
					UpdateCard(affected);
				}
			}

			if(shortCode.Equals("null")) {
				spriteSelection.gameObject.SetActive(false);
			}
			else {
				spriteSelection.gameObject.SetActive(true);
				// Find matching selection
				CardController curCard = GetCard(shortCode);
				if(curCard!=null) {
					spriteSelection.transform.localPosition = new Vector3(curCard.transform.localPosition.x, curCard.transform.localPosition.y, spriteSelection.gameObject.transform.localPosition.z);
				}
				// Refreshed because the current character's card has to hide its set-relay button.
				UpdateCard(shortCode);
			}
		}
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Mount version of SetCurrentCharacter: it stores the code, raises the mount update event and
	/// moves or hides the highlight in the same way.
	/// </summary>
	private IEnumerator SetCurrentMount(string shortCode) {
		if(gsc == null) {
			SWUserData.shared.SetCurrentMountShortCode(shortCode);
			SWGM.shared.RaiseEvent_UpdateMountViews();

			if(shortCode.Equals("null")) {
				spriteSelection.gameObject.SetActive(false);
			}
			else {
				spriteSelection.gameObject.SetActive(true);
				// Find matching selection
				CardController curCard = GetCard(shortCode);
				if(curCard!=null) {
					spriteSelection.transform.localPosition = new Vector3(curCard.transform.localPosition.x, curCard.transform.localPosition.y, spriteSelection.gameObject.transform.localPosition.z);
				}
			}
			yield break;
		}

		Hashtable data = new Hashtable();
		data.Add("EVT_SCURMOUNT", shortCode);

		Hashtable retVal = null;
		if(retVal.Contains("error")) {
			windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
		}
		else {
			SWUserData.shared.SetCurrentMountShortCode(shortCode);
			SWUserData.shared.ResetAdvantageData();
			SWGM.shared.RaiseEvent_UpdateMountViews();

			if(shortCode.Equals("null")) {
				spriteSelection.gameObject.SetActive(false);
			}
			else {
				spriteSelection.gameObject.SetActive(true);
				// Find matching selection
				CardController curCard = GetCard(shortCode);
				if(curCard!=null) {
					spriteSelection.transform.localPosition = new Vector3(curCard.transform.localPosition.x, curCard.transform.localPosition.y, spriteSelection.gameObject.transform.localPosition.z);
				}
			}
		}
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Without gsc, the relay is stored locally and its card refreshed. Otherwise the coroutine
	/// stops after a frame when HandleErrorWindow returns false, and script data can replace the
	/// relay code and name a further affected card to refresh.
	/// </summary>
	private IEnumerator SetRelayCharacter(string shortCode) {
		if(gsc == null) {
			SWUserData.shared.SetRelayCharacterShortCode(shortCode);
			SWGM.shared.RaiseEvent_UpdateCharacterViews();
			UpdateCard(shortCode);
			yield break;
		}

		Hashtable data = new Hashtable();
		data.Add("shortCode", shortCode);

		Hashtable retVal = null;
		if (!windowManager.HandleErrorWindow (retVal)) {
			yield return new WaitForEndOfFrame();
			yield break;
		}

		Hashtable htScriptData = (Hashtable)retVal["scriptData"];
		string scAffected = null;
		if (htScriptData != null){
			if(htScriptData.Contains("relay")) {
				shortCode = (string)htScriptData["relay"];
			}

			if(htScriptData.Contains("affected")) {
				scAffected = (string)htScriptData["affected"];
			}
		}
		SWUserData.shared.SetRelayCharacterShortCode(shortCode);

		// The "null" code is stored as the relay but has no card to refresh.
		if(shortCode!=null) {
			if (!shortCode.Equals("null")) {
				UpdateCard(shortCode);
			}
		}

		if(scAffected!=null) {
			UpdateCard(scAffected);
		}
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Depends on storedCurrencyType having been set by a touch handler first. On success, the
	/// returned account details are stored, currencies are refreshed through the event, and
	/// UpdateCard switches the card to its owned look.
	/// </summary>
	private IEnumerator PurchaseItem(string shortCode) {
		if (storedCurrencyType <= 0){
			windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
			yield break;
		}

		Hashtable retval = null;
		if (!windowManager.HandleErrorWindow (retval)) {
			yield return new WaitForEndOfFrame();
			yield break;
		}
		
		Hashtable ret = null;
		if(ret.Contains("error")) {
			windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
		}
		else {
			SWUserData.shared.SetAccountDetails(ret);
			SWGM.shared.RaiseEvent_UpdateCurrencies();
			UpdateCard(shortCode);
		}

		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Walks up from the button to its card and starts the change only when that card is not
	/// already the relay.
	/// </summary>
	private void ButtonSetRelayTouched(tk2dUIItem item) {
		CardController cc = GetAppropriateCardController(item.gameObject);
		string curRelay = SWUserData.shared.GetRelayCharacterShortCode();

		if(curRelay==null || !cc.shortCode.Equals(curRelay)) {
			this.StartCoroutine(SetRelayCharacter(cc.shortCode));
		}
	}

	/// <summary>
	/// Searches under baseCard's parent, which matches the cards SetContent parents to this
	/// transform when baseCard is a direct child. DestroyImmediate removes the cards at once, so
	/// GetCard and UpdateCard in the same frame cannot find stale clones.
	/// </summary>
	private void DeleteCurrentItems() {
		CardController[] ccs = this.baseCard.transform.parent.gameObject.GetComponentsInChildren<CardController>();
		foreach(CardController cc in ccs) {
			if(cc!=this.baseCard) {
				DestroyImmediate(cc.gameObject);
			}
		}
	}

	/// <summary>
	/// Refreshes every card with this short code. An owned card shows its level and hides its
	/// price, and in the character window it shows the relay icon or the set-relay button, which
	/// stays hidden for the current character. Unowned cards are left unchanged.
	/// </summary>
	private void UpdateCard(string shortCode) {
		CardController[] ccs = this.gameObject.transform.GetComponentsInChildren<CardController>();
		foreach(CardController cc in ccs) {
			if(cc.shortCode.Equals(shortCode)) {
				bool hasCard = windowIsCharacterWindow ? SWUserData.shared.HasCharacter(shortCode) : SWUserData.shared.HasMount(shortCode);
				if(hasCard) {
					int curLevel = windowIsCharacterWindow ? SWUserData.shared.GetCharacterLevel(cc.shortCode) : SWUserData.shared.GetMountLevel(cc.shortCode);

					cc.textLevel.gameObject.SetActive(true);
					cc.textLevel.text = Lang.GetText(SWGM.constants.LocDefault, "lvl.", "lvl.") + " " + curLevel;
					
					if(windowIsCharacterWindow) {
						string curRelayChar = SWUserData.shared.GetRelayCharacterShortCode();
						if(curRelayChar != null && curRelayChar.Equals(shortCode)) {
							cc.buttonSetRelay.gameObject.SetActive(false);
							cc.iconRelay.gameObject.SetActive(true);
						}
						else {
							// Buy or set active button
							if(!shortCode.Equals(SWUserData.shared.GetCurrentCharacterShortCode())) {
								cc.buttonSetRelay.gameObject.SetActive(true);
							}
							else {
								cc.buttonSetRelay.gameObject.SetActive(false);
							}
							cc.iconRelay.gameObject.SetActive(false);
						}
					}

					cc.goPrice.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Returns the first matching card, or null when the item is not on the current page.
	/// </summary>
	private CardController GetCard(string shortCode) {
		CardController[] ccs = this.gameObject.transform.GetComponentsInChildren<CardController>();
		foreach(CardController cc in ccs) {
			if(cc.shortCode.Equals(shortCode)) {
				return cc;
			}
		}
		return null;
	}

	/// <summary>
	/// Climbs parents until an object has a CardController or the root is reached; a root without
	/// one gives null.
	/// </summary>
	private CardController GetAppropriateCardController(GameObject startObject) {
		GameObject curObj = startObject;
		while(curObj != null) {
			CardController controller = curObj.GetComponent<CardController>();;
			if(controller == null && curObj.transform.parent != null) {
				curObj = curObj.transform.parent.gameObject;
			}
			else {
				return controller;
			}
		}
		return null;
	}

	/// <summary>
	/// Sorts in descending price. When either item has a currency 2 cost, only those costs are
	/// compared; otherwise currency 1 costs are. Example: x at 50 skulls and y at 0 skulls and 1000
	/// coins returns -1, so x comes first. The "MOUNT" prefix of x alone chooses mount or character
	/// lookups for both items.
	/// </summary>
	private class PriceCompare : IComparer {
		public int Compare( System.Object x, System.Object y )  {
			Hashtable htX;
			Hashtable htY;
			if(((string)x).StartsWith("MOUNT")) {
				htX = SWVStoreData.shared.GetMountData((string)x);
				htY = SWVStoreData.shared.GetMountData((string)y);
			}
			else {
				htX = SWVStoreData.shared.GetCharacterData((string)x);
				htY = SWVStoreData.shared.GetCharacterData((string)y);
			}
			int xCoin = SWHelper.SafeIntCast(htX["currency1Cost"]);
			int yCoin = SWHelper.SafeIntCast(htY["currency1Cost"]);
			int xSkulls = SWHelper.SafeIntCast(htX["currency2Cost"]);
			int ySkulls = SWHelper.SafeIntCast(htY["currency2Cost"]);

			if(xSkulls>0 || ySkulls>0) {
				return ( xSkulls > ySkulls ) ? -1 : ( xSkulls == ySkulls ) ? 0 : 1;
			}
			return ( xCoin > yCoin ) ? -1 : ( xCoin == yCoin ) ? 0 : 1;
		}
	}

	/// <summary>
	/// Copies the keys into a new list and sorts that, so the Hashtable itself is not reordered.
	/// </summary>
	public static ArrayList SortListByPrice(Hashtable data)	{
		ArrayList tempArray = new ArrayList(data.Keys);
		tempArray.Sort(new PriceCompare());
		return tempArray;
	}
}
