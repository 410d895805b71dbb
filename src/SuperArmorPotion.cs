/*
 * Collected on touch like the other inventory items; when used, it gives the chosen hero a timed
 * InvincibleBuff. PVE and FakePVP pick the local hero. PVP picks the local hero when the sender is
 * local and the enemy hero otherwise. With no sender, the hero from the last use, or from Awake,
 * is kept.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class SuperArmorPotion : Item
{
	private UnitManager unitManager;
	private Hero hero;
	
	public SuperArmorPotion()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		unitManager = GameObject.Find("GameCore").GetComponent<UnitManager>();
		hero = unitManager.SummonedHero;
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
			switch(Manager.UserProfileManager.GetSelectedProfile().GameMode)
			{
			case GamePlayMode.PVE:
			case GamePlayMode.FakePVP:
				hero = unitManager.SummonedHero;
				break;
			// Game modes not listed here leave the hero unchanged.
			case GamePlayMode.PVP:
				var sender = (EventSender)((int)args[ItemArgsKey.EventSender]);
				if((sender == EventSender.Host && Manager.PhotonNetworkManager.IsHost()) ||
					(sender == EventSender.Client && !Manager.PhotonNetworkManager.IsHost()))
				{
					hero = unitManager.SummonedHero;
				}else{
					hero = unitManager.SummonedEnemyHero;
				}
				break;
			}
			
		}
		
		return addBuff();
	}
	
	/// <summary>
	/// Does not stack: it returns false while an InvincibleBuff is already on the hero. A value of
	/// INVINCIBLE_ARMOR acts as armour too large to break.
	/// </summary>
	private bool addBuff()
    {
		if(hero != null && hero.GetComponent<InvincibleBuff>() == null)
		{
			// The length comes from affectedDuration, and the value is INVINCIBLE_ARMOR.
			float duration = float.Parse(itemDef.GetAttributeValue("affectedDuration"), CultureInfo.InvariantCulture);
	        var buffData = new BuffData();
	        buffData.id = "Armor";
	        buffData.value = InvincibleBuff.INVINCIBLE_ARMOR;
	        buffData.length = duration;
	        InvincibleBuff buff = hero.gameObject.AddComponent<InvincibleBuff>();
            buff.AddBuff(buffData);
        }else{
			return false;
		}
        return true;
    }
}
