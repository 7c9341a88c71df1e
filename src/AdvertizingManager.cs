/*
 * Shows Appodeal interstitials and rewarded videos when a GameSparks response asks for one, and
 * reports a completed rewarded video back to GameSparks through an event named in that response.
 * HandleAds stores the response's advert table and dispatches on its type. A rewarded video is
 * requested by caching it; the SDK callbacks then show it, mute the music and, on finish, call
 * OnCompletedRewardedVideo. The flags isShowVideo and videoisPlaying, shared by those callbacks,
 * keep a stray load, failure or close from acting when no video was requested. Music volume
 * changes are handed to Update through two flags rather than made inside the callbacks.
 */
using UnityEngine;
using System.Collections;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class AdvertizingManager : MonoBehaviour,  IInterstitialAdListener, IVideoAdListener
{
    public static AdvertizingManager current
    {
        get
        {
            // Searches the scene on each access rather than caching the result, so it returns null
            // when no manager exists and costs a scene scan per call.
            return FindObjectOfType<AdvertizingManager>();
        }
    }
    private Hashtable htAdvertTracking;
    /// <summary>
    /// Advert table from the most recent HandleAds call that carried one.
    /// HandleCustomGameSparksCallback looks up callback entries in it by name, so a later advert
    /// replaces the callbacks of an earlier one.
    /// </summary>
    private Hashtable htAdvert;

    private bool initialized;
    private bool mainthreadMuteMusicVolume;
    private bool mainthreadUnmuteMusicVolume;
    /// <summary>
    /// Set when a rewarded video is requested and cleared on finish, close or failure to load; the
    /// video callbacks ignore their events while it is false.
    /// </summary>
    private bool isShowVideo;
    /// <summary>
    /// True from the moment show is called until finish or close, so a load failure reported while
    /// a video is already playing does not raise the out-of-videos alert.
    /// </summary>
    private bool videoisPlaying = false;
    /// <summary>
    /// Playlist volume saved at mute time and restored at unmute; for example, a volume of 0.8 is
    /// saved, set to 0, then put back to 0.8.
    /// </summary>
    private float tempPlaylistVolume = 1f;

    void Awake()
    {
        DontDestroyOnLoad(this);
        // The instance that finds another manager already present destroys its own GameObject, so
        // the first one to awake survives scene loads.
        if (FindObjectsOfType(GetType()).Length > 1)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        if (initialized == false)
        {
            // Automatic caching of rewarded video is turned off, so a video loads only when
            // ShowRewardedVideo calls cache; this is what lets onVideoLoaded act as the signal to
            // show it.
            Appodeal.setAutoCache(Appodeal.REWARDED_VIDEO, false);
            Appodeal.initialize(SWProjectSettings.appodealApplicationKey);
            Appodeal.setInterstitialCallbacks(this);
            Appodeal.setVideoCallbacks(this);
            initialized = true;
        }
    }

    IEnumerator delayedCallbackSettingFix()
    {
        yield return new WaitForSeconds(1);
        Appodeal.setInterstitialCallbacks(this);
        Appodeal.setVideoCallbacks(this);
        yield return null;
    }


    void OnDestroy()
    {
        SWDebug.Log("Advertizing manager Destroy!");
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }


	void Update()
    {
        // Mute runs before unmute, so if both flags are set in the same frame the saved volume
        // ends up restored. Neither step touches the volume when music is disabled in options; the
        // flag is just cleared.
        if (mainthreadMuteMusicVolume)
        {
            if (SWGM.shared.OptionsMusicEnabled)
            {
                tempPlaylistVolume = DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume;
                DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume = 0;
            }
            mainthreadMuteMusicVolume = false;
        }
        if (mainthreadUnmuteMusicVolume)
        {
            if (SWGM.shared.OptionsMusicEnabled)
            {
                DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume = tempPlaylistVolume;
            }
            mainthreadUnmuteMusicVolume = false;
        }
    }

    public void TEST_shbowRewardedVideo()
    {
    }

    /// <summary>
    /// A result without scriptData or advert leaves the earlier stored state as it was. An advert
    /// of any type other than interstitial or rewardedVideo is stored but shows nothing.
    /// </summary>
    public void HandleAds(Hashtable htGamesparksResult)
    {
        if (htGamesparksResult.ContainsKey("scriptData"))
        {
            Hashtable sd = (Hashtable)htGamesparksResult["scriptData"];
            if(sd != null && sd.ContainsKey("advert"))
            {
                htAdvert = (Hashtable)sd["advert"];
                if(htAdvert != null)
                {
                    if(htAdvert.ContainsKey("tracking"))
                    {
                        htAdvertTracking = (Hashtable)htAdvert["tracking"];
                    }
                    else
                    {
                        htAdvertTracking = null;
                    }
                    string type = SWHelper.SafeStringCast(htAdvert["type"]);
                    if (type.Equals("interstitial"))
                    {
                        ShowInterstitial(htAdvert);
                    }
                    else if (type.Equals("rewardedVideo"))
                    {
                        ShowRewardedVideo(htAdvert);
                    }
                }
            }
        }
    }

    public void ShowInterstitial(Hashtable htInterstitial)
    {
        SWDebug.Log("Show Interstitial");
        Appodeal.show(Appodeal.INTERSTITIAL);
    }

    public void ShowRewardedVideo(Hashtable htVideo)
    {
        SWDebug.Log("Show Rewarded Video");
        // Only requests the video: the progress indicator stays up until onVideoLoaded shows it or
        // onVideoFailedToLoad reports that none is available.
        WindowManager.current.ShowProgressIndicator();
        isShowVideo = true;
        Appodeal.cache(Appodeal.REWARDED_VIDEO);
    }

    /// <summary>
    /// Looks up callbackName in the stored advert; that entry supplies an scEvent name and params,
    /// which are sent as a GameSparks event. When HandleErrorWindow accepts the response, account
    /// data, message windows and any extra packs are updated before callbackSucceed runs; a
    /// rejected response runs callbackFail. A missing advert, a missing entry or a null entry runs
    /// callbackFail straight away.
    /// </summary>
    private void HandleCustomGameSparksCallback(string callbackName, System.Action callbackSucceed, System.Action callbackFail)
    {
        if (htAdvert != null && htAdvert.ContainsKey(callbackName))
        {
            Hashtable htCallback = (Hashtable)htAdvert[callbackName];
            if (htCallback == null)
            {
                Debug.LogError("Callback '" + callbackName + "' has no data!");
                if (callbackFail != null) callbackFail();
                return;
            }

            string eventName = SWHelper.SafeStringCast(htCallback["scEvent"]);
            Hashtable eventParams = (Hashtable)htCallback["params"];
            if (eventName == null)
            {
                Debug.Log("eventName is null! aborting...");
                return;
            }
            WindowManager wm = WindowManager.current;
            GameSparksController gsc = GameSparksController.current;
            wm.ShowProgressIndicator();
            gsc.SendAsyncEventRequest(eventName, eventParams, (obj) =>
            {
                Hashtable cbResult = GameSparksController.DictionaryToHashtable(obj);
                gsc.HandleCommonResponse(cbResult);
                if (wm.HandleErrorWindow(cbResult))
                {
                    wm.HideProgressIndicator();
                    SWUserData.shared.UpdateAccountData(cbResult);
                    wm.HandleSWMessagesWindow(cbResult);

                    // When the response changed the extra packs, an open watch-video window is
                    // re-initialised and the shop is refreshed so both show the new state.
                    if (SWVStoreData.shared.SetExtrasAdditionalPacks(cbResult))
                    {
                        WindowWatchRewardedVideo wwrv = FindObjectOfType<WindowWatchRewardedVideo>();
                        if (wwrv != null)
                        {
                            wwrv.Init();
                            WindowShop.UpdateShopContent();
                        }
                    }
                    if (callbackSucceed != null) callbackSucceed();
                }
                else
                {
                    if (callbackFail != null) callbackFail();
                }
            }, true);
        }
        else
        {
            if (htAdvert == null)
            {
                Debug.LogError("htAdvert is null!");
            }
            if (callbackFail != null) callbackFail();
        }
    }

    [System.Obsolete("method put in handleCustomGameSparksCallback")]
    private void LogCustomGameSparksEvent(Hashtable htCallback)
    {
        string eventName = SWHelper.SafeStringCast(htCallback["scEvent"]);
        Hashtable eventParams = (Hashtable)htCallback["params"];
        if (eventName == null)
        {
            Debug.Log("eventName is null! aborting...");
            return;
        }
        WindowManager wm = WindowManager.current;
        GameSparksController gsc = GameSparksController.current;
        wm.ShowProgressIndicator();
        gsc.SendAsyncEventRequest(eventName, eventParams, delegate(System.Collections.Generic.IDictionary<string, object> obj)
        {
            Hashtable cbResult = GameSparksController.DictionaryToHashtable(obj);
            if (!wm.HandleErrorWindow(cbResult))
            {
                return;
            }
            wm.HideProgressIndicator();
            SWUserData.shared.UpdateAccountData(cbResult);
            wm.HandleSWMessagesWindow(cbResult);

            if (SWVStoreData.shared.SetExtrasAdditionalPacks(cbResult))
            {
                WindowWatchRewardedVideo wwrv = FindObjectOfType<WindowWatchRewardedVideo>();
                if (wwrv != null)
                {
                    wwrv.Init();
                    WindowShop.UpdateShopContent();
                }
            }
        }, false);
    }



    public void onInterstitialLoaded()
    {
        SWDebug.Log("Interstitial loaded");
    }
    public void onInterstitialFailedToLoad()
    {
        SWDebug.Log("Interstitial failed");
    }
    public void onInterstitialShown()
    {
        SWDebug.Log("Interstitial opened");
    }
    public void onInterstitialClosed()
    {
        SWDebug.Log("Interstitial closed");
    }
    public void onInterstitialClicked()
    {
        SWDebug.Log("Interstitial clicked");
    }


    public void onVideoLoaded()
    {
        // Because auto-cache is off, a load normally answers the cache call from
        // ShowRewardedVideo. The video is shown only if one was requested, and the music is
        // flagged for muting first.
        SWDebug.Log("Video loaded");
        if (isShowVideo)
        {
            mainthreadMuteMusicVolume = true;
            WindowManager.current.HideProgressIndicator();
            videoisPlaying = true;
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }
    }

    public void onVideoFailedToLoad()
    {
        SWDebug.Log("Video failed");
        if (isShowVideo && !videoisPlaying)
        {
            WindowManager.current.HideProgressIndicator();
            WindowManager.current.ShowAlertWindow(AlertWindowType.rewardedVideoOutOfVideos);
            // Clearing the request here means a later load event will not pop up a video the user
            // has already been told is unavailable.
            isShowVideo = false;
        }
    }
    public void onVideoShown()
    {
        SWDebug.Log("Video opened");
    }
    public void onVideoClosed()
    {
        SWDebug.Log("Video closed");
        // isShowVideo is cleared after a finished video, so a close that follows onVideoFinished
        // only unlocks the views here and returns before unmuting. The unmute then comes from
        // OnCompletedRewardedVideo instead.
        if (!isShowVideo)
        {
            UnlockCinemaViews();
            return;
        }
        mainthreadUnmuteMusicVolume = true;
        UnlockCinemaViews();
        WindowManager.current.HideProgressIndicator();
        isShowVideo = false;
        videoisPlaying = false;
    }
    public void onVideoClicked()
    {
        SWDebug.Log("Video clicked");
    }
    public void onVideoFinished()
    {
        // The reward is reported only for a requested video. Clearing isShowVideo afterwards makes
        // the following onVideoClosed take its early return.
        if(isShowVideo)
        {
            SWDebug.Log("Video finished");
            OnCompletedRewardedVideo();
            isShowVideo = false;
            videoisPlaying = false;
        }
    }

    /// <summary>
    /// Re-enables the cinema popup and the watch-video confirm button, if they are in the scene;
    /// runs on every video close.
    /// </summary>
    void UnlockCinemaViews()
    {
        PopUpMapCinema pmc = FindObjectOfType<PopUpMapCinema>();
        if (pmc != null)
        {
            pmc.LockPopUp(false);
        }
        WindowWatchRewardedVideo wwrv = FindObjectOfType<WindowWatchRewardedVideo>();
        if (wwrv != null)
        {
            wwrv.buttonConfirm.enabled = true;
        }
    }

    /// <summary>
    /// The same action runs on success and on failure, so the music is flagged for unmuting and the
    /// indicator hidden whichever way the reward request ends.
    /// </summary>
    public void OnCompletedRewardedVideo()
    {
        System.Action revertCall = delegate()
        {
            // Unmute Game Music
            mainthreadUnmuteMusicVolume = true;
            WindowManager.current.HideProgressIndicator();
        };
        HandleCustomGameSparksCallback("OnRewardedVideoCompletedCallback", revertCall, revertCall);
    }
}
