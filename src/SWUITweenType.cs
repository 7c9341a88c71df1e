/// <summary>
/// Names two UI tween kinds: scale at 0 and color at 1.
/// </summary>
public enum SWUITweenType
{
	ScaleTween,
	ColorTween
}
