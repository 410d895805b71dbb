/*
 * Runs a cool-down button. Releasing it fills the fill sprite, shows the disabled sprite and
 * restarts every button in its cool-down group. While filling, Update drains fillAmount over
 * fillDuration seconds and then restores the normal sprite, and hover and press are ignored until
 * then.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Button that shows a filled cool-down sprite after it is released.
/// </summary>

[AddComponentMenu("NGUI/UI/Filled Image Button")]
[ExecuteInEditMode]
public class UIFilledButton : MonoBehaviour
{	
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string disabledSprite;
	public string pressedSprite;
	public bool allowPress = true;

	private UILabel label;

	public UIFilledSprite fillTarget;
	private float fillDuration;
	public bool filling = false;
	private List<UIFilledButton> coolDownGroup;

	public float FillDuration
	{
		set { fillDuration = value; }
		get { return fillDuration; }
	}

	public UILabel Label
	{
		get { return label; }
		set { label = value; }
	}

	public List<UIFilledButton> CoolDownGroup
	{
		set { coolDownGroup = value; }
		get { return coolDownGroup; }
	}

	public bool AllowPress
	{
		set { allowPress = value; }
		get { return allowPress; }
	}

	/// <summary>
	/// Removes the button from each other member's list and then from this one; the last removal
	/// comes after the loop because changing a list while foreach walks it throws.
	/// </summary>
	public void RemoveButtonInCoolDownGroup(UIFilledButton removeTarget)
	{
		foreach (UIFilledButton button in coolDownGroup)
		{
			if (button != removeTarget)
			{
				button.coolDownGroup.Remove(removeTarget);
			}
		}
		
		coolDownGroup.Remove(removeTarget);
	}

	void Awake()
	{
		if (target == null)
		{
			target = GetComponentInChildren<UISprite>();
		}

		if (fillTarget == null)
		{
			fillTarget = GetComponentInChildren<UIFilledSprite>();
		}

		filling = false;

		if (label == null)
		{
			label = GetComponentInChildren<UILabel>();
		}
	}
	
	void OnHover (bool isOver)
	{
		if (filling)
			return;

		if (target != null)
		{
			target.spriteName = isOver ? hoverSprite : normalSprite;
			target.MakePixelPerfect();
		}
	}
	
	/// <summary>
	/// This function is called by Unity when the mouse is pressed somewhere within the BoxCollider attached to this GameObject.
	/// Contrary to what the name suggests, this function is called both when the button becomes pressed, and when it's released.
	/// </summary>
	
	public void OnPress (  bool pressed  )
	
	{
		// Only a release starts the cool-down; a press down does nothing.
		if (filling || !allowPress)
			return;

		if (fillTarget !=null && !pressed){
			if (target != null)
			{
				target.spriteName = pressed ? pressedSprite : normalSprite;
				target.MakePixelPerfect();
			}
			
			filling = true;
			fillTarget.fillAmount = 1f;
			target.spriteName = disabledSprite;
			if (coolDownGroup != null)
			{
				for (int i = 0; i < coolDownGroup.Count; i++)
				{
					coolDownGroup [i].TriggerButton (true);
				}
			}
		}
	}

	void Update(){
		if ( filling ) {
			// Turns the fill into seconds left, subtracts the frame time and turns it back: with
			// fillDuration 2 and fillAmount 0.5, a 0.1 s frame gives (1 - 0.1) / 2 = 0.45.
			fillTarget.fillAmount = ( fillTarget.fillAmount * fillDuration - Time.deltaTime ) / fillDuration;
			// Clamping to zero lets the exact equality test below end the fill.
			fillTarget.fillAmount = Mathf.Max(fillTarget.fillAmount,0.0f);

			if ( fillTarget.fillAmount == 0) {
				filling = false;
				target.spriteName = normalSprite;
			}
		}
	}

	public void TriggerButton(bool trigger)
	{
		if (trigger)
		{
			filling = true;
			fillTarget.fillAmount = 1f;
			target.spriteName = disabledSprite;
		}
		else
		{
			filling = false;
			fillTarget.fillAmount = 0f;
			target.spriteName = normalSprite;
		}
	}

	/// <summary>
	/// Sets the duration on each group member, and on this button only if the group contains it.
	/// </summary>
	public void SetGroupFillDuration(float fillDuration){
		if ( coolDownGroup != null )
		{
			for ( int i = 0; i < coolDownGroup.Count; i++ )
			{
				coolDownGroup [i].FillDuration = fillDuration;
			}
		}
	}

	public void TriggerGroupButton(bool trigger)
	{
		if (coolDownGroup != null)
		{
			for (int i = 0; i < coolDownGroup.Count; i++)
			{
				coolDownGroup [i].TriggerButton (trigger);
			}
		}
	}
}
