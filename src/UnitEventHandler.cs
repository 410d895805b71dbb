/// <summary>
/// Callback taking one untyped sender object and returning nothing.
/// </summary>
public delegate void UnitEventHandler(object sender);
