/*
 * When its OnClick method is called, shows a localized message popup with a warning icon and an OK
 * label announcing the tutorial. TutorialResponse receives the result, and none of its cases take
 * any action.
 */
using UnityEngine;
using System.Collections;

public class TutorialButton : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	}
	
	private void TutorialResponse(PopupResponse response)
	{
		switch(response)
		{
		case PopupResponse.Confirm:
			break;
		case PopupResponse.Cancel:
			break;
		case PopupResponse.Close:
			break;
		}
	}
	private void OnClick()
	{
		Hashtable popupParams = new Hashtable();		
		popupParams.Add("Title", " ");
		popupParams.Add("Message", Localization.instance.Get("txt_StartTutorial"));
		popupParams.Add("OKButtonLabel", Localization.instance.Get("txt_OK"));
		popupParams.Add("PopupIcon", "UI_popup_icon_warning");
		
		string id = ((int)PopupType.Massage).ToString();
		Definition def = new Definition(id);
		def.AttributeMap = popupParams;
		Manager.PopupManager.ShowPopup(TutorialResponse, def);
	}
}
