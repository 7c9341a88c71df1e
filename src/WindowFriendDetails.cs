/*
 * Shows a popup with another player's profile, built from a user Hashtable: name, rank, country
 * flag, current character, mount and pets, best score and distance, contest medals and mission
 * counts. Start only localizes the button label, so the caller must call InitWithUserData to fill
 * the window. InitWithUserData reads everything from the nested "scriptData" and "stats" tables
 * and then starts LoadProfilePicture. That coroutine first checks ResourceHolder's temporary
 * texture cache and downloads the image only when it is missing. It then builds a sprite under
 * placeholderPicture, and OnDestroy later destroys that sprite's collection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindowFriendDetails : Window {

	public tk2dTextMesh textHeadline;
	public tk2dUIItem buttonCancel;
	
	public tk2dTextMesh textRankNumber;
	public tk2dTextMesh textRankTitle;
	public tk2dSprite spriteCountryFlag;

	public GameObject placeholderPicture;
	/// <summary>
	/// Set only by LoadProfilePicture; OnDestroy uses it to find and destroy the sprite collection
	/// that CreateFromTexture built for the downloaded picture.
	/// </summary>
	tk2dSprite spritePicture;
	public tk2dSprite defaultImage;
	
	public tk2dSprite spriteCharacter;
	public tk2dSprite spriteMount;
	public tk2dSprite spriteRunningPet;
	public tk2dSprite spriteFlyingPet;
	public tk2dTextMesh textLevelCharacter;
	public tk2dTextMesh textLevelMount;
	
	public tk2dSprite starRankFlyingPet;
	public tk2dSprite starRankRunningPet;
	
	public tk2dTextMesh textBestScore;
	public tk2dTextMesh textBestDistance;
	public tk2dTextMesh valueBestScore;
	public tk2dTextMesh valueBestDistance;
	public tk2dTextMesh textGamesPlayed;
	public tk2dTextMesh valueGamesPlayed;
	
	public tk2dTextMesh textHeadlineContest;
	public tk2dTextMesh textContestGoldMedal;
	public tk2dTextMesh textContestSilverMedal;
	public tk2dTextMesh textContestBronzeMedal;
	
	public tk2dTextMesh textHeadlineMissions;
	public tk2dTextMesh textMissionRank5;
	public tk2dTextMesh textMissionRank4;
	public tk2dTextMesh textMissionRank3;
	public tk2dTextMesh textMissionRank2;
	public tk2dTextMesh textMissionRank1;

	// Loaded Profile Picture
	private WWW www;


	#region MonoBehaviour

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start()
	{	
		// call super
		base.Start();
		
		// The guard lets the window run with no cancel button assigned; otherwise the button's
		// first child text mesh gets the localized "Ok", shrunk to a width of 3.6.
		if(buttonCancel != null){
			buttonCancel.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Ok");
			SWHelper.AdjustHorizontalTextSize (buttonCancel.GetComponentInChildren<tk2dTextMesh>(), 3.6f);
		}

	}


	/// <summary>
	/// fill window with user data.
	/// </summary>
	public void InitWithUserData(Hashtable htUser, bool isSelf=false){
		
		// With no user table the window keeps its prefab texts and sprites, and no picture
		// download starts.
		if(htUser == null){
			Debug.Log("User is null");
			return;
		}
		
		// A missing key gives null here, but a value of another type makes the cast throw.
		Hashtable scriptData = (Hashtable)htUser["scriptData"];
		
		// Stays null when scriptData is missing; every later stats read checks for null and falls
		// back to 0.
		Hashtable stats = scriptData != null ? (Hashtable)scriptData["stats"] : null;

		// Everything except the profile picture sits inside this block, so without scriptData the
		// name, rank and stats keep their prefab values.
		if(scriptData != null){
			
			// character & mounts
			string shortCode = (string)scriptData["curChar"];
			// Only a missing "curChar" hides the sprite and shows "Error"; a missing "chars" table
			// or entry leaves the character preview as it is, with no message.
			if( shortCode != null){
				System.Collections.Hashtable scriptDataCollection = (System.Collections.Hashtable) scriptData["chars"];
				if (scriptDataCollection != null) {
					System.Collections.Hashtable hTable = (System.Collections.Hashtable) scriptDataCollection[shortCode];
					if(hTable != null){
						
						int currentLevel = SWHelper.SafeIntCast(hTable["level"]);
						
						// The level replaces the "#level#" placeholder in the localized format, so
						// level 7 is inserted as 7.
						textLevelCharacter.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_level_short", new Hashtable{{"#level#", currentLevel}});
						
						// set character to preview
						string scdSpriteName = SWHelper.GetCharacterPreviewSpriteName(shortCode ,currentLevel);
						spriteCharacter.SetSprite(ResourceHolder.sharedHolder.scdCharacterPreview, scdSpriteName);

						// set position to origin
						Bounds bounds = spriteCharacter.GetUntrimmedBounds();
						// Sets y to half the sprite's untrimmed height, so a sprite whose bounds
						// are centred on its pivot rests its bottom edge on local y 0; a height of
						// 3 gives y 1.5.
						spriteCharacter.transform.localPosition = new Vector3(spriteCharacter.transform.localPosition.x, bounds.extents.y, spriteCharacter.transform.localPosition.z);

					}
				}
			} else {
				spriteCharacter.gameObject.SetActive(false);
				Debug.LogError("No Character shortcode found!");
				textLevelCharacter.text = "Error";
			}
			
			// mount
			string mountShortCode = (string)scriptData["curMount"];
			// The literal text "null" counts as no mount, and the whole parent container is
			// hidden.
			if(mountShortCode != null && !mountShortCode.Equals("null")){
				System.Collections.Hashtable scriptDataCollection = (System.Collections.Hashtable) scriptData["mounts"];
				
				if (scriptDataCollection != null) {
					System.Collections.Hashtable hTable = (System.Collections.Hashtable) scriptDataCollection[mountShortCode];
					if(hTable != null){
						
						int currentLevel = SWHelper.SafeIntCast(hTable["level"]);
						
						textLevelMount.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_level_short", new Hashtable{{"#level#", currentLevel}});
						
						// set mount to preview
						string scdSpriteName = SWHelper.GetMountPreviewSpriteName(mountShortCode ,currentLevel);
						spriteMount.SetSprite(ResourceHolder.sharedHolder.scdMountPreview, scdSpriteName);

						// set mount position to origin
						Bounds bounds = spriteMount.GetUntrimmedBounds();
						spriteMount.transform.localPosition = new Vector3(spriteMount.transform.localPosition.x, bounds.extents.y, spriteMount.transform.localPosition.z);
						
					}
				} else {
					// Unlike the character, a missing "mounts" table hides the mount sprite and
					// shows "Error"; a missing entry for the short code only skips the update.
					spriteMount.gameObject.SetActive(false);
					Debug.LogError("No Mount Data found!");
					textLevelMount.text = "Error";
				}

			} else {
				// hide window element
				spriteMount.transform.parent.gameObject.SetActive(false);
			}
			
			// pets
			string runningPetShortCode = (string)scriptData["curRpet"];
			// Pet details come from the store data by short code, not from the user's tables, so
			// no pet level is shown; "prvname" names the preview sprite and "rarity" sets the star
			// count.
			if(runningPetShortCode != null && !runningPetShortCode.Equals("null")){
				
				Hashtable petData = SWVStoreData.shared.GetPetData(runningPetShortCode);
				if(petData != null){
					string scdSpriteName = (string)petData["prvname"];
					spriteRunningPet.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, scdSpriteName);
					
					// set pet position to origin
					Bounds bounds = spriteRunningPet.GetUntrimmedBounds();
					spriteRunningPet.transform.localPosition = new Vector3(spriteRunningPet.transform.localPosition.x, bounds.extents.y, spriteRunningPet.transform.localPosition.z);
					
					int rarity = SWHelper.SafeIntCast(petData["rarity"]);
					SWHelper.CreateRankingCentered(starRankRunningPet, rarity, false);
				} else {
					// An unknown pet is only logged; its section stays visible with the prefab
					// sprite.
					Debug.LogError(runningPetShortCode+" not found in Data!");
				}

			} else {
				spriteRunningPet.transform.parent.gameObject.SetActive(false);
			}
			
			string flyingPetShortCode = (string)scriptData["curFpet"];
			// Same as the running pet, except the sprite is not repositioned and an unknown pet is
			// not logged.
			if(flyingPetShortCode != null && !flyingPetShortCode.Equals("null")){
				
				Hashtable petData = SWVStoreData.shared.GetPetData(flyingPetShortCode);
				if(petData != null){
					string scdSpriteName = (string)petData["prvname"];
					spriteFlyingPet.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, scdSpriteName);
					
					int rarity = SWHelper.SafeIntCast(petData["rarity"]);
					SWHelper.CreateRankingCentered(starRankFlyingPet, rarity, false);
				}

			} else {
				spriteFlyingPet.transform.parent.gameObject.SetActive(false);
			}
			


		// name
		string username = (string)htUser["displayName"];
		if(username != null){
			// The name is cut to 18 characters and put into the "#name#" placeholder; the headline
			// is then fitted to a width of 12.
			username = SWHelper.GetTruncatedString(username, 18);
			textHeadline.text = SWHelper.GetLocalizedPlaceholderExchangedString("friendwindow_username_info", new Hashtable{{"#name#", username}});
			SWHelper.AdjustHorizontalTextSize(textHeadline, 12f);
		}
		
		// Rank
		// the level is still saved in cloud as 'ulvl' in the script data
		int level = SWHelper.SafeIntCast(scriptData["ulvl"]);
		// A missing "ulvl" goes through SafeIntCast, and the same level picks the localized rank
		// title below.
		textRankNumber.text = SWHelper.GetLocalizedString("Rank")+": "+level;
		textRankTitle.text = SWUserData.shared.getLocalizedUserRank(level);
		// The flag sprite name is "flag_" plus the stored code.
		if(scriptData.ContainsKey("country")){
			string countryCode = SWHelper.SafeStringCast( scriptData["country"] );
			string countrySpriteName = "flag_"+countryCode;
			// just make sure a sprite for it exists
			if(spriteCountryFlag.GetSpriteIdByName(countrySpriteName) > 0){
				// The sprite is set only when the lookup returns a positive id; otherwise the flag
				// keeps its prefab sprite and stays visible.
				spriteCountryFlag.SetSprite(countrySpriteName);
			}
		} else {
			spriteCountryFlag.gameObject.SetActive(false);
		}
		


		// evaluate data
		textBestScore.text = SWHelper.GetLocalizedString("Best Highscore");
		// A missing stats table or key shows a score of 0; the value is read as a long.
		valueBestScore.text = SWHelper.GetScoreFormat(stats != null && stats.ContainsKey("highscore")
				? SWHelper.SafeLongCast(stats["highscore"]) : 0);

		textBestDistance.text = SWHelper.GetLocalizedString("Best Distance");
		valueBestDistance.text = SWHelper.GetMetersFormat(stats != null && stats.ContainsKey("distance")
				? SWHelper.SafeLongCast(stats["distance"]) : 0);

		// Games played is shown only for the player's own profile; for others the whole parent row
		// is hidden.
		if(isSelf) {
			textGamesPlayed.text = SWHelper.GetLocalizedString("games played");
			valueGamesPlayed.text = SWHelper.GetScoreFormat(stats!= null && stats.ContainsKey("gamesPlayed")
					? SWHelper.SafeLongCast(stats["gamesPlayed"]) : 0);
		} else {
			textGamesPlayed.transform.parent.gameObject.SetActive(false);
		}

		// evaluate contest data
		textHeadlineContest.text = SWHelper.GetLocalizedString("Contest");
		// "rankMedal1" to "rankMedal3" fill gold, silver and bronze in that order; each missing
		// key shows "0" through concatenation with the empty string.
		Hashtable dayData = stats != null ? (Hashtable) stats["dailyLeague"] : null;
		if (dayData != null) {
			textContestGoldMedal.text = string.Empty + ((dayData.ContainsKey("rankMedal1"))?SWHelper.SafeIntCast(dayData["rankMedal1"]):0);
			textContestSilverMedal.text = string.Empty + ((dayData.ContainsKey("rankMedal2"))?SWHelper.SafeIntCast(dayData["rankMedal2"]):0);
			textContestBronzeMedal.text = string.Empty + ((dayData.ContainsKey("rankMedal3"))?SWHelper.SafeIntCast(dayData["rankMedal3"]):0);
		} else {
			textContestGoldMedal.text = "0";
			textContestSilverMedal.text = "0";
			textContestBronzeMedal.text = "0";
		}
		
		// evaluate missions data
		textHeadlineMissions.text = SWHelper.GetLocalizedString("Missions");
		// Each "completedRankN" key fills the text for rank N; without a missions table all five
		// show "0".
		Hashtable missionsData = stats != null ? (Hashtable) stats["missions"] : null;
		if (missionsData != null) {
			textMissionRank5.text = string.Empty + ((missionsData.ContainsKey("completedRank5"))?SWHelper.SafeIntCast(missionsData["completedRank5"]):0);
			textMissionRank4.text = string.Empty + ((missionsData.ContainsKey("completedRank4"))?SWHelper.SafeIntCast(missionsData["completedRank4"]):0);
			textMissionRank3.text = string.Empty + ((missionsData.ContainsKey("completedRank3"))?SWHelper.SafeIntCast(missionsData["completedRank3"]):0);
			textMissionRank2.text = string.Empty + ((missionsData.ContainsKey("completedRank2"))?SWHelper.SafeIntCast(missionsData["completedRank2"]):0);
			textMissionRank1.text = string.Empty + ((missionsData.ContainsKey("completedRank1"))?SWHelper.SafeIntCast(missionsData["completedRank1"]):0);
		} else {
			textMissionRank1.text = "0";
			textMissionRank2.text = "0";
			textMissionRank3.text = "0";
			textMissionRank4.text = "0";
			textMissionRank5.text = "0";
		}

		}

		// Read outside the scriptData block, so the picture loads even when the other data is
		// missing.
		string url = (string)htUser["profilePic"];

		if (url != null) {
			// The coroutine runs on this window, so destroying the window stops a pending
			// download.
			StartCoroutine(LoadProfilePicture (url));
		}

	}

	/// <summary>
	/// Downloads the profile picture from given url
	/// </summary>
	/// <param name="url">URL.</param>
	IEnumerator LoadProfilePicture(string url) {
		ResourceHolder resHolder = ResourceHolder.sharedHolder;

		// Check if texture has already been downloaded earlier
		Texture tex = resHolder.GetTextureFromTemporaryContainer (url);

		// no, download it now
		if (tex == null) {
			// load file
			www = new WWW (url);
			// Suspends the coroutine until the request has finished.
			yield return www;

			tex = www.texture;

			// Caches the texture under its URL, so reopening the window for the same user skips
			// the download.
			resHolder.AddTextureToTemporaryContainer (tex, url);
		}
		
		// create and adjust object
		GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(tex, tk2dSpriteCollectionSize.Explicit(10,640), new Rect(0,0,tex.width,tex.height), new Vector2(tex.width*0.5f, tex.height*0.5f));
		go.transform.parent = placeholderPicture.transform;
		go.transform.localScale = Vector3.one;
		// The -0.1 z offset separates the picture's depth from the placeholder's other content.
		go.transform.localPosition = new Vector3(0,0,-0.1f);
		// Keeps the reference for OnDestroy.
		spritePicture = go.GetComponent<tk2dSprite>();

		// remove default image
		defaultImage.gameObject.SetActive(false);

		// release the download
		if (www != null) {
			// Only a fresh download leaves www set; a cache hit skips this.
			www.Dispose ();
			www = null;
		}
	}


	/// <summary>
	/// closes window.
	/// </summary>
	public void ButtonCallbackClose(){
		// Closing goes through the base Window's popOut.
		popOut();
	}
	
	/// <summary>
	/// Raises the destroy event. Destroys the picture collection first
	/// </summary>
	public override void OnDestroy () {

		if (spritePicture != null) {
			// The collection made by CreateFromTexture is its own GameObject, which is not removed
			// with the sprite, so it is destroyed here before the base cleanup.
			GameObject.Destroy(spritePicture.Collection.gameObject);
		}

		base.OnDestroy ();
	}
	#endregion

}
