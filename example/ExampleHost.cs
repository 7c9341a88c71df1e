using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using HedgehogTeam.EasyTouch;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The host's part, shared by the program and the tests: registers the scenes and prefabs,
	/// loads the start-up scene and runs the commands (wait, tap, type, touch, screen, quit).
	/// </summary>
	public static class ExampleHost
	{
		/// <summary>Registers the scene builders and the prefabs with the engine stand-in.</summary>
		public static void Setup()
		{
			Scenes.Register();
			Prefabs.Register();
			RunScenes.Register();
		}

		public static void Start()
		{
			StandIn.LoadScene(Scenes.StartUpScene);
		}

		/// <summary>
		/// True once the start scene's FSM has shown the start view and handled the start actions
		/// (its idle state).
		/// </summary>
		public static bool StartViewShown {
			get {
				PlayMakerFSM fsm = StartSceneFsm;
				return fsm != null && fsm.ActiveStateName == Scenes.Idle;
			}
		}

		public static PlayMakerFSM StartSceneFsm {
			get {
				StartSceneController ssc = UnityEngine.Object.FindObjectOfType(typeof(StartSceneController)) as StartSceneController;
				return ssc == null ? null : ssc.GetComponent<PlayMakerFSM>();
			}
		}

		/// <summary>
		/// Runs until the start view shows (true), or until the flow waits on a window for the
		/// player (a window open for 3 seconds) or maxSeconds pass (false).
		/// </summary>
		public static bool RunUntilStartView(float maxSeconds)
		{
			float windowSince = -1f;
			StandIn.RunUntil(() => {
				if (StartViewShown) {
					return true;
				}
				WindowManager wm = WindowManager.current;
				if (wm == null || wm.curWindow == null) {
					windowSince = -1f;
				} else if (windowSince < 0f) {
					windowSince = Time.time;
				}
				return windowSince >= 0f && Time.time - windowSince >= 3f;
			}, maxSeconds);
			if (!StartViewShown) {
				return false;
			}
			// A second more for what the start view loads in the background (the character, its
			// mount and pets).
			StandIn.Run(1f);
			return true;
		}

		/// <summary>The window on top, or null.</summary>
		public static Window TopWindow {
			get {
				WindowManager wm = WindowManager.current;
				return wm == null ? null : wm.curWindow;
			}
		}

		/// <summary>
		/// Joins arguments into commands: "wait", "tap" and "type" take the next word, "tap" and
		/// "type" also a number after it.
		/// </summary>
		public static List<string> ParseCommands(IEnumerable<string> words)
		{
			List<string> commands = new List<string>();
			List<string> list = words.Where(w => !string.IsNullOrWhiteSpace(w)).Select(w => w.Trim()).ToList();
			for (int i = 0; i < list.Count; i++) {
				string word = list[i];
				if ((word == "wait" || word == "tap" || word == "type") && i + 1 < list.Count) {
					string command = word + " " + list[++i];
					if (word != "wait" && i + 1 < list.Count && int.TryParse(list[i + 1], out _)) {
						command += " " + list[++i];
					}
					commands.Add(command);
				} else {
					commands.Add(word);
				}
			}
			return commands;
		}

		/// <summary>
		/// Runs one command and returns what it prints; null for quit.
		/// </summary>
		public static string RunCommand(string command)
		{
			string[] parts = command.Trim().Split(new[] {' '}, 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) {
				return string.Empty;
			}
			string arg = parts.Length > 1 ? parts[1].Trim() : null;
			// tap and type: a word, then an optional N (from 1).
			string[] words = (arg ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
			int n = 1;
			if ((parts[0] == "tap" || parts[0] == "type") && words.Length > 1 && (!int.TryParse(words[1], out n) || n < 1)) {
				return "== " + parts[0] + ": N must be a number from 1\n";
			}
			switch (parts[0]) {
			case "wait":
				float seconds;
				if (arg == null || !float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) {
					return "== wait: needs SECONDS\n";
				}
				StandIn.Run(seconds);
				return "== waited " + arg + " s\n";
			case "tap":
				if (arg == null) {
					return "== tap: needs METHOD\n";
				}
				return Tap(words[0], n);
			case "type":
				return Type(words.Length > 0 ? words[0] : string.Empty, n);
			case "touch":
				// The finger rests a frame, as a player's tap lasts at least one.
				Vector2 centre = new Vector2(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f);
				EasyTouch.SimulateTouchDown(centre);
				StandIn.Frame();
				EasyTouch.SimulateTouchUp(centre);
				StandIn.Frame();
				return "== touch\n";
			case "screen":
				return Screen();
			case "quit":
				return null;
			default:
				return "== unknown command: " + command + " (wait SECONDS, tap METHOD [N], type TEXT [N], touch, screen, quit)\n";
			}
		}

		static bool IsMethodOf(tk2dUIItem item, string method)
		{
			return method == item.SendMessageOnClickMethodName || method == item.SendMessageOnDownMethodName
				|| method == item.SendMessageOnUpMethodName || method == item.SendMessageOnReleaseMethodName;
		}

		/// <summary>
		/// The item a tap on a button wired to method clicks, in hierarchy order under t: a
		/// tk2dUIItem sending method to a target having it, or the item of a toggle that sends it
		/// (the click flips the toggle first, as a player's tap does).
		/// </summary>
		static void CollectButtons(Transform t, string method, List<tk2dUIItem> buttons)
		{
			if (!t.gameObject.activeInHierarchy) {
				return;
			}
			tk2dUIItem item = t.GetComponent<tk2dUIItem>();
			if (item != null && IsMethodOf(item, method) && item.sendMessageTarget != null && Parts.HasMethod(item.sendMessageTarget, method)) {
				buttons.Add(item);
			}
			tk2dUIToggleControl toggle = t.GetComponent<tk2dUIToggleControl>();
			if (toggle != null && toggle.SendMessageOnToggleMethodName == method && toggle.uiItem != null
				&& toggle.sendMessageTarget != null && Parts.HasMethod(toggle.sendMessageTarget, method)) {
				buttons.Add(toggle.uiItem);
			}
			for (int i = 0; i < t.childCount; i++) {
				CollectButtons(t.GetChild(i), method, buttons);
			}
		}

		/// <summary>
		/// A tap on the n-th button wired to METHOD: the active ones, top-most (nearest the camera)
		/// first and, at the same depth, in hierarchy order. With none, the message goes to the
		/// top-most active object that has such a method.
		/// </summary>
		public static string Tap(string method, int n = 1)
		{
			List<tk2dUIItem> buttons = new List<tk2dUIItem>();
			foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null)) {
				CollectButtons(root.transform, method, buttons);
			}
			if (buttons.Count > 0) {
				if (n > buttons.Count) {
					return "== tap " + method + " " + n + ": only " + buttons.Count + " such buttons\n";
				}
				tk2dUIItem button = buttons.OrderBy(i => i.transform.position.z).ElementAt(n - 1);
				string path = Parts.PathOf(button.transform);
				button.SimulateClick();
				StandIn.Frame();
				return "== tap " + method + (n > 1 ? " " + n : "") + " (button " + path + ")\n";
			}
			GameObject target = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
				.Where(b => b != null && b.gameObject.activeInHierarchy && Parts.HasMethod(b.gameObject, method))
				.Select(b => b.gameObject)
				.OrderBy(g => g.transform.position.z)
				.FirstOrDefault();
			if (target == null) {
				return "== tap " + method + ": nothing on screen has it\n";
			}
			target.SendMessage(method);
			StandIn.Frame();
			return "== tap " + method + " (object " + Parts.PathOf(target.transform) + ")\n";
		}

		/// <summary>
		/// Types text into the n-th active text input, top-most first (as a player's keyboard would
		/// into the field the player chose).
		/// </summary>
		public static string Type(string text, int n = 1)
		{
			tk2dUITextInput input = UnityEngine.Object.FindObjectsOfType<tk2dUITextInput>()
				.Where(i => i != null && i.gameObject.activeInHierarchy)
				.OrderBy(i => i.transform.position.z)
				.ElementAtOrDefault(n - 1);
			if (input == null) {
				return "== type: no text input " + n + " on screen\n";
			}
			input.Text = text;
			StandIn.Frame();
			return "== type " + text + (n > 1 ? " " + n : "") + " (input " + Parts.PathOf(input.transform) + ")\n";
		}

		/// <summary>
		/// The renderer's stand-in: the open windows and every visible text and model.
		/// </summary>
		public static string Screen()
		{
			StringBuilder sb = new StringBuilder();
			PlayMakerFSM fsm = StartSceneFsm;
			sb.Append("== screen: scene ").Append(Application.loadedLevelName)
				.Append(", time ").Append(Time.time.ToString("0.00", CultureInfo.InvariantCulture)).Append(" s");
			if (fsm != null) {
				sb.Append(", start scene state ").Append(fsm.ActiveStateName);
			}
			if (RunScenes.GameSceneFsm != null) {
				sb.Append(", game scene state ").Append(RunScenes.GameSceneFsm.ActiveStateName);
			}
			sb.Append('\n');

			List<Window> windows = UnityEngine.Object.FindObjectsOfType<Window>()
				.Where(w => w != null && w.gameObject.activeInHierarchy)
				.OrderBy(w => w.transform.position.z)
				.ToList();
			WindowManager wm = WindowManager.current;
			sb.Append("windows:");
			if (windows.Count == 0) {
				sb.Append(" none");
			}
			sb.Append('\n');
			foreach (Window w in windows) {
				sb.Append("  ").Append(w.GetType().Name).Append(" (").Append(w.name).Append(')');
				if (wm != null && wm.curWindow == w) {
					sb.Append(" [top]");
				}
				sb.Append('\n');
			}

			sb.Append("texts:\n");
			foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null)) {
				AppendTexts(sb, root.transform);
			}
			return sb.ToString();
		}

		/// <summary>The visible texts and models (Spine skeletons, by their data's name) under t, in hierarchy order.</summary>
		static void AppendTexts(StringBuilder sb, Transform t)
		{
			if (!t.gameObject.activeInHierarchy) {
				return;
			}
			tk2dTextMesh text = t.GetComponent<tk2dTextMesh>();
			if (text != null && !string.IsNullOrEmpty(text.text)) {
				sb.Append("  ").Append(Parts.PathOf(t)).Append(": ").Append(text.text.Replace("\n", "\\n")).Append('\n');
			}
			SkeletonAnimation model = t.GetComponent<SkeletonAnimation>();
			if (model != null && !string.IsNullOrEmpty(model.skeletonDataAsset.name)) {
				sb.Append("  ").Append(Parts.PathOf(t)).Append(": model ").Append(model.skeletonDataAsset.name).Append('\n');
			}
			for (int i = 0; i < t.childCount; i++) {
				AppendTexts(sb, t.GetChild(i));
			}
		}
	}
}
