/// <summary>
/// Reordering members changes the number each language maps to.
/// </summary>
public enum GameLanguage
{
	English,
	Japanese,
	zh_HanS, // Simplified Chinese
	zh_HanT, // Traditional Chinese
	Korean,
}
