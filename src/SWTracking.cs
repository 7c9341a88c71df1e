/*
 * Holds SDK keys for several tracking services and wraps GameAnalytics calls behind
 * SWProjectSettings.enableTracking. With tracking off, no call here sends anything.
 */
using UnityEngine;
using System.Collections;

public static class SWTracking{
	#region GameAnalytics
	public const string GAGameKey = "YOUR_GA_GAME_KEY";
	public const string GASecretKey = "YOUR_GA_SECRET_KEY";
	#endregion
	
	#region MobileAppTracking
	public const string MAT_IOS_AdvertiserId = "YOUR_MAT_ADVERTISER_ID";
	public const string MAT_IOS_ConversionKey = "YOUR_MAT_CONVERSION_KEY";
	
	public const string MAT_ANDROID_AdvertiserId = "YOUR_MAT_ADVERTISER_ID";
	public const string MAT_ANDROID_ConversionKey = "YOUR_MAT_CONVERSION_KEY";
	#endregion
	
	#region Adjust
	public const string ADJUST_IOS_appToken = "YOUR_ADJUST_IOS_APP_TOKEN";
	public const string ADJUST_ANDROID_appToken = "YOUR_ADJUST_ANDROID_APP_TOKEN";
	#endregion
	
	#region MobPartner
	public static string MOB_PARTNER_AppId = "YOUR_MOBPARTNER_APP_ID";
	public static string MOB_PARTNER_CampaignId = string.Empty;
	#endregion
	
	public static string[] GCM_SENDER_ID = new string[] { "YOUR_GCM_SENDER_ID" };
	
	
	#region GameAnalyticsPTB
	/// <summary>
	/// Null or empty event names are dropped before they reach GameAnalytics.
	/// </summary>
	public static void trackEvent(string eventName) {
		if(!string.IsNullOrEmpty(eventName) && SWProjectSettings.enableTracking) {
			GA.API.Design.NewEvent(eventName);
		}
	}
	
	public static void trackEvent(string eventName, float value) {
		if(!string.IsNullOrEmpty(eventName) && SWProjectSettings.enableTracking) {
			GA.API.Design.NewEvent(eventName, value);
		}
	}
	
	/// <summary>
	/// Unlike the two overloads above, this one does not check the name. pos is not sent; only the
	/// name and value go out.
	/// </summary>
	public static void trackEvent(string eventName, float value, Vector3 pos) {
		if(SWProjectSettings.enableTracking) {
			GA.API.Design.NewEvent(eventName, value);
		}
	}
	#endregion
	
	#region AdjustSDK
	/// <summary>
	/// Sent as a GameAnalytics business event carrying currency and amount.
	/// </summary>
	public static void trackBusinessEvent(string eventName, string currency, int amount) {
		if(SWProjectSettings.enableTracking) {
			GA.API.Business.NewEvent(eventName, currency, amount);
		}
	}
	
	public static void trackAdjustEvent(string eventToken, System.Collections.Hashtable dictionary = null) {
		System.Collections.Generic.Dictionary<string, string> dict = null;
		if(dictionary != null) {
			dict = new System.Collections.Generic.Dictionary<string, string>();
			foreach(string key in dictionary.Keys) {
				dict.Add(key, SWHelper.SafeStringCast(dictionary[key]));
			}
		}
	}
	
	public static void trackAdjustRevenueEvent(int cents, string eventToken = null, System.Collections.Hashtable dictionary = null) {
		System.Collections.Generic.Dictionary<string, string> dict = null;
		if(dictionary != null) {
			dict = new System.Collections.Generic.Dictionary<string, string>();
			foreach(string key in dictionary.Keys) {
				dict.Add(key, SWHelper.SafeStringCast(dictionary[key]));
			}
		}
	}
	#endregion
}
