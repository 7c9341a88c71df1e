using System;
using System.IO;
using Example;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// A run: from the start view's Run button through the transition and game scenes to the results
// window (the EVT_CALCSCORE answer), and what the results window leads to.
public class RunTests : GameTest
{
	// Taps Run and plays until the results window has revealed its values and buttons.
	internal static WindowResults RunToResults()
	{
		ExampleHost.Tap("ButtonStartNormalGame");
		WindowResults results = null;
		StandIn.RunUntil(() => (results = UnityEngine.Object.FindObjectOfType<WindowResults>()) != null
			&& results.buttonBack.gameObject.activeInHierarchy, 60f);
		Assert.True(results != null, "no results window");
		Assert.Equal(RunScenes.GameScene, Application.loadedLevelName);
		Assert.Equal(RunScenes.Results, RunScenes.GameSceneFsm.ActiveStateName);
		return results;
	}

	[Fact]
	public void ARunEndsOnAnEnemyShowsTheServersResultsAndOkLeadsBackToTheStartView()
	{
		StartAtTheStartView();
		WindowResults results = RunToResults();

		// The first pattern's coins collected on the way, its first enemy stomped, then its second hit.
		Assert.Equal(1, Sent("igs_coinsCollected:5"));
		Assert.Equal(1, Sent("igs_jumpedOnSmallGarlian:1;"));
		Assert.Equal("CollisionWithGarlian", Parts.Get(SWGM.shared.pc, "deathType").ToString());
		// EVT_CALCSCORE: results and the account update (coins and hearts after the run).
		Assert.Equal("42m", results.valTopDistance.text);
		Assert.Equal("1,250", results.valScore.text);
		Assert.Equal("1,830", results.valFinalScore.text);
		Assert.Equal("17", results.valObtainedGold.text);
		Assert.Equal("4,200", results.valBotBestScore.text);
		Assert.Equal("12,517", results.textBuyCoins.text);
		Assert.Equal("4", results.textHearts.text);
		Assert.True(results.buttonAgain.gameObject.activeInHierarchy);

		// Back: the start scene shows the run's progress on the map, then, on Continue, the start view.
		ExampleHost.Tap("ButtonOkPressed");
		MapController map = null;
		StandIn.RunUntil(() => (map = MapController.current) != null && map.buttonContinue.gameObject.activeInHierarchy, 30f);
		Assert.True(map != null && map.buttonContinue.gameObject.activeInHierarchy, "the map's progress did not finish");
		Assert.Equal("ShowMapWithProgress", ExampleHost.StartSceneFsm.ActiveStateName);
		ExampleHost.Tap("ButtonCallbackContinue");
		Assert.True(ExampleHost.RunUntilStartView(30f), "the start view did not come back");
		Assert.Equal(Scenes.StartScene, Application.loadedLevelName);

		// The start scene's windows open again: its window manager took over from the game scene's.
		ExampleHost.Tap("ButtonOpenOptionsWindow");
		StandIn.Run(1f);
		Assert.IsType<WindowOptions>(ExampleHost.TopWindow);
	}

	// Pause: the pause window, the runner and its animation standing while it is open; Continue
	// resumes the run.
	[Fact]
	public void PauseHoldsTheRunnerAndContinueResumesTheRun()
	{
		StartAtTheStartView();
		ExampleHost.Tap("ButtonStartNormalGame");
		Assert.True(StandIn.RunUntil(() => RunScenes.GameSceneFsm != null && RunScenes.GameSceneFsm.ActiveStateName == RunScenes.Running, 30f));
		StandIn.Run(0.5f);
		playerController pc = SWGM.shared.pc;

		ExampleHost.Tap("ButtonPause");
		Assert.Equal("Game Paused", Assert.IsType<WindowConfirm>(ExampleHost.TopWindow).textHeadline.text);
		float x = pc.transform.position.x;
		StandIn.Run(2f);
		Assert.Equal(x, pc.transform.position.x);
		Assert.Equal(0f, pc.skeletonAnimation.timeScale);

		ExampleHost.Tap("ButtonConfirmPressed");
		StandIn.Run(5f);
		Assert.False(SWGM.shared.GameisPaused);
		Assert.Equal(1f, pc.skeletonAnimation.timeScale);
		Assert.True(pc.transform.position.x > x);
	}

