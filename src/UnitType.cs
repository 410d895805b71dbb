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
    /// AllUnitType's value 7 equals the count of the real types before it.
    /// </summary>
    AllUnitType,
    Boss,
}
