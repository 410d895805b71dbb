using UnityEngine;

public enum UnitType
{
    Base,
    Hero,
    SummonHero,
    SummonUnit,
	EnvUnit,
	ItemSummon,
	EnemyUnit,

    /// <summary>
    /// AllUnitType is last, so its value 7 equals the count of real types.
    /// </summary>
    AllUnitType,
}
