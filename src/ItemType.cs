/// <summary>
/// Item categories; AllItemType, value 4, follows the four specific kinds.
/// </summary>
public enum ItemType
{
	Basic,
	Currency,
	InGame,
	BeforeGame,
	AllItemType,
}
