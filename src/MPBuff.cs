/*
 * Sets a side's MP generation rate to the buff sum, replacing the rate rather than adding to it.
 * The player's rate goes to the GameCore MPGenerator and the enemy's into the enemy profile's MP
 * data. The rate to restore is captured at Awake and updated from the generator's rate-change
 * event, which is unsubscribed in OnDestroy. A buff with value 0 also plays an effect and tints
 * the player's MP bar.
 */
using UnityEngine;

public class MPBuff : Buff {
	protected const string RESOURCE_EFFECT = "Effect/Item/mind/mind_effect";

	private Unit unit;
	private double orginialGenMPRate;

	private MPGenerator mpGenerator;

	protected override void Awake() {
		base.Awake();

		unit = GetComponent<Unit>();
		
		mpGenerator = GameObject.Find("GameCore").GetComponent<MPGenerator>();
		mpGenerator.genMPRateChangeEvent += HandleOriginalValueChange;

		if(unit.UnitOwner == UnitOwner.Player) {
			orginialGenMPRate = Manager.UserProfileManager.PvpProfile.MpData.GenMPRate;
		}
		else {
			orginialGenMPRate = Manager.UserProfileManager.EnemyProfile.MpData.GenMPRate;
		}
	}

	public override void AddBuff(BuffData buff) {
		base.AddBuff(buff);

		if(buff.value == 0) {
			PlayBuffEffect();
			if(unit.UnitOwner == UnitOwner.Player) {
				mpGenerator.ChangeMPBar(new Color(0.78431374f, 0.19607843f, 0.5882353f));
			}
		}
	}

	/// <summary>
	/// Declared virtual rather than override, so it hides Buff.AddStack and is reached only through
	/// an MPBuff reference. It calls base.AddBuff, so a duplicate id refreshes instead of stacking.
	/// </summary>
	public virtual void AddStack(BuffData buff) {
		base.AddBuff(buff);
		
		if(buff.value == 0) {
			PlayBuffEffect();
			if(unit.UnitOwner == UnitOwner.Player) {
				mpGenerator.ChangeMPBar(new Color(0.78431374f, 0.19607843f, 0.5882353f));
			}
		}
	}

	protected void OnDestroy() {
		mpGenerator.genMPRateChangeEvent -= HandleOriginalValueChange;
	}
	
	protected override void Reset() {
		if(unit.UnitOwner == UnitOwner.Player) {
			mpGenerator.GenMPRate = orginialGenMPRate;
		}
		else {
			MPData enemyMPdata = Manager.UserProfileManager.EnemyProfile.MpData;
			enemyMPdata.GenMPRate = orginialGenMPRate;
			Manager.UserProfileManager.EnemyProfile.MpData = enemyMPdata;
		}

		if(unit.UnitOwner == UnitOwner.Player) {
			mpGenerator.ChangeMPBar(Color.white);
		}
		
		Debug.Log("Reset MPBuff " + Time.realtimeSinceStartup);
	}
	
	protected override void UpdateValue(float value) {
		if(unit.UnitOwner == UnitOwner.Player) {
			mpGenerator.GenMPRate = value;
		}
		else {
			MPData enemyMPdata = Manager.UserProfileManager.EnemyProfile.MpData;
			enemyMPdata.GenMPRate = value;
			Manager.UserProfileManager.EnemyProfile.MpData = enemyMPdata;
		}
	}

	/// <summary>
	/// Only events for this unit's side update the stored rate, so Reset restores the latest base
	/// rate.
	/// </summary>
	public void HandleOriginalValueChange(UnitOwner unitOwner, float genMPRate) {
		if(unit.UnitOwner == unitOwner) {
			orginialGenMPRate = genMPRate;
		}
	}

	public void PlayBuffEffect() {
		GameObject buffEffect = (GameObject)Instantiate(Resources.Load(RESOURCE_EFFECT, typeof(GameObject)));
		buffEffect.transform.parent = this.collider.transform;
		buffEffect.transform.localPosition = new Vector3(0, 0, 1);
	}
}
