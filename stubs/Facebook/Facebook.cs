// Stand-in for the Facebook SDK for Unity (FB, FBResult, namespace Facebook): a plain signed-in stand-in. Nothing is contacted.
// Init answers at once. Login logs in, with a user id and an access token of its own making, and the login lasts as long as
// the SDK's object (the rest of the program; a host's reset ends it). Each answer comes a frame after the call, as the SDK's
// dialogs and the network answer after the call has returned. API answers "me?fields=FIELD…" from the answer file
// FB.FIELD.json in the GameSparks stand-in's answers folder ("{answers}" stands for the folder), an error with no file.
// AppRequest answers as a sent request, to the ids given, or with none given (the friend selector) to every invitable
// friend of FB.invitable_friends.json, as a player who picks them all. Feed answers as a post.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isGameShown);

	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod
	{
		GET
	}

	/// <summary>The code names only the type (an unused parameter), none of its members.</summary>
	public enum OGActionType
	{
	}
}

public class FBResult
{
	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }

	public string Error { get; private set; }
}

public static class FB
{
	/// <summary>The SDK's object: it keeps the login (out of the engine's serialized fields) and runs each answer on the frame after the call.</summary>
	class Sdk : MonoBehaviour
	{
		internal string userId;
		internal string accessToken;
		internal int posts;
		public readonly List<KeyValuePair<int, Action>> answers = new List<KeyValuePair<int, Action>>();

		void Update()
		{
			List<KeyValuePair<int, Action>> due = answers.FindAll(answer => answer.Key < Time.frameCount);
			answers.RemoveAll(answer => answer.Key < Time.frameCount);
			foreach (KeyValuePair<int, Action> answer in due)
			{
				answer.Value();
			}
		}
	}

	static Sdk sdk;

	static Sdk Current
	{
		get
		{
			if (sdk == null)
			{
				GameObject go = new GameObject("Facebook SDK (stand-in)");
				UnityEngine.Object.DontDestroyOnLoad(go);
				sdk = go.AddComponent<Sdk>();
			}
			return sdk;
		}
	}

	public static bool IsLoggedIn
	{
		get { return sdk != null && sdk.accessToken != null; }
	}

	public static string UserId
	{
		get { return IsLoggedIn ? sdk.userId : ""; }
	}

	public static string AccessToken
	{
		get { return IsLoggedIn ? sdk.accessToken : ""; }
	}

	public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		if (onInitComplete != null)
		{
			onInitComplete();
		}
	}

	public static void Login(string scope, Facebook.FacebookDelegate callback = null)
	{
		Later(() => {
			if (!IsLoggedIn)
			{
				sdk.userId = (100000000000000L + new System.Random().Next()).ToString();
				sdk.accessToken = "stand-in-token-" + Guid.NewGuid().ToString("N");
			}
			if (callback != null)
			{
				callback(new FBResult(Json(new Dictionary<string, object> { { "user_id", sdk.userId }, { "access_token", sdk.accessToken } }), null));
			}
		});
	}

	public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback = null)
	{
		int fields = query.IndexOf("fields=", StringComparison.Ordinal);
		string text = fields < 0 ? null : ReadAnswer(new string(query.Substring(fields + 7).TakeWhile(c => char.IsLetterOrDigit(c) || c == '_').ToArray()));
		Answer(callback, text ?? "", text == null ? "stand-in: no answer file for " + query : null);
	}

	public static void AppRequest(string message, string[] to, System.Collections.Generic.List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, Facebook.FacebookDelegate callback)
	{
		if (to == null)
		{
			string friends = ReadAnswer("invitable_friends");
			to = friends == null ? new string[0] : JsonDocument.Parse(friends).RootElement.GetProperty("invitable_friends").GetProperty("data")
				.EnumerateArray().Select(friend => friend.GetProperty("id").GetString()).ToArray();
		}
		Answer(callback, Json(new Dictionary<string, object> { { "request", Guid.NewGuid().ToString("N").Substring(0, 15) }, { "to", to } }), null);
	}

	public static void AppRequest(string message, Facebook.OGActionType actionType, string objectId, string[] to, string data, string title, Facebook.FacebookDelegate callback)
	{
		AppRequest(message, to, null, null, null, data, title, callback);
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, System.Collections.Generic.List<object> properties, Facebook.FacebookDelegate callback)
	{
		Answer(callback, Json(new Dictionary<string, object> { { "id", UserId + "_" + (++Current.posts) } }), null);
	}

	/// <summary>The text of the answer file FB.NAME.json, or null.</summary>
	static string ReadAnswer(string name)
	{
		return GameSparks.Core.GSStandIn.AnswerText("FB." + name + ".json");
	}

	static string Json(Dictionary<string, object> values)
	{
		return JsonSerializer.Serialize(values);
	}

	static void Answer(Facebook.FacebookDelegate callback, string text, string error)
	{
		if (callback != null)
		{
			Later(() => callback(new FBResult(text, error)));
		}
	}

	static void Later(Action answer)
	{
		Current.answers.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
	}
}
