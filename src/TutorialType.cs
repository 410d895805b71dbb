/// <summary>
/// Three tutorial kinds numbered 0 to 2: Upgrade, Select, InGame.
/// </summary>
public enum TutorialType
{
	Upgrade,
	Select,
	InGame,
}
