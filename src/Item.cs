/*
 * Base behaviour for dropped items. Any collider carrying a Hero calls TriggerEffect(Collider),
 * both on enter and on every stay callback. The default version of that method only logs and sends
 * the FSM event Item/HERO_PICKED. Subclasses override it for pickup, and override the
 * GameEventType overload for use, which returns false by default. Awake caches the FSM, sprite,
 * font and glow sprite that the fade, appear time and auto-collect methods rely on, and each
 * override of Awake calls base.Awake before using them.
 */
using UnityEngine;
using System.Collections;

public abstract class Item : MonoBehaviour
{
	/// <summary>
	/// Raised by AddToUserProfile with the item itself; it is null while nothing is subscribed.
	/// </summary>
	public event ItemPickHandler itemPickEvent;
	
	public const float FLOOR_HEIGHT = 0.11f;
    protected const string RESOURCE_MP_EFFECT = "Effect/Item/healing/MPheal";
    protected const string RESOURCE_HEALING = "Effect/Item/healing/healing";
    protected const string RESOURCE_HEALING_CAST = "Effect/Item/healing/healing_casting";
    protected PlayMakerFSM fsm;
    protected exSprite sprite;
    protected exSprite effectSprite;
    [SerializeField]
    private exSprite getItemSprite;
    protected exSpriteFont font;
    private bool autoCollect = false;
    protected Definition itemDef;
    public GameObject getItemEffect;
    public GameObject itemGlowEffect;
    private MeshRenderer[] meshRenders;
    private float floorHeight = FLOOR_HEIGHT;
    public float affectedValue = 1;

    public float FloorHeight
    {
        get
        {
            return floorHeight;
        }

    }

    public Definition ItemDef
    {
        get
        {
            return itemDef;
        }
        set
        {
            itemDef = value;
        }
    }

    protected virtual void Awake()
    {
        fsm = GetComponent<PlayMakerFSM>();
		sprite = GetComponent<exSprite>();
		font = gameObject.GetComponentInChildren<exSpriteFont>();
		if(getItemSprite != null)
		{
			// The collect sprite stays hidden until PlayGetItemEffect shows it.
			getItemSprite.gameObject.active = false;
		}

        if (itemGlowEffect != null)
        {
            effectSprite = itemGlowEffect.GetComponent<exSprite>();
        }

        if (this.rigidbody != null)
        {
            this.rigidbody.Sleep();
        }
    }
	
	public virtual void OnTriggerEnter(Collider otherCollider){
		if(IsPickedByHero(otherCollider)){
			TriggerEffect(otherCollider);
		}
	}
	
	/// <summary>
	/// Runs again for as long as a Hero stays inside, so TriggerEffect repeats until the collider
	/// is disabled or the object is destroyed.
	/// </summary>
	public virtual void OnTriggerStay(Collider otherCollider){
		if(IsPickedByHero(otherCollider)){
			TriggerEffect(otherCollider);
		}
	}
	
	public void SetAppearTime(float appearTime)
	{
		fsm.FsmVariables.GetFsmFloat("appearDuration").Value = appearTime;
	}
	
	public void SentAutoCollect(Hero hero, bool autoCollect)
	{
		// The effect runs first with the hero's collider, as though the hero had touched the item,
		// and the FSM flag is set afterwards.
		TriggerEffect(hero.collider);
		fsm.FsmVariables.GetFsmBool("autoCollect").Value = autoCollect;
	}

	public void Update()
	{
		if (this.rigidbody != null)
		{
			// With floorHeight 0.11, an item that falls to y 0.05 is put back at 0.11 and its body
			// is put to sleep.
			if (this.transform.position.y < floorHeight)
			{
				Vector3 temp = this.transform.position;
				temp.y = floorHeight;
				this.transform.position = temp;
				this.rigidbody.Sleep();
			}
		}
	}
	
	private bool IsPickedByHero(Collider collider)
	{
		Hero hero = collider.GetComponent<Hero>();
		return hero != null;
	}
	
