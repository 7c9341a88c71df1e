using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The start: the example host loads StartUpScene and the game runs against the answers of the
// GameSparks server stand-in, up to the start view or to the window that stops it.
public class StartUpTests : GameTest
{
	// The text of the first visible text object whose path ends with pathEnd.
	static string TextOf(string screen, string pathEnd)
	{
		string line = screen.Split('\n').FirstOrDefault(l => l.Contains(pathEnd + ": "));
		Assert.True(line != null, "no text " + pathEnd + " on screen:\n" + screen);
		return line.Substring(line.IndexOf(pathEnd + ": ") + pathEnd.Length + 2);
	}

	[Fact]
	public void StartUpReachesTheStartViewWithTheUsersCurrenciesAndCharacter()
	{
		StartGame();

		Assert.True(ExampleHost.RunUntilStartView(60f), ExampleHost.Screen());

		string screen = ExampleHost.Screen();
		Assert.Null(ExampleHost.TopWindow);
		// AccountDetailsRequest: currency1 12500 coins, currency2 40 skulls, currency3 5 hearts.
		Assert.EndsWith("12,500", TextOf(screen, "topHUD/hudTextCoins"));
		Assert.EndsWith("40", TextOf(screen, "topHUD/hudTextSkulls"));
		Assert.Equal("5", TextOf(screen, "topHUD/hudTextHearts"));
		// The start view shows no character name: it shows the character (curChar CHAR01, whose
		// store entry names the model CharNosferatu) riding the mount (MOUNT01: MountBat).
		CharacterViewController view = UnityEngine.Object.FindObjectOfType<CharacterViewController>();
		string[] shown = view.GetComponentsInChildren<Transform>().Select(t => t.name).ToArray();
		Assert.Contains("CharNosferatu(Clone)", shown);
		Assert.Contains("MountBat(Clone)", shown);
	}

	[Fact]
	public void DeviceSignInErrorShowsTheErrorWindowWhoseButtonRetries()
	{
		string folder = AnswersWith("DeviceAuthenticationRequest.json",
			"{\"@class\":\".AuthenticationResponse\",\"error\":{\"DETAILS\":\"UNRECOGNISED\"}}");
		StartGame();

		Assert.False(ExampleHost.RunUntilStartView(60f));

		WindowConfirm alert = Assert.IsType<WindowConfirm>(ExampleHost.TopWindow);
		Assert.Equal("Sorry!", alert.textHeadline.text);
		Assert.Equal(1, Sent("DeviceAuthenticationRequest"));
		Assert.Equal(0, Sent("LogEventRequest"));

		// The server answers again; the window's button sends the sign-in again and the start goes on.
		File.Copy(Path.Combine(defaultAnswers, "DeviceAuthenticationRequest.json"), Path.Combine(folder, "DeviceAuthenticationRequest.json"), true);
		ExampleHost.Tap("ButtonConfirmPressed");
		Assert.True(ExampleHost.RunUntilStartView(60f), ExampleHost.Screen());
		Assert.Equal(2, Sent("DeviceAuthenticationRequest"));
	}

	[Fact]
	public void NotConnectedShowsNoConnectionWhileThePingAnswersAndNoInternetWhenItDoesNot()
	{
		AnswersWith("AccountDetailsRequest.json", "{\"@class\":\".AccountDetailsResponse\",\"errors\":\"NOT_CONNECTED\"}");
		StartGame();

		Assert.False(ExampleHost.RunUntilStartView(60f));
		Assert.Equal("No Connection!", Assert.IsType<WindowConfirm>(ExampleHost.TopWindow).textHeadline.text);

		// The ping finds no host now: the retry's answer waits out the 5 s check and shows the no-internet alert.
		Environment.SetEnvironmentVariable("UNITY_PING_HOST", "nohost.invalid");
		ExampleHost.Tap("ButtonConfirmPressed");
		Assert.False(ExampleHost.RunUntilStartView(60f));
		Assert.Equal("No Internet!", Assert.IsType<WindowConfirm>(ExampleHost.TopWindow).textHeadline.text);
		Assert.Equal(2, Sent("AccountDetailsRequest"));
	}

