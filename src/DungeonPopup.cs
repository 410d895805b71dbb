using UnityEngine;
using System;


/// <summary>
/// show a popup to unlock a dungeon
/// </summary>
public class DungeonPopup : PopupController
{
	private const string KEY_BUY_UNIT = "buyUnit";
	private const string KEY_UPGRADE_PRICE = "unlockPrice";
	
	[SerializeField]
	private TweenScaleWithBounce animationObject;	// choose which animation plug to the object

	[SerializeField]
	private UISprite screenPlane;	// main background of the popup
	
	[SerializeField]
	private UISprite dungeonIcon;

	[SerializeField]
	private UISprite unitIcon;

	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private UILabel descriptionLabel;
	
	[SerializeField]
	private UILabel priceLabel;
	
	[SerializeField]
	private UILabel messageLabel;
	
	[SerializeField]
	private UIEnhancedImageButton buyButton;
	
	[SerializeField]
	private UILabel buyButtonLabel;

	private Definition def;	// definition of the popup
	private Configuration config;	// reference to the configuration of the popup item config
	private int unlockPrice;
	private bool isLocked;
	private bool comingSoon;
	
	private UserProfileManager userProfileMgr;
	private int dungeonID = 1; // the dungeon count from 1 not 0
	private BuyUnit buyUnit = BuyUnit.Gems;
	
	#region MonoBehaviour functions
	#endregion
	
	#region PopupController functions
	/// <summary>
	/// Gets the type of popup this controller is using
	/// </summary>
	/// <returns>Type of popup this controller is using</returns>
	public override PopupType GetPopupType( )
	{
		return PopupType.Dungeon;
	}
	
	/// <summary>
	/// Sets up a popup for simple message
	/// </summary>
	/// <param name="pHandler">PHandler, handler for ...s.</param>
	/// <param name="pDef">PDef.</param>
	public override void SetupPopUp( PopupHandler pHandler, Definition pDef )
	{
		userProfileMgr = Manager.UserProfileManager;
		
		def = pDef;
		responseHandler = pHandler;
		
		Localization loc = Localization.instance;
		
		// if the stage is comming soon
		if(def.AttributeMap["ComingSoon"] != null)
		{
			// bool.Parse throws on anything but "true" or "false"; comingSoon only affects the
			// free-dungeon message.
			comingSoon = bool.Parse(def.GetAttributeValue("ComingSoon"));
		}

		if(def.AttributeMap[KEY_BUY_UNIT] != null)
		{
			// Enum.Parse is case-sensitive and throws on an unknown name.
			buyUnit = (BuyUnit)Enum.Parse(typeof(BuyUnit), def.GetAttributeValue(KEY_BUY_UNIT));
		}
		else
		{
			buyUnit = BuyUnit.Coins; // default for LOGPVP has no "buyUnit"
		}

		// BuyUnit value 0 is treated as coins here and below; any other value shows the gem icon.
		unitIcon.spriteName = ((int)buyUnit == 0) ? "icon_gold" : "icon_gem";
		nameLabel.text = Localization.instance.Get(def.GetAttributeValue("nameKey"));
		dungeonIcon.spriteName = def.GetAttributeValue("icon_on");
		descriptionLabel.text = Localization.instance.Get(def.GetAttributeValue("descKey"));
		
		// note there is no isPVP in single player, currently this only for LOGPVP
		if(def.AttributeMap["isPVP"] != null)
		{
			// In the PVP path the price is hidden, and isLocked and unlockPrice keep their
			// defaults (false and 0).
			buyButton.enabled = true;
			buyButtonLabel.text = loc.Get("txt_OK");
			priceLabel.enabled = false;
			unitIcon.enabled = false;
			// show message
			messageLabel.text = loc.Get(def.GetAttributeValue("descKey"));

		}
		else
		{
			dungeonID = def.Id;
			
			// switch display
			if( !Manager.UserProfileManager.GetSelectedProfile().IsDungeonUnlocked(pDef.Id) )
			{
				if( def.AttributeMap[KEY_UPGRADE_PRICE] != null )
				{
					unlockPrice = int.Parse(def.GetAttributeValue(KEY_UPGRADE_PRICE));
				}
				else
				{
					// With no price, unlocking costs zero and the popup shows OK instead of a
					// price.
					unlockPrice = 0;	// free when it's not defined
				}
				
				// only lock current dungeon when there is not enough coin to unlock it					
				if((int)buyUnit == 0)
				{
					// isLocked is only true when the price exceeds the balance in the chosen unit;
					// an equal balance is enough.
					isLocked = (unlockPrice > Manager.UserProfileManager.GetSelectedProfile().Coins);
				}
				else if (buyUnit == BuyUnit.Gems)
				{
					isLocked = (unlockPrice > Manager.UserProfileManager.GetSelectedProfile().Gems);
				}
			}
			else
			{
				// everything is unlocked when you buy a stage
				isLocked = false;
			}
			
			// if there is not enough money
			if(isLocked)
			{
				buyButton.enabled = false;
				// The unit name is built as "txt_" plus the enum name, for example "txt_Coins", so
				// each BuyUnit needs a matching localisation key.
				messageLabel.text = string.Format( loc.Get("txt_DungeonNotEnoughCoins"), loc.Get( "txt_" + Enum.GetName(typeof(BuyUnit), (int)buyUnit) ) );
			}
			// if there is money or the last just purchased
			else
			{
				buyButton.enabled = true;
				
				if(unlockPrice == 0)
				{
					if( comingSoon == true )
					{
						messageLabel.text = " ";
					}
					else
					{
						messageLabel.text = loc.Get("txt_DungeonUnlocked1");
					}
					buyButtonLabel.text = loc.Get("txt_OK");
					priceLabel.enabled = false;
					unitIcon.enabled = false;
				}
				else
				{
					priceLabel.text = unlockPrice.ToString();
					messageLabel.text = loc.Get("txt_DungeonUnlocked2");
				}

			}
		}
		
		isReady = true;
	}
	
