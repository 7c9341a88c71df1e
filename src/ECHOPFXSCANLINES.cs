/// <summary>
/// Chooses scanline direction: horizontal, vertical, or both at once.
/// </summary>
public enum ECHOPFXSCANLINES
{
	HORIZONTAL,
	VERTICAL,
	BOTH
}
