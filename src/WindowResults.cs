/*
 * Runs the end-of-run results window. Init fills every label from SWGM.shared.htGameResults and
 * other shared state, then hides the score rows and buttons. Once the pop-in animation ends, the
 * ShowResults coroutine reveals distance, score and final score one by one with particle bursts,
 * then shows the buttons, follow-up windows and finished-mission messages. Start takes a copy of
 * the active PPU flags, and leaving the window compares the live flags against that copy: if they
 * differ, the new selection goes to the server before the close event is broadcast; if not, the
 * window closes at once. Run-again instead adds this run's distance and buffed meters to shared
 * totals and broadcasts a restart event.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using System.IO;
using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class WindowResults : Window {
  /// <summary>
  /// Chooses the layout: values below 3 make Init fill the score-details panel (character, mount,
  /// pets, items, weekly best and rank). At 3 or above none of those widgets are read.
  /// </summary>
  public int windowResultsVersion = 0;

  /// <summary>
  /// Hidden in Start. Update then shows it whenever the window is neither popping in nor locked.
  /// ShowResults adds one message to it for each finished mission.
  /// </summary>
  public MessageDisplayController messageDisplay;

  public tk2dTextMesh textHeadline;
  public tk2dTextMesh textHeadlineLeft;
  public tk2dTextMesh textTopDistance;
  public tk2dTextMesh valTopDistance;
  public ParticleSystem psEffectDistance;
  public tk2dTextMesh textScore;
  public tk2dTextMesh valScore;
  public ParticleSystem psEffectScore;
  public tk2dTextMesh textFinalScore;
  public tk2dTextMesh valFinalScore;
  public ParticleSystem psEffectFinalScore;
  public tk2dTextMesh textObtainedGold;
  public tk2dTextMesh valObtainedGold;
  public tk2dTextMesh textBonusGold;
  public tk2dTextMesh textTreasureFound;
  public RewardElementController rewardTreasure;
  public tk2dTextMesh textButtonShare;

  public tk2dTextMesh textHeadlineDetails;
  public tk2dUIItem buttonCharacter;
  public tk2dTextMesh textCharacterBonus;
  public tk2dTextMesh valCharacterBonus;
  public tk2dSprite iconCharacter;
  public tk2dTextMesh textCharacterName;
  public tk2dUIProgressBar progBarCharacterLevel;
  public tk2dTextMesh textProgressCharacterLevel;
  public tk2dUIItem buttonMount;
  public tk2dTextMesh textMountBonus;
  public tk2dTextMesh valMountBonus;
  public tk2dSprite iconMount;
  public tk2dTextMesh textMountName;
  public GameObject goMountAdvantageDescription;
  public tk2dUIProgressBar progBarMountLevel;
  public tk2dTextMesh textProgressMountLevel;
  public tk2dUIItem buttonPet;
  public tk2dTextMesh textPetBonus;
  public tk2dTextMesh valPetBonus;
  public tk2dSprite iconPets;
  public tk2dSprite iconPetsEmpty;
  public tk2dSprite iconRunningPet;
  public tk2dSprite iconFlyingPet;
  public tk2dSprite starRunningPet;
  public tk2dSprite starFlyingPet;
  public GameObject goPetsAdvantageDescription;
  public tk2dUIItem buttonItem;
  public tk2dTextMesh textItemBonus;
  public tk2dTextMesh valItemBonus;
  public GameObject goItemsAdvantageDescription;
  public tk2dUIItem buttonBuyCoins;
  public tk2dTextMesh textBuyCoins;
  public tk2dUIItem buttonAgain;
  public tk2dTextMesh textHearts;
  public tk2dTextMesh textHeadlineBestScore;
  public tk2dTextMesh textBotBestScore;
  public tk2dTextMesh valBotBestScore;
  public tk2dTextMesh textBotBestWeeklyScore;
  public tk2dTextMesh valBotBestWeeklyScore;
  public tk2dTextMesh textRankDescription;
  public tk2dUIProgressBar progBarRank;
  /// <summary>
  /// Copy of the user's active PPU flags taken in Start. PPUSelectionChanged compares the live
  /// table against it to decide whether the server must be sent the new selection before closing.
  /// </summary>
  Hashtable storedPPUSelection;

  public tk2dUIItem buttonBack;
  public tk2dTextMesh textButtonOk;

  /// <summary>
  /// Set by Init from the temporary value of the same name. When true, the run-again button stays
  /// hidden whatever the heart count.
  /// </summary>
  bool isTutorial;

  /// <summary>
  /// The handler is attached while the window is enabled so the coin and heart displays refresh on
  /// currency changes. OnDisable removes the same handler, because delegates to the same method on
  /// the same target compare equal.
  /// </summary>
  void OnEnable() {
    SWGM.On_UpdateCurrencies += new SWGM.UpdateCurrenciesHandler(UpdateCurrencies);
  }

  void OnDisable() {
    SWGM.On_UpdateCurrencies -= new SWGM.UpdateCurrenciesHandler(UpdateCurrencies);
  }

  /// <summary>
  /// Shows the coin total and sets the run-again button: hidden with zero or fewer hearts or in the
  /// tutorial, otherwise shown with the heart count and its localized label. Init calls this before
  /// its own last lines hide the button again, so on open the button's visibility is settled by
  /// Init and later by ShowResults.
  /// </summary>
  void UpdateCurrencies() {
    textBuyCoins.text = SWHelper.GetCurrencyFormat(SWUserData.shared.Coins);

    if( SWUserData.shared.Hearts <= 0 || isTutorial ) {
      buttonAgain.gameObject.SetActive(false);
    } else {
      buttonAgain.gameObject.SetActive(true);
      textHearts.text = "" + SWUserData.shared.Hearts;
      buttonAgain.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("RUN");
    }
  }

  /// <summary>
  /// The snapshot is a new Hashtable copied from the user's table, so later edits to the live table
  /// while this window is open do not change it.
  /// </summary>
  public override void Start () {
    base.Start();

    messageDisplay.SetIsVisible(false);

    storedPPUSelection = new Hashtable( SWUserData.shared.activePPUs );
  }

  /// <summary>
  /// The staged reveal starts only after the pop-in animation has finished, so the effects play on
  /// a settled window.
  /// </summary>
  public override void OnPopInFinished() {
    StartCoroutine( ShowResults() );
  }

  /// <summary>
  /// Reveals the three score rows in order, 0.7 s apart (2.1 s in all), each with its particle
  /// effect, then turns on the navigation buttons.
  /// </summary>
  IEnumerator ShowResults() {
    MasterAudio.PlaySound("Game Over");

    textTopDistance.gameObject.SetActive(true);
    valTopDistance.gameObject.SetActive(true);
    psEffectDistance.Play();
    yield return new WaitForSeconds(0.7f);

    textScore.gameObject.SetActive(true);
    valScore.gameObject.SetActive(true);
    psEffectScore.Play();
    yield return new WaitForSeconds(0.7f);

    textFinalScore.gameObject.SetActive(true);
    valFinalScore.gameObject.SetActive(true);
    psEffectFinalScore.Play();
    yield return new WaitForSeconds(0.7f);

    // Init hid these buttons. They come back only after the reveal, and run-again uses the same
    // hearts and tutorial test as UpdateCurrencies.
    buttonBack.gameObject.SetActive(true);
    if( SWUserData.shared.Hearts <= 0 || isTutorial ) {
    } else {
      buttonAgain.gameObject.SetActive(true);
    }
    buttonBuyCoins.gameObject.SetActive(true);

    // Follow-up windows (new highscore, server messages) are created only after the score reveal,
    // and the message display is shown after them.
    CreateOtherWindows();
    messageDisplay.SetIsVisible(true);

    // Finished missions arrive through a temporary value that is cleared straight away, so each
    // list is shown once. A null value means no mission messages.
    ArrayList finishedMissions = (ArrayList) SWGM.shared.GetTemporaryValue("finishedMissions");
    SWGM.shared.SetTemporaryValue("finishedMissions", null);

    if( finishedMissions != null ) {
      foreach( Hashtable htMission in finishedMissions ) {
        string rank = SWHelper.SafeStringCast(htMission["rank"]);
        // The key carries a #title# placeholder filled from the mission data. #rank# is also
        // supplied for localized texts that use it.
        string s = "mission completed:#title#";
        Hashtable ht = new Hashtable();
        ht.Add("#title#", ActiveMissionElementController.GetLocalizedMissionTitleString(htMission));
        ht.Add("#rank#", rank);
        string message = SWHelper.GetLocalizedPlaceholderExchangedString(s, ht);
        messageDisplay.AddMessage(message);
      }
    }
  }

  /// <summary>
  /// Runs every frame after base logic, so it overrides the visibility ShowResults sets: the
  /// message display is hidden while popping in or locked and shown otherwise.
  /// </summary>
  public override void Update () {
    base.Update();

    if( isPoppingIn || isLocked ) {
      messageDisplay.SetIsVisible(false);
    } else {
      messageDisplay.SetIsVisible(true);
    }
  }

  /// <summary>
  /// Fills all labels for the current results and hides the rows ShowResults reveals later. The
  /// keys distance, score, finalScore and coins are read without a presence check. bestScore,
  /// scoreMount, the pet keys, scoreItem and bestWeeklyScore fall back to 0 when absent. Ends by
  /// storing map progress for the next run.
  /// </summary>
  public void Init() {
    object o = SWGM.shared.GetTemporaryValue("isTutorial");
    // A missing value counts as not in the tutorial.
    isTutorial = o == null ? false : (bool) o;

    if( buttonMount != null ) {
      buttonMount.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Go!");
    }
    if( buttonCharacter != null ) {
      buttonCharacter.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Go!");
    }
    if( buttonPet != null ) {
      buttonPet.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Go!");
    }
    if( buttonItem != null ) {
      buttonItem.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Go!");
    }

    Hashtable ht = SWGM.shared.htGameResults;

    UpdateCurrencies();

    textHeadline.text = Lang.GetText( SWGM.constants.LocDefault, "Game Results", "Game Results" );

    if( textHeadlineLeft != null ) {
      textHeadlineLeft.text = SWHelper.GetLocalizedString("Final Score");
    }
    if( textButtonShare != null ) {
      textButtonShare.text = SWHelper.GetLocalizedString("Share");
    }

    textTopDistance.text = Lang.GetText( SWGM.constants.LocDefault, "Distance", "Distance" );
    long distance = SWHelper.SafeLongCast( ht["distance"] );
    valTopDistance.text = SWHelper.GetMetersFormat( distance ) + "m";
    // Hidden now so ShowResults can show it after the pop-in; the score and final-score rows below
    // follow the same pattern.
    textTopDistance.gameObject.SetActive(false);
    valTopDistance.gameObject.SetActive(false);

    long bestScore = (ht.ContainsKey("bestScore") ? SWHelper.SafeLongCast( ht["bestScore"] ) : 0);
    textBotBestScore.text = Lang.GetText( SWGM.constants.LocDefault, "Best Score Ever", "Best Score Ever" );
    valBotBestScore.text = SWHelper.GetScoreFormat( bestScore );

    if( textScore != null ) {
      textScore.text = SWHelper.GetLocalizedString("Score");
    }
    if( valScore != null ) {
      valScore.text = SWHelper.GetScoreFormat( SWHelper.SafeLongCast( ht["score"] ) );
    }
    textScore.gameObject.SetActive(false);
    valScore.gameObject.SetActive(false);

    if( textFinalScore != null ) {
      textFinalScore.text = Lang.GetText( SWGM.constants.LocDefault, "Final Score", "Final Score" );
    }
    if( textHeadlineBestScore != null ) {
      textHeadlineBestScore.text = SWHelper.GetLocalizedString("My Records");
    }
    long finalScore = SWHelper.SafeLongCast( ht["finalScore"] );
    valFinalScore.text = SWHelper.GetScoreFormat( finalScore );
    textFinalScore.gameObject.SetActive(false);
    valFinalScore.gameObject.SetActive(false);

    textObtainedGold.text = Lang.GetText( SWGM.constants.LocDefault, "Obtained Gold", "Obtained Gold" );
    int coins = SWHelper.SafeIntCast( ht["coins"] );
    valObtainedGold.text = SWHelper.GetCurrencyFormat(coins, false);
    if( textBonusGold != null ) {
      if( ht.ContainsKey("goldBonus")) {
        // The bonus label sits just right of the obtained-gold text: its x is that label's x plus
        // the estimated text width plus 0.1, keeping its own y and z. A label at x 1.0 whose text
        // measures 2.5 puts the bonus at x 3.6.
        Bounds bounds = textObtainedGold.GetEstimatedMeshBoundsForString(textObtainedGold.text);
        textBonusGold.transform.localPosition = new Vector3( textObtainedGold.transform.localPosition.x + bounds.size.x + 0.1f, textBonusGold.transform.localPosition.y, textBonusGold.transform.localPosition.z );
        // Wraps the localized format_percent string, with the integer bonus as #value#, in "(+"
        // and ")".
        textBonusGold.text = "(+" + SWHelper.GetLocalizedPlaceholderExchangedString(
          "format_percent", new Hashtable() { { "#value#", SWHelper.SafeIntCast( ht["goldBonus"] ) } }
        ) + ")";
      } else {
        textBonusGold.gameObject.SetActive(false);
      }
    }

    // The treasure row is hidden when death animations are on or no death reward was stored.
    // Otherwise the reward element shows it. The stored reward is cleared in both cases so it is
    // not read again.
    if( textTreasureFound != null ) {
      Hashtable deathReward = (Hashtable) SWGM.shared.GetTemporaryValue(
        "deathReward"
      );
      if( SWGM.shared.OptionsShowDeathAnimations || deathReward == null ) {
        textTreasureFound.transform.parent.gameObject.SetActive(false);
      } else {
        textTreasureFound.text = SWHelper.GetLocalizedString("Treasure found!");
        // Only one key of the reward table is passed, together with the whole table. Hashtable key
        // order is not defined, so with several keys any one of them may be chosen.
        rewardTreasure.SetReward(SWHelper.SafeStringCast(new ArrayList(deathReward.Keys)[0]), deathReward);
      }
      SWGM.shared.SetTemporaryValue("deathReward", null);
    }

    // Score-details panel, filled only for layout versions below 3.
    if( windowResultsVersion < 3 ) {
      textHeadlineDetails.text = SWHelper.GetLocalizedString("Score Details");

      long scoreChar = SWHelper.SafeLongCast( ht["scoreMChar"] );
      textCharacterBonus.text = Lang.GetText( SWGM.constants.LocDefault, "Character Bonus", "Character Bonus" );
      valCharacterBonus.text = SWHelper.GetScoreFormat(scoreChar);

      Hashtable htCharData = SWVStoreData.shared.GetCharacterData( SWUserData.shared.GetCurrentCharacterShortCode());
      textCharacterName.text = SWHelper.GetLocalizedString( SWHelper.SafeStringCast( htCharData["name"] ) );

      int chLvl = SWUserData.shared.GetCharacterLevel();
      // The level is shown against a fixed maximum of 20, and the bar fills by the same ratio:
      // level 5 gives "5 / 20" and a value of 0.25.
      textProgressCharacterLevel.text = SWHelper.GetLocalizedString("lvl.") + " " + chLvl + " / 20";
      progBarCharacterLevel.Value = (float)chLvl / 20.0f;

      string curMount = SWUserData.shared.GetCurrentMountShortCode();
      // A null mount code means no mount. The bonus label then moves to local y 0, the value, name
      // and level bar are hidden, and an advantage description is shown instead.
      if( curMount != null ) {
        long scoreMount = ( ht.ContainsKey("scoreMount") ? SWHelper.SafeLongCast( ht["scoreMount"] ) : 0 );
        textMountBonus.text = Lang.GetText( SWGM.constants.LocDefault, "Mount Bonus", "Mount Bonus" );
        valMountBonus.text = SWHelper.GetScoreFormat(scoreMount);

        Hashtable htMountData = SWVStoreData.shared.GetMountData( curMount );
        textMountName.text = SWHelper.GetLocalizedString( SWHelper.SafeStringCast( htMountData["name"] ) );

        int mountLvl = SWUserData.shared.GetMountLevel();
        textProgressMountLevel.text = SWHelper.GetLocalizedString("lvl.") + " " + mountLvl + " / 20";
        progBarMountLevel.Value = (float)mountLvl / 20.0f;

        goMountAdvantageDescription.SetActive(false);
      } else {
        textMountName.gameObject.SetActive(false);
        textMountBonus.transform.localPosition = new Vector3( textMountBonus.transform.localPosition.x, 0, textMountBonus.transform.localPosition.z );
        valMountBonus.gameObject.SetActive(false);
        goMountAdvantageDescription.SetActive(true);
        goMountAdvantageDescription.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("MountAdvanatageDescription");
        progBarMountLevel.transform.parent.gameObject.SetActive(false);
      }

      string curRunningPet = SWUserData.shared.GetCurrentRunningPetShortCode();
      string curFlyingPet = SWUserData.shared.GetCurrentFlyingPetShortCode();
      textPetBonus.text = Lang.GetText( SWGM.constants.LocDefault, "Pet Bonus", "Pet Bonus" );
      if( curRunningPet != null || curFlyingPet != null ) {
        goPetsAdvantageDescription.SetActive(false);
        iconPetsEmpty.gameObject.SetActive(false);

        // The pet bonus adds the running and flying pet scores, then adds the temporary "asc"
        // value as a percentage of that sum, truncated to a whole number. For 1000 points and asc
        // 15 this gives 1000 + 150 = 1150. If asc is missing it stays 1000.
        long scorePet = ( ht.ContainsKey("scoreRPet") ? SWHelper.SafeLongCast( ht["scoreRPet"] ) : 0 );
        scorePet += ( ht.ContainsKey("scoreFPet") ? SWHelper.SafeLongCast( ht["scoreFPet"] ) : 0 );

        float asc = SWGM.shared.GetTemporaryValue("asc") != null ? SWHelper.SafeFloatCast( SWGM.shared.GetTemporaryValue("asc") ) : 0;
        scorePet += (long)( scorePet * asc * 0.01f );

        valPetBonus.text = SWHelper.GetScoreFormat(scorePet);

        // Each pet slot gets star sprites from that pet's store rarity. An empty slot hides its
        // stars while the other slot still shows.
        if( curRunningPet != null ) {
          Hashtable htRPetData = SWVStoreData.shared.GetPetData( curRunningPet );
          int rarityWidthLimit = SWHelper.SafeIntCast( htRPetData["rarity"] );
          SWHelper.CreateRankingCentered(starRunningPet, rarityWidthLimit, true);
        } else {
          starRunningPet.gameObject.SetActive(false);
        }

        if( curFlyingPet != null ) {
          Hashtable htFPetData = SWVStoreData.shared.GetPetData( curFlyingPet );
          int rarityWidthLimit = SWHelper.SafeIntCast( htFPetData["rarity"] );
          SWHelper.CreateRankingCentered(starFlyingPet, rarityWidthLimit, true);
        } else {
          starFlyingPet.gameObject.SetActive(false);
        }
      } else {
        // No pet at all: every pet icon, star and the value are hidden, and the pets description
        // takes their place.
        iconRunningPet.gameObject.SetActive(false);
        iconFlyingPet.gameObject.SetActive(false);
        starRunningPet.gameObject.SetActive(false);
        starFlyingPet.gameObject.SetActive(false);
        iconPets.gameObject.SetActive(false);
        goPetsAdvantageDescription.SetActive(true);
        goPetsAdvantageDescription.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("PetsAdvanatageDescription");
        valPetBonus.gameObject.SetActive(false);
      }

      long scoreItem = ( ht.ContainsKey("scoreItem") ? SWHelper.SafeLongCast( ht["scoreItem"] ) : 0 );
      textItemBonus.text = Lang.GetText( SWGM.constants.LocDefault, "Item Bonus", "Item Bonus" );
      valItemBonus.text = SWHelper.GetScoreFormat(scoreItem);

      // Without active PPUs the item value is hidden and the booster description is shown in its
      // place.
      if( !SWUserData.shared.ActivePPU_areActive() ) {
        valItemBonus.gameObject.SetActive(false);
        goItemsAdvantageDescription.SetActive(true);
        goItemsAdvantageDescription.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("BoosterAdvantageDescription");
      } else {
        goItemsAdvantageDescription.SetActive(false);
      }

      long bestWeeklyScore = ( ht.ContainsKey("bestWeeklyScore") ? SWHelper.SafeLongCast( ht["bestWeeklyScore"] ) : 0 );
      if( textBotBestWeeklyScore != null ) {
        textBotBestWeeklyScore.text = Lang.GetText( SWGM.constants.LocDefault, "Best Score this Week", "Best Score this Week" );
      }
      if( valBotBestWeeklyScore != null ) {
        valBotBestWeeklyScore.text = SWHelper.GetScoreFormat(bestWeeklyScore);
      }

      // Experience data stored by the finished run, when present, takes the place of the user's
      // saved level and experience for both the rank title and the bar.
      Hashtable htUserExpData = SWGM.shared.GetTemporaryValue("userExpData") != null ? (Hashtable) SWGM.shared.GetTemporaryValue("userExpData") : null;
      if( progBarRank != null ) {
        int userRank = ( htUserExpData != null ? SWHelper.SafeIntCast( htUserExpData["ulvl"] ) : SWUserData.shared.UserLevel );
        // The title key is built from the rank number, for example titleUserRank_4 for rank 4.
        string titleName = Lang.GetText(SWGM.constants.LocDefault, "titleUserRank_" + userRank, "titleUserRank_" + userRank);
        Hashtable ht1 = new Hashtable();
        ht1.Add("#val#", "" + userRank);
        ht1.Add("#title#", titleName);
        textRankDescription.text = SWHelper.GetLocalizedPlaceholderExchangedString("rank_description", ht1);
        SWHelper.AdjustHorizontalTextSize(textRankDescription, 6.2F, false, false);

        if( htUserExpData != null ) {
          int nextExp = SWHelper.SafeIntCast( htUserExpData["nextExp"] );
          int lastExp = SWHelper.SafeIntCast( htUserExpData["lastExp"] );
          int curExp = SWHelper.SafeIntCast( htUserExpData["exp"] );
          // A negative next-level threshold is treated as the top level and fills the bar.
          // Otherwise the fill is progress within the current level: last 100, next 300 and
          // current 250 give (250-100)/(300-100) = 0.75.
          if( nextExp < 0 ) {
            progBarRank.Value = 1.0f;
          } else {
            progBarRank.Value = (float)(curExp - lastExp) / (float)(nextExp - lastExp);
          }
        } else {
          // Same rule, using the user's saved experience values.
          if( SWUserData.shared.ExperienceForNextLevel < 0 ) {
            progBarRank.Value = 1.0f;
          } else {
            progBarRank.Value = (float)(SWUserData.shared.Experience - SWUserData.shared.ExperienceForLastLevel) / (float)(SWUserData.shared.ExperienceForNextLevel - SWUserData.shared.ExperienceForLastLevel);
          }
        }
      }
    }

    textButtonOk.text = SWHelper.GetLocalizedString("Back");

    // Map progress for the next run. At the end of the map, distance and buffedMeters restart at 0
    // and the end flag is set. Otherwise this run's distance and buffedMeters carry over. The
    // table is stored as the mapProgressData temporary value.
    Hashtable newMapProgressData = new Hashtable();
    if (ht.ContainsKey("isEndOfMap") && (bool)ht["isEndOfMap"] == true) {
      newMapProgressData.Add("isEndOfMap", true);
      newMapProgressData.Add("distance", 0);
      newMapProgressData.Add("buffedMeters", 0);
    } else {
      newMapProgressData.Add("distance", distance);
      newMapProgressData.Add("buffedMeters", ht["buffedMeters"]);
    }
    SWGM.shared.SetTemporaryValue("mapProgressData", newMapProgressData);

    // Hidden last, after UpdateCurrencies may have shown run-again, so the buttons appear only
    // when ShowResults has finished the reveal.
    buttonBack.gameObject.SetActive(false);
    buttonAgain.gameObject.SetActive(false);
    buttonBuyCoins.gameObject.SetActive(false);
  }

  /// <summary>
  /// These detail-panel buttons store a GameAction on SWGM.shared, then leave through the same path
  /// as the OK button.
  /// </summary>
  void ButtonMounts() {
    SWGM.shared.gameActionOnStart = GameAction.openMountsWindow;
    ButtonOkPressed();
  }

  void ButtonCharacters() {
    SWGM.shared.gameActionOnStart = GameAction.openCharacterWindow;
    ButtonOkPressed();
  }

  void ButtonPets() {
    SWGM.shared.gameActionOnStart = GameAction.openPetsWindow;
    ButtonOkPressed();
  }

  /// <summary>
  /// Opens the shop as a child window above the results instead of leaving them.
  /// </summary>
  void ButtonOpenShop() {
    WindowShop popUp = windowManager.CreateShopWindow();
    popUp.Init();
    windowManager.InsertWindowAsChild( popUp );
  }

  void ButtonItems() {
  }

  /// <summary>
  /// Cancel leaves exactly as OK does.
  /// </summary>
  public override void ButtonCancelPressed() {
    ButtonOkPressed();
  }

  /// <summary>
  /// Plays again without going back: with music on it switches to the Intro playlist. It adds this
  /// run's buffedMeters and distance to the stored map totals only when both keys exist, then
  /// broadcasts RESTART_GAME. No PPU change is sent on this path.
  /// </summary>
  void ButtonAgainPressed() {
    if (SWGM.shared.OptionsMusicEnabled) {
      MasterAudio.ChangePlaylistByName( "Intro" );
    }
    Hashtable ht = SWGM.shared.htGameResults;
    if (ht != null && ht.ContainsKey("buffedMeters") && ht.ContainsKey("distance")) {
      SWGM.shared.storedMapBuffedMeters += SWHelper.SafeIntCast(ht["buffedMeters"]);
      SWGM.shared.storedMapDistance += SWHelper.SafeLongCast(ht["distance"]);
    }
    PlayMakerFSM.BroadcastEvent("RESTART_GAME");
  }

  /// <summary>
  /// A true showStoreViewOnStart result sets the flag on SWGM.shared before leaving. A missing or
  /// false entry leaves the flag as it was.
  /// </summary>
  void ButtonOkPressed() {
    Hashtable ht = SWGM.shared.htGameResults;

    if ( ht.ContainsKey( "showStoreViewOnStart" ) && (bool) ht["showStoreViewOnStart"] == true ) {
      SWGM.shared.ShowStoreViewOnStart = true;
    }

    ProceedToStartScene();
  }

  /// <summary>
  /// With music on, the playlist source's pitch and volume are tweened to 1 over one second. If the
  /// PPU selection changed, closing waits for the server reply. Otherwise the close event is
  /// broadcast and the window pops out at once. The server path only broadcasts the close event.
  /// </summary>
  void ProceedToStartScene() {
    if (SWGM.shared.OptionsMusicEnabled) {
      // animate music pitch and volume back to initial value
      Go.to( MasterAudio.OnlyPlaylistController.CurrentPlaylistSource, 1.0f, new GoTweenConfig()
        .floatProp( "pitch", 1f )
      );
      Go.to( MasterAudio.OnlyPlaylistController.CurrentPlaylistSource, 1.0f, new GoTweenConfig()
        .floatProp( "volume", 1f )
      );
    }

    if (PPUSelectionChanged) {
      UpdatePPUsAndLoadStartScene();
    } else {
      PlayMakerFSM.BroadcastEvent("CLOSE_RESULTSWINDOW");
      popOut();
    }
  }
  
  /// <summary>
  /// True as soon as any key in the live table is missing from the snapshot or holds a different
  /// boolean. Keys found only in the snapshot are not checked, so removing a flag alone does not
  /// count as a change. A null snapshot logs an error and reports no change.
  /// </summary>
  bool PPUSelectionChanged {
    get {
      if (storedPPUSelection == null) {
        Debug.LogError("storedPPUSelection is null!");
        return false;
      }
      Hashtable activePPUs = SWUserData.shared.activePPUs;
      foreach (string key in activePPUs.Keys) {
        if (!storedPPUSelection.ContainsKey(key) || (bool)storedPPUSelection[key] != (bool)activePPUs[key]) {
          return true;
        }
      }
      return false;
    }
  }
  
  /// <summary>
  /// Sends the whole active PPU table as "data" with the EVT_SETACTIVEPPU event, first creating an
  /// empty table if none exists, and times the request. The reply is converted to a Hashtable. If
  /// HandleErrorWindow returns false the callback stops and the window stays open. Otherwise the
  /// close event is broadcast.
  /// </summary>
  void UpdatePPUsAndLoadStartScene() {
    Hashtable gsHt = new Hashtable();
    if (SWUserData.shared.activePPUs == null) {
      SWUserData.shared.activePPUs = new Hashtable();
    }
    gsHt.Add("data", SWUserData.shared.activePPUs);

    GameSparksController gsc = GameSparksController.current;
    gsc.StartEventTimer("EVT_SETACTIVEPPU");
    gsc.SendAsyncEventRequest("EVT_SETACTIVEPPU", gsHt, (obj) => {
      gsc.StopTimer();
      Hashtable htRetVal = GameSparksController.DictionaryToHashtable( obj );
      if(!windowManager.HandleErrorWindow(htRetVal, gameObject, "UpdatePPUsAndLoadStartScene")) {
        return;
      }

      PlayMakerFSM.BroadcastEvent("CLOSE_RESULTSWINDOW");
    }, false);
  }

  /// <summary>
  /// Builds a log-event payload (class .LogEventRequest, event EVT_FBSHAREDCB, data type
  /// shareScore) and passes it to the share call with a localized title and score text.
  /// </summary>
  void ButtonSharePressed() {
    Hashtable ht = SWGM.shared.htGameResults;
    // Unboxing requires the stored finalScore to be a double, which is then truncated: 1234.0
    // becomes 1234.
    long finalScore = (long)((double) ht["finalScore"]);
    Hashtable gsHt = new Hashtable();
    gsHt.Add("@class", ".LogEventRequest");
    gsHt.Add("eventKey", "EVT_FBSHAREDCB");
    Hashtable dataHt = new Hashtable();
    dataHt.Add("type", "shareScore");
    gsHt.Add("data", dataHt);

    Hashtable transHt = new Hashtable();
    transHt.Add("#score#", ""+finalScore);
    string message = SWHelper.GetLocalizedPlaceholderExchangedString(
      "facebook_share_score_description",
      transHt
    );

    FacebookController.current.ShareMessage(
      SWHelper.GetLocalizedString("facebook_share_score_title"),
      message,
      SWGM.constants.URL_facebookSite,
      SWGM.constants.urlFacebookShareResultScorePicture,
      gsHt
    );
  }

  /// <summary>
  /// Opens the new-highscore window whenever the results contain that key (its value is not
  /// checked). It then processes pending server messages and passes the stored retVal to the
  /// message-window handler.
  /// </summary>
  void CreateOtherWindows() {
    Hashtable retVal = (Hashtable) SWGM.shared.GetTemporaryValue("retVal");

    if (SWGM.shared.htGameResults.ContainsKey("showNewHighscoreWindow")) {
      WindowNewHighscore wnhightScore = windowManager.CreateNewHighscoreWindow();
      wnhightScore.InitWithResultData(SWGM.shared.htGameResults);
      windowManager.InsertWindowAsChild( wnhightScore );
    }

    windowManager.ProcessGameSparksMessages();

    windowManager.HandleSWMessagesWindow(retVal);
  }

  /// <summary>
  /// Loads the icons bundle and replaces the placeholder icons for the current character (unless it
  /// is CHAR01), mount, running pet and flying pet. Each loaded icon becomes a new sprite with the
  /// placeholder's parent, position, layer and scale, and the placeholder is then hidden. The
  /// coroutine stops without changes if the bundle path is null or no file exists there. A download
  /// error is logged and loading carries on.
  /// </summary>
  IEnumerator LoadTexturesFromAssetBundle() {
    string pathBundle = ResourcesDownloadManager.GetAssetBundlePath("iconsCharsPetsMounts");
    if( pathBundle == null ) {
      yield break;
    }
    if( !ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundle) ) {
      Debug.LogWarning ("File not found:" + pathBundle);
      yield break;
    }

    WWW www = new WWW( pathBundle );
    yield return www;

    if (!string.IsNullOrEmpty(www.error)){
      SWDebug.LogError("Error:" + www.error);
    }

    string curChar = SWUserData.shared.GetCurrentCharacterShortCode();
    if( !curChar.Equals("CHAR01") ) {
      string iconName = SWUserData.shared.GetCharacterIconName( curChar );
      if( iconName == null ) {
        Debug.LogError("Iconname for " + curChar + " is null!!");
      } else {
        AssetBundleRequest request = www.assetBundle.LoadAssetAsync(iconName, typeof(Texture2D));
        yield return request;

        // The sprite rect covers the whole texture and its anchor sits at the centre, so a 128 by
        // 128 icon gets anchor (64, 64). The mount and pet blocks below repeat this pattern.
        Texture2D texture = Instantiate(request.asset) as Texture2D;
        GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(
          texture,
          tk2dSpriteCollectionSize.Explicit(10, 640),
          new Rect(0, 0, texture.width, texture.height),
          new Vector2(0.5f * texture.width, 0.5f *  texture.height)
        );
        go.transform.parent = iconCharacter.transform.parent;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = iconCharacter.transform.localPosition;
        go.layer = iconCharacter.gameObject.layer;
        tk2dSprite sprite = go.GetComponent<tk2dSprite>();
        sprite.scale = iconCharacter.scale;
        iconCharacter.gameObject.SetActive(false);
      }
    }

    string curMount = SWUserData.shared.GetCurrentMountShortCode();
    if( curMount != null ) {
      string iconName = SWUserData.shared.GetMountIconName( curMount );
      if( iconName == null ) {
        Debug.LogError("Iconname for " + curMount + " is null!!");
      } else {
        AssetBundleRequest request = www.assetBundle.LoadAssetAsync(iconName, typeof(Texture2D));
        yield return request;

        Texture2D texture = Instantiate(request.asset) as Texture2D;
        GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(
          texture,
          tk2dSpriteCollectionSize.Explicit(10, 640),
          new Rect(0, 0, texture.width, texture.height),
          new Vector2(0.5f * texture.width, 0.5f *  texture.height)
        );
        go.transform.parent = iconMount.transform.parent;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = iconMount.transform.localPosition;
        go.layer = iconMount.gameObject.layer;
        tk2dSprite sprite = go.GetComponent<tk2dSprite>();
        sprite.scale = iconMount.scale;
        iconMount.gameObject.SetActive(false);
      }
    }

    string curRunningPet = SWUserData.shared.GetCurrentRunningPetShortCode();
    string curFlyingPet = SWUserData.shared.GetCurrentFlyingPetShortCode();

    if( curRunningPet != null ) {
      string iconName = SWUserData.shared.GetPetIconName( curRunningPet );
      if( iconName == null ) {
        Debug.LogError("Iconname for " + curRunningPet + " is null!!");
      } else {
        AssetBundleRequest request = www.assetBundle.LoadAssetAsync(iconName, typeof(Texture2D));
        yield return request;

        Texture2D texture = Instantiate(request.asset) as Texture2D;
        GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(
          texture,
          tk2dSpriteCollectionSize.Explicit(10, 640),
          new Rect(0, 0, texture.width, texture.height),
          new Vector2(0.5f * texture.width, 0.5f *  texture.height)
        );
        go.transform.parent = iconRunningPet.transform.parent;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = iconRunningPet.transform.localPosition;
        go.layer = iconRunningPet.gameObject.layer;
        tk2dSprite sprite = go.GetComponent<tk2dSprite>();
        sprite.scale = iconRunningPet.scale;
        iconRunningPet.gameObject.SetActive(false);
      }
    }

    if( curFlyingPet != null ) {
      string iconName = SWUserData.shared.GetPetIconName( curFlyingPet );
      if( iconName == null ) {
        Debug.LogError("Iconname for " + curFlyingPet + " is null!!");
      } else {
        AssetBundleRequest request = www.assetBundle.LoadAssetAsync(iconName, typeof(Texture2D));
        yield return request;

        Texture2D texture = Instantiate(request.asset) as Texture2D;
        GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(
          texture,
          tk2dSpriteCollectionSize.Explicit(10, 640),
          new Rect(0, 0, texture.width, texture.height),
          new Vector2(0.5f * texture.width, 0.5f *  texture.height)
        );
        go.transform.parent = iconFlyingPet.transform.parent;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = iconFlyingPet.transform.localPosition;
        go.layer = iconFlyingPet.gameObject.layer;
        tk2dSprite sprite = go.GetComponent<tk2dSprite>();
        sprite.scale = iconFlyingPet.scale;
        iconFlyingPet.gameObject.SetActive(false);
      }
    }

    // Unload(false) frees the bundle but keeps the assets already loaded for the new sprites. The
    // request object is disposed afterwards.
    if (www != null) {
      www.assetBundle.Unload(false);
      www.Dispose();
    }
    yield return null;
  }


}
