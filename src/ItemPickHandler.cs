/// <summary>
/// Callback taking a single Item argument and returning nothing.
/// </summary>
public delegate void ItemPickHandler(Item sender);
