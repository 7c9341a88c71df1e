// Stand-in for the Google Cloud Messaging plug-in for Unity (GCM): calls are accepted; the device never registers and no message arrives.
using System;
using System.Collections.Generic;

public static class GCM
{
	static bool registeredOnServer;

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
	}

	public static void Register(params string[] senderIds)
	{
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
		return registeredOnServer;
	}

	public static void SetRegisteredOnServer(bool isRegistered)
	{
		registeredOnServer = isRegistered;
	}
}
