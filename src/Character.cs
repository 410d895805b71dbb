/*
 * A Unit that adds movement speed and direction, a facing flag, an attack cooldown, item
 * dictionaries, and its own handling of death, revive and knockback. SendDeathEvent either sends
 * the death event to fsm at once or, for a revivable main unit in PVE, only raises beforeDeadEvent
 * and leaves the event for ProcessRevive(false). GoToHell raises the knockback distance to at
 * least the critical value and starts DoKnockback. That coroutine slides the unit along x for half
 * a second, then restores the sprite offset and clears the distance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Character : Unit
{
	public enum Direction
	{
		None,
		Left,
		Right
	}


	private float attackCooldown;
	private float moveSpeed = 2;

	private Direction moveDirection;
	private bool inverseDirection;


	#region Action Ingame ItemList
	private Dictionary<string, float> itemList;
	private Dictionary<string, Dictionary<string, string>> basicItemDict;
	#endregion


			
	private float attackInterval = 1;
	public bool isMainUnit = false;
	public bool donotRevive = false;

	public event UnitEventHandler beforeDeadEvent;



	protected override void Awake()
	{
		base.Awake();
		// Starts the timer at attackInterval, 1 by default, so a freshly spawned character waits
		// one interval before CanAttack is true.
		ResetAttackCooldown();
	}

	public float AttackCooldown
	{
		get
		{
			return attackCooldown;
		}

		set
		{
			attackCooldown = value;
		}
	}

	public float AttackInterval
	{
		get
		{
			return attackInterval;
		}

		set
		{
			attackInterval = value;
		}
	}

	public float MoveSpeed
	{
		get
		{
			return moveSpeed;
		}

		set
		{
			moveSpeed = value;
		}
	}

	public Direction MoveDirection
	{
		get
		{
			return moveDirection;
		}

		set
		{
			moveDirection = value;
		}
	}

	public bool InverseDirection
	{
		get
		{
			return inverseDirection;
		}

		set
		{
			inverseDirection = value;
		}
	}

	public Dictionary<string, float> ItemList {
		get{ return itemList; }
		set{ itemList = value; }
	}

	public Dictionary<string, Dictionary<string, string>> BasicItemDict {
		get{ return basicItemDict; }
		set{ basicItemDict = value; }
	}

	public void ResetAttackCooldown()
	{
		attackCooldown = attackInterval;
	}

	public void CoolDownAttack(float time)
	{
		attackCooldown -= time;
	}

	public bool CanAttack
	{
		get
		{
			return attackCooldown <= 0;
		}
	}

	public override void SendDeathEvent()
	{
		// In PVE mode, a main unit that may still be revived only raises beforeDeadEvent.
		// The death event is sent later by ProcessRevive(false). On every other path, the event
		// fires only if fsm exists.
		if (!donotRevive && isMainUnit && Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE && beforeDeadEvent != null) { 
			beforeDeadEvent(this);
		} else { 			
			if (fsm != null) {
				// On this path, listeners are told before the fsm changes state.
				if (beforeDeadEvent != null) {beforeDeadEvent(this);}
				fsm.SendEvent(DEATH_EVENT_NAME);
			}
		}
	}

	public Direction FlipDirection(Direction direction)
	{
		switch(direction)
		{
			case Direction.Left:
			return Direction.Right;
			
			case Direction.Right:
			return Direction.Left;
		}

		// None, and any other value, comes back unchanged.
		return direction;
	}

	public void ProcessRevive(bool isRevived)
	{
		if (!isRevived) {
			// Setting donotRevive sends any later SendDeathEvent call down its direct path. A true
			// argument does nothing here.
			donotRevive = true;
			if (fsm != null) {
				Debug.Log (SummonName + " SendEvent:DEATH_EVENT_NAME");
				fsm.SendEvent (DEATH_EVENT_NAME);
			}
		}
	}

	public override void GoToHell ()
	{		
		base.GoToHell ();
		maxKnockbackDistance = Mathf.Max (CRITICAL_KNOCKBACK_DISTANCE, maxKnockbackDistance);
		Knockback ();
	}

	public void Knockback()
	{
		if (unitType == UnitType.Boss)
			return;
		
		// Player units are pushed toward negative x and Enemy units toward positive x; any other
		// owner is not moved. StopAllCoroutines cancels a knockback already running on this
		// component.
		switch(unitOwner)
		{
		case UnitOwner.Player:
			StopAllCoroutines ();		
			StartCoroutine(DoKnockback(-maxKnockbackDistance));
			break;
			
		case UnitOwner.Enemy:
			StopAllCoroutines ();		
			StartCoroutine(DoKnockback(maxKnockbackDistance));
			break;
		}
	}
	
	protected virtual IEnumerator DoKnockback(float distance)
	{
		var duration = 0.5f;
		var time = 0.5f;
		
		// Each step moves distance × deltaTime / 0.5, so the total is about the full distance. For
		// example, a distance of 2 with a step of 0.02 moves 0.08 per step over 25 steps.
		while (time > 0) {
			yield return new WaitForFixedUpdate ();
			time -= Time.deltaTime;
			unitTransform.position += new Vector3 (distance * Time.deltaTime / duration, 0, 0);
		}
		sprite.offset = new Vector2 (originalOffset.x, sprite.offset.y);
		// Clears the distance so that the next GoToHell starts again from the critical minimum.
		maxKnockbackDistance = 0;
	}


}
