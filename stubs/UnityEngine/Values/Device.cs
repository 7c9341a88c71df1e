// Stand-in for the Unity engine (UnityEngine): Screen, SystemInfo, Handheld, Input and Touch; the host sets the screen size and the input.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;

		// Dots per inch; 0 when unknown, as here.
		public static float dpi { get { return 0f; } }

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static Resolution currentResolution
		{
			get
			{
				Resolution r = new Resolution();
				r.width = width;
				r.height = height;
				return r;
			}
		}

		// Host: the size of the device's screen in pixels.
		public static void SetSize(int newWidth, int newHeight)
		{
			width = newWidth;
			height = newHeight;
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "0123456789abcdef0123456789abcdef"; } }
		public static string deviceModel { get { return "Stand-in Device"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string operatingSystem { get { return "Android OS (stand-in)"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static string graphicsDeviceName { get { return "Stand-in Renderer"; } }
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "OpenGL ES 2.0 (stand-in)"; } }
		public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.OpenGLES2; } }
	}

	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] currentTouches = new Touch[0];
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		public static int touchCount { get { return currentTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])currentTouches.Clone(); } }
		public static Touch GetTouch(int index) { return currentTouches[index]; }

		// True in the frames for which the host has marked the key released.
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		// Host: the touches the device reports now (none by default).
		public static void SetTouches(params Touch[] touches)
		{
			currentTouches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
		}

		// Host: mark a key as released (e.g. KeyCode.Escape, the Android back button) until cleared.
		public static void SetKeyUp(KeyCode key, bool up)
		{
			if (up) keysUp.Add(key);
			else keysUp.Remove(key);
		}
	}
}
