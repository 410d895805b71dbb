/*
 * Drives one purchase or upgrade button. SetupButton stores the item's configuration, definition
 * and level, and RefreshButton derives price, currency, lock and max-level state and redraws the
 * button from them. A click refreshes that state and then opens an upgrade popup. The popup's
 * answer either pays through UpgradeManager or, when the balance is short, opens the coin-transfer
 * or gem shop popup. After a successful upgrade, every UpgradeButton under the same panel is
 * refreshed, since the shared balance changes what each can afford; subclasses override
 * RefreshButton to add stat text and call the base first.
 */
using UnityEngine;
using System;
using System.Collections;

public class UpgradeButton : MonoBehaviour {
	/// <summary>
	/// X offsets used by subclasses to move the remaining icon and label when only one stat is
	/// shown.
	/// </summary>
	protected const float SINGLE_ATT_ICON_POS_X = -45;
	protected const float SINGLE_ATT_ICON_POS_Y = -4.5f;
	protected const float SINGLE_ATT_LABEL_POS_X = -6;
	protected const float SINGLE_ATT_LABEL_POS_Y = -4.4f;
	
	private const string KEY_BUY_UNIT 			= "buyUnit";
	private const string KEY_UPGRADE_PRICE 		= "upgradePrice";
	private const string KEY_UNLOCK_LEVEL 		= "unlockLevel";
	private const string KEY_UNLOCK_PRICE 		= "unlockPrice";
		
	#region Properties
	public UILabel ButtonLabel {
		get { return this.buttonLabel; }
		set { this.buttonLabel = value; }
	}
	#endregion
	
	private PurchaseType purType;

	/// <summary>
	/// Flags set by RefreshButton and read by OnClick and ConfirmUpgrade; they are only current
	/// right after a refresh.
	/// </summary>
	protected bool notEnoughCash;
	protected bool isLocked;
	protected bool isMaxLevel;
	
	private UpgradePopup upgradePopup;
	private UpgradeManager upgradeMgr;
	protected Configuration config;
	protected Definition def;
	/// <summary>
	/// -1 means the item is not owned yet; the button then offers a buy at the definition's unlock
	/// price instead of a level-up.
	/// </summary>
	protected int currentLevel;
	
	protected UITabHost tabHost;
	protected UIPanel buttonHolder;
	protected UILabel buttonLabel;
	
	protected BuyUnit buyUnit;
	
	public UISprite buyUnitSprite;
	public UILabel buyAmountLabel;
	public UISprite lockIcon;
	public UISprite upgradeIcon;
	public UILabel upgradeTitle;
	public UIImageButton upgradeButton;

	// Use this for initialization
	public void Awake () {
		upgradeMgr = Manager.UpgradeManager;
		buttonLabel = upgradeButton.GetComponentInChildren<UILabel>();
	}
		
	public virtual void SetupButton(UIPanel buttonHolder, PurchaseType type, Configuration config, Definition def, int currentLevel) {
		tabHost = NGUITools.FindInParents<UITabHost>(gameObject);
		this.buttonHolder = buttonHolder;
		purType = type;
		this.config = config;
		this.def = def;
		this.currentLevel = currentLevel;
		
		// tutorial 
		if(Manager.UpgradeManager.AutoUnlock(purType, config, def)) {
			// If first creature upgrade in tutorial,  auto unlock. Do not confirm.
			this.currentLevel = int.Parse(Manager.UserProfileManager.GetSelectedProfile().GetCurrectLevel(config, def.Key).LevelNum);
		}
		
		lockIcon.enabled = false;
		RefreshButton();
		
	}
	
