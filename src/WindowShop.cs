/*
 * Builds and runs a tabbed shop window. Each tab's item list from the store data is merged with
 * extra offers, sorted, and turned into entry clones copied from template objects and laid out in
 * a horizontally scrolling area. curTab is the shared state that picks the list, template, sprites
 * and layout, and poppedIn, set once the pop-in animation ends, decides whether new content slides
 * in and whether the scroller text runs. Switching tabs or refreshing destroys the old clones
 * before InitContent builds new ones. Purchase presses are routed by the entry's keys to external
 * actions, a rewarded-video window, a virtual-currency confirm flow ending in a GameSparks
 * request, or a real-money purchase through Playphone or UniBill.
 */
using UnityEngine;
using System.Collections;

public class WindowShop : WindowPurchase {
	public tk2dUIItem buttonTab1, buttonTab2, buttonTab3;
	public tk2dUIScrollableArea scrollView;
	public ShopEntryController baseEntry, baseEntry2, baseBigEntry;
	public ScrollTextController scroller;
	
	/// <summary>
	/// Selected tab: 1 picks the skulls list, 2 the gold list, and any other value the hearts list.
	/// InitContent, ActivateScroller and the confirm text all branch on it, so it must be set
	/// before InitContent(ArrayList) runs.
	/// </summary>
	private int curTab = 1;
	/// <summary>
	/// Set to true only in OnPopInFinished. Before that, new content is placed off to the right so
	/// the pop-in tween can slide it to zero; after that, content is placed at zero directly.
	/// </summary>
	private bool poppedIn=false;
	
	/// <summary>
	/// Searches the scene on every access, so it returns null when no shop window exists.
	/// </summary>
	public static WindowShop current{get{return FindObjectOfType(typeof(WindowShop)) as WindowShop;}}
	
	
	// ------------------------------------------------------------------------
	public override void Start () {
		// Sets the headline, tab labels and close label once. The user's display name is cut to 14
		// characters before it goes into the localized headline template.
		base.Start();

		UpdateCurrencies();
		
		string name = SWHelper.GetTruncatedString(SWUserData.shared.DisplayName, 14);
		textHeadline.text = SWHelper.GetLocalizedPlaceholderExchangedString("#name#s shop", new Hashtable(){{"#name#",name}});
		
		buttonTab1.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("skulls");
		buttonTab2.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("gold");
		buttonTab3.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Extras");
		
		if(buttonClose != null){ 
			buttonClose.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Close");
			SWHelper.AdjustHorizontalTextSize(buttonClose.GetComponentInChildren<tk2dTextMesh>(), 3.5f);
		}
	}
	
	public override void OnPopInFinished(){
		base.OnPopInFinished();
		
		// Slides the content container from the off-screen start that InitContent set while
		// poppedIn was false to the origin, with a half-second bounce. Setting poppedIn afterwards
		// means later rebuilds skip the slide and may start the scroller.
		Go.to(scrollView.contentContainer.transform, 0.5f, new GoTweenConfig().vector3Prop("localPosition", Vector3.zero).setEaseType(GoEaseType.BounceOut));
		poppedIn = true;
		ActivateScroller();
	}
	
	public static void UpdateShopContent(){
		// Static refresh entry point for other code; it does nothing when no shop window is open.
		WindowShop window = WindowShop.current;
		if(window != null){
			window.UpdateContent();
		}
	}
	
	public void UpdateContent() {
		// InitContent only adds clones, so the old ones must be destroyed first or the entries
		// would pile up.
		DeleteCurrentEntries();
		InitContent(curTab);
	}
	
	public void Init(GameAction action, bool clearEntries=false){
		// curTab is set before InitContent because that method reads it to choose extra offers,
		// templates and layout. Gold opens tab 2, hearts tab 3, and any other action the skulls
		// tab. The matching tab button is marked selected.
		if(clearEntries) DeleteCurrentEntries();
		
		switch(action){
			case GameAction.openShopGold:
				curTab=2;
				InitContent(SWVStoreData.shared.GetGoldShopList());
				buttonTab2.GetComponent<SWUISelectableItem>().isSelected = true;
			break;
			case GameAction.openShopHearts:
				curTab=3;
				InitContent(SWVStoreData.shared.GetHeartsShopList());
				buttonTab3.GetComponent<SWUISelectableItem>().isSelected = true;
			break;
			default:
				curTab=1;
				InitContent(SWVStoreData.shared.GetSkullsShopList());
				buttonTab1.GetComponent<SWUISelectableItem>().isSelected = true;
			break;
		}
	}
	
