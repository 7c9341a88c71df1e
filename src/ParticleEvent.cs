/// <summary>
/// Names particle event kinds: none, attack and UI, valued 0 to 2.
/// </summary>
public enum ParticleEvent
{
	None,
	Attack,
	UI
}
