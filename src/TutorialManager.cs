/*
 * Persists across scene loads and, in gameplay scenes, switches the game's core objects into
 * tutorial mode through the TutorialObjectCollector found on "TutorialCore". It serves the
 * tutorial actions by spawning the enemy, ally and dropped item, keeping the latest of each in
 * public fields, configuring the skill and summon buttons, and placing an arrow and pointer.
 * Positions are given as strings, either "UI:name" (looked up in tutorialPointsObject) or
 * "Point:x,y". InitTutorial must run before the spawn and setup methods, since they depend on
 * objectCollector and tutorialPointsObject.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class TutorialManager : MonoBehaviour {

	/// <summary>
	/// Each value selects one setup branch and completion path in TutorialCheckingControl.
	/// </summary>
	public enum TutorialChecking{
		NONE,
		HERO_MOVE,
		ENEMY_COMING,
		KILL_ENEMY,
		ENEMY_ATTACK,
		SKILL_ATTACK,
		DROP_COINS,
		SUMMON_ALLY,
		DROP_MP,
		PICK_ITEM,
		USE_ITEM,
		MP_LEVEL_UP,
		DESTROY_PORTA
	}

	/// <summary>
	/// Object names become keys in tutorialPointsObject, so two objects with the same name make
	/// InitTutorial throw.
	/// </summary>
	[SerializeField]private GameObject[] tutorialObjects;
    [SerializeField]private UISprite arrow;
    [SerializeField]private UISprite pointer;
	[SerializeField]private UIPanel tutorialPanel;

	private Dictionary<string, Transform> tutorialPointsObject;
	public Dictionary<string, Transform> TutorialPointsObject {
		get{
			return tutorialPointsObject;
		}
		set{ tutorialPointsObject = value; }
	}

	private TutorialObjectCollector objectCollector;
	public PopupController dialogPopup;
	private DialogPopup tutorialPopup;
	/// <summary>
	/// Holds the pointer's visibility while paused so that unpausing restores it.
	/// </summary>
	private bool pointerShowing;

	public int tutorialSection;

	public int tutorialID;
	/// <summary>
	/// Only the most recently spawned enemy is kept; each AddEnemy call replaces it.
	/// </summary>
	public Character enemy;
	public Character ally;
	public Item dropItem;

	void Awake(){
		Debug.Log ("TutorialManager Awake");
	}

	// Use this for initialization
	void Start () {
		Debug.Log ("TutorialManager Start");
		DontDestroyOnLoad (gameObject);
	}

	public void OnLevelWasLoaded(int level){
		Debug.Log ("TutorialManager OnLevelWasLoaded");
		// Any scene outside the listed ones destroys the manager. Loading keeps it alive but hides
		// its camera and panel until the next load.
		if (Manager.SceneManager.CurrentScene != Scene.PlayGame &&
			Manager.SceneManager.CurrentScene != Scene.Loading &&
			Manager.SceneManager.CurrentScene != Scene.OP_Slayer &&
			Manager.SceneManager.CurrentScene != Scene.OP_Gunner &&
			Manager.SceneManager.CurrentScene != Scene.OP_Mage) {
			GetComponentInChildren<Camera> ().enabled = false;
			Destroy (gameObject);
			return;
		} else if (Manager.SceneManager.CurrentScene == Scene.Loading) {
			GetComponentInChildren<Camera> ().enabled = false;
			tutorialPanel.enabled = false;
			return;
		}
			
		InitTutorial ();
	}

	public void InitTutorial(){
		Debug.Log ("TutorialManager InitTutorial");
		tutorialPanel.enabled = true;
		// Rebuilt on every InitTutorial; Dictionary.Add throws ArgumentException on a duplicate
		// name.
		tutorialPointsObject = new Dictionary<string, Transform> ();
		foreach (GameObject obj in tutorialObjects) {
			tutorialPointsObject.Add (obj.name, obj.transform);
		}

		// Without a "TutorialCore" object the method stops after the panel and point lookup are
		// set up, and tutorial mode is not entered.
		GameObject coreObject = GameObject.Find("TutorialCore");
		if (coreObject == null) {
			return;
		}
		GetComponentInChildren<Camera> ().enabled = true;
		Manager.PopupManager.AddPopController(dialogPopup);
		objectCollector = coreObject.GetComponent<TutorialObjectCollector> ();
		objectCollector.tutorialManager = this;
		// FindObjects is only called when the collector has no gameCoreObject yet.
		if (objectCollector.gameCoreObject == null) {
			objectCollector.FindObjects ();
		}
		objectCollector.levelManager.tutorialMode = true;
		objectCollector.unitManager.tutorialMode = true;
		objectCollector.itemManager.tutorialMode = true;
		objectCollector.waveResolver.enabled = false;
		objectCollector.coreFsm.enabled = false;
		objectCollector.tutorialFsm.enabled = true;
		objectCollector.gameObject.active = true;
		objectCollector.switchButton.disableSwitch = true;
        objectCollector.pauseButton.pauseButtonHandler = PauseButtonHandler;
		objectCollector.slotItemButton.demoItem = true;
		objectCollector.skillButton.demoSkill = true;
	}

    /// <summary>
    /// Registered as the pause button handler in InitTutorial; the arrow is left unchanged across a
    /// pause.
    /// </summary>
    public void PauseButtonHandler(bool isPaused)
    {
        if (isPaused)
        {
            pointerShowing = pointer.enabled;
            pointer.enabled = false;
        }
        else
        {
            pointer.enabled = pointerShowing;
            pointerShowing = false;
        }
    }

    public void setArrowPoint(bool show)
    {
        // The arrow is always hidden first; passing false leaves the pointer as it was.
        arrow.enabled = false;
        if (!show)
            return;
        
        // The key is zero-padded to two digits; for example, tutorialID 3 looks up
        // "inGameTutorial03".
        Definition def = Manager.TutorialConfig.GetDefinitionByInternalKey("inGameTutorial" + tutorialID.ToString("00"));
        if (def == null)
        {
            return;
        }
        if (def.AttributeMap["arrowPosition"] != null)
        {
            arrow.enabled = true;
            arrow.transform.position = GetTargetPointFromString(def.GetAttributeValue("arrowPosition"),Vector3.zero);
        }
        if (def.AttributeMap["arrowDirection"] != null)
        {
            // Parsed with the invariant culture, so "45.5" reads the same in every locale. The
            // value is a z rotation in degrees.
            float angle = float.Parse(def.GetAttributeValue("arrowDirection"), CultureInfo.InvariantCulture);
            arrow.transform.eulerAngles = new Vector3(0,0,angle);
        }
        if (def.AttributeMap["pointerPosition"] != null)
        {
            pointer.enabled = true;
            pointer.transform.position = GetTargetPointFromString(def.GetAttributeValue("pointerPosition"),Vector3.zero); 
        }
        else
        {
            pointer.enabled = false;
        }
    }

	public void showPointer(string pointKey){
		pointer.enabled = false;
		// An empty key only hides the pointer. Otherwise the pointer is placed on the target and
		// then shifted 28 local units down.
		if (pointKey != string.Empty) {
			pointer.enabled = true;
			pointer.cachedTransform.position = GetTargetPointFromString (pointKey, Vector3.zero);
			pointer.cachedTransform.localPosition -= new Vector3(0,28,0);
		}
	}

	public void AddEnemy(string key, Vector3 pos){
		Definition def = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(key);
		// The unit name uses tutorialID without padding; for example, ID 1 and "T01_Goblin" give
		// "T1_T01_Goblin".
		enemy = objectCollector.unitManager.UnitSpawn( "T" + tutorialID + "_" + key, def, pos, UnitOwner.Enemy).GetComponentInChildren<Character>();
	}

	public void AddItem(string key, Vector3 pos){
		Definition itemDef = Manager.ItemConfig.GetDefinitionByInternalKey (key);
		// Writes affectedValue "1" into the definition returned by ItemConfig before the item is
		// loaded.
		itemDef.AttributeMap ["affectedValue"] = "1";
		dropItem = objectCollector.dropItemsManager.LoadItem (itemDef).GetComponent<Item>();
		dropItem.SetAppearTime (10000);
		dropItem.gameObject.transform.position = pos;
	}

	public void SetAlly(GameObject allyObject){
		ally = allyObject.GetComponentInChildren<Character> ();
	}

    private Vector3 GetTargetPointFromString(string src, Vector3 defaultPoint)
    {
        
        // "UI:SkillButton" returns that tutorial object's world position, and an unknown name
        // throws KeyNotFoundException. "Point:1.5,-2" gives (1.5, -2, 0). Anything without exactly
        // one colon, or with another prefix, returns defaultPoint.
        string[] target = src.Split(':');
        if (target.Length == 2)
        {
            if (target[0] == "UI")
            {
                return tutorialPointsObject[target[1]].position;
            }
            else if (target[0] == "Point")
            {
                string[] point = target[1].Split(',');
                return new Vector3(float.Parse(point[0], CultureInfo.InvariantCulture), float.Parse(point[1], CultureInfo.InvariantCulture), 0);
            }
            else
                return defaultPoint;
        }
        else
            return defaultPoint;
    }

	public void EndTutorial(){
		Destroy (gameObject);
	}

	public void setupSkill()
	{
		//HERO SKILL
		UserProfile currentProfile = Manager.UserProfileManager.GetSelectedProfile();
		string spIndex = string.Empty;
		// Maps each of the three hero keys to one skill definition; any other key leaves spIndex
		// unset for the lookup.
		if (currentProfile.HeroKey == "Hero1")
			spIndex = "HEROSP01";
		else if (currentProfile.HeroKey == "Hero2")
			spIndex = "HEROSP05";
		else if (currentProfile.HeroKey == "Hero3")
			spIndex = "HEROSP09";
		
		Definition def = Manager.SpConfig.GetDefinitionByInternalKey (spIndex);
		objectCollector.skillButton.SetupButton(def, 0);
		objectCollector.skillButton.UnLockButton ();
		// Replaces the hero's whole skill list with just this one definition.
		objectCollector.unitManager.SummonedHero.SpDef = new List<Definition>{ def };
	}

	public void setupSummon(){
		//SUMMONED UNIT
		objectCollector.summonButton.coolDownTimerIndex = 2;
		objectCollector.summonButton.summonIndex = 2;
		Definition summonUnit = Manager.ArmyUnitConfig.GetDefinitionByInternalKey("Trump");
		objectCollector.summonButton.SetupButton(summonUnit);
		objectCollector.summonButton.DisableButton(false);
		objectCollector.summonButton.enabled = true;
		objectCollector.summonButton.collider.enabled = true;
		objectCollector.summonButton.gameObject.active = true;
		// Grants 9 MP as part of setting up the summon.
		MPGenerator.PlayerMP += 9;
	}
}
