/*
 * Shows the player's server-side inbox as a scrolling list of rows and turns each row's button
 * into a server request. When the window finishes popping in, LoadMessageList fetches the messages
 * into listMessages. SetContent then clones one row per message, and SetMessageElement gives each
 * row its text, icon, button type and claimable status. A click is routed by the row's button type
 * to a claim, read or dismiss request. After a success, RemoveListElement drops the message, and
 * ClearContent followed by SetContent rebuilds every row. Claim responses are kept in
 * htTemporaryResponse so that GameSparks_SendGiftBoxAnswerGiftBoxes can send the friend messages
 * they ask for afterwards.
 */
using System;
using UnityEngine;



using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// A Window subclass, so it relies on the base popIn/popOut life cycle and uses windowManager to
/// open other windows and show progress and error feedback.
/// </summary>
public class WindowInbox : Window
{
	public tk2dTextMesh textHeadline;

	/// <summary>
	/// Template row, kept inactive in the scene; SetContent clones it once per message and
	/// ClearContent skips it when destroying rows.
	/// </summary>
	public MessageElementController baseElement;

	/// <summary>
	/// Its ContentLength is set by SetContent to the summed height of all rows, so scrolling covers
	/// exactly the built list.
	/// </summary>
	public tk2dUIScrollableArea scrollableArea;
	
	/// <summary>
	/// Located once in Start; every request in this window goes through it, so the handlers assume
	/// Start has run.
	/// </summary>
	GameSparksController gsc;
	/// <summary>
	/// Raw message hashtables from the "messageList" field of the last successful
	/// ListMessageRequest. RemoveListElement removes entries from it, and it is the source
	/// SetContent rebuilds rows from.
	/// </summary>
	ArrayList listMessages;
	/// <summary>
	/// Row controllers that SetMessageElement marks as claimable. It is replaced with a new list on
	/// each successful load and emptied by ClearContent, because its controllers are destroyed
	/// there. Its count drives the claim-all controls.
	/// </summary>
	ArrayList listAllClaimable;

	public tk2dUIItem buttonClaimAll;
	public tk2dUIItem buttonClose;
	public tk2dUIItem buttonEnterGiftCode;
	public tk2dUIItem buttonSendLuckyBag;
	public tk2dUIItem buttonGetHearts;

	public GameObject goClaimInfo;
	public tk2dTextMesh tmClaimableCounter;

	public tk2dTextMesh textStatus;

	/// <summary>
	/// Set when a friend-request-accepted message is deleted or an add-friend response arrives;
	/// OnPopOutFinished checks it to reload the social leaderboard once the inbox is gone.
	/// </summary>
	bool updateSocialLeaderboard = false;

	StartSceneController _ssc;
	/// <summary>
	/// Lazily caches SWGM.shared.ssc on first read, so the lookup happens only when a message is
	/// first removed.
	/// </summary>
	StartSceneController ssc {
		get {
			if (_ssc == null) {
                _ssc = SWGM.shared.ssc;
            }
            return _ssc;
		}
	}

	/// <summary>
	/// Row spacing. It starts at 0 and SetContent sets it to 2.54 the first time it lays out a row.
	/// </summary>
	float yElementSize;

	/// <summary>
	/// Puts the window into a waiting state: the status text reads "please wait", and the claim-all
	/// controls and the template stay hidden until the list arrives.
	/// </summary>
	public override void Start ()
	{
		base.Start ();
		
		textStatus.text = SWHelper.GetLocalizedString ("please wait");
		
		// These controls become visible only through UpdateClaimableCounter, once at least one
		// claimable row exists.
		buttonClaimAll.gameObject.SetActive(false);
		goClaimInfo.SetActive(false);
		
		textHeadline.text = SWHelper.GetLocalizedString ("inbox");
		// Takes whichever GameSparksController instance Unity finds in the scene; the window
		// expects exactly one to be present.
		gsc = (GameSparksController) GameSparksController.FindObjectOfType (typeof(GameSparksController));
		// Hidden so the template itself never appears as a message; SetContent activates it only
		// while cloning, so the clones come out active.
		baseElement.gameObject.SetActive (false);

			
		// When gift codes are disabled by the constants flag, the button is hidden instead of
		// labelled.
		if (SWGM.constants.flags.giftcodesEnabled) {
			buttonEnterGiftCode.GetComponentInChildren<tk2dTextMesh> ().text = SWHelper.GetLocalizedString ("Enter Gift Code");
		} else {
			buttonEnterGiftCode.gameObject.SetActive(false);
		}

		// Optional button: the null check lets a window prefab omit it.
		if (buttonSendLuckyBag != null) {
            buttonSendLuckyBag.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Send Lucky Bag for free");
        }

        // Optional button as well; it is labelled only when assigned.
        if (buttonGetHearts != null) {
            buttonGetHearts.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Ask for hearts for free");
        }

        SWHelper.SetTextInAllChildren(buttonClose.gameObject, SWHelper.GetLocalizedString("Close"));

    }
	
	/// <summary>
	/// The list is requested only after the pop-in animation completes, so each opening of the
	/// inbox fetches a fresh list.
	/// </summary>
	public override void OnPopInFinished()
	{
		TutorialManager.HandleTutorial("windowOpenedInbox");
		
		base.OnPopInFinished();
		LoadMessageList();
	}
	
	/// <summary>
	/// Rows are destroyed after pop-out, and the social leaderboard is reloaded only if a friend
	/// change was recorded while the inbox was open.
	/// </summary>
	public override void OnPopOutFinished()
	{
        TutorialManager.HandleTutorial("windowClosedInbox");

        base.OnPopOutFinished();
		ClearContent();

		// refresh leaderboard
		if (updateSocialLeaderboard) {
			SWGM.shared.ssc.ReloadSocialLeaderboard();
		}
	}
	

	/// <summary>
	/// Opens the gift code window without closing the inbox.
	/// </summary>
	private void ButtonOpenEnterGiftCodeWindow()
	{
		WindowManager.OpenWindow_EnterGiftCode();
	}

    /// <summary>
    /// Queues the send-gift-boxes window behind the others and then closes this inbox.
    /// </summary>
    private void ButtonOpenSendGiftBoxes() {
        WindowFriendGiftRequest window = windowManager.CreateSendGiftBoxesWindow();
        windowManager.InsertWindowAtTheEnd(window, WindowPosition.UseWindowLocalPosition);
        popOut();
    }

