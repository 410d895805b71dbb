/// <summary>
/// Byte-backed response codes 150 to 162, each 50 above its CustomRequest counterpart.
/// </summary>
public enum CustomResponse : byte
{
	ClientReady = 150,
	StartSetup = 151,
	StartGame = 152,
	DataSync = 153,
	HeroMove = 154,
	SummonUnit = 155,
	SpecialAttack = 156,
	UseItem = 157,
	UpgradeMP = 158,
	PVPProfile = 159,
	StartGameReady = 160,
	GameEnd = 161,
	Retry = 162,
}
