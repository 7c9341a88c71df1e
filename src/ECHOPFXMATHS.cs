/// <summary>
/// Names four ways of combining values: direct, add, multiply, average.
/// </summary>
public enum ECHOPFXMATHS
{
	DIRECT,
	ADD,
	MULTIPLY,
	AVERAGE
}
