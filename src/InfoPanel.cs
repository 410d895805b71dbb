/*
 * Sets up a stage info panel with a stage heading, enemy previews and a sliding item or skill
 * card. Start reads the selected profile, finds the level definition for its current dungeon and
 * stage, and sets the heading to a boss label, a stage number or a duel label depending on game
 * mode and stage. In PVE it also places an enemy preview under each enemy label slot through
 * setupDisplayEnemy and EnemySpawn. setupInfo fills the card from a Definition, and showInfo sets
 * the flag that Update uses each frame to glide the card toward its show or hide position.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfoPanel : MonoBehaviour {
	//Display stage number / game mode
	[SerializeField]
	private UILabel stageLabel;
	[SerializeField]
	private UILabel stageNum;

	//Display Display Enemy
	[SerializeField]
	private GameObject[] enemyLabels;
	/// <summary>
	/// Holds the animation of the most recent spawn only, because EnemySpawn clears the list before
	/// it adds the new one.
	/// </summary>
	private List<exSpriteAnimation> enemySpriteList;
	
	//Display Item / Special skill info
	[SerializeField]
	private UILabel	 objectName;
	[SerializeField]
	private UILabel	 objectDesc;
	[SerializeField]
	private UISprite image;
	
	//Set position of Item / Special skill Info
	[SerializeField]
	private GameObject objectInfo;
	[SerializeField]
	private float	 smoothTime;
	[SerializeField]
	private Vector3	 showInfoPos;
	[SerializeField]
	private Vector3	 hideInfoPos;
	private bool	 isShowingInfo;
	/// <summary>
	/// One velocity is shared by both SmoothDamp calls and kept across frames, so a change of
	/// direction starts from the card's current speed.
	/// </summary>
	private Vector3  velocity = Vector3.zero;
	
	//profile & level
	private UserProfile  currentProfile;
	private LevelDefinition levelDef;
	
	// Use this for initialization
	void Start () {
		enemySpriteList = new List<exSpriteAnimation>();
		isShowingInfo = false;
		currentProfile = Manager.UserProfileManager.GetSelectedProfile();
		levelDef = Manager.LevelConfig.GetLevel(Manager.DungeonConfig.GetStageLevel(currentProfile.CurrentDungeon, currentProfile.CurrentStage));
		
		Localization localize = Localization.instance;
		
		if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE){
			int level = Manager.DungeonConfig.GetStageLevel(currentProfile.CurrentDungeon, currentProfile.CurrentStage); 
			// The last stage counts as the boss stage: with 10 total stages, stage 10 or higher
			// gives true.
			bool isBossStage = currentProfile.CurrentStage >= Manager.DungeonConfig.GetTotalStages(currentProfile.CurrentDungeon);
			
			if (isBossStage) {
				Debug.Log("isBossStage");
				stageNum.text = string.Empty;
				stageLabel.text = localize.Get("txt_BossStage");
			}			
			else {
				stageNum.text = ""+level;
				stageLabel.text = localize.Get("txt_Stage");
			}
			//Display enemy
			setupDisplayEnemy();
		}else{
			stageNum.text = string.Empty;
			stageLabel.text = localize.Get("txt_Duel");
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(isShowingInfo) {
			objectInfo.transform.position = Vector3.SmoothDamp (objectInfo.transform.position , showInfoPos, ref velocity, smoothTime);
		}else {
			objectInfo.transform.position = Vector3.SmoothDamp (objectInfo.transform.position , hideInfoPos, ref velocity, smoothTime);
		}
	}
	
	public void setupDisplayEnemy(){

		for(int i=0; i<enemyLabels.Length; i++){
			// Slot i reads the key "position" + (i+1), so enemyLabels[0] uses "position1". Slots
			// with no key stay empty.
			if(levelDef.DisplayEnemy.ContainsKey("position"+(i+1))){
				string unitKey = levelDef.DisplayEnemy["position"+(i+1)];
				Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(unitKey);
				
				GameObject go = EnemySpawn(unitKey, unitDef, enemyLabels[i].transform.position);
				if (go != null) {
					go.transform.parent = enemyLabels[i].transform;
				}
			}
		}
	}
	
	public void setupInfo(Definition def){
		Localization localize = Localization.instance;
		
		// Each attribute is applied only when present, so a missing one leaves the label or sprite
		// from the previous call.
		if (def.GetAttributeValue ("name") != null) {
			objectName.text = localize.Get (def.GetAttributeValue ("name"));
		}
		if (def.GetAttributeValue ("Description") != null) {
			objectDesc.text = localize.Get (def.GetAttributeValue ("Description"));
		}
		if (def.GetAttributeValue ("icon") != null) {
			image.spriteName = def.GetAttributeValue ("icon");
		}
	}
	
	public void showInfo(bool bShow){
		isShowingInfo = bShow;
	}
	
	private string GetEnemyResourcePath(Definition unitDef){
		string result = null;
		string[] unitDefKey = unitDef.Key.Split('_');
		// Uses the second underscore-separated part, or the whole key if there is no underscore.
		// For example, "enemy_Goblin" gives "Unit/Enemy/Goblin/Goblin".
		string unitName = (unitDefKey.Length > 1) ? unitDefKey[1] : unitDef.Key;
		result = "Unit/Enemy/" + unitName + "/" + unitName;
		return result;
	}
	
	public GameObject EnemySpawn(string spawnName, Definition unitDef, Vector3 position)
	{
		if(enemySpriteList.Count > 0){
			enemySpriteList.Clear();
		}
		
		string resourcesPath = GetEnemyResourcePath(unitDef);
		GameObject enemy = null;
		
		// If Resources.Load finds nothing, Instantiate throws ArgumentException, which the catch
		// logs, and null is returned. Exceptions of other types are not caught here.
		try{
			enemy = (GameObject) Instantiate(Resources.Load(resourcesPath, typeof(GameObject)));
			enemy.name = spawnName;
			(enemy.GetComponent<Unit>()).TriggerFreezeUnit(true);
			(enemy.GetComponent<PlayMakerFSM>()).enabled = false;
			enemy.GetComponent<exSpriteAnimation>().Stop();
			enemy.transform.position = position;
			// The preview is frozen, has its FSM disabled and its animation stopped, and is shrunk
			// to a quarter. Its HP display and colliders are destroyed, so it only shows the unit.
			enemy.transform.localScale /= 4f;
			Destroy(enemy.transform.Find("HPInfo").gameObject);
			Destroy(enemy.transform.Find("Colliders").gameObject);
			
			enemySpriteList.Add(enemy.GetComponent<exSpriteAnimation>());
		}
		catch(System.ArgumentException exception){
			Debug.Log("** EXCEPTION "+exception.Message+"\n"+unitDef.AttributeMap["unitType"]+"\nResource load: "+resourcesPath);
		}
		return enemy;
	}
}
