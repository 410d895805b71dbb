/// <summary>
/// Two event senders, host or client; Host is zero, the default.
/// </summary>
public enum EventSender
{
	Host,
	Client,
}
