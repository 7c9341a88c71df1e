/*
 * Builds a scrollable list of finished daily league contests from SWUserData by cloning
 * baseElement once per contest, sorted by remaining time, and stacking the clones downward.
 * contentInitialized makes InitContent run only once until ForceLeaderboardReset or
 * ResetContentInitialized clears it; ForceLeaderboardReset also rebuilds at once while the object
 * is active in the hierarchy. Each row's title is prefixed with a color chosen by
 * GetColorForRunModifier from the contest difficulty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyLeagueFinishedController : MonoBehaviour {
	public tk2dUIScrollableArea scrollableArea;

	public DailyLeagueFinishedElementController baseElement;

	public tk2dTextMesh textButtonLeaderboards;
	public tk2dTextMesh textInfoOpenGames;

	private bool contentInitialized = false;

	void Start() {
		textButtonLeaderboards.text = SWHelper.GetLocalizedString("contest leaderboards");
	}

	// Update is called once per frame
	void Update () {
	}

	public void ForceLeaderboardReset() {
		contentInitialized = false;
		if(gameObject.activeInHierarchy) {
			InitContent();
		}
	}

	public void ResetContentInitialized() {
		contentInitialized = false;
	}

	/// <summary>
	/// Returns early once built, so repeated calls keep the existing rows until the flag is
	/// cleared.
	/// </summary>
	public void InitContent() {
		if(contentInitialized) {
			return;
		}

		// temp unhide baseElement to calculate content size
		baseElement.gameObject.SetActive(true);

		// ClearContent skips baseElement, so only earlier clones are destroyed.
		ClearContent();
		if(SWUserData.shared.numberOpenDailyLeagueContests > 0){
			textInfoOpenGames.text = SWHelper.GetLocalizedPlaceholderExchangedString("open contests: #value#", new Hashtable {{"#value#", SWUserData.shared.numberOpenDailyLeagueContests}});
		}
		else {
			textInfoOpenGames.text = SWHelper.GetLocalizedString("no more open contests");
		}

		ArrayList contests = SWUserData.shared.listDailyLeagueFinishedContests;
		if(contests != null) {
			// Sorts the shared list in place by ascending tRem, so contests that end soonest come
			// first.
			contests.Sort(new RemainingTimeCompare());

			// Rows start at the template's position. rowHeight is measured once from the first
			// clone's background bounds, times 1.1 for spacing, and reused for every row.
			Vector3 lastPosition = baseElement.transform.localPosition;
			float rowHeight = 0.0f;
			float addSizeFactor = 1.1f;
			float totalYElementSize = 0.0f;

			foreach(Hashtable contestInfos in contests) {
				DailyLeagueFinishedElementController elementController = (DailyLeagueFinishedElementController)Instantiate(baseElement);
				elementController.gameObject.transform.parent = baseElement.gameObject.transform.parent;
				elementController.transform.localScale = baseElement.transform.localScale;
				elementController.transform.localPosition = lastPosition;

				elementController.SetTimer(SWHelper.SafeIntCast(contestInfos["tRem"]));
				elementController.textButtonShow.text = SWHelper.GetLocalizedString("Show");
				elementController.contestId = SWHelper.SafeStringCast(contestInfos["id"]);

				// apply correct colors for challenge types and set textTitle
				int difficulty = contestInfos.ContainsKey("dif") ? SWHelper.SafeIntCast(contestInfos["dif"]) : 0;
				string formattedColor = GetColorForRunModifier(difficulty);
		
				elementController.textTitle.text = formattedColor + SWHelper.GetLocalizedString("titleDailyLeageRun" + difficulty);
				if(rowHeight == 0.0f) {
					Bounds bounds = elementController.background.GetComponent<Renderer>().bounds;
					Vector3 size = bounds.size;
					rowHeight = size.y * addSizeFactor;
				}
				totalYElementSize += rowHeight;

				lastPosition += new Vector3(0, -rowHeight, 0);
			}
			// Example: 4 rows of height 3 with the template at y 1 give 12 - 1 - 3 - 5.35 = 2.65.
			scrollableArea.ContentLength = (totalYElementSize - baseElement.transform.localPosition.y)-rowHeight - 5.35f;
		}
		// The flag is set even when the contest list is null, so an empty list is not rebuilt
		// until it is reset.
		baseElement.gameObject.SetActive(false);
		contentInitialized = true;
	}

	/// <summary>
	/// DestroyImmediate removes old rows before new clones are added in the same call.
	/// </summary>
	private void ClearContent() {
		DailyLeagueFinishedElementController[] dlFinished = this.transform.GetComponentsInChildren<DailyLeagueFinishedElementController>();
		foreach(DailyLeagueFinishedElementController dlfElement in dlFinished) {
			if(dlfElement != baseElement) {
				DestroyImmediate(dlfElement.gameObject);
			}
		}
	}

	/// <summary>
	/// Does nothing while the leaderboard list is null.
	/// </summary>
	private void ButtonOpenDailyLeagueRankings(){
		ArrayList leaderboards = SWGM.shared.userInterface.dailyLeagueLeaderboards;
		if(leaderboards!=null) {
			WindowManager wm = WindowManager.current;
			WindowLeaderboards window = wm.CreateLeaderboardsWindow();
			window.InitWithLeaderboards(leaderboards);
			wm.InsertWindowAsChild(window, WindowPosition.UseWindowLocalPosition);
		}
	}

	// Sort with ascending order of remaining time
	private class RemainingTimeCompare : IComparer {
		public int Compare( System.Object x, System.Object y )  {
			int xTime = SWHelper.SafeIntCast(((Hashtable)x)["tRem"]);
			int yTime = SWHelper.SafeIntCast(((Hashtable)y)["tRem"]);

			// Ascending order: x at 10 and y at 20 returns -1, so x comes first.
			return ( yTime > xTime ) ? -1 : ( yTime == xTime ) ? 0 : 1;
		}
	}

	/// <summary>
	/// Difficulties 1 to 7 map to color codes, and any other value returns an empty string, so the
	/// title gets no prefix.
	/// </summary>
	public static string GetColorForRunModifier(int difficulty) {
		switch (difficulty) {
			case 7: 
				return SWGM.constants.charColorBlack;
			case 6: 
				return SWGM.constants.charColorGoldOrange;
			case 5: 
				return SWGM.constants.charColorLightPink;
			case 4: 
				return SWGM.constants.charColorLightBlue;
			case 3: 
				return SWGM.constants.charColorLightGreen;
			case 2: 
				return SWGM.constants.charColorLightYellow;
			case 1: 
				return SWGM.constants.charColorOrange;
			default:
				return string.Empty;
		}
	}
}
