/*
 * Raises the character's Defense by the buff sum. The barrier effect is created in Awake, so it
 * shows as soon as the component is added, before any AddBuff. Reset restores Defense and plays
 * the effect's destroy clip instead of destroying the object.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class InvincibleBuff : Buff {
	protected const string RESOURCE_EFFECT = "Effect/Item/Barrier/Barrier";
	public const float INVINCIBLE_ARMOR = 100000;

	private Character character;
	private float originalDefense;
	
	private exSpriteAnimation effectAnimation;
	
	protected override void Awake() {
		base.Awake();
		
		character = GetComponent<Character>();
		originalDefense = character.Defense;
		
		GameObject buffEffect = (GameObject)Instantiate(Resources.Load(RESOURCE_EFFECT, typeof(GameObject)));
		// The effect is placed at the collider's world position first and then parented, so it
		// keeps that position.
		Vector3 pos = this.collider.transform.position;
		buffEffect.transform.position = pos;
		buffEffect.transform.parent = this.collider.transform;
		
		effectAnimation = buffEffect.GetComponent<exSpriteAnimation>();
		effectAnimation.Play("start");
	}
	
	protected override void Reset() {
		character.Defense = originalDefense;
		
		effectAnimation.Stop();
		effectAnimation.Play("destroy");
	}
	
	protected override void UpdateValue(float value) {
		character.Defense = originalDefense + value;
	}
}
