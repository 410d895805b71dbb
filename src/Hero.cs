/*
 * Runs a hero unit for either side. Each frame it regenerates health. It spawns special-attack
 * prefabs whose Action components are set up from the hero's special definitions, and it ignores
 * damage while its state machine is in the special-attack state. Network requests for a special
 * attack arrive through HandleRequestSpecialAttack, which either relays them as host or applies
 * the host's position; both paths then call DoHeroSPAttack. DoHeroSPAttack moves the state machine
 * into the special-attack state before configuring the actions, so DealDamage skips damage for the
 * rest of the attack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hero : Character
{
    /// <summary>
    /// Must match the state machine's special-attack state name exactly, because DealDamage
    /// compares ActiveStateName against it with Equals.
    /// </summary>
    private const string SPECIAL_ATTACK_STATE_NAME = "Special Attack";
    
    private string heroKey;
    
    /// <summary>
    /// Refreshed from the selected profile on every DoHeroSPAttack call and used only there, to
    /// pick the level definition.
    /// </summary>
    private int heroLevel;
    
    /// <summary>
    /// Indexed by the spIndex given to DoHeroSPAttack and the network handler; an index past the
    /// end throws when the attack starts.
    /// </summary>
    private List<Definition> spDef = new List<Definition>();
    
    /// <summary>
    /// Fraction of max HP restored per second by Update; 0.01 restores 1% a second.
    /// </summary>
    private float lifeRegenRate = 0.01f;
    
    private Vector3 targetPos = new Vector3();

    public string HeroKey
    {
        get { return this.heroKey; }
        set { this.heroKey = value; }
    }

    public Vector3 TargetPos
    {
        get { return this.targetPos; }
        set { this.targetPos = value; }
    }

    public List<Definition> SpDef
    {
        get { return this.spDef; }
        set { this.spDef = value; }
    }

    public float LifeRegenRate
    {
        get { return this.lifeRegenRate; }
        set { this.lifeRegenRate = value; }
    }

    protected override void Awake()
    {
        // Set before base.Awake so that anything the base setup reads already sees this unit as
        // the main unit.
        this.isMainUnit = true;
        base.Awake();

        this.ResetAttackCooldown();
    }

    protected void Update()
    {
        // Adds MaxHp * lifeRegenRate * deltaTime each frame and clamps the result to max. Example:
        // MaxHp 500, rate 0.01 and deltaTime 0.02 give 0.1 HP this frame, which is 5 HP a second.
        this.Hp = Mathf.Min(this.Hp + Time.deltaTime * this.MaxHp * this.lifeRegenRate, this.maxHp);
    }

    #region special attack
    /// <summary>
    /// Returns the spawned special-attack object. spLevel only feeds SpConfig.SetupConfig, while
    /// the sprite variant comes from the hero level in the selected profile.
    /// </summary>
    public GameObject DoHeroSPAttack(int spIndex, int spLevel)
    {
        string resPath = null;
        try
        {
            this.heroLevel = Manager.UserProfileManager.GetSelectedProfile().HeroLevel;
            
            ObjectLevelDefinition heroDef = Manager.ArmyUnitConfig.GetSpecificLevel(this.heroKey, this.heroLevel);
            // Default sprite folder when the level definition has no heroSpriteType attribute.
            string heroKeySuffix = "A";
            if (heroDef.HasAttribute("heroSpriteType"))
            {
                heroKeySuffix = heroDef.GetAttributeValue("heroSpriteType");
            }
            // The path takes the form Unit/Army/Hero/<heroKey>/<sprite type>/<resourceName of the
            // chosen special>.
            resPath = "Unit/Army/Hero/" + this.heroKey + "/" + heroKeySuffix + "/" + this.spDef[spIndex].GetAttributeValue("resourceName");
            
            GameObject spObject = (GameObject) Instantiate(Resources.Load(resPath, typeof(GameObject)));
            spObject.transform.position = this.transform.position;

            Vector3 scale = spObject.transform.localScale;
            // Opponent-owned effects are mirrored horizontally so they face the other way.
            scale.x = this.unitOwner == UnitOwner.Player ? scale.x : scale.x * -1;
            spObject.transform.localScale = scale;
            
            spObject.layer = (this.unitOwner == UnitOwner.Player) ? (int)CustomLayer.BulletAlly : (int)CustomLayer.BulletEnemy;

            SpecialAttack sp = spObject.GetComponent<SpecialAttack>();
            sp.SpIndex = spIndex;
            
            // change FSM to special attack state first
            fsm.SendEvent("START_SPECIAL_ATTACK");

            // Every Action on the prefab is replaced by what SetupConfig returns for this special
            // and level, then bound to this hero as its owner.
            Action[] actions = spObject.GetComponents<Action>();

            for (int i = 0; i < actions.Length; i++)
            {
                actions[i] = Manager.SpConfig.SetupConfig(this.spDef[spIndex], actions[i], spLevel);
                actions[i].OwnerCharacter = this;
            }

            return spObject;
        }
        catch (System.ArgumentException e)
        {
            Debug.LogError("** EXCEPTION " + e.Message);
            Debug.LogError("fail to start SP, resource path " + resPath);
            // Only an ArgumentException is logged together with the attempted path. It is rethrown
            // so the caller still sees the failure; other exception types pass through unlogged.
            throw e;
        }
    }
    #endregion

    public override void DealDamage(float damage, float criticalRate, float knockbackDistance)
    {
        // While the special-attack state is active, all incoming damage is dropped; with no state
        // machine, damage always applies.
        if (this.fsm != null && this.fsm.ActiveStateName.Equals(SPECIAL_ATTACK_STATE_NAME))
        {
            return;
        }
        base.DealDamage(damage, criticalRate, knockbackDistance);
    }

    public void HandleRequestSpecialAttack(byte eventCode, Hashtable evData)
    {
        // Ignores events that are not special-attack requests, then requires the sender, special
        // index and position keys.
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SpecialAttack, evData))
        {
            return;
        }

        if (!evData.Contains((int)ParamKeyBasic.Sender) 
         || !evData.Contains((int)ParamKeySPAttack.SPIndex) 
         || !evData.Contains((int)ParamKeySPAttack.Position))
        {
            Debug.Log("Require ParamKeySPAttack not found");
            return;
        }

        // send by host
        if (this.unitOwner == UnitOwner.Player)
        {
            // Only opponent-owned heroes act on these requests; a player-owned hero stops here.
            return;
        }

        // forward request to the other
        EventSender sender = (EventSender) evData[(int)ParamKeyBasic.Sender];
        int spIndex = (int)evData[(int)ParamKeySPAttack.SPIndex];
        
        Vector3 pos = (Vector3)evData[(int)ParamKeySPAttack.Position];

        // The special's level comes from the enemy profile, keyed by the definition's Key, so that
        // key must be present in SelectedSPLevel.
        int spLevel = Manager.UserProfileManager.EnemyProfile.SelectedSPLevel[this.spDef[spIndex].Key];
        
        // on real client (other player) we will do spAttack on recieved callback
        if (sender == EventSender.Host)
        {
            // A relayed host response carries the host's position for this hero, and snapping to
            // it aligns both devices before the attack plays.
            this.transform.position = pos;
        }
        // on host
        else
        {
            // Edits the received table in place rather than copying it. The event code is removed,
            // the sender becomes Host and the position becomes this hero's own, which the other
            // device then snaps to.
            Hashtable parameters = evData;
            parameters.Remove((int)ParamKeyBasic.EventCode);
            parameters[(int)ParamKeyBasic.Sender] = EventSender.Host;
            parameters[(int)ParamKeySPAttack.Position] = this.transform.position;
            Manager.ResponseManager.SendResponseSpecialAttack(parameters);
        }
        // Both branches end here, so the host and the receiving device each spawn the attack
        // locally.
        this.DoHeroSPAttack(spIndex, spLevel);
    }
}
