/// <summary>
/// Eleven configuration kinds, numbered 0 to 10 in declaration order.
/// </summary>
public enum ConfigType
{
	ArmyUnit,
	Item,
	Level,
	EnvUnit,
	SpecialAttack,
	Game,
	Dungeon,
	Package,
	Tutorial,
	Gift,
	Achievement,
}
