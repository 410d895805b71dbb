using UnityEngine;

using HutongGames.PlayMaker.Actions;
using System.Globalization;

/// <summary>
/// Summon button class.
/// </summary>
/// <remarks>
/// <para>Manage Between UI and Summon Event</para> 
/// </remarks>
public class SummonButton : MonoBehaviour {
	
	public delegate void SummonHandler(GameObject ally);
	public SummonHandler summonHandler;

	/// <summary>
	/// The summon index.
	/// </summary>
	public int summonIndex = -1;
	/// <summary>
	/// The cool down timer index.
	/// </summary>
	public int coolDownTimerIndex;
	public float coolDownTime;
	public string buttonOnImageName = string.Empty;
	public string buttonOffImageName = string.Empty; 
	
	protected UIFilledButton filledButton;
	public UILabel label;
	
	protected string originalText;
	
	public SummonControl summonControl;
	
	private bool isEmpty = false;
	
	/// <summary>
	/// Gets or sets the index of the summon.
	/// </summary>
	/// <value>
	/// The index of the summon.
	/// </value>
	public int SummonIndex
	{
		get{return summonIndex;}
		set{summonIndex = value;}
	}
	
	public UIFilledButton FilledButton
	{
		get{ return filledButton;	}
		set{ filledButton = value;}
	}

	public virtual void Awake ()
	{
		filledButton = GetComponent<UIFilledButton>();
		//set fill button's CoolDownGroup
		filledButton.CoolDownGroup = new System.Collections.Generic.List<UIFilledButton>(transform.parent.GetComponentsInChildren<UIFilledButton>());
		
		if (filledButton.Label == null) {
			filledButton.Label = GetComponentInChildren<UILabel>();
		} 
		filledButton.Label.text = string.Empty;
		originalText = filledButton.Label.text;
	}
	
	public virtual void DisableButton (bool disable)
	{
		if (disable) {
			filledButton.normalSprite = buttonOffImageName;
			filledButton.hoverSprite = buttonOffImageName;
		}
		else
		{
			filledButton.normalSprite = buttonOnImageName;
			filledButton.hoverSprite = buttonOnImageName;
		}
		
		filledButton.target.spriteName = filledButton.normalSprite;
		
		//util now, seems need to manually resize sprite to original pix for NGUI bug
		filledButton.target.MakePixelPerfect();
	}

	public virtual void LockButton(){
		
		// Clearing the index, together with the deactivated object, stops a locked slot from
		// summoning.
		summonIndex = -1;
		filledButton.normalSprite = "icon_lock";
		filledButton.hoverSprite = filledButton.normalSprite;
		filledButton.pressedSprite = filledButton.normalSprite;
		filledButton.disabledSprite = filledButton.normalSprite;
		filledButton.target.spriteName = filledButton.normalSprite;
		
		//for NGUI bugs resize sprite's size from target;
		filledButton.target.MakePixelPerfect();
		
		gameObject.active = false;
	}

	public virtual void EmptyButton(){

		summonIndex = -1;
		
		filledButton.normalSprite = "icon_empty";
		filledButton.hoverSprite = filledButton.normalSprite;
		filledButton.pressedSprite = filledButton.normalSprite;
		filledButton.disabledSprite = filledButton.normalSprite;
		filledButton.target.spriteName = filledButton.normalSprite;
			
		//for NGUI bugs resize sprite's size from target;
		filledButton.target.MakePixelPerfect();
		
		// isEmpty blocks SummonUnit for good; nothing shown sets it back to false.
		isEmpty = true;
	}

	/// <summary>
	/// Setups the button.
	/// </summary>
	/// <param name='unitDef'>
	/// Unit def.
	/// </param>
	public virtual void SetupButton (Definition unitDef)
	{	
		if (unitDef.GetAttributeValue("icon") != null)
		{
			buttonOnImageName = unitDef.GetAttributeValue("icon");
			
			buttonOffImageName = unitDef.GetAttributeValue("icon") + "_off";
		}

		filledButton.normalSprite = buttonOnImageName;
		filledButton.hoverSprite = filledButton.normalSprite;
		filledButton.disabledSprite = filledButton.normalSprite;
		filledButton.pressedSprite = filledButton.normalSprite;
		filledButton.target.spriteName = filledButton.normalSprite;
		//for NGUI bugs resize sprite's size from target;
		filledButton.target.MakePixelPerfect();
		
		// The MP cost is shown as raw definition text, not parsed.
		label.text = unitDef.GetAttributeValue("requireMP");
		//cooldown time:
		coolDownTime = float.Parse(unitDef.GetAttributeValue("coolDownTime"), CultureInfo.InvariantCulture);

	}

	public virtual void FixedUpdate () {

	}

	/// <summary>
	/// Raises the button click event.
	/// </summary>
	public virtual void OnClick ()
	{
			SummonUnit();    
	}
	
	/// <summary>
	/// Summons the unit.
	/// </summary>
	/// <returns>
	/// The unit.
	/// </returns>
	public GameObject SummonUnit(){
		// Returns null when disabled, empty or without a SummonControl, and also when the control
		// refuses the summon.
		if (enabled && !isEmpty && summonControl != null)
		{
			GameObject unit = summonControl.PressedSummonButton(summonIndex, coolDownTimerIndex);
			
			if(unit != null && summonHandler != null)
			{
				summonHandler.Invoke(unit);
			}
			return unit;
		}
		return null;
	}
}
