/*
 * Announces a level-up. InitWithContent reads the new level and an optional message id, then shows
 * the localized rank title, the level and that rank's advantages. Once the window has fully
 * appeared, OnPopInFinished sends a dismiss request for the message. The share button shares the
 * player's referral code and the download link.
 */
using System.Collections;

public class WindowNewRank : Window
{
	public tk2dTextMesh textHeadline;
	public tk2dTextMesh textNewLevel;
	public tk2dTextMesh textNewRank;
	public tk2dTextMesh textAdvantages;
	public tk2dUIItem buttonOk;
	public tk2dUIItem buttonShare;

	private string messageId;

	private string localizedRank;
	private int level;

	#region unity events

	public override void Start ()
	{
		base.Start ();
		
		this.buttonOk.GetComponentInChildren<tk2dTextMesh>().text = Lang.GetText(SWGM.constants.LocDefault, "Ok", "Ok");
		this.buttonShare.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Share");
		
		this.textHeadline.text = SWHelper.GetLocalizedString("Level Up");
	}

	#endregion
	
	public override void OnPopInFinished ()
	{
		base.OnPopInFinished ();
		// The controller is found by a scene search here. A null messageId, which is the result
		// when msgId was missing, skips the request.
		GameSparksController gsc = (GameSparksController)FindObjectOfType(typeof(GameSparksController));
		if(this.messageId != null)
		{
			gsc.SendAsyncDismissMessageRequest(this.messageId);
		}
	}

	public void InitWithContent(Hashtable htData)
	{
		if(htData != null)
		{
			this.messageId = htData.ContainsKey("msgId") ? SWHelper.SafeStringCast(htData["msgId"]) : null;

			// newLevel selects both the title key and the advantages entry; for example, level 5
			// reads titleUserRank_5 and the "l5" entry of the user-rank advantages table.
			this.level = SWHelper.SafeIntCast(htData["newLevel"]);
			this.localizedRank = SWHelper.GetLocalizedString("titleUserRank_" + this.level);

			this.textNewRank.text = SWHelper.GetLocalizedPlaceholderExchangedString("You're now #title#", new Hashtable {{"#title#", this.localizedRank}});
			string localizedMessage = SWHelper.GetLocalizedPlaceholderExchangedString("You're now level #level#", new Hashtable {{"#level#", "^1" + this.level + "^3"}});
			this.textNewLevel.text = localizedMessage;

			Hashtable htAdvantages = (Hashtable)SWVStoreData.shared.GetGameDataAdvantagesUserRank()[("l" + this.level)];
			string advantages = SWVStoreData.shared.GetAdvantageDescription(htAdvantages, true, false);
			this.textAdvantages.text = advantages;
		}
	
	}
	
	private void ButtonSharePressed()
	{
		Hashtable htParams = new Hashtable();
		htParams.Add("#code#", SWUserData.shared.referralCode);
		htParams.Add("#url#", SWGM.constants.URL_downloadLink);
		SWNativePlugin.ShareText(SWHelper.GetLocalizedString("invite_subject"), SWHelper.GetLocalizedPlaceholderExchangedString("invite_body", htParams), "Share your code with others!");
	}

	/// <summary>
	/// Closing queues the inbox it came from at the end of the window order before this one pops out.
	/// </summary>
	private void ButtonOkPressed()
	{
		Hashtable htParams = new Hashtable();
		htParams.Add("windowOrder", "end");
		WindowManager.ProcessGameAction(GameAction.openInbox, htParams);
		this.popOut();
	}
}
