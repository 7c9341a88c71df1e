/// <summary>
/// Names three precision levels: fixed, half and float.
/// </summary>
public enum ECHOPRECISION
{
	FIXED,
	HALF,
	FLOAT
}
