/*
 * Collected on touch like the other inventory items. When used, it adds or stacks a SummonCoolDown
 * buff whose value and length come from affectedValue and affectedDuration. It returns false when
 * there is no sender or no hero to buff.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class SummonCoolDown : Item
{
	private Hero hero;
	private UnitManager unitManager;
	
	public SummonCoolDown()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		
		unitManager = GameObject.Find("GameCore").GetComponent<UnitManager>();
	}
	
	public override void TriggerEffect(Collider collider)
	{
		font.text = "X 1";
		Manager.Audio.SoundControl.PlaySFX((int)SoundControl.InGameSFX.PickItem);
		AddToUserProfile(1);
		PlayGetItemEffect();
		SentDestoryEvent();
	}
	
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		if(args[ItemArgsKey.EventSender] != null)
		{
			float buffValue = float.Parse(itemDef.GetAttributeValue("affectedValue"), CultureInfo.InvariantCulture);
			float length = float.Parse(itemDef.GetAttributeValue("affectedDuration"), CultureInfo.InvariantCulture);
			var buffData = new BuffData();
			buffData.id = "SummonCoolDown";
			buffData.value = buffValue;
			buffData.length = length;
			
			EventSender sender = (EventSender)((int)args[ItemArgsKey.EventSender]);
			// A use by the local player buffs the enemy hero as effect only, with the value
			// replaced by GameCore's FSM float summonInterval. A use by the remote player buffs
			// the local hero with affectedValue.
			if((sender == EventSender.Host && Manager.PhotonNetworkManager.IsHost()) ||
				(sender == EventSender.Client && !Manager.PhotonNetworkManager.IsHost()))
			{
				hero = unitManager.SummonedEnemyHero;
				
				var gameCoreFsm = unitManager.gameObject.GetComponent<PlayMakerFSM>();
				buffData.value = gameCoreFsm.FsmVariables.GetFsmFloat("summonInterval").Value;
				buffData.effectOnly = true;
				
			}else{
				hero = unitManager.SummonedHero;
			}
			return addBuff(buffData);
		}
		return false;
	}
	
	private bool addBuff(BuffData buffData)
    {
		// The first buff adds the component, and later buffs stack on it.
		if(hero != null)
		{
	        SummonCoolDownBuff oldBuff = hero.GetComponent<SummonCoolDownBuff>();
	        if (oldBuff == null)
	        {
	            SummonCoolDownBuff buff = hero.gameObject.AddComponent<SummonCoolDownBuff>();
	            buff.AddBuff(buffData);
	        }
	        else
	        {
	            oldBuff.AddStack(buffData);
	        }
		}else{
			return false;
		}
        return true;
    }
}
