/*
 * Plays a sprite animation and, once its clip time passes the clip length, broadcasts a PlayMaker
 * finish event, calls the subscribed handler and destroys its own game object.
 */
using UnityEngine;

public class SpecialAttack : MonoBehaviour
{


	private const string SPECIAL_ATTACK_FINISHED_EVENT_NAME = "SPECIAL_ATTACK_FINISHED";

	private int spIndex;
	public int SpIndex
	{
		get
		{
			return spIndex;
		}
		set
		{
			spIndex = value;
		}
	}
	
	private exSpriteAnimation spriteAnimation;
	private exSpriteAnimState attackAnimation;


	public SpecialAttackEventHandler spAttackEvent;

	void Awake ()
	{
		spriteAnimation = GetComponent<exSpriteAnimation>();
		attackAnimation = spriteAnimation.GetAnimation(spriteAnimation.defaultAnimation.name);
	}
	void Update ()
	{
		// Checked every frame; strict greater-than waits until time exceeds length.
		if(attackAnimation.time> attackAnimation.length)
		{
			PlayMakerFSM.BroadcastEvent(SPECIAL_ATTACK_FINISHED_EVENT_NAME);
			if(spAttackEvent!=null)
			{
				spAttackEvent(this);
			}
			Destroy(this.gameObject);
		}
	}

}
