using UnityEngine;

/// <summary>
/// NGUI sends OnClick and OnPress to the touched button's object; each is raised here with that
/// object as the sender.
/// </summary>
public class UIButtonEventDispatcher : MonoBehaviour
{
	public delegate void ButtonEventHandler(GameObject sender);

	public event ButtonEventHandler ClickHandler;
	public event ButtonEventHandler PressHandler;

	void OnClick()
	{
		if (ClickHandler != null)
		{
			ClickHandler(gameObject);
		}
	}

	/// <summary>
	/// Raised once per touch, when it goes down.
	/// </summary>
	void OnPress(bool isPressed)
	{
		if (isPressed && PressHandler != null)
		{
			PressHandler(gameObject);
		}
	}
}