	[Fact]
	public void NotAuthorizedOpensTheLoginWindowWhereRegisteringReachesTheStartView()
	{
		string folder = AnswersWith("AccountDetailsRequest.json",
			"{\"@class\":\".AccountDetailsResponse\",\"error\":{\"authentication\":\"NOTAUTHORIZED\"}}");
		StartGame();

		Assert.False(ExampleHost.RunUntilStartView(60f));
		Assert.IsType<WindowLogin>(ExampleHost.TopWindow);

		// Name, password and its repeat: a password under 4 characters is refused, nothing is sent.
		ExampleHost.Type("mina");
		ExampleHost.Type("abc", 2);
		ExampleHost.Type("abc", 3);
		ExampleHost.Tap("ButtonContinue");
		Assert.Equal("Password too short", Assert.IsType<WindowAlert>(ExampleHost.TopWindow).textHeadline.text);
		Assert.Equal(0, Sent("\".RegistrationRequest\""));

		// Registered, the player is signed in and the server answers the account again.
		File.Copy(Path.Combine(defaultAnswers, "AccountDetailsRequest.json"), Path.Combine(folder, "AccountDetailsRequest.json"), true);
		ExampleHost.Tap("ButtonConfirmPressed");
		ExampleHost.Type("secret", 2);
		ExampleHost.Type("secret", 3);
		ExampleHost.Tap("ButtonContinue");
		Assert.True(ExampleHost.RunUntilStartView(60f), ExampleHost.Screen());
		Assert.Contains(GSStandIn.SentRequests, r => r.Contains("\".RegistrationRequest\"") && r.Contains("\"userName\":\"mina\"") && r.Contains("\"password\":\"secret\""));
	}

	[Fact]
	public void AFinishedFriendsBoardShowsLastWeeksResultsOverTheStartView()
	{
		string account = File.ReadAllText(Path.Combine(defaultAnswers, "AccountDetailsRequest.json"));
		AnswersWith("AccountDetailsRequest.json", account.Replace("\"scriptData\":{", "\"scriptData\":{\"finishedSLB\":\"SLB_WEEKLY\","));
		StartGame();

		Assert.True(ExampleHost.RunUntilStartView(60f), ExampleHost.Screen());

		// The board's three rows (LeaderboardDataRequest), then the start view under it.
		WindowSocialResults results = Assert.IsType<WindowSocialResults>(ExampleHost.TopWindow);
		string[] names = results.GetComponentsInChildren<LeaderboardElementController>().Select(e => e.textName.text).ToArray();
		Assert.Equal(new[] {"Mina", "Vlad", "Jonathan"}, names);
		ExampleHost.Tap("ButtonOkPressed");
		StandIn.Run(1f);
		Assert.Null(ExampleHost.TopWindow);
	}

	[Fact]
	public void AnExpiredAuthenticationShowsTheErrorWindowWhoseButtonRetriesTheAccountDetails()
	{
		// An authentication error other than NOTAUTHORIZED gets the undefined-error alert, not the login window.
		string folder = AnswersWith("AccountDetailsRequest.json",
			"{\"@class\":\".AccountDetailsResponse\",\"error\":{\"authentication\":\"EXPIRED\"}}");
		StartGame();

		Assert.False(ExampleHost.RunUntilStartView(60f));

		WindowConfirm alert = Assert.IsType<WindowConfirm>(ExampleHost.TopWindow);
		Assert.Equal("Sorry!", alert.textHeadline.text);
		Assert.Equal(1, Sent("AccountDetailsRequest"));

		// The server answers again; the window's button asks for the account again and the start goes on.
		File.Copy(Path.Combine(defaultAnswers, "AccountDetailsRequest.json"), Path.Combine(folder, "AccountDetailsRequest.json"), true);
		ExampleHost.Tap("ButtonConfirmPressed");
		Assert.True(ExampleHost.RunUntilStartView(60f), ExampleHost.Screen());
		Assert.Equal(2, Sent("AccountDetailsRequest"));
	}

