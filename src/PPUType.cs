/// <summary>
/// Names four PPU kinds: start dash, shield, relay and final dash.
/// </summary>
public enum PPUType
{
	StartDash,
	Shield,
	Relay,
	FinalDash
}
