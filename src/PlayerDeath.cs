/// <summary>
/// Names five player death causes: falling, leaving bounds left, two collisions, final dash.
/// </summary>
public enum PlayerDeath
{
	FallingDown,
	OutOfBoundsLeft,
	CollisionWithGarlian,
	CollisionWithZombieHand,
	FinalDash
}
