/// <summary>
/// Names three triggers: pause and show a window, start flight, end flight.
/// </summary>
public enum SWEventTriggerType
{
	PauseAndShowWindow,
	InitFlightMode,
	EndFlightMode
}
