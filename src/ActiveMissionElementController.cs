/*
 * Fills one row of the mission list from a mission Hashtable: a title with character and mount
 * names filled in, a description, difficulty stars, a progress bar, a countdown and one reward
 * element per reward key. SetDailyMissionContent is a separate, simpler filler that reads the
 * current daily mission from SWUserData. The static helpers build localized title and description
 * strings and pick requirement shortcodes by type and index. They can also be used without an
 * instance. The star sprite and reward controller act as templates: they are cloned as needed and
 * then hidden. A claim touch or an expiring timer is passed on to the WindowActiveMissions found
 * in the scene, together with the stored mission id.
 */
using System;
using UnityEngine;
using System.Collections;

public class ActiveMissionElementController : MonoBehaviour {

    public tk2dTextMesh textTitle;					// Titel der Aufgabe
	public tk2dTextMesh textDescription;			// Beschreibung der Aufgabe
	public tk2dTextMesh textProgress;				// Aktueller Wert der Aufgabe

	public tk2dUIProgressBar progressBar;
	public tk2dSlicedSprite background;				// Hintergrundbild des Elements

	public tk2dUIItem buttonClaim;					// Klickbutton zum Abholen der Belohnung

    public GameObject goTimer;						// Grafisches Element für die verbleibende Zeit
    public tk2dTextMesh textTimer;					// Text für die verbleibende Zeit

    /// <summary>
    /// Template only: SetContent clones it once for every reward key, including the first, and
    /// hides this original afterwards.
    /// </summary>
    public RewardElementController baseRewardController;	// Belohnungselement. Bei mehr als 1 Belohnung wird eine Kopie erstellt und verschoben.
    /// <summary>
    /// Template star: each shown star is a clone of it, laid out on a diagonal, and the original is
    /// hidden once the clones exist.
    /// </summary>
    public tk2dSprite spriteRankStar;						// Sterne, die die Schwierigkeit anzeigen
    public GameObject goCompleted;							// Grafisches Element des Schecks, falls Aufgabe abgeschlossen
    public GameObject goNewMission;							// Grafisches Element, dass die Aufgabe als neu markiert

    /// <summary>
    /// Set by SetContent and handed to WindowActiveMissions.ClaimMission when the claim button is
    /// touched.
    /// </summary>
    private String missionId;										// Id der Aufgabe
	
	/// <summary>
	/// Created only when SetContent gets a non-empty "missions" list and a "tRem" value; its finish
	/// callback reloads the whole mission window.
	/// </summary>
	private SWTimer timer;											// Zeit bis Aufgabe erneuert wird

	// Use this for initialization
	void Start () 
	{
	
	}
	
