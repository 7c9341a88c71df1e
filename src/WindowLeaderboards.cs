/*
 * Shows a leaderboard window with up to four tabs, each backed by a Hashtable config from the list
 * given to InitWithLeaderboards. That list must be set before the pop-in finishes, because
 * OnPopInFinished loads tab 1 straight away. Every tab switch or filter toggle goes through
 * ShowContent(int), which clears the old rows and calls ShowContent(Hashtable) to send a
 * GameSparks request. The async callback then clones the hidden template row once per returned
 * score and sizes the scroll area. The activeTab, isAroundMe and isMyCountry fields are read on
 * every reload, so a toggle keeps the current tab and a tab switch keeps both filters.
 */
using System.Collections;
using UnityEngine;

public class WindowLeaderboards : Window
{
    public tk2dTextMesh textHeadline;
    public tk2dUIScrollableArea scrollableArea;
    /// <summary>
    /// Template row; it stays hidden except while the response callback clones it, and ClearContent
    /// never destroys it.
    /// </summary>
    public LeaderboardEntryController baseLeaderboardEntry;
    public tk2dTextMesh textStatus;
    public GameObject goTab1;
    public GameObject goTab2;
    public GameObject goTab3;
    public GameObject goTab4;
    public GameObject goCheckerMyPosition;
    public tk2dTextMesh textButtonMyPosition;
    public GameObject goButtonMyCountry;
    public GameObject goCheckerMyCountry;
    public tk2dTextMesh textButtonMyCountry;
    public tk2dTextMesh textButtonOk;
    public GameObject goGameCenterLeaderboard;

    /// <summary>
    /// 1-based tab number; ShowContent(int) maps it to leaderboards[activeTab - 1].
    /// </summary>
    int activeTab;
    /// <summary>
    /// Leaderboard configs, read for title, shortCode, entryCount, shortCodeCountry, social, icon
    /// and hideFlag.
    /// </summary>
    ArrayList leaderboards;
    bool isAroundMe;
    bool isMyCountry;

    public override void Awake()
    {
        base.Awake();
        baseLeaderboardEntry.gameObject.SetActive(false);
        textStatus.gameObject.SetActive(false);

        textHeadline.text = SWHelper.GetLocalizedString("Leaderboards");
        textButtonMyPosition.text = SWHelper.GetLocalizedString("My Position");
        textButtonMyCountry.text = SWHelper.GetLocalizedString("My Country");
        textButtonOk.text = SWHelper.GetLocalizedString("Ok");

        goCheckerMyPosition.SetActive(isAroundMe);
        goCheckerMyCountry.SetActive(isMyCountry);
        // The country button stays hidden until a leaderboard with a shortCodeCountry key is
        // shown.
        goButtonMyCountry.SetActive(false);
        goGameCenterLeaderboard.gameObject.SetActive (false);
    }

    public override void OnPopInFinished()
    {
        base.OnPopInFinished();
        activeTab = 1;
        ShowContent(activeTab);
    }
	
