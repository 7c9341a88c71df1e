/// <summary>
/// Lists five blend modes: normal, add, subtract, multiply and screen.
/// </summary>
public enum ECHOPFXBLEND
{
	NORMAL,
	ADD,
	SUBTRACT,
	MULTIPLY,
	SCREEN
}
