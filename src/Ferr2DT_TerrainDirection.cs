/// <summary>
/// Four directions hold values 0 to 3, while None sits apart at 100.
/// </summary>
public enum Ferr2DT_TerrainDirection
{
	Top,
	Left,
	Right,
	Bottom,
	None = 100
}
