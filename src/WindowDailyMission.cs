/*
 * Shows the current daily mission with its goal filled into the description, and marks it
 * completed either at once or, after SetIsCompleted, with a delayed badge and sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindowDailyMission : WindowAlert
{
    public tk2dTextMesh textCompleted;
    public GameObject goCompleted;
    /// <summary>
    /// Set by SetIsCompleted for a mission completed just now; it must be set before Start runs to
    /// change the layout.
    /// </summary>
    private bool isCompleted;
    private bool isAlreadyCompleted;

    public override void Start()
    {
        base.Start();
        Hashtable htDailyMission = SWUserData.shared.GetCurrentDailyMission();
        if (htDailyMission != null)
        {
            // The "finished" entry must hold a boxed bool for this cast.
            if (htDailyMission.ContainsKey("finished") && (bool)htDailyMission["finished"])
            {
                isAlreadyCompleted = true;
            }

            SWHelper.SetShadowText(textHeadline, Lang.GetText(SWGM.constants.LocDefault, "Daily Mission", "Daily Mission")); 
            Hashtable htMissionReplace = new Hashtable();
            int goal = SWHelper.SafeIntCast(htDailyMission["mGoal"]);
            // The description's "#goal#" placeholder is replaced by the goal, for example goal 5
            // gives "5".
            htMissionReplace.Add("#goal#", "" + goal);
            this.textDescription.text = SWHelper.GetLocalizedPlaceholderExchangedString((string)htDailyMission["mDesc"], htMissionReplace);
            this.buttonOk.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Ok");

            if (isCompleted || isAlreadyCompleted)
            {
                textCompleted.text = SWHelper.GetLocalizedString("Completed!");
                SWHelper.AdjustHorizontalTextSize(textCompleted, 4.0f,false,true);

                // A mission completed just now hides the badge until the pop-in ends and centres
                // the OK button at x 0; an earlier completion shows the badge at once.
                if (isCompleted)
                {
                    goCompleted.SetActive(false);
                    buttonOk.transform.localPosition = new Vector3(0.0f, buttonOk.transform.localPosition.y, buttonOk.transform.localPosition.z);
                }
                else if (isAlreadyCompleted)
                {
                    goCompleted.SetActive(true);
                }
            }
            else
            {
                goCompleted.SetActive(false);
            }
        }
        else
        {
            SWDebug.Log("No Daily Mission found");
        }
    }

    public override void OnPopInFinished()
    {
        // The delayed badge and sound play only for a completion set through SetIsCompleted.
        if (isCompleted)
        {
            StartCoroutine(ShowDelayedCompleted());
        }
    }

    IEnumerator ShowDelayedCompleted()
    {
        yield return new WaitForSeconds(1.5f);
        goCompleted.SetActive(true);
        DarkTonic.MasterAudio.MasterAudio.PlaySound("Deep Impact");
    }

    public void SetIsCompleted()
    {
        isCompleted = true;
    }

    
	// Functions
	void ButtonOkPressed()
	{
       popOut();
	}

    void ButtonRunPressed()
    {
        // Starts the game only when the shared ssc reference is set; otherwise the press does
        // nothing.
        if (SWGM.shared.ssc != null)
        {
            SWGM.shared.ssc.StartGame();
        }
    }
}
