/// <summary>
/// Five event kinds, passed to ItemEventHandler as its first argument.
/// </summary>
public enum GameEventType
{
	GameStart,
	HeroSummon,
	UnitSummon,
	UnitDead,
	PlayerPressItem,
}
