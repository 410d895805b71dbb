/*
 * Asks through a warning popup whether to restore the selected hero's default profile. On
 * confirmation it restores the profile, reloads it and redraws the linked profile panel.
 */
using UnityEngine;
using System.Collections;

public class ResetButton : MonoBehaviour
{
	[SerializeField]
	private UserProfilePanel userProfielPanel;
    public void OnPress(bool isPressed)
    {
        if (!isPressed)
        {
            // Ignore when the mouse or key was released
            return;
        }
		ShowResetWarningPoup();
    }
	
	public void ShowResetWarningPoup()
	{
        // The popup reads its title, message, button labels and icon from this table, which is
        // attached as the definition's attribute map; the definition id is the popup type's
        // numeric value.
        Hashtable warningHt = new Hashtable();
        warningHt.Add("Title", Localization.instance.Get("txt_Reset"));
        warningHt.Add("Message", Localization.instance.Get("txt_RestoreProfileMsg"));
        warningHt.Add("OKButtonLabel", Localization.instance.Get("txt_Yes"));
        warningHt.Add("CancelButtonLabel", Localization.instance.Get("txt_No"));
        warningHt.Add("PopupIcon", "UI_popup_icon_warning");

        string id = ((int)PopupType.Massage).ToString();
        Definition popupDef = new Definition(id);
        popupDef.AttributeMap = warningHt;
        
		Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(PressResetWarningPopup), popupDef);	
	}
	
	private void PressResetWarningPopup(PopupResponse response)
	{
		switch(response)
		{
		case PopupResponse.Confirm:
			Manager.UserProfileManager.RestoreDefaultProfile(Manager.UserProfileManager.GetSelectedProfile().HeroKey);
			Manager.UserProfileManager.GetSelectedProfile().ReloadUserProfile();
			if(userProfielPanel != null){
				// The panel index comes from the hero name: "Hero2" drops its first four
				// characters to give "2", which is parsed and lowered to index 1.
				userProfielPanel.SetupUserProfile(int.Parse(Manager.UserProfileManager.GetSelectedHero().Substring(4))-1);		
			}
			break;
		case PopupResponse.Cancel: break;
		case PopupResponse.Close: break;
		}
	}
}
