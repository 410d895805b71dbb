/*
 * Offers a single energy potion item in the lobby. On Start it hides itself when the player owns
 * none or when PvpPoint already equals its maximum. A click opens a Yes/No message popup naming
 * the item and showing the owned count. Confirming adds the item's affectedValue to PvpPoint,
 * subtracts one from the stored count, saves the counts and hides the object. Cancel and Close
 * leave everything unchanged.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class UseEnergyItem : MonoBehaviour {
	/// <summary>
	/// Internal key used both for the item config lookup and for the owned-count entry.
	/// </summary>
	public const string KEY_ENERGY = "CI20_EPPotion";
	
	#region Editor
	[SerializeField] private UISprite backgoundImage;
	#endregion
	
	#region Variables
	private Definition itemDef;	
	private bool isVisible = true;
	#endregion
	
	#region Property
	public bool Visible {
		get {
			return isVisible;
		} set {
			if (gameObject != null) {
				gameObject.active = value;
			}
			backgoundImage.enabled = false;
			isVisible = value;
		}
	}
	#endregion
	
	public void Start() {
		itemDef = Manager.ItemConfig.GetDefinitionByInternalKey(KEY_ENERGY);
		// The item stays visible only when at least one is owned and PvpPoint is not exactly at
		// PVP_POINT_MAX.
		if (Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty[KEY_ENERGY] < 1 || Manager.UserProfileManager.PvpPoint == UserProfileManager.PVP_POINT_MAX) {
			Visible = false;
		}
	}
	
	public void OnClick() {
		Localization local = Localization.instance;
		// The count shown in the popup is read when the button is clicked, through the
		// definition's key.
		int itemQty = Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty[itemDef.Key];

		Hashtable tokens = new Hashtable();
		tokens.Add("Title", local.Get("txt_UseEnergy") + local.Get((string) itemDef.AttributeMap["name"]) + "?");
		tokens.Add("Message", "x " + itemQty);
		tokens.Add("MessagePosition", "20,-25");
		tokens.Add("MessageLineWidth", "200");
		tokens.Add("MessagePivot", System.Enum.GetName(typeof(UIWidget.Pivot), UIWidget.Pivot.Left));
		tokens.Add("MessageIcon", itemDef.AttributeMap["icon"]);
		tokens.Add("OKButtonLabel", local.Get("txt_Yes"));
		tokens.Add("CancelButtonLabel", local.Get("txt_No"));
		
		// The popup definition's key is the numeric popup type (the message popup), and its
		// attribute map carries the text and layout tokens.
		string key = ((int) PopupType.Massage).ToString();
        Definition def = new Definition(key);
		def.AttributeMap = tokens;
        Manager.PopupManager.ShowPopup(PressUserEnergyPopup, def);
	}
	
	public void PressUserEnergyPopup(PopupResponse response) {
		switch (response) {
			case PopupResponse.Confirm:
				// Parsed with the invariant culture, so "2.5" reads as 2.5 in any locale; an
				// affectedValue of "10" adds exactly 10, and no cap is applied here.
				Manager.UserProfileManager.PvpPoint += float.Parse(itemDef.GetAttributeValue("affectedValue"), CultureInfo.InvariantCulture);
				Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty[itemDef.Key]--;
				Manager.UserProfileManager.GetSelectedProfile().SaveBeforeGameItemQty();
				Visible = false;
			break;

			case PopupResponse.Cancel:
			break;

			case PopupResponse.Close:
			break;
		}
	}
	
}
