/*
 * Implements a damageable unit. A hit is first reduced by defense and rolled for a critical. The
 * result is applied through the Hp property, which also resizes a child health bar. The unit then
 * sends a death or knockdown event to its PlayMaker FSM, or plays a short shake or red flash. On a
 * PVP client that is not host, hits only play these effects. GoToHell darkens and fades the
 * sprite, then destroys the object, raising unitDeadEvent first and unitDestroyEvent last.
 */
using UnityEngine;
using System.Collections;

public class Unit : MonoBehaviour
{
	public delegate void DamageDelegate();
	
    protected const string KNOCKDOWN_EVENT_NAME = "START_KNOCKDOWN";
    public const string DEATH_EVENT_NAME = "GO_TO_HELL";
    protected const string GAME_OVER_EVENT_NAME = "GAME_OVER";
    protected const float CRITICAL_KNOCKBACK_DISTANCE = 0.75f;
    private const string SPRITE_PLAYER_HP = "hp_bar_green";
    private const string SPRITE_ENEMY_HP = "hp_bar_red";

    [SerializeField]
    protected PlayMakerFSM fsm;

    protected exSprite sprite;
    protected exSprite hpSprite;
    protected exSprite hpBGSprite;
    protected exSpriteAnimation spriteAnimation;
    protected string summonKey;
    protected string summonName;
    protected UnitType unitType;
    protected float resistCritical;
    protected float defense;

    [SerializeField]
    protected UnitOwner unitOwner;
    public GamePlayMode gameMode;
    public bool syncPosition;

    protected Vector2 originalOffset;
    /// <summary>
    /// Every write goes through Mathf.Max, so this class only ever raises the stored knockback
    /// distance.
    /// </summary>
    protected float maxKnockbackDistance;

    public AudioClip[] sfxClips;

    public event UnitEventHandler unitDeadEvent;
    public event UnitEventHandler unitDestroyEvent;

	/// <summary>
	/// Invoked on every DealDamage call, even when defense later absorbs the hit or a PVP client
	/// only shows effects.
	/// </summary>
	public DamageDelegate dealDamageDelegate;
	public DamageDelegate healDamageDelegate;
	
    private BoxCollider bodyCollider;
    protected Transform unitTransform;
    protected float hp = 50.0f;
    protected float maxHp = 100.0f;
    private bool isVisible = true;

    #region public methods

    protected virtual void Awake()
    {
        unitTransform = transform;

        // The FSM on this object replaces any serialized reference and may be null, which the
        // event methods check for.
        fsm = GetComponent<PlayMakerFSM>();
        sprite = GetComponent<exSprite>();
        spriteAnimation = GetComponent<exSpriteAnimation>();

        // Requires an exSprite on this object; the offset recorded here is the rest position that
        // the shake returns to.
        originalOffset = sprite.offset;

        // The search includes this object and its children; bar sprites are matched by exact
        // object name, and the last match wins.
        exSprite[] exSprites = GetComponentsInChildren<exSprite>();
        for (int i = 0; i < exSprites.Length; i++)
        {
            if (exSprites[i].name.Equals("HPbar"))
            {
                hpSprite = exSprites[i];
            }
            else if (exSprites[i].name.Equals("HPbarBG"))
            {
                hpBGSprite = exSprites[i];
            }
        }

        bodyCollider = gameObject.GetComponent<BoxCollider>();
    }

    public virtual void DealDamage(float damage)
    {
        DealDamage(damage, 0);
    }

    public virtual void DealDamage(float damage, float criticalRate)
    {
        DealDamage(damage, criticalRate, 0);
    }

