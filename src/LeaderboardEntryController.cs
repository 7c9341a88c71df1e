/*
 * Holds the text and sprites of one leaderboard row. Its details handler opens the user details
 * window for userId, and on destroy the background sprite is passed to Go.killAllTweensWithTarget.
 */
using UnityEngine;

public class LeaderboardEntryController : MonoBehaviour
{
	public tk2dTextMesh textName;
	public tk2dTextMesh textRank;
	public tk2dTextMesh textScore;
	public tk2dSlicedSprite background;

	public tk2dSprite spriteIcon;
	public tk2dSprite spriteFlag;

	public tk2dSprite defaultPortrait;
	public string userId;
	public Window parentWindow;

	void ButtonUserDetails()
	{
		Window.OpenUserDetailsWindow(userId);
	}

	void OnDestroy()
	{
		Go.killAllTweensWithTarget(background);
	}
}
