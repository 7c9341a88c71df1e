/*
 * Fills an invitation reward panel: it shows the count, picks the sent or accepted title, and lays
 * out one clone of a template reward element for each key in the data table, then hides the
 * template.
 */
using System.Collections;
using UnityEngine;

public class InviteFriendRewardController : MonoBehaviour
{
    #region Members
    public tk2dTextMesh textTitle;
    public tk2dTextMesh textCounter;
    public RewardElementController baseReward;
    #endregion

    #region Init
    public void Init(int count, Hashtable htData, bool isInvitation = true)
    {
        textCounter.text = "" + count;
        if (isInvitation)
        {
            textTitle.text = SWHelper.GetLocalizedString("Invitations sent");
        }
        else
        {
            textTitle.text = SWHelper.GetLocalizedString("Invitations accepted");
        }

        Vector3 curPos = baseReward.transform.localPosition;
        Vector3 deltaPos = new Vector3(2.4f, 0f, 0f);

        // Each key gets a clone placed 2.4 units right of the previous one, starting at the
        // template's spot. Hashtable enumeration order is unspecified, so the column order can
        // vary, and a non-string key throws on the cast.
        foreach (string item in htData.Keys)
        {
            RewardElementController clone = Instantiate(baseReward) as RewardElementController;
            clone.transform.parent = baseReward.transform.parent;
            clone.transform.localScale = Vector3.one * 1f;
            clone.transform.localPosition = curPos;
            clone.SetReward(item, htData);

            // Next Column
            curPos += deltaPos;
        }
        baseReward.gameObject.SetActive(false);
    }
    #endregion
}
