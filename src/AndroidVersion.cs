/// <summary>
/// Picks one of three Android build targets, each named for a store.
/// </summary>
public enum AndroidVersion
{
	GooglePlay,
	Amazon,
	Playphone
}
