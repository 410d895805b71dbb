/// <summary>
/// Item-use parameter keys: ValidToUse is 0 and ItemKey is 1.
/// </summary>
public enum ParamKeyUseItem {
	ValidToUse,
	ItemKey,
}
