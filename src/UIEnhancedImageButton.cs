// The game's own image button: NGUI's UIImageButton with the label that shows on it.
using UnityEngine;

public class UIEnhancedImageButton : UIImageButton
{
	/// <summary>
	/// The button's text, e.g. a stage number on the map.
	/// </summary>
	public UILabel lable;
}
