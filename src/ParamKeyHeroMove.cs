/// <summary>
/// Hero-move parameter keys: Direction is 0 and Position is 1.
/// </summary>
public enum ParamKeyHeroMove {
	Direction,
	Position,
}
