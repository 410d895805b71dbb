/*
 * Builds the upgrade or unlock popup for one definition from a Configuration. When the profile has
 * a level for the key (currentLevel is not -1), it shows the price, the current level and the
 * current and next attack and life values from that level and the next one. Otherwise it shows the
 * unlock price, the life value and any held item quantity, and hides the level, attack and health
 * panels. It then picks the currency icon and the balance from the buy unit, marks the price red
 * when the balance is short, and HideUselessInfo hides or repositions panels from the noneAtt,
 * noneHP and isItem flags. Show and Hide play a bounce-scale tween forward or reversed unless
 * skipAnimation is set, then run the end handlers.
 */
using UnityEngine;
using System;
using System.Globalization;

public class UpgradePopup : PopupController
{
	private const string KEY_BUY_UNIT = "buyUnit";
	private const string KEY_UPGRADE_PRICE = "upgradePrice";
	private const string KEY_UNLOCK_LEVEL = "unlockLevel";
	private const string KEY_UNLOCK_PRICE = "unlockPrice";
	private const string KEY_UPGRADE_ATTRIBUTE = "upgradeAttribute";

	[SerializeField]
	private UIPanel levelPanel;

	[SerializeField]
	private UIPanel attackPanel;

	[SerializeField]
	private UIPanel healthPanel;

	[SerializeField]
	private TweenScaleWithBounce animationObject;

	[SerializeField]
	private UISprite screenPlane;

	[SerializeField]
	private UISprite upgradeIcon;

	[SerializeField]
	private UISprite unitIcon;

	[SerializeField]
	private UISprite atkIcon;

	[SerializeField]
	private UISprite warningIcon;

	/// <summary>
	/// Each value indexes infoLabels, so the inspector array must list its ten labels in this
	/// order.
	/// </summary>
	private enum InfoLabel
	{
		Name,
		Description,
		Price,
		Level,
		CurAttribute,
		CurLife,
		NextAttribute,
		NextLife,
		Qty,
		StatusMessage
	}

	[SerializeField]
	private UILabel[] infoLabels;
	
	private Definition		def;
	private Configuration	config;
	/// <summary>
	/// A value of -1 selects the unlock branch of SetupPopUp.
	/// </summary>
	private int				currentLevel;
	private bool			noneAtt;
	/// <summary>
	/// Set during setup and read by HideUselessInfo. They are never reset, and each instance is
	/// destroyed on hide.
	/// </summary>
	private bool			noneHP;
	private bool			isItem;
	private int 			itemQty;

	public override PopupType GetPopupType ()
	{
		return PopupType.Upgrade;
	}

	public override void SetupPopUp (PopupController.PopupHandler pHandler, Definition pDef)
	{
		Debug.Log("SetupPopUp");
	}

