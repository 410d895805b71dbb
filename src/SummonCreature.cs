/*
 * When used, looks up the unit whose internal key is the item's affectedValue in
 * ArmyUnitConfiguration and spawns it through UnitManager by the unit's definition key. It returns
 * false only when GameCore had no UnitManager.
 */
using UnityEngine;
using System.Collections;

public class SummonCreature : Item {
	
	private UnitManager unitManager;
	private ArmyUnitConfiguration unitConfig;
	
	public SummonCreature()
	{
	}
	
	protected override void Awake()
	{
		base.Awake();
		unitManager = GameObject.Find("GameCore").GetComponent<UnitManager>();
		unitConfig = GameObject.Find("Configuration").GetComponent<ArmyUnitConfiguration>();
	}

	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		if(unitManager == null)
			return false;
		Debug.Log(this.name + " trigger Event");
		string affectedValue = itemDef.GetAttributeValue("affectedValue");
		Definition unitDef = unitConfig.GetDefinitionByInternalKey(affectedValue);
		unitManager.UnitSpawn(unitDef.Key);
		return true;
	}
	

}
