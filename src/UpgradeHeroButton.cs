/*
 * Extends the upgrade button with the hero's health and attack text, read from the current level's
 * definition or, at level -1, from the base definition.
 */
using UnityEngine;

public class UpgradeHeroButton : UpgradeButton {
	
	public UILabel healthText;
	public UILabel atkText;
	
	public override void SetupButton(UIPanel buttonOwner, PurchaseType type, Configuration config, Definition def, int currentLevel) {
		base.SetupButton(buttonOwner, type, config, def, currentLevel);
	}
	
	public override void RefreshButton() {
		base.RefreshButton();
		
		if(currentLevel != -1) {
			ObjectLevelDefinition specificLevel = config.GetSpecificLevel(def.Key, currentLevel);
			healthText.text = specificLevel.GetAttributeValue("maxLife");
			// Hero1 and Slayer show the melee attackDamage value; every other key shows
			// rangeAtkDamage.
			if(def.Key == "Hero1" || def.Key == "Slayer") {
				atkText.text = specificLevel.GetAttributeValue("attackDamage");	
			} else {
				atkText.text = specificLevel.GetAttributeValue("rangeAtkDamage");
			}
		} else {
			healthText.text = def.GetAttributeValue("maxLife");
			if(def.Key == "Hero1" || def.Key == "Slayer") {
				atkText.text = def.GetAttributeValue("attackDamage");	
			} else {
				atkText.text = def.GetAttributeValue("rangeAtkDamage");
			}
		}

	}
}
