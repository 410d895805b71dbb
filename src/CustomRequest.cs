/// <summary>
/// Request codes 100 to 113; each has a response code 50 higher, except SendRejectPVP.
/// </summary>
public enum CustomRequest
{
	SendReady = 100,
	SendStartSetup = 101,
	SendStartGame = 102,
	DataSync = 103,
	HeroMove = 104,
	SummonUnit = 105,
	SpecialAttack = 106,
	UseItem = 107,
	UpgradeMP = 108,
	PVPProfile = 109,
	StartGameReady = 110,
	GameEnd = 111,
	Retry = 112,
	SendRejectPVP = 113,	// Client use only
}
