/// <summary>
/// Callback taking a UnitOwner and a float rate, and returning nothing.
/// </summary>
public delegate void GenMPRateChangeHandler(UnitOwner unitOwner, float genMPRate);
