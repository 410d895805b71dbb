/*
 * Speeds up a hero, either on touch or, when pressed, through a timed SpeedBuff. Touch multiplies
 * the Run animation speed and the hero's MoveSpeed by affectedValue. The press sends the buff to
 * the local hero when the sender is local, and to the enemy hero otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class SpeedPotion : Item
{
    private UnitManager unitManager;
	public SpeedPotion()
	{
	}

	protected override void Awake()
	{
		base.Awake();
        unitManager = GameObject.Find("GameCore").GetComponent<UnitManager>();
	}
	
	public override void TriggerEffect(Collider collider)
	{
        exSpriteAnimation anim = collider.gameObject.GetComponent<exSpriteAnimation>();
		exSpriteAnimState runState = anim.GetAnimation("Run");
		// Capped at 2: a run speed of 1.5 with a value of 1.5 gives 2.25, which is cut to 2. The
		// collider's object needs both an exSpriteAnimation and a Hero.
		runState.speed = Mathf.Min(2, runState.speed * float.Parse((string)itemDef.AttributeMap["affectedValue"], CultureInfo.InvariantCulture));
		
		Hero hero = collider.GetComponent<Hero>();
		// Capped at 30: a MoveSpeed of 24 with a value of 1.5 gives 36, which is cut to 30.
		hero.MoveSpeed = Mathf.Min(30, hero.MoveSpeed * float.Parse((string)itemDef.AttributeMap["affectedValue"], CultureInfo.InvariantCulture));
		SentDestoryEvent();
	}

	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		if(eventType == GameEventType.PlayerPressItem)
		{
			string affectedKey = itemDef.GetAttributeValue("affectedKey");
			float affectedValue = float.Parse(itemDef.GetAttributeValue("affectedValue"), CultureInfo.InvariantCulture);
			float affectedDuration = float.Parse(itemDef.GetAttributeValue("affectedDuration"), CultureInfo.InvariantCulture);
			
			if(args[ItemArgsKey.EventSender] == null)
			{
				Debug.Log("sender is null");
				return false;
			}
			
			EventSender sender = (EventSender)((int)args[ItemArgsKey.EventSender]);
			Hero target = null;
			
			var buffData = new BuffData();
			buffData.id = affectedKey;
			buffData.value = affectedValue;
			buffData.length = affectedDuration;
			
			if((sender == EventSender.Host && Manager.PhotonNetworkManager.IsHost()) ||
				(sender == EventSender.Client && !Manager.PhotonNetworkManager.IsHost()))
			{
				target = unitManager.SummonedHero;
			}else{
				target = unitManager.SummonedEnemyHero;
			}
			AddBuff<SpeedBuff>(target, buffData);
		}
		// Other event types return true without any change.
		return true;
	}
}