	public override void SetupPopUp (PopupController.PopupHandler pHandler, Configuration pConfig, Definition pDef)
	{
		Debug.Log(name + " SetupPopUp");

		Localization localize = Localization.instance;
		
		responseHandler = pHandler;

		def = pDef;
		config = pConfig;
		// The buy unit defaults to "0", which Enum.Parse reads as the numeric value 0. The owned
		// branch replaces it with the current level's value.
		string buyUnit = def.AttributeMap[KEY_BUY_UNIT] == null ? "0" : def.AttributeMap[KEY_BUY_UNIT].ToString();
		currentLevel = int.Parse(Manager.UserProfileManager.GetSelectedProfile ().GetCurrectLevel (config, def.Key).LevelNum);
		
		//info panel display
		//upgradeIcon
		if (def.AttributeMap ["icon"] != null) {
			upgradeIcon.spriteName = def.GetAttributeValue ("icon");
		}
		//name			
		if (def.AttributeMap ["name"] != null) {
			infoLabels[(int)InfoLabel.Name].text = localize.Get (def.GetAttributeValue ("name"));
		}
		//description
		if (def.AttributeMap ["Description"] != null) {
			infoLabels[(int)InfoLabel.Description].text = localize.Get (def.GetAttributeValue ("Description"));
		}		

		if (currentLevel != -1) {
			ObjectLevelDefinition curLevel = config.GetSpecificLevel (def.Key, currentLevel);
			// Current and next levels are read together: level 3 reads levels 3 and 4.
			ObjectLevelDefinition nextLevel = config.GetSpecificLevel (def.Key, currentLevel+1);
			buyUnit = curLevel.GetAttributeValue(KEY_BUY_UNIT);			
			//price
			infoLabels[(int)InfoLabel.Price].text = curLevel.GetAttributeValue (KEY_UPGRADE_PRICE);
			//level
			infoLabels[(int)InfoLabel.Level].text = currentLevel.ToString();
			//current attribute
			if (def.AttributeMap [KEY_UPGRADE_ATTRIBUTE] != null && curLevel.GetAttributeValue ((string)def.AttributeMap [KEY_UPGRADE_ATTRIBUTE]) != null) {
				infoLabels [(int)InfoLabel.CurAttribute].text = curLevel.GetAttributeValue ((string)def.AttributeMap [KEY_UPGRADE_ATTRIBUTE]);
			} else {
				SetupAttackText (InfoLabel.CurAttribute, def, currentLevel);
			}
			//current life
			if (curLevel.HasAttribute ("maxLife") && curLevel.GetAttributeValue ("maxLife") != null) {
				infoLabels [(int)InfoLabel.CurLife].text = curLevel.GetAttributeValue ("maxLife");
			} else {
				// A missing current life disables the health panel but does not set noneHP. Only a
				// missing next life sets it.
				healthPanel.enabled = false;
			}
			//next attribute
			if (def.AttributeMap [KEY_UPGRADE_ATTRIBUTE] != null && nextLevel.GetAttributeValue ((string)def.AttributeMap [KEY_UPGRADE_ATTRIBUTE]) != null) {
				infoLabels[(int)InfoLabel.NextAttribute].text = nextLevel.GetAttributeValue ((string)def.AttributeMap [KEY_UPGRADE_ATTRIBUTE]);
			} else {
				SetupAttackText (InfoLabel.NextAttribute, def, currentLevel+1);
			}		
			//next life
			if (nextLevel.HasAttribute ("maxLife") && nextLevel.GetAttributeValue ("maxLife") != null) {
				infoLabels [(int)InfoLabel.NextLife].text = nextLevel.GetAttributeValue ("maxLife");
			} else {
				healthPanel.enabled = false;
				noneHP = true;
			}
			
		} else {// unlock unit
			//price
			if (def.AttributeMap [KEY_UNLOCK_PRICE] != null) {
				// Price precedence is unlockPrice, then upgradePrice, then "0".
				infoLabels[(int)InfoLabel.Price].text = def.AttributeMap [KEY_UNLOCK_PRICE].ToString ();
			} else if (def.AttributeMap [KEY_UPGRADE_PRICE] != null) {
				infoLabels[(int)InfoLabel.Price].text = def.AttributeMap [KEY_UPGRADE_PRICE].ToString ();
			} else {
				infoLabels[(int)InfoLabel.Price].text = "0";
			}
			//hide upgrade panel
			levelPanel.enabled = false;
			attackPanel.enabled = false;
			healthPanel.enabled = false;
			//next attribute
			if (attackPanel.enabled) {
				SetupAttackText (InfoLabel.NextAttribute, def, currentLevel+1);
			}
			//next life
			if (def.AttributeMap ["maxLife"] != null) {
				infoLabels [(int)InfoLabel.NextLife].text = def.GetAttributeValue ("maxLife");
			} else {
				healthPanel.enabled = false;
				noneHP = true;
			}

			// display item qty
			if (Manager.UserProfileManager.GetSelectedProfile ().InGameItemQty.ContainsKey (def.Key)) {
				itemQty = Manager.UserProfileManager.GetSelectedProfile ().InGameItemQty [def.Key];
			    infoLabels [(int)InfoLabel.Qty].text = localize.Get("txt_Quantity") + " " + itemQty;
				infoLabels [(int)InfoLabel.Qty].enabled = true;
				isItem = true;
			}
			// If the key is in both item tables, the before-game quantity overwrites the in-game
			// one.
			if (Manager.UserProfileManager.GetSelectedProfile ().BeforeGameItemQty.ContainsKey (def.Key)) {
				itemQty = Manager.UserProfileManager.GetSelectedProfile ().BeforeGameItemQty [def.Key];
			    infoLabels [(int)InfoLabel.Qty].text = localize.Get("txt_Quantity") + " " + itemQty;
				infoLabels [(int)InfoLabel.Qty].enabled = true;
				isItem = true;
			}
		}

		// setup unit icon to display in upgrade popup
		BuyUnit unitType = (BuyUnit)Enum.Parse (typeof(BuyUnit), buyUnit);
		// Coins use the gold icon and any other unit the gem icon; the same rule picks the
		// balance below.
		unitIcon.spriteName = unitType == BuyUnit.Coins ? "icon_gold" : "icon_gem";
		unitIcon.MakePixelPerfect ();

		// highlight price when insufficient money
		int cash = unitType == BuyUnit.Coins ? Manager.UserProfileManager.GetSelectedProfile ().Coins : Manager.UserProfileManager.GetSelectedProfile ().Gems;
		// The price label's text is parsed back as a number. For example, 150 coins against a
		// price of "200" turns the price red.
		if (cash < float.Parse (infoLabels [(int)InfoLabel.Price].text, CultureInfo.InvariantCulture)) {
			warningIcon.enabled = false;			
			infoLabels [(int)InfoLabel.Price].color = Color.red;			
		} else {
			warningIcon.enabled = false;
		}

		HideUselessInfo ();

		isReady = true;
	}

