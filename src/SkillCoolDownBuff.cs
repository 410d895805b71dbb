/*
 * Shortens skill cooldowns by a percentage by rewriting the attackCoolDown text in each of the
 * hero's SpDef definitions. The original texts are saved per definition key at Awake and written
 * back on Reset. Reset also destroys the effect most recently spawned by AddBuff.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using HutongGames.PlayMaker;

public class SkillCoolDownBuff : Buff {
	protected const string RESOURCE_EFFECT = "Effect/Item/endure/endure_effect";

	private Hero hero;
	private double originalCoolDown;

	private PlayMakerFSM fsm;
	private FsmFloat coolDown;
	
	private Dictionary<string, string> originalDefList;
	
	protected exSpriteAnimation effectAnimation;

	protected override void Awake() {
		base.Awake();
		hero = GetComponent<Hero>();

		//以Key為單位，記錄角色原有的技能設定值
		originalDefList = new Dictionary<string, string>();
		foreach (Definition spDef in hero.SpDef) {
			Hashtable atrMap = spDef.AttributeMap;
			if(atrMap.ContainsKey("attackCoolDown")) {
				originalDefList.Add(spDef.Key, (string)atrMap["attackCoolDown"]);
			}
		}
	}

	public override void AddBuff(BuffData buff) {
		base.AddBuff(buff);
		
		GameObject buffEffect = (GameObject)Instantiate(Resources.Load(RESOURCE_EFFECT, typeof(GameObject)));
		buffEffect.transform.parent = this.collider.transform;
		buffEffect.transform.localPosition = new Vector3(0, 0, 1);
		
		effectAnimation = buffEffect.GetComponent<exSpriteAnimation>();
	}
	
	protected override void Reset() {
		foreach (Definition spDef in hero.SpDef) {
			if(originalDefList.ContainsKey(spDef.Key)) {
				spDef.AttributeMap["attackCoolDown"] = originalDefList[spDef.Key];
			}
		}
		
		Destroy(effectAnimation.gameObject);
		
		Debug.Log("Reset " + Time.realtimeSinceStartup);
	}
	
	protected override void UpdateValue(float value) {
		foreach (Definition spDef in hero.SpDef) {
			Hashtable atrMap = spDef.AttributeMap;
			if(atrMap.ContainsKey("attackCoolDown")) {
				// The cooldown is always computed from the saved original, so repeated updates
				// don't compound. The sum is a percent: original 10 with sum 20 gives 10 −
				// 10×20×0.01 = 8, and sums of 100 or more clamp to 0.
				float orginial = float.Parse(originalDefList[spDef.Key], CultureInfo.InvariantCulture);
				atrMap["attackCoolDown"] = (Mathf.Max(0, orginial - (orginial * value * 0.01f))).ToString(CultureInfo.InvariantCulture);
			}
		}
	}
}
