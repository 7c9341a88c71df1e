/*
 * One finished-contest row. It counts down its contest's remaining time, and its show button
 * requests that contest's data and opens a detail window with it. When the countdown ends, the row
 * removes its contest from the user's finished list and has the list controller rebuild.
 */
using UnityEngine;
using System.Collections;

public class DailyLeagueFinishedElementController : MonoBehaviour {

	public tk2dTextMesh textTitle;
	public tk2dTextMesh textTimer;
	public tk2dSlicedSprite background;
	public tk2dTextMesh textButtonShow;
	public string contestId;

	private SWTimer timer;
	
	private void ButtonShow() {
		SWDebug.Log("ContestId:" + contestId);
		GameSparks_getContestData();
	}

	/// <summary>
	/// The progress indicator is shown before the request and hidden only after HandleErrorWindow
	/// returns true. A detail window opens only when the script data contains a "contest" entry.
	/// </summary>
	private void GameSparks_getContestData()
	{
		GameSparksController gsc = GameSparksController.current;
		
		WindowManager windowManager = WindowManager.current;
		windowManager.ShowProgressIndicator();

		gsc.StartEventTimer("EVT_GETDLFINISHEDCONTEST");
		gsc.SendAsyncEventRequest("EVT_GETDLFINISHEDCONTEST", 
			new Hashtable {{"id", SWHelper.SafeLongCast(contestId)}},
			(obj) => {
				gsc.StopTimer();

				Hashtable retValue = GameSparksController.DictionaryToHashtable(obj);
				// Handle android workaround
				gsc.HandleCommonResponse(retValue);
				
				if (!windowManager.HandleErrorWindow (retValue)) {
					return;
				}

				windowManager.HideProgressIndicator();

				Hashtable htScriptData = (Hashtable)retValue["scriptData"];
				if(htScriptData!=null && htScriptData.ContainsKey("contest")) {
					Hashtable contest = (Hashtable)htScriptData["contest"];
					
					
					WindowDailyLeagueFinishedContest window = windowManager.CreateDailyLeagueFinishedContestWindow();
					window.InitWithData(contest);
					windowManager.InsertWindowAsChild(window);


				}
			}
		);
	}

	/// <summary>
	/// Reuses one SWTimer per row. On finishing, the timer calls timerFinished by name on this game
	/// object.
	/// </summary>
	public void SetTimer(int timeRemaining) {
		if(timer==null) {
			timer = new SWTimer();
		}

		timer.GOTimerDisplay = textTimer.gameObject;
		timer.textCounter = textTimer;
		timer.SetTimer(timeRemaining, SWTimerRepresentation.ddDhhHmmM_short);
		timer.SetCallbackReceiverTimerFinished(gameObject, "timerFinished");
	}

	/// <summary>
	/// ForceLeaderboardReset rebuilds the list, which destroys this row along with the others when
	/// the list is active.
	/// </summary>
	private void timerFinished() {
		SWUserData.shared.RemoveContestWithIdFromDailyLeagueFinishedContestList(SWHelper.SafeLongCast(contestId));
		SWGM.shared.ssc.UpdateFinishedContestNotification();
		SWGM.shared.ssc.dailyLeagueFinishedContestController.ForceLeaderboardReset();
	}
}