	// A character with the advantage "ressurection" survives the enemy once: it dashes on from the
	// next landing mark, falls later and the run ends in the results.
	[Fact]
	public void ARessurectionRevivesTheRunnerOnceAndTheRunStillEndsInTheResults()
	{
		string data = File.ReadAllText(Path.Combine(defaultAnswers, "EVT_GETGAMEDATA.json"));
		Assert.Contains("\"advantages\":{\"score\":5}", data);
		AnswersWith("EVT_GETGAMEDATA.json", data.Replace("\"advantages\":{\"score\":5}", "\"advantages\":{\"score\":5,\"ressurection\":1}"));

		StartAtTheStartView();
		RunToResults();
		Assert.Equal("FallingDown", Parts.Get(SWGM.shared.pc, "deathType").ToString());
		Assert.True(SWGM.shared.pc.transform.position.x > RunPrefabs.PatternLength);
		Assert.Equal(1, Sent("EVT_CALCSCORE"));
	}

	// Run again (with hearts left): the game scene asks the server for a new start and reloads
	// through the transition scene into a new run; the results window goes.
	[Fact]
	public void RunAgainStartsANewRunThroughTheTransitionScene()
	{
		StartAtTheStartView();
		RunToResults();
		int starts = Sent("\"eventKey\":\"EVT_STARTGAME\"");

		ExampleHost.Tap("ButtonAgainPressed");
		Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == RunScenes.TransitionScene, 10f), ExampleHost.Screen());
		Assert.True(StandIn.RunUntil(() => RunScenes.GameSceneFsm != null && RunScenes.GameSceneFsm.ActiveStateName == RunScenes.Running, 30f), ExampleHost.Screen());
		Assert.Equal(starts + 1, Sent("\"eventKey\":\"EVT_STARTGAME\""));
		Assert.True(StandIn.RunUntil(() => UnityEngine.Object.FindObjectOfType<WindowResults>() == null, 5f), ExampleHost.Screen());
	}

	// A death animation whose bundle is not on the device is skipped: the results window still shows.
	[Fact]
	public void ADeathAnimationWhoseBundleIsMissingStillEndsInTheResults()
	{
		string calc = File.ReadAllText(Path.Combine(defaultAnswers, "EVT_CALCSCORE.json"));
		Assert.Contains("\"death\":[]", calc);
		AnswersWith("EVT_CALCSCORE.json", calc.Replace("\"death\":[]",
			"\"death\":[{\"assetBundle\":\"deathAnimations\",\"skeletonName\":\"skeletonBackground\",\"assetName\":\"bg\"}]"));

		StartAtTheStartView();
		RunToResults();
	}

	[Fact]
	public void RestartWithNoHeartsLeftShowsTheHeartsAlertAndStaysOnTheResults()
	{
		// The run spends the last heart.
		string calc = File.ReadAllText(Path.Combine(defaultAnswers, "EVT_CALCSCORE.json"));
		Assert.Contains("\"currency3\":4", calc);
		AnswersWith("EVT_CALCSCORE.json", calc.Replace("\"currency3\":4", "\"currency3\":0"));

		StartAtTheStartView();
		WindowResults results = RunToResults();
		Assert.False(results.buttonAgain.gameObject.activeInHierarchy);

		// A restart anyway (the message the hidden Run-again button sends): the game scene
		// refuses it with the hearts alert and sends no start request.
		int sent = GSStandIn.SentRequests.Count;
		ExampleHost.Tap("ButtonAgainPressed");
		StandIn.Run(1f);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<WindowConfirm>(),
			w => w.gameObject.activeInHierarchy && w.textDescription.text == "You don't have enough hearts.");
		Assert.Equal(RunScenes.Results, RunScenes.GameSceneFsm.ActiveStateName);
		Assert.Equal(RunScenes.GameScene, Application.loadedLevelName);
		Assert.Equal(sent, GSStandIn.SentRequests.Count);
	}
}
