/*
 * Shows one buyable item. RefreshButton reads its price, currency and unlock level from the
 * definition and locks it until the player's furthest stage reaches that level. It shows the held
 * count and turns the price red when funds fall short. A click buys one unit through the upgrade
 * manager.
 */
using UnityEngine;

public class UpgradeItemButton : UpgradeButton
{
	private const string KEY_BUY_UNIT = "buyUnit";
	private const string KEY_UPGRADE_PRICE = "upgradePrice";
	private const string KEY_UNLOCK_LEVEL = "unlockLevel";
	private const string KEY_UNLOCK_PRICE = "unlockPrice";
    private int qty;
	public UILabel qtyText;

    public override void SetupButton(UIPanel buttonOwner, PurchaseType type, Configuration config, Definition def, int qty)
    {
        // Stored here, but RefreshButton replaces it with the count it rereads from the profile.
        this.qty = qty;
        base.SetupButton(buttonOwner, type, config, def,qty);
    }

    public override void RefreshButton()
    {
		// Flags and colours are reset first, so a repeated refresh clears any lock or shortage
		// state left by an earlier one.
		notEnoughCash = false;
		isLocked = false;
		isMaxLevel = false;			
		buyAmountLabel.color = Color.white;
		buttonLabel.text = Localization.instance.Get("txt_Buy");
		// Missing attributes default to currency "0", price 0 and unlock level 0.
		string buyUnitKey = (def.AttributeMap[KEY_BUY_UNIT] == null) ? "0" : def.AttributeMap[KEY_BUY_UNIT].ToString();
		int price = (def.AttributeMap[KEY_UPGRADE_PRICE] == null) ? 0 : int.Parse(def.AttributeMap[KEY_UPGRADE_PRICE].ToString());
        int unlockLevel = (def.AttributeMap[KEY_UNLOCK_LEVEL] == null) ? 0 : int.Parse(def.AttributeMap[KEY_UNLOCK_LEVEL].ToString());
				
		buyUnit = (BuyUnit)System.Enum.Parse(typeof(BuyUnit), buyUnitKey);
		buyUnitSprite.spriteName = (buyUnit == BuyUnit.Coins)? "icon_gold" : "icon_gem";
		buyUnitSprite.MakePixelPerfect();
		buyAmountLabel.text = price.ToString();
		
		UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
		int dungeon = userProfile.GetLastDungeon();
		int lastStage = userProfile.GetLastStage(dungeon);
		int lastStageLevel	= Manager.DungeonConfig.GetStageLevel(dungeon,lastStage);
		
		// The unlock level is compared with the level of the last stage reached in the last
		// dungeon. For example, unlock level 12 against stage level 9 locks the button and greys
		// all its sprites.
		if(unlockLevel > lastStageLevel)
		{
			isLocked = true;
			buttonLabel.text = Localization.instance.Get("txt_Lock");
			lockIcon.enabled = true;
			upgradeButton.normalSprite = "bt_blue_frame_disable";
			upgradeButton.hoverSprite = "bt_blue_frame_disable";
			upgradeButton.pressedSprite = "bt_blue_frame_disable";
			upgradeButton.target.spriteName = "bt_blue_frame_disable";
		}
		
		upgradeIcon.spriteName = (string)def.AttributeMap["icon"];
		upgradeTitle.text = Localization.instance.Get(def.GetAttributeValue("name"));
		
		// In-game counts win; an item found in neither dictionary throws on the before-game
		// lookup.
		if(Manager.UserProfileManager.GetSelectedProfile ().InGameItemQty.ContainsKey(def.Key))
		{
			qty = Manager.UserProfileManager.GetSelectedProfile().InGameItemQty[def.Key];		
		}
		else 
		{
			qty = Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty[def.Key];
		}
		qtyText.text = "x " + qty;
		
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
		int cash = (buyUnit==BuyUnit.Coins)? userProfile.Coins : userProfile.Gems;
		if(cash < price)
		{
			notEnoughCash = true;
			buyAmountLabel.color = Color.red;
		}
		if((tabHost!=null && tabHost.CurrentTab==null) ||	
            (tabHost != null && tabHost.CurrentTab != null && tabHost.CurrentTab.Panel != buttonHolder))
		{
			// Layer 2 is Unity's Ignore Raycast layer, so the button stops taking touches while
			// another tab, or no tab, is shown.
			gameObject.layer = 2;
		}	
    }
	
	public override void ClickUpgrade()
	{		
		Debug.Log("upgrade called");
		if(Manager.UpgradeManager.PurchaseItem(def.Key)){
			RefreshPeerButton();
			Manager.Audio.SoundControl.PlaySFX((int)SoundControl.UpgradeSFX.PurchaseSuccess);
		}
		// The panel closes whether or not the purchase succeeded.
		Manager.PanelManager.CloseLastPanel();
	}
}
