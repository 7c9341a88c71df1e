/*
 * Wraps Unity's Debug logging so each message is written only while SWProjectSettings.showDebugLog
 * is true; otherwise it is dropped.
 */
using UnityEngine;

public static class SWDebug
{
	public static void Log(string message) {
		if(SWProjectSettings.showDebugLog) {
			Debug.Log(message);
		}
	}
	
	public static void LogWarning(string message) {
		if(SWProjectSettings.showDebugLog) {
			Debug.LogWarning(message);
		}
	}
	
	public static void LogError(string message) {
		if(SWProjectSettings.showDebugLog) {
			Debug.LogError(message);
		}
	}
}