	private void SetupAttackText (InfoLabel labelIndex, Definition def, int level)
	{
		// Levels are 1-based in LevelArray: level 3 reads index 2, and level 0 or -1 is clamped to
		// index 0.
		ObjectLevelDefinition levelDef = (ObjectLevelDefinition)def.LevelArray[Mathf.Max(level-1, 0)];
		if (config is SpecialAttackConfiguration) {
			float damage = 0;
			// Special attacks sum, over each damage key the level has, the damage times the hit
			// count read from the base definition. For example, 10×3 + 5×2 = 40.
			for (int i=0; i<Manager.SpConfig.KEY_ATTACK_DAMAGE.Length; ++i) {
				if (levelDef.HasAttribute (Manager.SpConfig.KEY_ATTACK_DAMAGE[i])) {
					damage += float.Parse (levelDef.GetAttributeValue (Manager.SpConfig.KEY_ATTACK_DAMAGE[i]), CultureInfo.InvariantCulture) 
						* float.Parse (def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_HIT_COUNT[i]), CultureInfo.InvariantCulture);
				}
			}
			infoLabels [(int)labelIndex].text = damage.ToString();
		} else if (def.AttributeMap ["attackDamage"] != null) {
			infoLabels [(int)labelIndex].text = levelDef.GetAttributeValue ("attackDamage");	
		} else if (def.AttributeMap ["rangeAtkDamage"] != null) {
			infoLabels [(int)labelIndex].text = levelDef.GetAttributeValue ("rangeAtkDamage");	
		} else if (def.AttributeMap ["rangeHeal"] != null) {
			atkIcon.spriteName = "icon_heal";
			infoLabels [(int)labelIndex].text = levelDef.GetAttributeValue ("rangeHeal");	} 
		else if (def.AttributeMap ["damage"] != null) {
			infoLabels [(int)labelIndex].text = levelDef.GetAttributeValue ("damage");	
		} 
		else {
			// With no damage attribute at all, the attack panel is hidden and noneAtt is set.
			attackPanel.enabled = false;
			noneAtt = true;
		}
	}

	public override void Show ()
	{
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = false;
		screenPlane.gameObject.active = true;
		isShowing = true;
		isReady = false;
		
		// The forward tween calls OnShowAnimationEnd on this object when it finishes. Hide runs
		// the same tween reversed.
		if (!skipAnimation) {
			animationObject.eventReceiver = this.gameObject;
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			animationObject.Reset();
			animationObject.enabled = true;
		} else {
			OnShowAnimationEnd();
		}
	}
	
	public override void Hide ()
	{
		screenPlane.enabled = false;
		isReady = false;
		
		if (!skipAnimation) {
			animationObject.eventReceiver = this.gameObject;
			animationObject.callWhenFinished = "OnHideAnimationEnd";
			animationObject.reverseTween = true;
			animationObject.Reset();
			animationObject.enabled = true;
		} else {
			OnHideAnimationEnd();
		}
	}
	
	public override void FinishShow ()
	{
		screenPlane.enabled = true;

		base.FinishShow ();
	}
	
	public override void FinishHide ()
	{
		GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active = false;
		
		base.FinishHide();
		Destroy(this.gameObject);
	}
	
	private void HideUselessInfo ()
	{
		// When only one of the attack and health panels is left, it moves to (-127,-165,0). When
		// both are missing, both are hidden.
		if (noneAtt && !noneHP) {					
			attackPanel.enabled = false;	
			healthPanel.transform.localPosition = new Vector3 (-127, -165, 0);
		} else if (!noneAtt && noneHP) {
			healthPanel.enabled = false;		
			attackPanel.transform.localPosition = new Vector3 (-127, -165, 0);
		} else if (noneAtt && noneHP) {
			healthPanel.enabled = false;		
			attackPanel.enabled = false;	
		}

		// if item, hide level panel
		if (isItem) {
			levelPanel.enabled = false;
		}
	}
}
