/*
 * Shows a paged window of game friends to whom the player can send lucky bags, or from whom the
 * player can ask for hearts, depending on giftRequestType, and sends the chosen ids through
 * GameSparks. When pop-in finishes, a random subset of the shared game friends list is prepared
 * and sorted by name, friends without a running timer are preselected, and the first page is
 * built. Pages of entries cloned from baseEntry are built on first visit, cached in htPages and
 * reactivated on later visits, while a coroutine loads profile pictures. Entries report checkbox
 * changes through ListElementToogled, which keeps selectedFriendsList and the send button in step.
 * Sending posts one event and, if the reply lists friend ids, a follow-up friend message request
 * before the window pops out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindowFriendGiftRequest : Window
{
	/// <summary>
	/// Entries per page; also the divisor for maxPages and the page's index range into listFriends.
	/// </summary>
	public int		maxFriendsPerPage = 10;

	public SWFriendGiftRequestType	giftRequestType;

	public tk2dTextMesh				textHeadline;

	public FriendGiftRequestElementController		baseEntry;
	public tk2dUIItem							buttonSend;
	public tk2dTextMesh							textSend;
	public tk2dUIItem							buttonSelectAll;
	public tk2dTextMesh							textSelectAll;
	/// <summary>
	/// Whether every friend without a running timer is currently selected; ToggleSelectAll flips
	/// it, and new entries copy it into their checkbox.
	/// </summary>
	bool										isSelectAll = false;
	public tk2dUIItem							buttonPrev;
	public tk2dUIItem							buttonNext;
	public tk2dTextMesh							textInfoFree;
	public tk2dTextMesh							textInfo;

	/// <summary>
	/// Friend hashtables from GetPreparedFriendsList; listFFECs holds every entry controller built
	/// so far, across all pages.
	/// </summary>
	ArrayList	listFriends;
	ArrayList	listFFECs;

	/// <summary>
	/// Maps a page number to the ArrayList of entry controllers built for it.
	/// </summary>
	Hashtable	htPages;
	public int			curPage = 0;
	int			maxPages;

	/// <summary>
	/// User id strings of the checked friends, sent as "gameFriends".
	/// </summary>
	ArrayList selectedFriendsList;

	// for displaying the image
	ResourceHolder _resHolder = null;
	/// <summary>
	/// Looks up the shared holder lazily and keeps retrying on each access until it is non-null.
	/// </summary>
	ResourceHolder resHolder {
		get {
			if (_resHolder == null) {
				_resHolder		= ResourceHolder.sharedHolder;
			}
			return _resHolder;
		}
	}

	public override void OnPopInFinished ()
	{
		GetFriendList();
	}


	public override void OnPopOutFinished ()
	{
		base.OnPopOutFinished ();		
	}


	/// <summary>
	/// Hides the template entry so only clones are shown, and hides the select-all and send buttons
	/// until a friend list exists.
	/// </summary>
	public override void Start()
	{
		base.Start();
		baseEntry.gameObject.SetActive(false);
		selectedFriendsList		= new ArrayList();

		if (buttonSelectAll != null)
			buttonSelectAll.gameObject.SetActive(false);
		if (buttonSend != null)
			buttonSend.gameObject.SetActive(false);

		textInfoFree.text = SWHelper.GetLocalizedString("FREE!");
		if (giftRequestType == SWFriendGiftRequestType.sendGiftBoxes) {
			textInfo.text = SWHelper.GetLocalizedString("Send Lucky Bag Description");
			textHeadline.text = SWHelper.GetLocalizedString("Send Lucky Bags!");
		} else {
			textInfo.text = SWHelper.GetLocalizedString("Ask for hearts Description");
			textHeadline.text = SWHelper.GetLocalizedString("Ask for Hearts!");
		}
	}


	public void FirstInit ()
	{
		listFFECs = new ArrayList();
		htPages = new Hashtable();
		// Last valid page index, e.g. 25 friends with 10 per page gives 24 / 10 = 2; an empty list
		// gives -1 / 10 = 0 with integer division.
		maxPages					= (listFriends.Count-1) / maxFriendsPerPage;

		ShowContent(curPage);
	}

	
	// show one page of friends
	public void ShowContent(int numberPage) {

		// Hides every entry on every page before showing or building the requested page.
		DeactivateAllElements();

		// do we have this page already?
		if (htPages.ContainsKey(numberPage)) {
			// show game objects
			ArrayList	listFFECs 	= (ArrayList)htPages[numberPage];
			// Reactivating also refreshes each entry's timer, because time has passed since the
			// page was built.
			ActivateElements(listFFECs);

			StartCoroutine(LoadProfilePictures(listFFECs));
		}
		else {
			// get new one
			baseEntry.gameObject.SetActive(true);
			// create
			Vector3 newEntryPosition	= baseEntry.transform.localPosition;
			// Zero marks the row spacing as not yet measured; it is measured once from the first
			// entry of the page.
			float baseHeight			= 0f;
			float baseWidth				= 4f;
			
			// The index range is taken from curPage, which every caller here passes as numberPage,
			// e.g. page 2 covers friends 20 to 29.
			int firstIndexInFacebookFriendsList		= maxFriendsPerPage*curPage;
			int lastIndexInFacebookFriendsList		= firstIndexInFacebookFriendsList+maxFriendsPerPage;

			ArrayList	newListFFECs	= new ArrayList();

			int i = 0;

			// Milliseconds elapsed since the stored timers were last valid; subtracting it gives
			// the time still remaining.
			long diffSinceLastFriendListQuery = TimeDifferenceBetweenLastGameFriendsListUpdateAndGameStart();
			int onEntryCount = 0;
			
			foreach (Hashtable ht in listFriends) {

				if (i>=firstIndexInFacebookFriendsList && i<lastIndexInFacebookFriendsList) {

					// The template is briefly active during cloning, so the clones start active.
					FriendGiftRequestElementController ffec = (FriendGiftRequestElementController)Instantiate(baseEntry);
					ffec.gameObject.transform.parent 			= baseEntry.gameObject.transform.parent;
					ffec.transform.localScale 					= baseEntry.transform.localScale;
					ffec.transform.localPosition 				= newEntryPosition;
					ffec.requestWindow							= this;
					ffec.checkbox.IsOn							= isSelectAll;
					ffec.userData								= ht;
				
					// check time!
					if ((giftRequestType == SWFriendGiftRequestType.sendGiftBoxes) && ht.ContainsKey("timeGiftGiftBox")) {
						// E.g. a stored 60000 ms with 15 s elapsed gives 45000 ms left.
						ffec.SetTimer(SWHelper.SafeLongCast(ht["timeGiftGiftBox"])-diffSinceLastFriendListQuery);
					}
					else if ((giftRequestType == SWFriendGiftRequestType.sendHeartRequest) && ht.ContainsKey("timeAskForHearts")) {
						ffec.SetTimer(SWHelper.SafeLongCast(ht["timeAskForHearts"])-diffSinceLastFriendListQuery);
					}
					else {
						ffec.SetTimer(0);
					}
					
					if (ht.ContainsKey("displayName")) {
						ffec.textName.text = (string)ht["displayName"];
					}
					
					if (ht.ContainsKey("profilePic")) {
						ffec.linkImage = (string)ht["profilePic"];
					}
					if (ht.ContainsKey("id")) {
						ffec.userId = SWHelper.SafeStringCast(ht["id"]);
					}
										
					tk2dSlicedSprite ss = ffec.spriteBackground;

					float textHeight;

					// calculating correct scaling for entry objects
					if (baseHeight == 0f) {
						
						// The renderer's world size divided by the window's world scale gives the
						// row step in local units, shortened by the factor 0.93.
						baseHeight	= ss.GetComponent<Renderer>().bounds.size.y*0.93f/
							SWHelper.GetWorldScale(base.gameObject).y;

						baseWidth	= ss.GetComponent<Renderer>().bounds.size.x*1f/
							SWHelper.GetWorldScale(base.gameObject).x;
					}

					// The name height is converted to world units so it can be compared with the
					// background's world height.
					textHeight 	=   ffec.textName.GetEstimatedMeshBoundsForString(ffec.textName.text).size.y 
						* SWHelper.GetWorldScale(base.gameObject).y;



					// 	scale the entry down if the user name is higher than the background
					if (textHeight > ss.GetComponent<Renderer>().bounds.size.y)
					{
						// The y scale is the background height divided by the name height, so a
						// name twice as tall halves the entry's height.
						ffec.transform.localScale = new Vector3(
							ffec.transform.localScale.x, 
							ss.GetComponent<Renderer>().bounds.size.y/textHeight,
							ffec.transform.localPosition.z);					
					}

					onEntryCount++;
					// With five entries per column, every fifth entry moves the next position back
					// to the template's top and one baseWidth to the right, so entries 6 to 10
					// form a second column.
					if (onEntryCount % 5 == 0) {
						newEntryPosition		= baseEntry.transform.localPosition;
						newEntryPosition += new Vector3(baseWidth, 0f, 0f);
					}
					else {
						newEntryPosition		= newEntryPosition + new Vector3(0f, -baseHeight, 0f);
					}
					
					newListFFECs.Add(ffec);
					// Also recorded in listFFECs so paging, select-all and OnDestroy can reach
					// entries of every page.
					listFFECs.Add(ffec);
				}
				i++;
				
			}
			
			// save current one
			htPages.Add(curPage, newListFFECs);
			
			// hide entry itself again
			baseEntry.gameObject.SetActive(false);
			
			// start loading pictures
			StartCoroutine(LoadProfilePictures(newListFFECs));
		}
	}

	void DeactivateAllElements()
	{
		if (listFFECs != null) {
			foreach (FriendGiftRequestElementController ffec in listFFECs) {
				ffec.gameObject.SetActive(false);
			}
		}
	}

	void ActivateElements(ArrayList list)
	{
		foreach (FriendGiftRequestElementController ffec in list) {
			ffec.gameObject.SetActive(true);
			UpdateFriendElement(ffec);
		}
	}

	void UpdateFriendElement(FriendGiftRequestElementController fgrec)
	{
		// Recomputes the entry's remaining time from its friend data, using the same rule as page
		// building.
		long diffSinceLastFriendListQuery = TimeDifferenceBetweenLastGameFriendsListUpdateAndGameStart();
		
		if ((giftRequestType == SWFriendGiftRequestType.sendGiftBoxes) && fgrec.userData.ContainsKey("timeGiftGiftBox")) {
			fgrec.SetTimer(SWHelper.SafeLongCast(fgrec.userData["timeGiftGiftBox"])-diffSinceLastFriendListQuery);
		}
		else if ((giftRequestType == SWFriendGiftRequestType.sendHeartRequest) && fgrec.userData.ContainsKey("timeAskForHearts")) {
			fgrec.SetTimer(SWHelper.SafeLongCast(fgrec.userData["timeAskForHearts"])-diffSinceLastFriendListQuery);
		}
		else {
			fgrec.SetTimer(0);
		}
	}

	long TimeDifferenceBetweenLastGameFriendsListUpdateAndGameStart()
	{
		// realtimeSinceStartup and the stored update time are both seconds, so e.g. 130.5 - 100.0
		// gives 30500 ms.
		return (long)(
			(UnityEngine.Time.realtimeSinceStartup-SWGM.shared.timeLastGameFriendsListUpdate)*1000f);
	}
	
	IEnumerator LoadProfilePictures(ArrayList list) {
		foreach (FriendGiftRequestElementController ffec in list) {
			
			// Entries without a link, or that already have an avatar from an earlier visit, are
			// skipped.
			if (!string.IsNullOrEmpty(ffec.linkImage) && (ffec.spriteImage == null))
			{
				WWW								www 	= null;
				Texture							tex		= 
					resHolder != null? resHolder.GetTextureFromTemporaryContainer(ffec.linkImage) : null;

				// A texture cached under the same link is reused; otherwise it is downloaded and
				// cached for later entries.
				if (tex == null) {
					www				= new WWW(ffec.linkImage);
					yield return www;
					
					tex 			= www.texture;
					
					if (resHolder != null) {
						resHolder.AddTextureToTemporaryContainer(tex, ffec.linkImage);
					}
				}
				
				// The sprite's pivot is the texture's centre, so it sits centred on the
				// placeholder.
				GameObject newAvatar 		= tk2dBaseSprite.CreateFromTexture<tk2dSprite>(
					tex,
					tk2dSpriteCollectionSize.Explicit(10, 640),
					new Rect(0, 0, tex.width, tex.height),
					new Vector2(0.5f*tex.width, 0.5f*tex.height));
				
				newAvatar.transform.parent						= ffec.goImagePlaceHolder.transform;

				newAvatar.transform.localScale					= Vector3.one;
				// A small negative z places the avatar in front of the placeholder.
				newAvatar.transform.localPosition				= new Vector3(0f, 0f, -0.1f);
				ffec.spriteImage									= newAvatar.GetComponent<tk2dSprite>();
				
				// Only a downloaded request is disposed; a cached texture needs none.
				if (www != null)
					www.Dispose();
			}
		}
	}
	
	#region GameSparks
	
	void GetFriendList() {
	
		// listFriends must be set before ToggleSelectAll reads it and before FirstInit builds
		// pages.
		listFriends					= GetPreparedFriendsList();

		if (buttonSelectAll != null)
			buttonSelectAll.gameObject.SetActive(true);
		// isSelectAll starts false, so this call selects every friend without a running timer and
		// sets it to true, making the first page's checkboxes start checked; no entries exist yet,
		// so none are updated here.
		ToggleSelectAll();
		
		FirstInit();
	}
	
	ArrayList GetPreparedFriendsList()
	{
		// Copies the shared list so picking friends can remove them without changing the shared
		// data.
		ArrayList gameFriendsList = new ArrayList();
		// add freshly added (game) friends
		if ((SWUserData.shared.listGameFriends != null) && (SWUserData.shared.listGameFriends.Count > 0)) {
			ArrayList tempGameFriends = new ArrayList();
			foreach (Hashtable ht in SWUserData.shared.listGameFriends) {
				tempGameFriends.Add(ht);
			}
			gameFriendsList.AddRange(tempGameFriends);
		}
		
	    ArrayList retVal = new ArrayList();
		// take the limit (a number of friends per fb call)
		int limit = Mathf.Min(gameFriendsList.Count, SWGM.constants.maxFacebookRequests);
		for (int i=0; i<limit; i++) {
			// get random friend
			Hashtable randomFriend = (Hashtable)gameFriendsList[UnityEngine.Random.Range(0, gameFriendsList.Count)];
			retVal.Add(randomFriend);				
			// Removing each pick means no friend is chosen twice.
			gameFriendsList.Remove(randomFriend);
		}
		retVal.Sort(new NameCompare());
				
		return retVal;
	}

	/// <summary>
	/// Orders friend hashtables by their "displayName" values with string.CompareTo.
	/// </summary>
	class NameCompare : IComparer {
		public NameCompare()
		{
		}
		public int Compare(object x, object y) {
        	string stringX = SWHelper.SafeStringCast(((Hashtable)x)["displayName"]);
			string stringY = SWHelper.SafeStringCast(((Hashtable)y)["displayName"]);
            return stringX.CompareTo(stringY);
		}
	}

	void GameSparks_sendGiftRequest() {
		SendGiftRequest();
	}

	/// <summary>
	/// Holds the gift reply when it lists friends to message; SendMessageToGameFriends reads its
	/// ids.
	/// </summary>
	Hashtable htTemporaryResponse;

	void SendGiftRequest() {
		htTemporaryResponse		= null;
		string messageType 					= (giftRequestType == SWFriendGiftRequestType.sendGiftBoxes) ? "giftGiftBox" : "askForHearts";
		string timeId						= (giftRequestType == SWFriendGiftRequestType.sendGiftBoxes) ? "timeGiftGiftBox" : "timeAskForHearts";
		
		// This is the same ArrayList object as selectedFriendsList, not a copy.
		ArrayList gameFriends				= selectedFriendsList;
		Hashtable eventAttributes			= new Hashtable();
		eventAttributes.Add("messageType", 	messageType);
		eventAttributes.Add("gameFriends", 	gameFriends);

		GameSparksController gsc 			= GameSparksController.current;
		gsc.StartEventTimer("EVT_GIFTREQUEST");

		windowManager.ShowProgressIndicator();
		gsc.SendAsyncEventRequest("EVT_GIFTREQUEST", eventAttributes, delegate(IDictionary<string, object> obj) {
			gsc.StopTimer();
			Hashtable resultMap 			= GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(resultMap);
			// When the error window handles the reply, the callback returns here and nothing below
			// runs.
			if (!windowManager.HandleErrorWindow(resultMap)) return;

			windowManager.HideProgressIndicator();					
			SWDebug.Log("Message Sent");
			
			if (resultMap.ContainsKey("scriptData")) {
				Hashtable scriptData		= 	(Hashtable)resultMap["scriptData"];
				if ((scriptData != null) && scriptData.ContainsKey("tRem")) {
					// tRem is the server's remaining time, stored for every friend just sent to.
					int timeVal 			= SWHelper.SafeIntCast(scriptData["tRem"]);
					
					SWDebug.Log("remTime:"+timeVal);
					// Stored timers of all friends are rebased to now before the update time is reset.
					long diffSinceLastFriendListQuery = TimeDifferenceBetweenLastGameFriendsListUpdateAndGameStart();
					if (SWUserData.shared.listGameFriends != null) {
						foreach (Hashtable ht in SWUserData.shared.listGameFriends) {
							// E.g. a stored 60000 ms with 20 s elapsed becomes 40000; after the
							// update time is reset below, elapsed is 0 and 40000 is still shown.
							foreach (string key in new string[] {"timeGiftGiftBox", "timeAskForHearts"}) {
								if (ht.ContainsKey(key)) {
									ht[key] = SWHelper.SafeLongCast(ht[key]) - diffSinceLastFriendListQuery;
								}
							}
						}
					}
					foreach (string userId in gameFriends) {
						Hashtable gameFriendData 		= SWUserData.shared.GetGameFriendData(userId);
						if(gameFriendData.ContainsKey(timeId)) { 
							gameFriendData.Remove(timeId); 
						}
						// The old entry is removed first because Hashtable.Add throws on an
						// existing key.
						gameFriendData.Add(timeId, timeVal);
						
						SWUserData.shared.SetRemainingTimer(userId, timeId, timeVal);
					}
					
					// Must follow the rebasing above; the timers are now relative to this moment.
					SWGM.shared.timeLastGameFriendsListUpdate = UnityEngine.Time.realtimeSinceStartup;

					// update leaderboard for game friends
					if (SWGM.shared.ssc != null)
						SWGM.shared.ssc.ForceLeaderboardUpdate();
					
					// maybe we have to send a message to users
					if (scriptData.ContainsKey("gameFriends")) {
						htTemporaryResponse	= resultMap;
					}
				}
			}
			SWUserData.shared.UpdateAccountData(resultMap);
			windowManager.HandleSWMessagesWindow(resultMap);

			// Either the follow-up message request closes the window on success, or it closes
			// here.
			if (htTemporaryResponse != null)
				GameSparks_SendMessageToGameFriends();
			else
				popOut();
		}, false);
	}

	void GameSparks_SendMessageToGameFriends() {
		SendMessageToGameFriends();
	}
	
	void SendMessageToGameFriends() {
		// Reads the ids from the reply saved by SendGiftRequest; it is only called when that reply
		// contained them.
		ArrayList gameFriends				= 
			(ArrayList)((Hashtable)htTemporaryResponse["scriptData"])["gameFriends"];
		Hashtable eventAttributes			= new Hashtable();
		eventAttributes.Add("@class", 		".SendFriendMessageRequest");
		eventAttributes.Add("friendIds", 	gameFriends);
		if (giftRequestType == SWFriendGiftRequestType.sendGiftBoxes)
			eventAttributes.Add("message",	"giftGiftBox");
		else if (giftRequestType == SWFriendGiftRequestType.sendHeartRequest)
			eventAttributes.Add("message",	"askForHearts");

		GameSparksController gsc 			= GameSparksController.current;
		gsc.StartTimer(eventAttributes);

		windowManager.ShowProgressIndicator();
		gsc.SendAsyncRequest(eventAttributes, delegate(IDictionary<string, object> obj) {
			gsc.StopTimer();
			Hashtable resultMap 			= GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(resultMap);
			// This overload also gets the window's game object and this method's name.
			if (!windowManager.HandleErrorWindow(
				resultMap,
				base.gameObject,
				"SendMessageToGameFriends",
				null,
				0
				)) return;
			
			windowManager.HideProgressIndicator();
			SWUserData.shared.UpdateAccountData(resultMap);
			windowManager.HandleSWMessagesWindow(resultMap);
			popOut();
		});
	}
	
	#endregion
	
	#region Button Events
	void UpdateSendButton() {
		// The label shows the number of selected friends, e.g. 3 selected gives the key's #count#
		// replaced with 3.
		if (selectedFriendsList.Count > 0) {
			buttonSend.gameObject.SetActive(true);
			
			string key = (giftRequestType == SWFriendGiftRequestType.sendGiftBoxes) ? "send to #count# friends" : "ask #count# friends";

			textSend.text = SWHelper.GetLocalizedPlaceholderExchangedString(key, 
			                              new Hashtable() { {"#count#", selectedFriendsList.Count} });
		}
		else {
			buttonSend.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The list changes only when the checkbox state differs from it, so an id is never added
	/// twice.
	/// </summary>
	public void ListElementToogled(string userId, bool isOn)
	{
		if (selectedFriendsList.Contains(userId) && !isOn) {
			selectedFriendsList.Remove(userId);
		}
		else if (!selectedFriendsList.Contains(userId) && isOn) {
			selectedFriendsList.Add(userId);
		}
		UpdateSendButton();
	}
	
	/// <summary>
	/// The selection is rebuilt from scratch, branching on the state before the flip at the end.
	/// </summary>
	void ToggleSelectAll()
	{
		selectedFriendsList.Clear();
		
		if(isSelectAll) {
			// Only entries whose checkbox object is active are unchecked.
			if (listFFECs != null) {
				foreach (FriendGiftRequestElementController ffec in listFFECs) {
					if (ffec.checkbox.gameObject.activeSelf) {
						ffec.checkbox.IsOn = false;
					}
				}
			}
			textSelectAll.text = SWHelper.GetLocalizedString("Select All");
		}
		else {
			long diffSinceLastFriendListQuery = TimeDifferenceBetweenLastGameFriendsListUpdateAndGameStart();
			
			// Covers all prepared friends, including those on pages not yet built.
			foreach (Hashtable ht in listFriends) {
				// don't select friends who have a timer
				if ((giftRequestType == SWFriendGiftRequestType.sendGiftBoxes) && 
				    ht.ContainsKey("timeGiftGiftBox") && 
				    (SWHelper.SafeLongCast(ht["timeGiftGiftBox"])-diffSinceLastFriendListQuery)>0) {
					
				}
				else if ((giftRequestType == SWFriendGiftRequestType.sendHeartRequest) && 
				    ht.ContainsKey("timeAskForHearts") && 
				    (SWHelper.SafeLongCast(ht["timeAskForHearts"])-diffSinceLastFriendListQuery)>0) {
					
				}
				else {
					// select only friends without timer
					if (ht.ContainsKey("id")) {
						selectedFriendsList.Add(SWHelper.SafeStringCast(ht["id"]));
					}
				}
			}
			// update active elements
			if (listFFECs != null) {
				// Timers are refreshed before checking, and only entries with an active checkbox
				// are checked.
				foreach (FriendGiftRequestElementController ffec in listFFECs) {
					UpdateFriendElement(ffec);
					if (ffec.checkbox.gameObject.activeSelf) {
						ffec.checkbox.IsOn = true;
					}
				}
			}
			textSelectAll.text = SWHelper.GetLocalizedString("Unselect All");
		}
		isSelectAll = !isSelectAll ;
		UpdateSendButton();
	}
	
	void ButtonCallbackClose() {
		if (selectedFriendsList != null) selectedFriendsList.Clear();
		popOut();
	}
	
	void ButtonCallbackNext() {
		// Paging wraps around: with maxPages 2, next from page 2 goes to 0, and previous from 0
		// goes to 2.
		if (curPage<maxPages) {
			curPage++;
		}
		else {
			curPage = 0;
		}
		ShowContent(curPage);
	}
	
	void ButtonCallbackPrevious() {
		if (curPage==0) {
			curPage = maxPages;
		}
		else {
			curPage--;
		}
		ShowContent(curPage);
	}
	
	void ButtonCallbackSend() {
		GameSparks_sendGiftRequest();
	}
	#endregion
	
	#region dealloc
	// needs some explicit destroying of reference to tk2dSprite. 
	//Otherwise it will not be garbage collected because of events attached in tk2dSprite.Start()
	public override void OnDestroy(){
		// Only entries whose avatar has loaded have a sprite to release.
		if (listFFECs != null && listFFECs.Count > 0) {
			foreach (FriendGiftRequestElementController ffec in listFFECs) {
				if (ffec.spriteImage != null) {
					Destroy(ffec.spriteImage.Collection.gameObject);
				}
			}
		}
		base.OnDestroy();
	}
	#endregion
}
