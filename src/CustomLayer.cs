/// <summary>
/// This layer will be used for calculating warper point of each hero
/// </summary>
public enum CustomLayer
{
	/// <summary>
	/// Starts at 8 because Unity reserves layers 0 to 7 for built-in use.
	/// </summary>
	BodyAlly = 8,
	BodyEnemy = 9,
	BulletAlly = 10,
	BulletEnemy  = 11,
}