    /// <summary>
    /// Same pattern as ButtonOpenSendGiftBoxes, but for the ask-for-hearts window.
    /// </summary>
    private void ButtonOpenGetHearts() {
        WindowFriendGiftRequest window = windowManager.CreateAskForHeartsWindow();
        windowManager.InsertWindowAtTheEnd(window, WindowPosition.UseWindowLocalPosition);
        popOut();
    }
	
	// BUTTONS
	void ButtonCallbackClose()
	{
		// Closes through the base class's cancel path.
		ButtonCancelPressed();
	}
    /// <summary>
    /// Claims every row in listAllClaimable with one request.
    /// </summary>
    void ButtonCallbackClaimAll() {
        GameSparks_getAllClaimables();
    }

    /// <summary>
    /// Finds the row that owns the clicked button by checking the clicked object first and then
    /// each parent in turn, until a MessageElementController is found.
    /// </summary>
    void ButtonCallbackClaim(tk2dUIItem item) {
        GameObject go = item.gameObject;
        
        MessageElementController mec = null;
        while (go != null && mec == null) {
            mec = go.GetComponent <MessageElementController>();
            if (go.transform.parent != null) {
                        go = go.transform.parent.gameObject;
            }
        }

        // Dispatch by the row's button type. For Claim rows the server grants a reward. For Read
        // rows, custom messages are reported through EVT_GETINBOXMSG and other types open a
        // follow-up window. For Delete rows the message is dismissed.
        SWDebug.Log("Claim or read:" + mec.messageClassId);
        if (mec.buttonType == InboxMessageButtonType.Claim) {
            GameSparks_sendClaimRewardRequest (mec);
        } else if (mec.buttonType == InboxMessageButtonType.Read) {
            if (mec.messageDetails.Equals("customMessage")) {
                GameSparks_sendGetInboxMessageRequest(mec);
            } else {
                OpenWindows(mec);
            }
        } else if (mec.buttonType == InboxMessageButtonType.Delete) {
            // Deleting an accepted-friend notice is what marks the social leaderboard for
            // reloading when the inbox closes.
            if (mec.messageDetails.Equals("friendRequestAccepted")) {
                updateSocialLeaderboard = true;
            }
            DismissMessageRequest(mec.messageId);
        }
    }

    #region SendClaimRewardRequest
    /// <summary>
    /// Holds the most recent EVT_CLAIMMSG response. Its scriptData may carry giftBoxAnswers and
    /// askHeartsAnswers lists, which are removed from it once each follow-up send succeeds.
    /// </summary>
    Hashtable htTemporaryResponse = null; // in order to handle askheart and giftbox evt. messages

    /// <summary>
    /// The stored response is cleared before the request, so no answers from an earlier claim are
    /// held while this one is pending.
    /// </summary>
    void GameSparks_sendClaimRewardRequest(MessageElementController mec) {
        // reset temp response
        htTemporaryResponse = null;
        SendClaimRewardRequest(mec);
    }
    /// <summary>
    /// Builds a messageList with a single entry. messageDetails, rewardLevel, the friendId (sent
    /// under the key "userId") and senderUserId are included only when the row has them.
    /// </summary>
    void SendClaimRewardRequest(MessageElementController mec) {
        ArrayList al = new ArrayList();
        IDictionary<string, object> dataDict = new Dictionary<string, object>();
        IDictionary<string, object> messageDict = new Dictionary<string, object>();

        messageDict.Add("messageClassId", mec.messageClassId);
        if (mec.messageDetails != null) {
                messageDict.Add("messageDetails", mec.messageDetails);
        }
        messageDict.Add("messageId", mec.messageId);

        if (mec.htData != null) {
            if (mec.htData.ContainsKey ("rewardLevel")) {
                    messageDict.Add("rewardLevel", mec.htData["rewardLevel"]);
            }
            if (mec.htData.ContainsKey ("friendId")) {
                    messageDict.Add("userId", mec.htData["friendId"]);
            }
        }

        if (mec.senderUserId != null) {
                messageDict.Add("senderUserId", mec.senderUserId);
        }

        al.Add(messageDict);
        dataDict.Add("messageList", al);

        // On the success path this indicator is hidden at the end of the follow-up chain, in
        // GameSparks_SendGiftBoxAnswerGiftBoxes or SendFriendMessageRequestAskForHearts.
        windowManager.ShowProgressIndicator();

        gsc.SendAsyncEventRequest("EVT_CLAIMMSG", dataDict,
                (obj) => {
                    Hashtable ht = GameSparksController.DictionaryToHashtable(obj);
                    gsc.HandleCommonResponse(ht);

                    // Stored before the error check, so the response is kept even when the claim
                    // failed.
                    htTemporaryResponse = ht; // save temporarily giftbox and askhearts anwsers to be send

                    // HandleErrorWindow returns false for an error response. The row is then left
                    // in place and no follow-up answers are sent.
                    if (!windowManager.HandleErrorWindow(ht, gameObject, "SendClaimRewardRequest", mec)) {
                            return; // has returned error
                    }

                    SWUserData.shared.UpdateAccountData(ht);

                        // handle reward list
                    Hashtable htRewardList = (Hashtable) ((Hashtable) ht["scriptData"])["rewardList"];
                    // The reward window variant is chosen by the row's script message id. For
                    // example, "dailyMissionReward" gets a description and a treasure animation,
                    // and any other type gets a plain reward window.
                    if (htRewardList != null) {
                        WindowReward wr = null;
                        if (mec.messageDetails.Equals("dailyMissionReward")) {
                            wr = windowManager.CreateRewardWindowWithDescription();
                            wr.textDescription.text = SWHelper.GetLocalizedString("Royals:congratulation for completing your daily mission");
                            wr.SetDescriptionAnchor("middleCenter");
                            wr.SetTreasureAnimation();
                        } else if (mec.messageDetails.Equals("facebookConnectReward")) {
                            wr = windowManager.CreateRewardWindowWithDescription();
                            wr.textDescription.text = SWHelper.GetLocalizedString("Royals: facebook connect reward");
                            wr.SetDescriptionAnchor("middleCenter");
                        } else if (mec.messageDetails.Equals("friendInviteReward")) {
                            wr = windowManager.CreateRewardWindowWithDescription();
                            wr.textDescription.text = SWHelper.GetLocalizedString("FriendInvite: Here's your reward");
                        } else {
                            wr = windowManager.CreateRewardWindow();
                        }
                        wr.InitWithContent(htRewardList);
                        windowManager.InsertWindowAsChild(wr, WindowPosition.UseWindowLocalPosition);
                    } else {
                        windowManager.ShowAlertWindow("Error", "no reward list found!");
                    }

                    // The claimed message is dropped first, so the rebuilt list and the refilled
                    // listAllClaimable no longer include it.
                    RemoveListElement(mec.messageId);
                    ClearContent();
                    SetContent();

                    // Runs last so the gift box and heart answers from this claim's response go
                    // out after the list is up to date.
                    GameSparks_SendGiftBoxAnswerGiftBoxes();
                }, false);
    }

