/*
 * Offers a rewarded video together with its current and next reward. Init reads the rewarded-video
 * data and shows either both rewards with a WATCH label, or an out-of-videos message with a Close
 * label. Pressing the button disables it. If no video is left, the window closes. Otherwise a
 * GameSparks event request is sent, and its response updates account data and messages. The button
 * is re-enabled only when HandleErrorWindow returns false.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using GameSparks.Core;
using HedgehogTeam.EasyTouch;
using UnityEngine;

public class WindowWatchRewardedVideo : Window
{
    #region Members
    public RewardElementController currentReward;
    public RewardElementController nextReward;
    public tk2dTextMesh textHeadline;
    public tk2dTextMesh textDescReward;
    public tk2dTextMesh textNextReward;
    public tk2dUIItem buttonConfirm;

    private bool isOutOfVideos;
    #endregion

    #region Init
    public override void Start()
    {
        base.Start();

        textHeadline.text = SWHelper.GetLocalizedString("Smuttle Cinema");
    }

    public void Init()
    {
        // Init re-enables the button, so a fresh setup always starts clickable.
        buttonConfirm.enabled = true;

        Hashtable htRewardedVideo = SWVStoreData.shared.GetRewardedVideoData();
        
        if(htRewardedVideo != null)
        {
            isOutOfVideos = false;
            currentReward.gameObject.SetActive(true);
            nextReward.transform.parent.gameObject.SetActive(true);
            textDescReward.text = SWHelper.GetLocalizedString("Watch this show and earn:");
            textNextReward.text = SWHelper.GetLocalizedString("The next show will earn you:");

            // A missing 'reward' or 'nextReward' key yields null from the Hashtable, which leaves
            // that element unchanged.
            Hashtable htReward = (Hashtable)htRewardedVideo["reward"];
            if (htReward != null)
            {
                currentReward.SetReward(htReward);
            }
            Hashtable htNextReward = (Hashtable)htRewardedVideo["nextReward"];
            if (htNextReward != null)
            {
                nextReward.SetReward(htNextReward);
            }
        }
        else
        {
            isOutOfVideos = true;
            textDescReward.text = SWHelper.GetLocalizedString("No show for now! Come back tomorrow!");
            currentReward.gameObject.SetActive(false);
            nextReward.transform.parent.gameObject.SetActive(false);

            SWDebug.Log("There's no RewardedVideo Data!");
        }

        // Update Button Text
        if (buttonConfirm.gameObject.activeSelf)
        {
            // The label follows the same null check as above: WATCH when data exists and Close
            // otherwise. It is set only when the button object is active.
            string textConfirm = htRewardedVideo != null ? SWHelper.GetLocalizedString("WATCH") : SWHelper.GetLocalizedString("Close");
            buttonConfirm.GetComponentInChildren<tk2dTextMesh>().text = textConfirm;
        }

    }

    
    #endregion

    #region Event Buttons
    private void ButtonWatchPressed()
    {
        // Disabled at once so a second press cannot send another request while one is pending.
        buttonConfirm.enabled = false;

        if (isOutOfVideos)
        {
            popOut();
            return;
        }
        
        GameSparksController gsController = GameSparksController.current;
        // The event timer starts before the request and is stopped first thing in the callback.
        gsController.StartEventTimer("EVT_GETRVCINEMA");
        gsController.SendAsyncEventRequest("EVT_GETRVCINEMA", new Hashtable(), response =>
        {
            gsController.StopTimer();
            
            Hashtable htResult = GameSparksController.DictionaryToHashtable (response);
            gsController.HandleCommonResponse (htResult);

            if (windowManager.HandleErrorWindow(htResult))
            {
                SWUserData.shared.UpdateAccountData(htResult);
                windowManager.HandleSWMessagesWindow(htResult);


                bool outOfAllVideos = false;
                if(htResult.ContainsKey("scriptData"))
                {
                    Hashtable htScriptData = (Hashtable)htResult["scriptData"];
                    if (htScriptData != null && htScriptData.ContainsKey("OutOfDailyVideos") && (bool)htScriptData["OutOfDailyVideos"])
                    {
                        outOfAllVideos = true;
                    }
                }
            }
            else
            {
                // Re-enabled only here, so after a successful response the button stays disabled.
                buttonConfirm.enabled = true;
            }
        }, false);
    }
    #endregion
}
