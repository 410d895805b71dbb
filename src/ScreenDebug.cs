// The game's debug messages by key, which debug drawing code fills.
using System.Collections.Generic;

public static class ScreenDebug
{
	public static Dictionary<string, string> screenMessage = new Dictionary<string, string>();
}