	public virtual void RefreshButton() {
		notEnoughCash = false;
		isLocked = false;
		isMaxLevel = false;
		
		buyAmountLabel.color = Color.white;
		buttonLabel.text = Localization.instance.Get("txt_LevelUp");
		
		// Defaults come from the base definition. An absent buyUnit becomes "0", which Enum.Parse
		// turns into the BuyUnit value 0, and an absent unlockPrice becomes 0.
		string utVal = (def.AttributeMap[KEY_BUY_UNIT] == null) ? "0" : def.AttributeMap[KEY_BUY_UNIT].ToString();
		int price = (def.AttributeMap[KEY_UNLOCK_PRICE] == null) ? 0 : int.Parse(def.AttributeMap[KEY_UNLOCK_PRICE].ToString());
		
		// This is fetched even for level -1 and dereferenced below in that case, so the
		// configuration must return a non-null level for -1 too.
		ObjectLevelDefinition specificLevel = config.GetSpecificLevel(def.Key, currentLevel);

		if(currentLevel != -1) {
			utVal = specificLevel.GetAttributeValue(KEY_BUY_UNIT);

			// A level priced "Max" keeps the earlier price; the max-level check below then
			// replaces the shown amount.
			if(!specificLevel.GetAttributeValue(KEY_UPGRADE_PRICE).Equals("Max")) {
				price = int.Parse(specificLevel.GetAttributeValue(KEY_UPGRADE_PRICE));			
			}
		} else {
			buttonLabel.text = Localization.instance.Get("txt_Buy");
		}
		
		buyUnit = (BuyUnit)System.Enum.Parse(typeof(BuyUnit), utVal);
		buyUnitSprite.spriteName = (buyUnit == BuyUnit.Coins) ? "icon_gold" : "icon_gem";
		buyUnitSprite.MakePixelPerfect();
		
		buyAmountLabel.text = price.ToString();
		
		if(Manager.UpgradeManager.IsLocked(purType, def)) {
			isLocked = true;
			lockIcon.enabled = true;
			
			buttonLabel.text = Localization.instance.Get("txt_Lock");
			upgradeButton.normalSprite = "bt_blue_frame_disable";
			upgradeButton.hoverSprite = "bt_blue_frame_disable";
			upgradeButton.pressedSprite = "bt_blue_frame_disable";
			upgradeButton.target.spriteName = "bt_blue_frame_disable";
		}
		
		// Max is reached when the level index is past the defined levels (e.g. 5 levels and
		// currentLevel 5), or when an owned level's price reads "Max".
		if(def.LevelArray.Count <= currentLevel || (specificLevel.LevelNum != "-1" && specificLevel.GetAttributeValue(KEY_UPGRADE_PRICE).Equals("Max"))) {
			isMaxLevel = true;
			
			buyAmountLabel.text = Localization.instance.Get("txt_Max");
			buttonLabel.text = Localization.instance.Get("txt_MaxLevel");
			buyUnitSprite.enabled = false;
			
			upgradeButton.normalSprite = "bt_blue_frame_disable";
			upgradeButton.hoverSprite = "bt_blue_frame_disable";
			upgradeButton.pressedSprite = "bt_blue_frame_disable";
			upgradeButton.target.spriteName = "bt_blue_frame_disable";
		}
		
		upgradeIcon.spriteName = (string)def.AttributeMap["icon"];
		upgradeTitle.text = Localization.instance.Get(def.GetAttributeValue("name"));
							
		UserProfile user = Manager.UserProfileManager.GetSelectedProfile();
		// The balance compared depends on the currency: coins for BuyUnit.Coins, gems otherwise.
		int cash = (buyUnit == BuyUnit.Coins) ? user.Coins : user.Gems;
		if(cash < price) {
			notEnoughCash = true;
			if(!isMaxLevel)
				buyAmountLabel.color = Color.red;
		}	
		
		if(tabHost != null && tabHost.CurrentTab.Panel != buttonHolder) {
			// Layer 2 is Unity's built-in Ignore Raycast layer, so a button on a tab that is not
			// showing does not receive touches.
			gameObject.layer = 2;
		}
	}
	
	public void OnClick() {
		// Refreshing first makes the flags match the current balance, which may have changed since
		// the last refresh.
		RefreshButton();
		
		if(tabHost != null && tabHost.CurrentTab.Panel != buttonHolder) return;
		
		if(isLocked)
			return;
		
		if(isMaxLevel)
			return;
		
		if(notEnoughCash && 
			!isMaxLevel) {
			// Both paths open the same popup; a short balance is handled later in ConfirmUpgrade.
			upgradePopup = (UpgradePopup)Manager.PopupManager.ShowPopup(PopupType.Upgrade, ConfirmUpgrade, config, def);
			return;
		}
		
		upgradePopup = (UpgradePopup)Manager.PopupManager.ShowPopup(PopupType.Upgrade, new PopupController.PopupHandler(ConfirmUpgrade), config, def);
	}
	
