/// <summary>
/// Names six enemy placeholder kinds, from Garlian through UFO.
/// </summary>
public enum EnemyPlaceholderType
{
	Garlian,
	GhostCloud,
	Rocket,
	Hand,
	BigGarlian,
	UFO
}
