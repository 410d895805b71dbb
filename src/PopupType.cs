/// <summary>
/// Eighteen popup kinds numbered 0 to 17; None is zero and the default.
/// </summary>
public enum PopupType
{
	None,
	Massage,
	Upgrade,
	Shop,
	Tutorial,
	Lobby,
	Revive,
	Result,
	Option,
	Dungeon,
	Pause,
	Transfer,
	Unlock,
	Loading,
	Language,
	Banner,
	DailyReward,
	Reward,
}
