using UnityEngine;

/// <summary>
/// Seven purchase kinds numbered 0 to 6, from Hero through Support.
/// </summary>
public enum PurchaseType
{
	Hero,
	Base,
	AutoHero,
	Unit,
	SpecialSkill,
	Item,
	Support,
}