	public void InitWithLeaderboards(ArrayList scLeaderboards) 
	{
		leaderboards = scLeaderboards;
        // Tabs beyond the list length are hidden, so a list of two hides tabs 3 and 4 and labels
        // tabs 1 and 2. Tab 1 always reads index 0, so the list needs at least one entry.
        if(leaderboards.Count < 4) {
            goTab4.SetActive(false);
		} else {
            goTab4.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(((Hashtable) leaderboards[3])["title"]));
		}
        if(leaderboards.Count < 3) {
            goTab3.SetActive(false);
		} else {
            goTab3.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(((Hashtable) leaderboards[2])["title"]));
		}
        if(leaderboards.Count < 2) {
            goTab2.SetActive(false);
		} else {
            goTab2.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(((Hashtable) leaderboards[1])["title"]));
		}
        goTab1.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(((Hashtable) leaderboards[0])["title"]));
	}

    void ShowContent(int leaderboard)
    {
        textStatus.gameObject.SetActive(false);
        // Pending profile picture loads for the previous rows are stopped before those rows are
        // destroyed.
        AbortProfileLoading();
        ClearContent();

        ShowContent((Hashtable)leaderboards[leaderboard - 1]);
    }



    void ShowContent(Hashtable htLeaderboard)
    {
        windowManager.ShowProgressIndicator();

        string shortCode = SWHelper.SafeStringCast(htLeaderboard ["shortCode"]);
        int entryCount = SWHelper.SafeIntCast(htLeaderboard ["entryCount"]);
		
		GameSparksController gsc = GameSparksController.current;        
        Hashtable request = new Hashtable(); 

        if(isAroundMe) {
			request.Add("@class", ".AroundMeLeaderboardRequest");
			// A positive entryCount in the config wins; zero or a missing value falls back to the
			// constants, with a separate limit for the around-me request.
			request.Add("entryCount", entryCount > 0 ? entryCount  : SWGM.constants.maxWorldAroundMeLeaderboardEntries);
        } else{
			request.Add("@class", ".LeaderboardDataRequest");
			request.Add("entryCount", entryCount > 0 ? entryCount  : SWGM.constants.maxWorldLeaderboardEntries);
			// Only the plain request takes an offset, and it always starts at 0.
			request.Add("offset", "0");
        }

        // With a country short code present the country button appears, and when the toggle is on
        // the request targets a per-country board: shortCodeCountry "TOP" with country code "DE"
        // gives "TOP.userCountry.DE". Without the key the toggle keeps its state but has no
        // effect.
        if (htLeaderboard.ContainsKey ("shortCodeCountry")) {
            goButtonMyCountry.SetActive(true);
            if(isMyCountry) {
                shortCode = SWHelper.SafeStringCast (htLeaderboard ["shortCodeCountry"]) + ".userCountry." + SWUserData.shared.CountryCode;
			}
		} else {
			goButtonMyCountry.SetActive(false);
		}
		
		request.Add("leaderboardShortCode", shortCode);
		
        if (htLeaderboard.ContainsKey ("social")) {
            // A configured value is sent as a bool; otherwise the string "false" is sent.
            request.Add("social", (bool) htLeaderboard ["social"]);
        } else {
            request.Add("social", "false");
        }
        
        gsc.StartTimer(request);
        gsc.SendAsyncRequest(request, delegate(System.Collections.Generic.IDictionary<string, object> obj) {
            gsc.StopTimer();
            Hashtable ht = GameSparksController.DictionaryToHashtable(obj);
			
			gsc.HandleCommonResponse(ht);

			windowManager.HideProgressIndicator();
			
			// NO_ENTRY and INVALID on the short code only show a status text and keep the window
			// open. Any other response for which HandleErrorWindow returns false closes the
			// window.
			if(ht.ContainsKey("error") 
               && ((Hashtable)ht["error"]).ContainsKey("leaderboardShortCode") 
               && SWHelper.SafeStringCast(((Hashtable)ht["error"])["leaderboardShortCode"]).Equals("NO_ENTRY")) {
				textStatus.gameObject.SetActive(true);
                textStatus.text = SWHelper.GetLocalizedString("no entry in this leaderboard");
			} else if(ht.ContainsKey("error") 
                      && ((Hashtable)ht["error"]).ContainsKey("leaderboardShortCode") 
                      && SWHelper.SafeStringCast(((Hashtable)ht["error"])["leaderboardShortCode"]).Equals("INVALID")) {
				textStatus.gameObject.SetActive(true);
                textStatus.text = SWHelper.GetLocalizedString("no entries in this leaderboard");
			} else if(!windowManager.HandleErrorWindow(ht)) {
				popOut();
			} else {
                // A missing data list is shown the same way as an empty leaderboard.
                ArrayList data = (ArrayList)ht ["data"];
                if(data == null) {
					textStatus.gameObject.SetActive(true);
                    textStatus.text = SWHelper.GetLocalizedString("no entries in this leaderboard");
					return;
				}

                // The template is activated so its clones start active; it is hidden again after
                // the loop.
                baseLeaderboardEntry.gameObject.SetActive(true);

				Vector3 creationPosition = baseLeaderboardEntry.transform.localPosition;
				float singleEntryHeight = 0f;
				// Row spacing is the first clone's background height times 1.1, measured once and
				// reused for every row.
				float singleEntryHeightFactor = 1.1f;
				float scrollEntryHeight = 0f;
				float yOwn = 0f;
				bool hideFlag = false;
                string iconName = null;
                Vector3 iconScale = Vector3.one;
				
                if(htLeaderboard.ContainsKey ("icon")) {
                    Hashtable htIcon = (Hashtable) htLeaderboard ["icon"];
                    iconName = SWHelper.SafeStringCast (htIcon ["iconName"]);
                    if(htIcon.ContainsKey ("scale")) {
                    	Hashtable htScale = (Hashtable) htIcon ["scale"];
                    	if (htScale.ContainsKey ("x")) {
                            iconScale.x = SWHelper.SafeFloatCast (htScale ["x"]);
                        }
                        if (htScale.ContainsKey ("y")) {
                            iconScale.y = SWHelper.SafeFloatCast (htScale ["y"]);
                        }
                    }
				}
				
				if (htLeaderboard.ContainsKey ("hideFlag")) {
					if((bool) htLeaderboard ["hideFlag"] == true) {
						hideFlag = true;
					}
				}

                foreach(Hashtable htScore in data) {

                    LeaderboardEntryController baseLeaderboardEntryInstance = (LeaderboardEntryController) Instantiate(baseLeaderboardEntry);
					// Clones share the template's parent and scale and start at the template's
					// position, each placed one row height below the previous one.
					baseLeaderboardEntryInstance.gameObject.transform.parent = baseLeaderboardEntry.gameObject.transform.parent;
					baseLeaderboardEntryInstance.transform.localScale = baseLeaderboardEntry.transform.localScale;

					baseLeaderboardEntryInstance.transform.localPosition = creationPosition;

					// Hiding the flag frame moves the name 1.7 units left and widens its wrap to
					// 242 to fill the freed space.
					if(hideFlag) {
						baseLeaderboardEntryInstance.spriteFlag.transform.parent.gameObject.SetActive(false);
                        baseLeaderboardEntryInstance.textName.transform.localPosition -= new Vector3(1.7f, 0f, 0f);
                        baseLeaderboardEntryInstance.textName.wordWrapWidth = 242;
					} else {
						string countryFlagName = null;
						// userCountry is preferred over country. Only a flag name with a positive
						// sprite id is applied; otherwise the template's flag stays.
						if(htScore.ContainsKey ("userCountry")) {
							countryFlagName = "flag_" + SWHelper.SafeStringCast(htScore ["userCountry"]);
						} else if(htScore.ContainsKey ("country")) {
							countryFlagName = "flag_" + SWHelper.SafeStringCast(htScore ["country"]);
						}
						
						if(countryFlagName != null) {
							if(baseLeaderboardEntryInstance.spriteFlag.GetSpriteIdByName(countryFlagName) > 0) {
								baseLeaderboardEntryInstance.spriteFlag.SetSprite(countryFlagName);
							}
                        }
					}
					
					string tempName = SWHelper.SafeStringCast (htScore ["userName"]);
					// An empty or missing user name shows the localized Guest label.
					if(string.IsNullOrEmpty(tempName)) {
						baseLeaderboardEntryInstance.textName.text = SWHelper.GetLocalizedString ("Guest");
					} else {
						baseLeaderboardEntryInstance.textName.text = tempName;
					}
                    baseLeaderboardEntryInstance.userId = SWHelper.SafeStringCast (htScore ["userId"]);
					baseLeaderboardEntryInstance.textRank.text = "" + SWHelper.SafeIntCast (htScore ["rank"]);
					baseLeaderboardEntryInstance.textScore.text = SWHelper.GetScoreFormat(SWHelper.SafeIntCast (htScore ["score"]));

					baseLeaderboardEntryInstance.parentWindow = this;
					
                    // Without an icon key the template icon is left as is; the literal string
                    // "null" hides the icon.
                    if (iconName != null) {
                        if(!iconName.Equals ("null")) {
                            baseLeaderboardEntryInstance.spriteIcon.SetSprite (iconName);
                        	baseLeaderboardEntryInstance.spriteIcon.scale = iconScale;
                        } else {
                            baseLeaderboardEntryInstance.spriteIcon.gameObject.SetActive(false);
						}
					}

					// The player's own row gets a grey color highlight, and yOwn records its
					// offset from the first row.
					if (baseLeaderboardEntryInstance.userId.Equals (SWUserData.shared.userId)) {
						SWHelper.TweenColorHighlight (baseLeaderboardEntryInstance.background, new Color(0.6f, 0.6f, 0.6f, 1));
						yOwn = scrollEntryHeight;
						Debug.Log ("OWN Y:" + yOwn);
					}

					// Only Facebook ids queue a picture; each queued entry pairs the picture URL
					// with the row's default portrait sprite for LoadProfilePictures.
					if (htScore.ContainsKey ("externalIds")) {
						Hashtable htExternalIds = (Hashtable)htScore["externalIds"];
						Hashtable htPictureObject;
						if (htExternalIds.ContainsKey ("FB")) {
                            htPictureObject = new Hashtable ();
							htPictureObject.Add ("link", SWHelper.GetFacebookPictureURL (SWHelper.SafeStringCast (htExternalIds ["FB"])));
							htPictureObject.Add ("tk2dSprite", baseLeaderboardEntryInstance.defaultPortrait);
							listProfilePics.Add (htPictureObject);
						}
					}
					
					if (singleEntryHeight == 0) {
						Bounds bounds = baseLeaderboardEntryInstance.background.GetComponent<Renderer>().bounds;
						Vector3 vectorTest = bounds.size;
						singleEntryHeight = vectorTest.y * singleEntryHeightFactor;
					}
					
					scrollEntryHeight += singleEntryHeight;
					creationPosition = creationPosition + new Vector3 (0f, -singleEntryHeight, 0f);
				}

				// Content length is all rows minus half a row, but at least one row: ten rows of
				// height 20 give max(20, 200 - 10) = 190.
				scrollableArea.ContentLength = Mathf.Max(singleEntryHeight, (scrollEntryHeight - singleEntryHeight*0.5f));

				float areaDiff = 0f;
				// In around-me mode the content shifts up by the overflow, capped at half of the
				// visible length minus one row. With visible length 100 and the 190 above,
				// areaDiff = min(90, 40) = 40. Other modes put the container back at zero.
				if(scrollableArea.ContentLength > scrollableArea.VisibleAreaLength) {
					areaDiff = Mathf.Min(scrollableArea.ContentLength - scrollableArea.VisibleAreaLength, (scrollableArea.VisibleAreaLength - singleEntryHeight) * 0.5f);
				}
				
				baseLeaderboardEntry.gameObject.SetActive(false);
				
				if(isAroundMe) {
					scrollableArea.contentContainer.transform.localPosition = new Vector3(0, areaDiff, 0);
				} else {
					scrollableArea.contentContainer.transform.localPosition = Vector3.zero;
				}
				
				// Pictures load in a coroutine only after all rows exist.
				if(listProfilePics != null && listProfilePics.Count > 0){
						StartCoroutine(LoadProfilePictures());
				}
			}

		});
	}
	
	void ClearContent() 
	{
		// Destroys every row except the template; DestroyImmediate removes them at once instead of
		// at frame end.
		LeaderboardEntryController[] controllers = transform.GetComponentsInChildren<LeaderboardEntryController>();
		for(int i = 0; i < controllers.Length; i ++)
		{
			LeaderboardEntryController controller = controllers[i];
			if(controller != baseLeaderboardEntry) {
				DestroyImmediate(controller.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Pressing the tab already shown does nothing, while the toggles below reload the current tab
	/// every time.
	/// </summary>
	void ButtonTab1() 
	{
		if(activeTab != 1) {
			activeTab = 1;
			ShowContent(activeTab);
		}
	}

	void ButtonTab2() 
	{
		if(activeTab != 2) {
			activeTab = 2;
			ShowContent(activeTab);
		}
	}
	
	void ButtonTab3() 
	{
		if(activeTab != 3) {
			activeTab = 3;
			ShowContent(activeTab);
		}
	}
	
	void ButtonTab4() 
	{
		if(activeTab != 4) {
			activeTab = 4;
			ShowContent(activeTab);
		}
	}

	void ButtonToggleMyPosition() 
	{
		// Flipping the filter switches between the around-me and the plain request class on
		// reload.
		isAroundMe = !isAroundMe;
		goCheckerMyPosition.SetActive(isAroundMe);
		ShowContent(activeTab);
	}
	
	void ButtonToggleMyCountry() 
	{
		// Only changes the request for leaderboards with a shortCodeCountry key.
		isMyCountry = !isMyCountry;
		goCheckerMyCountry.SetActive(isMyCountry);
		ShowContent(activeTab);
	}

    void ButtonSocialLeaderboardTouched()
    {
    }
}
