/// <summary>
/// Handle configuration evolve
/// </summary>
public interface IConfiguration
{
	Character SetupConfig(Definition unitDef, Character paramChar);
	/// <summary>
	/// Overload taking an explicit level; the other overload receives none.
	/// </summary>
	Character SetupConfig(Definition unitDef, Character paramChar, int level);
}