	/// <summary>
	/// Disables the collider so no more triggers arrive, fades the alpha from 1 to 0 over one
	/// second through SetSpriteAlpha, and then destroys the object through DestroySelf.
	/// </summary>
	public void FadeOut()
	{
		this.collider.enabled = false;

		if(this.rigidbody != null)
		{
			this.rigidbody.useGravity = false;
			this.rigidbody.Sleep();
		}

		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 1f, "easetype", iTween.EaseType.linear,
			"onupdate", "SetSpriteAlpha",
			"oncomplete", "DestroySelf"));
	}

	/// <summary>
	/// Only the alpha changes; each part keeps its RGB.
	/// </summary>
	void SetSpriteAlpha(float value)
	{
		if(sprite != null)
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, value);
        if(effectSprite != null)
            effectSprite.color = new Color(effectSprite.color.r, effectSprite.color.g, effectSprite.color.b, value);
		if(font != null)
		{
			font.topColor = new Color(font.topColor.r, font.topColor.g, font.topColor.b, value);
			// The bottom colour copies the faded top colour, so the font fades as a single colour.
			font.botColor = font.topColor;
		}
		if(getItemSprite != null)
		{
			getItemSprite.color = new Color(getItemSprite.color.r, getItemSprite.color.g, getItemSprite.color.b, value);
		}
	}

    protected void PlayGetItemEffect()
	{
		Vector3 spritePos = this.transform.position;
		spritePos.z += 3;
		if(getItemSprite != null)
		{
			getItemSprite.gameObject.active = true;
			getItemSprite.enabled = true;
		}
		
		Debug.Log(gameObject.name);
		// Raises the item two units over one second from its current height through
		// UpdatePositionY, for example from y 0.11 to 2.11.
		iTween.ValueTo(gameObject, iTween.Hash("from", this.transform.position.y, "to", this.transform.position.y + 2, "time", 1f, "easetype", iTween.EaseType.linear,
			"onupdate", "UpdatePositionY" ));

	}
	
	void UpdatePositionY(float value)
	{
		this.transform.position = new Vector3(this.transform.position.x, value, this.transform.position.z);
	}

    public void PlaySpecifictHealEffect(string resourcePath, Collider collider)
	{
        GameObject effectClone = (GameObject)MonoBehaviour.Instantiate(Resources.Load(resourcePath, typeof(GameObject)));
		Vector3 position = collider.transform.position;
		// The cast needs a BoxCollider; any other collider type throws InvalidCastException.
		BoxCollider boxCollider = (BoxCollider)collider;
		
		// The box centre is turned into world space and only its x and y are used, so the effect
		// keeps the z of the collider's object.
		Vector2 worldCenter = (Vector2)collider.transform.TransformPoint(boxCollider.center);
		
		position.x = worldCenter.x;
		position.y = worldCenter.y;
		effectClone.transform.position = position;
		// Parenting the effect to the collider's object makes it follow the hero after it spawns.
		effectClone.transform.parent = collider.transform;
	}
	
	protected void DestroySelf()
	{
		GameObject.Destroy(this.gameObject);
	}
	
	protected void SentDestoryEvent(){
		fsm.SendEvent("Item/HERO_PICKED");
	}
	
	public virtual void TriggerEffect(Collider collider)
	{
		Debug.Log(this.name + " add to item inventory");
		SentDestoryEvent();
	}
	
	public virtual bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		Debug.Log(this.name + " have not trigger any effect");
		return false;
	}
	
	protected void AddBuff<TBuff>(Hero hero, BuffData buffData) where TBuff : Buff
    {
        // Each buff type has one component per hero: the first use adds the component and starts
        // the buff, and later uses add a stack to the existing component.
        TBuff heroBuff = hero.GetComponent<TBuff>();
        if (heroBuff == null)
        {
            TBuff buff = hero.gameObject.AddComponent<TBuff>();
            buff.AddBuff(buffData);
        }
        else
        {
            heroBuff.AddStack(buffData);
        }
    }
	
	public virtual void AddToUserProfile(int qty)
	{
		if(itemPickEvent != null){
			itemPickEvent(this);
		}
	}
}
