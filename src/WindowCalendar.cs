/*
 * Builds a daily-reward calendar by cloning a template entry once per day and filling each clone
 * from the store's calendar data and the user's rewarded and claimed day counts. Start sets the
 * localized texts, and Init must be called to build the grid. The entry for the current rewarded
 * day is selected, moved forward in z and given an endless scale tween. After a successful claim
 * request, SetActiveElementAsClaimed undoes the tween and the z offset, checks the entry and
 * relabels the close button. The claim request locks the window and shows a progress indicator
 * until its response arrives.
 */
using System;
using System.Collections;
using UnityEngine;
using GameSparks.Api.Messages;

public class WindowCalendar : Window
{
	// layout
	public tk2dTextMesh textHeadline;
	public tk2dTextMesh textDescription;
	// button close
	public tk2dUIItem buttonClose;
	
	// calendar entry
	public CalendarElementController baseEntry;
	/// <summary>
	/// Set in Init only when CalendarDaysRewarded falls in 1..maxDays, and
	/// SetActiveElementAsClaimed dereferences it.
	/// </summary>
	private CalendarElementController activeCalendarElement;
	/// <summary>
	/// Init trims this field in place to a multiple of sizeEntry, so it keeps the trimmed value
	/// afterwards.
	/// </summary>
	public float widthCalendar = 16.0f;
	public float sizeEntry = 5.0f;
	public float scaleEntry = 1.0f;
	
	/// <summary>
	/// Number of entries built, one per day; their data keys run from "d1" to "d" + maxDays.
	/// </summary>
	private int maxDays = 28;
	
	/// <summary>
	/// Amount the selected entry is pulled toward the camera; SetActiveElementAsClaimed adds it
	/// back to restore the template's z.
	/// </summary>
	private float zDiff = 0.5f;
	
	// life cycle
	public override void OnPopInFinished()
	{
		TutorialManager.HandleTutorial("windowOpenedCalendar");
		
		base.OnPopInFinished();
	}
	
	public override void OnPopOutFinished()
	{
		TutorialManager.HandleTutorial("windowClosedCalendar");
		
		base.OnPopOutFinished();
	}
	
	public override void Start()
	{
		base.Start();
		
		// btn close
		tk2dTextMesh tm = buttonClose.GetComponentInChildren<tk2dTextMesh>();
		tm.text = SWHelper.GetLocalizedString("Ok");
		SWHelper.AdjustHorizontalTextSize(tm, 2.6f, false);

		
		// localisation
		SWHelper.SetShadowText(textHeadline, SWHelper.GetLocalizedString("Daily Reward"));
		textDescription.text = SWHelper.GetLocalizedString("calendar desc");
	}
	
