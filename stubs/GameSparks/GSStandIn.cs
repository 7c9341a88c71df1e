// Stand-in for the GameSparks server (used by the GameSparks SDK stand-in): answers each request
// 0.1 s of game time later, as a network would, from a JSON answer file, and keeps the JSON of
// every request sent.
//
// Answer folder: AnswersFolder if set, else the environment variable GAMESPARKS_ANSWERS, else the
// first "stubs/GameSparks/answers" found walking up from the current directory or from
// AppContext.BaseDirectory.
// Answer file: "<eventKey>.json" for a ".LogEventRequest", else the request's "@class" without the
// leading dot (e.g. "AccountDetailsRequest.json"); a request with a shortCode (or a
// leaderboardShortCode) takes "<name>.<shortCode>.json" where there is one. "{answers}" in a file
// stands for the folder. Its content is the response object as the server sends it; an "error" key
// makes it an error answer. An "@push" list in it is taken out of the answer: its messages (each
// as the server pushes it, with its "@class") go to GSMessageHandler, one a frame, after the answer.
// No file: {"error":{"stand-in":"no answer file"}}. JSON becomes Dictionary<string, object>,
// List<object>, double, bool and string.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using GameSparks.Api.Messages;
using UnityEngine;

namespace GameSparks.Core
{
	public static class GSStandIn
	{
		/// <summary>The JSON of each request sent, oldest first.</summary>
		public static readonly List<string> SentRequests = new List<string>();

		static string answersFolder;
		static readonly Queue<Pending> pending = new Queue<Pending>();
		static readonly Queue<IDictionary<string, object>> pushed = new Queue<IDictionary<string, object>>();
		static Driver driver;
		static int startFrame;
		const float Delay = 0.1f;
		// How SentRequests writes a request: enums by name.
		static readonly JsonSerializerOptions requestJson = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };

		class Pending
		{
			public string requestClass;
			public string fileName;
			public float time;
			public Action<IDictionary<string, object>> answer;
		}

		/// <summary>Pumps the stand-in server once a frame.</summary>
		class Driver : MonoBehaviour
		{
			void Update()
			{
				Pump();
			}
		}

		/// <summary>The folder of the answer files; set null to go back to the default.</summary>
		public static string AnswersFolder
		{
			get
			{
				if (answersFolder != null)
				{
					return answersFolder;
				}
				string fromEnvironment = Environment.GetEnvironmentVariable("GAMESPARKS_ANSWERS");
				if (!string.IsNullOrEmpty(fromEnvironment))
				{
					return fromEnvironment;
				}
				return FindUp(Directory.GetCurrentDirectory()) ?? FindUp(AppContext.BaseDirectory);
			}
			set { answersFolder = value; }
		}

		/// <summary>Forgets the connection, the sign-in, the pending and sent requests and the
		/// subscribers (for tests; the folder setting stays).</summary>
		public static void Reset()
		{
			pending.Clear();
			pushed.Clear();
			SentRequests.Clear();
			if (driver != null)
			{
				UnityEngine.Object.DestroyImmediate(driver.gameObject);
			}
			driver = null;
			GS.Available = false;
			GS.Authenticated = false;
			GS.GSPlatform = null;
			GS.GameSparksAvailable = null;
			GS.GameSparksAuthenticated = null;
			GSMessageHandler._AllMessages = null;
		}

		/// <summary>Starts the server stand-in; GS becomes available on a later frame.</summary>
		internal static void Connect()
		{
			if (driver != null)
			{
				return;
			}
			startFrame = Time.frameCount;
			GameObject go = new GameObject("GameSparks server (stand-in)");
			UnityEngine.Object.DontDestroyOnLoad(go);
			driver = go.AddComponent<Driver>();
		}

		internal static void Send(IDictionary<string, object> data, Action<IDictionary<string, object>> answer)
		{
			Connect();
			SentRequests.Add(JsonSerializer.Serialize<object>(data, requestJson));
			Pending request = new Pending();
			request.requestClass = data.TryGetValue("@class", out object requestClass) ? requestClass as string : null;
			if (request.requestClass == ".LogEventRequest")
			{
				request.fileName = (data.TryGetValue("eventKey", out object eventKey) ? eventKey : null) + ".json";
			}
			else
			{
				string name = request.requestClass ?? "";
				request.fileName = (name.StartsWith(".") ? name.Substring(1) : name) + ".json";
				if ((data.TryGetValue("shortCode", out object shortCode) || data.TryGetValue("leaderboardShortCode", out shortCode)) && File.Exists(Path.Combine(AnswersFolder ?? "", Path.ChangeExtension(request.fileName, shortCode + ".json"))))
				{
					request.fileName = Path.ChangeExtension(request.fileName, shortCode + ".json");
				}
			}
			request.time = Time.time + Delay;
			request.answer = answer;
			pending.Enqueue(request);
		}

		static void Pump()
		{
			int frame = Time.frameCount;
			if (!GS.Available && frame > startFrame)
			{
				GS.Available = true;
				if (GS.GameSparksAvailable != null)
				{
					GS.GameSparksAvailable(true);
				}
			}
			if (pushed.Count > 0)
			{
				GSMessage message = new GSMessage();
				message.JSONData = pushed.Dequeue();
				if (GSMessageHandler._AllMessages != null)
				{
					GSMessageHandler._AllMessages(message);
				}
			}
			while (pending.Count > 0 && pending.Peek().time <= Time.time)
			{
				Pending request = pending.Dequeue();
				IDictionary<string, object> response = ReadAnswer(request.fileName);
				if (response.TryGetValue("@push", out object push))
				{
					response.Remove("@push");
					foreach (object message in (List<object>)push)
					{
						pushed.Enqueue((IDictionary<string, object>)message);
					}
				}
				if (request.requestClass == ".DeviceAuthenticationRequest" && !response.ContainsKey("error"))
				{
					GS.Authenticated = true;
					if (GS.GameSparksAuthenticated != null)
					{
						GS.GameSparksAuthenticated(response.TryGetValue("userId", out object userId) ? userId as string : null);
					}
				}
				request.answer(response);
			}
		}

		/// <summary>The text of an answer file, "{answers}" standing for the folder; null with no such file.</summary>
		internal static string AnswerText(string fileName)
		{
			string folder = AnswersFolder;
			string path = folder != null ? Path.Combine(folder, fileName) : null;
			return path == null || !File.Exists(path) ? null : File.ReadAllText(path).Replace("{answers}", folder.Replace('\\', '/'));
		}

		static IDictionary<string, object> ReadAnswer(string fileName)
		{
			string text = AnswerText(fileName);
			if (text == null)
			{
				Debug.Log("GameSparks stand-in: no answer file " + fileName + " in " + (AnswersFolder ?? "(no answers folder)"));
				Dictionary<string, object> error = new Dictionary<string, object>();
				error["stand-in"] = "no answer file";
				Dictionary<string, object> response = new Dictionary<string, object>();
				response["error"] = error;
				return response;
			}
			using (JsonDocument document = JsonDocument.Parse(text))
			{
				return (Dictionary<string, object>)FromJson(document.RootElement);
			}
		}

		static string FindUp(string directory)
		{
			for (string dir = directory; !string.IsNullOrEmpty(dir); dir = Path.GetDirectoryName(dir))
			{
				string candidate = Path.Combine(dir, "stubs", "GameSparks", "answers");
				if (Directory.Exists(candidate))
				{
					return candidate;
				}
			}
			return null;
		}

		static object FromJson(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						dictionary[property.Name] = FromJson(property.Value);
					}
					return dictionary;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(FromJson(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
