// Stand-in for the Facebook SDK for Unity (FB, FBResult, namespace Facebook): a sign-in stand-in that is never logged in.
// Init answers at once; Login and the dialogs answer that they were cancelled; API answers an error. Nothing is contacted.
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
	const string Cancelled = "{\"cancelled\":true}";

	public static bool IsLoggedIn
	{
		get { return false; }
	}

	public static string UserId
	{
		get { return ""; }
	}

	public static string AccessToken
	{
		get { return ""; }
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
		Answer(callback, Cancelled, null);
	}

	public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback = null)
	{
		Answer(callback, "", "stand-in: not logged in");
	}

	public static void AppRequest(string message, string[] to, System.Collections.Generic.List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, Facebook.FacebookDelegate callback)
	{
		Answer(callback, Cancelled, null);
	}

	public static void AppRequest(string message, Facebook.OGActionType actionType, string objectId, string[] to, string data, string title, Facebook.FacebookDelegate callback)
	{
		Answer(callback, Cancelled, null);
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, System.Collections.Generic.List<object> properties, Facebook.FacebookDelegate callback)
	{
		Answer(callback, Cancelled, null);
	}

	static void Answer(Facebook.FacebookDelegate callback, string text, string error)
	{
		if (callback != null)
		{
			callback(new FBResult(text, error));
		}
	}
}
