using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Example;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The program's start as the tests use it: a fresh app start through the example host, against
// the project's answers, or a copy of them with one answer changed.
public abstract class GameTest : IDisposable
{
	// The project's answers, next to this file's folder (the test run's own folder may lie elsewhere).
	protected static readonly string defaultAnswers = ProjectAnswers();
	string answers;

	static string ProjectAnswers([CallerFilePath] string file = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "stubs", "GameSparks", "answers"));
	}

	protected GameTest()
	{
		GSStandIn.AnswersFolder = defaultAnswers;
	}

	public void Dispose()
	{
		GSStandIn.AnswersFolder = null;
		Environment.SetEnvironmentVariable("UNITY_PING_HOST", null);
		if (answers != null && Directory.Exists(answers)) {
			Directory.Delete(answers, true);
		}
	}

	// A clean world, as a fresh app start: no objects, no server state, none of the game's
	// plain-class singletons (SWGM, SWUserData, SWVStoreData outlive destroyed objects; a finished
	// run leaves its map progress in SWGM).
	protected static void StartGame()
	{
		StandIn.Reset();
		GSStandIn.Reset();
		foreach (Type type in new[] { typeof(SWGM), typeof(SWUserData), typeof(SWVStoreData) }) {
			type.GetField("_" + type.Name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}
		Window.ResetStatics();
		WindowConfirm.alertWindowIsShown = false;
		ExampleHost.Setup();
		ExampleHost.Start();
	}

	protected static void StartAtTheStartView()
	{
		StartGame();
		Assert.True(ExampleHost.RunUntilStartView(120f), ExampleHost.Screen());
	}

	// A copy of the answers with one answer replaced; the server stand-in answers from it.
	protected string AnswersWith(string file, string json)
	{
		answers = Path.Combine(Path.GetTempPath(), "answers-" + Guid.NewGuid().ToString("N"));
		foreach (string path in Directory.GetFiles(defaultAnswers, "*", SearchOption.AllDirectories)) {
			string target = Path.Combine(answers, Path.GetRelativePath(defaultAnswers, path));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(path, target);
		}
		File.WriteAllText(Path.Combine(answers, file), json);
		GSStandIn.AnswersFolder = answers;
		return answers;
	}

	// How many requests sent so far hold that text.
	protected static int Sent(string text)
	{
		return GSStandIn.SentRequests.Count(r => r.Contains(text));
	}
}
