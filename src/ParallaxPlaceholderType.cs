/// <summary>
/// Names four parallax placeholders: a background tree, two foreground isles, a background isle.
/// </summary>
public enum ParallaxPlaceholderType
{
	BackgroundTree01,
	ForegroundIsle01,
	ForegroundIsle02,
	BackgroundIsle01
}
