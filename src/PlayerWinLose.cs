/// <summary>
/// Four outcomes; Normal is zero and the default, ahead of Win, Draw, Lose.
/// </summary>
public enum PlayerWinLose
{
	Normal,
	Win,
	Draw,
	Lose,
}
