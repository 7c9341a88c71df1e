// Stand-in for the Google Cloud Messaging plug-in for Unity (GCM): Register answers at once through the registered callback with a registration id of its own making; no message arrives. Whether the id is registered on the game's server is kept in PlayerPrefs, as on the device.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GCM
{
	static Action<string> registeredCallback;

	public static void Initialize()
	{
	}

	public static void SetErrorCallback(Action<string> callback)
	{
	}

	public static void SetMessageCallback(Action<Dictionary<string, object>> callback)
	{
	}

	public static void SetUnregisteredCallback(Action<string> callback)
	{
	}

	public static void SetDeleteMessagesCallback(Action<int> callback)
	{
	}

	public static void SetRegisteredCallback(Action<string> callback)
	{
		registeredCallback = callback;
	}

	public static void Register(params string[] senderIds)
	{
		if (registeredCallback != null)
		{
			registeredCallback("gcm-standin-" + Guid.NewGuid().ToString("N"));
		}
	}

	public static void Unregister()
	{
	}

	public static bool IsRegistered()
	{
		return false;
	}

	public static bool IsRegisteredOnServer()
	{
		return PlayerPrefs.GetInt("GCM registered on server", 0) == 1;
	}

	public static void SetRegisteredOnServer(bool isRegistered)
	{
		PlayerPrefs.SetInt("GCM registered on server", isRegistered ? 1 : 0);
	}
}
