/// <summary>
/// Names four window placements, using fixed centers or the window's own local position.
/// </summary>
public enum WindowPosition
{
	Center,
	BottomCenter,
	UseWindowLocalPosition,
	CenterButUseWindowLocalY
}