	public void Init(){
		// Loads the skulls list without changing curTab, so the layout fits skulls only while
		// curTab is still 1.
		InitContent(SWVStoreData.shared.GetSkullsShopList());
	}
	
	private void InitContent(int tabId){
		// Any tab id other than 1 or 2 falls through to the hearts list.
		if(tabId == 1){
			InitContent(SWVStoreData.shared.GetSkullsShopList());
		}else if(tabId == 2){
			InitContent(SWVStoreData.shared.GetGoldShopList());
		}else{
			InitContent(SWVStoreData.shared.GetHeartsShopList());
		}
	}
	
	public void InitContent(ArrayList listContent){
		// Combines the given list with tab extras: free gold offers on tab 2, special and
		// additional packs on tab 3. The combined list is sorted by index, and one clone is made
		// per Hashtable entry.
		ArrayList list = new ArrayList();
		// Special packs are laid out as big single-column entries, so they are left out of the
		// grid's column count below.
		int specialPackCount=0;
		
		if(curTab == 2){
			list.AddRange(SWVStoreData.shared.GetFreeGoldOfferShopList());
		}
		if(curTab == 3){
			ArrayList sp = SWVStoreData.shared.GetSpecialPackShopList();
			if(sp != null && sp.Count > 0){
				list.AddRange(sp);
				specialPackCount = sp.Count;
			}
			
			ArrayList eap = SWVStoreData.shared.GetExtrasAdditionalPacksList(); // always add to extras
			if(eap != null && eap.Count > 0){
				list.AddRange(eap);
			}
		}
		
		list.AddRange(listContent);
		
		ActivateScroller();
		
		SWVStoreData.shared.SortListOnIndex(list);
		
		// Templates must be active when cloned so the clones start active; they are hidden again
		// after the loop.
		baseEntry.gameObject.SetActive(true);
		if(baseBigEntry != null) baseBigEntry.gameObject.SetActive(true);
		if(baseEntry2 != null) baseEntry2.gameObject.SetActive(true);
		
		int smallCount = list.Count-specialPackCount;
		// Tab 1 puts every small entry in one row. Other tabs spread small entries over two rows,
		// so rowMax is the number of columns: 5 small entries give CeilToInt(2.5) = 3 columns.
		int rowMax = curTab == 1 ? smallCount : Mathf.CeilToInt(smallCount / 2.0f);
		
		// Column step and row step in local units; content length is measured along x in column
		// steps.
		Vector3 offsetPosNeighbor = new Vector3(6.9f, 0, 0);
		Vector3 offsetPosRow = new Vector3(0, -6.8f, 0);
		
		Vector3 posNew = baseEntry.transform.localPosition;
		Vector3 posLast = posNew;
		
		// Moves the big and second templates to the first template's x, keeping their own y and z,
		// so every kind of entry starts in the same column.
		baseBigEntry.transform.localPosition = new Vector3(baseEntry.transform.localPosition.x, baseBigEntry.transform.localPosition.y, baseBigEntry.transform.localPosition.z);
		baseEntry2.transform.localPosition = new Vector3(baseEntry.transform.localPosition.x, baseEntry2.transform.localPosition.y, baseEntry2.transform.localPosition.z);
		
		Vector3 basePosBig = baseBigEntry.transform.localPosition;
		
		// One column step per grid column plus one per special pack. For example, tab 3 with 2
		// special packs and 5 small entries gives 6.9 * (3 + 2) = 34.5.
		scrollView.ContentLength = offsetPosNeighbor.x * (rowMax + specialPackCount);
		
		// adjust content container
		float lengthToScroll = Mathf.Max(scrollView.VisibleAreaLength, scrollView.ContentLength);
		// Before pop-in, content starts at least one visible width to the right so the tween can
		// slide it in. After pop-in, a rebuilt tab appears in place.
		scrollView.contentContainer.transform.localPosition = poppedIn? Vector3.zero : new Vector3(lengthToScroll, 0.0f, 0.0f);
		
		// Per-tab sprite names and sub-text tint; as in InitContent(int), any tab other than 1 or
		// 2 gets the hearts variants.
		string spriteIconName = curTab == 1 ? "Schaedelgruppe" : curTab == 2 ? "ShopGoldhaufen" : "Herzgruppe";
		string spriteTitleName = curTab == 1 ? "shop_x_skulls" : curTab == 2 ? "shop_x_gold" : "shop_x_hearts";
		string spriteBgName = curTab == 1 ? "shop_skulls" : curTab == 2 ? "shop_gold" : "shop_hearts";
		Color spriteBgColor = curTab == 1 ? Color.white : curTab == 2 ? SWGM.constants.colorShopGold : SWGM.constants.colorShopHearts;
		int count=0;
		
		foreach(Hashtable entry in list){
			
			bool isSpecialEntry=false;
			bool isBigEntry=false;
			// Tab 1 lays every entry out in a single row, so its entries advance position like big
			// entries.
			bool isRandomEntry=curTab == 1;
			bool isExternalLink=false;
			bool isVideoRewardAndHasOffer=false;
			
			// The entry's keys set its kind: foId marks an external action, content a bundle shown
			// as a big entry, and type videoReward a rewarded-video offer. The branches below
			// check big first, then video, then external.
			if(entry.ContainsKey("foId")) isExternalLink=true;
			if(entry.ContainsKey("content")) isBigEntry=true;
			if(entry.ContainsKey("type") && SWHelper.SafeStringCast(entry["type"]).Equals("videoReward")) isVideoRewardAndHasOffer = true;
			
			// Big entries use the big template; otherwise tab 1 uses the second template and other
			// tabs the first. Clones share the first template's parent and scale.
			ShopEntryController cur = (ShopEntryController)Object.Instantiate(isBigEntry ? baseBigEntry : curTab == 1? baseEntry2 : baseEntry);
			cur.transform.parent = baseEntry.transform.parent;
			cur.transform.localScale = baseEntry.transform.localScale;
			cur.transform.localPosition = isBigEntry ? basePosBig : posNew;
			
			// set up basic visuals
			if(!isExternalLink && !isBigEntry && ! isVideoRewardAndHasOffer){
				// Icon and scale are set only for plain entries. If iconScale lacks x or y, that
				// axis keeps its current scale.
				if(entry.ContainsKey("icon")){
					cur.spritePortraitIcon.SetSprite( SWHelper.SafeStringCast(entry["icon"]) );
				}else{
					cur.spritePortraitIcon.SetSprite( spriteIconName );
				}
				if(entry.ContainsKey("iconScale")){ // adjust icon scale
					Hashtable scale = (Hashtable)entry["iconScale"];
					float x = scale.ContainsKey("x")? SWHelper.SafeFloatCast(scale["x"]) : cur.spritePortraitIcon.scale.x;
					float y = scale.ContainsKey("y")? SWHelper.SafeFloatCast(scale["y"]) : cur.spritePortraitIcon.scale.y;
					cur.spritePortraitIcon.scale = new Vector3(x,y,1);
				}
			}
			
			// Storing the data on the clone lets ButtonPurchasePressed read it back from the
			// pressed button's parent.
			cur.htData = entry;

			// Big entries keep baseReward active because their rewards are cloned from it later,
			// and video entries hide it in their own branch.
			if(cur.baseReward != null && !isVideoRewardAndHasOffer && !isBigEntry) cur.baseReward.gameObject.SetActive(false);//always reset the reward clone
			if(cur.clippedSpriteIcon != null && !isVideoRewardAndHasOffer) cur.clippedSpriteIcon.gameObject.SetActive(false);//and rewardvideo icon
			
			if(entry.ContainsKey("proposal")){ // use sale proposal
				cur.goProposal.SetActive(true);
				Hashtable prop = (Hashtable)entry["proposal"];
				// A proposal without text shows an empty label, and one without bg keeps the
				// template's background.
				cur.textProposal.text = prop.ContainsKey("text")? SWHelper.GetLocalizedString(SWHelper.SafeStringCast(prop["text"])) : string.Empty;
				if(prop.ContainsKey("bg")){ // background
					cur.bgProposal.SetSprite(SWHelper.SafeStringCast(prop["bg"]));
				}
			}else{ // default sale appearance
				cur.goProposal.SetActive(false);
			}
			
			if(entry.ContainsKey("guiElements")){ // gui elements
				// The elements are created under the entry clone, so they move and are destroyed
				// with it.
				AddGuiElementsToParent((ArrayList)entry["guiElements"], cur.transform, this);
			}
			
			// texts
			int bonusAmount = SWHelper.SafeIntCast(entry["bonusAmount"]);
			
			// The title shows the amount minus the bonus: amount 1200 with bonusAmount 200 shows
			// 1000, and the bonus part appears in the bonus sub-text below.
			if(!isBigEntry && !isVideoRewardAndHasOffer) {
				cur.textAmountAndType.text = SWHelper.GetLocalizedPlaceholderExchangedString(spriteTitleName, new Hashtable(){{"#value#",SWHelper.GetCurrencyFormat(SWHelper.SafeIntCast(entry["amount"]) - bonusAmount, false)}});
			}
			// Per-tab background; the big-entry and video branches may replace it later.
			cur.spritePortraitBackground.SetSprite(spriteBgName);
			cur.textBuy.text = SWHelper.GetLocalizedString("Buy");
			
			// get prices
			if(curTab == 1 || isBigEntry && entry.ContainsKey("productIdIOS")){ // real money purchase
				// Reached for every tab-1 entry and for big entries that have productIdIOS,
				// because && binds tighter than ||.
				cur.textPrice.gameObject.SetActive(true);
				
				if (SWProjectSettings.androidVersion == AndroidVersion.Playphone)
				{
					// get the price from playphone
					if (PlayphoneWrapper.current != null && PlayphoneWrapper.current.inAppProducts != null){
						// Looks the price up in Playphone's product table by the entry's
						// ppBillingId and shrinks it to fit width 2.4.
						var product = (Hashtable)PlayphoneWrapper.current.inAppProducts[SWHelper.SafeStringCast(entry["ppBillingId"])];
						if (product != null){
							string price = SWHelper.SafeStringCast(product["price"]);
							cur.textPrice.text = price;
							SWHelper.AdjustHorizontalTextSize (cur.textPrice, 2.4f);
						}
						else
						{
							cur.textPrice.text = "NULL";
						}
					}
				}
				else
				{
					// asks UniBill for purchasable item
					var key = (string)entry["productIdIOS"];
					// Entries without productIdIOS skip the lookup and keep the template's price
					// text. A missing store item is only logged, and an item without a localized
					// price shows a placeholder.
					if(key != null){
						PurchasableItem item = UniBillWrapper.current.GetConsumablePurchasableItem(key);
						if(item == null){
							Debug.Log("Purchasable Item is null! ( " + key + ")");
						}else if(item.localizedPriceString != null){
							cur.textPrice.text = item.localizedPriceString;
							SWHelper.AdjustHorizontalTextSize (cur.textPrice, 2.4f);
						}else{
							cur.textPrice.text = "<NA>";
						}
					}
				}
			}else{ // virtual currency purchase
				cur.textPrice.gameObject.SetActive(true);
				// External actions get no price here; their branch below hides the price label.
				if(!isExternalLink){
					cur.textPrice.text = SWHelper.GetPriceStringForVirtualItem(entry);
				}
			}
			
			// create entries contents
			if(isBigEntry){
				
				// Missing title or description keys are passed as empty strings to the localizer.
				string title = entry.ContainsKey("title") ? SWHelper.SafeStringCast(entry["title"]) : string.Empty;
				cur.textAmountAndType.text = SWHelper.GetLocalizedString(title);
				
				string description = entry.ContainsKey("description") ? SWHelper.SafeStringCast(entry["description"]) : string.Empty;
				cur.textSubBonus.text = SWHelper.GetLocalizedString(description);
				
				if(entry.ContainsKey("background")) cur.spritePortraitBackground.SetSprite(SWHelper.SafeStringCast(entry["background"]));
				
				// adjust position of exiting reward elements
				Hashtable rewardsHT = (Hashtable)entry["content"];
					
				// Vertical step between reward rows; maxInRowDist below is the horizontal step
				// between the two columns.
				float dist = 2.25f;
				
				// get entries amount
				int validEntryCount=0;
				// Only keys that RewardElementController accepts are counted, so unknown keys in
				// content take no space.
				foreach(string p in rewardsHT.Keys){ // count valid reward entries
					if(RewardElementController.RewardIsValidEntry(p)) validEntryCount++;
				}
				
				float maxInRow = 3;
				float maxInRowDist = 2.25f;
				
				float curX = cur.baseReward.transform.localPosition.x;
				float curY = cur.baseReward.transform.localPosition.y;
				
				if(validEntryCount > 1){
					// With more than three rewards they fill two columns, so rows = ceil(n/2);
					// otherwise they form one column of n rows. curY is raised by half the stack
					// height to centre it: 5 rewards give 3 rows and raise curY by 2.25.
					int rows = validEntryCount > maxInRow ? Mathf.CeilToInt(validEntryCount * .5f) : validEntryCount;
					curY += (rows-1) * .5f * dist;
					
				}
				
				if(validEntryCount > maxInRow){
					// Two-column layouts start half a column step left of the template so each
					// pair is centred.
					curX -= (.5f * maxInRowDist);
				}
				
				int count2=0;
				
				bool hideContent=false;
				if(entry.ContainsKey("hideContent")){ 
					// hideContent skips creating reward clones; the template is still hidden
					// afterwards.
					hideContent = (bool)entry["hideContent"];
				}
				
				if(!hideContent){
					foreach(string entryStr in rewardsHT.Keys){					
						if(!RewardElementController.RewardIsValidEntry(entryStr)) continue;
					
						RewardElementController reward = (RewardElementController)Object.Instantiate(cur.baseReward);
						reward.transform.parent = cur.baseReward.transform.parent;
						reward.transform.localScale = Vector3.one * .9f;
						// Clones sit beside the template at 0.9 scale and take their reward from
						// the same content table.
						reward.transform.localPosition = new Vector3(curX, curY, cur.baseReward.transform.localPosition.z);
						
						reward.SetReward(entryStr, rewardsHT);
						
						count2++;
						
						if(validEntryCount > maxInRow){
							// In two-column mode, odd counts step right and even counts start a
							// new row at the left. If one reward is left after an even count, it
							// is centred on the template's x. For 5 rewards: left, right; left,
							// right; centre.
							if(count2 % 2 == 0){
								if(count2 +1 == validEntryCount){
									// set last two elements centered when two rows are needed
									curX = cur.baseReward.transform.localPosition.x; 
								}else{
									curX = cur.baseReward.transform.localPosition.x - (.5f * maxInRowDist);
								}				
								curY -= dist;
							}else{
								curX += maxInRowDist;
							}
						}else{
							// One column: each reward sits one step lower.
							curY -= dist;
						}
						
					}
				}
				cur.baseReward.gameObject.SetActive(false);
				
			}else if(isVideoRewardAndHasOffer){
				
				// Video offers swap the portrait icon for the clipped icon, drop the banner and
				// price, and put the buy label where the price was.
				cur.spritePortraitIcon.gameObject.SetActive(false);
				cur.clippedSpriteIcon.gameObject.SetActive(true);
				cur.goBonusBanner.SetActive(false);
				
				cur.textPrice.gameObject.SetActive(false);
				// x 0 with a centre anchor makes the buy label fill the hidden price label's slot.
				cur.textBuy.transform.localPosition=new Vector3(0,cur.textPrice.transform.localPosition.y,cur.textPrice.transform.localPosition.z);
				cur.textBuy.anchor=TextAnchor.MiddleCenter;
				
				if(entry.ContainsKey("buttonTitle")) cur.textBuy.text=SWHelper.GetLocalizedString(SWHelper.SafeStringCast(entry["buttonTitle"]));
				else cur.textBuy.text=SWHelper.GetLocalizedString("Go!");
				
				
				cur.textAmountAndType.gameObject.SetActive(false);
				cur.textSubBonus.gameObject.SetActive(false);
				cur.spritePortraitBackground.SetSprite("shop_gold");
				cur.goProposal.transform.localPosition=new Vector3(2.6f,4.67f,cur.goProposal.transform.localPosition.z);
				cur.textProposal.scale=new Vector3(.2f,.2f,.2f);
				
				cur.baseReward.gameObject.SetActive(false);
				
			}else if(isExternalLink){
				
				// An external action with no icon hides the portrait icon completely.
				if(entry.ContainsKey("icon")) cur.spritePortraitIcon.SetSprite(SWHelper.SafeStringCast(entry["icon"]));
				else cur.spritePortraitIcon.gameObject.SetActive(false);
				
				cur.goBonusBanner.SetActive(true);
				cur.textBonusBanner.text = SWHelper.GetLocalizedString("FREE!");
				
				if(entry.ContainsKey("desc")){
					cur.textSubBonus.gameObject.SetActive(true);
					cur.textSubBonus.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(entry["desc"]));
				}else{
					cur.textSubBonus.gameObject.SetActive(false);
				}
				
				cur.textPrice.gameObject.SetActive(false);
				cur.textBuy.transform.localPosition=new Vector3(0,cur.textPrice.transform.localPosition.y,cur.textPrice.transform.localPosition.z);
				cur.textBuy.anchor=TextAnchor.MiddleCenter;
				
				if(entry.ContainsKey("buttonTitle")) cur.textBuy.text=SWHelper.GetLocalizedString(SWHelper.SafeStringCast(entry["buttonTitle"]));
				else cur.textBuy.text=SWHelper.GetLocalizedString("Go!");
				
			}else if(entry.ContainsKey("bonus")){
				
				// A positive bonus shows the banner. The sub-text appears only when bonusAmount is
				// also positive and is tinted with the tab colour. A bonus of zero or less leaves
				// the banner and sub-text as the template has them.
				int bonus = SWHelper.SafeIntCast(entry["bonus"]);
				if(bonus > 0){
					cur.textSubBonus.gameObject.SetActive(true);
					cur.goBonusBanner.SetActive(true);
					cur.textBonusBanner.text = SWHelper.GetLocalizedPlaceholderExchangedString("shop_banner_bonus", new Hashtable(){{"#value#",bonus}});
					
					if(bonusAmount > 0){
						cur.textSubBonus.color = spriteBgColor;
						cur.textSubBonus.text = SWHelper.GetLocalizedPlaceholderExchangedString("shop_subtext_bonus", new Hashtable(){{"#value#",bonusAmount}});
					}else{
						cur.textSubBonus.gameObject.SetActive(false);
					}
				}
			}else{
				// Plain entries without a bonus hide the sub-text and banner.
				cur.textSubBonus.gameObject.SetActive(false);
				cur.goBonusBanner.SetActive(false);
			}
			
			// count created items
			if( ! isBigEntry && ! isRandomEntry){
				
				// Grid step: after every rowMax entries, posNew jumps one row below posLast, where
				// the grid began; otherwise it moves one column right. With rowMax 3, entries 1 to
				// 3 fill row one and entry 4 starts row two.
				count++;
				if(count % rowMax == 0){
					posNew = posLast + offsetPosRow;
				}else{
					posNew += offsetPosNeighbor;
				}
				
			}else{ // single row layout
				
				// Tab-1 and big entries each take a whole column. The small and big positions both
				// advance, and posLast follows so a later grid starts after them.
				posNew += offsetPosNeighbor;
				posLast = posNew;
				
				basePosBig += offsetPosNeighbor;
			}
			
		}
		
