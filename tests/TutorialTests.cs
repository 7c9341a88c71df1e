using System;
using System.IO;
using Example;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// A new player's tutorial: the interface answer brings the tutorial's steps and the player's
// progress; the start scene shows a step at its checkpoints, and the player's taps move it on.
public class TutorialTests : GameTest
{
	// The first step shows at the start view (the rankings view): a window and the finger on
	// READY. READY finishes it (sent to the server) and leads to the store view's step (RUN).
	const string Steps = """
		{"tutReady":{
			"requires":{"tutorialStep":"1","location":"startUpRankings","unfinishedId":"tutReady"},
			"window":{"description":"Welcome! Tap READY to get ready for your first run.","indicator":{"cur":"1","max":"2"}},
			"pointer":{"attachedPosition":"ReadyButton","callback":{"sender":"StartScene:ReadyButton","setTutorialStep":"2",
				"action":"finishTutorialId","actionData":{"id":"tutReady"}}}},
		"tutRun":{
			"requires":{"tutorialStep":"2","location":"goingToStoreView"},
			"window":{"description":"Now tap RUN to start your first run.","indicator":{"cur":"2","max":"2"}},
			"pointer":{"attachedPosition":"StartButton","callback":{"sender":"StartScene:StartGame","setTutorialStep":"3"}}}}
		""";

	void StartWithTutorial(string progress, string steps = Steps)
	{
		AnswersWith("EVT_GETINTERFACE.json", """
			{"@class":".LogEventResponse","scriptData":{
				"interfaceData":{"dailyLeagueLeaderboards":[{"shortCode":"LB_WORLD","title":"World","entryCount":50,"social":false}]},
				"tutorialData":{"data":STEPS,"progress":PROGRESS}}}
			""".Replace("STEPS", steps).Replace("PROGRESS", progress));
		StartAtTheStartView();
	}

	[Fact]
	public void ANewPlayersFirstStepShowsAtTheStartViewAndTheTapsItAsksForMoveItOn()
	{
		StartWithTutorial("""{"tutorialStep":"1","finishedIds":[]}""");
		Assert.True(TutorialManager.isVisible);
		Assert.Contains("Welcome! Tap READY to get ready for your first run.", ExampleHost.Screen());

		ExampleHost.Tap("ButtonGoToStoreView");
		StandIn.Run(1f);

		string screen = ExampleHost.Screen();
		Assert.Contains("Now tap RUN to start your first run.", screen);
		Assert.DoesNotContain("Welcome!", screen);
		Assert.Contains(GSStandIn.SentRequests, r => r.Contains("EVT_TUTMANAGERCALLBACK") && r.Contains("tutReady"));

		// RUN finishes the last step: the tutorial hides and the run starts.
		ExampleHost.Tap("ButtonStartNormalGame");
		Assert.False(TutorialManager.isVisible);
		Assert.DoesNotContain("Now tap RUN", ExampleHost.Screen());
	}

	// Steps whose actions wait a second: READY's delayed hide leaves RUN's step, which READY
	// shows at once, and another button leaves RUN's step shown.
	[Fact]
	public void StepsWithADelayedActionStayShownUntilTheirOwnButton()
	{
		StartWithTutorial("""{"tutorialStep":"1","finishedIds":[]}""",
			Steps.Replace("\"setTutorialStep\":", "\"actionDelay\":1,\"setTutorialStep\":"));
		ExampleHost.Tap("ButtonGoToStoreView");
		StandIn.Run(2f);
		Assert.Contains("Now tap RUN to start your first run.", ExampleHost.Screen());

		ExampleHost.Tap("ButtonPressed_LevelUp");
		StandIn.Run(2f);
		Assert.True(TutorialManager.isVisible);
	}

