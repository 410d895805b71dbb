/// <summary>
/// Eight summon parameter keys, numbered 0 to 7 in declaration order.
/// </summary>
public enum ParamKeySummonEvent {
	AllowSummon,
	UnitOwner,
	SummonIndex,
	CoolDownTimerIndex,
	SummonPosition,
	MPData,
	CardIndex,
	ServerTimeTick,
}
