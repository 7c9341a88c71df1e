// Stand-in for EasyTouch (HedgehogTeam.EasyTouch): a stand-in. Touch gesture events, raised by the host's touches.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
	/// <summary>What a gesture knows of its finger.</summary>
	public class BaseFinger
	{
		public Vector2 position;
	}
}

/// <summary>One touch as the events report it.</summary>
public class Gesture : HedgehogTeam.EasyTouch.BaseFinger
{
	/// <summary>No Unity UI is drawn here, so no touch is over one of its elements.</summary>
	public bool IsOverUIElement()
	{
		return false;
	}
}

/// <summary>
/// The static gesture events. Nothing reads a touch screen; the host raises a tap with
/// SimulateTouchDown and, a frame or more later, SimulateTouchUp.
/// </summary>
public class EasyTouch : MonoBehaviour
{
	public delegate void TouchStartHandler(Gesture gesture);
	public delegate void TouchDownHandler(Gesture gesture);
	public delegate void TouchUpHandler(Gesture gesture);
	public delegate void SimpleTapHandler(Gesture gesture);

	public static event TouchStartHandler On_TouchStart;
	public static event TouchDownHandler On_TouchDown;
	public static event TouchUpHandler On_TouchUp;
	public static event SimpleTapHandler On_SimpleTap;

	/// <summary>A finger put down at screenPos: touch start, then touch down.</summary>
	public static void SimulateTouchDown(Vector2 screenPos)
	{
		var gesture = new Gesture { position = screenPos };
		On_TouchStart?.Invoke(gesture);
		On_TouchDown?.Invoke(gesture);
	}

	/// <summary>The finger lifted at screenPos: simple tap, then touch up.</summary>
	public static void SimulateTouchUp(Vector2 screenPos)
	{
		var gesture = new Gesture { position = screenPos };
		On_SimpleTap?.Invoke(gesture);
		On_TouchUp?.Invoke(gesture);
	}
}
