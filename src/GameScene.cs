/// <summary>
/// Names three scenes: start-up, start and main, valued 0 to 2.
/// </summary>
public enum GameScene
{
	StartUpScene,
	StartScene,
	MainScene
}
