// Stand-in for the GameAnalytics SDK for Unity (GA, GA.API.Design/Business, GA.SettingsGA): nothing is sent; each event is written to the log, one line: design or business, name, value.
using System.Globalization;
using UnityEngine;

public class GA
{
	public static GA_API API = new GA_API();

	public static GA_Settings SettingsGA = new GA_Settings();
}

public class GA_API
{
	public GA_Design Design = new GA_Design();

	public GA_Business Business = new GA_Business();
}

public class GA_Design
{
	public void NewEvent(string eventName)
	{
		Debug.Log("GameAnalytics: design " + eventName);
	}

	public void NewEvent(string eventName, float eventValue)
	{
		Debug.Log("GameAnalytics: design " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
	}
}

public class GA_Business
{
	public void NewEvent(string eventName, string currency, int amount)
	{
		Debug.Log("GameAnalytics: business " + eventName + " " + amount + " " + currency);
	}
}

public class GA_Settings
{
	public string Build;

	/// <summary>Null: there is no advertising id here.</summary>
	public string GetAdvertisingIDAndroid()
	{
		return null;
	}

	public void SetCustomUserID(string customID)
	{
	}
}
