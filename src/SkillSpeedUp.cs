/*
 * Shortens or freezes skill cool-downs. On HeroSummon it lowers attackCoolDown in the shared skill
 * definitions of each Hero in args and records the old values by definition key. OnDisable writes
 * those values back through the configuration's list for the last hero key. On PlayerPressItem it
 * builds a buff from the item's attributes. For the two known item keys, it adds a cool-down buff
 * or a freeze buff to the hero that the sender and target resolve to.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class SkillSpeedUp : Item
{
    private UnitManager unitManager;
	private string targetKey;
	private Dictionary<string ,float> originalCoolDownDict;
	
	public SkillSpeedUp()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		
		unitManager = GameObject.Find("GameCore").GetComponent<UnitManager>();
	}
	
	public void Reset()
	{
		Debug.Log("Reset " + Time.realtimeSinceStartup);
	}
	
	public void OnDisable()
	{
		if(targetKey != null && originalCoolDownDict != null)
		{
			List<Definition> defList = Manager.SpConfig.GetHeroSPList(targetKey);
			foreach(var def in defList)
			{
				Hashtable table = def.AttributeMap;
				if(table.ContainsKey("attackCoolDown") && originalCoolDownDict.ContainsKey(def.Key))
				{
					table["attackCoolDown"] = originalCoolDownDict[def.Key].ToString(CultureInfo.InvariantCulture);
				}
			}
		}
	}
	
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		Debug.Log(this.GetType() + " trigger Event");
		if(eventType == GameEventType.HeroSummon)
		{
			// Rebuilt on each summon, so it holds only the original values from that summon.
			originalCoolDownDict = new Dictionary<string, float>();
			foreach(var key in args.Keys)
			{
				if(args[key] is Hero)
				{
					Hero hero = (Hero)args[key];
					targetKey = hero.HeroKey;
					float affectedValue = float.Parse(itemDef.GetAttributeValue("affectedValue"), CultureInfo.InvariantCulture);
					foreach(var def in hero.SpDef)
					{
						Hashtable table = def.AttributeMap;
						if(table.ContainsKey("attackCoolDown"))
						{
							float coolDown = float.Parse((string) table["attackCoolDown"], CultureInfo.InvariantCulture);
							// This is a percent cut: a cool-down of 10 with affectedValue 20
							// becomes 8, and it is stored back as an invariant-culture string.
							table["attackCoolDown"] = (coolDown - coolDown * affectedValue * 0.01f).ToString(CultureInfo.InvariantCulture);
							originalCoolDownDict.Add(def.Key, coolDown);
						}
					}
				}
			}
		}else if(eventType == GameEventType.PlayerPressItem)
		{
			string affectedKey = itemDef.GetAttributeValue("affectedKey");
			float affectedValue = float.Parse(itemDef.GetAttributeValue("affectedValue"), CultureInfo.InvariantCulture);
			float affectedDuration = float.Parse(itemDef.GetAttributeValue("affectedDuration"), CultureInfo.InvariantCulture);
			string target = itemDef.GetAttributeValue("target");
			// Both a target and a sender are required.
			if(target == null || args[ItemArgsKey.EventSender] == null)
				return false;
			
			EventSender sender = (EventSender)((int)args[ItemArgsKey.EventSender]);
			Hero sendTo = null;
			
			// The local hero is chosen when a local sender targets Player or a remote sender
			// targets Opponent. Every other case, including any other target text, picks the enemy
			// hero.
			if((sender == EventSender.Host && Manager.PhotonNetworkManager.IsHost() && target == "Player") ||
				(sender == EventSender.Host && !Manager.PhotonNetworkManager.IsHost() && target == "Opponent")||
				(sender == EventSender.Client && Manager.PhotonNetworkManager.IsHost() && target == "Opponent")||
				(sender == EventSender.Client && !Manager.PhotonNetworkManager.IsHost() && target == "Player"))
			{
				sendTo = unitManager.SummonedHero;
			}else{
				sendTo = unitManager.SummonedEnemyHero;
			}
			
			var buffData = new BuffData();
			buffData.id = affectedKey;
			buffData.value = affectedValue;
			buffData.length = affectedDuration;
			if(itemDef.Key == "CI23_SkillSpeedUp")
			{
				// On each device, a speed-up sent by the remote player is effect only with value
				// 0, so only a local sender's speed-up carries its value there.
				if((sender == EventSender.Host && !Manager.PhotonNetworkManager.IsHost()) ||
					(sender == EventSender.Client && Manager.PhotonNetworkManager.IsHost()))
				{
					buffData.effectOnly = true;
					buffData.value = 0;
				}
				AddBuff<SkillCoolDownBuff>(sendTo, buffData);
			}else if(itemDef.Key == "CI24_FreezeSkill")
			{
				// The freeze works the other way round: a freeze sent by the local player is
				// effect only with value 0, and one sent by the remote player carries its value.
				if((sender == EventSender.Host && Manager.PhotonNetworkManager.IsHost()) ||
					(sender == EventSender.Client && !Manager.PhotonNetworkManager.IsHost()))
				{
					buffData.effectOnly = true;
					buffData.value = 0;
				}
				AddBuff<FreezeSkillBuff>(sendTo, buffData);
			}
		}
		// Other event types and item keys change nothing and still return true.
		return true;
	}	
}
