/*
 * Gives four ad placements: top or bottom, each in portrait or landscape.
 */
namespace AppodealAds.Unity.Api
{
	public enum AdPosition
	{
		TopPortrait,
		BottomPortrait,
		TopLandscape,
		BottomLandscape
	}
}
