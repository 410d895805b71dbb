/*
 * Picking up an MP orb adds its affectedValue to the static PlayerMP when GameCore has an
 * MPGenerator and the definition has that key. It then plays the pickup sound, the heal effect and
 * the rising sprite, and sends the pickup FSM event.
 */
using UnityEngine;

public class MP : Item
{	
	public MP()
	{
	}
	
	public override void TriggerEffect(Collider collider)
	{
		var generator = GameObject.Find("GameCore").GetComponent<MPGenerator>();
		if(generator != null)
		{
			string key = "affectedValue";
			if(itemDef != null && itemDef.AttributeMap.ContainsKey(key))
			{
				MPGenerator.PlayerMP += int.Parse((string)itemDef.AttributeMap[key]);
			}
		}
		Manager.Audio.SoundControl.PlaySFX((int)SoundControl.InGameSFX.PickMP);
		PlaySpecifictHealEffect(RESOURCE_MP_EFFECT, collider);
		PlayGetItemEffect();
		SentDestoryEvent();
	}

}
