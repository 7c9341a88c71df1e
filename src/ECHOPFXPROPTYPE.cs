/// <summary>
/// Lists nine effect property kinds; COUNT, placed last, equals 9.
/// </summary>
public enum ECHOPFXPROPTYPE
{
	FADEMAIN,
	FADEMULTIPLY,
	COLORVALUE,
	PARAM1,
	PARAM2,
	TEXTURE,
	TEXTURE_ST,
	MASK,
	MASK_DISSOLVE,
	COUNT
}
