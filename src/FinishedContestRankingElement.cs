/*
 * Holds the texts and sprites of one row in a finished contest ranking plus that user's id. Its
 * button handler opens the user details window for the id, and destruction stops tweens on the
 * rank sprite.
 */
using UnityEngine;

public class FinishedContestRankingElement : MonoBehaviour
{
	public tk2dTextMesh textDisplayName;
	public tk2dTextMesh textScore;
	public tk2dTextMesh textRank;
	public tk2dSprite spriteRank;
	public tk2dClippedSprite spriteCharacter;
	public tk2dClippedSprite spriteMount; // mount on running character
	public tk2dSprite spriteRunningPet; // pet on running character
	public tk2dSprite spriteFlyingPet;
	
	public tk2dSprite defaultPortrait;
	public tk2dTextMesh valuePoints;
	public bool isUser;
	public string userId;

	public WindowDailyLeagueFinishedContest parentWindow;

	void OnDestroy()
	{
		// Kills tweens targeting the rank sprite's transform so none keep running after the row is
		// gone.
		Go.killAllTweensWithTarget(spriteRank.transform);
	}

	void ButtonUserDetails()
	{
		Window.OpenUserDetailsWindow(userId);
	}
}
