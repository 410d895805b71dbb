/*
 * An Action that heals wounded allies in its attack trigger, while a second dispatcher on the same
 * GameObject records nearby units from other owners. NeedToUse reports whether any target is alive
 * and below its maximum HP. IsBeingWatched reports whether any such enemy is recorded. Heal resets
 * the cooldown, heals one target and spawns the current combo's hit effect near that target's
 * collider.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealingSpell : Action 
{	
	private List<Unit> enemies;

	
	private PhysicsEventDispatcher body;

	public bool NeedToUse
	{
		get
		{
			foreach(Unit unit in targets)
			{
				if(unit.Hp > 0 && unit.Hp < unit.MaxHp)
				{
					return true;
				}
			}
			
			return false;
		}
	}

	public bool IsBeingWatched
	{
		get
		{
			return enemies.Count > 0;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		enemies = new List<Unit>();

		// A component's own transform is used here, so body is the PhysicsEventDispatcher on this
		// same GameObject.
		Transform bodyTransform = transform;

		if(bodyTransform != null)
		{
			this.body = bodyTransform.GetComponent<PhysicsEventDispatcher>();
		}
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		if(body != null)
		{
			body.TriggerEnterHandler += HandleTriggerEnter;
			body.TriggerExitHandler += HandleTriggerExit;
		}
	}
	
	protected override void OnDisable ()
	{
		base.OnDisable ();
		
		if(body != null)
		{
			body.TriggerEnterHandler -= HandleTriggerEnter;
			body.TriggerExitHandler -= HandleTriggerExit;
		}
	}

	private void HandleTriggerEnter(Collider other)
	{
		// The Unit is looked up on the collider's grandparent, two levels above the collider
		// object.
		Transform parentUnit = other.transform.parent;
		
		if(parentUnit != null)
		{
			parentUnit = parentUnit.parent;
			
			if(parentUnit != null)
			{
				Unit unit = parentUnit.GetComponent<Unit>();
				Unit unitThis = this.GetComponent<Unit>();
				
				// This keeps only units other than itself whose owner differs from this object's
				// Unit, each stored once.
				if(unit != null && unit != unitThis && unit.UnitOwner != unitThis.UnitOwner && !enemies.Contains(unit))
				{
					enemies.Add(unit);
				}
			}
		}
	}
	
	private void HandleTriggerExit(Collider other)
	{
		Transform parentUnit = other.transform.parent;
		
		if(parentUnit != null)
		{
			parentUnit = parentUnit.parent;
			
			if(parentUnit != null)
			{
				Unit unit = parentUnit.GetComponent<Unit>();
				
				if(unit != null)
				{
					// Exit does not check the owner; removing a unit that is not in the list has
					// no effect.
					enemies.Remove(unit);
				}
			}
		}
	}

	private void Heal()
	{
		ResetCooldown();

		Vector2? effectPosition = null;

		foreach(Unit unit in targets)
		{
			if(unit.Hp > 0 && unit.Hp < unit.MaxHp)
			{
				unit.HealDamage(power, criticalRate);

				if(hitEffects.Length > currentCombo)
				{
					Transform unitTransform = unit.transform;
					var collider = (BoxCollider) unit.collider;
					// The effect lands at the collider center in world space, offset at random by
					// up to a quarter of the collider size. For a size of (2,4), that is ±0.5 in x
					// and ±1 in y, with z 0.001 in front of the unit.
					Vector2 offsetLimit = new Vector2(collider.size.x / 4, collider.size.y / 4);
					Vector2 colliderRandom = new Vector2(Random.Range (-offsetLimit.x, offsetLimit.x),Random.Range (-offsetLimit.y, offsetLimit.y));
					Vector2 newPosition = unitTransform.TransformPoint(collider.center);
					Vector3 effectPositionApply = new Vector3(newPosition.x + colliderRandom.x, newPosition.y + colliderRandom.y, unitTransform.position.z - 0.001f);
					if(effectPosition != null){
						effectPosition = Vector3.Lerp(effectPosition.Value, effectPositionApply, 0.5f);
					}else{
						effectPosition = effectPositionApply;
					}
					Instantiate(hitEffects[currentCombo], effectPosition.Value, Quaternion.identity);
				}

				// Only the first wounded living target in list order is healed per cast.
				return;
			}
		}
	}

	private void TriggerHealingEffect(int index)
	{
		// A private wrapper around the inherited TriggerEffect.
		TriggerEffect(index);
	}

	public void PlayHealSfx(int index)
	{
		PlaySfx(index);
	}
}
