/// <summary>
/// Negative keys -20 to -18, below every value of the zero-based ParamKey enums.
/// </summary>
public enum ParamKeyBasic {
	EventCode = -20,
	Sender = -19,
	GameServerIP = -18,
}
