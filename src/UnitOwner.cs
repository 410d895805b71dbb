/// <summary>
/// Three owner sides; Player is zero, so it is the default value.
/// </summary>
public enum UnitOwner
{
	Player,
	Unit,
	Enemy,
}
