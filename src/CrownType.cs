/// <summary>
/// Names six crown tiers, Tier1 to Tier6, holding values 0 to 5.
/// </summary>
public enum CrownType
{
	Tier1,
	Tier2,
	Tier3,
	Tier4,
	Tier5,
	Tier6
}
