using UnityEngine;
using System.Collections;
using System.Globalization;

/// <summary>
/// Level N of "mpGeneratorLevel" gives genMPRate, capacity and requireMP, the MP that buys level
/// N + 1; the last level has no requireMP. PVE starts at the level the profile owns; versus play
/// starts both sides at level 1, so each side can follow the other's MP.
/// </summary>
public class MPGenerator : MonoBehaviour
{
	public const string KEY_MP_GENERATOR_LEVEL = "mpGeneratorLevel";

	public event GenMPRateChangeHandler genMPRateChangeEvent;

	/// <summary>
	/// The MP bar that ChangeMPBar tints, and the effect PlayUpLevelEffect shows on a hero.
	/// </summary>
	public UISprite mpBar;
	public GameObject levelUpEffect;

	private static float playerMP;

	private bool triggerTimer;
	private int currentMPLevel;
	private float capacity;
	private float requireMP;
	private double genMPRate;
	private int enemyMPLevel;
	private float enemyRequireMP;
	private GamePlayMode gameMode;

	public static float PlayerMP
	{
		get { return playerMP; }
		set { playerMP = value; }
	}

	public bool TriggerTimer
	{
		get { return triggerTimer; }
		set { triggerTimer = value; }
	}

	public int CurrentMPLevel
	{
		get { return currentMPLevel; }
		set { currentMPLevel = value; }
	}

	public float Capacity
	{
		get { return capacity; }
	}

	public float RequireMP
	{
		get { return requireMP; }
		set { requireMP = value; }
	}

	/// <summary>
	/// MP per second now; a buff may set it apart from the level's rate.
	/// </summary>
	public double GenMPRate
	{
		get { return genMPRate; }
		set { genMPRate = value; }
	}

	void Awake()
	{
		playerMP = 0;
		UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
		gameMode = userProfile.GameMode;
		if (gameMode == GamePlayMode.PVE)
		{
			SetLevel(userProfile.MPLevel);
		}
		else
		{
			SetLevel(1);
			SetEnemyLevel(1, 0);
		}
		if (gameMode == GamePlayMode.PVP)
		{
			Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestUpgradeMP;
		}
	}

	void Update()
	{
		if (!triggerTimer)
		{
			return;
		}
		// Pickups may leave more than the capacity; the generator only fills up to it.
		if (playerMP < capacity)
		{
			playerMP = Mathf.Min(playerMP + (float)(genMPRate * Time.deltaTime), capacity);
		}
		if (gameMode != GamePlayMode.PVE)
		{
			MPData playerData = Manager.UserProfileManager.PvpProfile.MpData;
			playerData.CurrentMP = playerMP;
			playerData.Capacity = capacity;
			playerData.GenMPRate = genMPRate;
			Manager.UserProfileManager.PvpProfile.MpData = playerData;

			MPData enemyData = Manager.UserProfileManager.EnemyProfile.MpData;
			if (enemyData.CurrentMP < enemyData.Capacity)
			{
				enemyData.CurrentMP = Mathf.Min(enemyData.CurrentMP + (float)(enemyData.GenMPRate * Time.deltaTime), enemyData.Capacity);
				Manager.UserProfileManager.EnemyProfile.MpData = enemyData;
			}
		}
	}

	/// <summary>
	/// Spends RequireMP on the next level; false when the MP is short or the level is the last.
	/// </summary>
	public bool UpgradeMPGenerator()
	{
		if (playerMP < requireMP)
		{
			return false;
		}
		playerMP -= requireMP;
		SetLevel(currentMPLevel + 1);
		return true;
	}

	/// <summary>
	/// Takes the player's MP state that the host sent. The levels differ in their capacity, so the
	/// capacity tells the level.
	/// </summary>
	public void SyncMPInfo(MPData mpData)
	{
		ArrayList levels = Manager.GameConfig.GetDefinitionByInternalKey(KEY_MP_GENERATOR_LEVEL).LevelArray;
		for (int i = 0; i < levels.Count; i++)
		{
			if (float.Parse(((ObjectLevelDefinition)levels[i]).GetAttributeValue("capacity"), CultureInfo.InvariantCulture) == mpData.Capacity)
			{
				SetLevel(i + 1);
			}
		}
		playerMP = mpData.CurrentMP;
	}

