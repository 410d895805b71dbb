/*
 * Fills one shop entry from a package Definition and handles its purchase button. SetupPackage
 * must run first: it stores the purchase key, wires the button's click delegate and copies icon,
 * quantity and price into the UI. A click buys the stored key when online, and otherwise shows a
 * connection-error popup built from localized strings.
 */
using UnityEngine;
using System.Collections;

public class ShopPackage : MonoBehaviour {

	[SerializeField]
	private UISprite icon;
	[SerializeField]
	private UILabel qtyLabel;
	[SerializeField]
	private UILabel priceLabel;
	[SerializeField]
	private ButtonTransponder purchaseBtn;
	
	private BuyUnit unitType = BuyUnit.Gems;
	private string packageKey = string.Empty;
	
	public void SetupPackage(Definition packageDef)
	{
		Definition packageInfo = packageDef;
		packageKey = packageInfo.GetAttributeValue("IAPkey");
		// Plain assignment replaces any earlier delegate, so calling SetupPackage again does not
		// stack purchase handlers.
		purchaseBtn.onClickButton = onClickPurchase;

		// Enum.Parse throws if the unitType attribute is missing or is not a BuyUnit member name.
		unitType = (BuyUnit)System.Enum.Parse(typeof(BuyUnit),packageInfo.GetAttributeValue("unitType"));
		icon.spriteName = packageInfo.GetAttributeValue("icon");
		icon.MakePixelPerfect();
		qtyLabel.text = packageInfo.GetAttributeValue("quantity");
		priceLabel.text = packageInfo.GetAttributeValue("price");
	}

	public void onClickPurchase()
	{
		if(Manager.NetworkEventManager.IsConnectedToInternet()) {
			Manager.M2Wrapper.PurchasePackage(packageKey);
		} else {
			Localization loc = Localization.instance;
			Hashtable popupAttributes = new Hashtable();
			popupAttributes.Add("PopupIcon", "UI_popup_icon_warning");
			popupAttributes.Add("Title", loc.Get("txt_ConnectionError"));
			popupAttributes.Add("Message", loc.Get("txt_NoInternetAccessError"));
			popupAttributes.Add("OKButtonLabel", loc.Get("txt_OK"));

			string popupDefKey = "1";
			Definition popupDef = new Definition(popupDefKey);
			popupDef.AttributeMap = popupAttributes;
			Manager.PopupManager.ShowPopup(null, popupDef);
		}
	}
}