    /// <summary>
    /// The controls are hidden at once so claim-all cannot be pressed again while the request is
    /// pending. SetContent, or the error path, shows them again through UpdateClaimableCounter.
    /// </summary>
    void GameSparks_getAllClaimables() {
        // reset temp response
        htTemporaryResponse = null;
        // hide buttons
        buttonClaimAll.gameObject.SetActive(false);
        goClaimInfo.SetActive(false);
        SendClaimAllClaimableRequest();
    }

    /// <summary>
    /// Sends one messageList entry per claimable row, with the same fields as a single claim. For
    /// three claimable rows the list holds three dictionaries.
    /// </summary>
    void SendClaimAllClaimableRequest() {
        ArrayList al = new ArrayList();
        IDictionary<string, object> dataDict = new Dictionary<string, object>();

        // put all messages into the request list
        foreach (MessageElementController mec in listAllClaimable) {
            IDictionary<string, object> messageDict = new Dictionary<string, object>();

            messageDict.Add("messageClassId", mec.messageClassId);
            if (mec.messageDetails != null) {
                messageDict.Add("messageDetails", mec.messageDetails);
            }
            messageDict.Add("messageId", mec.messageId);
            if (mec.htData != null) {
                if (mec.htData.ContainsKey ("rewardLevel")) {
                     messageDict.Add("rewardLevel", mec.htData["rewardLevel"]);
                }
                if (mec.htData.ContainsKey ("friendId")) {
                     messageDict.Add("userId", mec.htData["friendId"]);
                }
            }

            if (mec.senderUserId != null) {
                     messageDict.Add("senderUserId", mec.senderUserId);
            }
            al.Add(messageDict);
        }

        dataDict.Add("messageList", al);

        windowManager.ShowProgressIndicator();

        gsc.SendAsyncEventRequest("EVT_CLAIMMSG", dataDict,
                (obj) => {
                    Hashtable ht = GameSparksController.DictionaryToHashtable(obj);
                    gsc.HandleCommonResponse(ht);

                    htTemporaryResponse = ht; // save temporarily giftbox and askhearts anwsers to be send

                    // On error listAllClaimable keeps its rows, so the controls are shown again
                    // for them.
                    if (!windowManager.HandleErrorWindow(ht)) {
                            UpdateClaimableCounter();
                            return; // has returned error
                    }

                    SWUserData.shared.UpdateAccountData(ht);

                        // handle reward list
                    Hashtable htRewardList = (Hashtable) ((Hashtable) ht["scriptData"])["rewardList"];
                    // A claim-all always uses the plain reward window, whatever types were
                    // claimed.
                    if (htRewardList != null) {
                        WindowReward wr = null;
                        wr = windowManager.CreateRewardWindow();
                        wr.InitWithContent(htRewardList);
                        windowManager.InsertWindowAsChild(wr, WindowPosition.UseWindowLocalPosition);
                    } else {
                        windowManager.ShowAlertWindow("Error", "no reward list found!");
                    }

                    // Passes false so RemoveListElement does not remove from listAllClaimable
                    // while this foreach is enumerating it, which would make the ArrayList
                    // enumerator throw. ClearContent empties the list right after.
                    foreach (MessageElementController _mec in listAllClaimable) {
                        RemoveListElement(_mec.messageId, false);
                    }

                    ClearContent();
                    SetContent();
                        // send all giftbox and askheart answers
                    GameSparks_SendGiftBoxAnswerGiftBoxes();
                }, false);
    }
    #endregion

    #region SendGiftBoxAnswerRequest

    /// <summary>
    /// Sends the follow-up friend messages named in the last claim response, one request after
    /// another: gift box answers first, then heart answers from inside the gift box callback. Every
    /// branch ends by hiding the progress indicator. For example, with giftBoxAnswers [a, b] and no
    /// askHeartsAnswers, one request goes to a and b and the indicator is hidden in its callback.
    /// </summary>
    void GameSparks_SendGiftBoxAnswerGiftBoxes() {

        if (htTemporaryResponse != null) {
            Hashtable scriptData = (Hashtable) htTemporaryResponse["scriptData"];

            if (scriptData != null) {
                // SEND GIFTBOX ANSWER IF EXIST
                ArrayList friendGiftBoxIds = (ArrayList)scriptData["giftBoxAnswers"];
                // Either list may be missing or empty; both are checked before anything is sent.
                ArrayList friendAskHeartIds = (ArrayList)scriptData["askHeartsAnswers"];


                if (friendGiftBoxIds != null && friendGiftBoxIds.Count > 0) {
                    Hashtable ht = new Hashtable();
                    // The "giftSenderGiftBox" message is the friend message type that
                    // SetMessageElement shows as "#name# accepted your gift".
                    ht.Add("@class", ".SendFriendMessageRequest");
                    ht.Add("friendIds", friendGiftBoxIds);
                    ht.Add("message", "giftSenderGiftBox");

                    windowManager.ShowProgressIndicator();
                    gsc.SendAsyncRequest(ht, (obj) => {

                        Hashtable htGBResponse = GameSparksController.DictionaryToHashtable(obj);
                        gsc.HandleCommonResponse(htGBResponse);

                        // Only a successful send updates the account and drops giftBoxAnswers from
                        // the stored response. The heart answers below are sent whether or not
                        // this step succeeded.
                        if (windowManager.HandleErrorWindow(htGBResponse, gameObject, "GameSparks_SendGiftBoxAnswerGiftBoxes")) {
                            SWUserData.shared.UpdateAccountData(htGBResponse);
                            windowManager.HandleSWMessagesWindow(htGBResponse);
                            // remove answer list after successful request
                            scriptData.Remove ("giftBoxAnswers");
                        }
                        if (friendAskHeartIds != null && friendAskHeartIds.Count > 0) {
                            SendFriendMessageRequestAskForHearts(friendAskHeartIds);
                        } else {
                            windowManager.HideProgressIndicator();
                        }
                    });
                } else if (friendAskHeartIds != null && friendAskHeartIds.Count > 0) {
                    // With no gift box answers, the heart answers are sent directly.
                    windowManager.ShowProgressIndicator();
                    SendFriendMessageRequestAskForHearts(friendAskHeartIds);
                } else {
                    windowManager.HideProgressIndicator();
                }

            } else {
                windowManager.HideProgressIndicator();
            }


        } else {
            windowManager.HideProgressIndicator();
        }

    }

