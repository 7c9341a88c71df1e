/*
 * Runs one gameplay scene from start to game over. preInit freezes the player, and StartGame later
 * restores the saved speed. StartGame runs straight from init, or in standalone mode from
 * TransitionScene broadcasts. Death goes through resurrection, relay and final-dash checks before
 * the game is marked over. The GameSparks methods send events, store the server results in SWGM
 * temporary values, and signal PlayMaker state machines with broadcasts such as "DONE", "ERROR" or
 * "GameSparks: Request Successful". gameState is the shared flag that gates StartGame, GameOver,
 * the pause on resume and the Escape key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using DarkTonic.MasterAudio;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

/// <summary>
/// Awake uses pc and deathAnimationController, and StartGame uses plc, but this class never looks
/// them up, so they must be assigned before the scene starts.
/// </summary>
public class GameSceneController : MonoBehaviour {

    public MasterAudioWrapper refMAWPrefab;
    public playerController pc;
    public PatternLayerController plc;

    /// <summary>
    /// Holds the player's speed, saved by preInit while the player is frozen, and written back by
    /// StartGame; if StartGame runs without an earlier preInit, the player gets the float default
    /// of 0.
    /// </summary>
    private float storedSpeed;

    public GameState gameState;
    /// <summary>
    /// Set to true by ActivateSafetyBridges; the only place that sets it back to false is the
    /// ActivateSafetyBridgesTimer coroutine.
    /// </summary>
    public bool safetyBridgesAreOn = false;

    WindowManager windowManager;

    public GameSparksController gsc;

    public DeathAnimationController deathAnimationController;

    /// <summary>
    /// ppuKeys and curPPUIndex form the cursor for the power-up purchase chain; the index stays -1
    /// until GameSparks_PurchasePPUs starts a chain.
    /// </summary>
    ArrayList ppuKeys;
    int curPPUIndex = -1;


  //-----------------------------------------------------------------------
  // Awake / Start
  //-----------------------------------------------------------------------
  void Awake () {
        SWDebug.Log("GAMESCENE AWAKE");
        // The shared manager is set up here, before any Start runs, and touches stay off so player
        // input is ignored until StartGame turns them back on.
        SWGM.shared.init();
    pc.EnableTouches(false);
    // The death animation stays hidden until ShowDeathAnimationScene turns it on.
    deathAnimationController.gameObject.SetActive(false);
  }


  void Start () {
        
        SWDebug.Log("GAMESCENE START");
        // When the scene is loaded without an audio wrapper already alive, one is created from the
        // prefab so MasterAudio calls later in the scene have a target.
        if (FindObjectOfType(typeof(MasterAudioWrapper)) == null) {
            if(refMAWPrefab == null) SWDebug.LogWarning("refMAWPrefab is null!");
            Instantiate(refMAWPrefab);
            SWDebug.Log("Couldn't Find Master Audio Wrapper. Instantiating... ");
        }

        windowManager = WindowManager.current;
        if(windowManager==null) SWDebug.Log("No Window manager found");

    // gsc is found by type once, here; GameSparks_isActive reports on this reference, and every
    // GameSparks request method calls through it.
    gsc = FindObjectOfType(typeof(GameSparksController)) as GameSparksController;
    if(gsc==null) {
      SWDebug.LogWarning("GameSparksController not found!");
    }
  }

    /// <summary>
    /// Freezes the player by saving speed into storedSpeed and zeroing both speed and
    /// moveDirection, so the player stays still until StartGame restores the saved speed.
    /// </summary>
    public void preInit() {
        //play sound
        if(SWGM.shared.OptionsMusicEnabled)
        {
            MasterAudio.ChangePlaylistByName("Theme", true);
        }

        // stop player
        storedSpeed = pc.speed;
        pc.speed = 0f;
        pc.moveDirection = Vector3.zero;
    }


//-----------------------------------------------------------------------
  // Init Game
  //-----------------------------------------------------------------------
    public void init() {
        pc.SetStartPosition();
        pc.hud.SetActivePPUs();

        SWGM.shared.gameScene = GameScene.MainScene;

        // set correct Z-Order for possible game over children of windows
        if(windowManager != null) {
            windowManager.AdjustZOrder();
        }
    
        if (SWGM.shared.isGameSceneStandalone) {
            // do nothing, waiting for TransitionScene events
        } else {
            StartGame();
        }

        
  }

  //-----------------------------------------------------------------------
  // broadcasted from TransitionScene
  //-----------------------------------------------------------------------
  public void bcStartGame() {
    StartGame();
  }

    void LoadCharacters() {
        pc.LoadCharacters();
    }

    public void bcChangeMount() {
        pc.changeMount();
    }

    public void bcDash() {
        pc.InitDash(200, 0, false, 0);
    }
  
    /// <summary>
    /// The guard stops a second call, for example init followed by bcStartGame, from resetting the
    /// X position and re-running the start steps while the game is already running.
    /// </summary>
    void StartGame() {
        
        if(gameState == GameState.running) {
            return;
        }
      //reset all speed
      pc.speed = storedSpeed;

    pc.SetXStartPos();
    pc.EnableTouches(true);
  
    //start player & background
    gameState = GameState.running;
    // The background parallax is unlocked here so it starts moving together with the player.
    plc.backgroundParallaxController.Unlock();
    pc.CheckForShield();

    SWDebug.Log("-----> GameScene: Game Started!!!");

  }


    //Called from TransitionScene: fade out finished
    public void OnTransitionSceneFadeOutFinished() {
        SWDebug.Log("TransitionScene: Faded out");
        // Runs after TransitionScene has faded out, so any start dash begins once the scene is
        // visible.
        pc.CheckForStartDash();
    }

    //------------------------------------------------------
    // we can use this method to signal safety bridges generation
    //   OR gameover flow triggering by reaching finish encounter
    //------------------------------------------------------
    public void ActivateSafetyBridges() {
        ActivateSafetyBridges(0);
    }

    /// <summary>
    /// xPosRightBorder is passed on to each active pattern; the overload with no arguments passes
    /// 0. The loop variable pc shadows the player field and stands for each PatternController.
    /// </summary>
    public void ActivateSafetyBridges(float xPosRightBorder) {
        safetyBridgesAreOn = true;

        foreach(PatternController pc in plc.listActivePatterns) {
            pc.ActivateSafetyBridges(xPosRightBorder);
        }
    }

    /// <summary>
    /// Clears the flag after duration seconds; as a coroutine it has to be started with
    /// StartCoroutine.
    /// </summary>
    IEnumerator ActivateSafetyBridgesTimer(float duration) {
        yield return new WaitForSeconds(duration);
        safetyBridgesAreOn = false;
    }

    //------------------------------------------------------
    // GameOver
    //------------------------------------------------------
    private void GameOver() {

        SWDebug.Log("Game Over");

        if(gameState == GameState.gameover) {
            return;
        }
        
        // check for death counter
        //----------------------------------------
        bool ressurected = pc.CheckForRessurection();
        if (ressurected) {
            PlayMakerFSM.BroadcastEvent("RESET");
            return;
        }

        
        // check for relay
        //----------------------------------------
        // is the player running?
        bool relay = pc.CheckForRelay();
        
        if (relay) {
            //-->  SPAWN A NEW PLAYER
            PlayMakerFSM.BroadcastEvent("RESET");
            
        } else {
            //--> Final Death
            bool final = pc.CheckForFinalDash();
            if (final) {
                //-----> pc is still alive: will die in ~ 1 seconds
            } else {
                ProcessGameOver();
            }
        }
    }

    /// <summary>
    /// The state is set before SetIsDead, so any later GameOver call returns early at its first
    /// check.
    /// </summary>
    private void ProcessGameOver() {
        // we're gameovered already
    gameState = GameState.gameover;

        pc.SetIsDead();
    }

    public void FinalDashEnded() {
        ProcessGameOver();
    }

    /// <summary>
    /// With death animations turned off in the options, DONE is broadcast so the state machine
    /// moves on without the animation.
    /// </summary>
    public void ShowDeathAnimationScene() {
        //show DeathAnimationScene
        if(SWGM.shared.OptionsShowDeathAnimations) {
            deathAnimationController.gameObject.SetActive(true);
        } else {
            PlayMakerFSM.BroadcastEvent("DONE");
        }
    }

    private void ShowResultsWindow() {
        // see if we've already shown the game over window
        if(FindObjectOfType<WindowResults>() == null) {
            WindowResults w = windowManager.CreateResultsWindow();
            w.Init();
            windowManager.InsertWindowAtTheEnd(w, WindowPosition.CenterButUseWindowLocalY);
        }
    }


  /// <summary>
  /// Resets the shortcuts, game-over user data, timers, window pool and wind sound. In standalone
  /// mode it only stops the tweens on the current playlist source and stays in this scene;
  /// otherwise it destroys the window manager and loads StartScene.
  /// </summary>
  public void QuitScene() {
    SWDebug.Log("QUIT GAMESCENE!");
    SWGM.shared.ResetShortcuts();
    SWUserData.shared.ResetDataOnGameOver();
    SWTimerManager.ResetManager();
        windowManager.ClearSingleWindowPool();
        MasterAudio.StopAllOfSound("windLoop");

        if (SWGM.shared.isGameSceneStandalone) {

            Go.killAllTweensWithTarget(MasterAudio.OnlyPlaylistController.CurrentPlaylistSource);

        } else {
            if (windowManager != null) {
                Destroy(windowManager.gameObject);
            }
            Application.LoadLevel("StartScene");

        }
      }

  /// <summary>
  /// Runs the same resets as QuitScene but keeps the window manager and loads TransitionScene to
  /// start a new run.
  /// </summary>
  public void ReloadScene() {
    SWGM.shared.ResetShortcuts();
    SWUserData.shared.ResetDataOnGameOver();
    SWTimerManager.ResetManager();
        windowManager.ClearSingleWindowPool();
        MasterAudio.StopAllOfSound("windLoop");

        Application.LoadLevel("TransitionScene");
  }

    /// restart game after a gameover through the ingame button
    public void RestartGame() {
        // With no hearts left, the alert is shown and ERROR is broadcast, and no start request
        // goes to the server.
        if(SWUserData.shared.Hearts <= 0) {
            windowManager.ShowAlertWindow(AlertWindowType.insufficientCurrency3);
            PlayMakerFSM.BroadcastEvent("ERROR");
            return;
        }

        GameSparks_sendStartGameRequest();
    }


    //------------------------------------------------------
    // GAMESPARKS
    //------------------------------------------------------
    void GameSparks_sendStartGameRequest() {
        SendStartGameRequest();
    }


    void SendStartGameRequest() {
    // A negative coin or skull balance blocks the start; the alert asks the player to deactivate
    // power-ups, and ERROR is broadcast.
    if (SWUserData.shared.Coins < 0 || SWUserData.shared.Skulls < 0) {
      WindowAlert windowAlert = windowManager.CreateAlertWindow();
      windowAlert.SetContent("Not enough funds!", "deactivate some of your Power Ups!");
      windowManager.InsertWindowAsChild(windowAlert, WindowPosition.Center);
      PlayMakerFSM.BroadcastEvent("ERROR");
    } else {
      if (windowManager.curWindow != null)
        windowManager.curWindow.popOut();

      GameSparksController.ShowActivityIndicator();
      Hashtable data = new Hashtable();
            data.Add("EVT_STARTGAME", "0");  

            gsc.StartEventTimer("EVT_STARTGAME");
            // In the callback, the level data from scriptData is applied and DONE is broadcast
            // only when HandleErrorWindow returns true. The messages window and the hiding of the
            // activity indicator run either way.
            gsc.SendAsyncEventRequest("EVT_STARTGAME", data, (obj) => {
                gsc.StopTimer();

                Hashtable retVal = GameSparksController.DictionaryToHashtable(obj);
                
                gsc.HandleCommonResponse(retVal);

                if (windowManager.HandleErrorWindow(retVal, this.gameObject, "GameSparks_sendStartGameRequest")) {                    
                    Hashtable response = (Hashtable)retVal["scriptData"];
                    if (response != null) {
                        StartSceneController.SetLevelDataFromGamesparksResponse(response);
                    }
                    PlayMakerFSM.BroadcastEvent("DONE");
                }

                windowManager.HandleSWMessagesWindow(retVal);
        
        GameSparksController.HideActivityIndicator();
      });
    }
  }


    /// <summary>
    /// A null activePPUs is first replaced by an empty table, so the request always carries a
    /// "data" entry.
    /// </summary>
    void GameSparks_setActivePurchasablePowerUps() {
        Hashtable data = new Hashtable();
        if (SWUserData.shared.activePPUs == null) {
            SWUserData.shared.activePPUs = new Hashtable();
        }
        data.Add("data", SWUserData.shared.activePPUs);
        gsc.StartEventTimer("EVT_SETACTIVEPPU");
        gsc.SendAsyncEventRequest("EVT_SETACTIVEPPU", data, (obj) => {
            gsc.StopTimer();

            Hashtable retVal = GameSparksController.DictionaryToHashtable(obj);

            if (windowManager.HandleErrorWindow(retVal, this.gameObject, "GameSparks_setActivePurchasablePowerUps")) {
                
                PlayMakerFSM.BroadcastEvent("DONE");
            }
        });
    }


    /// <summary>
    /// Starts a chain that handles one power-up key at a time. Example: keys A and B, where A is
    /// active with a count of 0, so A is bought. On success NextPPUPurchase moves to B, B is
    /// inactive and is skipped, the index reaches 2 and DONE is broadcast. If a purchase returns an
    /// error, the chain stops without DONE.
    /// </summary>
    void GameSparks_PurchasePPUs() {
        // The keys are copied into a list, so the order stays fixed across the asynchronous
        // callbacks.
        ppuKeys = new ArrayList(SWUserData.shared.activePPUs.Keys);
        curPPUIndex = 0;
        PurchasePPU();
    }

    void PurchasePPU() {
        if (ppuKeys == null || curPPUIndex >= ppuKeys.Count) {
            PlayMakerFSM.BroadcastEvent("DONE");
            return;
        }

        string currentPPUKey = SWHelper.SafeStringCast(ppuKeys[curPPUIndex]);
        // A power-up is bought only when it is marked active and the inventory count is zero or
        // less; the stored value must be a bool for this cast to work.
        if ((bool)SWUserData.shared.activePPUs[currentPPUKey] && SWUserData.shared.GetVirtualItemCount(currentPPUKey) <= 0) {
            //this PPU is marked as active and we don't have it in our inventory: buy it

            gsc.PurchaseItemWithCurrencyAsync(currentPPUKey, 1, (obj) => {
                Hashtable retVal = GameSparksController.DictionaryToHashtable(obj);

                if (windowManager.HandleErrorWindow(retVal, this.gameObject, "PurchasePPU")) {
                    NextPPUPurchase();
                }
            });

        } else {
            NextPPUPurchase();
        }
    }

    void NextPPUPurchase() {
        curPPUIndex++;
        // The end check is repeated here, so the last step broadcasts DONE without entering
        // PurchasePPU again.
        if (ppuKeys == null || curPPUIndex >= ppuKeys.Count) {
            PlayMakerFSM.BroadcastEvent("DONE");
            return;
        }

        PurchasePPU();
    }

    // used from PlayMaker to check if GameSparksController is already alive
    void GameSparks_isActive() {
        // Replies to the PlayMaker state machine with YES or NO, depending on whether Start found
        // a GameSparksController.
        if (gsc != null) {
            PlayMakerFSM.BroadcastEvent("YES");  
        } else {
            PlayMakerFSM.BroadcastEvent("NO");     
        }
    }

    void GameSparks_GetGameResults() {
        if (null != gsc) {
            // The score data comes from the player controller held by SWGM; without gsc nothing is
            // sent and no event is broadcast.
            Hashtable htData = SWGM.shared.pc.GetScoreData();

            GetGameResults(htData);
        }
    }

    void GetGameResults(Hashtable htData) {
    GameSparksController.ShowActivityIndicator();
    Hashtable data = new Hashtable();
    // The score table is turned into a string by the player controller and sent under the event's
    // own key.
    data.Add("EVT_CALCSCORE", SWGM.shared.pc.CreateDataString(htData));

        gsc.StartEventTimer("EVT_CALCSCORE");
        gsc.SendAsyncEventRequest("EVT_CALCSCORE", data, (obj) => {
            gsc.StopTimer();

            Hashtable retVal = GameSparksController.DictionaryToHashtable(obj);

            gsc.HandleCommonResponse(retVal);

            if (windowManager.HandleErrorWindow(retVal, this.gameObject, "GameSparks_GetGameResults")) {

                // results is always stored as htGameResults. The death animation, death reward,
                // finished missions, maxAnimTime and userExpData are stored as temporary values
                // only when present.
                Hashtable scriptData = (Hashtable)retVal["scriptData"];

                Hashtable results = (Hashtable)scriptData["results"];

                ArrayList deathAnim = (ArrayList)scriptData["death"];
                if (deathAnim != null) {
                    SWGM.shared.SetTemporaryValue("deathAnim", deathAnim);
                }

                Hashtable deathReward = (Hashtable)scriptData["deathReward"];
                if (deathReward != null) {
                    SWGM.shared.SetTemporaryValue("deathReward", deathReward);
                }

                ArrayList finishedMissions = (ArrayList)scriptData["finishedMissions"];
                if (finishedMissions != null) {
                    SWGM.shared.SetTemporaryValue("finishedMissions", finishedMissions);
                }

                SWGM.shared.htGameResults = results;

                SWGM.shared.SetTemporaryValue("retVal", retVal);// send all retVal for debug data

                if (scriptData.ContainsKey("maxAnimTime")) {
                    SWGM.shared.SetTemporaryValue("maxAnimTime", scriptData["maxAnimTime"]);
                }

                Hashtable userExpData = (Hashtable)retVal["userExpData"];
                if (userExpData != null) {
                SWGM.shared.SetTemporaryValue("userExpData", userExpData);
                }

                SWUserData.shared.UpdateAccountData(retVal);

                GameSparksController.HideActivityIndicator();

                // Only on the Playphone Android build is finalScore from the results also
                // submitted as a Playphone highscore.
                if (SWProjectSettings.androidVersion == AndroidVersion.Playphone) {
                    // give highscore to playphone
                    PlayphoneWrapper.SubmitPlayphoneHighscore(SWHelper.SafeLongCast(results["finalScore"]));
                }

                PlayMakerFSM.BroadcastEvent("GameSparks: Request Successful");
            }
        });
    }


    void GameSparks_GetMessageList() {
      GetMessageList();
    }

    void GetMessageList() {
    Hashtable data = new Hashtable();
    // A raw GameSparks request whose class name is given in the "@class" field.
    data.Add("@class", ".ListMessageRequest");

      gsc.StartTimer(data);
      gsc.SendAsyncRequest(data, (obj) => {
            gsc.StopTimer();

            Hashtable retVal = GameSparksController.DictionaryToHashtable(obj);
            
            gsc.HandleCommonResponse(retVal);

            if (windowManager.HandleErrorWindow(retVal, gameObject, "GameSparks_GetMessageList")) {
                ArrayList messageList = (ArrayList)retVal["messageList"];

                int newHighscore = SWHelper.SafeIntCast(SWGM.shared.GetTemporaryValue("newHighscore"));

                // Finds the first new-highscore message that belongs to the current social
                // leaderboard, has a score equal to the stored newHighscore and has rankDetails
                // with friendsPassed. That message is stored as showBoastWindow; when none
                // matches, the value is not set.
                foreach (Hashtable message in messageList) {
                    if (message.ContainsKey("@class") && ((string)message["@class"]).Equals(".NewHighScoreMessage")
                      && message.ContainsKey("leaderboardData")) {
                        Hashtable leaderboardData = (Hashtable)message["leaderboardData"];
                        if (message.ContainsKey("rankDetails")
                            && ((Hashtable)message["rankDetails"]).ContainsKey("friendsPassed")
                            && leaderboardData.ContainsKey("uniqueId")
                          && ((string)leaderboardData["uniqueId"]).Equals(SWUserData.shared.CurrentSocialLeaderboardShortCode)
                            //score
                          && leaderboardData.ContainsKey("score") && (SWHelper.SafeIntCast(leaderboardData["score"]) == newHighscore)) {
                            //store message as shared temporary storage value, if there was enough friends to get passed
                            SWGM.shared.SetTemporaryValue("showBoastWindow", message);
                            break;
                        }
                    }
                }
                PlayMakerFSM.BroadcastEvent("GameSparks: Request Successful");
            }
        });
    }


    //------------------------------------------------------------------
    // app in background/backgound repair
    //------------------------------------------------------------------
    void OnApplicationPause(bool paused) {
        // Coming back to the foreground during a running game forces the pause, so play does not
        // resume by itself.
        if(paused) {
            SWDebug.Log("Going in background");
        } else {
            SWDebug.Log("Going in foreground");

            if (gameState == GameState.running) {
                HudController.current.ForcePause();
            }
        }
    }
    
    //------------------------------------------------------------
    // clean up textures
    //------------------------------------------------------------
    void OnDestroy() {
        // Frees assets no longer referenced, such as textures, and runs a garbage collection when
        // the scene object is destroyed.
        Resources.UnloadUnusedAssets(); 
        System.GC.Collect();
        
    }

    //------------------------------------------------------------
    // keystroke
    //------------------------------------------------------------
    void Update() {
        // Escape, which Unity also reports for the Android back button, toggles pause only while
        // the game is running and no window is open.
        if (windowManager.curWindow == null) {
            if (gameState == GameState.running && Input.GetKeyUp(KeyCode.Escape) ) {
                pc.hud.SwitchPauseAndResumeGame(true);
            }
        }
    }
}
