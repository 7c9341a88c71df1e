/// <summary>
/// Lists no animation plus eight disappear directions on a three-by-three grid, leaving out its
/// middle center.
/// </summary>
public enum AppearanceAnimationType
{
	None,
	DisappearUpperLeft,
	DisappearUpperCenter,
	DisappearUpperRight,
	DisappearMiddleLeft,
	DisappearMiddleRight,
	DisappearLowerLeft,
	DisappearLowerCenter,
	DisappearLowerRight
}