    /// <summary>
    /// Replies to heart requests with "returnHeart" messages, which recipients see as a heart row
    /// with the alternate background. The indicator is hidden whether or not the send succeeds.
    /// </summary>
    void SendFriendMessageRequestAskForHearts(ArrayList friendIds) {
        Hashtable ht = new Hashtable();
        ht.Add("@class", ".SendFriendMessageRequest");
        ht.Add("friendIds", friendIds);
        ht.Add("message", "returnHeart");

        gsc.SendAsyncRequest(ht, (obj) => {
            Hashtable response = GameSparksController.DictionaryToHashtable(obj);
            gsc.HandleCommonResponse(response);

            if (windowManager.HandleErrorWindow(response, gameObject, "SendFriendMessageRequestAskForHearts", friendIds)) {
                SWUserData.shared.UpdateAccountData(response);
                windowManager.HandleSWMessagesWindow(response);
                // remove askhearts anwsers from temp response
                Hashtable scriptData = (Hashtable) htTemporaryResponse["scriptData"];
                // Clearing the list from the stored response means a later pass over
                // htTemporaryResponse does not send these answers again.
                scriptData.Remove ("askHeartsAnswers");
            }

            windowManager.HideProgressIndicator();
        });
    }

    #endregion

    #region SendGetInboxMessageRequest
    /// <summary>
    /// Reports a custom message as read. It sends the server-side swMessageId, plus addData holding
    /// the inbox messageId and, when present, the customMessageId under the key "cmid".
    /// SetMessageElement stores htData for custom rows, so these keys are looked up there.
    /// </summary>
    void GameSparks_sendGetInboxMessageRequest(MessageElementController mec) {

        Hashtable messageDict = new Hashtable();
        messageDict.Add("swMessageId", SWHelper.SafeStringCast (mec.htData["swMessageId"]));

        Hashtable addDataDict = new Hashtable ();
        addDataDict.Add ("messageId", mec.messageId);
        if (mec.htData.ContainsKey ("customMessageId")) {
            addDataDict.Add ("cmid", SWHelper.SafeStringCast (mec.htData ["customMessageId"]));
        }
        messageDict.Add ("addData", addDataDict);

        gsc.SendAsyncEventRequest("EVT_GETINBOXMSG", messageDict,
                (obj) => {
                    Hashtable ht = GameSparksController.DictionaryToHashtable(obj);
                    gsc.HandleCommonResponse(ht);

                    // On error the row stays and nothing else changes. On success the row is
                    // removed, and then account data and any server-sent message windows are
                    // handled.
                    if (!windowManager.HandleErrorWindow(ht)) {
                            return; // has returned error
                    }

                    RemoveListElement(mec.messageId);
                    ClearContent();
                    SetContent();

                    SWUserData.shared.UpdateAccountData(ht);
                    windowManager.HandleSWMessagesWindow(ht);
                }, false);
    }
    #endregion

    #region DismissMessageRequest

    /// <summary>
    /// Dismisses a single message. The controller's timer starts with the request and stops in the
    /// callback.
    /// </summary>
    void DismissMessageRequest(string messageId) {
        Hashtable hashtable = new Hashtable();
        hashtable.Add("@class", ".DismissMessageRequest");
        hashtable.Add("messageId", messageId);
        gsc.StartTimer(hashtable);
        windowManager.ShowProgressIndicator();
        gsc.SendAsyncRequest(hashtable,
                (obj) => {
                    gsc.StopTimer();

                    Hashtable ht = GameSparksController.DictionaryToHashtable(obj);
                    gsc.HandleCommonResponse(ht);
                    // Hidden before the error check, so the indicator goes away on both outcomes.
                    windowManager.HideProgressIndicator();

                    if (!windowManager.HandleErrorWindow(ht)) {
                            return; // has returned error
                    }

                    // The row disappears only after the server confirms the dismissal.
                    RemoveListElement(messageId);
                    ClearContent();
                    SetContent();
                });
    }
    #endregion

    #region Load Message List
    /// <summary>
    /// Fetches the full inbox. It uses the controller's activity indicator rather than the window
    /// manager's progress indicator.
    /// </summary>
    void LoadMessageList() {

        GameSparksController.ShowActivityIndicator();

        Hashtable hashtable = new Hashtable();
        hashtable.Add("@class", ".ListMessageRequest");
        gsc.StartTimer(hashtable);

        gsc.SendAsyncRequest(hashtable, (obj) => {
            gsc.StopTimer();

            Hashtable ht = GameSparksController.DictionaryToHashtable(obj);
            gsc.HandleCommonResponse(ht);

            // On error, listMessages keeps its previous value and no rows are built, so the status
            // text stays visible.
            if (windowManager.HandleErrorWindow(ht)) {
                // reset claiming list
                listAllClaimable = new ArrayList();

                // listAllClaimable must exist before SetContent runs, because SetMessageElement
                // adds to it for each claimable row.
                listMessages = (ArrayList)ht["messageList"];
                SetContent();
            }

            // Hidden on both outcomes.
            GameSparksController.HideActivityIndicator();
        });
    }
    #endregion

