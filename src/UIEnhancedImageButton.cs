using UnityEngine;

public class UIEnhancedImageButton : UIImageButton
{
	/// <summary>
	/// The button's text, e.g. a stage number on the map.
	/// </summary>
	public UILabel lable;
}
