/*
 * Drives the shared freezeSkill flag of the GameCore PlayMaker FSM: any nonzero buff sum sets it
 * true and a zero sum sets it false. Reset restores the value read at Awake.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class FreezeSkillBuff : Buff {
	protected const string RESOURCE_EFFECT = "Effect/Item/curse/curse_effect";

	private Hero hero;
	private bool originalFreezeSkill;
	private PlayMakerFSM fsm;
	private FsmBool freezeSkill;
	
	protected exSpriteAnimation effectAnimation;

	protected override void Awake() {
		base.Awake();
		fsm = GameObject.Find("GameCore").GetComponent<PlayMakerFSM>();
		freezeSkill = fsm.FsmVariables.GetFsmBool("freezeSkill");
		originalFreezeSkill = freezeSkill.Value;
	}

	public override void AddBuff(BuffData buff) {
		base.AddBuff(buff);

		// Each call spawns an effect under the collider. effectAnimation holds only the latest
		// one, and that is the one Reset destroys.
		GameObject buffEffect = (GameObject)Instantiate(Resources.Load(RESOURCE_EFFECT, typeof(GameObject)));
		buffEffect.transform.parent = this.collider.transform;
		buffEffect.transform.localPosition = new Vector3(0, 0, 1);
		
		effectAnimation = buffEffect.GetComponent<exSpriteAnimation>();
	}
	
	protected override void Reset() {
		fsm.FsmVariables.GetFsmBool("freezeSkill").Value = originalFreezeSkill;
		Destroy(effectAnimation.gameObject);
		
		Debug.Log("Reset " + Time.realtimeSinceStartup);
	}

	protected override void UpdateValue(float value) {
		// This is an exact test, so sums such as 0.5 or -1 both freeze.
		if (value == 0) {
			fsm.FsmVariables.GetFsmBool("freezeSkill").Value = false;
		} else {
			fsm.FsmVariables.GetFsmBool("freezeSkill").Value = true;
		}
	}
}
