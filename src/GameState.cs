/// <summary>
/// Names three game states: idle, running and game over.
/// </summary>
public enum GameState
{
	idle,
	running,
	gameover
}
