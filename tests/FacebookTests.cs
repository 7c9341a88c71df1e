using System.IO;
using Example;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// Facebook, through its signed-in stand-in: the login that links the account, and, for a linked
// player, the friends' invitations and the share of a run's score.
public class FacebookTests : GameTest
{
	// A player whose account is linked to Facebook (its external id FB).
	void StartLinked()
	{
		string account = File.ReadAllText(Path.Combine(defaultAnswers, "AccountDetailsRequest.json"));
		Assert.Contains("\"externalIds\":{}", account);
		AnswersWith("AccountDetailsRequest.json", account.Replace("\"externalIds\":{}", "\"externalIds\":{\"FB\":\"100000000000042\"}"));
		StartAtTheStartView();
	}

	[Fact]
	public void APlayerNotLinkedLogsInFromTheLoginWindowAndTheGameRestartsLinked()
	{
		StartAtTheStartView();
		ExampleHost.Tap("ButtonCallback_PostOnFacebook");
		StandIn.Run(1f);
		WindowFacebookLogin window = Assert.IsType<WindowFacebookLogin>(ExampleHost.TopWindow);

		window.badgeController.buttonFacebookLogin.SimulateClick();
		Assert.True(StandIn.RunUntil(() => Sent("FacebookConnectRequest") == 1, 5f));
		Assert.NotEmpty(FB.AccessToken);
		Assert.Equal(1, Sent("\"accessToken\":\"" + FB.AccessToken + "\""));
		Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == Scenes.StartUpScene, 5f));
		Assert.True(ExampleHost.RunUntilStartView(60f), ExampleHost.Screen());
		Assert.Equal(2, Sent("EVT_CHECKVERSIONS"));
		Assert.True(FB.IsLoggedIn);
	}

	[Fact]
	public void ALinkedPlayerInvitesTheListedFriends()
	{
		StartLinked();
		ExampleHost.Tap("OpenFriendInvitesWindow");
		StandIn.Run(2f);
		WindowInviteFacebookFriends window = Assert.IsType<WindowInviteFacebookFriends>(ExampleHost.TopWindow);
		Assert.Equal("Invite 3 friends", window.textInvite.text);
		string screen = ExampleHost.Screen();
		Assert.Contains("baseEntry(Clone)/textName: Lucy", screen);
		Assert.Contains("baseEntry(Clone)/textName: Renfield", screen);

		ExampleHost.Tap("ButtonCallbackInvite");
		StandIn.Run(2f);
		Assert.Contains("\"friends\":[\"inv-arthur\",\"inv-lucy\",\"inv-renfield\"]",
			Assert.Single(GSStandIn.SentRequests, r => r.Contains("EVT_INVITEFBFRIENDS")));
	}

	[Fact]
	public void ALinkedPlayerSharesTheRunsScoreFromTheResults()
	{
		StartLinked();
		RunTests.RunToResults();
		// The first tap only logs in (ShareMessage drops a share while Facebook is logged out).
		ExampleHost.Tap("ButtonSharePressed");
		StandIn.Run(1f);
		Assert.Equal(0, Sent("EVT_FBSHAREDCB"));
		ExampleHost.Tap("ButtonSharePressed");
		StandIn.Run(1f);
		Assert.Contains("\"data\":{\"type\":\"shareScore\"}", Assert.Single(GSStandIn.SentRequests, r => r.Contains("EVT_FBSHAREDCB")));
	}
}
