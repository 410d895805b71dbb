/// <summary>
/// Six popup responses; Confirm is zero, so it is the default value.
/// </summary>
public enum PopupResponse
{
	Confirm,
	Cancel,
	Close,
	FinishShow,
	FinishHide,
	Timesup,
}
