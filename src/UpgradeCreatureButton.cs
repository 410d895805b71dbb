/*
 * Adds health and attack figures to the upgrade button, taken from the owned level's definition
 * or, for an unowned creature at level -1, from the base definition. When a figure is missing, its
 * icon and label are hidden and the other stat is moved to the single-stat x offset.
 */
using UnityEngine;

public class UpgradeCreatureButton : UpgradeButton {

	private const string KEY_SPRITE_NAME_HEAL = "icon_heal";
	
	[SerializeField]
	private UISprite healthIcon;
	[SerializeField]
	private UILabel healthText;
	[SerializeField]
	private UISprite atkIcon;
	[SerializeField]
	private UILabel atkText;
	
	/// <summary>
	/// Only forwards to the base; the stat display is handled in RefreshButton, which the base
	/// SetupButton calls.
	/// </summary>
	public override void SetupButton(UIPanel buttonOwner, PurchaseType type, Configuration config, Definition def, int currentLevel) {
		base.SetupButton(buttonOwner, type, config, def, currentLevel);
	}
	
	public override void RefreshButton() {		
		// The base runs first, so price, lock and currency are set before the stats.
		base.RefreshButton();

		string maxLife;

		// Both branches apply the same rules to different sources: level -1 reads the base
		// definition, and any other level reads that level's definition.
		if(currentLevel != -1) {
			ObjectLevelDefinition specificLevel = config.GetSpecificLevel(def.Key, currentLevel);
			maxLife = specificLevel.GetAttributeValue("maxLife");
		
			if(maxLife == null) {
				// hide health view
				healthIcon.enabled = false;
				healthText.enabled = false;
		
				// Reset attack icon position
				Vector3 pos = atkIcon.transform.localPosition;
				// Only x is replaced; y and z of the current position are kept.
				pos.x = SINGLE_ATT_ICON_POS_X;
				atkIcon.transform.localPosition = pos;
				
				// Reset attack label position
				pos = atkText.transform.localPosition;
				pos.x = SINGLE_ATT_LABEL_POS_X;
				atkText.transform.localPosition = pos;
			} else {
				healthText.text = maxLife;
			}
		
			// The attack figure is chosen by priority: attackDamage, then rangeAtkDamage, then
			// rangeHeal, which also swaps in the heal icon. A level with none of them hides the
			// attack view.
			if(specificLevel.GetAttributeValue("attackDamage") != null) {
				atkText.text = specificLevel.GetAttributeValue("attackDamage");
			} else if(specificLevel.GetAttributeValue("rangeAtkDamage") != null) {
				atkText.text = specificLevel.GetAttributeValue("rangeAtkDamage");
			} else if(specificLevel.GetAttributeValue("rangeHeal") != null) {
				atkIcon.spriteName = KEY_SPRITE_NAME_HEAL;
				atkText.text = specificLevel.GetAttributeValue("rangeHeal");
			} else {
				// hide attack view
				atkIcon.enabled = false;
				atkText.enabled = false;
		
				// Reset health icon position
				Vector3 pos = healthIcon.transform.localPosition;
				pos.x = SINGLE_ATT_ICON_POS_X;
				healthIcon.transform.localPosition = pos;
				
				// Reset health label position
				pos = healthText.transform.localPosition;
				pos.x = SINGLE_ATT_LABEL_POS_X;
				healthText.transform.localPosition = pos;
			}
		}
		else {
			maxLife = (string)def.AttributeMap["maxLife"];
		
			if(maxLife == null) {
				// hide health view
				healthIcon.enabled = false;
				healthText.enabled = false;
		
				// Reset attack icon position
				Vector3 pos = atkIcon.transform.localPosition;
				pos.x = SINGLE_ATT_ICON_POS_X;
				atkIcon.transform.localPosition = pos;
				
				// Reset attack label position
				pos = atkText.transform.localPosition;
				pos.x = SINGLE_ATT_LABEL_POS_X;
				atkText.transform.localPosition = pos;
			} else {
				healthText.text = maxLife;
			}
		
			if(def.AttributeMap["attackDamage"] != null) {
				atkText.text = def.GetAttributeValue("attackDamage");
			} else if(def.AttributeMap["rangeAtkDamage"] != null) {
				atkText.text = def.GetAttributeValue("rangeAtkDamage");
			} else if(def.AttributeMap["rangeHeal"] != null) {
				atkIcon.spriteName = KEY_SPRITE_NAME_HEAL;
				atkText.text = def.GetAttributeValue("rangeHeal");
			} else {
				// hide attack view
				atkIcon.enabled = false;
				atkText.enabled = false;
		
				// Reset health icon position
				Vector3 pos = healthIcon.transform.localPosition;
				pos.x = SINGLE_ATT_ICON_POS_X;
				healthIcon.transform.localPosition = pos;
				
				// Reset health label position
				pos = healthText.transform.localPosition;
				pos.x = SINGLE_ATT_LABEL_POS_X;
				healthText.transform.localPosition = pos;
			}
		}
	}
}
