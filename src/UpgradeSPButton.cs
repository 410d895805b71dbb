/*
 * Adds the special skill's total attack to the shared upgrade button display.
 */
using UnityEngine;
using System.Globalization;

public class UpgradeSPButton : UpgradeButton
{
	public UILabel atkText;
	
	public override void SetupButton(UIPanel buttonOwner, PurchaseType type, Configuration config, Definition def, int currentLevel)
	{
		base.SetupButton(buttonOwner,type,config,def,currentLevel);	
		RefreshButton();
	}
	
	public override void RefreshButton()
	{
		base.RefreshButton();
		// Total attack sums damage times hit count over each attack slot, so damage 12.5 with 4
		// hits adds 50. Owned levels take damage from the current level entry and unowned ones
		// (-1) from the base definition; hit counts always come from the base definition.
		// Invariant culture makes "12.5" parse the same on any device locale.
		float atkMax = 0;
		if(currentLevel != -1){
			ObjectLevelDefinition levelDef = config.GetSpecificLevel(def.Key, currentLevel);
			for(int i=0; i< Manager.SpConfig.KEY_ATTACK_DAMAGE.Length;i++){
				if(levelDef.HasAttribute(Manager.SpConfig.KEY_ATTACK_DAMAGE[i]))
					atkMax +=float.Parse(levelDef.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_DAMAGE[i]), CultureInfo.InvariantCulture) * float.Parse(def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_HIT_COUNT[i]), CultureInfo.InvariantCulture); 
			}
		} else {
			for(int i=0; i< Manager.SpConfig.KEY_ATTACK_DAMAGE.Length;i++){
				if ( def.AttributeMap[Manager.SpConfig.KEY_ATTACK_DAMAGE[i]] != null )
					atkMax +=float.Parse(def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_DAMAGE[i]), CultureInfo.InvariantCulture) * float.Parse(def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_HIT_COUNT[i]), CultureInfo.InvariantCulture); 
			}
		}
		atkText.text = atkMax.ToString();
	}
}
