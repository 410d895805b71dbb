/// <summary>
/// Special-attack parameter keys: SPIndex is 0 and Position is 1.
/// </summary>
public enum ParamKeySPAttack {
	SPIndex,
	Position,
}
