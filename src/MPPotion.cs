/*
 * A potion that is collected on touch and restores MP when used. Touching it shows "X 1", adds one
 * through the pick event and sends the pickup FSM event. Using it picks the hero to refill from
 * the game mode and the sender, adds affectedValue to that side's MP while it is below capacity,
 * and plays the sound and heal effect on that hero. It returns false, with no sound or effect,
 * when the chosen side is already at capacity.
 */
using UnityEngine;
using System.Collections;

public class MPPotion : Item
{
	private Character hero;
	private UnitManager unitManager;
	private MPGenerator mpGenerator;
	
	public MPPotion()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		unitManager = GameObject.Find("GameCore").GetComponent<UnitManager>();
		mpGenerator = unitManager.gameObject.GetComponent<MPGenerator>();
		hero = unitManager.SummonedHero;
		
	}
	
	public override void TriggerEffect(Collider collider)
	{
		font.text = "X 1";
		Manager.Audio.SoundControl.PlaySFX((int)SoundControl.InGameSFX.PickMP);
		AddToUserProfile(1);
		PlayGetItemEffect();
		SentDestoryEvent();
	}
	
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		// With no sender, the hero from the last use, or from Awake, is kept.
		if(args[ItemArgsKey.EventSender] != null)
		{
			switch(Manager.UserProfileManager.GetSelectedProfile().GameMode)
			{
			case GamePlayMode.PVE:
			case GamePlayMode.FakePVP:
				hero = unitManager.SummonedHero;
				break;
			case GamePlayMode.PVP:
				// In PVP, sender Host on the host or Client on a client means the local player used
				// it. Otherwise the opponent did.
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
		if(mpGenerator != null)
		{
			string key = "affectedValue";
			if(itemDef != null && itemDef.AttributeMap.ContainsKey(key))
			{
				// The check is made before the add, so with capacity 100, MP 95 and a value of 20,
				// the local MP becomes 115.
				if(hero == unitManager.SummonedHero){
					if(MPGenerator.PlayerMP < mpGenerator.Capacity){
						MPGenerator.PlayerMP += int.Parse((string)itemDef.AttributeMap[key]);
						
						// In PVP and FakePVP the new MP is also written into the PvP profile's
						// MpData.
						switch(Manager.UserProfileManager.GetSelectedProfile().GameMode)
						{
						case GamePlayMode.PVP:
						case GamePlayMode.FakePVP:
							MPData mpData =  Manager.UserProfileManager.PvpProfile.MpData;
							mpData.CurrentMP = MPGenerator.PlayerMP;
							Manager.UserProfileManager.PvpProfile.MpData = mpData;
							break;
						}
					}else{
						return false;
					}
				}else{
					MPData mpData = Manager.UserProfileManager.EnemyProfile.MpData;
					if(mpData.Capacity > mpData.CurrentMP){
						mpData.CurrentMP += int.Parse((string)itemDef.AttributeMap[key]);
					}else{
						return false;
					}
					Manager.UserProfileManager.EnemyProfile.MpData = mpData;
		
				}
			}
		}
		
		Manager.Audio.SoundControl.PlaySFX((int)SoundControl.InGameSFX.PickMP);
		PlaySpecifictHealEffect(RESOURCE_MP_EFFECT, hero.collider);
		return true;
	}
}
