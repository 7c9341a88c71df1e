/*
 * Fills the friendpoints window with localized texts and shows today's friendpoints against the
 * daily maximum as text and a progress bar. The staged progress bar is filled only when Init is
 * called.
 */
using System.Collections;
using UnityEngine;

public class WindowFriendpoints : Window
{
	public tk2dTextMesh					textHeadline;
	public tk2dTextMesh					textDescriptionTop;
	public tk2dTextMesh					textDescriptionBottom;
	public tk2dUIItem					buttonOk;
	public ProgressBarStagedController	pbsc;
	public tk2dUIProgressBar		progBarFriendPoints;
	public tk2dTextMesh				textFriendPoints;
	public tk2dTextMesh				textFriendPointsValue;

	public override void Start()
	{
		base.Start();
		
		SWHelper.SetShadowText(textHeadline, SWHelper.GetLocalizedString("Friendpoints"));
		textDescriptionTop.text = SWHelper.GetLocalizedString("get more friendpoints");
		
		// The placeholder #VAL1# is replaced with the number of friendpoints needed per present.
		textDescriptionBottom.text = SWHelper.GetLocalizedPlaceholderExchangedString(
			"get a special reward every x friendpoints",new Hashtable() {
				{"#VAL1#",SWGM.constants.maxFriendpointsForPresent}
		});

		textFriendPoints.text = SWHelper.GetLocalizedString("daily max friendpoints");
		SWHelper.AdjustHorizontalTextSize(textFriendPoints, 8.5f, false, true);
		textFriendPointsValue.text = SWUserData.shared.dailyFriendPoints + " / " + SWGM.constants.maxFriendpointsPerDay;
		// The fraction is computed in floating point, e.g. 30 of 100 gives 0.3.
		progBarFriendPoints.Value = SWUserData.shared.dailyFriendPoints / (float)SWGM.constants.maxFriendpointsPerDay;
	}
	
	/// <summary>
	/// OK closes the window the same way cancel does.
	/// </summary>
	void ButtonOkPressed()
	{
		ButtonCancelPressed();
	}

	public void Init()
	{
		pbsc.SetProgress(SWVStoreData.shared.GetGameDataAdvantagesFriendpoints(), "hContainer");
	}
}
