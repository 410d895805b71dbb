/*
 * Opens the serialized popup type on click, and when that popup closes with Confirm or Close it
 * refreshes the tab host's current tab; Cancel leaves it alone.
 */
using UnityEngine;

public class BuyButton:MonoBehaviour
{
	[SerializeField]
	private PopupType popup; 

	[SerializeField]
	UITabHost tabHost;

	public virtual void OnClick()
	{		
		Manager.PopupManager.ShowPopup(popup, OnShopPopupClose, null, null);
	}

	public void OnShopPopupClose(PopupResponse response)
	{
		switch (response)
		{
			case PopupResponse.Confirm:
				if (tabHost != null)
					tabHost.RefreshCurrentTab();
				break;
			
			case PopupResponse.Cancel:
				break;
			
			case PopupResponse.Close:
				if (tabHost != null)
					tabHost.RefreshCurrentTab();
				break;
		}
	}
}
