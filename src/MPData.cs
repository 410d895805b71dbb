/// <summary>
/// CurrentMP grows at GenMPRate MP per second up to Capacity.
/// </summary>
public struct MPData
{
	public float CurrentMP;
	public float Capacity;
	public double GenMPRate;
}
