/*
 * Binds one consumable item slot to a UIFilledButton that shares a cooldown group with its sibling
 * buttons. SetupButton shows the profile's quantity and the on or off look, and a click asks
 * ItemControl to use the item. A successful use starts the cooldown on every button in the group
 * with ItemControl's cooldown and re-reads the quantity; at zero, it drops this button from the
 * group. Locked and empty slots are also removed, so other slots' uses no longer cool them down.
 * Awake fetches the profile and button, so it must precede SetupButton and OnClick.
 */
using UnityEngine;
using HutongGames.PlayMaker.Actions;

using System;

public class SlotItemButton : MonoBehaviour, IComparable<SlotItemButton> {
	
	public delegate void SlotItemHandler(string itemKey);
	public SlotItemHandler slotItemHandler;
	private string itemKey;
	private int itemKeyQty;
	private ItemControl itemControl;

	public int buttonIndex;
	protected UIFilledButton filledButton;
	private string buttonOnImageName;
	private string buttonOffImageName;
	protected string originalText;

	public Color ButtonOffColor = new Color(0.7f,0.7f,0.7f);
	public Color ButtonOnColor = new Color(1,1,1);
    public bool demoItem;
	private UserProfile userProfile;

	public string ItemKey {
		get{ return itemKey;}
		set{ itemKey = value;}
	}

	public UIFilledButton FilledButton {
		get{ return filledButton;}
		set{ filledButton = value;}
	}

	public ItemControl ItemControl {
		get{ return itemControl;}
		set{ itemControl = value;}
	}

	public void Awake (){
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
		filledButton = GetComponent<UIFilledButton>();
		//set fill button's CoolDownGroup
		filledButton.CoolDownGroup = new System.Collections.Generic.List<UIFilledButton>(transform.parent.GetComponentsInChildren<UIFilledButton>());
		
		// Falls back to the first child UILabel when none is assigned; the label is then cleared.
		if (filledButton.Label == null) {
			filledButton.Label = GetComponentInChildren<UILabel>();
		} 
		filledButton.Label.text = string.Empty;
		//clear fill amount
		filledButton.fillTarget.fillAmount = 0;

		originalText = filledButton.Label.text;
	}

	public void Update(){
	}

	/// <summary>
	/// Locks the button.
	/// </summary>
	public void LockButton(){
		filledButton.Label.text = "0";
		filledButton.normalSprite = "icon_lock";
		filledButton.hoverSprite = filledButton.normalSprite;
		filledButton.pressedSprite = filledButton.normalSprite;
		filledButton.disabledSprite = filledButton.normalSprite;
		filledButton.target.spriteName = filledButton.normalSprite;
		
		filledButton.enabled = false;
		
		//remove this button from cachedButtonGp
		filledButton.RemoveButtonInCoolDownGroup(filledButton);
		
		gameObject.active = false;
	}

	/// <summary>
	/// Setups the button.
	/// </summary>
	/// <param name='itemDef'>
	/// Item def.
	/// </param>
	public void SetupButton (Definition itemDef)
	{
		itemKey = itemDef.Key;
		if(demoItem)
		{
			// Demo slots show a quantity of 1 without reading the profile.
			itemKeyQty = 1;
		}
		else
		{
			itemKeyQty = userProfile.InGameItemQty [itemKey];
		}

		filledButton.Label.text = itemKeyQty.ToString();
		//set icon
		if (itemDef.GetAttributeValue("icon") != null)
		{
			buttonOnImageName = itemDef.GetAttributeValue("icon");
			buttonOffImageName = itemDef.GetAttributeValue("icon") + "_off";
		}
		
		// An empty slot cannot be pressed, is drawn off and leaves the group, so using another
		// item starts no cooldown on it.
		if (itemKeyQty == 0) {
			filledButton.AllowPress = false;
			filledButton.normalSprite = buttonOffImageName;
            filledButton.target.color = ButtonOffColor;
			
			//remove this button from cachedButtonGp
			filledButton.RemoveButtonInCoolDownGroup(filledButton);
			
		}
		else
		{
			filledButton.target.color = ButtonOnColor;
			filledButton.normalSprite = buttonOnImageName;
		}
		
		// The fill overlay gets the same sprite as the button so both layers match.
		filledButton.fillTarget.spriteName = filledButton.normalSprite;
		filledButton.hoverSprite = filledButton.normalSprite;
		filledButton.disabledSprite = filledButton.normalSprite;
		filledButton.pressedSprite = filledButton.normalSprite;
		filledButton.target.spriteName = filledButton.normalSprite;
		
		//util now, seems need to manually resize sprite to original pix for NGUI bug
		filledButton.target.MakePixelPerfect();
	}

	public void OnClick ()
	{
        Debug.Log (name);
		// enabled is this component's own flag; a disabled or demo slot skips the use but still
		// reaches the handler below.
		if (enabled) {
			
			if(itemControl != null && !demoItem)
			{
				bool triggerItem = itemControl.PressedItemButton (itemKey);
				if (triggerItem) {
					
					//start all buttons cool down
					filledButton.TriggerGroupButton(true);
					filledButton.SetGroupFillDuration(itemControl.ItemCoolDown);
					
					// Quantity is re-read from the profile rather than counted down here.
					itemKeyQty = userProfile.InGameItemQty[itemKey];
					filledButton.Label.text = itemKeyQty.ToString();
                    if (itemKeyQty <= 0)
                    {
                        DisableButton(true);
						//remove this button from cachedButtonGp
						filledButton.RemoveButtonInCoolDownGroup(filledButton);
                    }
				}
				else
				{
					// A refused use only plays the error sound; quantity and cooldown stay as they
					// were.
					Manager.Audio.SoundControl.PlaySFX((int)SoundControl.InGameSFX.Error);
				}
			}
			
		}
		
		// Runs on every click, whether or not the item was used.
		if(slotItemHandler != null)
		{
			slotItemHandler.Invoke(itemKey);
		}
	}
	
	/// <summary>
	/// Disables the button.
	/// </summary>
	/// <param name='disable'>
	/// Disable.
	/// </param>
	public void DisableButton (bool disable)
	{
		// Only the normal and hover sprites change; demo items keep the on look.
		if (disable && !demoItem) {
			filledButton.normalSprite = buttonOffImageName;
			filledButton.hoverSprite = buttonOffImageName;
            filledButton.target.color = ButtonOffColor;
		}
		else
		{
			filledButton.normalSprite = buttonOnImageName;
			filledButton.hoverSprite = buttonOnImageName;
			filledButton.target.color = ButtonOnColor;
		}
		
		filledButton.target.spriteName = filledButton.normalSprite;
	}
	
	
	public int CompareTo (SlotItemButton other)
	{
		return buttonIndex.CompareTo(other.buttonIndex);
	}
}
