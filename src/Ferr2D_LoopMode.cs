/// <summary>
/// Names three loop modes: stop, loop and next, valued 0 to 2.
/// </summary>
public enum Ferr2D_LoopMode
{
	Stop,
	Loop,
	Next
}
