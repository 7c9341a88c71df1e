/*
 * Shows the distance, score and final score of a finished run in a confirm-style window, and lets
 * the player share the final score as text.
 */
using System.Collections;

public class WindowNewHighscore : WindowConfirm
{
	public tk2dTextMesh textDistance;
	public tk2dTextMesh valueDistance;
	public tk2dTextMesh textScore;
	public tk2dTextMesh valueScore;
	public tk2dTextMesh textFinalScore;
	public tk2dTextMesh valueFinalScore;
	public tk2dUIItem buttonShare;

	public void InitWithResultData(Hashtable htResults)
	{
		this.textHeadline.text = SWHelper.GetLocalizedString("new Highscore");

		this.textDistance.text = SWHelper.GetLocalizedString("Distance");
		long distance = SWHelper.SafeLongCast(htResults["distance"]);
		this.valueDistance.text = SWHelper.GetMetersFormat(distance) + "m";

		this.textScore.text = SWHelper.GetLocalizedString("Score");
		this.valueScore.text = SWHelper.GetScoreFormat(SWHelper.SafeLongCast(htResults["score"]));

		this.textFinalScore.text = SWHelper.GetLocalizedString("Final Score");
		long finalScore = SWHelper.SafeLongCast(htResults["finalScore"]);
		this.valueFinalScore.text = SWHelper.GetScoreFormat(finalScore);
	}

	// Callbacks

	private void ButtonSharePressed()
	{
		Hashtable htResultsForServer = SWGM.shared.htGameResults;
		// Sharing reads the shared game results, not the table passed to InitWithResultData. The
		// unboxing cast requires finalScore to be stored as a double, and the value is then
		// truncated: 1234.9 becomes 1234.
		long newHighscore = (long)((double)htResultsForServer["finalScore"]);

		Hashtable ht = new Hashtable();
		ht.Add("#score#", string.Empty + newHighscore);
		// The #score# placeholder in the localized description takes that number, and the download
		// link is appended on its own line.
		string desc = SWHelper.GetLocalizedPlaceholderExchangedString("facebook_share_score_description", ht);
		desc += "\n" + SWGM.constants.URL_downloadLink;

		SWNativePlugin.ShareText(SWHelper.GetLocalizedString("facebook_share_score_title"),
		                         desc, "Share your score!");			

	}
}