    /// <summary>
    /// Shows or hides the claim-all button and counter together. For example, with 3 claimable rows
    /// both are shown and the counter reads "3"; with 0 rows both are hidden.
    /// </summary>
    void UpdateClaimableCounter () {
		if (listAllClaimable.Count == 0) {
			buttonClaimAll.gameObject.SetActive(false);
			goClaimInfo.SetActive(false);
			return;
		} else {
			buttonClaimAll.gameObject.SetActive(true);
			goClaimInfo.SetActive(true);
		}
		tmClaimableCounter.text = "" + listAllClaimable.Count;
        SWHelper.SetTextInAllChildren(buttonClaimAll.gameObject, SWHelper.GetLocalizedString("multi claim"));
    }
	
	/// <summary>
	/// Builds rows downward from the template's position without removing existing ones, so callers
	/// run ClearContent first. For example, 4 messages give rows at y0, y0-2.54, y0-5.08 and
	/// y0-7.62, and a ContentLength of 10.16. It also hides the status text and refreshes the
	/// claim-all controls.
	/// </summary>
	void SetContent()
	{
		textStatus.gameObject.SetActive(false);
		// Activated only for the loop, so each clone starts active; it is hidden again at the end.
		baseElement.gameObject.SetActive (true);
        Vector3 position = baseElement.transform.localPosition;
        float yCounter = 0;
		foreach (Hashtable item in listMessages) {
			MessageElementController newMessage = Instantiate (baseElement) as MessageElementController;
			// Scale and position are set after parenting, so each clone takes the template's local
			// values under the same parent.
			newMessage.gameObject.transform.parent = baseElement.gameObject.transform.parent;
			newMessage.transform.localScale = baseElement.transform.localScale;
			newMessage.transform.localPosition = position;
			// Also adds the row to listAllClaimable when its type is claimable.
			SetMessageElement(newMessage, item);
            if ( yElementSize == 0 ) {
                yElementSize = 2.54f;
            } 
            yCounter += yElementSize;
            position += new Vector3(0, -yElementSize, 0);
		}
		baseElement.gameObject.SetActive (false);
		
		scrollableArea.ContentLength = yCounter;
		
		UpdateClaimableCounter ();
	}
	
	/// <summary>
	/// Destroys every row under this window except the template. DestroyImmediate removes them at
	/// once rather than at the end of the frame, before the SetContent that callers run next. It
	/// then empties listAllClaimable, since its controllers were among the destroyed rows.
	/// </summary>
	void ClearContent()
	{
		MessageElementController[] elements = transform.GetComponentsInChildren<MessageElementController>();
		if ( elements != null ) {
			foreach (MessageElementController element in elements) {
				if ( element != baseElement ) {
					DestroyImmediate (element.gameObject);	
				}
			}
			if (listAllClaimable != null) {
				listAllClaimable.Clear();
			}
		}
	}
	

