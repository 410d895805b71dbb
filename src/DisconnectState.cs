/// <summary>
/// Three states, None, Player and Opponent; None is zero and the default.
/// </summary>
public enum DisconnectState
{
	None,
	Player,
	Opponent,
}
