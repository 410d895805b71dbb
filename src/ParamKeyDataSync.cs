/// <summary>
/// Single data-sync key, GameData, with value 0.
/// </summary>
public enum ParamKeyDataSync {
    GameData,
}
