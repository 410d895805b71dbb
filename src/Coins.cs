using UnityEngine;
using System.Globalization;

/// <summary>
/// A copy is worth its definition's affectedValue in coins; the pickup reports that amount through
/// itemPickEvent, where DropItemsManager counts it.
/// </summary>
public class Coins : Item
{
	public override void TriggerEffect(Collider collider)
	{
		affectedValue = float.Parse(itemDef.GetAttributeValue("affectedValue"), CultureInfo.InvariantCulture);
		Manager.Audio.SoundControl.PlaySFX((int)SoundControl.InGameSFX.PickCoin);
		AddToUserProfile((int)affectedValue);
		PlayGetItemEffect();
		SentDestoryEvent();
	}
}
