/*
 * A base component for attacks and abilities, which tracks every Unit inside its attack trigger,
 * keeps a cooldown timer and a combo counter, and plays sounds and effects. Enter and exit events
 * from the optional PhysicsEventDispatcher are subscribed in OnEnable and released in OnDisable,
 * so the targets list only changes while the component is enabled. Awake must create that list
 * before any handler or HasTarget runs. Callers drive the timing themselves: ResetCooldown after
 * acting, then CoolDown each frame with elapsed time until CanAttack turns true.
 */
using UnityEngine;
using System.Collections.Generic;

public class Action : MonoBehaviour 
{
	protected Character ownerCharacter;

	[SerializeField] protected PhysicsEventDispatcher AttackCollider;

	[SerializeField] protected float power;
	[SerializeField] protected float criticalRate;

	public float knockbackDistance;

	public int numberOfCombo = 1;
	public int currentCombo;

	public float interval;

	public GameObject[] hitEffects;
	public GameObject[] effectPrefabs;
	public AudioClip[] sfxClips;

	protected List<Unit> targets;
	
	protected float cooldown;

	/// <summary>
	/// Lazily finds a Character on the same GameObject the first time it is read while unset; the
	/// setter can point it elsewhere.
	/// </summary>
	public Character OwnerCharacter
	{
		get
		{
			if(ownerCharacter == null)
			{
				ownerCharacter = GetComponent<Character>();
			}

			return ownerCharacter;
		}

		set
		{
			ownerCharacter = value;
		}
	}

	public float Power
	{
		get
		{
			return power;
		}
		set
		{
			power = value;
		}
	}

	public float CriticalRate
	{
		get
		{
			return criticalRate;
		}
		set
		{
			criticalRate = value;
		}
	}

	public bool HasTarget
	{
		get
		{
			return targets.Count > 0;
		}
	}

	public bool CanAttack
	{
		get
		{
			// The cooldown starts at zero, so the action may fire at once until ResetCooldown is
			// first called.
			return cooldown <= 0;
		}
	}

	public void ResetCombo()
	{
		currentCombo = 0;
	}

	public void AccumulateCombo()
	{
		// The index wraps: with numberOfCombo 3 it runs 0, 1, 2, 0. Because this is integer
		// modulo, a numberOfCombo of 0 throws DivideByZeroException.
		currentCombo = (currentCombo + 1) % numberOfCombo;
	}

	public void ResetCooldown()
	{
		cooldown = interval;
	}

	public void CoolDown(float time)
	{
		// The value may go below zero; CanAttack only compares it against zero.
		cooldown -= time;
	}

	public void PlaySfx(int index)
	{
		// Only the upper bound is checked, so an index past the array plays nothing.
		if(sfxClips.Length > index)
		{
			Manager.Audio.Play(sfxClips[index]);
		}
	}

	protected void TriggerEffect(int index)
	{
		if(effectPrefabs.Length > index)
		{
			// The prefab's own position is used as an offset from this object. With this object at
			// (10,0,0) and a prefab at (1,0.5,0), the effect spawns at (11,0.5,0), or at (9,0.5,0)
			// with its x scale negated when the owner faces the inverse direction.
			if(OwnerCharacter.InverseDirection == false)
			{
				var clone = (GameObject) Instantiate(effectPrefabs[index], 
				                                     new Vector3(transform.position.x + effectPrefabs[index].transform.position.x,
				            											transform.position.y + effectPrefabs[index].transform.position.y,
				            											transform.position.z + effectPrefabs[index].transform.position.z),
																	Quaternion.identity);
			}
			else
			{
				GameObject clone = (GameObject)Instantiate(effectPrefabs[index],
				                                           new Vector3(transform.position.x - effectPrefabs[index].transform.position.x,
                                         											transform.position.y + effectPrefabs[index].transform.position.y,
                                         											transform.position.z + effectPrefabs[index].transform.position.z),
                                         											Quaternion.identity);
				clone.transform.localScale = Vector3.Scale(clone.transform.localScale, new Vector3(-1, 1, 1));
			}
		}
	}

	protected virtual void Awake()
	{
		targets = new List<Unit>();
	}
	
	protected virtual void OnEnable()
	{
		if(AttackCollider != null)
		{
			AttackCollider.TriggerEnterHandler += HandleAttackColliderTriggerEnter;
			AttackCollider.TriggerExitHandler += HandleAttackColliderTriggerExit;
		}
	}
	
	protected virtual void OnDisable()
	{
		if(AttackCollider != null)
		{
			AttackCollider.TriggerEnterHandler -= HandleAttackColliderTriggerEnter;
			AttackCollider.TriggerExitHandler -= HandleAttackColliderTriggerExit;
		}
	}
	
	protected void HandleAttackColliderTriggerEnter(Collider other)
	{
		Unit unit = other.GetComponent<Unit>();
		
		// The Contains check keeps each unit in the list only once, even when it enters through
		// several colliders.
		if(unit != null && !targets.Contains(unit))
		{
			targets.Add(unit);
		}
	}
	
	protected void HandleAttackColliderTriggerExit(Collider other)
	{
		Unit unit = other.GetComponent<Unit>();
		
		if(unit != null)
		{
			targets.Remove(unit);
		}
	}
}
