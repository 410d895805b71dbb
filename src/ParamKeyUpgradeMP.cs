/// <summary>
/// MP-upgrade parameter keys numbered 0 to 2 in declaration order.
/// </summary>
public enum ParamKeyUpgradeMP 
{
	IsHostUpgrade,
	UpgradeSuccess,
	MPData,
}
