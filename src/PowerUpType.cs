/// <summary>
/// Lists power-up kinds; None sits at 3, between Giant and RandomPowerUp, not first.
/// </summary>
public enum PowerUpType
{
	Magnet,
	Speedburst,
	Giant,
	None,
	RandomPowerUp,
	Bridge
}
