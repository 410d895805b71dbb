/*
 * Connects one hero skill slot to its UIFilledButton. SetupButton takes the icon and cooldown from
 * the skill Definition and leaves the button full, unpressable and drawn off. DisableButton and
 * LockButton switch its appearance, and a click asks HeroControl to fire the skill. A fired skill
 * sets the fill duration from the hero's cooldown timer and notifies skillActivedHandler with
 * spIndex. Every method uses filledButton, which Start fetches, so Start must run before them.
 */
using UnityEngine;

using HutongGames.PlayMaker.Actions;
using System.Globalization;

/// <summary>
/// Skill button class.
/// </summary>
/// <remarks>
/// <para>Manage Between UI and heroSkill</para> 
/// </remarks>
public class SkillButton : MonoBehaviour, System.IComparable<SkillButton>
{	
	public delegate void SkillActivedHandler(int spIdx);
	public SkillActivedHandler skillActivedHandler;
	
	public Color ButtonOffColor = new Color(0.7f,0.7f,0.7f);
	public Color ButtonOnColor = new Color(1,1,1);
	public int buttonIndex;
	public int spIndex;
	public string buttonOnImageName = "icon_skill_on";
	public string buttonOffImageName = "icon_skill_off";
	
	private UIFilledButton filledButton;
	[SerializeField]
	protected UISprite bg;
	[SerializeField]
	protected UISprite debuffIcon;
	[SerializeField]
	protected TweenAlpha debuffTweenAlpha;
	
	private string originalText;
	
	public HeroControl heroControl;
	
	public bool demoSkill;
	
	public UIFilledButton FilledButton {
		get{  return filledButton;}
		set{  filledButton = value;}
	}
	
	public void Start ()
	{
		filledButton = GetComponent<UIFilledButton>();
		filledButton.Label.text = string.Empty;
		originalText = filledButton.Label.text;
	}
	
	/// <summary>
	/// Setups the skill button.
	/// </summary>
	/// <param name='spDef'>
	/// Sp def.
	/// </param>
	/// <param name='spIndex'>
	/// Sp index.
	/// </param>
	public virtual void SetupButton (Definition spDef, int spIndex)
	{
		if (spDef.GetAttributeValue("icon") != null)
		{
			buttonOnImageName = spDef.GetAttributeValue("icon");
			// The off sprite is the icon name plus "_off", e.g. "skill_a" gives "skill_a_off";
			// without an icon attribute the public default names stay.
			buttonOffImageName = spDef.GetAttributeValue("icon") + "_off";
		}
		
		this.spIndex = spIndex;
		filledButton.normalSprite = buttonOnImageName;
		filledButton.hoverSprite = filledButton.normalSprite;
		filledButton.pressedSprite = filledButton.normalSprite;
		filledButton.disabledSprite = filledButton.normalSprite;
		filledButton.target.spriteName = filledButton.normalSprite;
		
		// get skill cool down time
		if (spDef.GetAttributeValue("attackCoolDown") != null)
		{
			// Invariant culture makes "2.5" parse as 2.5 whatever the device locale; a missing
			// attribute falls back to 1.0.
			filledButton.FillDuration = float.Parse((string)spDef.AttributeMap["attackCoolDown"], CultureInfo.InvariantCulture);

		}
		else
		{
			filledButton.FillDuration = 1.0f;
		}		
		
		filledButton.fillTarget.fillAmount = 1;
		filledButton.AllowPress = false;
		DisableButton(true);
		
	}
	
	/// <summary>
	/// Disables the button.
	/// </summary>
	/// <param name='disable'>
	/// Disable.
	/// </param>
	public void DisableButton (bool disable)
	{
		// Demo skills keep the on color and sprite even when asked to disable.
		if (disable && !demoSkill)
		{
			filledButton.target.color = ButtonOffColor;
			ApplySpriteToButton(buttonOffImageName);
		}
		else
		{
			filledButton.target.color = ButtonOnColor;
			ApplySpriteToButton(buttonOnImageName);
		}
	}
	
	/// <summary>
	/// Locks the button.
	/// </summary>
	public void LockButton(){
		
		filledButton.fillTarget.fillAmount = 0;
		ApplySpriteToButton ("icon_lock");
		
		filledButton.enabled = false;
		// UnLockButton re-enables the component and object but keeps the lock sprite until
		// DisableButton or SetupButton sets another.
		gameObject.active = false;
	}
	
	/// <summary>
	/// Uns the lock button.
	/// </summary>
	public void UnLockButton(){
		filledButton.enabled = true;
		gameObject.active = true;
	}
	
	protected void HideIcon()
	{
		filledButton.enabled = false;
		filledButton.target.enabled = false;
		filledButton.fillTarget.enabled = false;
	}
	
	public void PlayDebuffEffect(bool trigger){
	}
	
	/// <summary>
	/// Applies the sprite to button.
	/// </summary>
	/// <param name='spriteName'>
	/// Sprite name.
	/// </param>
	void ApplySpriteToButton (string spriteName)
	{
		filledButton.normalSprite = spriteName;
		filledButton.hoverSprite = filledButton.normalSprite;
		filledButton.disabledSprite = filledButton.normalSprite;
		filledButton.pressedSprite = filledButton.normalSprite;
		filledButton.target.spriteName = filledButton.normalSprite;
		// MakePixelPerfect resets the widget to the new sprite's pixel size.
		filledButton.target.MakePixelPerfect();
	}

	public void OnClick ()
	{
		TriggerSkill();
	}
	
	public int CompareTo (SkillButton other)
	{
		// Orders buttons by buttonIndex ascending, e.g. for List.Sort.
		return buttonIndex.CompareTo(other.buttonIndex);
	}
	
	public  void TriggerSkill ()
	{
		if (heroControl != null)
		{
			// PressedSkillButton reports whether the skill fired; the cooldown timer array is
			// indexed by the same spIndex.
			bool triggerSkill = heroControl.PressedSkillButton(spIndex);
			
			if (triggerSkill)
			{
                // Read after the press is accepted, so the fill runs for the hero's current
                // cooldown for this skill.
                filledButton.FillDuration = heroControl.SpCoolDownTimer[spIndex];
				if(skillActivedHandler != null)
				{
					skillActivedHandler.Invoke(spIndex);
				}
			}

			//else if the cool down time is over, trigger filledButton manually
			else if(heroControl.SpCoolDownTimer[spIndex] <= 0)
			{
				filledButton.TriggerButton (false);
			}
		}
	}
}