	void SetMessageElement(MessageElementController mec, Hashtable htMessage){

        string className = (string)htMessage["@class"];

        mec.messageId = (string)htMessage["messageId"];
        mec.messageClassId = className;
        mec.textMessage.text = "<Undefined message>";
        // The sender id is optional; rows without it send no senderUserId when claimed.
        if (htMessage.ContainsKey("fromId")) {
            mec.senderUserId = SWHelper.SafeStringCast(htMessage["fromId"]);
        }
		
        // FRIEND MESSAGE
        if (className.Equals(".FriendMessage")) {
            // SETUP MESSAGE ELEMENT
            string whatType = (string)htMessage["message"];

            // The friend message type is stored as messageDetails so the claim request can send it
            // back.
            mec.messageDetails = whatType;

            // giftbox from friend, show "claim" button
            if (whatType.Equals("giftGiftBox")) {
                string who = (string)htMessage["who"];
                // #name# is replaced by the sender's name through the localisation helper, after
                // the template string is localised.
                string messageString = "#name# sent you a giftbox";
                string message = SWHelper.GetLocalizedPlaceholderExchangedString(messageString,
                        new Hashtable {
                        {
                            "#name#",
                            who
                        }
                    });
                mec.textMessage.text = message;
                mec.textButtonClaim.text = SWHelper.GetLocalizedString("Claim");
                // Gift box rows use the lucky bag icon.
                mec.SetLuckyBagIcon();

                // save element for claim all functions
                listAllClaimable.Add(mec);
            }

            else if (whatType.Equals("giftSenderGiftBox")) // giftbox from user accepted
            {
                string who = (string)htMessage["who"];
                string messageString = "#name# accepted your gift";
                string message = SWHelper.GetLocalizedPlaceholderExchangedString(messageString,
                        new Hashtable {
                        {
                            "#name#",
                            who
                        }
                    });
                mec.textMessage.text = message;
                mec.textButtonClaim.text = SWHelper.GetLocalizedString("Claim");
                mec.SetLuckyBagIcon();
                // Accepted gift rows get the alternate background sprite that also marks returned
                // hearts and friend request rows.
                mec.refBackground.SetSprite("liste_o_l_07");

                // save element for claim all functions
                listAllClaimable.Add(mec);
            } else if (whatType.Equals("giftHeart") || whatType.Equals("returnHeart")) {
                string who = (string)htMessage["who"];
                // The key doubles as its own fallback text, and the name is substituted by a plain
                // Replace after lookup.
                string messageString = Lang.GetText(SWGM.constants.LocDefault, "#name# sent you a heart", "#name# sent you a heart");
                string message = messageString.Replace("#name#", who);
                mec.textMessage.text = message;
                mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Claim", "Claim");
                mec.SetFriendsHeartIcon();

                // save element for claim all functions
                listAllClaimable.Add(mec);

                // Returned hearts differ from gifted hearts only by the alternate background.
                if (whatType.Equals("returnHeart")) {
                    mec.refBackground.SetSprite("liste_o_l_07");
                }

            } else if (whatType.Equals("askForHearts")) {
                string who = (string)htMessage["who"];
                string messageString = "#name# asks you for a heart";
                string message = SWHelper.GetLocalizedPlaceholderExchangedString(messageString,
                        new Hashtable {
                        {
                            "#name#",
                            who
                        }
                    });

                mec.textMessage.text = message;
                // The label reads "Go!", but the row is still added to listAllClaimable like the
                // other heart rows.
                mec.textButtonClaim.text = SWHelper.GetLocalizedString("Go!");
                mec.SetFriendsHeartIcon();

                // save element for claim all functions
                listAllClaimable.Add(mec);
            }
        } // NEW HIGHSCORE MESSAGE
        else if (className.Equals(".NewHighScoreMessage")) {

            // The same message class is shown two ways: the player's own high score is claimable,
            // while a friend's is only shown.
            Hashtable htLeaderboardData = (Hashtable)htMessage["leaderboardData"];

            // check if its current users notification
            if (((string)htLeaderboardData["userId"]).Equals(SWUserData.shared.userId)) {
                    // A missing score shows as 0. Values are wrapped in ^1 and ^3 markers, so 1200
                    // becomes "You did a new highscore: ^11200^3".
                    int score = htLeaderboardData.ContainsKey ("score") ? SWHelper.SafeIntCast(htLeaderboardData["score"]) : 0;

                    string messageString = Lang.GetText(SWGM.constants.LocDefault, "You did a new highscore: #score#", "You did a new highscore: #score#");
                    string message = messageString.Replace("#score#", "^1" + score + "^3");

                mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Claim", "Claim");
                mec.textMessage.text = message;
                mec.SetNewHighscoreIcon();

                // save element for claim all functions
                listAllClaimable.Add(mec);
            } else {
                // A friend's high score is not added to listAllClaimable.
                int score = htLeaderboardData.ContainsKey("score") ? SWHelper.SafeIntCast(htLeaderboardData["score"]) : 0;
                    string userName = (string) htLeaderboardData["userName"];

                string messageString = Lang.GetText(SWGM.constants.LocDefault, "#name# did a new highscore: #score#", "#name# did a new highscore: #score#");
                string message = messageString.Replace("#name#", "^1" + userName + "^3");
                message = message.Replace("#score#", "^1" + score + "^3");

                mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Claim", "Claim");
                mec.textMessage.text = message;
            }
        } // SocialRankChangedMessage
        else if (className.Equals(".SocialRankChangedMessage")) {
            // Without a "them" table the row keeps its undefined text.
            Hashtable htLeaderboardData = (Hashtable)htMessage["them"];
            if(htLeaderboardData != null) {
                string userName = (string)htLeaderboardData["userName"];
                string messageString = Lang.GetText(SWGM.constants.LocDefault, "#name# has beaten your highscore", "#name# has beaten your highscore");
                string message = messageString.Replace("#name#", "^1" + userName + "^3");

                mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Delete", "Delete");
                mec.textMessage.text = message;
                // Rank-lost notices can only be deleted.
                mec.buttonType = InboxMessageButtonType.Delete;
                mec.SetHighscoreBeatenByFriendIcon();
            }
        } 
        // SCRIPT MESSAGE
        else if (className.Equals(".ScriptMessage")) {
            // ScriptMessage rows are keyed by data["id"]. A missing data table only logs an error
            // and leaves the row undefined.
            Hashtable htData = (Hashtable)htMessage["data"];
            if (htData != null) {
                string dataId = (string)htData["id"];

                // messageDetails drives later behaviour: ButtonCallbackClaim uses it to pick the
                // read path, SendClaimRewardRequest uses it to pick the reward window, and
                // OpenWindows uses it to pick which window to open.
                mec.messageDetails = dataId; // save type for opening window by read button

                // userLevelUp message
                if (dataId.Equals("userLevelUp")) {
                    int newLevel = SWHelper.SafeIntCast(htData["newLevel"]);
                    Hashtable rankPlaceholder = new Hashtable();
                    // The rank name comes from the key "titleUserRank_" plus the level, so level 5
                    // looks up "titleUserRank_5", with "<not found>" as the fallback.
                    rankPlaceholder.Add("#rankname#", "^1" + Lang.GetText(SWGM.constants.LocDefault, "titleUserRank_" + newLevel, "<not found>") + "^3");
                    string message = SWHelper.GetLocalizedPlaceholderExchangedString("You gained a new Rank: #rankname#", rankPlaceholder);
                    mec.textMessage.text = message;
                    mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Read", "Read");
                    mec.htData = htData;
                    // The inbox messageId is written into the data table under msgId, so
                    // WindowNewRank receives it through htData when OpenWindows passes the table
                    // on.
                    if (htData.ContainsKey("msgId")) {
                        htData["msgId"] = mec.messageId;
                    } else {
                        htData.Add("msgId", mec.messageId);
                    }
                    mec.buttonType = InboxMessageButtonType.Read;
                    mec.SetRoyalPostIcon();
                } else if (dataId.Equals("boastScore")) // boast messages
                {

                    string score = SWHelper.SafeStringCast(htData["score"]);
                    string userName = SWHelper.SafeStringCast(htData["userName"]);

                    Hashtable htPlaceholder = new Hashtable();
                    htPlaceholder.Add("#name#", "^1" + userName + "^3");
                    htPlaceholder.Add("#score#", "^1" + score + "^3");

                    string message = SWHelper.GetLocalizedPlaceholderExchangedString("#name# says: #score# is my new highscore", htPlaceholder);
                    mec.textMessage.text = message;
                    mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Delete", "Delete");
                    mec.buttonType = InboxMessageButtonType.Delete;
                    mec.SetBoastIcon();
                } else if (dataId.Equals("dailyMissionReward")) // daily mission reward message
                {
                    // Null placeholders: the text is only localised.
                    mec.textMessage.text = SWHelper.GetLocalizedPlaceholderExchangedString("Here's some reward from the royals for your completed daily mission!", null);
                    mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Claim", "Claim");
                    mec.buttonType = InboxMessageButtonType.Claim;
                    mec.htData = htData;
                    mec.SetRoyalPostIcon();

                    // save element for claim all functions
                    listAllClaimable.Add(mec);
                } else if (dataId.Equals("dailyCalendarReward")) // daily calendar reward message
                {

                    Hashtable htPlaceholder = (Hashtable)htData["placeholder"];
                    string text = SWHelper.SafeStringCast(htData["text"]);

                    mec.textMessage.text = SWHelper.GetLocalizedPlaceholderExchangedString(text, htPlaceholder);
                    // Only the text key "inbox_calendar_reward" makes a Claim row; any other
                    // calendar text makes a Delete row. Both variants are added to
                    // listAllClaimable, so claim-all includes them either way.
                    if (text.Equals("inbox_calendar_reward")) {
                        mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Claim", "Claim");
                        mec.buttonType = InboxMessageButtonType.Claim;
                    } else {
                        mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Delete", "Delete");
                        mec.buttonType = InboxMessageButtonType.Delete;
                    }
                    mec.htData = htData;
                    mec.SetCalendarIcon();

                    // save element for claim all functions
                    listAllClaimable.Add(mec);
                } else if (dataId.Equals("friendInviteReward")) // friend invite reward message
                {
                    // Friend invite rewards are claimable one at a time only; they are not added
                    // to listAllClaimable.
                    string userName = SWHelper.SafeStringCast(htData["userName"]);
                    Hashtable htPlaceholder = new Hashtable();
                    htPlaceholder.Add("#name#", userName);
                    mec.textMessage.text = SWHelper.GetLocalizedPlaceholderExchangedString("You successfully invited #name#. Grab your reward!", htPlaceholder);
                    mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Claim", "Claim");
                    mec.buttonType = InboxMessageButtonType.Claim;
                    mec.htData = htData;
                    mec.SetRoyalPostIcon();
                } else if (dataId.Equals("facebookConnectReward")) // facebook connect reward message
                {
                    // Facebook connect rewards are also left out of listAllClaimable.
                    mec.textMessage.text = SWHelper.GetLocalizedPlaceholderExchangedString("You successfully connected with facebook. Grab your reward!", null);
                    mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Claim", "Claim");
                    mec.buttonType = InboxMessageButtonType.Claim;
                    mec.htData = htData;
                    mec.SetRoyalPostIcon();
                } else if (dataId.Equals("friendRequest")) {
                    string userName = SWHelper.SafeStringCast(htData["userName"]);
                    Hashtable htPlaceholder = new Hashtable();
                    htPlaceholder.Add("#name#", userName);

                    mec.textMessage.text = SWHelper.GetLocalizedPlaceholderExchangedString("#name# wants to be your friend.", htPlaceholder);
                    mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Read", "Read");
                    mec.buttonType = InboxMessageButtonType.Read;
                    mec.htData = htData;
                    mec.SetFriendsRequestIcon();

                    mec.refBackground.SetSprite("liste_o_l_07");

                } else if (dataId.Equals("friendRequestDeclined")) {
                    string userName = SWHelper.SafeStringCast(htData["userName"]);
                    Hashtable htPlaceholder = new Hashtable();
                    htPlaceholder.Add("#name#", userName);

                    mec.textMessage.text = SWHelper.GetLocalizedPlaceholderExchangedString("#name# declined your friend request.", htPlaceholder);
                    mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Delete", "Delete");
                    mec.buttonType = InboxMessageButtonType.Delete;
                    mec.htData = htData;
                    mec.SetFriendsRequestIcon();

                    mec.refBackground.SetSprite("liste_o_l_07");

                } else if (dataId.Equals("friendRequestAccepted")) {

                    string userName = SWHelper.SafeStringCast(htData["userName"]);
                    Hashtable htPlaceholder = new Hashtable();
                    htPlaceholder.Add("#name#", userName);

                    mec.textMessage.text = SWHelper.GetLocalizedPlaceholderExchangedString("#name# accepted your friend request.", htPlaceholder);
                    mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Delete", "Delete");
                    // Deleting this row sets updateSocialLeaderboard in ButtonCallbackClaim.
                    mec.buttonType = InboxMessageButtonType.Delete;
                    mec.htData = htData;
                    mec.SetFriendsRequestIcon();

                    mec.refBackground.SetSprite("liste_o_l_07");

                } else if (dataId.Equals("customMessage")) {
                    // custom message

                    string message = SWHelper.SafeStringCast(htData["message"]);
                    // Server-defined text: the message is a localisation key and its placeholder
                    // table comes with it.
                    Hashtable htPlaceholder = (Hashtable)htData["placeholder"];

                    mec.textMessage.text = SWHelper.GetLocalizedPlaceholderExchangedString(message, htPlaceholder);

                    // Mapping of the server's buttonType. Missing or unknown values give Read with
                    // a "Delete" label, "read" gives Read labelled "Read", "claim" gives Read
                    // labelled "Claim", and "delete" gives Delete labelled "Delete". All but
                    // "delete" are therefore handled by EVT_GETINBOXMSG.
                    string buttonType = SWHelper.SafeStringCast(htData["buttonType"]);

                    //button type
                    mec.buttonType = InboxMessageButtonType.Read;
                    mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Delete", "Delete");
                    if (buttonType != null) {
                        if (buttonType.Equals("read")) {
                            mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Read", "Read");
                        } else if (buttonType.Equals("claim")) {
                            mec.textButtonClaim.text = Lang.GetText(SWGM.constants.LocDefault, "Claim", "Claim");
                        } else if (buttonType.Equals("delete")) {
                            mec.buttonType = InboxMessageButtonType.Delete;
                        }
                    }

                    // The background sprite name is taken directly from the message data.
                    if (htData.ContainsKey("background")) {
                        mec.refBackground.SetSprite(SWHelper.SafeStringCast(htData["background"]));
                    }

                    // A missing or unrecognised iconType falls back to the royal post icon.
                    string iconType = SWHelper.SafeStringCast(htData["iconType"]);
                    if (iconType != null) {
                        if (iconType.Equals("boast")) {
                            mec.SetBoastIcon();
                        } else if (iconType.Equals("heart")) {
                            mec.SetFriendsHeartIcon();
                        } else if (iconType.Equals("highscore")) {
                            mec.SetNewHighscoreIcon();
                        } else if (iconType.Equals("highscorelost")) {
                            mec.SetHighscoreBeatenByFriendIcon();
                        } else if (iconType.Equals("calendarpost")) {
                            mec.SetCalendarIcon();
                        } else if (iconType.Equals("giftbox")) {
                            mec.SetGiftBoxIcon();
                        } else if (iconType.Equals("luckybag")) {
                            mec.SetLuckyBagIcon();
                        } else if (iconType.Equals("mappost")) {
                            mec.SetMapIcon();
                        } else if (iconType.Equals("contest")) {
                            mec.SetContestIcon();
                        } else if (iconType.Equals("friends")) {
                            mec.SetFriendsRequestIcon();
                        } else {
                            mec.SetRoyalPostIcon();
                        }
                    } else {
                        mec.SetRoyalPostIcon();
                    }

                    // htData supplies swMessageId and customMessageId to
                    // GameSparks_sendGetInboxMessageRequest.
                    mec.htData = htData; // reference to custom message id
                }


            } else {
                SWDebug.LogError("There's no data defined!");
            }

            // shrink down bodytext if too big!
            Bounds bounds = mec.textMessage.GetEstimatedMeshBoundsForString (mec.textMessage.text);
            const float maxYSize = 2.0f;
            while (bounds.size.y > maxYSize) { // size in Y
                float size = mec.textMessage.scale.x;
                size -= 0.01f;
                if (size < 0.06f) {
                    break;
                }
                mec.textMessage.scale = new Vector3(size, size, mec.textMessage.scale.z);
                bounds = mec.textMessage.GetEstimatedMeshBoundsForString (mec.textMessage.text);
            }
            
        }

        // shrink text if len is to large
        SWHelper.AdjustHorizontalTextSize (mec.textButtonClaim, 1.8f); // resize text, so it fits into the button, but not falsify the size of the prefab
	}

