/// <summary>
/// Tells a normal summon button, at 0, from a premium one.
/// </summary>
public enum SummonButtonType
{
	normal,
	premium
}
