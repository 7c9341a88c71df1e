/// <summary>
/// Lists eight movement modes, from idle and running through dash, flying and inactive.
/// </summary>
public enum MoveMode
{
	Idle,
	Running,
	Jumping,
	DoubleJump,
	Falling,
	Dash,
	Flying,
	Inactive
}
