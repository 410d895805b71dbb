/*
 * Sets the summonInterval float of the GameCore PlayMaker FSM to the buff sum and restores the
 * value read at Awake on Reset. An effect is spawned only for effect-only buffs or a value of
 * exactly -10. It is mirrored on x for enemy heroes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class SummonCoolDownBuff : Buff {
	protected const string RESOURCE_EFFECT = "Effect/Item/silent/silent_effect";

	private double originalCoolDown;

	private PlayMakerFSM fsm;
	private FsmFloat coolDown;
	Hero unit;
	
	protected exSpriteAnimation effectAnimation;

	protected override void Awake() {
		base.Awake();

		fsm = GameObject.Find("GameCore").GetComponent<PlayMakerFSM>();
		coolDown = fsm.FsmVariables.GetFsmFloat("summonInterval");
		originalCoolDown = coolDown.Value;
		unit = GetComponent<Hero>();
	}

	public override void AddBuff(BuffData buff) {
		base.AddBuff(buff);
		// An exact float match: -10 from data matches, -9.99 does not.
		if (buff.value == -10.0f || buff.effectOnly)
		{
			GameObject buffEffect = (GameObject)Instantiate(Resources.Load(RESOURCE_EFFECT, typeof(GameObject)));
			buffEffect.transform.parent = this.collider.transform;
			buffEffect.transform.localPosition = new Vector3(0, 0, 1);
			if (unit.UnitOwner == UnitOwner.Enemy)
				buffEffect.transform.localScale = Vector3.Scale(buffEffect.transform.localScale, new Vector3(-1, 1, 1));

			effectAnimation = buffEffect.GetComponent<exSpriteAnimation>();
		}
	}
	
	protected override void Reset() {
		fsm.FsmVariables.GetFsmFloat("summonInterval").Value = (float)originalCoolDown;
		// The null check covers the case where no effect was ever spawned.
		if (effectAnimation != null)
			Destroy(effectAnimation.gameObject);
	}
	
	protected override void UpdateValue(float value) {
		fsm.FsmVariables.GetFsmFloat("summonInterval").Value = value;
	}
}
