/*
 * Shows a paged grid of checkbox entries for sending lucky bags or asking for hearts, then sends
 * the request for the chosen friends. After the pop-in, GetFriendList builds a random, name-sorted
 * subset of the shared game friends and selects all of them. FirstInit then builds the first page.
 * ShowContent clones one entry per friend from baseEntry, caches each page's entries in htPages,
 * and starts LoadProfilePictures to fetch pictures. Selection is kept as Facebook ids in
 * selectedFriendsList. Send hands the selection and the name GameSparks_sendGiftRequest to
 * FacebookController; that path posts an event, stores the returned timers, may message game
 * friends, and closes the window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WindowFacebookRequest : Window {

	public SWFacebookRequestType fbRequestType;
	public tk2dTextMesh textHeadline;

	public FacebookFriendElementController baseEntry;
	public tk2dTextMesh textLoading;
	
	public tk2dUIItem buttonClose;
	public tk2dTextMesh textClose;
	
	public tk2dUIItem buttonSend;
	public tk2dTextMesh textSend;
	
	public tk2dUIItem buttonSelectAll;
	public tk2dTextMesh textSelectAll;
	/// <summary>
	/// Starts false, so the first ToggleSelectAll selects everyone; each toggle flips it at the
	/// end. Entries built later start with their checkbox in this state.
	/// </summary>
	private bool isSelectAll = false;
	
	public tk2dUIItem buttonPrev;
	public tk2dUIItem buttonNext;
	
	public tk2dTextMesh textInfoFree;
	
	public tk2dTextMesh textInfo;
	
	/// <summary>
	/// With the layout in ShowContent starting a new column after every fifth entry, ten per page
	/// gives two columns of five.
	/// </summary>
	[HideInInspector] public int maxFriendsPerPage = 10;
	
	private ArrayList listFriends;
	private ArrayList listFFECs;
	/// <summary>
	/// Maps a page number to the ArrayList of entries built for it, so each page is instantiated
	/// only once and later visits just reactivate it.
	/// </summary>
	private Hashtable htPages;
	[HideInInspector] public int curPage = 0;
	/// <summary>
	/// Zero-based index of the last page: 23 friends gives (23-1)/10 = 2, so pages 0 to 2. With
	/// zero friends, (0-1)/10 truncates to 0.
	/// </summary>
	private int maxPages;

	/// <summary>
	/// Holds Facebook id strings rather than game ids; SendGiftRequest splits them into game
	/// friends and non-game friends.
	/// </summary>
	private ArrayList selectedFriendsList;
	
	private ResourceHolder _resHolder;
	private ResourceHolder resHolder {
		get {
			if (_resHolder == null) {
				_resHolder = ResourceHolder.sharedHolder;
			}
			return _resHolder;
		}
	}
	
	/// <summary>
	/// Set only when the gift response's scriptData carries gameFriends; it decides whether a
	/// follow-up friend message is sent before closing.
	/// </summary>
	private Hashtable htTemporaryResponse = null;
	#region Window methods

	public override void OnPopInFinished ()
	{
		GetFriendList();
	}

	public override void OnPopOutFinished ()
	{
		base.OnPopOutFinished ();
	}
	
	public override void Start() {
		base.Start ();
		
		// baseEntry is only a template: it stays hidden except while ShowContent clones it.
		baseEntry.gameObject.SetActive(false);
		
		selectedFriendsList = new ArrayList();
		
		if (textClose != null) {
			textClose.text = SWHelper.GetLocalizedString("Close");
			SWHelper.AdjustHorizontalTextSize(textClose,3.4f,false,false);
		}
		if (buttonSelectAll != null) {
			buttonSelectAll.gameObject.SetActive(false);
		}
		if (buttonSend != null) {
			buttonSend.gameObject.SetActive(false);
		}
		
		textLoading.text = SWHelper.GetLocalizedString("getting friendslist");
		textInfoFree.text = SWHelper.GetLocalizedString("FREE!");
		if (fbRequestType == SWFacebookRequestType.sendGiftBoxes) {
			textInfo.text = SWHelper.GetLocalizedString("Send Lucky Bag Description");
			textHeadline.text = SWHelper.GetLocalizedString("Send Lucky Bags!");
		}
		else {
			textInfo.text = SWHelper.GetLocalizedString("Ask for hearts Description");
			textHeadline.text = SWHelper.GetLocalizedString("Ask for Hearts!");
		}
	}
	
	/// <summary>
	/// Needs listFriends to be set first. It discards the entry caches and builds the page at
	/// curPage.
	/// </summary>
	public void FirstInit() {
		listFFECs = new ArrayList();
		htPages = new Hashtable();
		maxPages = ((listFriends.Count -1) / maxFriendsPerPage);
		ShowContent(curPage);
	}
	
	public void ShowContent(int numberPage) {
		DeactivateAllElements();
		// A cached page is reused. LoadProfilePictures skips entries whose spriteImage is already
		// set, so only pictures that are still missing get fetched.
		if (htPages.ContainsKey(numberPage)) {
			ArrayList curList = (ArrayList)htPages[numberPage];
			ActivateElements(curList);
			StartCoroutine(LoadProfilePictures(curList));
		}
		else {
			baseEntry.gameObject.SetActive(true);
			Vector3 curPos = baseEntry.transform.localPosition;
			float curY = 0;
			float stepY = 0;
			float stepX = 4;
			float gridSpacingX = 0;
			// The slice uses curPage, not numberPage; every caller passes curPage. For curPage 1
			// the indices are 10 to 19.
			int countStart = (maxFriendsPerPage*curPage);
			int countStop = countStart + maxFriendsPerPage;
			ArrayList curList = new ArrayList();
			int count=0;
			int inlineCount = 0;
			foreach (Hashtable curHt in listFriends) {
				if (count >= countStart && count < countStop) {			
					
					FacebookFriendElementController curFFEC = Instantiate(baseEntry) as FacebookFriendElementController;
					curFFEC.gameObject.transform.parent = baseEntry.gameObject.transform.parent;
					curFFEC.transform.localScale = baseEntry.transform.localScale;
					curFFEC.transform.localPosition = curPos;
					curFFEC.requestWindow = this;
					// The first page is built after ToggleSelectAll has already flipped
					// isSelectAll to true, so its entries appear checked, matching the filled
					// selection.
					curFFEC.checkbox.IsOn = isSelectAll;
					
					if (curHt.ContainsKey("displayName")) {
						curFFEC.textName.text = (string)curHt["displayName"];
					}
					if (curHt.ContainsKey("profilePic")) {
						curFFEC.linkImage = (string)curHt["profilePic"];
					}
					// Prefers externalIds.FB. Otherwise it strips an "FB:" prefix from id, so
					// "FB:123" becomes "123"; ids without that prefix leave facebookId unset.
					if (curHt.ContainsKey("externalIds") && ((Hashtable)(curHt["externalIds"])).ContainsKey("FB")) {
						curFFEC.facebookId = SWHelper.SafeStringCast(((Hashtable)curHt["externalIds"])["FB"]);
					}
					else if (curHt.ContainsKey("id")) {
						string curId = (string)curHt["id"];
						if (curId.StartsWith("FB:")) {
							curFFEC.facebookId = curId.Substring(3);
						}
					}
					
					tk2dSlicedSprite backSprite = curFFEC.spriteBackground;
					float curTextCalcHeight;
					// A zero stepY marks the first entry of this build. The row step is 93% of the
					// background height, and the column step is its full width. Both are divided
					// by the window's world scale to get local units.
					if (stepY == 0) {
						stepY = backSprite.GetComponent<Renderer>().bounds.size.y * 0.93f / SWHelper.GetWorldScale(this.gameObject).y;
						gridSpacingX = backSprite.GetComponent<Renderer>().bounds.size.x * 1.0f / SWHelper.GetWorldScale(this.gameObject).x;
						curTextCalcHeight = backSprite.GetComponent<Renderer>().bounds.size.y * 0.93f / SWHelper.GetWorldScale(this.gameObject).y;
					}
					
					// When the estimated name height exceeds the background height, the entry's y
					// scale becomes their ratio. A background of 0.5 and a text height of 1.0
					// gives a y scale of 0.5.
					curTextCalcHeight = curFFEC.textName.GetEstimatedMeshBoundsForString(curFFEC.textName.text).size.y * SWHelper.GetWorldScale(this.gameObject).y;
					float displayTextHeight = curTextCalcHeight;
					if (displayTextHeight > backSprite.GetComponent<Renderer>().bounds.size.y) {
						curFFEC.transform.localScale = new Vector3(curFFEC.transform.localScale.x,
						                                           backSprite.GetComponent<Renderer>().bounds.size.y / curTextCalcHeight,
						                                           curFFEC.transform.localPosition.z);
					}
					
					curY += stepY;
					
					inlineCount++;
					// Entries 1 to 5 go down one column. After the fifth, the position resets to
					// the template's top, shifted one column right, so entries 6 to 10 form a
					// second column.
					if (inlineCount % 5 == 0) {
						curPos = baseEntry.transform.localPosition;
						curPos += new Vector3(gridSpacingX,0,0);
					}
					else {
						curPos += new Vector3(0,-stepY,0);
					}
					
					curList.Add(curFFEC);
					listFFECs.Add(curFFEC);
				}
				count++;
			}
			// Cached under curPage so that returning to this page takes the branch above.
			htPages.Add(curPage,curList);
			baseEntry.gameObject.SetActive(false);
			StartCoroutine(LoadProfilePictures(curList));
		}
		
	}
	
	private void DeactivateAllElements() {
		if (listFFECs != null) {
			foreach (FacebookFriendElementController curFFEC in listFFECs) {
				curFFEC.gameObject.SetActive(false);
			}
		}
	}
	
	private void ActivateElements(ArrayList list) {
		foreach (FacebookFriendElementController curFFEC in list) {
			curFFEC.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Runs as a coroutine and downloads pictures one after another. Textures are cached in the
	/// shared resource holder, keyed by URL, so a repeated link is not fetched again.
	/// </summary>
	IEnumerator LoadProfilePictures(ArrayList list) {
		foreach (FacebookFriendElementController curFFEC in list) {
			if (!string.IsNullOrEmpty(curFFEC.linkImage) && curFFEC.spriteImage == null) {
				WWW imageUrlRequest = null;
				Texture tex = resHolder != null ? resHolder.GetTextureFromTemporaryContainer(curFFEC.linkImage) : null;
				if (tex == null) {
					imageUrlRequest = new WWW(curFFEC.linkImage);
					yield return imageUrlRequest;
					tex = imageUrlRequest.texture;
					if (resHolder != null) {
						resHolder.AddTextureToTemporaryContainer(tex, curFFEC.linkImage);
					}
				}
				// Builds a sprite covering the whole texture, anchored at its centre. It is
				// parented to the entry's placeholder and placed slightly in front at z -0.1.
				GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(tex,tk2dSpriteCollectionSize.Explicit(10,640),new Rect(0,0,tex.width,tex.height),new Vector2(0.5f*tex.width,0.5f*tex.height));
				go.transform.parent = curFFEC.goImagePlaceHolder.transform;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = new Vector3(0f, 0f, -0.1f);
				curFFEC.spriteImage = go.GetComponent<tk2dSprite>();
				// Only a freshly created WWW is disposed; a cached texture needs no request.
				if (imageUrlRequest != null) {
					imageUrlRequest.Dispose();
				}
			}
		}
	}
	
	/// <summary>
	/// Sends a ListInviteFriendsRequest and, based on the request type, reads the matching
	/// nonfriends table from scriptData. When HandleErrorWindow returns false, the callback stops
	/// before building the list.
	/// </summary>
	private void GameSparks_getInviteGameFriendsList () {
		Hashtable request = new Hashtable();
		request.Add("@class", ".ListInviteFriendsRequest");
		windowManager.ShowProgressIndicator();
		GameSparksController gsc = GameSparksController.current;
		gsc.StartTimer(request);
		gsc.SendAsyncRequest(request, delegate (IDictionary<string, object> obj) {
			gsc.StopTimer();
			Hashtable response = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(response);
			windowManager.HideProgressIndicator();
			if (!WindowManager.current.HandleErrorWindow(response)) {
				return;
			}
			Hashtable htFriendList = null;
			if (response.ContainsKey("scriptData")) {
				Hashtable sd = (Hashtable)response["scriptData"];
				if (fbRequestType == SWFacebookRequestType.sendGiftBoxes) {
					if (sd != null && sd.ContainsKey("nonfriendsGiftGiftBox")) {
						htFriendList = (Hashtable)((Hashtable)response["scriptData"])["nonfriendsGiftGiftBox"];
					}
				}
				else if (fbRequestType == SWFacebookRequestType.sendHeartRequest) {
					if (sd != null && sd.ContainsKey("nonfriendsAskForHearts")) {
						htFriendList = (Hashtable)((Hashtable)response["scriptData"])["nonfriendsAskForHearts"];
					}
				}
			}
			listFriends = GetPreparedFriendsList(null, htFriendList);
			
			if (buttonSelectAll != null) {
				buttonSelectAll.gameObject.SetActive(true);
			}
			ToggleSelectAll();
			FirstInit();
			textLoading.gameObject.SetActive(false);
		});
	}
	
	/// <summary>
	/// Builds the list at once from the shared game friends. ToggleSelectAll runs before FirstInit;
	/// at that point listFFECs may still be null, which ToggleSelectAll allows.
	/// </summary>
	private void GetFriendList() {
		listFriends = GetPreparedFriendsList(null, null);
		if (buttonSelectAll != null) {
			buttonSelectAll.gameObject.SetActive(true);
		}
		ToggleSelectAll();
		FirstInit();
		textLoading.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Drops sourceList entries whose id, minus its first three characters, matches a key of
	/// htExclude. It then collects game friends that have no active timer for this request type,
	/// adds sourceList, and samples randomly up to maxFacebookRequests. The result is sorted by
	/// display name.
	/// </summary>
	private ArrayList GetPreparedFriendsList(ArrayList sourceList, Hashtable htExclude) {
		// Exclude nonfriends in htExclude from sourceList:
		if (htExclude != null && sourceList != null) {
			foreach (string curId in htExclude.Keys) {
				Hashtable curHt = null;
				foreach (Hashtable htData in sourceList) {
					string curFbId = SWHelper.SafeStringCast(htData["id"]).Substring(3);
					if (curFbId.Equals(curId)) {
						curHt = htData;
						break;
					}
				}
				if (curHt != null) {
					sourceList.Remove(curHt);
				}
			}
		}
	
		ArrayList fullList = new ArrayList();
		if (SWUserData.shared.listGameFriends != null && SWUserData.shared.listGameFriends.Count > 0) {
			// Restriction to filter users with a timer
			ArrayList noTimerGameFriends = new ArrayList();
			foreach (Hashtable htGameFriend in SWUserData.shared.listGameFriends) {
				// A timer key on a game friend means this request type is still cooling down for
				// them. The && binds tighter than ||, so each request type is checked only against
				// its own key.
				if (fbRequestType == SWFacebookRequestType.sendGiftBoxes && htGameFriend.ContainsKey("timeGiftGiftBox") ||
				    (fbRequestType == SWFacebookRequestType.sendHeartRequest && htGameFriend.ContainsKey("timeAskForHearts"))) {
					continue;
				}
				noTimerGameFriends.Add(htGameFriend);
			}
			fullList.AddRange(noTimerGameFriends);
		}
		if (sourceList != null) {
			fullList.AddRange(sourceList);
		}
		
		ArrayList preparedFriendList = new ArrayList();
		// Sampling is done without replacement: each pick is removed from fullList, so the range
		// shrinks. Thirty candidates with a limit of 20 yield 20 distinct entries.
		for (int i=0, maxCount = Mathf.Min(fullList.Count,SWGM.constants.maxFacebookRequests);i < maxCount;i++) {
			Hashtable curHt = (Hashtable)fullList[UnityEngine.Random.Range(0,fullList.Count)];
			preparedFriendList.Add(curHt);
			fullList.Remove(curHt);
		}
		
		// Sorting:
		preparedFriendList.Sort(new NameCompare());
		
		return preparedFriendList;	
	}
	
	/// <summary>
	/// Orders friend hashtables by their displayName values using string.CompareTo.
	/// </summary>
	private class NameCompare : IComparer {
		public NameCompare() {}
		
		public int Compare(object x, object y) {
			string xName = SWHelper.SafeStringCast(((Hashtable)x)["displayName"]);
			string yName = SWHelper.SafeStringCast(((Hashtable)y)["displayName"]);
			return xName.CompareTo(yName);
		}
	}
	
	/// <summary>
	/// Maps selected Facebook ids to game-friend ids and drops ids with no game-friend entry.
	/// GetNonGameFriendsFacebookIds keeps exactly the dropped ones, so the two split the selection.
	/// </summary>
	private ArrayList GetGameFriendsIds(ArrayList source) {
		ArrayList gameFriendsIds = new ArrayList();
		foreach (string curFacebookId in source) {
			Hashtable curHtFriendEntry = SWUserData.shared.GetGameFriendDataByFacebookId(curFacebookId);
			
			if (curHtFriendEntry != null) {
				gameFriendsIds.Add(SWHelper.SafeStringCast(curHtFriendEntry["id"]));
			}
		}
		return gameFriendsIds;
	}
	
	private ArrayList GetNonGameFriendsFacebookIds(ArrayList source) {
		ArrayList nonGameFriendsIds = new ArrayList();
		foreach (string curFacebookId in source) {
			Hashtable curHtFriendEntry = SWUserData.shared.GetGameFriendDataByFacebookId(curFacebookId);
			
			if (curHtFriendEntry == null) {
				nonGameFriendsIds.Add(curFacebookId);
			}
		}
		return nonGameFriendsIds;
	}
	
	private void GameSparks_sendGiftRequest() {
		SendGiftRequest();
	}
	
	/// <summary>
	/// Posts EVT_GIFTREQUEST with the message type, the game-friend ids and the non-game Facebook
	/// ids. The type also picks the timer key written back on success.
	/// </summary>
	private void SendGiftRequest() {
		htTemporaryResponse = null;
		string messageType = fbRequestType == SWFacebookRequestType.sendGiftBoxes ? "giftGiftBox" : "askForHearts";
		string timeId = fbRequestType == SWFacebookRequestType.sendGiftBoxes ? "timeGiftGiftBox" : "timeAskForHearts";
		ArrayList gameFriends = GetGameFriendsIds(selectedFriendsList);
		Hashtable request = new Hashtable();
		request.Add("messageType", messageType);
		request.Add("gameFriends", gameFriends);
		request.Add("nongameFriends", GetNonGameFriendsFacebookIds(selectedFriendsList));
		GameSparksController gsc = GameSparksController.current;
		windowManager.ShowProgressIndicator();
		gsc.StartEventTimer("EVT_GIFTREQUEST");
		gsc.SendAsyncEventRequest("EVT_GIFTREQUEST", request, delegate (IDictionary<string, object> obj) {
			gsc.StopTimer();
			Hashtable response = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(response);
			if (!windowManager.HandleErrorWindow(response)) {
				return;
			}
			SWDebug.Log("Message Sent");
			if (response.ContainsKey("scriptData")) {
				Hashtable sd = (Hashtable)response["scriptData"];
				// tRem is applied to every game friend that was sent the request, replacing any
				// existing timer key. GetPreparedFriendsList then filters those friends out until
				// the timer is gone.
				if (sd != null && sd.ContainsKey("tRem")) {
					int remainingTimer = SWHelper.SafeIntCast(sd["tRem"]);
					SWDebug.Log ("remTime:"+remainingTimer);
					foreach(string curGameFriendId in gameFriends) {
						Hashtable curGameFriend = SWUserData.shared.GetGameFriendData(curGameFriendId);
						if (curGameFriend.ContainsKey(timeId)) {
							curGameFriend.Remove(timeId);
						}
						curGameFriend.Add(timeId,remainingTimer);
						SWUserData.shared.SetRemainingTimer(curGameFriendId,timeId,remainingTimer);
					}
					if (SWGM.shared.ssc != null) {
						SWGM.shared.ssc.ForceLeaderboardUpdate();
					}
					// gameFriends is checked only inside the tRem branch, so a response without
					// tRem never triggers the follow-up message.
					if (sd.ContainsKey("gameFriends")) {
						htTemporaryResponse = response;
					}
				}
			}
			windowManager.HideProgressIndicator();
			
			SWUserData.shared.UpdateAccountData(response);
			windowManager.HandleSWMessagesWindow(response);
			// Either chains into the friend message, which closes the window when it succeeds, or
			// closes right away.
			if (htTemporaryResponse != null) {
				GameSparks_SendMessageToGameFriends();
			}
			else {
				popOut();
			}
		}, false);
	}

	private void GameSparks_SendMessageToGameFriends () {
		SendMessageToGameFriends();
	}

	private void SendMessageToGameFriends () {
		// Needs htTemporaryResponse, which SendGiftRequest sets only when scriptData contains
		// gameFriends.
		ArrayList gameFriends = (ArrayList)((Hashtable)htTemporaryResponse["scriptData"])["gameFriends"];
		Hashtable request = new Hashtable();
		request.Add("@class", ".SendFriendMessageRequest");
		request.Add("friendIds", gameFriends);
		if (fbRequestType == SWFacebookRequestType.sendGiftBoxes) {
			request.Add("message", "giftGiftBox");
		}
		else if (fbRequestType == SWFacebookRequestType.sendHeartRequest) {
			request.Add("message", "askForHearts");
		}
		windowManager.ShowProgressIndicator();
		GameSparksController gsc = GameSparksController.current;
		gsc.StartTimer(request);
		gsc.SendAsyncRequest(request, delegate (IDictionary<string, object> obj) {
			gsc.StopTimer();
			Hashtable response = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(response);
			if (!windowManager.HandleErrorWindow(response,gameObject,"SendMessageToGameFriends",null,0)) {
				return;
			}
			windowManager.HideProgressIndicator();
			
			SWUserData.shared.UpdateAccountData(response);
			windowManager.HandleSWMessagesWindow(response);
			
			popOut();
		});
	}
	
	/// <summary>
	/// The send button shows only while something is selected. Its label fills #count# with the
	/// selection size, so three friends gives a count of 3.
	/// </summary>
	private void UpdateSendButton() {
		if (selectedFriendsList.Count > 0) {
			buttonSend.gameObject.SetActive(true);
			string prefix = fbRequestType == SWFacebookRequestType.sendGiftBoxes ? "send to #count# friends" : "ask #count# friends";
			textSend.text = SWHelper.GetLocalizedPlaceholderExchangedString(prefix, new Hashtable() { { "#count#", selectedFriendsList.Count} });
		}
		else {
			buttonSend.gameObject.SetActive(false);
		}
	}
	
	#endregion
	
	#region Callbacks from elements
	
	/// <summary>
	/// Keeps the list free of duplicates: an id is added only if absent and removed only if
	/// present. A repeated toggle to the same state changes nothing.
	/// </summary>
	public void ListElementToogled(string fbId, bool isOn) {
		if (selectedFriendsList.Contains(fbId) && !isOn) {
			selectedFriendsList.Remove(fbId);
		}
		else if (!selectedFriendsList.Contains(fbId) && isOn) {
			selectedFriendsList.Add(fbId);
		}
		UpdateSendButton();
	}
	
	/// <summary>
	/// Clears the selection, then either unchecks every built entry or collects Facebook ids from
	/// the whole listFriends. That includes pages not built yet, and then checks the built entries.
	/// The flag and the send button are updated last.
	/// </summary>
	private void ToggleSelectAll() {
		selectedFriendsList.Clear();

		if (isSelectAll) {
			if (listFFECs != null) {
				foreach (FacebookFriendElementController currFFEC in listFFECs) {
					currFFEC.checkbox.IsOn = false;
				}
			}
			textSelectAll.text = SWHelper.GetLocalizedString("Select All");
		}
		else {
			foreach (Hashtable curHt in listFriends) {
				if (curHt.ContainsKey("externalIds") && ((Hashtable)curHt["externalIds"]).ContainsKey("FB")) {
					selectedFriendsList.Add(SWHelper.SafeStringCast(((Hashtable)curHt["externalIds"])["FB"]));
				}
				else if (curHt.ContainsKey("id")) {
					string curId = (string)curHt["id"];
					if (curId.StartsWith("FB:")) {
						selectedFriendsList.Add(curId.Substring(3));
					}
				}
			}
			if (listFFECs != null) {
				foreach (FacebookFriendElementController currFFEC in listFFECs) {
					currFFEC.checkbox.IsOn = true;
				}
			}
			textSelectAll.text = SWHelper.GetLocalizedString("Unselect All");
		}
		isSelectAll = !isSelectAll;
		UpdateSendButton();
	}
	
	private void ButtonCallbackClose() {
		if (selectedFriendsList != null) {
			selectedFriendsList.Clear();
		}
		popOut();
	}
	
	/// <summary>
	/// Wraps around: Next goes from maxPages back to 0, and Previous goes from 0 to maxPages.
	/// </summary>
	private void ButtonCallbackNext() {
		if (curPage < maxPages) {
			curPage++;
		}
		else {
			curPage = 0;
		}
		ShowContent(curPage);
	}
	
	private void ButtonCallbackPrevious() {
		if (curPage == 0) {
			curPage = maxPages;
		}
		else {
			curPage--;
		}
		ShowContent(curPage);
	}
	
	/// <summary>
	/// Passes the selection together with this object and the method name
	/// GameSparks_sendGiftRequest to FacebookController.SendAppRequest.
	/// </summary>
	private void ButtonCallbackSend() {
		if (fbRequestType == SWFacebookRequestType.sendGiftBoxes) {
			FacebookController.current.SendAppRequest(SWHelper.GetLocalizedString("Send Gift Box"),SWHelper.GetLocalizedString("fb_send_giftbox_message"),selectedFriendsList,gameObject,"GameSparks_sendGiftRequest");
		}
		else if (fbRequestType == SWFacebookRequestType.sendHeartRequest) {
			FacebookController.current.SendAppRequest(SWHelper.GetLocalizedString("Ask for Hearts!"), SWHelper.GetLocalizedPlaceholderExchangedString("#name# asks you for a heart", new Hashtable() { { "#name#", SWUserData.shared.DisplayName } }), selectedFriendsList,gameObject,"GameSparks_sendGiftRequest");
		}
	}
	
	#endregion
	
	#region destruction handling
	/// <summary>
	/// For each entry that has a profile picture, destroys the game object of that sprite's
	/// collection before the base cleanup.
	/// </summary>
	public override void OnDestroy ()
	{
		if ((listFFECs != null) && (listFFECs.Count > 0)) {
			foreach (FacebookFriendElementController curFFEC in listFFECs) {
				if (curFFEC.spriteImage != null) {
					Destroy(curFFEC.spriteImage.Collection.gameObject);
				}
			}
		}
		base.OnDestroy ();
	}
	#endregion
}
