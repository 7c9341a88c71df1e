/// <summary>
/// Names two parallax depths, Back at 0 and Front at 1.
/// </summary>
public enum ParallaxDepth
{
	Back,
	Front
}