    public virtual void DealDamage(float damage, float criticalRate, float knockbackDistance)
    {
		if(dealDamageDelegate != null){
			dealDamageDelegate();
		}
		
        // On a non-host PVP client, hp is untouched and only feedback plays: heroes always shake,
        // while other units shake and bleed only for hits without knockback.
        if (gameMode == GamePlayMode.PVP && Manager.PhotonNetworkManager.IsHost() == false)
        {
            if ((unitType == UnitType.Hero) || knockbackDistance <= 0)
            {
                ShakeSprite();
                if (unitType != UnitType.Hero)
                {
                    Bleed();
                }
            }
            return;
        }

        // Flat reduction: 10 damage against 3 defense leaves 7, and a hit at or below defense has
        // no effect or event at all.
        damage -= defense;
        if (damage <= 0) { return; }

        // Resistance subtracts straight from the chance, so criticalRate 0.5 with resistCritical
        // 0.2 gives a 30% roll. A value of 1 or more always crits and 0 or less never does. A
        // critical doubles the post-defense damage, so the 7 above removes 14.
        float finalCritical = (criticalRate - resistCritical);
        if (finalCritical >= 1 || (finalCritical > 0 && UnityEngine.Random.Range(0, 1f) <= finalCritical)) //critical damage
        {
            Hp -= damage * 2;
            if (IsDead)
            {
                SendDeathEvent();
            }
            else if (fsm != null)
            {
                // Heroes are never knocked down by a critical and only shake; without an FSM, a
                // surviving critical target shows nothing.
                if (unitType == UnitType.Hero)
                {
                    ShakeSprite();
                }
                else
                {
                    //knockdown
                    if (knockbackDistance > CRITICAL_KNOCKBACK_DISTANCE)
                    {
                        // Critical knockback is raised to at least 0.75; for example, a knockback
                        // of 0.3 still records 0.75.
                        maxKnockbackDistance = Mathf.Max(knockbackDistance, maxKnockbackDistance);
                    }
                    else
                    {
                        maxKnockbackDistance = Mathf.Max(CRITICAL_KNOCKBACK_DISTANCE, maxKnockbackDistance);
                    }

                    fsm.SendEvent(KNOCKDOWN_EVENT_NAME);
                    Bleed();
                }
            }
        }
        else //normal damage
        {
            Hp -= damage;

            if (IsDead)
            {
                SendDeathEvent();
            }
            else
            {
                // Any positive knockback records the distance and, if an FSM exists, starts
                // knockdown, while zero or less just shakes; either way the unit then bleeds.
                if (knockbackDistance > 0)
                {
                    //knockback
                    maxKnockbackDistance = Mathf.Max(knockbackDistance, maxKnockbackDistance);

                    if (fsm != null)
                    {
                        fsm.SendEvent(KNOCKDOWN_EVENT_NAME);
                    }
                }
                else
                {
                    //foot damage
                    ShakeSprite();
                }

                Bleed();
            }
        }
    }

    public void HealDamage(float amount)
    {
        HealDamage(amount, 0);
    }

    /// <summary>
    /// Uses the same critical roll as damage but without resistance, and clamps to [0, maxHp]: hp
    /// 90 of 100 with a critical heal of 8 ends at 100, not 106.
    /// </summary>
    public void HealDamage(float amount, float criticalRate)
    {
        if (criticalRate >= 1 || (criticalRate > 0 && UnityEngine.Random.Range(0, 1f) <= criticalRate)) //critical health;
        {
            Hp = Mathf.Clamp(hp + amount * 2, 0, maxHp);
        }
        else //normal health
        {
            Hp = Mathf.Clamp(hp + amount, 0, maxHp);
        }
    }

    public bool IsDead
    {
        // Zero counts as dead, and hp may be negative because the damage path does not clamp it.
        get { return hp <= 0; }
    }

    public virtual void SendDeathEvent()
    {
        if (fsm != null)
        {
            fsm.SendEvent(DEATH_EVENT_NAME);
        }
    }

    public void SendGameOverEvent()
    {
        if (fsm != null)
        {
            fsm.SendEvent(GAME_OVER_EVENT_NAME);
        }
    }

    /// <summary>
    /// True pauses the animation on Idle and disables the FSM so no state transitions run; false
    /// resumes both.
    /// </summary>
    public void TriggerFreezeUnit(bool trigger)
    {
        if (trigger)
        {
            spriteAnimation.Pause();
            spriteAnimation.Play("Idle");
        }
        else
        {
            spriteAnimation.Resume();
        }

        if (fsm != null)
        {
            fsm.enabled = !trigger;
        }
    }

    public virtual void GoToHell()
    {
        //set collider to outer side
        if (this.collider is BoxCollider)
        {
            (this.collider as BoxCollider).center = new Vector3(0, 32767, 0);
        }

        gameObject.transform.position = gameObject.transform.position;

        // iTween calls these methods by name. Over one second SetSpriteColor dims RGB from 1 to
        // 0.2, then FadeOutSprite fades sprite and bar alpha to 0 and calls DestroySelf.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0.2f, "time", 1f, "easetype", iTween.EaseType.linear, "onupdate", "SetSpriteColor", "oncomplete", "FadeOutSprite"));

        if (unitDeadEvent != null) { unitDeadEvent(this); }
    }