	// The friends board's answer without scriptData: a player with no social board (NOTSOCIAL, no
	// fake board either) and a board with rows but no extras. The start goes on to the start view.
	[Theory]
	[InlineData("{\"@class\":\".LeaderboardDataResponse\",\"error\":{\"currentUser\":\"NOTSOCIAL\"}}")]
	[InlineData("{\"@class\":\".LeaderboardDataResponse\",\"leaderboardShortCode\":\"SLB_WEEKLY\",\"data\":[{\"userId\":\"u-1001\",\"userName\":\"Vlad\",\"score\":12040,\"rank\":1}]}")]
	public void AFriendsBoardAnswerWithoutScriptDataStillReachesTheStartView(string board)
	{
		AnswersWith("LeaderboardDataRequest.json", board);
		StartGame();

		Assert.True(ExampleHost.RunUntilStartView(60f), ExampleHost.Screen());
		Assert.Null(ExampleHost.TopWindow);
	}

	[Fact]
	public void AFinishedFriendsBoardWithoutScriptDataStillShowsLastWeeksResults()
	{
		// Last week's board (SLB_LASTWEEK) answers its rows with no scriptData (no fake board, no reward).
		string account = File.ReadAllText(Path.Combine(defaultAnswers, "AccountDetailsRequest.json"));
		string folder = AnswersWith("AccountDetailsRequest.json", account.Replace("\"scriptData\":{", "\"scriptData\":{\"finishedSLB\":\"SLB_LASTWEEK\","));
		File.WriteAllText(Path.Combine(folder, "LeaderboardDataRequest.SLB_LASTWEEK.json"),
			"{\"@class\":\".LeaderboardDataResponse\",\"leaderboardShortCode\":\"SLB_LASTWEEK\",\"data\":[{\"userId\":\"u-1001\",\"userName\":\"Vlad\",\"score\":9100,\"rank\":1}]}");
		StartGame();

		Assert.True(ExampleHost.RunUntilStartView(60f), ExampleHost.Screen());

		WindowSocialResults results = Assert.IsType<WindowSocialResults>(ExampleHost.TopWindow);
		Assert.Equal(new[] {"Vlad"}, results.GetComponentsInChildren<LeaderboardElementController>().Select(e => e.textName.text).ToArray());
	}

	[Fact]
	public void AMissingPreviewBundleStillReachesTheStartView()
	{
		// The server's asset list (EVT_CHECKVERSIONS' abUpdate) has no previewPets: that bundle is
		// never downloaded, and the start scene loads the others and shows the start view.
		string versions = File.ReadAllText(Path.Combine(defaultAnswers, "EVT_CHECKVERSIONS.json"));
		Assert.Contains("\"previewPets\":\"previewPets\",", versions);
		AnswersWith("EVT_CHECKVERSIONS.json", versions.Replace("\"previewPets\":\"previewPets\",", ""));
		StartGame();

		Assert.True(ExampleHost.RunUntilStartView(60f), ExampleHost.Screen());
	}

	[Fact]
	public void OlderClientThanTheServersShowsTheUpdateClientWindow()
	{
		// The client is 1.3.5 (SWGM.clientVersion); the server asks for 1.4.0.
		string versions = File.ReadAllText(Path.Combine(defaultAnswers, "EVT_CHECKVERSIONS.json"));
		Regex clientVersion = new Regex("\"clientVersion\"\\s*:\\s*\"[^\"]*\"");
		Assert.Matches(clientVersion, versions);
		AnswersWith("EVT_CHECKVERSIONS.json", clientVersion.Replace(versions, "\"clientVersion\":\"1.4.0\""));
		StartGame();

		Assert.False(ExampleHost.RunUntilStartView(60f));

		WindowAlert alert = Assert.IsType<WindowAlert>(ExampleHost.TopWindow);
		Assert.Equal("Update Client", alert.textHeadline.text);
		Assert.Equal("the client needs to be updated", alert.textDescription.text);
		Assert.Equal(Scenes.StartUpScene, Application.loadedLevelName);
		Assert.Equal(0, Sent("AccountDetailsRequest"));
	}
}
