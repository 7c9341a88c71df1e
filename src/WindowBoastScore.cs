/*
 * Offers to boast about a score that passed friends on a leaderboard. InitWithContent keeps up to
 * three passed friends' userIds and a comma-separated name list for the description, plus the
 * score from leaderboardData. Pressing boast disables the button and sends EVT_SENDBOASTMSGS with
 * those ids and the score. The window closes after the response whatever its outcome.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WindowBoastScore : Window {

    public tk2dTextMesh textHeadline;

    public tk2dTextMesh textDescription;
    public tk2dTextMesh textDescription2;

    public tk2dUIItem buttonBoast;
    public tk2dUIItem buttonCancel;

    private ArrayList listUserIds;

    private string stringScore;

    private GameSparksController gsc;

    #region MonoBehaviour methods
    public override void Start()
    {
        base.Start();

        // The GameSparks controller is found here, which is needed before
        // GameSparks_sendBoastEvent can send.
        gsc = FindObjectOfType(typeof(GameSparksController)) as GameSparksController;

        textHeadline.text = Lang.GetText(SWGM.constants.LocDefault, "Congratulations", "Congratulations");

        tk2dTextMesh buttonBoastText = buttonBoast.transform.GetComponentInChildren<tk2dTextMesh>();
        buttonBoastText.text = Lang.GetText(SWGM.constants.LocDefault, "boast", "boast");
        SWHelper.AdjustHorizontalTextSize(buttonBoastText, 3f, false, false);

        tk2dTextMesh buttonCancelText = buttonCancel.transform.GetComponentInChildren<tk2dTextMesh>();
        buttonCancelText.text = Lang.GetText(SWGM.constants.LocDefault, "Cancel", "Cancel");
        SWHelper.AdjustHorizontalTextSize(buttonCancelText, 3f, false, false);
    }
    #endregion

    #region Window callbacks

    private void ButtonBoastPressed()
    {
        buttonBoast.enabled = false;
        GameSparks_sendBoastEvent();
    }

    public override void ButtonCancelPressed()
    {
        base.ButtonCancelPressed();
    }
    #endregion

    #region methods
    public void InitWithContent(Hashtable message)
    {
        Hashtable rankDetails = (Hashtable)message["rankDetails"];

        listUserIds = new ArrayList();
        string userNames = string.Empty;

        // Sets count of Usernames that appear in the Boast description
        int countUsernames = 3;

        // Counts friends taken so far; the loop stops when it reaches countUsernames.
        int counter = 0;
        Hashtable leaderboardData = (Hashtable)message["leaderboardData"];

        stringScore = SWHelper.SafeStringCast(leaderboardData["score"]);

        if (rankDetails != null)
        {
            ArrayList listFriends = (ArrayList)rankDetails["friendsPassed"];

            if (listFriends != null)
            {
                // Get the Friends Names + UserIds
                foreach (Hashtable htUserData in listFriends)
                {
                    counter++;

                    listUserIds.Add(htUserData["userId"]);

                    // The last friend taken gets no separator. Example: friends A, B, C and D give
                    // "A, B, C" and three ids; friends A and B give "A, B".
                    if (listFriends.IndexOf(htUserData) == listFriends.Count - 1 || counter == countUsernames)
                    {
                        userNames += htUserData["userName"];
                    }
                    else
                    {
                        userNames += htUserData["userName"] + ", ";
                    }

                    if (counter == countUsernames)
                    {
                        break;
                    }
                }
            }
        }

        Hashtable replaceData = new Hashtable();
        replaceData.Add("#names#", userNames);
        textDescription.text = SWHelper.GetLocalizedPlaceholderExchangedString("You passed #names#! Wanna boast about your score?", replaceData);
        textDescription2.text = SWHelper.GetLocalizedString("When boasting you get friendpoints");
    }

    private void GameSparks_sendBoastEvent()
    {
        Hashtable eventKey = new Hashtable();

        eventKey.Add("userIds", listUserIds);
        eventKey.Add("score", stringScore);

        // show Progress Indicator
        windowManager.ShowProgressIndicator();

        gsc.StartEventTimer("EVT_SENDBOASTMSGS");
        gsc.SendAsyncEventRequest("EVT_SENDBOASTMSGS", eventKey, (IDictionary<string, object> obj) =>
            {
                gsc.StopTimer();
                Hashtable result = GameSparksController.DictionaryToHashtable(obj);
                gsc.HandleCommonResponse(result);

                // This call also receives this GameObject and the method's own name, the same pair
                // WindowAlert.SetRetry stores for a SendMessage call.
                if (windowManager.HandleErrorWindow(result, gameObject, "GameSparks_sendBoastEvent", null, 0) == false)
                {
                }
                else
                {
                    SWUserData.shared.UpdateAccountData(result);
                    windowManager.HandleSWMessagesWindow(result);
                }

                windowManager.HideProgressIndicator();

                // The window closes after either outcome, and the boast button is not enabled
                // again.
                popOut();
            }, false);
    }
    #endregion
}
