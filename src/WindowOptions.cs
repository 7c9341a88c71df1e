/*
 * Options window with three tab panels for sound and graphics, account and statistics, of which
 * only one is visible at a time. Start localizes and size-fits the labels, seeds the four settings
 * toggles and the sensitivity slider from SWGM, and fills the account and statistics values from
 * SWUserData. The settings toggle handlers write straight back to SWGM, while the slider value is
 * stored only when pop-out finishes. A nickname change goes through an input window whose confirm
 * callback sends an event request and, on success, updates the stored name and the ranking views.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

public class WindowOptions : Window
{
	public tk2dTextMesh textHeadline;
	public tk2dUIItem buttonClose;
	public tk2dTextMesh textClose;
	
	public tk2dUIItem buttonSupport;
	public tk2dTextMesh textSupport;
	public tk2dUIItem buttonFacebook;
	public tk2dTextMesh textFacebook;
	
	public tk2dTextMesh textTab1;
	public tk2dTextMesh textTab2;
	public tk2dTextMesh textTab3;
	
	// Content 1 - Sound + Graphic
	public GameObject Content1;
	public tk2dUIToggleControl Content1_Music;
	public tk2dUIToggleControl Content1_Sound;
	public tk2dUIToggleControl Content1_DeathAnimations;
	public tk2dUIToggleControl Content1_LowSpecsVersion;
	public tk2dUIScrollbar Content1_SliderSensitivityFlightMode;
	/// <summary>
	/// Converts between the stored flight sensitivity and the slider position: a stored 1.5 shows
	/// the slider at 0.75, and a slider at 0.75 stores 1.5.
	/// </summary>
	float sensFactor = 2f;


	public tk2dTextMesh textVersion;
	
	// Content 2 - Account
	public GameObject Content2;
	public tk2dTextMesh Content2_Headline_nickName;
	public tk2dTextMesh Content2_nickname;
	public tk2dUIItem Content2_buttonChangeNick;
	public tk2dTextMesh Content2_textChangeNick;
	public tk2dUIItem Content2_buttonChangeCountry;
	public tk2dTextMesh Content2_textChangeCountry;
	public tk2dTextMesh Content2_textCountry;
	public tk2dSprite Content2_spriteFlag;
	public tk2dUIToggleControl Content2_GameCenter;
	
	// Content 3 - Statistics
	public GameObject Content3;
	public tk2dTextMesh Content3_Headline_records;
	public tk2dTextMesh Content3_gamesPlayed;
	public tk2dTextMesh Content3_gamesPlayed_value;
	public tk2dTextMesh Content3_bestHighscore;
	public tk2dTextMesh Content3_bestHighscore_value;
	public tk2dTextMesh Content3_bestDistance;
	public tk2dTextMesh Content3_bestDistance_value;


	#region unity events

	/// <summary>
	/// Subscribed only while enabled so a disabled or destroyed window is not called by the
	/// country-flag or Game Center connect events.
	/// </summary>
	public virtual void OnEnable () {
		SWGM.On_UpdateOwnCountryFlag += UpdateOwnCountryFlag;
		GameCenterManager.GamesSparksConnectStatusChanged += OnGameCenterConnectChanged;
	}
	
	public virtual void OnDisable () {
		SWGM.On_UpdateOwnCountryFlag -= UpdateOwnCountryFlag;
		GameCenterManager.GamesSparksConnectStatusChanged -= OnGameCenterConnectChanged;
	}

	public override void OnPopOutFinished ()
	{
		if(this.Content1_SliderSensitivityFlightMode != null)
		{
			// The product is floored at 0.1, so a slider at 0 or 0.02 still stores 0.1; if no
			// slider is assigned, the stored value is left unchanged.
			SWGM.shared.OptionsFlightModeSensitivity =  Mathf.Max(0.1f, this.Content1_SliderSensitivityFlightMode.Value * sensFactor);
		}
	}

	private void OnGameCenterConnectChanged(bool isConnected)
	{
		// Mirrors the connection state into the toggle. Start hides that toggle's object, so this
		// changes only its state.
		this.Content2_GameCenter.IsOn = isConnected;
	}
	
	private void UpdateOwnCountryFlag () {
		this.Content2_textCountry.text = SWHelper.GetLocalizedString("country_" + SWUserData.shared.CountryCode);
		string spriteName = "flag_" + SWUserData.shared.CountryCode;
		// The flag sprite changes only when the lookup returns an id above zero, otherwise the
		// previous flag stays; the country name text is always updated.
		if(Content2_spriteFlag.GetSpriteIdByName(spriteName) > 0)
		{
			Content2_spriteFlag.SetSprite(spriteName);
		}
	}
	
	public override void Start ()
	{
		base.Start ();

		this.textClose.text = SWHelper.GetLocalizedString ("Close");
		SWHelper.AdjustHorizontalTextSize(this.textClose, 3.3f, false, false);

		this.textSupport.text = SWHelper.GetLocalizedString ("Support");
		SWHelper.AdjustHorizontalTextSize(this.textSupport, 3.3f, false, false);
		// The tab labels share one maximum width of 3.4, Close and Support use 3.3 and the two
		// Change buttons use 2.0, each passed to AdjustHorizontalTextSize.
		float tabMaxWidth = 3.4f;

		// tab bar
		
		SWHelper.SetShadowText(this.textHeadline, SWHelper.GetLocalizedString("Options"));


		this.textTab1.text =  SWHelper.GetLocalizedString("sound + graphic");
		SWHelper.AdjustHorizontalTextSize(this.textTab1, tabMaxWidth, false, false);

		this.textTab2.text =  SWHelper.GetLocalizedString("account settings");
		SWHelper.AdjustHorizontalTextSize(this.textTab2, tabMaxWidth, false, false);

		this.textTab3.text =  SWHelper.GetLocalizedString("statistics");
		SWHelper.AdjustHorizontalTextSize(this.textTab3, tabMaxWidth, false, false);
		

		this.textFacebook.text = SWHelper.GetLocalizedString("button_visitUsOnFacebook");

		// content 1 - sound
		
		this.Content1.SetActive(true);
		// Tab 1 is the panel shown on open, and the tab handlers keep exactly one of the three
		// panels active.
		this.Content2.SetActive(false);
		this.Content3.SetActive(false);

		this.Content1_Music.descriptionTextMesh.text = SWHelper.GetLocalizedString("Music");
		this.Content1_Music.IsOn = SWGM.shared.OptionsMusicEnabled;

		this.Content1_Sound.descriptionTextMesh.text = SWHelper.GetLocalizedString("Sound");
		this.Content1_Sound.IsOn = SWGM.shared.OptionsSoundEnabled;

		this.Content1_DeathAnimations.descriptionTextMesh.text = SWHelper.GetLocalizedString("Show End Game Sequence");
		this.Content1_DeathAnimations.IsOn = SWGM.shared.OptionsShowDeathAnimations;
		
		this.Content1_LowSpecsVersion.descriptionTextMesh.text = SWHelper.GetLocalizedString("Low Specs Version");
		this.Content1_LowSpecsVersion.IsOn = SWGM.shared.OptionsLowSpecsEnabled;
		
		// The slider is optional: both this setup and OnPopOutFinished skip it when the reference
		// is unassigned.
		if(this.Content1_SliderSensitivityFlightMode != null)
		{
			this.Content1_SliderSensitivityFlightMode.Value = SWGM.shared.OptionsFlightModeSensitivity / sensFactor;
			this.Content1_SliderSensitivityFlightMode.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("FlightMode Sensitivity");
		}
		this.textVersion.text = SWHelper.clientVersionString;
		
		// content 2 - account
		this.Content2_Headline_nickName.text = SWHelper.GetLocalizedString("User Account");
		this.Content2_nickname.text = string.IsNullOrEmpty(SWUserData.shared.DisplayName) ? "<none>" : SWUserData.shared.DisplayName;
		this.Content2_textChangeNick.text = SWHelper.GetLocalizedString("Change");
		SWHelper.AdjustHorizontalTextSize(this.Content2_textChangeNick, 2.0f, false, true);
		this.Content2_textChangeCountry.text = SWHelper.GetLocalizedString("Change");
		SWHelper.AdjustHorizontalTextSize(this.Content2_textChangeCountry, 2.0f, false, true);
		
		// Fills the country label and flag once here; later updates arrive through
		// On_UpdateOwnCountryFlag.
		this.UpdateOwnCountryFlag();

		// game center disabled
		this.Content2_GameCenter.gameObject.SetActive(false);
		
		// content 3 - stats
		this.Content3_Headline_records.text = SWHelper.GetLocalizedString("My Records");
		
		this.Content3_gamesPlayed.text = SWHelper.GetLocalizedString("games played");
		this.Content3_gamesPlayed_value.text = string.Empty + SWUserData.shared.PlayedGames;
		
		this.Content3_bestHighscore.text = SWHelper.GetLocalizedString("Best Highscore");
		this.Content3_bestHighscore_value.text = SWHelper.GetScoreFormat(SWUserData.shared.Highscore);
		
		this.Content3_bestDistance.text = SWHelper.GetLocalizedString("Best Distance");
		this.Content3_bestDistance_value.text = SWHelper.GetMetersFormat(SWUserData.shared.Distance) + "m";

	}

	#endregion
	#region clicks callbacks
	
	private void ButtonOkPressed()
	{
		this.popOut();
	}

	/// <summary>
	/// Opens a mail draft whose escaped body carries the user id, client version, device model, OS
	/// and device identifier, plus the Android advertising id only when that call returns non-null.
	/// </summary>
	private void ButtonSupportPressed()
	{
		string mailSubject = "Nosferatu 2 - Run From The Sun Support";
		string mailBody = "";

		mailBody += "\n";
		mailBody += "----------------- please don't remove this information ----------------\n";
		mailBody += "UserId:" + SWUserData.shared.userId + " ClientVersion:" + SWHelper.clientVersionString + "\n";
		mailBody += "Device:" + SystemInfo.deviceModel +" OS:" + SystemInfo.operatingSystem + "\n";
		mailBody += "DeviceId:" + SystemInfo.deviceUniqueIdentifier + "\n";
		string androidId = GA.SettingsGA.GetAdvertisingIDAndroid();
		if (androidId != null) {
			mailBody += "AndroidAdId:" + androidId + "\n";
		}
		mailBody += "-----------------------------------------------------------------------\n";
		string mailToURL = "mailto:support@prinoro.example?subject=" + SWHelper.escapeURL(mailSubject) + "&body=" + SWHelper.escapeURL(mailBody);
		Debug.Log("MAIL:" + mailToURL);
		Application.OpenURL(mailToURL);
	}
	
	private void ButtonChangeNickPressed()
	{
		// The input window is prefilled with the current name, or empty when there is none, and on
		// confirm calls CallbackNickChanged by name on this object. It is inserted as a child, and
		// this window stays open.
		WindowInputText TempWindow = windowManager.CreateInputTextWindow();
		TempWindow.SetContent("Change Nickname", "");
		TempWindow.textInput.emptyDisplayText = SWHelper.GetLocalizedString("Nickname");
		TempWindow.textInput.emptyDisplayLabel.text = TempWindow.textInput.emptyDisplayText;
		TempWindow.textInput.Text = string.IsNullOrEmpty(SWUserData.shared.DisplayName) ? "" : SWUserData.shared.DisplayName;
		TempWindow.SetConfirmCallback(
			this.gameObject, "CallbackNickChanged"
		);
		windowManager.InsertWindowAsChild(TempWindow);
	}
	

	private void ButtonChangeCountryPressed()
	{
		// Country selection goes through the game action handler with no parameters; the label
		// refresh comes back through UpdateOwnCountryFlag.
		WindowManager.ProcessGameAction(GameAction.openSelectOwnCountryWindow, null);
	}
	
	private void ButtonFacebook()
	{
		Application.OpenURL(SWGM.constants.URL_facebookSite);
	}
	
	private void ButtonTermsOfService()
	{
		Application.OpenURL(SWGM.constants.URL_termsOfService);
	}
	
	private void ButtonFAQ()
	{
		Application.OpenURL(SWGM.constants.URL_faq);
	}

	/// <summary>
	/// Entering the name already shown skips the server call and only fires the tutorial hook.
	/// Otherwise the progress indicator is shown, the event request is timed, and the reply is
	/// converted to a Hashtable for the common and error handlers.
	/// </summary>
	private void CallbackNickChanged(string newNick)
	{
		if(!newNick.Equals(this.Content2_nickname.text))
		{
			Hashtable htParams = new Hashtable();
			htParams.Add("name", newNick);
			this.windowManager.ShowProgressIndicator();
			
			GameSparksController gsc = GameSparksController.current;
			gsc.StartEventTimer("EVT_CHANGEDISPLAYNAME");
			gsc.SendAsyncEventRequest("EVT_CHANGEDISPLAYNAME", htParams, delegate(IDictionary<string, object> obj) {
				
				gsc.StopTimer();
				Hashtable ht = GameSparksController.DictionaryToHashtable(obj);
				gsc.HandleCommonResponse(ht);
				
				// A false result from HandleErrorWindow ends the callback here, so the label, the
				// stored name and the rankings keep their old values.
				if(!windowManager.HandleErrorWindow(ht))
				{
					return;
				}
				windowManager.HideProgressIndicator();
				
				// The new name is stored locally before the leaderboard data and ranking values
				// are refreshed; the account data and any messages in the reply are handled after
				// that.
				this.Content2_nickname.text = newNick;
				SWUserData.shared.DisplayName = newNick;
				SWGM.shared.ssc.GameSparks_getSocialLeaderboardData();
				SWGM.shared.ssc.UpdateRankingViewValues();
				
				SWUserData.shared.UpdateAccountData(ht);
				this.windowManager.HandleSWMessagesWindow(ht);
				
				TutorialManager.HandleTutorial("changeNameWindowCallback");
				
			}, false);
			
		}
		else
		{
			TutorialManager.HandleTutorial("changeNameWindowCallback");
		}
	}
	
	/// <summary>
	/// Each tab handler does nothing when its panel is already visible; otherwise it shows that
	/// panel and hides the other two.
	/// </summary>
	private void TabButton1Pressed()
	{
		if (!Content1.activeSelf) {
			this.Content1.SetActive(true);
			this.Content2.SetActive(false);
			this.Content3.SetActive(false);
			
		}
	}
	
	private void TabButton2Pressed()
	{
		if (!Content2.activeSelf) {
			this.Content1.SetActive(false);
			this.Content2.SetActive(true);
			this.Content3.SetActive(false);
		}
	}
	
	private void TabButton3Pressed()
	{
		if(!Content3.activeSelf)
		{
			this.Content1.SetActive(false);
			this.Content2.SetActive(false);
			this.Content3.SetActive(true);
		}
	}
	
	/// <summary>
	/// The toggles were seeded from these same options in Start, and each handler just inverts the
	/// stored flag.
	/// </summary>
	private void ToggleMusic()
	{
		bool musicEnabled = SWGM.shared.OptionsMusicEnabled;
		SWGM.shared.OptionsMusicEnabled = !musicEnabled;
	}
	
	private void ToggleSound()
	{
		SWGM.shared.OptionsSoundEnabled = !SWGM.shared.OptionsSoundEnabled;
	}
	
	private void ToggleDeathAnimations()
	{
		SWGM.shared.OptionsShowDeathAnimations = !SWGM.shared.OptionsShowDeathAnimations;
	}
	
	private void ToggleLowSpecsVersion()
	{
		SWGM.shared.OptionsLowSpecsEnabled = !SWGM.shared.OptionsLowSpecsEnabled;
		// The changed flag is stored at once; the alert, opened as a child window, only tells the
		// player that a restart is needed.
		WindowAlert tempWindow = windowManager.CreateAlertWindow();
		tempWindow.SetContent("Low Specs Version", "application must be restarted for changes to take effect");
		
		windowManager.InsertWindowAsChild(tempWindow);
	}

	private void ToggleConnectGameCenter()
	{
		// Connect or disconnect is chosen from the stored registration flag; the toggle itself is
		// not set here.
		if(SWUserData.shared.HasRegisteredGameCenterWithGameSparks)
		{
			GameCenterManager.Instance.DisconnectWithGameSparks();
		}
		else
		{
			GameCenterManager.Instance.ConnectWithGameSparks();
		}
	}
	#endregion

}
