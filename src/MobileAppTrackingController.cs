/*
 * A component reached through a lazily cached current lookup that logs its tracking setup on Awake
 * and stores a user id when asked.
 */
using System;
using UnityEngine;

public class MobileAppTrackingController : MonoBehaviour
{
	public static MobileAppTrackingController current
	{
		get
		{
			if (MobileAppTrackingController._instance == null)
			{
				MobileAppTrackingController._instance = (UnityEngine.Object.FindObjectOfType(typeof(MobileAppTrackingController)) as MobileAppTrackingController);
			}
			return MobileAppTrackingController._instance;
		}
	}

	private void Awake()
	{
		string advertiserId = null;
		string conversionKey = null;
		advertiserId = "YOUR_ADVERTISER_ID";
		conversionKey = "YOUR_CONVERSION_KEY";
		// Logs the advertiser id but only a *** marker, not the key itself, when a conversion key
		// is present.
		SWDebug.Log("Awake called: " + advertiserId + (string.IsNullOrEmpty(conversionKey) ? string.Empty : ", ***"));
		Debug.Log("MAT initialized");
	}

	public void SetUserIdAndTrackInstall(string UserId)
	{
		this.userId = UserId;
	}

	private static MobileAppTrackingController _instance = null;

	private string userId;
}
