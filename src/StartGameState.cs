/// <summary>
/// Three start-game states; Normal is zero, so it is the default value.
/// </summary>
public enum StartGameState
{
	Normal,
	WaitingSetup,
	WaitingStartGame,
}
