using System.Collections;

public static class Utils
{
	/// <summary>
	/// A table from alternating keys and values, e.g. Hash("Hero", hero, "UnitDef", def).
	/// </summary>
	public static Hashtable Hash(params object[] keyValuePairs)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i < keyValuePairs.Length; i += 2)
		{
			table.Add(keyValuePairs[i], keyValuePairs[i + 1]);
		}
		return table;
	}

	/// <summary>
	/// Seeds the engine's Random from the clock, so that each roll after it differs.
	/// </summary>
	public static void SeedRandomizer()
	{
		UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
	}

	public static bool IsEmpty(string text)
	{
		return string.IsNullOrEmpty(text);
	}
}
