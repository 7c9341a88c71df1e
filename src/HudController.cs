/*
 * Drives the in-game heads-up display: score and distance text, the speed gauge, the coin progress
 * bar, queued sliding feedback messages, bonus popups, boost icons, flight-mode results and
 * boss-fight banners, all animated with Go tweens. Other game code pushes values in through the
 * public methods, and shared state is read from SWGM.shared and SWUserData.shared. Pausing
 * broadcasts OnPauseGame or OnResumeGame to every GameObject and can open a pause window whose
 * Continue button runs a three-step countdown before resuming. SetActivePPUs builds the boost
 * sprites that the activate, deactivate and clear calls later work on.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;

using DarkTonic.MasterAudio;
using GameSparks.Api.Messages;
using PathologicalGames;

public class HudController : MonoBehaviour
{
    public tk2dTextMesh tmPoints;
    public tk2dTextMesh tmBonus;
    public tk2dTextMesh tmMeters;
    public tk2dSprite spriteSpeed;
    public tk2dUIProgressBar pbCoinsFlightLevel;
    public tk2dUIItem buttonPause;
    public tk2dCamera guiCamera;
    public tk2dTextMesh textFeedback;

    /// <summary>
    /// Toggled only at the end of SwitchPauseAndResumeGame, so inside that method it still holds
    /// the state before the switch.
    /// </summary>
    protected bool isPaused = false;


    public GameObject goFlightModeResults;
    public tk2dTextMesh tmFlightModeText;
    public tk2dTextMesh tmFlightModeBonus;
    public GameObject goStars1;
    public GameObject goStars2;
    public GameObject goStars3;
    public tk2dTextMesh textEnemyBoss;
    public tk2dTextMesh textEnemyResults;
    public tk2dUIProgressBar pbEnemyHitpoints;
    public HudOfferController hudOfferController;


    public tk2dTextMesh textCounter;

    private Rect rectButtonPause;
    /// <summary>
    /// Resting position of the bonus text, captured in Start, so each new bonus can undo the upward
    /// move of the previous one.
    /// </summary>
    private Vector3 origPosBonus = Vector3.zero;
    /// <summary>
    /// Queue of feedback keys; element 0 is the message currently on screen and is removed only
    /// when its slide-out finishes.
    /// </summary>
    private List<string> listFeedback = new List<string>();
    /// <summary>
    /// Twice the GUI camera's screen extent width, used as an off-screen x offset so feedback text
    /// starts right of the screen and leaves to the left.
    /// </summary>
    private float screenWidth;
    private StringBuilder sb = new StringBuilder();


    /// <summary>
    /// Placement order of boost icons, laid out from right to left: FinalDash sits at the template
    /// position and each later entry moves further left.
    /// </summary>
    private PPUType[] orderedPPUList = new PPUType[] { PPUType.FinalDash, PPUType.Relay, PPUType.Shield, PPUType.StartDash };

    public tk2dSprite baseActiveItem;
    /// <summary>
    /// Maps each active PPUType to its cloned sprite; stays null until SetActivePPUs runs.
    /// </summary>
    public Hashtable htActivePPUs;

    public tk2dUIToggleControl checkboxDeathAnimations;

    private playerController pc;
    /// <summary>
    /// Numbers still to show in the resume countdown.
    /// </summary>
    private int pauseCounter = 0;
    private int _flightModeBonusCounter = 0;


    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void OnDestroy()
    {
    }
    /// <summary>
    /// Searches the loaded scene on every access instead of caching, so callers in hot paths pay
    /// for a scene search each time.
    /// </summary>
    public static HudController current
    {
        get { return FindObjectOfType(typeof(HudController)) as HudController; }
    }
    void Start()
    {
        SWDebug.Log("Init HUD!");

        pc = SWGM.shared.pc;

        // Stored before any tween moves the text, so it is the true resting position.
        origPosBonus = tmBonus.transform.localPosition;
        tmPoints.text = "0";
        tmBonus.text = string.Empty;
        tmBonus.enabled = false;

        InitFeedbackText();
        textCounter.gameObject.SetActive(false);
        goFlightModeResults.SetActive(false);
        textEnemyBoss.gameObject.SetActive(false);
        pbEnemyHitpoints.gameObject.SetActive(false);
        textEnemyResults.gameObject.SetActive(false);
        hudOfferController.gameObject.SetActive(false);
        checkboxDeathAnimations.gameObject.SetActive(false);
        HideStars();
        if (SWGM.shared.lg.isTutorial)
        {
            HideHUDForTutorial(true);
        }

        // Computed after InitFeedbackText, and all later feedback slides use this value.
        screenWidth = guiCamera.ScreenExtents.width * 2;
        // Zero out of 100 empties the coin bar at start.
        SetCoinsToFlightLevel(0, 100);

        SWDebug.Log("HUD initiated!");
    }

    public void On_TouchStart(Gesture gesture)
    {
        // Only logs whether the touch landed on a UI element; no game action is taken here.
        if (gesture.IsOverUIElement())
        {
            SWDebug.Log("RESERVED AREA");
        }
        else
        {
            SWDebug.Log("TOUCH");
        }
    }

    public void UpdatePoints(long score)
    {
        tmPoints.text = SWHelper.GetScoreFormat(score);
    }
    public void UpdateMeters(long meters)
    {
        // Setting Length to 0 clears the shared builder so no text from an earlier call remains.
        sb.Length = 0;
        sb.Append(SWHelper.GetMetersFormat(meters));
        sb.Append(" m");
        tmMeters.text = sb.ToString();
    }

    public void ShowBonus(int bonus)
    {
        MasterAudio.PlaySound("Bonus");

        // Flyer mode shows the bonus as a pooled coin burst at the character instead of the text
        // popup.
        if (pc.gameMode == GameMode.Flyer)
        {
            Transform bonusCoinExplosion = PoolManager.Pools["Misc"].Spawn(PoolManager.Pools["Misc"].prefabs["CoinExplosion"]);
            if (bonusCoinExplosion != null)
            {
                CoinExplosionController ce = bonusCoinExplosion.GetComponent<CoinExplosionController>();
                bonusCoinExplosion.parent = pc.transform.parent;
                // Adds the character's half-height (extents.y) so the burst appears at its top
                // rather than its centre.
                bonusCoinExplosion.localPosition = pc.transform.localPosition + (Vector3.up * pc.BoundsCharacter.extents.y);
                ce.Play(bonus);
            }
        }
        else
        {
            tmBonus.enabled = true;
            sb.Length = 0;
            sb.AppendFormat("+{0} {1}", bonus, SWHelper.GetLocalizedString("Bonus"));
            tmBonus.text = sb.ToString();
            tmBonus.transform.localScale = Vector3.one;
            // Restores scale and position because a bonus shown mid-animation may have left the
            // text enlarged or moved up.
            tmBonus.transform.localPosition = origPosBonus;

            // Killing existing tweens first keeps an older move-up tween from hiding the text
            // during the new popup.
            Go.killAllTweensWithTarget(tmBonus.transform);
            // Two ping-pong iterations grow the text to 1.2 and shrink it back, each leg taking
            // the 0.25 seconds passed below.
            GoTweenConfig gtcBonusScale = new GoTweenConfig().vector3Prop("localScale", new Vector3(1.2f, 1.2f, 1), false).setEaseType(GoEaseType.CircInOut).setIterations(2, GoLoopType.PingPong);
            Go.to(tmBonus.transform, 0.25f, gtcBonusScale);


            // After a 1 second hold the text rises 2 units over 1 second, then the completion
            // handler hides it.
            GoTweenConfig gtcMoveUp = new GoTweenConfig().setEaseType(GoEaseType.ElasticIn).setDelay(1.0f).vector3Prop("localPosition", new Vector3(tmBonus.transform.localPosition.x, tmBonus.transform.localPosition.y + 2f, tmBonus.transform.localPosition.z), false);
            gtcMoveUp.onComplete(obj =>
            {
                tmBonus.enabled = false;
            });
            Go.to(tmBonus.transform, 1f, gtcMoveUp);
        }
    }
    public void SetSpeed(int level)
    {
        // Only levels 1 to 5 change anything; for example level 3 selects sprite "SpeedBalken3"
        // and queues a "speed up" message.
        if (level > 0 && level < 6)
        {
            SetFeedbackText("speed up");
            spriteSpeed.SetSprite("SpeedBalken" + level);
        }
    }
    private void disableBonusText()
    {
        tmBonus.enabled = false;
    }

    public void SetCoinsToFlightLevel(int currentCoins, int maxCoins)
    {
        // Converts to a fill fraction, for example 25 of 100 coins gives 0.25.
        pbCoinsFlightLevel.Value = (float)currentCoins / (float)maxCoins;
    }


    public void SwitchPauseAndResumeGame(bool showPauseWindow = false)
    {
        // Every GameObject in the scene gets the pause or resume message and particle handling.
        Object[] objects = FindObjectsOfType(typeof(GameObject));

        foreach (GameObject go in objects)
        {
            if (isPaused)
            {
                List<GoTween> lstTweens = Go.tweensWithTarget(tmBonus.transform);
                foreach (GoTween goTween in lstTweens)
                {
                    goTween.play();
                }
                // DontRequireReceiver lets objects without an OnResumeGame handler ignore the
                // message without an error.
                go.SendMessage("OnResumeGame", SendMessageOptions.DontRequireReceiver);

                ParticleSystem ps = go.GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    ps.Play();
                }
            }
            else
            {
                List<GoTween> lstTweens = Go.tweensWithTarget(tmBonus.transform);
                foreach (GoTween goTween in lstTweens)
                {
                    goTween.pause();
                }
                go.SendMessage("OnPauseGame", SendMessageOptions.DontRequireReceiver);

                ParticleSystem ps = go.GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    ps.Pause();
                }
            }
        }

        // The window appears only when moving into the paused state and the caller asked for it;
        // resuming never opens it.
        if (!isPaused && showPauseWindow)
        {
            if (SWGM.shared.OptionsMusicEnabled)
            {
                // Playlists are muted only if music is enabled, matching the unmute in AbortGame
                // and at the end of the countdown.
                MasterAudio.MuteAllPlaylists();
            }

            WindowConfirm wc = WindowManager.current.CreatePauseWindow();
            wc.SetContent("Game Paused", "Do you want to continue?");
            wc.SetButtonNames("Continue", "Quit To Main Menu");
            // Callbacks are given by method name and invoked on this GameObject, so renaming
            // AbortGame or ContinueGame breaks the buttons.
            wc.SetCancelCallback(gameObject, "AbortGame");
            wc.SetConfirmCallback(gameObject, "ContinueGame");
            wc.SetDescriptionAnchor("upperLeft");
            wc.backKeyIsConfirm = true;
            WindowManager.current.InsertWindowOnTopOfAllOthers(wc, WindowPosition.CenterButUseWindowLocalY);
        }

        isPaused = !isPaused;
        // Mirrors the flag into the shared game manager so other systems can read the pause state.
        SWGM.shared.GameisPaused = isPaused;
    }

    public void ForcePause()
    {
        // The guard prevents an already-paused game from being switched back to running.
        if (!isPaused)
        {
            SwitchPauseAndResumeGame(true);
        }
    }

    void ButtonPause()
    {
        SwitchPauseAndResumeGame(true);
    }

    void AbortGame()
    {
        if (SWGM.shared.OptionsMusicEnabled)
        {
            MasterAudio.UnmuteAllPlaylists();
        }
        SWGM.shared.gsc.QuitScene();
    }
    void ContinueGame()
    {
        // The view stays locked during the countdown and is unlocked when it reaches zero.
        WindowManager.current.LockView();
        StartCounterToContinue();
    }

    public void StartCounterToContinue()
    {
        textCounter.gameObject.SetActive(true);
        // Three ticks show 3, 2 and 1, each shrinking for 1 second, so play resumes about 3
        // seconds later.
        pauseCounter = 3;
        CountDown();
    }
    void CountDown()
    {
        textCounter.transform.localScale = Vector3.one;
        textCounter.text = string.Empty + pauseCounter;
        MasterAudio.PlaySound("Blip");

        Go.to(textCounter.transform, 1.0f, new GoTweenConfig().vector3Prop("localScale", Vector3.zero).setEaseType(GoEaseType.BounceIn).onComplete(obj =>
        {
            pauseCounter--;
            // After the third tick the counter reaches 0; the game is still paused here, so
            // SwitchPauseAndResumeGame(false) resumes it.
            if (pauseCounter <= 0)
            {
                textCounter.gameObject.SetActive(false);
                if (SWGM.shared.OptionsMusicEnabled)
                {
                    MasterAudio.UnmuteAllPlaylists();
                }
                WindowManager.current.UnlockView();
                SwitchPauseAndResumeGame(false);

            }
            else
            {
                // Each tick starts the next from the tween's completion, so ticks never overlap.
                CountDown();
            }

        }));
    }

    public void ShowPauseButton(bool show)
    {
        buttonPause.gameObject.SetActive(show);
    }

    public void HideHUDForTutorial(bool hide)
    {
        tmMeters.gameObject.SetActive(!hide);
        // Hides the points text's parent so its container disappears with it.
        tmPoints.transform.parent.gameObject.SetActive(!hide);
        tmBonus.gameObject.SetActive(!hide);
        buttonPause.gameObject.SetActive(!hide);

    }

    private void InitFeedbackText()
    {
        // Parks the text off-screen to the right and hides its renderer until a message is queued.
        textFeedback.transform.localPosition = new Vector3(screenWidth, textFeedback.transform.localPosition.y, textFeedback.transform.localPosition.z);
        textFeedback.GetComponent<Renderer>().enabled = false;
    }

    public void SetFeedbackText(string text)
    {
        listFeedback.Add(text);
        // A count of exactly one means no message was animating, so playback starts; otherwise the
        // running chain picks the new key up later.
        if (listFeedback.Count == 1)
        {
            startFeedbackText();
        }
    }

    private void startFeedbackText()
    {
        textFeedback.GetComponent<Renderer>().enabled = true;
        string key = listFeedback[0];
        // Uses the key as both lookup and fallback, so an untranslated key is shown as it is.
        textFeedback.text = Lang.GetText(SWGM.constants.LocDefault, key, key);
        // Slides from the off-screen right position to x = 0 over 1 second, then hands off to the
        // hide step.
        GoTweenConfig gtcFeedbackText = new GoTweenConfig().vector3Prop("localPosition", new Vector3(0, textFeedback.transform.localPosition.y, textFeedback.transform.localPosition.z)).setEaseType(GoEaseType.QuadOut);
        gtcFeedbackText.onComplete(tween =>
        {
            actionHideFeedbackText();
        });
        Go.to(textFeedback.transform, 1.0f, gtcFeedbackText);
    }

    private void actionHideFeedbackText()
    {
        // Holds 1 second, then slides to -screenWidth over 1 second; each message therefore takes
        // about 3 seconds.
        GoTweenConfig gtcHideFeedbackText = new GoTweenConfig().vector3Prop("localPosition", new Vector3(-screenWidth, textFeedback.transform.localPosition.y, textFeedback.transform.localPosition.z)).setDelay(1.0f).setEaseType(GoEaseType.QuadIn);
        gtcHideFeedbackText.onComplete(tween =>
        {
            actionFinishedFeedbackText();
        });
        Go.to(textFeedback.transform, 1.0f, gtcHideFeedbackText);
    }

    private void actionFinishedFeedbackText()
    {
        // The shown message is removed only now, which keeps SetFeedbackText from starting a
        // second animation meanwhile.
        listFeedback.RemoveAt(0);
        textFeedback.transform.localPosition = new Vector3(screenWidth, textFeedback.transform.localPosition.y, textFeedback.transform.localPosition.z);

        if (listFeedback.Count > 0)
        {
            // Continues with the next queued key; the renderer stays visible between messages.
            startFeedbackText();
        }
        else
        {
            textFeedback.GetComponent<Renderer>().enabled = false;
        }
    }

    public void SetActivePPUs()
    {
        // The template is activated first so the clones made from it start active, then it is
        // hidden again at the end.
        baseActiveItem.gameObject.SetActive(true);

        // Rebuilt from the user's saved boost data each call; values start null and are filled
        // with sprites below.
        htActivePPUs = new Hashtable();
        if (SWUserData.shared.ActivePPU_GetStartDash() > 0)
        {
            htActivePPUs.Add(PPUType.StartDash, null);
        }
        if (SWUserData.shared.ActivePPU_GetShield() > 0)
        {
            htActivePPUs.Add(PPUType.Shield, null);
        }
        if (!string.IsNullOrEmpty(SWUserData.shared.ActivePPU_GetRelayCharacter()))
        {
            SWDebug.Log("RELAY FOUND:" + SWUserData.shared.ActivePPU_GetRelayCharacter());
            htActivePPUs.Add(PPUType.Relay, null);
        }
        if (SWUserData.shared.ActivePPU_GetFinalDash() > 0)
        {
            htActivePPUs.Add(PPUType.FinalDash, null);
        }

        float pos = baseActiveItem.transform.position.x;

        for (int i = 0; i < orderedPPUList.Length; i++)
        {
            if (htActivePPUs.ContainsKey(orderedPPUList[i]))
            {
                tk2dSprite sprite = (tk2dSprite)Instantiate(baseActiveItem);
                sprite.SetSprite(SWHelper.GetPPUBuffSpriteName(orderedPPUList[i]));
                sprite.transform.parent = baseActiveItem.transform.parent;
                sprite.transform.position = new Vector3(pos, baseActiveItem.transform.position.y, baseActiveItem.transform.position.z);
                htActivePPUs[orderedPPUList[i]] = sprite;

                // Moves left by 1.2 times the icon width, leaving a 20 percent gap; for a 10 unit
                // wide icon the next one sits 12 units left.
                pos -= sprite.GetBounds().size.x * 1.2f;
            }
        }

        baseActiveItem.gameObject.SetActive(false);
    }
    public void ClearActivePPUs()
    {
        for (int i = 0; i < orderedPPUList.Length; i++)
        {
            if (htActivePPUs.ContainsKey(orderedPPUList[i]))
            {
                tk2dSprite sprite = (tk2dSprite)htActivePPUs[orderedPPUList[i]];
                if (sprite != null)
                {
                    GameObject.Destroy(sprite.gameObject);
                }
            }
        }
        // Empties the map but keeps it non-null, so later activate or deactivate calls find no
        // keys and do nothing.
        htActivePPUs.Clear();
    }

    public void ActivatePPU(PPUType ppu)
    {
        // Calls before SetActivePPUs, or for boosts the user does not have, have no effect.
        if (htActivePPUs != null)
        {
            if (htActivePPUs.ContainsKey(ppu))
            {
                tk2dSprite sprite = (tk2dSprite)htActivePPUs[ppu];

                // Iterations of -1 keep the icon pulsing between 1 and 1.1 scale until
                // DeactivatePPU kills its tweens.
                GoTweenConfig gtcPPUScale = new GoTweenConfig().vector3Prop("localScale", new Vector3(1.1f, 1.1f, 1), false).setEaseType(GoEaseType.SineInOut).setIterations(-1, GoLoopType.PingPong);
                Go.to(sprite.transform, 0.5f, gtcPPUScale);
            }
        }
    }
    public void DeactivatePPU(PPUType ppu)
    {
        if (htActivePPUs != null)
        {
            if (htActivePPUs.ContainsKey(ppu))
            {
                tk2dSprite sprite = (tk2dSprite)htActivePPUs[ppu];
                // The looping pulse is killed before the sprite is hidden.
                Go.killAllTweensWithTarget(sprite.transform);
                sprite.gameObject.SetActive(false);
                htActivePPUs.Remove(ppu);

                // Closes the gap left by the removed icon by re-laying out the remaining ones from
                // the template position.
                ReorderActivePPUs();
            }
        }
    }

    private void ReorderActivePPUs()
    {
        float pos = baseActiveItem.transform.position.x;

        for (int i = 0; i < orderedPPUList.Length; i++)
        {
            if (htActivePPUs.ContainsKey(orderedPPUList[i]))
            {
                tk2dSprite sprite = (tk2dSprite)htActivePPUs[orderedPPUList[i]];
                sprite.transform.position = new Vector3(pos, baseActiveItem.transform.position.y, baseActiveItem.transform.position.z);
                pos -= sprite.GetBounds().size.x * 1.2f;
            }
        }
    }

    public void ShowDeathAnimationOption(bool show)
    {
        checkboxDeathAnimations.gameObject.SetActive(show);
        if (show)
        {
            // Syncs the checkbox with the stored option before showing it.
            checkboxDeathAnimations.IsOn = SWGM.shared.OptionsShowDeathAnimations;
            tk2dTextMesh locText = checkboxDeathAnimations.transform.GetComponentInChildren<tk2dTextMesh>();
            if (locText != null)
            {
                locText.text = SWHelper.GetLocalizedString("Show End Game Sequence");
            }
        }
    }

    private void ToggleDeathAnimationCheckbox()
    {
        // Flips the stored option rather than reading the checkbox state.
        SWGM.shared.OptionsShowDeathAnimations = !SWGM.shared.OptionsShowDeathAnimations;
    }


    #region FlightMode methods
    /// <summary>
    /// Animated by name through intProp in ShowFlightModeResults, so renaming this property stops
    /// the count-up.
    /// </summary>
    public int flightModeBonusCounter
    {
        get { return _flightModeBonusCounter; }
        set { _flightModeBonusCounter = value; }
    }

    public void ShowFlightModeResults(int percent, int points)
    {
        string fmbKey = null;
        // Reset so the count-up tween starts from zero each time results are shown.
        _flightModeBonusCounter = 0;
        int countStars = 0;
        // Fills the title key and star count through ref parameters and returns the bonus to
        // award.
        int finalBonus = SWUserData.shared.GetFlightModeBonus(percent, points, ref fmbKey, ref countStars);

        SWGM.shared.pc.RecordStatistics_FlightLevelTitleEarned(fmbKey);

        tmFlightModeText.text = SWHelper.GetLocalizedString(fmbKey);
        tmFlightModeBonus.text = SWHelper.GetScoreFormat(SWHelper.SafeLongCast(finalBonus));
        goFlightModeResults.SetActive(true);
        goFlightModeResults.transform.localScale = Vector3.one;
        // The coroutine shows stars after 0.5 seconds and at 2 seconds hides the panel and awards
        // the bonus.
        StartCoroutine(StartFlightModeHudAnimation(finalBonus, countStars));

        tmFlightModeText.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
        Go.to(tmFlightModeText.transform, 0.5f, new GoTweenConfig().vector3Prop("localScale", Vector3.one, false).setEaseType(GoEaseType.BounceOut));

        tmFlightModeBonus.text = string.Empty;
        // Counts the displayed bonus up from 0 to finalBonus between 0.5 and 1.5 seconds,
        // rewriting the text on every update.
        Go.to(this, 1.0f, new GoTweenConfig().setDelay(0.5f).intProp("flightModeBonusCounter", finalBonus)
            .onUpdate(obj =>
            {
                tmFlightModeBonus.text = SWHelper.GetScoreFormat(_flightModeBonusCounter);
            })
            .setEaseType(GoEaseType.QuadOut));


        // Shrinks the panel to half size from 1.5 to 2 seconds, just before the coroutine
        // deactivates it.
        Go.to(goFlightModeResults.transform, 0.5f, new GoTweenConfig().setDelay(1.5f).vector3Prop("localScale", 0.5f * Vector3.one, false).setEaseType(GoEaseType.ElasticIn));

        MasterAudio.PlaySound("Flight Mode Results");
    }

    IEnumerator StartFlightModeHudAnimation(int finalBonus, int stars)
    {
        yield return new WaitForSeconds(0.5f);
        ShowStars(stars);

        yield return new WaitForSeconds(1.5f);
        goFlightModeResults.SetActive(false);
        // Points are awarded only after the animation, not when the results first appear.
        SWGM.shared.pc.AddPoints(finalBonus, false);

        SWGM.shared.pc.AddTotalPointsInFlightLevel(finalBonus);
        HideStars();
        yield return null;
    }

    void ShowStars(int countStars)
    {
        // Only counts 1 to 3 light a star group; any other count shows none.
        if (countStars == 1)
        {
            goStars1.SetActive(true);
        }
        else if (countStars == 2)
        {
            goStars2.SetActive(true);
        }
        else if (countStars == 3)
        {
            goStars3.SetActive(true);
        }

    }

    void HideStars()
    {
        goStars1.SetActive(false);
        goStars2.SetActive(false);
        goStars3.SetActive(false);
    }


    #endregion

    #region Enemy Boss methods
    public void StartEnemyBossEncounterTextAnimations()
    {
        MasterAudio.PlaySound("Alarm");
        textEnemyBoss.gameObject.SetActive(true);
        textEnemyBoss.text = SWHelper.GetLocalizedString("BOSS ENCOUNTER!");
        textEnemyBoss.transform.localScale = 0.5f * Vector3.one;
        Go.to(textEnemyBoss.transform, 1.0f, new GoTweenConfig().vector3Prop("localScale", new Vector3(1.2f, 1.2f, 1), false).setIterations(1, GoLoopType.PingPong).onComplete(tween =>
        {
            textEnemyBoss.gameObject.SetActive(false);
        }).setEaseType(GoEaseType.BounceOut));

        // Tints the flying background; the tween on this component below, with no property, only
        // serves as a 2 second timer before fading back to white.
        SWGM.shared.pc.flyingModeController.FadeBackgroundColorIn(new Color(0.25f, 1, 0.5f), 1.0f, false);

        Go.to(this, 2.0f, new GoTweenConfig().onComplete(a => { SWGM.shared.pc.flyingModeController.FadeBackgroundColorIn(Color.white, 1.0f, false); }));


    }

    public void ShowEnemyBossEncounterHud()
    {
        pbCoinsFlightLevel.gameObject.SetActive(false);
        pbEnemyHitpoints.gameObject.SetActive(true);
        // Initial fill comes from the boss's current to maximum hitpoint ratio;
        // UpdateEnemyHitPoints refreshes it later.
        pbEnemyHitpoints.Value = SWGM.shared.lg.enemyBossController.GetCurrentToMaxHitpointsRatio();
        pbEnemyHitpoints.transform.localScale = Vector3.one;
        Go.to(pbEnemyHitpoints.transform, 1.0f, new GoTweenConfig().vector3Prop("localScale", new Vector3(1.2f, 1.2f, 1), false).setIterations(1, GoLoopType.PingPong).setEaseType(GoEaseType.BounceOut));
    }

    public void DismissEnemyBossEncounterHud()
    {
        if (SWGM.shared.OptionsMusicEnabled)
        {
            MasterAudio.ChangePlaylistByName("Theme", true);
        }
        Go.to(pbEnemyHitpoints.transform, 1.0f, new GoTweenConfig().vector3Prop("localScale", new Vector3(1.2f, 1.2f, 1), false).setIterations(1, GoLoopType.PingPong).setEaseType(GoEaseType.BounceIn));
        // A property-less tween used as a 1 second timer, so the bars swap back only after the
        // dismiss animation plays.
        Go.to(this, 1.0f, new GoTweenConfig().onComplete(a =>
        {
            pbCoinsFlightLevel.gameObject.SetActive(true);
            pbEnemyHitpoints.gameObject.SetActive(false);
        }));
    }

    public void ShowEnemyBossResultsSuccess(string bossName, int points)
    {
        textEnemyResults.gameObject.SetActive(true);
        textEnemyResults.transform.localScale = 0.5f * Vector3.one;
        // The chain runs grow 1 second, hold 1 second, shrink 1 second, then repeats for the
        // points text, about 6 seconds in total.
        GoTweenChain gtc = new GoTweenChain();
        textEnemyResults.text = SWHelper.GetLocalizedPlaceholderExchangedString("you defeated #name#!", new Hashtable() { { "#name#", bossName } });
        gtc.append(Go.to(textEnemyResults.transform, 1.0f, new GoTweenConfig().vector3Prop("localScale", Vector3.one, false).setEaseType(GoEaseType.BounceOut)));
        gtc.appendDelay(1.0f);
        gtc.append(Go.to(textEnemyResults.transform, 1.0f, new GoTweenConfig().vector3Prop("localScale", 0.2f * Vector3.one).setEaseType(GoEaseType.BounceIn).onComplete(obj =>
        {
            // The text changes to the points line while it is shrunk, so the swap is hidden.
            textEnemyResults.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_plus", new Hashtable() { { "#value#", SWHelper.GetScoreFormat(points) } });
        })));
        gtc.append(Go.to(textEnemyResults.transform, 1.0f, new GoTweenConfig().vector3Prop("localScale", Vector3.one, false).setEaseType(GoEaseType.BounceOut)));
        gtc.appendDelay(1.0f);
        gtc.append(Go.to(textEnemyResults.transform, 1.0f, new GoTweenConfig().vector3Prop("localScale", 0.2f * Vector3.one).setEaseType(GoEaseType.BounceIn).onComplete(obj =>
        {
            // Points are added only when the whole chain finishes.
            SWGM.shared.pc.AddPoints(points, false);
            textEnemyResults.gameObject.SetActive(false);
        })));
        gtc.play();

    }
    public void ShowEnemyBossResultsLost()
    {
        textEnemyBoss.gameObject.SetActive(true);
        textEnemyBoss.text = SWHelper.GetLocalizedString("YOU LOST!");
        textEnemyBoss.transform.localScale = 0.5f * Vector3.one;
        Go.to(textEnemyBoss.transform, 1.0f, new GoTweenConfig().vector3Prop("localScale", new Vector3(1.2f, 1.2f, 1), false).setIterations(1, GoLoopType.PingPong).onComplete(tween =>
        {
            textEnemyBoss.gameObject.SetActive(false);
        }).setEaseType(GoEaseType.BounceOut));
    }


    public void UpdateEnemyHitPoints()
    {
        // Skips the update when no boss controller exists.
        if (SWGM.shared.lg.enemyBossController != null)
        {
            pbEnemyHitpoints.Value = SWGM.shared.lg.enemyBossController.GetCurrentToMaxHitpointsRatio();
        }
    }

    #endregion

    public void ShowHudOffer(bool show)
    {
        if (show)
        {
            hudOfferController.gameObject.SetActive(true);
            // The offer is initialised after activation, each time it is shown.
            hudOfferController.Init();
        }
        else
        {
            hudOfferController.gameObject.SetActive(false);
        }
    }
}