    private void SetSpriteAlpha(float value)
    {
        if (sprite != null) { sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, value); }
        if (hpSprite != null) { hpSprite.color = new Color(hpSprite.color.r, hpSprite.color.g, hpSprite.color.b, value); }
        if (hpBGSprite != null) { hpBGSprite.color = new Color(hpBGSprite.color.r, hpBGSprite.color.g, hpBGSprite.color.b, value); }
    }

    private void SetSpriteColor(float value)
    {
        if (sprite != null) { sprite.color = new Color(value, value, value); }
    }

    private void FadeOutSprite()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 1f, "easetype", iTween.EaseType.linear, "onupdate", "SetSpriteAlpha", "oncomplete", "DestroySelf"));
    }

    /// <summary>
    /// Listeners are told before Object.Destroy is requested, while the unit is still usable.
    /// </summary>
    protected void DestroySelf()
    {
        if (unitDestroyEvent != null) { unitDestroyEvent(this); }
        Object.Destroy(gameObject);
    }

    public void Bleed()
    {
        // Restarting by name cancels a running flash, so each hit gets a full 0.5 s red tint
        // instead of being cut short.
        StopCoroutine("DoBleed");
        StartCoroutine("DoBleed");
    }

    private IEnumerator DoBleed()
    {
        sprite.color = Color.red;
        yield return new WaitForSeconds(0.5f);
        sprite.color = Color.white;
    }

    private void ShakeSprite()
    {
        StopCoroutine("DoShakeSprite");
        StartCoroutine("DoShakeSprite");
    }

    /// <summary>
    /// The shake swings ten times a second, and its amplitude of 0.1 × time shrinks to zero over
    /// half a second. For example, at time 0.475 the sine is -1, putting the sprite 0.0475 right of
    /// rest. The last line restores the exact rest offset.
    /// </summary>
    private IEnumerator DoShakeSprite()
    {
        float time = 0.5f;

        while (time > 0)
        {
            sprite.offset = new Vector2(originalOffset.x - 0.1f * time * Mathf.Sin(10 * 2 * Mathf.PI * time), sprite.offset.y);
            yield return new WaitForFixedUpdate();
            time -= Time.deltaTime;
        }

        sprite.offset = new Vector2(originalOffset.x, sprite.offset.y);
    }

    #endregion

    #region properties

    public bool IsVisible
    {
        get { return isVisible; }
        set
        {
            // Stopping the bleed keeps a pending flash from turning the sprite white after it is
            // hidden.
            if (value != isVisible)
            {
                isVisible = value;
                StopCoroutine("DoBleed");

                if (sprite != null)
                {
                    if (isVisible)
                    {
                        sprite.color = Color.white;
                    }
                    else
                    {
                        sprite.color = Color.clear;
                    }
                }
            }
        }
    }

    public string SummonKey
    {
        get { return summonKey; }
        set { summonKey = value; }
    }

    public string SummonName
    {
        get { return summonName; }
        set { summonName = value; }
    }

    public UnitType UnitType
    {
        get { return unitType; }
        set { unitType = value; }
    }

    /// <summary>
    /// Only the bar width is clamped, not hp: hp 120 of 100 shows a full bar, and hp -5 shows an
    /// empty one.
    /// </summary>
    public float Hp
    {
        get { return hp; }
        set
        {
            hp = value;
            if (hpSprite != null)
            {
                Vector2 scale = hpSprite.scale;
                scale.x = Mathf.Clamp01(hp / maxHp);
                hpSprite.scale = scale;
            }
        }
    }

    public float MaxHp
    {
        get { return maxHp; }
        set
        {
            // The current hp is lowered only if it exceeds the new cap, and this goes through Hp
            // so the bar is rescaled.
            if (value != maxHp)
            {
                maxHp = value;
                if (hp > maxHp)
                {
                    Hp = maxHp;
                }
            }
        }
    }

    public float ResistCritical
    {
        get { return resistCritical; }
        set { resistCritical = value; }
    }

    public float Defense
    {
        get { return defense; }
        set { defense = value; }
    }

    public UnitOwner UnitOwner
    {
        get { return unitOwner; }
        set
        {
            unitOwner = value;

            // Only units owned by Player get the green bar; every other owner gets red.
            if (hpSprite != null)
            {
                if (unitOwner == UnitOwner.Player)
                {
                    hpSprite.SetSprite(hpSprite.atlas, hpSprite.atlas.GetIndexByName(SPRITE_PLAYER_HP));
                }
                else
                {
                    hpSprite.SetSprite(hpSprite.atlas, hpSprite.atlas.GetIndexByName(SPRITE_ENEMY_HP));
                }
            }
        }
    }

    public Transform UnitTransform
    {
        get { return unitTransform; }
    }

    public exSprite Sprite
    {
        get { return sprite; }
        set { sprite = value; }
    }

    public exSpriteAnimation SpriteAnimation
    {
        get { return spriteAnimation; }
        set { spriteAnimation = value; }
    }

    public PlayMakerFSM Fsm
    {
        get { return fsm; }
        set { fsm = value; }
    }

    public GamePlayMode GameMode
    {
        get { return gameMode; }
        set { gameMode = value; }
    }

    public BoxCollider BodyCollider
    {
        get { return bodyCollider; }
        set { bodyCollider = value; }
    }

    public bool SyncPosition
    {
        get { return syncPosition; }
        set { syncPosition = value; }
    }

    #endregion

    public void PlayUnitSfx(int index)
    {
        // An index at or past the array length plays nothing.
        if (sfxClips.Length > index)
        {
            Manager.Audio.Play(sfxClips[index]);
        }
    }

    /// <summary>
    /// Draws a red hp/maxHp label at the unit's screen position with immediate-mode GUI, so it must
    /// be called during an OnGUI pass.
    /// </summary>
    public void OnGUI2()
    {
        GUI.color = Color.red;
        Vector3 carmeraPos = Camera.mainCamera.WorldToScreenPoint(transform.position);
        GUI.Label(new Rect(carmeraPos.x, carmeraPos.y, 200, 20), hp + "/" + maxHp);
    }
}
