// The game's MP record of one side in versus play: a plain value that code copies out, changes and writes back.
/// <summary>
/// CurrentMP grows at GenMPRate MP per second up to Capacity.
/// </summary>
public struct MPData
{
	public float CurrentMP;
	public float Capacity;
	public double GenMPRate;
}
