using System.Collections;
using System.Collections.Generic;

public static class Extensions
{
	/// <summary>
	/// The definitions of a configuration's list, in order.
	/// </summary>
	public static List<Definition> ToList(this ArrayList list)
	{
		List<Definition> definitions = new List<Definition>();
		foreach (Definition def in list)
		{
			definitions.Add(def);
		}
		return definitions;
	}
}
