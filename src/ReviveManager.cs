/*
 * Offers a revive when a character dies outside PVP and FakePVP modes. StartReviveProcess compares
 * the player's revive potions and gems against the potion price and fills a Hashtable with the
 * title, message, button labels and picked loot. It then shows the Revive popup through
 * PopupManager, with ReviveResponse as handler when potions are owned or PurchaseResponse
 * otherwise, and pauses the level. PurchaseResponse buys a potion and forwards a confirmation to
 * ReviveResponse, which spends one potion and calls AddInvincibleBuff to restore health and shield
 * the hero and home portal. isReviving blocks a second revive while one is pending.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class ReviveManager : MonoBehaviour 
{
	public Character targetUnit;
	
	private LevelManager levelManager;
	private UnitManager	unitManager;
    private DropItemsManager dropItemManager;
	private UserProfile userProfile;
	private string reviveTargetName;
	/// <summary>
	/// Set before the popup is shown and cleared by the early refusal or by the response handlers,
	/// so overlapping death reports are ignored.
	/// </summary>
	private bool isReviving;
	
	public string reviveItemKey = "CI17_RevivePotion";
	
	// Use this for initialization
	void Start () 
	{
		levelManager = GetComponent<LevelManager>();
		unitManager = GetComponent<UnitManager>();
        dropItemManager = GetComponent<DropItemsManager>();
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
	}
	
    public void StartReviveProcess( object sender )
	{
		Debug.Log("StartReviveProcess");
		if(isReviving || 
			Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP ||
			Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
			return;
        
        // Senders that are not Characters are ignored, and the is test already fails for null.
        if(!(sender is Character) || sender == null)
            return;
        
        targetUnit = (Character)sender;
        
        if(targetUnit.donotRevive)
            return;
        
        isReviving = true;
        
		// The default price of 5 is used unless the item definition has an upgradePrice attribute.
		// A Hashtable lookup of a missing key yields null.
		int priceOfReviveItem = 5;
		Definition labelDef = Manager.ItemConfig.GetDefinitionByInternalKey(reviveItemKey);
		if(labelDef.AttributeMap["upgradePrice"] != null)			
			priceOfReviveItem = int.Parse( labelDef.GetAttributeValue("upgradePrice") );
		
		int numberOfReviveItem = 0;
		if(userProfile.InGameItemQty.ContainsKey(reviveItemKey))
			numberOfReviveItem = (int)userProfile.InGameItemQty[reviveItemKey];
		
		// The revive is refused only when there are no potions and too few gems. For example, 0
		// potions and 3 gems against a price of 5 ends here with ProcessRevive(false).
		if(numberOfReviveItem <= 0 && userProfile.Gems < priceOfReviveItem)
		{
			targetUnit.ProcessRevive(false);
			isReviving = false;
			Debug.Log("StartReviveProcess return userProfile.Gems < priceOfReviveItem");
			return;
		}
		
		reviveTargetName = targetUnit.name;
		Hashtable hash = new Hashtable();
		
		//------- Header -------
		Localization loc = Localization.instance;
		
		// The title depends on whether the dead unit is the summoned hero; any other target gets
		// the portal title.
		if(targetUnit == unitManager.SummonedHero)
			hash.Add("Title", loc.Get("txt_ReviveHero"));
		else
			hash.Add("Title", loc.Get("txt_RevivePortal"));
		//------- Message -------
		
		if(numberOfReviveItem > 0)
			hash.Add("Message", loc.Get("txt_ReviveMsg") + numberOfReviveItem);
		else
			hash.Add("Message", string.Format( loc.Get("txt_ReviveNoItemMsg"), priceOfReviveItem ) );
			
		//button define and key
		hash.Add("OKButtonLabel", loc.Get("txt_OK"));
		hash.Add("CancelButtonLabel", loc.Get("txt_Cancel"));
        
        if(dropItemManager.PickedList.Count > 0)
            hash.Add("PickedItemIcons", dropItemManager.GetPickedItemIcons(false));
        
        int pikedCoins = dropItemManager.CollectedCoins;
		if(pikedCoins > 0)
			hash.Add("PickedCoinNum", pikedCoins.ToString());

		int pikedGems = dropItemManager.CollectedGems;
		if(pikedGems > 0)
			hash.Add("PickedGemNum", pikedGems.ToString());

		//---update ui
		string key = ((int)PopupType.Revive).ToString();
		Definition popupDef = new Definition(key);
		popupDef.AttributeMap = hash;
		// The chosen handler decides whether confirming spends an owned potion directly or buys
		// one first.
		if(numberOfReviveItem > 0)
			Manager.PopupManager.ShowPopup( new PopupController.PopupHandler(ReviveResponse), popupDef );
		else
			Manager.PopupManager.ShowPopup( new PopupController.PopupHandler(PurchaseResponse), popupDef );
		
		if(!levelManager.isGamePaused())
			levelManager.PauseInGame();
	}
	
	private void PurchaseResponse(PopupResponse response)
	{
		// Finish notifications from the popup are not answers and are skipped.
		if(response == PopupResponse.FinishHide 
			|| response == PopupResponse.FinishShow 
			|| response == PopupResponse.FinishShow)
			return;
		
		Debug.Log("PurchaseResponse");
		
		switch(response)
		{
			case PopupResponse.Confirm:
				// After a successful purchase, the flow continues as a potion confirmation and
				// returns before isReviving and the pause are handled here.
				if(Manager.UpgradeManager.PurchaseItem(reviveItemKey))
				{
					ReviveResponse(PopupResponse.Confirm);
					return;
				}
				else
				{
					if(targetUnit!=null)
						targetUnit.ProcessRevive(false);
				}
				break;
			case PopupResponse.Cancel:
				if(targetUnit!=null)
					targetUnit.ProcessRevive(false);

				break;
			case PopupResponse.Close:
	       		if(targetUnit!=null)
					targetUnit.ProcessRevive(false);
				

				break;
		}
		isReviving = false;
		
		if(levelManager.isGamePaused())
			levelManager.PauseInGame();
	}
	
	void ReviveResponse(PopupResponse response)
	{
		if(response == PopupResponse.FinishHide 
			|| response == PopupResponse.FinishShow 
			|| response == PopupResponse.FinishShow)
			return;
		
		Debug.Log("ReviveResponse");
		
		isReviving =  false;
		
		if(targetUnit == null)
		{
			if(levelManager.isGamePaused())
				levelManager.PauseInGame();
			if(targetUnit!=null)
				targetUnit.ProcessRevive(false);
			return;
		}
		
		switch(response)
		{
			case PopupResponse.Confirm:
				// Consumes one owned potion and saves the new quantity before the buff is applied.
				userProfile.InGameItemQty[reviveItemKey]--;
				userProfile.SaveInGameQty();
				AddInvincibleBuff();
				Muneris.LogEventParams("[PVE] Use Revive Potion", "Choice","YES","ReviveInStage", Manager.UserProfileManager.GetSelectedProfile().LevelProgress);
			// Returns without touching the pause here, because AddInvincibleBuff handles it.
			return;
			case PopupResponse.Cancel:
				if(targetUnit!=null)
					targetUnit.ProcessRevive(false);
				Muneris.LogEventParams("[PVE] Use Revive Potion", "Choice","NO");
				break;
			case PopupResponse.Close:
				if(targetUnit!=null)
					targetUnit.ProcessRevive(false);
				Muneris.LogEventParams("[PVE] Use Revive Potion", "Choice","NO");
				break;
		}
		
		if(levelManager.isGamePaused())
			levelManager.PauseInGame();
	}
	
	void AddInvincibleBuff()
	{
		Definition labelDef = Manager.ItemConfig.GetDefinitionByInternalKey("CI06_SuperArmorPotion");
		// The duration comes from the armor potion definition. Invariant culture makes a value
		// like "5.5" parse the same under any device locale.
		float affectedDuration = float.Parse( labelDef.GetAttributeValue("affectedDuration"), CultureInfo.InvariantCulture );
		BuffData bd = new BuffData();
		bd.id = "Armor";
		bd.value = InvincibleBuff.INVINCIBLE_ARMOR;
		bd.length = affectedDuration;// using new AffectedDuration 
		
		// The dead target is restored first. The hero and portal are topped up below only when
		// they receive a new buff.
		targetUnit.Hp = targetUnit.MaxHp;
		
		Hero summonedHero = unitManager.SummonedHero;
		if(summonedHero != null 
			&& summonedHero.GetComponent<InvincibleBuff>() == null)
		{
			InvincibleBuff buff = summonedHero.gameObject.AddComponent<InvincibleBuff>();
			buff.AddBuff(bd);
			summonedHero.Hp = summonedHero.MaxHp;
		}
		
		Character summonedPortal = unitManager.HomePortal;
		if(summonedPortal != null
			&& summonedPortal.GetComponent<InvincibleBuff>() == null)
		{
			InvincibleBuff buff = summonedPortal.gameObject.AddComponent<InvincibleBuff>();
			// The portal gets its own BuffData copy rather than sharing bd with the hero.
			buff.AddBuff(new BuffData { id = bd.id, value = bd.value, length = bd.length });
			summonedPortal.Hp = summonedPortal.MaxHp;
		}
		
		if(targetUnit!=null)
			targetUnit.ProcessRevive(true);


		if(levelManager.isGamePaused())
			levelManager.PauseInGame();
	}
}
