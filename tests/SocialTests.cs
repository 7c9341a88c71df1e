using System.Linq;
using Example;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The start view's friends board (the social leaderboard answer merged with the game friends), the
// hearts sent from its rows, and the leaderboards window.
public class SocialTests : GameTest
{
	// The board's rows as shown, top first.
	static LeaderboardElementController[] BoardRows()
	{
		// Only active rows next to the board's template element count, so rows under other parents
		// and inactive ones are left out.
		return Object.FindObjectsOfType<LeaderboardElementController>()
			.Where(r => r.gameObject.activeInHierarchy && r.transform.parent == SWGM.shared.ssc.leaderboard.baseElement.transform.parent)
			.OrderByDescending(r => r.transform.localPosition.y).ToArray();
	}

	[Fact]
	public void TheFriendsBoardShowsTheAnswersRowsInRankOrderAndTheFriendMissingFromIt()
	{
		// Jonathan, a game friend (ListGameFriendsRequest), has no row on this board.
		AnswersWith("LeaderboardDataRequest.json", """
			{"@class":".LeaderboardDataResponse","leaderboardShortCode":"SLB_WEEKLY","data":[
				{"userId":"u-2002","userName":"Mina","score":15300,"rank":1},
				{"userId":"u-1001","userName":"Vlad","score":12040,"rank":2}],"scriptData":{}}
			""");
		StartAtTheStartView();

		LeaderboardElementController[] rows = BoardRows();
		// Mina and Vlad keep the answer's ranks, and Jonathan, who has no row in the answer, is
		// added third with score 0.
		Assert.Equal(new[] {"1. Mina 15,300", "2. Vlad 12,040", "3. Jonathan 0"},
			rows.Select(r => r.textRank.text + " " + r.textName.text + " " + r.textScore.text));
	}

	[Fact]
	public void MyPositionOnABoardWithoutTheUsersEntryShowsTheNoEntryText()
	{
		// The file name's LB_WORLD suffix picks the answer for that board only, and its NO_ENTRY
		// error stands for a board without the user's entry.
		AnswersWith("AroundMeLeaderboardRequest.LB_WORLD.json",
			"{\"@class\":\".AroundMeLeaderboardResponse\",\"error\":{\"leaderboardShortCode\":\"NO_ENTRY\"}}");
		StartAtTheStartView();
		ExampleHost.Tap("OpenLeaderboardsWindow");
		StandIn.Run(2f);
		WindowLeaderboards window = Assert.IsType<WindowLeaderboards>(ExampleHost.TopWindow);

		ExampleHost.Tap("ButtonToggleMyPosition");
		StandIn.Run(2f);

		// The toggle sends exactly one around-me request, so no retry follows the error.
		Assert.Equal(1, Sent("AroundMeLeaderboardRequest"));
		Assert.Same(window, ExampleHost.TopWindow);
		Assert.Equal("no entry in this leaderboard", window.textStatus.text);
		Assert.DoesNotContain(Object.FindObjectsOfType<LeaderboardEntryController>(), e => e.gameObject.activeInHierarchy);
	}

	[Fact]
	public void AHeartSentToAFriendStartsTheRowsCooldownFromTheAnswer()
	{
		StartAtTheStartView();
		LeaderboardElementController mina = BoardRows().Single(r => r.userId == "u-2002");
		Assert.False(mina.goTimerHearts.activeSelf);

		mina.ButtonSendHeart.SimulateClick();
		StandIn.Run(1f);

		// SendFriendMessageRequest: tRemHearts 24 h.
		Assert.Contains(GSStandIn.SentRequests, r => r.Contains("SendFriendMessageRequest") && r.Contains("\"friendIds\":\"u-2002\"") && r.Contains("giftHeart"));
		Assert.True(mina.goTimerHearts.activeSelf);
		// The answer's 24 h, less the second just run, shows as 23:59 h.
		Assert.Equal("23:59 h", mina.textTimerHearts.text);
		Assert.False(mina.ButtonSendHeart.enabled);
	}

	[Fact]
	public void ALuckyBagSentToAFriendGoesOutAsAGiftRequestAndStartsTheRowsCooldownFromTheAnswer()
	{
		StartAtTheStartView();
		LeaderboardElementController mina = BoardRows().Single(r => r.userId == "u-2002");

		// The lucky-bag button is found by the message it sends on click.
		mina.GetComponentsInChildren<tk2dUIItem>().Single(i => i.SendMessageOnClickMethodName == "ButtonCallbackSendLuckybag").SimulateClick();
		StandIn.Run(1f);

		// EVT_GIFTREQUEST: tRem 24 h.
		Assert.Contains(GSStandIn.SentRequests, r => r.Contains("\"eventKey\":\"EVT_GIFTREQUEST\"") && r.Contains("\"gameFriends\":[\"u-2002\"]"));
		// The lucky bag uses the heart's timer text and also disables the heart button.
		Assert.Equal("23:59 h", mina.textTimerHearts.text);
		Assert.False(mina.ButtonSendHeart.enabled);
	}

	[Fact]
	public void ARefusedHeartShowsTheAlertAndStartsNoCooldown()
	{
		// The refusal carries the time left, which only a sent heart starts.
		AnswersWith("SendFriendMessageRequest.json",
			"{\"@class\":\".SendFriendMessageResponse\",\"error\":{\"timer\":\"notfinished\"},\"scriptData\":{\"tRemHearts\":3600000}}");
		StartAtTheStartView();
		LeaderboardElementController mina = BoardRows().Single(r => r.userId == "u-2002");

		mina.ButtonSendHeart.SimulateClick();
		StandIn.Run(1f);

		// IsAssignableFrom lets the alert be WindowConfirm or a type derived from it.
		WindowConfirm alert = Assert.IsAssignableFrom<WindowConfirm>(ExampleHost.TopWindow);
		Assert.Equal("This is currently not possible.", alert.textDescription.text);
		Assert.False(mina.goTimerHearts.activeSelf);
		Assert.True(mina.ButtonSendHeart.enabled);
	}
}
