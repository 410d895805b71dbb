using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class SkillPower : Item
{
	private Dictionary<ObjectLevelDefinition, string> originalDamage = new Dictionary<ObjectLevelDefinition, string>();

	public SkillPower()
	{
	}

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Puts back the damage values saved at the first use, so the next match starts from the loaded ones.
	/// </summary>
	private void OnDestroy()
	{
		foreach(var pair in originalDamage)
		{
			pair.Key.SetAttributeValue("damage", pair.Value);
		}
	}
	
	/// <summary>
	/// Raises damage at every level of each skill of every Hero in args by affectedValue percent.
	/// For example, 100 damage with 20 gives 120. The change is written into the shared definitions,
	/// always from the damage they had before the first use, and OnDestroy puts it back.
	/// </summary>
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		Debug.Log(this.GetType() + " trigger Event");
		foreach(var key in args.Keys)
		{
			if(args[key] is Hero)
			{
				Hero hero = (Hero)args[key];
				float affectedValue = float.Parse(itemDef.GetAttributeValue("affectedValue"), CultureInfo.InvariantCulture);
				foreach(var def in hero.SpDef)
				{
					var levelArray = def.LevelArray;
					for(int i=0; i < levelArray.Count; ++i)
					{
						ObjectLevelDefinition levelDef = (ObjectLevelDefinition) levelArray[i];
						if(!originalDamage.ContainsKey(levelDef))
						{
							originalDamage.Add(levelDef, levelDef.GetAttributeValue("damage"));
						}
						float damage = float.Parse(originalDamage[levelDef], CultureInfo.InvariantCulture);
						levelDef.SetAttributeValue("damage", (damage + damage * affectedValue * 0.01f).ToString(CultureInfo.InvariantCulture));
					}
				}
			}
		}
		return true;
	}
}