	public void Init()
	{
		// base
		baseEntry.gameObject.SetActive(true);

		// Example: width 16 and size 5 give 16 % 5 = 1, so the width becomes 15; if sizeEntry
		// exceeds the width, the width becomes 0.
		widthCalendar -= widthCalendar % sizeEntry;
		
		// After trimming the division is exact, e.g. 15 / 5 = 3 per row; a width of 0 gives 0, so
		// every entry wraps onto a new row.
		int perRow = (int)Mathf.Floor(widthCalendar / sizeEntry);
		// Centers the row on the parent origin: with width 15 and size 5, xStart is -7.5 + 2.5 =
		// -5, so the columns sit at -5, 0 and 5.
		float xStart = -widthCalendar * 0.5f + sizeEntry * 0.5f;
		float xCurrent = xStart;
		// The first row starts 1.75 entry sizes above the parent origin, and later rows step
		// downward.
		float yCurrent = sizeEntry * 1.75f;
		int rowCount = 0;
		for (int i = 0; i < maxDays; ++i) {
			// new entry
			CalendarElementController newEntry = (CalendarElementController)UnityEngine.Object.Instantiate(baseEntry);
			newEntry.transform.parent = baseEntry.transform.parent;
			newEntry.transform.localScale = Vector3.one;
			newEntry.transform.localPosition = new Vector3(xCurrent, yCurrent, baseEntry.transform.localPosition.z);
			newEntry.transform.localScale = new Vector3(scaleEntry, scaleEntry, 1.0f);
			
			// selected
			if (i + 1 == SWUserData.shared.CalendarDaysRewarded) { // selected
				newEntry.SetSelected(true);
				
				// position z correction by body height
				float zDiff = this.zDiff;
				newEntry.transform.localPosition = new Vector3(xCurrent, yCurrent, baseEntry.transform.localPosition.z - zDiff);
				
				activeCalendarElement = newEntry;
				AnimateElement(newEntry);
			} else {
				newEntry.SetSelected(false);
			}
			
			// reward type
			if (SWVStoreData.shared.CalendarData.ContainsKey("d" + (i + 1))) {
				Hashtable rewardData = (Hashtable)SWVStoreData.shared.CalendarData["d" + (i + 1)];
				// hidden has priority
				if (rewardData.ContainsKey("hidden") && (bool)rewardData["hidden"]) {
					newEntry.textCount.gameObject.SetActive(false);
					newEntry.spritePPU.gameObject.SetActive(false);
					newEntry.spriteCurrency.gameObject.SetActive(false);
					newEntry.textHidden.gameObject.SetActive(true);
				} else if (rewardData.ContainsKey("pets")) {
					// if only pets, set pet as currency
					ArrayList pets = (ArrayList)rewardData["pets"];
					// Only the first pet in the list is shown; its shortCode looks up the pet
					// data, whose "prvname" names the sprite in the pet preview collection.
					Hashtable petData = SWVStoreData.shared.GetPetData((string)((Hashtable)pets[0])["shortCode"]);
					string previewSprite = (string)petData["prvname"];
					
					newEntry.spriteCurrency.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, previewSprite);
					
					// count
					if (((Hashtable)pets[0]).ContainsKey("amount")) {
						newEntry.textCount.text = "x " + SWHelper.SafeIntCast(((Hashtable)pets[0])["amount"]);
					} else {
						newEntry.textCount.gameObject.SetActive(false);
					}
					
					newEntry.spritePPU.gameObject.SetActive(false);
					newEntry.textHidden.gameObject.SetActive(false);
				} else {
					newEntry.textHidden.gameObject.SetActive(false);
					
					// Only one key is displayed, so with several keys the one shown follows the
					// Hashtable's enumeration order.
					ArrayList keyValues = new ArrayList(rewardData.Keys);
					
					if (keyValues.Count > 0) {
						// A shortCode that SetRewardSpriteIcon does not know leaves both sprites
						// as the template had them.
						SetRewardSpriteIcon((string)keyValues[0], newEntry.spriteCurrency, newEntry.spritePPU);
						// count
						newEntry.textCount.text = "x " + SWHelper.SafeIntCast(rewardData[keyValues[0]]);
					}
				}
			} else {
				newEntry.SetEmpty();
			}
			
			// set claimed
			if (i < SWUserData.shared.CalendarDaysClaimed) {
				newEntry.spriteChecker.gameObject.SetActive(true);
			} else {
				newEntry.spriteChecker.gameObject.SetActive(false);
			}
			
			// day
			newEntry.textDay.text = string.Empty + (i + 1);
			
			// calculate position for next entry
			++rowCount;
			// With perRow 3, entries 0 to 2 fill the first row, and entry 3 returns to xStart one
			// sizeEntry lower.
			if (rowCount >= perRow) {
				rowCount = 0;
				xCurrent = xStart;
				yCurrent -= sizeEntry;
			} else {
				xCurrent += sizeEntry;
			}
		}
		// Hides the template so that only the clones stay visible.
		baseEntry.gameObject.SetActive(false);
	}
	
	// collider called methods
	void ButtonClosePressed()
	{
		// The close button takes the same route as cancel in the base window.
		ButtonCancelPressed();
	}

	
	// Helper
	public static void SetRewardSpriteIcon(string shortCode, tk2dSprite currencySprite, tk2dSprite ppuSprite)
	{
		// Each currency code sets the currency sprite and hides the PPU sprite; each PPU code does
		// the reverse. Any other code changes neither sprite.
		if (shortCode.Equals("currency3")) {
			currencySprite.SetSprite("Herz");
			ppuSprite.gameObject.SetActive(false);
		} else if (shortCode.Equals("currency2")) {
			currencySprite.SetSprite("KristallSchaedel");
			ppuSprite.gameObject.SetActive(false);
		} else if (shortCode.Equals("currency1")) {
			currencySprite.SetSprite("Gold");
			ppuSprite.gameObject.SetActive(false);
		} else if (shortCode.Equals("FGNORMAL")) {
			currencySprite.SetSprite("EdelsteinN");
			ppuSprite.gameObject.SetActive(false);
		} else if (shortCode.Equals("FGEPIC")) {
			currencySprite.SetSprite("EdelsteinE");
			ppuSprite.gameObject.SetActive(false);
		} else if (shortCode.Equals("PPU_FINALDASH")) {
			ppuSprite.SetSprite("FinalDash");
			currencySprite.gameObject.SetActive(false);
		} else if (shortCode.Equals("PPU_STARTDASH")) {
			ppuSprite.SetSprite("StartDash");
			currencySprite.gameObject.SetActive(false);
		} else if (shortCode.Equals("PPU_SHIELD")) {
			ppuSprite.SetSprite("Schild");
			currencySprite.gameObject.SetActive(false);
		} else if (shortCode.Equals("PPU_RELAY")) {
			ppuSprite.SetSprite("Relay");
			currencySprite.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Scales the entry to 110% of scaleEntry and back in an endless ping-pong (iterations -1);
	/// with scaleEntry 1 it runs between 1 and 1.1.
	/// </summary>
	private void AnimateElement(CalendarElementController cec)
	{
		GoTweenConfig config = new GoTweenConfig();
		config.easeType = GoEaseType.ExpoInOut;
		config.vector3Prop("localScale", new Vector3(1.1f * scaleEntry, 1.1f * scaleEntry, 1f));
		config.loopType = GoLoopType.PingPong;
		config.iterations = -1;

		Go.to(cec.gameObject.transform, 1.0f, config);
	}
	
	public bool isClaimable()
	{
        return false;
	}
	
	/// <summary>
	/// Needs activeCalendarElement to be set, which Init does only for an in-range rewarded day.
	/// </summary>
	private void SetActiveElementAsClaimed()
	{
		activeCalendarElement.spriteChecker.gameObject.SetActive(true);
		tk2dTextMesh buttonText = buttonClose.GetComponentInChildren<tk2dTextMesh>();
		SWHelper.SetShadowText(buttonText, SWHelper.GetLocalizedString("Close"));
		buttonText.transform.localPosition = new Vector3(0.0f, buttonText.transform.localPosition.y,
																buttonText.transform.localPosition.z);
		// Fits the relabeled text to 90% of the button collider's width.
		SWHelper.AdjustHorizontalTextSize(buttonText, buttonClose.GetComponent<Collider>().bounds.size.x * 0.90f, false);

		
		// The tween must be killed before the scale is reset, or its next update would overwrite
		// the scale.
		Go.killAllTweensWithTarget(activeCalendarElement.gameObject.transform);
		activeCalendarElement.gameObject.transform.localScale = new Vector3(scaleEntry, scaleEntry, 1.0f);
		// Adding zDiff back reverses the forward offset applied in Init.
		activeCalendarElement.transform.localPosition = new Vector3(activeCalendarElement.transform.localPosition.x,
																	activeCalendarElement.transform.localPosition.y,
																	activeCalendarElement.transform.localPosition.z + zDiff);
	}
	
	// Gamesparks
	private void GameSparks_ClaimReward()
	{
		// lock register process
		Lock();

		// show progress
		windowManager.ShowProgressIndicator();
		
		// send
		GameSparksController.current.SendAsyncEventRequest("EVT_CLAIMDAILYREWARD", new Hashtable() {
		}, delegate(System.Collections.Generic.IDictionary<string, object> obj)
        {
			// The callback reads the response as a Hashtable, like the rest of this method.
			Hashtable response = GameSparksController.DictionaryToHashtable(obj);
			
			// A false result ends the callback early, after the progress indicator is hidden and
			// the lock taken at the start is released.
			if (!windowManager.HandleErrorWindow(response)) {
				windowManager.HideProgressIndicator();
				
				Unlock();

				return;
			}
			
			// freshly set day as claimed
			SWUserData.shared.CalendarDaysClaimed = SWUserData.shared.CalendarDaysRewarded;
		
			// set active element as claimed
			SetActiveElementAsClaimed();
			
			// get reward data
			if (response.ContainsKey("scriptData")) {
				
				// A reward window opens only when the response carries scriptData.reward.
				Hashtable scriptData = (Hashtable)response["scriptData"];
				if (scriptData.ContainsKey("reward")) {
					
					Hashtable rewardTable = (Hashtable)scriptData["reward"];
					// show reward window
					WindowReward windowReward = windowManager.CreateRewardWindow();
					windowReward.InitWithContent(rewardTable);
					// The reward window is inserted as a child at its own local position.
					windowManager.InsertWindowAsChild(windowReward, WindowPosition.UseWindowLocalPosition);
				}
			}

			// update account data
			SWUserData.shared.UpdateAccountData(response);
			
			// close progress indicator (shop sets this to hide on open)
			windowManager.HideProgressIndicator();
			
			// Releasing the lock last keeps the window locked until all the updates above are
			// done.
			Unlock();
		}, false);
	}
}
