/// <summary>
/// Lists actions a window can request, from jumps and flight mode to scene loads.
/// </summary>
public enum WindowActionType
{
	None,
	CharacterJump,
	CharacterDoubleJump,
	InitFlightMode,
	LoadMainGame,
	LoadStartScene,
	EndFlightMode,
	GiveExtraShield
}
