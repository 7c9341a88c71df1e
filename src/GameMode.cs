/// <summary>
/// Lists runner, flyer and boss-fight phases, with two-step transitions between runner and flyer.
/// </summary>
public enum GameMode
{
	Runner,
	TransitToFlyerStep1,
	TransitToFlyerStep2,
	Flyer,
	TransitToRunnerStep1,
	TransitToRunnerStep2,
	BossFightPreparation,
	BossFight,
	BossFightFinish
}