	// READY's step, whose action shows the next step (followUp), is tracked as finished; RUN's
	// step only when RUN is tapped.
	[Fact]
	public void AStepWhoseActionShowsTheNextIsTrackedAsFinished()
	{
		StartWithTutorial("""{"tutorialStep":"1","finishedIds":[]}""", Steps
			.Replace("\"action\":\"finishTutorialId\",\"actionData\":{\"id\":\"tutReady\"}", "\"action\":\"processNextTutorialStep\"")
			.Replace("goingToStoreView", "followUp"));
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try {
			ExampleHost.Tap("ButtonGoToStoreView");
			StandIn.Run(1f);
			Assert.Contains("Now tap RUN to start your first run.", ExampleHost.Screen());
			Assert.Contains("FinishedTutorialId:tutReady", log.ToString());
			Assert.DoesNotContain("FinishedTutorialId:tutRun", log.ToString());

			ExampleHost.Tap("ButtonStartNormalGame");
			Assert.Contains("FinishedTutorialId:tutRun", log.ToString());
		} finally {
			Console.SetOut(console);
		}
	}

	[Fact]
	public void AFinishedStepDoesNotShowAgain()
	{
		StartWithTutorial("""{"tutorialStep":"1","finishedIds":["tutReady"]}""");
		Assert.NotNull(TutorialManager.instance);
		Assert.False(TutorialManager.isVisible);
		Assert.DoesNotContain("Welcome!", ExampleHost.Screen());
	}

	// A new player's tutorial run: the start answer gives the level "Tutorial". Its patterns'
	// triggers each pause the run with a window that a touch closes, doing the window's action;
	// the last sends EVT_TUTPLAYED, then EVT_STARTGAME (the server's answer is the main level's once
	// the tutorial is played) and leaves for the start scene, whose run is the main level.
	[Fact]
	public void ATutorialRunsWindowsPauseItATouchJumpsAndTheLastLeadsToTheMainLevel()
	{
		string level01 = File.ReadAllText(Path.Combine(defaultAnswers, "EVT_STARTGAME.json"));
		string answers = AnswersWith("EVT_STARTGAME.json", """{"@class":".LogEventResponse","scriptData":{"lvldat":"Tutorial","lvldatShortcode":"LVLTUT"}}""");
		StartAtTheStartView();
		ExampleHost.Tap("ButtonStartNormalGame");

		Assert.Equal("Jump", NextTutorialWindow().textHeadline.text);
		Assert.True(SWGM.shared.lg.isTutorial);
		Vector3 at = SWGM.shared.pc.transform.position;
		StandIn.Run(1f);
		Assert.Equal(at, SWGM.shared.pc.transform.position);
		ExampleHost.RunCommand("touch");
		StandIn.Run(0.5f);
		Assert.True(SWGM.shared.pc.transform.position.y > at.y);

		Assert.Equal("Double jump", NextTutorialWindow().textHeadline.text);
		ExampleHost.RunCommand("touch");
		Assert.Equal("Well done!", NextTutorialWindow().textHeadline.text);
		int sent = GSStandIn.SentRequests.Count;
		ExampleHost.RunCommand("touch");
		Assert.Contains("\"eventKey\":\"EVT_TUTPLAYED\"", GSStandIn.SentRequests[sent]);
		// Once the tutorial is played, the server's start answer is the main level's.
		File.WriteAllText(Path.Combine(answers, "EVT_STARTGAME.json"), level01);
		Assert.True(ExampleHost.RunUntilStartView(60f), ExampleHost.Screen());
		Assert.Contains("\"eventKey\":\"EVT_STARTGAME\"", GSStandIn.SentRequests[sent + 1]);

		ExampleHost.Tap("ButtonStartNormalGame");
		Assert.True(StandIn.RunUntil(() => RunScenes.GameSceneFsm != null && RunScenes.GameSceneFsm.ActiveStateName == RunScenes.Running, 30f));
		Assert.Equal(RunPrefabs.Level, SWGM.shared.lg.currentLevel);
		Assert.False(SWGM.shared.lg.isTutorial);
	}

	static WindowTutorial NextTutorialWindow()
	{
		WindowTutorial window = null;
		StandIn.RunUntil(() => (window = ExampleHost.TopWindow as WindowTutorial) != null, 30f);
		Assert.True(window != null, ExampleHost.Screen());
		return window;
	}
}
