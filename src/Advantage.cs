/// <summary>
/// Names three kinds of advantage: score, coins and magnet.
/// </summary>
public enum Advantage
{
	Score,
	Coins,
	Magnet
}
