/*
 * Both tests start the game through the example host, tap its buttons by callback name, and give
 * the game time with StandIn.Run before checking windows, labels, sent requests and SWUserData.
 * The first runs against the project's answers unchanged. The second first copies them with
 * AnswersWith, so the calendar shows at the start and the inbox holds one claimable message.
 */
using System.IO;
using System.Linq;
using Example;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The missions hub: the missions window with the answer's missions and a finished one claimed, and
// the daily rewards calendar, whose day's reward is claimed from the inbox.
public class MissionsTests : GameTest
{
	[Fact]
	public void TheMissionsWindowListsTheFinishedMissionFirstAndItsClaimCreditsTheSkulls()
	{
		StartAtTheStartView();
		ExampleHost.Tap("ButtonOpenMissionOverviewWindow");
		StandIn.Run(1f);
		ExampleHost.Tap("ButtonCallback_OpenMissions");
		StandIn.Run(2f);
		// Assert.IsType also casts, so the window's daily mission row can be left out of the rows
		// below.
		WindowActiveMissions window = Assert.IsType<WindowActiveMissions>(ExampleHost.TopWindow);

		// EVT_GETACTIVEMISSIONS: the finished Marathon (claimable) above Pet Collector (2 of 5 pets).
		ActiveMissionElementController[] rows = Object.FindObjectsOfType<ActiveMissionElementController>()
			.Where(r => r.gameObject.activeInHierarchy && r != window.dailyMissionController)
			.OrderByDescending(r => r.transform.localPosition.y).ToArray();
		// The rows are sorted by local y, highest first, so index 0 is the topmost regular
		// mission.
		Assert.Equal(new[] {"Marathon", "Pet Collector"}, rows.Select(r => r.textTitle.text));
		Assert.True(rows[0].buttonClaim.gameObject.activeInHierarchy);
		Assert.False(rows[1].buttonClaim.gameObject.activeInHierarchy);
		Assert.Equal("2 / 5", rows[1].textProgress.text);

		// SimulateClick raises the claim button's events as a real tap would; the run after it
		// lets the claim's request and answer go through.
		rows[0].buttonClaim.SimulateClick();
		StandIn.Run(2f);

		// EVT_CLAIMMISSIONREWARD: the account has 45 skulls (40 and the mission's 5).
		Assert.Contains(GSStandIn.SentRequests, r => r.Contains("EVT_CLAIMMISSIONREWARD") && r.Contains("\"missionId\":\"M_RUNS10\""));
		Assert.Equal(45, SWUserData.shared.Skulls);
		Assert.EndsWith("45", SWGM.shared.ssc.hudTextSkulls.text);
	}

	[Fact]
	public void ACalendarDayOpensTheCalendarAtTheStartAndItsInboxRewardIsCredited()
	{
		// Checking the text first keeps the Replace below from silently changing nothing.
		string daily = File.ReadAllText(Path.Combine(defaultAnswers, "EVT_CHECKDAILY.json"));
		Assert.Contains("\"clCalDay\":2", daily);
		string folder = AnswersWith("EVT_CHECKDAILY.json", daily.Replace("\"clCalDay\":2", "\"clCalDay\":2,\"showCal\":true"));
		File.WriteAllText(Path.Combine(folder, "ListMessageRequest.json"), """
			{"@class":".ListMessageResponse","messageList":[
				{"@class":".ScriptMessage","messageId":"m-2","data":{"id":"dailyCalendarReward","text":"inbox_calendar_reward"}}]}
			""");
		File.WriteAllText(Path.Combine(folder, "EVT_CLAIMMSG.json"), """
			{"@class":".LogEventResponse","scriptData":{"rewardList":{"currency3":1},"accountUpdate":{"currency3":6}}}
			""");
		StartAtTheStartView();

		// The answer's days: 500 coins, then the day's heart (claimed), a shield, 5 skulls; day 6 hidden.
		Assert.IsType<WindowCalendar>(ExampleHost.TopWindow);
		// Days are ordered by their parsed number, so days[1] is day 2, the answer's clCalDay.
		CalendarElementController[] days = Object.FindObjectsOfType<CalendarElementController>()
			.Where(d => d.gameObject.activeInHierarchy).OrderBy(d => int.Parse(d.textDay.text)).ToArray();
		Assert.Equal(28, days.Length);
		Assert.Equal(new[] {"x 500", "x 1", "x 1", "x 5"}, days.Take(4).Select(d => d.textCount.text));
		Assert.True(days[1].goSelectedBackground.activeSelf && days[1].spriteChecker.gameObject.activeSelf);
		Assert.False(days[2].spriteChecker.gameObject.activeSelf);
		Assert.True(days[5].textHidden.gameObject.activeSelf);

		// The calendar is closed first so the inbox button underneath can be tapped.
		ExampleHost.Tap("ButtonClosePressed");
		StandIn.Run(1f);
		ExampleHost.Tap("RightTopButtons_OpenInboxWindow");
		StandIn.Run(2f);
		MessageElementController row = Object.FindObjectsOfType<MessageElementController>().Single(m => m.gameObject.activeInHierarchy);
		Assert.Equal("Claim", row.textButtonClaim.text);
		row.buttonClaim.SimulateClick();
		StandIn.Run(2f);

		Assert.Contains(GSStandIn.SentRequests, r => r.Contains("EVT_CLAIMMSG") && r.Contains("\"messageDetails\":\"dailyCalendarReward\""));
		Assert.IsType<WindowReward>(ExampleHost.TopWindow);
		// Six hearts is the currency3 value in the EVT_CLAIMMSG answer written above.
		Assert.Equal(6, SWUserData.shared.Hearts);
	}
}
