/*
 * Holds one static string-to-string message map shared by all callers.
 */
using System.Collections.Generic;

public static class ScreenDebug
{
	public static Dictionary<string, string> screenMessage = new Dictionary<string, string>();
}
