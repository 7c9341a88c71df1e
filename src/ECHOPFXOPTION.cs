/// <summary>
/// Lists fifteen effect options; COUNT, placed last, equals 15, their number.
/// </summary>
public enum ECHOPFXOPTION
{
	DISTORTION,
	GREYSCALE,
	COLOR,
	COLOR_CORRECT,
	CONTRAST,
	GAMMA,
	POSTERIZE,
	INVERSE,
	RGB_SEPARATE,
	LUMRAMP,
	SCANLINES,
	AVERAGE_PIXEL,
	NOISE,
	TEXTURE,
	CUSTOM_FRAG,
	COUNT
}
