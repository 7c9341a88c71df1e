using UnityEngine;
using System;

/// <summary>
/// Native plugin.
/// </summary>
public class SWNativePlugin : MonoBehaviour
{
#if UNITY_ANDROID		
	public static void ShareText(String subject, String body, String chooserTitle)
	{
		AndroidJavaClass cls = new AndroidJavaClass("de.prinoro.nativeplugin.NativeWrapper");			
		cls.CallStatic("ShareText",subject,body, chooserTitle);		
	}
#endif
}
