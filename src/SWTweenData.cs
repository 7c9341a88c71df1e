/// <summary>
/// Holds one float tween's duration, start, delta, end, current value and current time.
/// </summary>
public struct SWTweenData
{
	public float duration;

	public float startValue;

	public float deltaValue;

	public float endValue;

	public float curValue;

	public float curTime;
}