	public override void Show()
	{
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = false;
		screenPlane.gameObject.active = true;
		isShowing = true;
		isReady = false;
		
		// if there is animation object attached to the object play it else just show it.
		if(animationObject)
		{
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			animationObject.Reset();
			animationObject.enabled = true;
		}
		else
		{
			OnShowAnimationEnd();
		}
	}
	
	public override void Hide()
	{
		screenPlane.enabled = false;
		isReady = false;
		
		// if there is animation object attached to the object play it else just hide it.
		if(animationObject)
		{
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnHideAnimationEnd";
			animationObject.reverseTween = true;
			animationObject.Reset();
			animationObject.enabled = true;
		}
		else
		{
			OnHideAnimationEnd();
		}
	}
	
	/// <summary>
	/// Finishes the SHW.
	/// </summary>
	public override void FinishShow()
	{
		screenPlane.enabled = true;
		base.FinishShow();
	}
	
	/// <summary>
	/// Finishes the hide.
	/// </summary>
	public override void FinishHide()
	{
		GetComponent<UIPanel>().enabled = false;
		
		screenPlane.gameObject.active = false;
		base.FinishHide();
		
		// clean up done. we get rid of this popup
		Destroy(gameObject);
	}
	
	public override void ConfirmPressed()
	{
		// Confirm works only once the show animation has ended and the popup is still showing,
		// which blocks repeat presses during hide.
		if( isReady && isShowing )
		{
			UnlockDungeon();

			// handle the return value
			if( responseHandler != null )
			{
				// call the calling object's response handler.
				responseHandler( PopupResponse.Confirm );
			}
			
			Manager.PopupManager.HidePopup(showTicket);
		}
	}
	
	public void UnlockDungeon()
	{
		if(isLocked)
		{
			return;
		}
		// Purchase returns the balance after paying; a negative result means the cost could not be
		// covered, so the same amount is refunded by buying at a negative price.
		int curAmount = Manager.UpgradeManager.Purchase(buyUnit, unlockPrice);
		
		// With a price of 0 this charges nothing and no refund happens.
		if(curAmount < 0)
		{
			Manager.UpgradeManager.Purchase(buyUnit, -unlockPrice);
		}
		// once paid, the dungeon is open from its first stage
		else if(unlockPrice > 0)
		{
			userProfileMgr.GetSelectedProfile().LevelProgress.Add(dungeonID, 1);
			userProfileMgr.GetSelectedProfile().SaveLevelProgress();
		}
	}
	#endregion

	#region Utility
	#endregion
}
