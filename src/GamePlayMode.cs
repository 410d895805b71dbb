/// <summary>
/// Three play modes; PVE is zero, so it is the default value.
/// </summary>
public enum GamePlayMode
{
	PVE,
	PVP,
	FakePVP,
}
