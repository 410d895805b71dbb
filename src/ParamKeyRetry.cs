/// <summary>
/// Single retry parameter key, Retry, with the value 0.
/// </summary>
public enum ParamKeyRetry {
	Retry,
}
