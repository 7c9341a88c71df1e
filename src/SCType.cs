/// <summary>
/// Names four SC kinds: sprite, coin, safety bridge and lights.
/// </summary>
public enum SCType
{
	sprite,
	coin,
	safetyBridge,
	lights
}
