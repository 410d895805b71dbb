/// <summary>
/// https://doc.photonengine.com/en-us/pun/current/getting-started/pun-basics
/// </summary>
public enum EventCode : byte
{
	/// <summary>
	/// Photon reserves event codes 200 and up, so custom codes stay below.
	/// </summary>
	CustomEvent = 100,
}
