/// <summary>
/// Names two store choices, Default at 0 and GooglePlay at 1.
/// </summary>
public enum PlayphoneStore
{
	Default,
	GooglePlay
}
