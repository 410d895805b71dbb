/// <summary>
/// Two argument keys, EventSender and Hero, numbered 0 and 1.
/// </summary>
public enum ItemArgsKey
{
	EventSender,
	Hero,
}
