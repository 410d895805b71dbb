/// <summary>
/// Callback taking one untyped sender object, the same shape as UnitEventHandler.
/// </summary>
public delegate void WinLoseHandler(object sender);
