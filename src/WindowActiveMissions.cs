/*
 * Lists the daily mission and then the sorted active missions in a scroll area. On pop-in it sends
 * EVT_GETACTIVEMISSIONS, and on success SetContent clones a template row for each mission id from
 * SWUserData, stacking the rows downward and setting the scroll length. ClaimMission and
 * ReloadContent both clear the cloned rows before loading the list again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WindowActiveMissions : Window {

    public tk2dTextMesh textHeadline;
    public tk2dTextMesh textStatus;

    public tk2dUIScrollableArea scrollableArea;
    public ActiveMissionElementController baseController;
    public ActiveMissionElementController dailyMissionController;

    /// <summary>
    /// Mission id strings, copied from SWUserData's sorted list on each successful load.
    /// </summary>
    private ArrayList listMissions;

    /// <summary>
    /// Height of one row, set in SetContent.
    /// </summary>
    private float yElementSize;

    #region MonoBehaviour methods
    public override void Start()
    {
        base.Start();

        dailyMissionController.gameObject.SetActive(false);
        baseController.gameObject.SetActive(false);

        textStatus.text = SWHelper.GetLocalizedString("please wait");

        textHeadline.text = SWHelper.GetLocalizedString("Missions");
    }

    public override void OnPopInFinished()
    {
        TutorialManager.HandleTutorial("windowOpenedActiveMissions");
        base.OnPopInFinished();

        LoadActiveMissionListAsync();
    }

    public override void OnPopOutFinished()
    {
        TutorialManager.HandleTutorial("windowClosedActiveMissions");
        base.OnPopOutFinished();
    }
    #endregion

    #region Instance Methods

    private void LoadActiveMissionListAsync(bool showIndicator = true)
    {
        if (showIndicator)
        {
            windowManager.ShowProgressIndicator();
        }

        GameSparksController gsc = GameSparksController.current;
        gsc.StartEventTimer("EVT_GETACTIVEMISSIONS");
        gsc.SendAsyncEventRequest("EVT_GETACTIVEMISSIONS", new Hashtable(), (IDictionary<string, object> obj) =>
            {
                gsc.StopTimer();
                Hashtable result = GameSparksController.DictionaryToHashtable(obj);
                gsc.HandleCommonResponse(result);

                if (windowManager.HandleErrorWindow(result) == false)
                {
                    // HandleErrorWindow has already hidden the progress indicator.
                    textStatus.text = "Error... please try again";
                }
                else
                {
                    textStatus.gameObject.SetActive(false);

                    // Copied into a new ArrayList so later changes to SWUserData's list do not
                    // affect this window.
                    listMissions = new ArrayList(SWUserData.shared.GetSortedActiveMissionsArrayList());
                    SetContent();

                    SWGM.shared.ssc.rvGeneralRightInterfaceController.UpdateMissionCounter();

                    // The indicator is hidden only when this call showed it; ClaimMission reloads
                    // with it off.
                    if (showIndicator)
                    {
                        windowManager.HideProgressIndicator();
                    }
                }
            }, false);
    }

    private void SetContent()
    {
        float yScrollable = 0f;

        // Each row is 4.34 units high. Example: with the daily row at y 0, clones sit at -4.34,
        // -8.68 and so on, and three missions give ContentLength 4.34 × 4 = 17.36.
        yElementSize = 8.68f / 2f;

        // Daily Mission
        dailyMissionController.gameObject.SetActive(true);
        dailyMissionController.SetDailyMissionContent();

        // The template is activated and placed one row below the daily mission so clones start
        // active at that position. It is hidden again after the loop.
        baseController.gameObject.SetActive(true);
        baseController.transform.localPosition = dailyMissionController.transform.localPosition + new Vector3(0, -yElementSize, 0);
        Vector3 newMissionPos = baseController.transform.localPosition;

        yScrollable += yElementSize;

        // Sorted Missions
        foreach (string missionId in listMissions)
        {
            ActiveMissionElementController newController = Instantiate(baseController) as ActiveMissionElementController;
            newController.gameObject.transform.parent = baseController.gameObject.transform.parent;
            newController.transform.localScale = baseController.transform.localScale;
            newController.transform.localPosition = newMissionPos;

            Hashtable missionData = SWUserData.shared.GetActiveMissionData(missionId);
            newController.SetContent(missionData, missionId);

            yScrollable += yElementSize;

            newMissionPos += new Vector3(0, -yElementSize, 0);
        }

        baseController.gameObject.SetActive(false);
        scrollableArea.ContentLength = yScrollable;
    }

    private void ClearContent()
    {
        // Destroys every cloned row but keeps the template and the daily mission row for the next
        // SetContent.
        ActiveMissionElementController[] missions = baseController.transform.parent.GetComponentsInChildren<ActiveMissionElementController>();

        foreach (ActiveMissionElementController emc in missions)
        {
            if (emc != baseController && emc != dailyMissionController)
            {
                DestroyImmediate(emc.gameObject);
            }
        }
    }

    public void ReloadContent()
    {
        ClearContent();

        textStatus.gameObject.SetActive(true);
        LoadActiveMissionListAsync();
    }

    public void ClaimMission(string missionId, tk2dUIItem button)
    {
        windowManager.ShowProgressIndicator();

        GameSparksController gsc = GameSparksController.current;
        gsc.StartEventTimer("EVT_CLAIMMISSIONREWARD");
        gsc.SendAsyncEventRequest("EVT_CLAIMMISSIONREWARD", new Hashtable() { { "missionId", missionId } }, (IDictionary<string, object> obj) =>
            {
                gsc.StopTimer();
                Hashtable result = GameSparksController.DictionaryToHashtable(obj);
                gsc.HandleCommonResponse(result);

                if (windowManager.HandleErrorWindow(result) == false)
                {
                    // On failure the button passed in is enabled again so the claim can be tried
                    // once more.
                    button.enabled = true;
                }
                else
                {
                    // On success the account data is updated and the list reloaded; the indicator
                    // is already hidden, so the reload shows none.
                    windowManager.HideProgressIndicator();

                    SWUserData.shared.UpdateAccountData(result);
                    windowManager.HandleSWMessagesWindow(result);

                    ClearContent();

                    textStatus.gameObject.SetActive(true);
                    LoadActiveMissionListAsync(showIndicator:false);
                }
            }, false);
    }

    #endregion
}
