/// <summary>
/// Game-end parameter keys, numbered 0 and 1 in declaration order.
/// </summary>
public enum ParamKeyGameEnd {
    PlayerWinLose,
    PVPAwardPoint,
}
