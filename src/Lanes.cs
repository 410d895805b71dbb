/// <summary>
/// All unit can occupied only 3 lanes
/// </summary>
public enum Lanes
{
	/// <summary>
	/// FRONT is 0 and BACK is 2, so lanes can index three-element arrays.
	/// </summary>
	FRONT,
	MID,
	BACK
}
