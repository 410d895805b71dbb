/// <summary>
/// Callback with no parameters and no result, carrying no event data.
/// </summary>
public delegate void CriticalWaveEvent();
