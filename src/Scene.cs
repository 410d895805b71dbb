/// <summary>
/// Thirteen scenes numbered 0 to 12 in declaration order.
/// </summary>
public enum Scene
{
	MainMenu,
	MapSelection,
	UserProfile,
	UpgradeMenu,
	SelectionMenu,
	PlayGame,
	Loading,
	OP_Slayer,
	OP_Gunner,
	OP_Mage,
	Lobby,
	Ending,
	PrivacyPolicy,
}
