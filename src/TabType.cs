/// <summary>
/// Names three tab colors: pink, green and blue, valued 0 to 2.
/// </summary>
public enum TabType
{
	pink,
	green,
	blue
}
