/// <summary>
/// Lobby parameter keys numbered 0 to 4 in declaration order.
/// </summary>
public enum ParamKeyLobby {
	ReturnBool,
	InLobby,
	StartGameState,
	PVPProfile,
	RejectPVPAlert,
}
