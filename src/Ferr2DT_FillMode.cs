/// <summary>
/// Lists six fill modes, including inverted and fill-only variants of closed and skirt.
/// </summary>
public enum Ferr2DT_FillMode
{
	Closed,
	Skirt,
	None,
	InvertedClosed,
	FillOnlyClosed,
	FillOnlySkirt
}
