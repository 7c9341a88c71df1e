using System.IO;
using Example;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The server's and the services' part: a message the server pushes, the device's push
// registration through GCM, and the shop's newsletter through MailChimp.
public class ServiceTests : GameTest
{
	// The run's score answer pushes a new-highscore message on the player's social board (curSLB
	// SLB_WEEKLY): after the results the boast window offers to boast to the friend passed, and the
	// boast goes to the server.
	[Fact]
	public void AHighScoreMessagePushedWithTheRunsScoreOpensTheBoastWindowAndTheBoastIsSent()
	{
		string calc = File.ReadAllText(Path.Combine(defaultAnswers, "EVT_CALCSCORE.json"));
		AnswersWith("EVT_CALCSCORE.json", calc.Replace("\"userExpData\"", """
			"@push":[{"@class":".NewHighScoreMessage","leaderboardData":{"uniqueId":"SLB_WEEKLY","score":16000},
				"rankDetails":{"friendsPassed":[{"userId":"u-2002","userName":"Mina"}]}}],
			"userExpData"
			"""));
		StartAtTheStartView();
		ExampleHost.Tap("ButtonStartNormalGame");
		Assert.True(StandIn.RunUntil(() => ExampleHost.TopWindow is WindowBoastScore, 30f), ExampleHost.Screen());
		StandIn.Run(1f);
		Assert.Equal("You passed Mina! Wanna boast about your score?", ((WindowBoastScore)ExampleHost.TopWindow).textDescription.text);

		ExampleHost.Tap("ButtonBoastPressed");
		StandIn.Run(1f);
		Assert.Single(GSStandIn.SentRequests, r => r.Contains("\"EVT_SENDBOASTMSGS\"") && r.Contains("\"userIds\":[\"u-2002\"]"));
		Assert.IsType<WindowResults>(ExampleHost.TopWindow);
	}

	// Five seconds after connecting, the game registers the device with GCM; GCM answers with a
	// registration id, which the game sends to the server and keeps on its good answer. A
	// Playphone build on the Google Play store registers with GCM as well.
	[Theory]
	[InlineData(AndroidVersion.GooglePlay)]
	[InlineData(AndroidVersion.Playphone)]
	public void TheDeviceRegistersForPushAndTheServerGetsTheRegistrationId(AndroidVersion androidVersion)
	{
		StartGame();
		SWProjectSettings.androidVersion = androidVersion;
		try {
			Assert.True(ExampleHost.RunUntilStartView(120f), ExampleHost.Screen());
			Assert.True(StandIn.RunUntil(() => SWGM.shared.pushToken != null, 10f), "no push token kept");
		} finally {
			SWProjectSettings.androidVersion = AndroidVersion.GooglePlay;
		}
		string request = Assert.Single(GSStandIn.SentRequests, r => r.Contains("PushRegistrationRequest"));
		Assert.Contains("\"deviceOS\":\"ANDROID\"", request);
		Assert.Contains("\"pushId\":\"" + SWGM.shared.pushToken + "\"", request);
		Assert.True(GCM.IsRegisteredOnServer());
	}

	// The gold tab's free newsletter offer (its first entry): a new address subscribes, the server
	// rewards it and the offer goes; the same address again is already registered with MailChimp.
	[Fact]
	public void ANewAddressSubscribesToTheNewsletterAndTheSameAddressAgainIsAlreadyRegistered()
	{
		StartAtTheStartView();
		ExampleHost.Tap("ButtonOpenCoinShop");
		StandIn.Run(1f);
		ExampleHost.Tap("ButtonPurchasePressed");
		StandIn.Run(1f);
		ExampleHost.Type("vlad@example.com");
		ExampleHost.Tap("ButtonConfirmPressed");
		StandIn.Run(2f);

		Assert.Equal(1, Sent("\"eventKey\":\"EVT_SUBNEWSLETTER\""));
		Assert.IsType<WindowShop>(ExampleHost.TopWindow);
		Assert.DoesNotContain("Subscribe to newsletter", ExampleHost.Screen());
		Assert.Equal(13000, SWUserData.shared.Coins);

		// The newsletter window again (the offer's method), with the same address.
		ExampleHost.Tap("SubscribeToNewsletter");
		StandIn.Run(1f);
		ExampleHost.Type("vlad@example.com");
		ExampleHost.Tap("ButtonConfirmPressed");
		StandIn.Run(2f);

		Assert.Equal("email subscription already registered", Assert.IsType<WindowAlert>(ExampleHost.TopWindow).textDescription.text);
		Assert.Equal(1, Sent("\"eventKey\":\"EVT_SUBNEWSLETTER\""));
	}
}
