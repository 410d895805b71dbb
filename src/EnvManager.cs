/*
 * Builds the battle stage for the current mode by loading the three background layers and the
 * battle music, then reading the stage's horizontal extent from the StageBG collider. Start sets
 * isFinishLoad once loading is done, and the bound it stores is what BoundInMap and
 * BoundVectorInMap clamp positions against.
 */
using UnityEngine;
using System;

public class EnvManager : MonoBehaviour
{
	public const int STAGE_BOUNDARY_OFFSET = -3;
	private const string KEY_STAGE_BG = "stageBackground";
	private const string RESOURCE_STAGE_BG_DIR = "StageBG/";
	private const string KEY_STAGE_BGM = "stageBGM";
	private const string RESOURCE_STAGE_BGM_DIR = "Sound/BGM/battle/";
	private const string RESOURCE_PVP_STAGE_BGM = "pvp_battle01";
	
	private GameObject bgParent;
	private LevelConfiguration levelConfig;
	private int currentLevel;
	private string stageBGM;
	private bool isFinishLoad = false;
	private Rect bgBound = new Rect();
	/// <summary>
	/// Layer suffixes, loaded back to front as StageBG/ plus the stage name and _back, _mid and
	/// _fore.
	/// </summary>
	private string[] bgComponent = {"back", "mid", "fore"};	
	
	public bool IsFinishLoad {
		get {
			return isFinishLoad;
		}
		set {
			isFinishLoad = value;
		}
	}
	
	public Rect BgBound {
		get {
			return bgBound;
		}
		set {
			bgBound = value;
		}
	}
	
	public void Start()
	{
		levelConfig = Manager.LevelConfig;
		// PVE uses the current level's setting and music; both PVP modes use level 1 and one fixed
		// track. Any other mode leaves these fields unset.
		switch (Manager.UserProfileManager.GetSelectedProfile().GameMode)
		{
			case GamePlayMode.PVE:
				currentLevel = LevelManager.CurrentLevel;
				Definition levelDef = levelConfig.GetLevelSetting(currentLevel);
				stageBGM = levelDef.GetAttributeValue(KEY_STAGE_BGM);
				bgParent = GameObject.Find("StageBG");
				break;
			case GamePlayMode.PVP:
			case GamePlayMode.FakePVP:
				currentLevel = 1;
				stageBGM = RESOURCE_PVP_STAGE_BGM;
				bgParent = GameObject.Find("StageBGPVP");
				break;
		}

		LoadStageBG();
		LoadStageBGM();
		IsFinishLoad = true;
		// The bound always comes from the StageBG object, in PVP too. Width and height are set
		// before center because setting Rect.center moves the rect while keeping its current size.
		BoxCollider collider = GameObject.Find("StageBG").GetComponent<BoxCollider>();
		bgBound.width = collider.size.x;
		bgBound.height = collider.size.y;
		bgBound.center = collider.center;
	}
	
	private void LoadStageBG() 
	{
		Definition levelDef = levelConfig.GetLevelSetting(currentLevel);
		string resourceKey = null;
		string stageName = levelDef.GetAttributeValue(KEY_STAGE_BG);
		try 
		{
			for(int i=0; i < bgComponent.Length; ++i) {
				resourceKey = RESOURCE_STAGE_BG_DIR;
				resourceKey = resourceKey + stageName + "_" + bgComponent[i];
				Debug.Log(resourceKey);
				
				GameObject bgInstance = (GameObject)GameObject.Instantiate(
					Resources.Load(resourceKey, typeof(GameObject)));
				
				//----------
				bgInstance.transform.parent = bgParent.transform;
			}//--- for loop
			
			// A PVP guest sees the stage mirrored: the parent is moved to x 38.27 and its x scale
			// is flipped to -1.
			if((Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP) &&
				!Manager.PhotonNetworkManager.IsHost())
			{
				Vector3 pos = bgParent.transform.position;
				pos.x = 38.27103f;
				bgParent.transform.position = pos;
				pos = bgParent.transform.localScale;
				pos.x = -1f;
				bgParent.transform.localScale = pos;
			}
			
		}catch (ArgumentException e) {
			// A missing prefab makes Instantiate throw ArgumentException; it is logged, and the
			// remaining layers are skipped.
			Debug.LogWarning("** EXCEPTION " + e.Message + " " + resourceKey);
		}
	}
	
	public void BoundInMap(GameObject gameObject) {
		BoundInMap(gameObject, 0);
	}
	
	public void BoundInMap(GameObject gameObject, float xOffset) {
		BoundInMap(gameObject, xOffset, xOffset);
	}
	
	public void BoundInMap(GameObject gameObject, float xLeftOffset, float xRightOffset) {
		Vector3 position = gameObject.transform.position;
		// Clamps only x, between the left edge plus one offset and the right edge minus the other:
		// with a bound starting at x -10, a width of 40 and offsets of 2, x stays within -8 to 28.
		position.x = Mathf.Clamp(position.x, bgBound.x + xLeftOffset, bgBound.xMax - xRightOffset);
		gameObject.transform.position = position;
	}
	
	public Vector3 BoundVectorInMap(Vector3 position, float xOffset) {
		Vector3 temp = position;
		temp.x = Mathf.Clamp(position.x, bgBound.x+xOffset, bgBound.xMax-xOffset);
		return temp;
	}
	
	public Vector3 ConvertPositionToOtherSide(UnitOwner owner, Vector3 position){
		Vector3 v = position;
		if(owner == UnitOwner.Player){
			// Reflects x through the midpoint of the two spawn points: with spawn points a and e,
			// the result is a + e - x, so converting twice returns the original.
			v.x = UnitManager.ENEMY_SPAWN_X_POINT - (position.x - UnitManager.ARMY_SPAWN_X_POINT);
		}else{
			v.x = UnitManager.ARMY_SPAWN_X_POINT + (UnitManager.ENEMY_SPAWN_X_POINT - position.x);
		}
		
		return v;
	}
	
	private void LoadStageBGM() 
	{
		string resourceKey = null;
		try {
			resourceKey = RESOURCE_STAGE_BGM_DIR + stageBGM;
			// A missing clip loads as null and is passed on to PlayBackgroundMusic; exceptions are
			// logged together with the level.
			AudioClip audioClip = (AudioClip)Resources.Load(resourceKey);
			Manager.Audio.PlayBackgroundMusic(audioClip);
		} catch (Exception e) {
			Debug.LogError("** EXCEPTION " + e.Message);
			Debug.Log("Fail to play BGM, current level : " + currentLevel);
		}
	}
}
