/*
 * When used, sets the drop manager's BonusRound to the item's affectedValue. The value is read
 * from the item's definition with invariant culture, so "1.5" parses the same in every locale. It
 * returns false when GameCore has no DropItemsManager.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class LuckyPotion : Item
{
    private DropItemsManager dropItemManager;
    
    public LuckyPotion()
    {
	}

	protected override void Awake()
	{
		base.Awake();
        dropItemManager = GameObject.Find("GameCore").GetComponent<DropItemsManager>();
	}
	
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
        if (dropItemManager == null)
            return false;
        
        Debug.Log(this.GetType() + " trigger Event");
		affectedValue = float.Parse((string) ItemDef.AttributeMap["affectedValue"], CultureInfo.InvariantCulture);
        dropItemManager.BonusRound = affectedValue;
        return true;
	}
}