    /// <summary>
    /// Removes the first message whose messageId matches, and its claimable row unless told not to.
    /// It then updates the start scene's notification list and count. For example, 5 messages leave
    /// a count of 4. If no message matches, listMessages is left unchanged.
    /// </summary>
    void RemoveListElement(string messageId, bool deleteFromClaimableList = true) {
        Hashtable message = null;

        foreach (Hashtable ht in listMessages) {
            if (((string)ht["messageId"]).Equals(messageId)) {
                message = ht;
                
                if (deleteFromClaimableList) {
                    MessageElementController elementToRemove = null;
                    foreach (MessageElementController mec in listAllClaimable) {
                        if (mec.messageId.Equals(messageId)) {
                            elementToRemove = mec;
                            break;
                        }
                    }
                    if ( elementToRemove != null ) {
                        listAllClaimable.Remove(elementToRemove);
                    }
                }
                break; // break at first match!
            }
        }
        listMessages.Remove(message);

        // update notification button
        ssc.RemoveMessageFromNotificationList(messageId);
        // The count sent is the number of messages still in listMessages.
        SWGM.shared.ssc.UpdateMessageNotification(listMessages.Count);
    }

	// Click element -> open windows!
	void OpenWindows(MessageElementController mec)
	{
        // The row is removed and the list rebuilt before any follow-up window opens, so the
        // message is already gone locally.
        RemoveListElement(mec.messageId);
        ClearContent();
        SetContent();


        // A rank-up opens the new rank window behind the others and closes the inbox.
        if (mec.messageDetails.Equals("userLevelUp")) {
            WindowNewRank wi = windowManager.CreateNewRankWindow();
            wi.InitWithContent(mec.htData);
            windowManager.InsertWindowAtTheEnd(wi, WindowPosition.UseWindowLocalPosition);
            popOut();
        } else if (mec.messageDetails.Equals("friendRequest")) {
            // The request message is dismissed on the server straight away, whether the player
            // then answers yes or no.
            gsc.SendAsyncDismissMessageRequest(mec.messageId); // dismiss message but dont handle response

            // ask for request response

            WindowConfirm wc = windowManager.CreateConfirmWindow();
            wc.SetContent("Friend Request");
            wc.SetButtonNames("YES", "NO");
            string userName = SWHelper.SafeStringCast(mec.htData["userName"]);

            wc.textDescription.text = SWHelper.GetLocalizedPlaceholderExchangedString("Do you want to be friends with #name#?",
                    new Hashtable {
                    {
                        "#name#",
                        userName
                    }
                });

            // Callbacks are named by method name on this GameObject and receive the row, whose
            // htData supplies the userId sent by both handlers below.
            wc.SetCancelCallback(gameObject, "CallbackFriendRequestCancelled", mec);
            wc.SetConfirmCallback(gameObject, "CallbackFriendRequestAccepted", mec);

            windowManager.InsertWindowAsChild(wc, WindowPosition.UseWindowLocalPosition);
        }
    }

