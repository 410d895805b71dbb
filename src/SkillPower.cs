using UnityEngine;
using System.Collections;

public class SkillPower : Item
{
	public SkillPower()
	{
	}

	protected override void Awake()
	{
		base.Awake();
	}
	
	/// <summary>
	/// Raises damage at every level of each skill of every Hero in args by affectedValue percent.
	/// For example, 100 damage with 20 gives 120. The change is written into the shared definitions
	/// and compounds on each use.
	/// </summary>
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		Debug.Log(this.GetType() + " trigger Event");
		foreach(var key in args.Keys)
		{
			if(args[key] is Hero)
			{
				Hero hero = (Hero)args[key];
				float affectedValue = float.Parse(itemDef.GetAttributeValue("affectedValue"));
				foreach(var def in hero.SpDef)
				{
					var levelArray = def.LevelArray;
					for(int i=0; i < levelArray.Count; ++i)
					{
						ObjectLevelDefinition levelDef = (ObjectLevelDefinition) levelArray[i];
						float damage = float.Parse(levelDef.GetAttributeValue("damage"));
						levelDef.SetAttributeValue("damage", (damage + damage * affectedValue * 0.01f).ToString());
					}
				}
			}
		}
		return true;
	}
}
