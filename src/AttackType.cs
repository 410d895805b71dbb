/// <summary>
/// Five attack categories; Mix is zero, so it is the default value.
/// </summary>
public enum AttackType
{
	Mix,
	Melee,
	Range,
	Heal,
	Summoner,
}