		// Templates are hidden again so only the clones are visible.
		baseEntry.gameObject.SetActive(false);
		if(baseBigEntry != null) baseBigEntry.gameObject.SetActive(false);
		if(baseEntry2 != null) baseEntry2.gameObject.SetActive(false);
	}
		
	private void DeleteCurrentEntries() {
		// Destroys every entry clone under the templates' parent and keeps the three templates.
		// DestroyImmediate removes them in the same frame, before the rebuild that usually
		// follows.
		ShopEntryController[] cons = baseEntry.transform.parent.gameObject.GetComponentsInChildren<ShopEntryController>();

		foreach(ShopEntryController c in cons) {
			if(c != baseEntry && c != baseBigEntry && c != baseEntry2){
				DestroyImmediate(c.gameObject);
			}
		}
	}
	
	private void ActivateScroller(){
		// The scroller text runs only on tab 1 after pop-in. Both OnPopInFinished and InitContent
		// call this, so the end of pop-in and each tab switch update it.
		if(poppedIn && curTab == 1){
			scroller.gameObject.SetActive(true);
			scroller.SetText(SWHelper.GetLocalizedString("shop_scroller_crystals"));
		}else{
			scroller.gameObject.SetActive(false);
		}
	}
	
	// button actions ------------------------------------------------------------------
	private void Tab1Pressed() {
		// Pressing the active tab does nothing. Otherwise the old clones are removed and curTab is
		// set before the new list is built, because InitContent reads curTab.
		if(curTab != 1){
			DeleteCurrentEntries();
			curTab = 1;
			InitContent (SWVStoreData.shared.GetSkullsShopList());
		}
	}
	
	private void Tab2Pressed() {
		if(curTab != 2){
			DeleteCurrentEntries();
			curTab = 2;
			InitContent(SWVStoreData.shared.GetGoldShopList());
		}
	}
	
	private void Tab3Pressed() {
		if(curTab != 3){
			DeleteCurrentEntries();
			curTab = 3;
			InitContent(SWVStoreData.shared.GetHeartsShopList());
		}
	}
	
	private void ButtonTestPressed() {
		// Shows a fixed thank-you window through the shared window manager.
		WindowThankYou window = WindowManager.current.CreateThankYouWindow();
		window.SetButtonNames("Ok");
		window.SetContent("Thank You!", "Thanks for your purchase!");
		WindowManager.current.InsertWindowAsChild(window, WindowPosition.UseWindowLocalPosition);
	}
	
	private void ButtonPurchasePressed(tk2dUIItem item) {
		// Each purchase button sits directly under its entry clone, so the entry data is read from
		// the button's parent.
		ShopEntryController cont = item.transform.parent.GetComponent<ShopEntryController>();

		if(cont == null){
			Debug.LogError("No ShopEntryController found!");
			return;
		}
		
		// Keys are checked in order: foId, then the videoReward type, then whether productIdIOS is
		// present. An entry with both foId and productIdIOS is therefore handled as an external
		// action.
		if(cont.htData.ContainsKey("foId")){
			string foId = SWHelper.SafeStringCast(cont.htData["foId"]);
			// Opens the configured site and reports the like to GameSparks. foId values other than
			// the two listed do nothing.
			if(foId.Equals("facebookLike")){
				Application.OpenURL(SWGM.constants.URL_facebookSite);
				SWGM.shared.ssc.GameSparks_LikedFacebook();
			}else if (foId.Equals("subscribeNewsletter")){
				SubscribeToNewsletter();
			}
		}else if(cont.htData.ContainsKey("type") && SWHelper.SafeStringCast(cont.htData["type"]).Equals("videoReward")){
			WindowWatchRewardedVideo window;
			
			window=windowManager.CreateWatchRewardedVideoWindow();
			window.Init();
			windowManager.InsertWindowAsChild(window, WindowPosition.Center);
			
		}
		else if(!cont.htData.ContainsKey("productIdIOS")){
			// Currency 2 is compared with skulls and currency 1 with coins. Each is checked only
			// when its cost is positive, currency 2 first.
			int currency1Cost = SWHelper.SafeIntCast(cont.htData["currency1Cost"]);
			int currency2Cost = SWHelper.SafeIntCast(cont.htData["currency2Cost"]);
			
			if(currency2Cost > 0 && currency2Cost > SWUserData.shared.Skulls){
				windowManager.ShowAlertWindow(AlertWindowType.insufficientCurrency2);
			}else if(currency1Cost > 0 && currency1Cost > SWUserData.shared.Coins){
				windowManager.ShowAlertWindow(AlertWindowType.insufficientCurrency1);
			}else{
				WindowConfirm window = windowManager.CreateConfirmWindow();
				// The bought type is gold on tab 2 and hearts otherwise, and the price uses skulls
				// when currency2Cost is positive, else gold. For example, tab 3 with amount 10,
				// currency2Cost 0 and currency1Cost 500 fills 10, the hearts char, 500 and the
				// gold char.
				window.SetContentRaw(SWHelper.GetLocalizedString("Shop"), SWHelper.GetLocalizedPlaceholderExchangedString("want to buy #val##type# for #val2##type2#?", new Hashtable(){{"#val#",""+SWHelper.SafeIntCast(cont.htData["amount"])},{"#type#",curTab == 2? SWGM.constants.charGold:SWGM.constants.charHearts},{"#val2#", ""+ (currency2Cost>0? SWHelper.SafeIntCast(cont.htData["currency2Cost"]) : SWHelper.SafeIntCast(cont.htData["currency1Cost"]) ) },{"#type2#",currency2Cost>0? SWGM.constants.charSkulls:SWGM.constants.charGold}}));
				window.SetButtonNames("Buy");
				// The confirm window calls ProceedPurchaseWithVirtualCurrency by name and passes
				// this entry's data.
				window.SetConfirmCallback(this.gameObject, "ProceedPurchaseWithVirtualCurrency", cont.htData);
				windowManager.InsertWindowAsChild(window, WindowPosition.UseWindowLocalPosition);
			}
			
		}else if(cont.htData.ContainsKey("productIdIOS")){
			if (SWProjectSettings.androidVersion == AndroidVersion.Playphone)
			{
				// purchase via playphone
				PlayphoneWrapper.PurchaseProduct(SWHelper.SafeStringCast(cont.htData["ppBillingId"]));
			}
			else
			{
				// The shortCode is set on the wrapper before InitPurchase, so the wrapper holds it
				// for this purchase.
				UniBillWrapper.current.currentPurchaseShortCode = SWHelper.SafeStringCast(cont.htData["shortCode"]);
				UniBillWrapper.current.InitPurchase((string)cont.htData["productIdIOS"]);
			}
		}else{
			Debug.Log("Key: productIdIOS notfound");
			windowManager.ShowAlertWindow(AlertWindowType.errorCode);
		}
	}

	private void ProceedPurchaseWithVirtualCurrency(Hashtable htData){
		// Pays with currency 2 when currency2Cost is positive, else with currency 1, buying
		// quantity 1 of the entry's shortCode.
		int currency2Cost = SWHelper.SafeIntCast(htData["currency2Cost"]);
		GameSparksController gsc = GameSparksController.current;
		windowManager.ShowProgressIndicator();
		gsc.StartTimer(".BuyVirtualGoodsRequest");
		
		gsc.PurchaseItemWithCurrencyAsync(SWHelper.SafeStringCast(htData["shortCode"]), 1, currency2Cost>0?2:1, (obj)=> 
	    {
			gsc.StopTimer();
			Hashtable returnValues = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(returnValues);
			
			// When HandleErrorWindow returns false, the callback stops before the progress
			// indicator is hidden or account data is updated.
			if(!windowManager.HandleErrorWindow(returnValues)) return;
			windowManager.HideProgressIndicator();
			
			SWUserData.shared.UpdateAccountData(returnValues);
	    });
	}
		
	public void SubscribeToNewsletter(){
		// The input allows up to 128 characters, and confirming calls CallbackEmailSubmitted by
		// name with the typed text.
		WindowInputText window = windowManager.CreateInputTextWindow();
		
		window.SetContent("Newsletter", "Subscribe to newsletter");
		window.textInput.Text = string.Empty;
		window.textInput.maxCharacterLength = 128;
		window.textInput.emptyDisplayText = SWHelper.GetLocalizedString("<your email>");
		window.textInput.emptyDisplayLabel.text = window.textInput.emptyDisplayText;
		window.textInfo.text = "newsletter info";
		window.SetConfirmCallback(this.gameObject, "CallbackEmailSubmitted");
		
		windowManager.InsertWindowAsChild(window, WindowPosition.Center);
	}
	
	private void CallbackEmailSubmitted(string email){
		var mc = MailChimpCore.Instance ();
		// Subscribes the display name and email; the callback receives the service's XML reply.
		mc.Subscribe (SWUserData.shared.DisplayName, email, delegate(System.Xml.Linq.XDocument doc) {
			if (mc.isErrored) {
				// Reads every code element. With several, the last parsed value wins; with none,
				// the value stays 0 and the generic message is shown.
				var result = doc.Descendants ("code");
				var integer = 0;
				if (result != null) {
					foreach (var x in result) {
						SWDebug.Log ("Element:" + x.Value);
						integer = int.Parse(x.Value);
					}
				}
				
				// MailChimp returns error code 214 for email already subscribed 
				switch (integer) {
				case 214:
					WindowAlert window = windowManager.CreateAlertWindow();
					window.SetContent("Sorry!", "email subscription already registered");
					windowManager.InsertWindowAsChild(window, WindowPosition.Center);
					break;
				default:
					WindowAlert window2 = windowManager.CreateAlertWindow();
					window2.SetContent("Sorry!", "there was a problem with your submission");
					windowManager.InsertWindowAsChild(window2, WindowPosition.Center);
					break;
				}
				
			}
			
			// no error received, proceed with reward
			else{ 
				// subscription was successful
				Hashtable data = new Hashtable();
				// The email is sent to the server as event data.
				data.Add("email", email);
				
				GameSparksController gsc = GameSparksController.current;
				windowManager.ShowProgressIndicator();
				gsc.StartEventTimer("EVT_SUBNEWSLETTER");
				
				// On success this updates the account, sets the subscribed flag, stores the
				// free-offer data and rebuilds the current tab so its offers reflect the
				// subscription.
				gsc.SendAsyncEventRequest("EVT_SUBNEWSLETTER", data, (obj)=>{
					gsc.StopTimer();
					Hashtable returnValues = GameSparksController.DictionaryToHashtable(obj);
					gsc.HandleCommonResponse(returnValues);
					
					if(!windowManager.HandleErrorWindow(returnValues)) return;
					windowManager.HideProgressIndicator();
					
					SWUserData.shared.UpdateAccountData(returnValues);
					windowManager.HandleSWMessagesWindow(returnValues);
					SWUserData.shared.hasSubscribedToNewsletter = true;
					SWVStoreData.shared.SetFreeOfferData(returnValues);
					UpdateContent();
				},false);
				
			}
		});
	}
}
