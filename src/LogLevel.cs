/// <summary>
/// Default is zero, so it is what an uninitialised LogLevel holds.
/// </summary>
public enum LogLevel
{
    Default, // No level
    InGame,
    Battle,
}
