/// <summary>
/// Lists four adjust modes: device size, divide, auto detail and custom.
/// </summary>
public enum ECHORTADJUST
{
	DEVICE_SIZE,
	DIVIDE,
	AUTO_DETAIL,
	CUSTOM
}
