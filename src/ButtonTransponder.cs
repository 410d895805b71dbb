using UnityEngine;

/// <summary>
/// Button transponder for bridging non-ngui component to UIButtonMessage-like button event dispatcher.
/// You can receive button events by assigning delegates,
/// or with your own receiver object and message call.
/// </summary>
public class ButtonTransponder : MonoBehaviour	
{

	/// <summary>
	/// byDelegate calls the assigned delegates; byMessage sends msgCall to msgReceiver.
	/// </summary>
	public enum ButtonMode
	{
		byDelegate,
		byMessage
	}
	
	public enum ButtonAction
	{
		onClick,
		onPress,
		onRelease
	}
	
	public delegate void ButtonReceiver();
	
	public ButtonMode mode;
	public ButtonAction trigger;
	public GameObject	msgReceiver;
	
	public string msgCall = string.Empty;
	public ButtonReceiver	onClickButton;
	public ButtonReceiver	onPressButton;
	public ButtonReceiver	onRelessButton;
	
	public void OnClick ()	
	{
		if (mode == ButtonMode.byDelegate)
		{
			if (onClickButton != null)
				onClickButton();
		}
		else if (mode == ButtonMode.byMessage)
			sendMsg(ButtonAction.onClick);
	}

	/// <summary>
	/// A release fires the release receiver and a press down fires the press receiver, in both
	/// modes.
	/// </summary>
	public void OnPress( bool isPressed )
	{
		if (!isPressed)
		{
			if (mode == ButtonMode.byDelegate)
			{
				if (onRelessButton != null)
					onRelessButton();
			}
			else if (mode == ButtonMode.byMessage)
				sendMsg(ButtonAction.onRelease);
		}
		else
		{
			if (mode == ButtonMode.byDelegate)
			{
				if (onPressButton != null)
					onPressButton();
			}
			else if (mode == ButtonMode.byMessage)
				sendMsg(ButtonAction.onPress);
		}
	}
	
	
	private void sendMsg ( ButtonAction action )
	{
		// A message is sent only when the action matches trigger and both receiver and method name
		// are set.
		if (trigger == action && msgReceiver != null && msgCall != string.Empty)
			msgReceiver.SendMessage(msgCall, this, SendMessageOptions.DontRequireReceiver);
	}
	
}
