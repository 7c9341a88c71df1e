/// <summary>
/// Names five signal icons: empty, plus, change, info and up arrow.
/// </summary>
public enum SpriteSignalIconType
{
	empty,
	plus,
	change,
	info,
	arrowUp
}
