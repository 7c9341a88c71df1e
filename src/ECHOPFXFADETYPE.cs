/// <summary>
/// Names three fade types: default, always 1, and faster when 1.
/// </summary>
public enum ECHOPFXFADETYPE
{
	DEFAULT,
	ALWAYS_1,
	FASTER_WHEN_1
}
