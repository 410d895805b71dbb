// The game's check of a condition that must hold: a false one is logged as an error.
using UnityEngine;

public static class Assertion
{
	public static void Assert(bool condition, string message)
	{
		if (!condition)
		{
			Debug.LogError("Assertion failed: " + message);
		}
	}
}
