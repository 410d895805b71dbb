/// <summary>
/// Callback taking one SpecialAttack argument and returning nothing.
/// </summary>
public delegate void SpecialAttackEventHandler(SpecialAttack sender);