    /// <summary>
    /// Reads the daily mission from SWUserData instead of taking a Hashtable. Its keys ("finished",
    /// "mGoal", "mDesc", "mDifficulty") differ from the ones SetContent reads.
    /// </summary>
    public void SetDailyMissionContent()
    {
        textTitle.text = SWHelper.GetLocalizedString("Daily Mission");

        Hashtable htData = SWUserData.shared.GetCurrentDailyMission();
        // "finished" is optional, but when present it must hold a boxed bool, or the cast throws.
        if (htData.ContainsKey("finished") && (bool)htData["finished"] == true)
        {
            goCompleted.SetActive(true);
            tk2dTextMesh textCompletion = goCompleted.GetComponentInChildren<tk2dTextMesh>();
            textCompletion.text = SWHelper.GetLocalizedString("Completed!");
            SWHelper.AdjustHorizontalTextSize(textCompletion, 4f, false, true);
        }
        else
        {
            goCompleted.SetActive(false);
        }


        Hashtable htPlaceholders = new Hashtable();
        // The goal is converted to int and then to a string, so "#goal#" in the localized "mDesc"
        // text is replaced by a plain number.
        int iPPUGoal = SWHelper.SafeIntCast(htData["mGoal"]);
        htPlaceholders.Add("#goal#", string.Empty + iPPUGoal);
    	textDescription.text = SWHelper.GetLocalizedPlaceholderExchangedString((string)htData["mDesc"], htPlaceholders);

        //rank stars
        string rank = SWHelper.SafeStringCast(htData["mDifficulty"]);
        if (rank != null)
        {
            // The first character of the difficulty value is dropped before parsing: a value such
            // as "X3" gives "3", so three stars are shown.
            int rankValue = SWHelper.SafeIntCast(rank.Substring(1, rank.Length - 1));
            if (rankValue > 0)
            {
                Vector3 posOffset = new Vector3(0.3f, 0.3f, 0);
                // The start point shifts back so the row is centred on the template: for 2 stars
                // by half an offset, for 3 by a full offset (stars at -0.3, 0, +0.3 on both axes).
                // Any other count starts at the template itself.
                Vector3 posNextStar = (rankValue == 2) ? spriteRankStar.transform.localPosition - 0.5f * posOffset
                                : (rankValue == 3) ? spriteRankStar.transform.localPosition - posOffset : spriteRankStar.transform.localPosition;
                for (int j = 0; j < rankValue; ++j)
                {
                    // Clones are made while the template is still active, so they come out
                    // visible. The template is only hidden after the loop.
                    tk2dSprite newSprite = GameObject.Instantiate(spriteRankStar);
                    newSprite.transform.parent = spriteRankStar.transform.parent;
                    newSprite.transform.localScale = Vector3.one;
                    newSprite.transform.localPosition = posNextStar;
                    posNextStar += posOffset;
                }
            }
        }
        // Runs even when no difficulty was given or the rank is 0, so the template star never
        // stays visible.
        spriteRankStar.gameObject.SetActive(false);
    }

