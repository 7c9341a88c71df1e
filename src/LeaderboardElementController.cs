/*
 * Drives one friend row of a leaderboard. Its buttons open the friend's details window, send a
 * heart message, or send a gift box event through GameSparksController, with the progress
 * indicator shown until the reply comes back. A reply that carries a remaining wait starts an
 * SWTimer, which shows the countdown in goTimerHearts and disables the heart button until
 * timerFinished enables it again. The gift flow can chain a second request: when the event reply
 * lists game friends, it is kept in htTemporaryResponse and SendMessageToGameFriends messages
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardElementController : MonoBehaviour
{
	public tk2dTextMesh textName;
	public tk2dTextMesh textRank;
	public tk2dTextMesh textScore;
	public tk2dUIItem ButtonSendHeart;
	public tk2dUIItem ButtonShowDetails;
	public tk2dUIItem ButtonFacebookPost;
	public GameObject goTimerHearts;
	public tk2dTextMesh textTimerHearts;
	public tk2dSprite frameRank;
	public tk2dSprite iconRank;

	public Transform trProfileParent;
	public GameObject goDefaultProfile;
	public tk2dClippedSprite spriteFakePortrait;
	public tk2dSprite spriteProfile;

	public string linkProfile;

	/// <summary>
	/// Id of the friend this row stands for. Every request, timer write and details lookup is keyed
	/// by it, so it must be set before any button is used.
	/// </summary>
	[HideInInspector]
	public string userId;

	/// <summary>
	/// Non-null only while a countdown runs. BackupTimers saves nothing while it is null, and
	/// timerFinished clears it.
	/// </summary>
	private SWTimer timerHearts;
	/// <summary>
	/// Gift event reply kept between SendGiftLuckyboxRequest's callback and
	/// SendMessageToGameFriends, which reads its scriptData gameFriends list.
	/// </summary>
	private Hashtable htTemporaryResponse;

	public void SetIsSelf()
	{
		if (frameRank != null)
			frameRank.SetSprite ("stern_08");
	}

	#region ButtonCallbacks
	void ButtonCallbackShowDetails()
	{
		Hashtable htFriendData = SWUserData.shared.GetGameFriendData (userId);

		WindowManager wm = WindowManager.current;

		WindowFriendDetails wfd = wm.CreateFriendDetailsWindow();
		wfd.InitWithUserData(htFriendData, false);
		wm.InsertWindowAsChild(wfd,WindowPosition.UseWindowLocalPosition);
	}

	void ButtonCallbackSendHeart()
	{
		SendHeartMessage();		
	}

	void SendHeartMessage()
	{
		Hashtable htRequest = new Hashtable();
		htRequest.Add("@class", ".SendFriendMessageRequest");
		htRequest.Add("friendIds",userId);
		htRequest.Add("message","giftHeart");

		GameSparksController gsc = GameSparksController.current;
		WindowManager windowManager = FindObjectOfType(typeof(WindowManager)) as WindowManager;
		windowManager.ShowProgressIndicator();
		gsc.StartTimer(htRequest);
		gsc.SendAsyncRequest (htRequest, (IDictionary<string,object> obj) =>
		                          {
			gsc.StopTimer();
			Hashtable response = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(response);
			// When HandleErrorWindow returns false the callback returns here, so no timer is set
			// and no account data is updated.
			if(windowManager.HandleErrorWindow(response) == false)
				return;

			windowManager.HideProgressIndicator();
			SWDebug.Log("Message Sent");
			//add timer
			if(response.ContainsKey("scriptData"))
			{
				Hashtable scriptData = (Hashtable) response["scriptData"];
				// tRemHearts is saved per friend and also starts the countdown. SetTimerHearts
				// ignores negative values, so only a value of 0 or more shows a timer.
				if(scriptData.ContainsKey("tRemHearts") == true)
				{
					int remTime = SWHelper.SafeIntCast(scriptData["tRemHearts"]);
					SWDebug.Log("remTime:" + remTime);
					SetTimerHearts(remTime);
					SWUserData.shared.SetRemainingTimeHearts(userId, remTime);
				}
			}
			SWUserData.shared.UpdateAccountData(response);
			windowManager.HandleSWMessagesWindow(response);

		});
	}

	void ButtonCallbackSendLuckybag()
	{
		GameSparks_sendGiftLuckyboxRequest();
	}

	void GameSparks_sendGiftLuckyboxRequest()
	{
		SendGiftLuckyboxRequest();
	}
	#endregion

	#region GameSparks
	void SendGiftLuckyboxRequest()
	{
		// Cleared first so that a reply from an earlier gift cannot trigger the follow-up friend
		// messages.
		htTemporaryResponse = null;
		string messageId = "giftGiftBox";
		string timeId = "timeGiftGiftBox";

		ArrayList allFriends = new ArrayList();
		allFriends.Add(userId);

		Hashtable gsEvent = new Hashtable ();
		gsEvent.Add ("messageType", messageId);
		gsEvent.Add ("gameFriends", allFriends);

		WindowManager windowManager = WindowManager.current;
		GameSparksController gsc = GameSparksController.current;
				windowManager.ShowProgressIndicator ();
				gsc.StartTimer("EVT_GIFTREQUEST");
				gsc.SendAsyncEventRequest ("EVT_GIFTREQUEST", gsEvent, delegate 
		                           (IDictionary<string, object> obj) {
			gsc.StopTimer();
					Hashtable response = GameSparksController.DictionaryToHashtable (obj);
					gsc.HandleCommonResponse (response);
					if (windowManager.HandleErrorWindow (response) == false)
						return;

					windowManager.HideProgressIndicator ();

					if (response.ContainsKey ("scriptData")) {
						Hashtable scriptData = (Hashtable)response ["scriptData"];
						if (scriptData != null && scriptData.ContainsKey ("tRem")) {
							int remTime = SWHelper.SafeIntCast (scriptData ["tRem"]);

							Hashtable htFriendData = SWUserData.shared.GetGameFriendData(userId);

							// Hashtable.Add throws on an existing key, so the old time is removed
							// before the new one is stored in the friend table.
							if(htFriendData.ContainsKey(timeId))
								htFriendData.Remove(timeId);

							htFriendData.Add(timeId, remTime);

							SWUserData.shared.SetRemainingTimer(userId, timeId, remTime);
							SetTimerHearts (remTime);

							// This check sits inside the tRem branch, so a follow-up needs both
							// tRem and gameFriends in scriptData.
							if (scriptData.ContainsKey ("gameFriends")) {
								htTemporaryResponse = response;
							}
						}

					}
		
					SWUserData.shared.UpdateAccountData (response);
					windowManager.HandleSWMessagesWindow (response);

					if (htTemporaryResponse != null)
						GameSparks_SendMessageToGameFriends ();

				}, false);
	}

	void GameSparks_SendMessageToGameFriends()
	{
		SendMessageToGameFriends();
	}

	void SendMessageToGameFriends()
	{
		// Precondition: htTemporaryResponse is set and its scriptData holds an ArrayList under
		// gameFriends; the cast chain throws otherwise.
		ArrayList arFriends = (ArrayList) ((Hashtable) htTemporaryResponse["scriptData"])["gameFriends"];

		Hashtable gsRequest = new Hashtable ();
		gsRequest.Add ("@class", ".SendFriendMessageRequest");
		gsRequest.Add ("friendIds", arFriends);
		gsRequest.Add ("message", "giftGiftBox");

		
		WindowManager windowManager = WindowManager.current;
		windowManager.ShowProgressIndicator ();
		GameSparksController gsc = GameSparksController.current;
		gsc.StartTimer(gsRequest);
		gsc.SendAsyncRequest (gsRequest, delegate 
		                          (IDictionary<string, object> obj) {
			gsc.StopTimer();
			Hashtable response = GameSparksController.DictionaryToHashtable (obj);
			gsc.HandleCommonResponse (response);
			if (windowManager.HandleErrorWindow (response, this.gameObject, "SendMessageToGameFriends", null, 0) == false)
				return;

			windowManager.HideProgressIndicator ();

			SWUserData.shared.UpdateAccountData (response);
			windowManager.HandleSWMessagesWindow (response);
		});
	}

	#endregion

	#region timer handeling

	/// <summary>
	/// Any value of 0 or more builds a fresh SWTimer shown in hours and minutes and disables the
	/// heart button. Negative values leave everything as it is.
	/// </summary>
	public void SetTimerHearts(int remainingTime)
	{
		if(remainingTime >= 0)
		{
			
			goTimerHearts.SetActive(true);
			ButtonSendHeart.enabled = false;
			timerHearts = new SWTimer();
			timerHearts.GOTimerDisplay = goTimerHearts;
			timerHearts.textCounter = textTimerHearts;
			timerHearts.SetTimer(remainingTime, SWTimerRepresentation.hhmm);
			// timerFinished is registered by its name as a string, so renaming that method would
			// stop it being called.
			timerHearts.SetCallbackReceiverTimerFinished(gameObject, "timerFinished", null);
		}	
	}

	void timerFinished()
	{

		// Resets the saved timeGiftGiftBox wait to 0 and drops the timer, so BackupTimers has
		// nothing left to save.
		SWUserData.shared.SetRemainingTimer(userId, "timeGiftGiftBox", 0);
		timerHearts = null;
		ButtonSendHeart.enabled = true;		
	}

	public void BackupTimers()
	{

		if(timerHearts != null)
		{
			// Saves the remaining interval in milliseconds as the timer reports it, cast to int,
			// under the same key that timerFinished resets.
			SWUserData.shared.SetRemainingTimer(userId, "timeGiftGiftBox", (int)timerHearts.GetTimeIntervalInMS());
		}
	}
	#endregion
}
