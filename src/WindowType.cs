/// <summary>
/// Holds a single window kind, Tutorial, at value 0.
/// </summary>
public enum WindowType
{
	Tutorial
}