	public void PlayUpLevelEffect(UnitOwner unitOwner)
	{
		UnitManager unitManager = GetComponent<UnitManager>();
		Hero hero = unitOwner == UnitOwner.Player ? unitManager.SummonedHero : unitManager.SummonedEnemyHero;
		GameObject effect = (GameObject)Instantiate(levelUpEffect);
		effect.transform.parent = hero.transform;
		effect.transform.localPosition = new Vector3(0, 0, 1);
	}

	public void ChangeMPBar(Color color)
	{
		mpBar.color = color;
	}

	/// <summary>
	/// The peer's upgrade in versus play. The host's own upgrade reaches the client, which follows
	/// it; the client's request reaches the host, which decides it and answers with the client's
	/// new MPData.
	/// </summary>
	public void HandleRequestUpgradeMP(byte eventCode, Hashtable evData)
	{
		if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.UpgradeMP, evData))
		{
			return;
		}
		if (!evData.Contains((int)ParamKeyUpgradeMP.IsHostUpgrade))
		{
			Debug.Log("Require ParamKeyUpgradeMP not found");
			return;
		}
		bool isHostUpgrade = (bool)evData[(int)ParamKeyUpgradeMP.IsHostUpgrade];
		MPData enemyData = Manager.UserProfileManager.EnemyProfile.MpData;
		bool upgraded = isHostUpgrade || enemyData.CurrentMP >= enemyRequireMP;
		if (upgraded)
		{
			SetEnemyLevel(enemyMPLevel + 1, Mathf.Max(0, enemyData.CurrentMP - enemyRequireMP));
			PlayUpLevelEffect(UnitOwner.Enemy);
		}
		if (!isHostUpgrade)
		{
			Hashtable response = new Hashtable();
			response.Add(ParamKeyUpgradeMP.UpgradeSuccess, upgraded);
			response.Add(ParamKeyUpgradeMP.MPData, Manager.UserProfileManager.EnemyProfile.MpData);
			Manager.ResponseManager.SendResponseUpgradeMP(response);
		}
	}

	private void SetLevel(int level)
	{
		ObjectLevelDefinition levelDef = Manager.GameConfig.GetSpecificLevel(KEY_MP_GENERATOR_LEVEL, level);
		currentMPLevel = level;
		capacity = float.Parse(levelDef.GetAttributeValue("capacity"), CultureInfo.InvariantCulture);
		requireMP = RequireMPOf(levelDef);
		genMPRate = double.Parse(levelDef.GetAttributeValue("genMPRate"), CultureInfo.InvariantCulture);
		if (genMPRateChangeEvent != null)
		{
			genMPRateChangeEvent(UnitOwner.Player, (float)genMPRate);
		}
	}

	private void SetEnemyLevel(int level, float currentMP)
	{
		ObjectLevelDefinition levelDef = Manager.GameConfig.GetSpecificLevel(KEY_MP_GENERATOR_LEVEL, level);
		enemyMPLevel = level;
		enemyRequireMP = RequireMPOf(levelDef);
		MPData enemyData = new MPData();
		enemyData.CurrentMP = currentMP;
		enemyData.Capacity = float.Parse(levelDef.GetAttributeValue("capacity"), CultureInfo.InvariantCulture);
		enemyData.GenMPRate = double.Parse(levelDef.GetAttributeValue("genMPRate"), CultureInfo.InvariantCulture);
		Manager.UserProfileManager.EnemyProfile.MpData = enemyData;
		if (genMPRateChangeEvent != null)
		{
			genMPRateChangeEvent(UnitOwner.Enemy, (float)enemyData.GenMPRate);
		}
	}

	/// <summary>
	/// The last level has no requireMP, so no MP reaches its next level.
	/// </summary>
	private static float RequireMPOf(ObjectLevelDefinition levelDef)
	{
		return levelDef.HasAttribute("requireMP") ? float.Parse(levelDef.GetAttributeValue("requireMP"), CultureInfo.InvariantCulture) : float.MaxValue;
	}
}