	public virtual void ClickUpgrade() {
		
		// Only a true result from Upgrade updates the level, refreshes the peer buttons, plays the
		// sound and logs the event.
		if(upgradeMgr.Upgrade(purType, config, def.Key)) {
			if(purType == PurchaseType.Hero)
				Manager.M2Wrapper.CompleteAction("1stUpgradeHero");
			
			// The new level is read back from the profile rather than incremented locally.
			currentLevel = int.Parse(Manager.UserProfileManager.GetSelectedProfile().GetCurrectLevel(config, def.Key).LevelNum);
			RefreshPeerButton();
			Manager.Audio.SoundControl.PlaySFX((int)SoundControl.UpgradeSFX.PurchaseSuccess);
			
			Muneris.LogEventParams("[" + Manager.UserProfileManager.GetSelectedProfile().GameMode + "] Upgrade " + Enum.GetName(typeof(PurchaseType), purType),
				new object[] { "ID", def.Key, "ToLevel", currentLevel });
		}
	}
	
	protected void RefreshPeerButton() {
		UpgradeButton[] buttons = buttonHolder.gameObject.GetComponentsInChildren<UpgradeButton>();
		foreach(UpgradeButton btn in buttons) {
			btn.RefreshButton();
		}
	}
	
	private void ConfirmUpgrade(PopupResponse response) {
		switch(response) {
			case PopupResponse.Confirm:
				if(notEnoughCash) {
					// A coin shortfall opens the Transfer popup and a gem shortfall the Shop
					// popup; both report back to OnShopPopupClose, and no upgrade is made here.
					upgradePopup.SkipAnimation = true;
					if(buyUnit == BuyUnit.Coins) {
						Manager.PopupManager.ShowPopup(PopupType.Transfer, new PopupController.PopupHandler(OnShopPopupClose), null, null);	
					} else {
						Manager.PopupManager.ShowPopup(PopupType.Shop, new PopupController.PopupHandler(OnShopPopupClose), null, null);	
					}
					
					break;
				}
			 
				// Pay & Upgrade
				ClickUpgrade();
				break;
			case PopupResponse.Cancel:
				break;
			case PopupResponse.Close:
				// Do nothing
				break;
		}
	}
	
	public void OnShopPopupClose(PopupResponse response) {
		switch(response) {
			case PopupResponse.Confirm:
				if(tabHost != null) {
					// A confirmed shop or transfer popup makes the tab host refresh its current
					// tab, so its buttons are redrawn against the new balance.
					tabHost.RefreshCurrentTab();
				}
				
				break;
			case PopupResponse.Cancel:
				break;
			case PopupResponse.Close:
				break;
		}
	}
	
	private void ShowWarningPopup() {
		Localization loc = Localization.instance;
		Hashtable attMap = new Hashtable();
		
		// The currency is read from the sprite name RefreshButton set, where icon_gold means
		// coins.
		if(buyUnitSprite.spriteName == "icon_gold") {
			attMap.Add("Title", loc.Get("txt_NotEnoughCoinTitle"));
			attMap.Add("Message", loc.Get("txt_NotEnoughCoinMsg"));
		} else {
			attMap.Add("Title", loc.Get("txt_NotEnoughGemsTitle"));
			attMap.Add("Message", loc.Get("txt_NotEnoughGemsMsg"));
		}
		
		attMap.Add("PopupIcon", "UI_popup_icon_warning");
		attMap.Add("OKButtonLabel", loc.Get("txt_OK"));
		
		string key = ((int)PopupType.Massage).ToString();
		Definition def = new Definition(key);
		def.AttributeMap = attMap;
	 	Manager.PopupManager.ShowPopup(null, def);
	}
}
