/// <summary>
/// Two currencies, coins or gems; Coins is zero and the default.
/// </summary>
public enum BuyUnit
{
    Coins,
    Gems,
}