    /// <summary>
    /// Declines a friend request by sending the requester's userId as senderId. The indicator is
    /// hidden before the error check.
    /// </summary>
    void CallbackFriendRequestCancelled(MessageElementController mec) {
        windowManager.ShowProgressIndicator();
        gsc.StartEventTimer("EVT_SENDDECLINEFRIENDREQUEST");

        gsc.SendAsyncEventRequest (
            "EVT_SENDDECLINEFRIENDREQUEST",
            new Hashtable {
                {"senderId",  SWHelper.SafeStringCast (mec.htData["userId"])}
            },
            (obj) => {
                gsc.StopTimer();
                Hashtable ht = GameSparksController.DictionaryToHashtable(obj);
                gsc.HandleCommonResponse(ht);
                
                windowManager.HideProgressIndicator();
                
                if (!windowManager.HandleErrorWindow(ht, gameObject, "CallbackFriendRequestCancelled", mec)) {
                    return; // has returned error
                }
                
                SWUserData.shared.UpdateAccountData(ht);
                windowManager.HandleSWMessagesWindow(ht);
            }, false);
    }

    /// <summary>
    /// Accepts a friend request by sending the requester's userId as friendId. Account data updates
    /// only on success.
    /// </summary>
    void CallbackFriendRequestAccepted(MessageElementController mec) {
        Hashtable addFriendHT = new Hashtable();
        addFriendHT.Add("friendId", SWHelper.SafeStringCast(mec.htData["userId"]));

        windowManager.ShowProgressIndicator();
        gsc.StartEventTimer("EVT_ADDFRIEND");
        gsc.SendAsyncEventRequest(
            "EVT_ADDFRIEND", addFriendHT, (obj) => {
                gsc.StopTimer();
                Hashtable ht = GameSparksController.DictionaryToHashtable(obj);
                gsc.HandleCommonResponse(ht);
                
                windowManager.HideProgressIndicator();
                // updateSocialLeaderboard is set after this check, so the leaderboard reloads on
                // pop-out even if the add-friend request returned an error.
                if (windowManager.HandleErrorWindow(ht, gameObject, "CallbackFriendRequestAccepted", mec)) {
                    SWUserData.shared.UpdateAccountData(ht);
                    windowManager.HandleSWMessagesWindow(ht);
                }

                // update local leaderboard after window has popped out
                updateSocialLeaderboard = true;
            }, false
        );
    }
}