	/// <summary>
	/// misId is kept for the claim call. "requires" is a list of Hashtables, each with a "type" and
	/// a "shortcode", that the name lookups below search through.
	/// </summary>
	public void SetContent(Hashtable htData, String misId) 
	{	
		ArrayList requirements = (ArrayList)htData["requires"];

        this.missionId = misId;
        // Only "social" and "game" change the background. A missing or other category keeps the
        // sprite set in the scene.
        if (htData.ContainsKey("category"))
        {
            string cat = SWHelper.SafeStringCast(htData["category"]);
            if (cat.Equals("social"))
            {
                background.SetSprite("liste_o_l_07");
            }
            else if (cat.Equals("game"))
            {
                background.SetSprite("liste_o_l_03");
            }
        }

        // The NEW badge appears only when the user's listNewMissions exists and holds this id. A
        // claimable mission hides it again further down.
        if (SWUserData.shared.listNewMissions != null && SWUserData.shared.listNewMissions.Contains(misId))
        {
            goNewMission.SetActive(true);
            goNewMission.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("NEW!");
        }
        else
        {
            goNewMission.SetActive(false);
        }

        //Get character strings
        String character1 = null;
        String character2 = null;
        String mount = null;
        {
            // Looks up the first character, the second character and the first mount. A missing
            // requirement leaves its name null, while a store entry without "name" gives "?".
            string shortcode = GetRequirementValue("character", requirements, 0);
            if (shortcode != null)
            {
                Hashtable htCharData = SWVStoreData.shared.GetCharacterData(shortcode);
                character1 = htCharData.ContainsKey("name") ? SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htCharData["name"])) : "?";
            }
            shortcode = GetRequirementValue("character", requirements, 1);
            if (shortcode != null)
            {
                Hashtable htCharData = SWVStoreData.shared.GetCharacterData(shortcode);
                character2 = htCharData.ContainsKey("name") ? SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htCharData["name"])) : "?";
            }
            shortcode = GetRequirementValue("mount", requirements, 0);
            if (shortcode != null)
            {
                Hashtable htMountData = SWVStoreData.shared.GetMountData(shortcode);
                mount = htMountData.ContainsKey("name") ? SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htMountData["name"])) : "?";
            }
        }

        // Mission name
        {
            // All three placeholders are added even when their names stayed null.
            Hashtable htPlaceholders = new Hashtable();            
            htPlaceholders.Add("#charname#", character1);
            htPlaceholders.Add("#charname2#", character2);
            htPlaceholders.Add("#mountname#", mount);
            
            textTitle.text = SWHelper.GetLocalizedPlaceholderExchangedString(SWHelper.SafeStringCast(htData["title"]), htPlaceholders);
        }

        //rank stars
        int rank = SWHelper.SafeIntCast(htData["rank"]);
        // Same star layout as the daily mission, but centring extends to 5 stars.
        if (rank > 0)
        {
            Vector3 posOffset = new Vector3(0.3f, 0.3f, 0);
            // Each step back is half an offset per extra star. For rank 5 the start is the
            // template minus (0.6, 0.6), so the stars sit at -0.6, -0.3, 0, +0.3 and +0.6. Ranks
            // above 5 start at the template.
            Vector3 posNextStar = (rank == 2) ? spriteRankStar.transform.localPosition - 0.5f * posOffset
                            : (rank == 3) ? spriteRankStar.transform.localPosition - posOffset
                            : (rank == 4) ? spriteRankStar.transform.localPosition - 1.5f * posOffset 
                            : (rank == 5) ? spriteRankStar.transform.localPosition - 2.0f * posOffset 
                            : spriteRankStar.transform.localPosition;
            for (int i = 0; i < rank; ++i)
            {
                tk2dSprite newSprite = GameObject.Instantiate(spriteRankStar);
                newSprite.transform.parent = spriteRankStar.transform.parent;
                newSprite.transform.localScale = Vector3.one;                
                newSprite.transform.localPosition = posNextStar;
                posNextStar += posOffset;
            }
        }
        // Hidden regardless of rank, so only the clones remain visible.
        spriteRankStar.gameObject.SetActive(false);

        //Show claim button, when mission is completed
        if (htData.ContainsKey("claim") && (bool)htData["claim"] == true)
        {
            // When "claim" is true, the button is labelled and progress, timer and NEW badge are
            // switched off. "claim" must be a boxed bool if present.
            buttonClaim.GetComponentInChildren <tk2dTextMesh>().text = SWHelper.GetLocalizedString("Claim");

            //disable progress
            textProgress.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(false);

            goTimer.SetActive(false);
            goNewMission.SetActive(false);
        }
        else
        {
            // Without a claim flag the button is hidden, so it can only be touched for a claimable
            // mission.
            buttonClaim.gameObject.SetActive(false);
        }

        // Only the first entry of "missions" is used. With no list or an empty one, the
        // description, progress and timer objects keep their scene state.
        ArrayList missions = (ArrayList)htData["missions"];
		if (missions != null && missions.Count > 0) 
		{
            Hashtable htMission = (Hashtable)missions[0];

            // The type drives both the description text and whether progress is shown. Only types
            // starting with "total" get a progress bar.
            string missionType = SWHelper.SafeStringCast(htMission["type"]);

            //Mission description text
            textDescription.text = GetLocalizedMissionDescriptionString(htMission, requirements);

            //Progress, only shown when player has positive value for mission
            if (missionType.StartsWith("total") && htData.ContainsKey("progress"))
            {
                Hashtable htProgress = (Hashtable)htData["progress"];
                // Progress is stored per mission type. Without an entry for this type, the
                // progress text and bar are hidden instead of showing zero.
                if (htProgress.ContainsKey(missionType))
                {
                    Hashtable htMissionProgress = (Hashtable)htProgress[missionType];
                    int playerValue = SWHelper.SafeIntCast(htMissionProgress["value"]);
                    int goal = SWHelper.SafeIntCast(htMission["goal"]);
                    // For example, 7 done of a goal of 20 shows "7 / 20" and sets the bar to 0.35.
                    textProgress.text = playerValue + " / " + goal;

                    // Both values are cast to float first. Integer division would give 0 for any
                    // value below the goal.
                    progressBar.Value = (float)playerValue / (float)goal;
                }
                else
                {
                    textProgress.gameObject.SetActive(false);
                    progressBar.gameObject.SetActive(false);
                }
            }
            else
            {
                textProgress.gameObject.SetActive(false);
                progressBar.gameObject.SetActive(false);
            }


            //Timer until mission ends, when not completed
            if (htData.ContainsKey("tRem"))
            {                
                // The remaining time goes unchanged into SWTimer, which takes over updating
                // goTimer and textTimer with the ddDhhHmmM_short representation.
                int dueToFinish = SWHelper.SafeIntCast(htData["tRem"]);

                timer = new SWTimer();
                timer.GOTimerDisplay = this.goTimer;
                timer.textCounter = this.textTimer;

                timer.SetTimer(dueToFinish, SWTimerRepresentation.ddDhhHmmM_short);
                // The callback is registered by name, so the string must match the method
                // TimerFinishedCallback below.
                timer.SetCallbackReceiverTimerFinished(gameObject, "TimerFinishedCallback", null);
            }
            else
            {
                goTimer.SetActive(false);
            }
        }

        // Reward, there is the default item in the scene
		Hashtable htReward = (Hashtable)htData["reward"];
		if (htReward != null) 
		{
			// Rewards are laid out from right to left, 2.5 units apart: the first at the template
			// position, the second at -2.5 and the third at -5.0. Hashtable key order is not
			// guaranteed, so the order of rewards is not fixed.
			Vector3 startPos = baseRewardController.transform.localPosition;
			Vector3 offsetReward = new Vector3(-2.5f, 0, 0);

			// Every key must be a string, or the foreach cast throws. Each clone receives its own
			// shortcode plus the whole reward table to read its data from.
			foreach (String shortcode in htReward.Keys) {

				RewardElementController rewardController = GameObject.Instantiate(baseRewardController) as RewardElementController;
				rewardController.transform.parent = baseRewardController.transform.parent;
				rewardController.transform.localScale = Vector3.one * 1.0f;
				rewardController.transform.localPosition = startPos;

				rewardController.SetReward(shortcode, htReward);

				startPos += offsetReward;

			}
		}
            
        // Hidden even when there is no reward table, so the template never shows as a reward
        // itself.
        baseRewardController.gameObject.SetActive (false);
	}

    /// <summary>
    /// When a mission's time runs out, the whole window is reloaded rather than just this row. If
    /// no window exists in the scene, only an error is logged.
    /// </summary>
    private void TimerFinishedCallback()
    {
        WindowActiveMissions missions = (WindowActiveMissions)FindObjectOfType(typeof(WindowActiveMissions));
        if (missions != null)
        {
            missions.ReloadContent();
        }
        else
        {
            Debug.LogError("WindowActiveMissions not found in scene!");
        }
    }

    /// <summary>
    /// Builds the same title as SetContent, with the same placeholders and fallbacks, but returns
    /// the string instead of writing to textTitle.
    /// </summary>
    public static string GetLocalizedMissionTitleString(Hashtable mission)
    {
        ArrayList requirements = (ArrayList)mission["requires"];

        //Get character strings
        String character1 = null;
        String character2 = null;
        String mount = null;
        {
            string shortcode = GetRequirementValue("character", requirements, 0);
            if (shortcode != null)
            {
                Hashtable htCharData = SWVStoreData.shared.GetCharacterData(shortcode);
                character1 = htCharData.ContainsKey("name") ? SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htCharData["name"])) : "?";
            }
            shortcode = GetRequirementValue("character", requirements, 1);
            if (shortcode != null)
            {
                Hashtable htCharData = SWVStoreData.shared.GetCharacterData(shortcode);
                character2 = htCharData.ContainsKey("name") ? SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htCharData["name"])) : "?";
            }
            shortcode = GetRequirementValue("mount", requirements, 0);
            if (shortcode != null)
            {
                Hashtable htMountData = SWVStoreData.shared.GetMountData(shortcode);
                mount = htMountData.ContainsKey("name") ? SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htMountData["name"])) : "?";
            }
        }

        Hashtable htPlaceholders = new Hashtable();
        htPlaceholders.Add("#charname#", character1);
        htPlaceholders.Add("#charname2#", character2);
        htPlaceholders.Add("#mountname#", mount);

        return SWHelper.GetLocalizedPlaceholderExchangedString(SWHelper.SafeStringCast(mission["title"]), htPlaceholders);

    }

    /// <summary>
    /// Branches on the mission "type". Known types use their own localization key and placeholders,
    /// and every other type falls back to "missionDesc_" plus the type. Each branch returns, so the
    /// first match wins.
    /// </summary>
    public static string GetLocalizedMissionDescriptionString (Hashtable mission, ArrayList requirements)
    {
        string missionType = SWHelper.SafeStringCast(mission["type"]);

        //location specific
        if (missionType.Equals("reachLocation"))
        {
            String locationName = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(mission["locationName"]));

            Hashtable htPlaceholders = new Hashtable();
            htPlaceholders.Add("#location#", locationName);

            // The key is fixed here, so "locationName" only fills in "#location#".
            return SWHelper.GetLocalizedPlaceholderExchangedString("missionDesc_reachLocation", htPlaceholders);
        }
        else if (missionType.Equals("totalClaimLocation"))
        {
            String locationName = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(mission["locationName"]));
            int goal = SWHelper.SafeIntCast(mission["goal"]);

            Hashtable htPlaceholders = new Hashtable();
            htPlaceholders.Add("#location#", locationName);
            // The goal is passed as an int, not as a string as in SetDailyMissionContent.
            htPlaceholders.Add("#goal#", goal);

            return SWHelper.GetLocalizedPlaceholderExchangedString("missionDesc_totalClaimLocation", htPlaceholders);
        }

        //character specific
        if (missionType.Equals("metersInGame"))
        {
            int goal = SWHelper.SafeIntCast(mission["goal"]);
            // Only the first character requirement is used. No null check is made on the shortcode
            // before the store lookup.
            string shortcode = GetRequirementValue("character", requirements, 0);
            Hashtable htCharData = SWVStoreData.shared.GetCharacterData(shortcode);
            string character = htCharData.ContainsKey("name") ? SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htCharData["name"])) : "?";
            Hashtable htPlaceholders = new Hashtable();
            htPlaceholders.Add("#name#", character);
            htPlaceholders.Add("#goal#", goal);
            return SWHelper.GetLocalizedPlaceholderExchangedString("missionDesc_metersInGame", htPlaceholders);
        }
        else if (missionType.Equals("levelReached"))
        {
            int goal = SWHelper.SafeIntCast(mission["goal"]);
            // Falls back to the first mount when there is no character requirement. The "CHAR"
            // prefix of the shortcode then decides which store table is searched.
            string shortcode = GetRequirementValue("character", requirements, 0);
            if (shortcode == null)
            {
                shortcode = GetRequirementValue("mount", requirements, 0);
            }
            Hashtable htData = shortcode.StartsWith("CHAR") ? SWVStoreData.shared.GetCharacterData(shortcode) : SWVStoreData.shared.GetMountData(shortcode);
            string name = htData.ContainsKey("name") ? SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htData["name"])) : "?";

            Hashtable htPlaceholders = new Hashtable();
            htPlaceholders.Add("#name#", name);
            htPlaceholders.Add("#goal#", goal);
            return SWHelper.GetLocalizedPlaceholderExchangedString("missionDesc_levelReached", htPlaceholders);
        }
        //pet specific
        else if (missionType.Equals("playOnePet"))
        {
            // The pet shortcode comes from the mission itself, not from the requirements. There is
            // no "?" fallback, so a missing "name" passes null on to localization.
            Hashtable htData = SWVStoreData.shared.GetPetData(SWHelper.SafeStringCast(mission["pet"]));
            string name = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htData["name"]));

            Hashtable htPlaceholders = new Hashtable();
            htPlaceholders.Add("#pet#", name);
            return SWHelper.GetLocalizedPlaceholderExchangedString("missionDesc_playOnePet", htPlaceholders);
        }
        else if (missionType.Equals("playTwoPet"))
        {
            Hashtable htData = SWVStoreData.shared.GetPetData(SWHelper.SafeStringCast(mission["pet1"]));
            string name1 = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htData["name"]));
            htData = SWVStoreData.shared.GetPetData(SWHelper.SafeStringCast(mission["pet2"]));
            string name2 = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htData["name"]));
            Hashtable htPlaceholders = new Hashtable();
            htPlaceholders.Add("#pet1#", name1);
            htPlaceholders.Add("#pet2#", name2);
            return SWHelper.GetLocalizedPlaceholderExchangedString("missionDesc_playTwoPet", htPlaceholders);
        }
        else if (missionType.Equals("totalUniquePetsOfRarity"))
        {
            // The rarity number becomes part of the key, for example rarity 3 gives
            // "missionDesc_uniquePetsOfRarity3". No placeholders are filled in.
            return SWHelper.GetLocalizedString("missionDesc_uniquePetsOfRarity" + SWHelper.SafeIntCast(mission["rarity"]));
        }
        else if (missionType.Equals("totalPets"))
        {
            // The key carries the rarity, while the goal is filled in through "#goal#".
            string locaString = "missionDesc_totalPetsOfRarity" + SWHelper.SafeIntCast(mission["rarity"]);
            Hashtable htPlaceholders = new Hashtable();
            htPlaceholders.Add("#goal#", SWHelper.SafeIntCast(mission["goal"]));
            return SWHelper.GetLocalizedPlaceholderExchangedString(locaString, htPlaceholders);
        }
        else if (missionType.Equals("totalFusion"))
        {
            string locaString = "missionDesc_totalFusionOfRarity" + SWHelper.SafeIntCast(mission["rarity"]);
            Hashtable htPlaceholders = new Hashtable();
            htPlaceholders.Add("#goal#", SWHelper.SafeIntCast(mission["goal"]));
            return SWHelper.GetLocalizedPlaceholderExchangedString(locaString, htPlaceholders);
        }
        else if (missionType.Equals("flyLevelRankEarned"))
        {
            Hashtable htPlaceholders = new Hashtable();
            htPlaceholders.Add("#rank#", SWHelper.GetLocalizedString(SWHelper.SafeStringCast(mission["rank"])));
            return SWHelper.GetLocalizedPlaceholderExchangedString("missionDesc_flyLevelRankEarned", htPlaceholders);
        }
        else if (missionType.Equals("getAmountCharacter"))
        {
            // The goal appears twice: in the key (goal 2 gives "missionDesc_getAmountCharacter2")
            // and again as "#goal#".
            string locaString = "missionDesc_getAmountCharacter" + SWHelper.SafeIntCast(mission["goal"]);
            Hashtable htPlaceholders = new Hashtable();
            htPlaceholders.Add("#goal#", SWHelper.SafeIntCast(mission["goal"]));
            return SWHelper.GetLocalizedPlaceholderExchangedString(locaString, htPlaceholders);
        }
        else if (missionType.Equals("getAmountMount"))
        {
            string locaString = "missionDesc_getAmountMount" + SWHelper.SafeIntCast(mission["goal"]);
            Hashtable htPlaceholders = new Hashtable();
            htPlaceholders.Add("#goal#", SWHelper.SafeIntCast(mission["goal"]));
            return SWHelper.GetLocalizedPlaceholderExchangedString(locaString, htPlaceholders);
        }
        else if (missionType.Equals("twoCharactersInGame"))
        {
            int goal = SWHelper.SafeIntCast(mission["goal"]);
            string shortcode = GetRequirementValue("character", requirements, 0);            
            Hashtable htCharData = SWVStoreData.shared.GetCharacterData(shortcode);
            string character1 = htCharData.ContainsKey("name") ? SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htCharData["name"])) : "?";
            shortcode = GetRequirementValue("character", requirements, 1);
            // The second character may be missing. In that case "<unknown>" is shown and an error
            // is logged.
            String character2 = "<unknown>";
            if (shortcode != null)
            {
                //required character could be optional
                htCharData = SWVStoreData.shared.GetCharacterData(shortcode);
                character2 = htCharData.ContainsKey("name") ? SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htCharData["name"])) : "?";
            }
            else
            {
                Debug.LogError("shortCode not found:" + shortcode);
            }

            Hashtable htPlaceholders = new Hashtable();
            htPlaceholders.Add("#name1#", character1);
            htPlaceholders.Add("#name2#", character2);
            htPlaceholders.Add("#goal#", goal);
            return SWHelper.GetLocalizedPlaceholderExchangedString("missionDesc_twoCharactersInGame", htPlaceholders);
        }

        //Default cases missionDesc_x
        int missionGoal = SWHelper.SafeIntCast(mission["goal"]);

        // Default path: a character requirement is preferred, and a mount is used only when no
        // character is required.
        string requirement = GetRequirementValue("character", requirements, 0);
        if (requirement == null)
        {
            requirement = GetRequirementValue("mount", requirements, 0);
        }
        
        //No requirement, default missionDesc_x
        if (requirement == null)
        {
            // Without any requirement only "#goal#" is filled in. For a type X the key is
            // "missionDesc_X".
            Hashtable htPlaceholders = new Hashtable();
            htPlaceholders.Add("#goal#", missionGoal);
            return SWHelper.GetLocalizedPlaceholderExchangedString("missionDesc_" + missionType, htPlaceholders);
        }

        //With requirement, add name to string
        {
            // The "CHAR" prefix selects the character table. Every other shortcode is looked up as
            // a mount.
            Hashtable htData = requirement.StartsWith("CHAR") ? SWVStoreData.shared.GetCharacterData(requirement) : SWVStoreData.shared.GetMountData(requirement);
            string name = htData.ContainsKey("name") ? SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htData["name"])) : "?";

            Hashtable htPlaceholders = new Hashtable();
            htPlaceholders.Add("#name#", name);
            htPlaceholders.Add("#goal#", missionGoal);
            return SWHelper.GetLocalizedPlaceholderExchangedString("missionDesc_" + missionType, htPlaceholders);
        }    
            
    }

    /// <summary>
    /// Counts the entries whose "type" matches and returns the shortcode of the match at the
    /// 0-based index countRequirement, or null. For [character A, mount M, character B],
    /// ("character", 1) gives B. If the entry at that index has no "shortcode", the counter moves
    /// past the index and null is returned. Every list element must be a Hashtable.
    /// </summary>
    public static string GetRequirementValue(String typeRequirement, ArrayList listRequirements, int countRequirement = 0)
    {
        int numFound = 0;

        foreach (Hashtable htData in listRequirements)
        {
            if (htData.ContainsKey("type") && SWHelper.SafeStringCast(htData["type"]).Equals(typeRequirement))
            {
                if (numFound == countRequirement && htData.ContainsKey("shortcode"))
                {
                    return SWHelper.SafeStringCast(htData["shortcode"]);
                }
                else
                {
                    ++numFound;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The button's UI item is disabled first, so further touches are not handled while the window
    /// processes the claim. The button is passed along with the id.
    /// </summary>
    private void ButtonClaimTouched()
    {
        buttonClaim.enabled = false;

        WindowActiveMissions missions = (WindowActiveMissions)FindObjectOfType(typeof(WindowActiveMissions));
        if (missions != null)
        {
            missions.ClaimMission(missionId, buttonClaim);
        }
        else
        {
            Debug.LogError("WindowActiveMissions not found in scene!");
        }
    }
}
