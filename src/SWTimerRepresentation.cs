/// <summary>
/// Lists five timer text layouts, from hhmmss to a short days-hours-minutes form.
/// </summary>
public enum SWTimerRepresentation
{
	hhmmss,
	hhmm,
	ddDhhHmmM,
	hhhmmss,
	ddDhhHmmM_short
}
