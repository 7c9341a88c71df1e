/// <summary>
/// Lists eight coin kinds, two each for Bronze, Silber, Gold and Rainbow.
/// </summary>
public enum CoinType
{
	Bronze_1,
	Bronze_2,
	Silber_1,
	Silber_2,
	Gold_1,
	Gold_2,
	Rainbow_1,
	Rainbow_2
}
