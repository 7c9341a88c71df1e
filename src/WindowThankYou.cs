/*
 * A confirm window that mutes playlist music, plays a thank-you sound and flies a character back
 * and forth across a reference area until the player confirms.
 */
using DarkTonic.MasterAudio;
using GameSparks.Core;
using HedgehogTeam.EasyTouch;
using UnityEngine;

public class WindowThankYou : WindowConfirm
{
    #region Members
    public GameObject GONosferatu;
    public tk2dSlicedSprite refLength;
    private float tempPlaylistVolume;
    #endregion

    #region Init
    void Start()
    {
        base.Start();
        InitDance();
    }

    private void InitDance()
    {
        if (SWGM.shared.OptionsMusicEnabled)
        {
            tempPlaylistVolume = MasterAudio.PlaylistMasterVolume;
            MasterAudio.PlaylistMasterVolume = 0f;
        }

        MasterAudio.PlaySound("Thank You");

        // reference object is set to the size including padding
        SkeletonAnimation saNosferatu = GONosferatu.GetComponentInChildren<SkeletonAnimation>();
        // Widths are renderer bounds divided by world scale, so they are in local units. The
        // character starts half its width beyond the left edge and ends the same distance past the
        // right edge, so it enters and leaves fully. Example: a reference width of 10 and a
        // half-width of 1 give startX −6 and endX 6.
        float lengthReference = refLength.GetComponent<Renderer>().bounds.size.x / refLength.transform.lossyScale.x;
        float lengthStatue = saNosferatu.GetComponent<Renderer>().bounds.extents.x / saNosferatu.transform.lossyScale.x;
        float startX = -lengthReference * 0.5f - lengthStatue;
        float endX = lengthReference * 0.5f + lengthStatue;
        GONosferatu.transform.localPosition = new Vector3(startX, GONosferatu.transform.localPosition.y, GONosferatu.transform.localPosition.z);

        // fly to the end position
        GoTweenConfig gtc = new GoTweenConfig();
        gtc.easeType = GoEaseType.Linear;
        gtc.vector3Prop("localPosition", new Vector3(endX, GONosferatu.transform.localPosition.y, GONosferatu.transform.localPosition.z));
        // then loop him back and forth
        gtc.loopType = GoLoopType.PingPong;
        // An endless ping-pong of 3-second linear legs. The end of each leg mirrors the x scale,
        // which turns the character round.
        gtc.iterations = -1;
        gtc.onIterationEnd(obj =>
        {
            switchNosXAxis();
        });
        Go.to(GONosferatu.transform, 3, gtc);
    }
    #endregion

    #region Helper functions
    private void switchNosXAxis()
    {
        GONosferatu.transform.localScale = new Vector3(GONosferatu.transform.localScale.x * (-1), GONosferatu.transform.localScale.y, GONosferatu.transform.localScale.z);
    }
    #endregion

    #region EventButtons
    private void ButtonConfirmPressed()
    {
        MasterAudio.StopAllOfSound("Thank You");
        // The volume is restored under the same music-setting check that guarded saving it.
        if (SWGM.shared.OptionsMusicEnabled)
        {
            MasterAudio.PlaylistMasterVolume = tempPlaylistVolume;
        }
        base.ButtonConfirmPressed();
    }
    #endregion

    #region OnDestroy
	public override void OnDestroy()
	{
		base.OnDestroy();
        // The loop never ends on its own, so its tweens are killed along with the window.
        Go.killAllTweensWithTarget(GONosferatu.transform);
	}
    #endregion
}
