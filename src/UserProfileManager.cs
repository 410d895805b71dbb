/*
 * Keeps the player's progress, per-hero loadout and app settings in Unity PlayerPrefs. Some
 * properties cache the stored value in a field, while others reread it on every access. Single
 * values go through AddKeyPairConfig and GetKeyPairConfig as strings, and lists are spread over
 * numbered keys by GetListConfig, AddListConfig and ResetListConfig. Per-hero data uses keys
 * prefixed with the hero key and an underscore, and RestoreDefaultProfile writes the full starting
 * set of those keys for one hero. A JSON payload from GetCargo is parsed for a force-update
 * notice, whose reward GetUpdateReward grants once per version to the three hero profiles.
 */
using MiniJSON;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

public class UserProfileManager : MonoBehaviour
{
	// key name at player pref
	public const string KEY_ITEM_INVENTORY = "ItemInventory";
	/// <summary>
	/// Several of these keys are combined with a hero key before use. For example, KEY_SLOT_ITEM
	/// for hero "Hero1" and slot 0 becomes the list base "Hero1_0_SlotItem", stored as
	/// "Hero1_0_SlotItem00", "Hero1_0_SlotItem01" and so on.
	/// </summary>
	public const string KEY_SLOT_ITEM = "SlotItem";
	public const string KEY_BEFORE_GAME_ITEM = "BeforeItem";
	public const string KEY_ITEM_QTY = "ItemQty";
	public const string KEY_USED_ITEM = "UsedItem";
	public const string KEY_SELECTED_SP = "SelectedSP";
	public const string KEY_SP_SLOT_LIMIT = "SPSlotLimit";
	public const string KEY_SELECTED_HERO = "SelectedHero";
	public const string KEY_SUMMON_KEY_LIST = "SummonList";
	public const string KEY_SELECT_ARMY_LIST = "ArmySummonList";
	public const string KEY_SELECT_AUTO_HERO_LIST = "AutoHeroSummonList";
	public const string KEY_AUTO_HERO_SLOT_LIMIT = "autoHeroSlotLimit";
	public const string KEY_SUMMON_SLOT_LIMIT = "summonSlotLimit";
	public const string KEY_MP_GENERATOR_LEVEL = "mpGeneratorLevel";
	public const string KEY_LEVEL_PROGRESS = "LevelProgress";
	public const string KEY_CURRENT_DUNGEON = "CurrentDungeon";
	public const string KEY_COIN_TOTAL = "CoinTotal";
	public const string KEY_GEM_TOTAL = "GemTotal";
	public const string KEY_PVP_POINT = "PvpPoint";
	public const string KEY_PVP_WIN = "PvpWin";
	public const string KEY_PVP_LOSE = "PvpLose";
	public const string KEY_LASTPVPTIME = "LastPvpPointTime";
	public const string KEY_WATCHED_OPENING = "WatchedOpening";
	public const string KEY_PASSED_TUTORIAL = "PassedTutorial";
	public const string KEY_WELCOME_GIFT = "WelcomeGift";
	public const string KEY_UNLOCK_NOTE_LEVEL = "UnlockNotificationLevel";
	public const string KEY_UNLOCK_NOTE_DUNGEON = "UnlockNotificationDungeon";

	public const string KEY_SFX_VOLUME = "SFXVolume";
	public const string KEY_BGM_VOLUME = "BGMVolume";
	public const string KEY_AUTO_LOGIN = "AutoLogin";
	public const string KEY_LANGUAGE = "GameLanguage";
	public const string KEY_PENDING_REWARD = "pReward";
	public const string KEY_RECEIVED_REWARD = "rReward";
	public const string KEY_DUNGEON_UNLOCK = "DungeonUnlock";
	public const string KEY_NEW_DUNGEON = "NewDungeon";
	public const string KEY_RATING_POPUP_PERCENTAGE = "RatingPopupPercentage";
	public const string KEY_ACH_LIST = "AchList";
	public const string KEY_UPDATE_REWARD = "UpdateReward";
	public const string KEY_FIRST_RANDOM_MATCH = "FirstRandomMatch";
	public const string KEY_CACHED_GEMS = "CahcedGems"; 
	
	public const int MAX_SELECT_ARMY 	= 4;
	/// <summary>
	/// Number of indices, 00 to 127, that ResetListConfig deletes for one list.
	/// </summary>
	private const int MAX_LIST_COUNT 	= 128;
	public const bool ENABLE_PVP 		= true;

	public const int PVP_POINT_INTERVAL = 30;
	/// <summary>
	/// Ceiling for PvpPoint, and the value it starts at when no points are stored.
	/// </summary>
	public const int PVP_POINT_MAX = 90;
	/// <summary>
	/// Minimum PvpPoint that EnoughPvpPoint accepts.
	/// </summary>
	public const int PVP_POINT_CONSUME = 30;
	
	/// <summary>
	/// Cache for GetSelectedHero, filled from PlayerPrefs when empty and kept in step by
	/// SetSelectedHero.
	/// </summary>
	private string selectedHeroKey;
	private int gameLevel;

    // For first login award
    private const string FirstVisitYearKey = "FirstVisitYear";
    private const string FirstVisitMonthKey = "FirstVisitMonth";
    private const string FirstVisitDayKey = "FirstVisitDay";

    private const string FirstAwardYearKey = "FirstAwardYear";
    private const string FirstAwardMonthKey = "FirstAwardMonth";
    private const string FirstAwardDayKey = "FirstAwardDay";

    private const string LastAwardDayKey = "LastAwardDay";
    /// <summary>
    /// Plain pass-through to PlayerPrefs with no field cache; returns 0 when nothing has been
    /// stored.
    /// </summary>
    public int CachedGems
    {
        get
        {
            return PlayerPrefs.GetInt(KEY_CACHED_GEMS, 0);
        }
        set
        {
            PlayerPrefs.SetInt(KEY_CACHED_GEMS, value);
        }
    }
	/// <summary>
	/// Builds the force-update notice from the JSON string returned by GetCargo. It returns null
	/// when GetCargo throws, when the string is null or empty, when there is no "forceUpdate"
	/// object, or when "version", "value" or "msg" is missing. "reward" is optional, and Reward
	/// stays unset when it is absent. Nothing is cached, so each call fetches and parses again.
	/// </summary>
	private ForceUpdateData? RetrieveForceUpdateInfo()
	{
		string munerisCargo = string.Empty;
		try
		{
			munerisCargo = Muneris.GetCargo();			
		}catch(Exception e){
			Debug.LogWarning("Fail to get Cargo, " + e.Message);
			return null;
		}
		
		
		if (!string.IsNullOrEmpty(munerisCargo))
		{
			IDictionary cargo = Json.Deserialize(munerisCargo) as IDictionary;
			if (cargo.Contains("forceUpdate"))
			{
				IDictionary forceUpdateDict = cargo["forceUpdate"] as IDictionary;
				ForceUpdateData result = new ForceUpdateData();
				if (forceUpdateDict.Contains("version"))
				{
					result.Version = (string)forceUpdateDict["version"];					
				}
				else
				{
					return null;
				}
				if (forceUpdateDict.Contains("value"))
				{
					result.Value = (bool)forceUpdateDict["value"];					
				}
				else
				{
					return null;
				}
				if (forceUpdateDict.Contains("msg"))
				{
					result.Message = (string)forceUpdateDict["msg"];					
				}
				else
				{
					return null;
				}				
				if (forceUpdateDict.Contains("reward"))
				{
					result.Reward = forceUpdateDict["reward"] as IDictionary;
					foreach (string rwdKey in result.Reward.Keys)
					{
					}
				}
				return result;				
			}
			else 
			{
				return null;	
			}
		}
		else 
		{
			return null;	
		}
		
	}

	/// <summary>
	/// Calls RetrieveForceUpdateInfo on every read, so two reads fetch and parse the payload twice.
	/// </summary>
	public ForceUpdateData? ForceUpdateData
	{
		get
		{			
			return RetrieveForceUpdateInfo();
		}
	}
	
	/// <summary>
	/// Grants the reward of the current force-update notice once per notice version. The reward is
	/// added to all three hero profiles at once, so heroes that are not selected also receive it.
	/// </summary>
	public void GetUpdateReward()
	{
		ForceUpdateData? updateData = Manager.UserProfileManager.ForceUpdateData;
		if (updateData.HasValue)
		{
			ForceUpdateData data = updateData.Value;
			// The claim flag includes the version, e.g. version "2.0" is guarded by
			// "UpdateReward_2.0". A later notice with a new version is therefore granted again,
			// even if an earlier one was already claimed.
			string updateRewardKey = "UpdateReward_" + data.Version;
			if (!PlayerPrefs.HasKey(updateRewardKey) && data.Reward != null)
			{
				UserProfile[] profileList  = new UserProfile[]
					{
						new UserProfile(this, "Hero1"), 
						new UserProfile(this, "Hero2"), 
						new UserProfile(this, "Hero3")						
					};
				// "coin" and "gem" add to the currencies. Any other key is treated as an item key:
				// it is credited to the in-game quantity when that dictionary has it, otherwise to
				// the before-game quantity, and skipped when neither has it. For example, {"coin":
				// 100, "potion": 2} gives each hero 100 coins, plus 2 potions if "potion" is one
				// of its item keys.
				foreach (string rwdKey in data.Reward.Keys)
				{
					switch(rwdKey)
					{
					case "coin":
						for (int i = 0; i < profileList.Length; i++)
						{
							profileList[i].Coins += Convert.ToInt32(data.Reward[rwdKey]);							
						}						
						break;
					case "gem":
						for (int i = 0; i < profileList.Length; i++)
						{
							profileList[i].Gems += Convert.ToInt32(data.Reward[rwdKey]);							
						}						
						break;
					default:
						for (int i = 0; i < profileList.Length; i++)
						{
							if (profileList[i].InGameItemQty.ContainsKey(rwdKey))
							{						
								profileList[i].InGameItemQty[rwdKey] += Convert.ToInt32(data.Reward[rwdKey]);
							}
							else if (profileList[i].BeforeGameItemQty.ContainsKey(rwdKey))
							{
								profileList[i].BeforeGameItemQty[rwdKey] += Convert.ToInt32(data.Reward[rwdKey]);
							}
						}
						break;
					}
				}
				// Profiles are saved before the claim flag is written, so if a save throws, the
				// flag stays unset and the reward can be granted again on a later call.
				for (int i = 0; i < profileList.Length; i++)
				{
					profileList[i].SaveUserProfile();
				}
				PlayerPrefs.SetInt(updateRewardKey, 1);
				// The three profiles above are new objects, separate from the one cached by
				// GetSelectedProfile, so the cached one is reloaded after the saves.
				GetSelectedProfile().ReloadUserProfile();
			}
			
		}
		
	}
	
	/// <summary>
	/// The date is stored as three ints (year, month, day) and rebuilt on read. If any part is
	/// missing, the read first stores today's date, so the first call to read it fixes the
	/// first-visit date.
	/// </summary>
	public DateTime FirstVisitTime
	{
        get
        {
            DateTime today = DateTime.Today;
            if (!PlayerPrefs.HasKey(FirstVisitYearKey) ||
                !PlayerPrefs.HasKey(FirstVisitMonthKey) ||
                !PlayerPrefs.HasKey(FirstVisitDayKey))
            {
                PlayerPrefs.SetInt(FirstVisitYearKey, today.Year);
                PlayerPrefs.SetInt(FirstVisitMonthKey, today.Month);
                PlayerPrefs.SetInt(FirstVisitDayKey, today.Day);
            }            

            return new DateTime(
                PlayerPrefs.GetInt(FirstVisitYearKey),
                PlayerPrefs.GetInt(FirstVisitMonthKey),
                PlayerPrefs.GetInt(FirstVisitDayKey));

        }
    }

    public int DayVisited
    {
        get
        {
            // Both sides are midnight dates from DateTime.Today, so Days counts whole calendar
            // days. A first visit three days ago gives 3 + 1 = 4.
            TimeSpan deltaTime = DateTime.Today - FirstVisitTime;
            return deltaTime.Days + 1; // First visit is also this day
        }
    }

    /// <summary>
    /// Date the daily award counts from. The setter stores it as three ints in the same way as
    /// FirstVisitTime.
    /// </summary>
    public DateTime FirstAwardDayTime
    {
		get
		{
            DateTime today = DateTime.Today;
            if (!PlayerPrefs.HasKey(FirstAwardYearKey) ||
                !PlayerPrefs.HasKey(FirstAwardMonthKey) ||
                !PlayerPrefs.HasKey(FirstAwardDayKey))
            {
                // On first read the award date is seeded 50 years in the past, so the first
                // daily-award check always sees a day that is already over. Month and day are
                // taken from today (29 February becomes the 28th).
                PlayerPrefs.SetInt(FirstAwardYearKey, today.AddYears(-50).Year); // Swtich to previous for the first time
                PlayerPrefs.SetInt(FirstAwardMonthKey, today.Month);
                PlayerPrefs.SetInt(FirstAwardDayKey, today.AddYears(-50).Day);
            }

            return new DateTime(
                PlayerPrefs.GetInt(FirstAwardYearKey),
                PlayerPrefs.GetInt(FirstAwardMonthKey),
                PlayerPrefs.GetInt(FirstAwardDayKey));

        }

		set
		{
            PlayerPrefs.SetInt(FirstAwardYearKey, value.Year);
            PlayerPrefs.SetInt(FirstAwardMonthKey, value.Month);
            PlayerPrefs.SetInt(FirstAwardDayKey, value.Day);
		}
    }

    public int LastAwardDay
    {
        get
        {
            return PlayerPrefs.GetInt(LastAwardDayKey, 0);
        }
        set
        {
            PlayerPrefs.SetInt(LastAwardDayKey, value);
        }
    }
	
	/// <summary>
	/// On first read the getter stores Manager.Version, so an install with no stored value reports
	/// the running version as its last version.
	/// </summary>
	public string LastVersion
	{
		set
		{
			PlayerPrefs.SetString("appVersion", value);
		}
		
		get
		{
			if (!PlayerPrefs.HasKey("appVersion"))
			{
				PlayerPrefs.SetString("appVersion", Manager.Version);
			}
			
			return PlayerPrefs.GetString("appVersion");
		}
		
	}
	
	/// <summary>
	/// Stored as 1 or 0. The first read writes 0, so the value is false until the setter stores
	/// true.
	/// </summary>
	public bool ArgeePolicy
	{
		set
		{
			PlayerPrefs.SetInt("ArgeePolicy", value ? 1 : 0);
		}
		
		get
		{
			if (!PlayerPrefs.HasKey("ArgeePolicy"))
			{
				PlayerPrefs.SetInt("ArgeePolicy", 0);
			}
			return PlayerPrefs.GetInt("ArgeePolicy") == 1;
			
		}
	}
	
	/// <summary>
	/// A negative value marks the cache as not loaded, so the getter reads PlayerPrefs (default
	/// 1.00) until a non-negative value is cached.
	/// </summary>
	private float ratingPopupPercentage = -1f;
	
	public float RatingPopupPercentage
    {
		get
		{
			if (ratingPopupPercentage < 0f)
			{
				ratingPopupPercentage = PlayerPrefs.GetFloat(KEY_RATING_POPUP_PERCENTAGE, 1.00f);
			}
			
			return ratingPopupPercentage; 
		}
		set
		{
			// Writes to PlayerPrefs only when the value changes. The comparison is against the
			// cached field, which still holds -1 if the getter was never called.
			if (value != ratingPopupPercentage)
			{
				ratingPopupPercentage = value;
				PlayerPrefs.SetFloat(KEY_RATING_POPUP_PERCENTAGE, ratingPopupPercentage);	
			}
		}
	}

	/// <summary>
	/// Mirror of the stored "1"/"0" string, refreshed on every read.
	/// </summary>
	private bool receivedWelcomeGift = false;
	public bool ReceivedWelcomeGift
	{
		get
		{
			// The first read stores "0", so later reads go through the string comparison below.
			if (!PlayerPrefs.HasKey(KEY_WELCOME_GIFT)) 
			{ 
				receivedWelcomeGift = false;
				AddKeyPairConfig(KEY_WELCOME_GIFT, "0");
			}
			else
			{
				receivedWelcomeGift = GetKeyPairConfig (KEY_WELCOME_GIFT) == "1";
			}
			return receivedWelcomeGift;
		}
		set
		{
			receivedWelcomeGift = value;
			AddKeyPairConfig(KEY_WELCOME_GIFT, receivedWelcomeGift ? "1" : "0");
		}
	}
	
	/// <summary>
	/// Cache for PendRewardList, stored as a numbered list under KEY_PENDING_REWARD.
	/// </summary>
	List<string> pRewardList = null; 
	public List<string> PendRewardList
	{
		get
		{
			// An empty cached list is treated like null and reloaded, so an empty list set through
			// the setter is read back from PlayerPrefs on the next get.
			if (pRewardList == null || (pRewardList != null && pRewardList.Count == 0))
			{
				pRewardList = GetListConfig(KEY_PENDING_REWARD);	
			}
			return pRewardList;	
		}
		set
		{
			// Keeps the passed list object as the cache and rewrites the stored list in order. Old
			// indices are cleared first so the entries start again at index 00.
			pRewardList = value;
			ResetListConfig(KEY_PENDING_REWARD);
			for (int i = 0; i < pRewardList.Count; i++)
			{
				AddListConfig(KEY_PENDING_REWARD, pRewardList[i]);
			}			
		}
	}
	
	List<string> rRewardList = null; 
	/// <summary>
	/// Same storage pattern as PendRewardList, under KEY_RECEIVED_REWARD.
	/// </summary>
	public List<string> RecRewardList
	{
		get
		{
			if (rRewardList == null || (rRewardList != null && rRewardList.Count == 0))
			{
				rRewardList = GetListConfig(KEY_RECEIVED_REWARD);	
			}
			return rRewardList;	
		}
		set
		{
			rRewardList = value;
			ResetListConfig(KEY_RECEIVED_REWARD);
			for (int i = 0; i < rRewardList.Count; i++)
			{
				AddListConfig(KEY_RECEIVED_REWARD, rRewardList[i]);
			}			
		}
	}

	private float pvpPoint;
	private DateTime lastGetPvpPoint;
	/// <summary>
	/// Stored as an int and clamped to 0..PVP_POINT_MAX on both read and write. A stored 120 reads
	/// as 90 and -5 reads as 0, and setting 45.7 stores 45 because the cast truncates.
	/// </summary>
	public float PvpPoint
	{
		get
		{
			if (!PlayerPrefs.HasKey(KEY_PVP_POINT))
			{
				pvpPoint = PVP_POINT_MAX;
				PlayerPrefs.SetInt(KEY_PVP_POINT, PVP_POINT_MAX);
			}
           
			pvpPoint = PlayerPrefs.GetInt(KEY_PVP_POINT);
			pvpPoint = Math.Min(PVP_POINT_MAX, pvpPoint);
			pvpPoint = Math.Max(0, pvpPoint);
			return pvpPoint;
		}
		set
		{
			pvpPoint = Math.Min(PVP_POINT_MAX, (int)value);
			pvpPoint = Math.Max(0, pvpPoint);
			PlayerPrefs.SetInt (KEY_PVP_POINT, (int)pvpPoint);
		}		
	}

	
	//gameplay related configuration
	private int pvpWin = -1;
	/// <summary>
	/// The win count is stored as a decimal string and cached in pvpWin, where -1 means not yet
	/// parsed. A missing key is seeded with "0", and a stored string that is not a whole number
	/// makes Int32.Parse throw.
	/// </summary>
	public int PVPRecordWin
	{
		get
		{
			if (!PlayerPrefs.HasKey(KEY_PVP_WIN))
			{
				pvpWin = 0;
				AddKeyPairConfig(KEY_PVP_WIN, "0");
				return 0;
			}
			else if (pvpWin == -1)
			{
				pvpWin = Int32.Parse(GetKeyPairConfig(KEY_PVP_WIN));
			}
			return pvpWin;
		}
	}

	private int pvpLose = -1;
	/// <summary>
	/// Same pattern as PVPRecordWin, for losses.
	/// </summary>
	public int PVPRecordLose
	{
		get
		{
			if (!PlayerPrefs.HasKey(KEY_PVP_LOSE))
			{
				pvpLose = 0;
				AddKeyPairConfig(KEY_PVP_LOSE, "0");
				return 0;
			}
			else if (pvpLose == -1)
			{
				pvpLose = Int32.Parse(GetKeyPairConfig(KEY_PVP_LOSE));
			}
			return pvpLose;
		}
	}
	
	private PVPProfile pvpProfile;
	/// <summary>
	/// Rebuilt whenever the selected hero differs from the cached profile's HeroKey, so switching
	/// heroes gives a new profile on the next read.
	/// </summary>
	public PVPProfile PvpProfile
	{
		get
		{
			if (pvpProfile == null)
			{
				pvpProfile = new PVPProfile(true);
				Debug.Log("++ create new player pvpProfile " + pvpProfile.PlayerName);
			}
			else if (pvpProfile.HeroKey != GetSelectedHero())
			{
				pvpProfile = new PVPProfile(true);				
			}
			return pvpProfile;
		}
		set
		{
			pvpProfile = value;
			Debug.Log("-- set player pvpProfile " + pvpProfile.PlayerName + " " + pvpProfile.PlayerPic);
		}
	}

	private PVPProfile enemyProfile;
	/// <summary>
	/// Created on first read and kept until the setter replaces it; unlike PvpProfile, it is not
	/// checked against the selected hero.
	/// </summary>
	public PVPProfile EnemyProfile
	{
		get
		{
			if (enemyProfile == null)
			{
				enemyProfile = new PVPProfile(true, true);
				Debug.Log("-- create new enemy pvpProfile " + enemyProfile.PlayerName);
			}
			return enemyProfile;
		}
		set
		{
			enemyProfile = value;
			Debug.Log("-- set enemy pvpProfile " + enemyProfile.PlayerName + " " + enemyProfile.PlayerPic);
		}
	}	

	/// <summary>
	/// Discards the cached player profile and builds a new one, even when the selected hero is
	/// unchanged.
	/// </summary>
	public PVPProfile ReloadPVPProfile()
	{
			pvpProfile = new PVPProfile(true);
			return pvpProfile;
	}
	


	/// <summary>
	/// Defaults used by RestoreSetting and SaveOptionSetting. The getters below overwrite these
	/// fields from PlayerPrefs each time they are read.
	/// </summary>
	private float sfxVolume = 1f;
	private float bgmVolume = 0.25f;
	private bool autoLogin = true;
	private GameLanguage currentLang;
	private bool watchedOpening;
	private bool passedTutorial;

    /// <summary>
    /// null means the value has not yet been read from PlayerPrefs.
    /// </summary>
    private bool? firstRandomMatch = null;

	/// <summary>
	/// Does nothing when a language name is already stored. Otherwise it reads the device's default
	/// locale through the Android Java Locale class and maps the returned code to a GameLanguage,
	/// with English for unmatched codes.
	/// </summary>
	void Awake()
	{
		if (!string.IsNullOrEmpty(PlayerPrefs.GetString(KEY_LANGUAGE)))
		{
			return;
		}
		Debug.Log("UserProfileManager Awake DO NOT HAS KEY_LANGUAGE");
		AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale");
		AndroidJavaObject defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault"); 
		string language = defaultLocale.Call<string>("getLanguage"); 
		switch (language) 
		{ 
		case "en_CA": 
		case "en": 
		case "it": 
		case "it_IT":
		case "en_GB": 
		case "en_US": 
			CurrentLanguage = GameLanguage.English; 
			break; 
		case "zh_CN": 
			CurrentLanguage = GameLanguage.zh_HanS; 
			break; 
		case "zh_TW": 
		case "zh": 
			CurrentLanguage = GameLanguage.zh_HanT; 
			break; 
		case "ja_JP": 
		case "ja": 
			CurrentLanguage = GameLanguage.Japanese; 
			break; 
		default: 
			CurrentLanguage = GameLanguage.English; 
			break; 
		}
		CurrentLanguage = GameLanguage.Korean;
		// Localization receives the enum member name, e.g. GameLanguage.Japanese becomes
		// "Japanese".
		Localization.instance.currentLanguage = Enum.GetName(typeof(GameLanguage), CurrentLanguage);
	}

	// Use this for initialization
	public void Start ()
	{
	}
	

	/// <summary>
	/// Stores 1 as the level on first read.
	/// </summary>
	public int GetGameLevel()
	{
		if (!PlayerPrefs.HasKey("gameLevel"))
		{
			PlayerPrefs.SetInt("gameLevel", 1);
		}

		return PlayerPrefs.GetInt("gameLevel");
	}

	public void SetGameLevel(int gLevel)
	{
		PlayerPrefs.SetInt("gameLevel", gLevel);
	}

	/// <summary>
	/// Returns the cached hero key, loading it from PlayerPrefs when the cache is empty and storing
	/// "Hero1" on a fresh install.
	/// </summary>
	public string GetSelectedHero()
	{
		if(Utils.IsEmpty(selectedHeroKey))
		{
			if (!PlayerPrefs.HasKey(KEY_SELECTED_HERO))
			{
				selectedHeroKey = "Hero1";
				PlayerPrefs.SetString(KEY_SELECTED_HERO, selectedHeroKey);
			}
			selectedHeroKey = PlayerPrefs.GetString(KEY_SELECTED_HERO);
		}

		return selectedHeroKey;
	}

	/// <summary>
	/// Updates the cache and the stored key together. GetSelectedProfile and PvpProfile notice the
	/// change on their next call by comparing hero keys.
	/// </summary>
	public void SetSelectedHero(string hero)
	{
		selectedHeroKey = hero;
		PlayerPrefs.SetString(KEY_SELECTED_HERO, hero);
	}

	UserProfile userProfile;
	/// <summary>
	/// Caches one UserProfile and builds a new one when the selected hero has changed. Callers that
	/// still hold an older instance keep the previous hero's data.
	/// </summary>
	public UserProfile GetSelectedProfile()
	{
		if (userProfile != null && userProfile.HeroKey.Equals(GetSelectedHero()))
		{
			return userProfile;
		}
		else 
		{
			userProfile = new UserProfile(this, GetSelectedHero());
			return userProfile;	
		}
		
	}

	/// <summary>
	/// Writes the starting data for one hero under keys prefixed with heroKey and "_". Each list is
	/// cleared with ResetListConfig before it is refilled, because AddListConfig writes at the
	/// first free index and would otherwise add after old entries.
	/// </summary>
	public void RestoreDefaultProfile(string heroKey)
	{
		Debug.Log("Start restore " + heroKey + " profile");
		// Sets a flag under heroKey_heroKey, e.g. "Hero1_Hero1", to "1".
		this.AddKeyPairConfig(heroKey+"_"+heroKey, "1");
		ArmyUnitConfiguration armyUnitConfig = Manager.ArmyUnitConfig;
		EnvUnitConfiguration EnvConfig = Manager.EnvUnitConfig;
		SpecialAttackConfiguration SpConfig = Manager.SpConfig;
		ItemConfiguration itemConfig = Manager.ItemConfig;

		//#Reset all Special ability
		this.ResetListConfig(heroKey+"_"+KEY_SELECTED_SP);
		List <Definition> spAllList = SpConfig.GetHeroSPList(heroKey);
		// Skills whose "Default" attribute is "1" go into the selected list and are flagged "1";
		// all others are flagged "-1".
		for (int i = 0; i < spAllList.Count; i++)
		{
			//#Setup default skill
			if (spAllList[i].AttributeMap["Default"] != null &&
			    spAllList[i].GetAttributeValue("Default").Equals("1"))
			{
				this.AddListConfig(heroKey+"_"+KEY_SELECTED_SP, spAllList[i].Key);
				this.AddKeyPairConfig(heroKey+"_"+spAllList[i].Key, "1");
			}
			else
			{			
				this.AddKeyPairConfig(heroKey+"_"+spAllList[i].Key, "-1");		
			}
		}

		//#Reset auto hero list to all -1
		this.ResetListConfig(heroKey+"_"+KEY_SELECT_AUTO_HERO_LIST);
		
		List <Definition> autoHeroList = Extensions.ToList(armyUnitConfig.GetAutoHeroList());
		// Every auto hero is flagged "-1" for this hero, and the selected auto-hero list is left
		// empty.
		for (int i = 0; i < autoHeroList.Count; i++)
		{
			this.AddKeyPairConfig(heroKey+"_"+autoHeroList[i].Key, "-1");
		}
		
		//#Reset selected army list;
		this.ResetListConfig(heroKey+"_"+KEY_SELECT_ARMY_LIST);
		this.ResetListConfig(heroKey+"_"+KEY_SUMMON_KEY_LIST);
		
		List <Definition> unlockList = Extensions.ToList(armyUnitConfig.GetSummonableUnitList());
		unlockList.AddRange(Extensions.ToList(EnvConfig.EnvUnitList));
		
		// A unit or environment piece is flagged "1" when its unlockLevel parses to 1 or less, and
		// "-1" when it is higher or the attribute is null. For example, "1" gives "1" and "3"
		// gives "-1".
		for (int i = 0; i < unlockList.Count; i++)
		{
			if (unlockList[i].AttributeMap["unlockLevel"] != null &&
			    Int32.Parse( (string)unlockList[i].AttributeMap["unlockLevel"]) <= 1)
			{		
				this.AddKeyPairConfig(heroKey+"_"+unlockList[i].Key, "1");
			}
			else
			{
				this.AddKeyPairConfig(heroKey+"_"+unlockList[i].Key, "-1");	
			}
		}
		
		
		//#SetBase as true;
		Definition baseDef= Manager.EnvUnitConfig.BaseDef;
		// Written after the loop, so the base ends as "1" even if it also appeared in the list
		// above.
		this.AddKeyPairConfig(heroKey+"_"+baseDef.Key, "1");
		
		//#Set mp, summson, autoH slot level
		this.AddKeyPairConfig(heroKey+"_"+KEY_MP_GENERATOR_LEVEL, "1");
		this.AddKeyPairConfig(heroKey+"_"+KEY_SUMMON_SLOT_LIMIT, "1");
		this.AddKeyPairConfig(heroKey+"_"+KEY_AUTO_HERO_SLOT_LIMIT, "-1");
		this.AddKeyPairConfig(heroKey+"_"+KEY_SP_SLOT_LIMIT, "1");


		//#progress set to none
		if(this.GetKeyPairConfig(heroKey+"_"+KEY_LEVEL_PROGRESS) != null)
			RemoveKeyPairConfig(heroKey+"_"+KEY_LEVEL_PROGRESS);
		// Dungeon starts at "1" and coins at "0". The level-progress key was deleted just above,
		// so GetKeyPairConfig returns null for it until progress is saved again.
		AddKeyPairConfig(heroKey+"_"+KEY_CURRENT_DUNGEON, "1");
		AddKeyPairConfig(heroKey+"_"+KEY_COIN_TOTAL, "0");

		//#clear Used Items
		this.ResetListConfig(heroKey+"_"+KEY_USED_ITEM);
		
		//#reset item config
		this.ResetListConfig(heroKey+"_"+KEY_BEFORE_GAME_ITEM);
		// There are two slot lists: slot 0 gets the shared and PVE in-game items, and slot 1 gets
		// only the shared ones.
		this.ResetListConfig(heroKey+"_0"+"_"+KEY_SLOT_ITEM);
		this.ResetListConfig(heroKey+"_1"+"_"+KEY_SLOT_ITEM);

		List<Definition> ingameItemList = Extensions.ToList(itemConfig.GetSharedInGameItemList());
		ingameItemList.AddRange(Extensions.ToList(itemConfig.GetPVEInGameItemList()));
		for (int i = 0; i < ingameItemList.Count; i++)
		{
			this.AddListConfig(heroKey+"_0_"+KEY_SLOT_ITEM, ingameItemList[i].Key);
		}

		ingameItemList = Extensions.ToList(itemConfig.GetSharedInGameItemList());
		for (int i = 0; i < ingameItemList.Count; i++)
		{
			this.AddListConfig(heroKey+"_1_"+KEY_SLOT_ITEM, ingameItemList[i].Key);
		}

		// Quantities are reset for PVP, PVE and shared in-game items together, so PVP items, which
		// are in neither slot list, still get a "0" quantity.
		ingameItemList = Extensions.ToList(itemConfig.GetPVPInGameItemList());
		ingameItemList.AddRange(Extensions.ToList(itemConfig.GetPVEInGameItemList()));
		ingameItemList.AddRange(Extensions.ToList(itemConfig.GetSharedInGameItemList()));
		//# Reset all in-game item qty to 0
		for (int i = 0; i < ingameItemList.Count; i++)
		{	
			this.AddKeyPairConfig(heroKey+"_"+ingameItemList[i].Key+"_"+KEY_ITEM_QTY, "0");
		}

		// Each before-game item is listed and given a quantity of "0".
		List<Definition> beforeGameItemList = Extensions.ToList(itemConfig.BeforeItemList);
		for (int i = 0; i < beforeGameItemList.Count; i++)
		{
			this.AddListConfig(heroKey+"_"+KEY_BEFORE_GAME_ITEM, beforeGameItemList[i].Key);
			this.AddKeyPairConfig(heroKey+"_"+beforeGameItemList[i].Key+"_"+KEY_ITEM_QTY, "0");
		}

		//#Reset used item list
		this.ResetListConfig(heroKey+"_"+KEY_USED_ITEM);

		//#Reset notification flag
		AddKeyPairConfig(heroKey+"_"+KEY_UNLOCK_NOTE_LEVEL, "0");
		AddKeyPairConfig(heroKey+"_"+KEY_UNLOCK_NOTE_DUNGEON, "0");

		// Writes the cached option fields as they currently stand; it does not reset them to
		// defaults.
		SaveOptionSetting();

		// The summon list was cleared above, so this loop writes six "Lock" entries at indices 00
		// to 05.
		ResetListConfig(heroKey+"_"+KEY_SELECT_ARMY_LIST);
		for (int i = 0; i < 6; i++)
		{
			AddListConfig(heroKey+"_"+KEY_SUMMON_KEY_LIST, "Lock");
		}
		
        // The PendRewardList setter stores under a key with no hero prefix, so restoring one hero
        // clears pending rewards for all heroes.
        PendRewardList = new List<string>();

		Debug.Log("Finish restore " + heroKey + " profile");
	}
	
	/// <summary>
	/// Writes zero win and loss records as strings, in the form PVPRecordWin and PVPRecordLose
	/// parse.
	/// </summary>
	public void RestoreGameConfig()
	{
		AddKeyPairConfig(KEY_PVP_WIN, "0");
		AddKeyPairConfig(KEY_PVP_LOSE, "0");
	}

	/// <summary>
	/// Returns the stored achievement keys in index order, stopping at the first missing index.
	/// </summary>
	public List<string> loadAchievementList() {
		return GetListConfig(KEY_ACH_LIST);
	}
	
	/// <summary>
	/// Clears the stored list and writes the given keys from index 00, so the stored order matches
	/// achKeyList.
	/// </summary>
	public void SaveAchievement(List<string> achKeyList)
	{
		Debug.Log("save SaveAchievement");
		ResetListConfig(KEY_ACH_LIST);
		for (int i = 0; i < achKeyList.Count; i++)
		{
			AddListConfig(KEY_ACH_LIST, achKeyList[i]);
		}
	}

	/// <summary>
	/// For example, 29 points returns false and 30 returns true; no points are deducted here.
	/// </summary>
	public bool EnoughPvpPoint()
	{
		return (Manager.UserProfileManager.PvpPoint >= PVP_POINT_CONSUME);
	}

	/// <summary>
	/// Reads the current count through the getter, which loads or seeds it, then stores count + 1.
	/// Results other than Win and Lose change nothing.
	/// </summary>
	public void SavePVPRecord(PlayerWinLose winLose)
	{
        if (winLose == PlayerWinLose.Win)
        {
        	pvpWin = PVPRecordWin + 1;
            AddKeyPairConfig(KEY_PVP_WIN, pvpWin.ToString());
        }
        else if (winLose == PlayerWinLose.Lose)
        {
        	pvpLose = PVPRecordLose + 1;
            AddKeyPairConfig(KEY_PVP_LOSE, pvpLose.ToString());
        }
	}

	/// <summary>
	/// On first read the getter stores 1, and every read reloads the field from PlayerPrefs. The
	/// setter stores the value without range checks.
	/// </summary>
	public float SoundEffectVolume
	{
		set {
			sfxVolume = value;
			
			PlayerPrefs.SetFloat(KEY_SFX_VOLUME, sfxVolume);
		}

		get {
			if(!PlayerPrefs.HasKey(KEY_SFX_VOLUME))
			{
				sfxVolume = 1f;
				PlayerPrefs.SetFloat(KEY_SFX_VOLUME, sfxVolume);
			}
					
			sfxVolume = PlayerPrefs.GetFloat(KEY_SFX_VOLUME);
			return sfxVolume;
		}
	}

	/// <summary>
	/// Same pattern as SoundEffectVolume, with a default of 0.25.
	/// </summary>
	public float BackgroundMusicVolume
	{
		set {
			bgmVolume = value;
			PlayerPrefs.SetFloat(KEY_BGM_VOLUME, bgmVolume);
		}
		
		get {
			if(!PlayerPrefs.HasKey(KEY_BGM_VOLUME))
			{
				bgmVolume = 0.25f;
				PlayerPrefs.SetFloat(KEY_BGM_VOLUME, bgmVolume);
			}
			
			bgmVolume = PlayerPrefs.GetFloat(KEY_BGM_VOLUME);
			return bgmVolume;
		}
	}
	
	/// <summary>
	/// Stored as 1 or 0, and set to true on first read.
	/// </summary>
	public bool PVPAutoLogin
	{
		set {
			autoLogin = value;
			PlayerPrefs.SetInt(KEY_AUTO_LOGIN, autoLogin == true ? 1 : 0);
		}
		
		get {
			if(!PlayerPrefs.HasKey(KEY_AUTO_LOGIN))
			{
				autoLogin = true;
				PlayerPrefs.SetInt(KEY_AUTO_LOGIN, autoLogin == true ? 1 : 0);
			}
			
			autoLogin = PlayerPrefs.GetInt(KEY_AUTO_LOGIN) == 1 ? true : false;
			return autoLogin;
		}
	}

	/// <summary>
	/// Stored as the GameLanguage member name. An empty stored string is replaced with "English",
	/// and a name that is not a GameLanguage member makes Enum.Parse throw.
	/// </summary>
	public GameLanguage CurrentLanguage
	{
		set {
			currentLang = value;
			PlayerPrefs.SetString(KEY_LANGUAGE, Enum.GetName(typeof(GameLanguage), currentLang));
		}
		
		get {
			if(String.IsNullOrEmpty(PlayerPrefs.GetString(KEY_LANGUAGE)))
			{
				currentLang = GameLanguage.English;
				PlayerPrefs.SetString(KEY_LANGUAGE, Enum.GetName(typeof(GameLanguage), currentLang));
			}
			
			currentLang = (GameLanguage)Enum.Parse(typeof(GameLanguage), PlayerPrefs.GetString(KEY_LANGUAGE));
			return currentLang;
		}
	}
	
	/// <summary>
	/// Stored as 1 or 0 and set to false on first read; isPassedTutorial below follows the same
	/// pattern.
	/// </summary>
	public bool isWatchedOpening
	{
		set {
			watchedOpening = value;
			PlayerPrefs.SetInt(KEY_WATCHED_OPENING, watchedOpening == true ? 1 : 0);
		}
		
		get {
			if(!PlayerPrefs.HasKey(KEY_WATCHED_OPENING))
			{
				watchedOpening = false;
				PlayerPrefs.SetInt(KEY_WATCHED_OPENING, watchedOpening == true ? 1 : 0);
			}
			
			watchedOpening = PlayerPrefs.GetInt(KEY_WATCHED_OPENING) == 1 ? true : false;
			return watchedOpening;
		}
	}
	
	public bool isPassedTutorial
	{
		set {
			passedTutorial = value;
			PlayerPrefs.SetInt(KEY_PASSED_TUTORIAL, passedTutorial == true ? 1 : 0);
		}
		
		get {
			if(!PlayerPrefs.HasKey(KEY_PASSED_TUTORIAL))
			{
				passedTutorial = false;
				PlayerPrefs.SetInt(KEY_PASSED_TUTORIAL, passedTutorial == true ? 1 : 0);
			}
			
			passedTutorial = PlayerPrefs.GetInt(KEY_PASSED_TUTORIAL) == 1 ? true : false;
			return passedTutorial;
		}
	}

    /// <summary>
    /// Cached in a nullable field so PlayerPrefs is read once. The setter skips the write when the
    /// cached value already equals the new one.
    /// </summary>
    public bool FirstRandomMatch
    {
        set
        {
            if (!firstRandomMatch.HasValue || firstRandomMatch.Value != value)
            {
                firstRandomMatch = value;
                // Convert.ToInt32 turns true into 1 and false into 0, which the getter converts
                // back.
                PlayerPrefs.SetInt(KEY_FIRST_RANDOM_MATCH, Convert.ToInt32(value));
            }
        }

        get
        {
            if (!firstRandomMatch.HasValue)
            {
                firstRandomMatch = Convert.ToBoolean(
                    PlayerPrefs.GetInt(KEY_FIRST_RANDOM_MATCH, 1)); // True for default value
            }

            return firstRandomMatch.Value;
        }
    }

	/// <summary>
	/// Resets the cached option fields to their defaults and writes them through SaveOptionSetting.
	/// </summary>
	public void RestoreSetting()
	{
		sfxVolume = 1f;
		bgmVolume = 0.25f;
		autoLogin = true;
		SaveOptionSetting();
	}

	/// <summary>
	/// Also pushes the effect volume to NGUITools.soundVolume; the music volume is only stored
	/// here.
	/// </summary>
	public void SaveOptionSetting()
	{
		NGUITools.soundVolume = sfxVolume;
		PlayerPrefs.SetFloat(KEY_SFX_VOLUME, sfxVolume);
		PlayerPrefs.SetFloat(KEY_BGM_VOLUME, bgmVolume);
		PlayerPrefs.SetInt(KEY_AUTO_LOGIN, autoLogin == true ? 1 : 0);
	}

	/// <summary>
	/// All single values pass through here as strings, so numbers are written with ToString and
	/// parsed by the reader. An exception from PlayerPrefs is logged and not rethrown.
	/// </summary>
	public void AddKeyPairConfig(string key, string value)
	{
		try
		{
			PlayerPrefs.SetString(key, value);
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);
		}
	}

	public void RemoveKeyPairConfig(string key)
	{
		try
		{
			PlayerPrefs.DeleteKey(key);
		}
		catch(Exception e)
		{
			Debug.Log(e.Message);
		}
	}

	/// <summary>
	/// Returns null for a missing key, so callers can tell "not stored" apart from an empty string.
	/// </summary>
	public string GetKeyPairConfig(string key)
	{
		if (!PlayerPrefs.HasKey(key)) return null;
		
		return PlayerPrefs.GetString(key);
	}

	/// <summary>
	/// Reads key+"00", key+"01" and so on until the first missing index. With "AchList00" and
	/// "AchList01" stored but "AchList02" absent, the result has two items; with "AchList00"
	/// absent, it is empty. Entries after a gap are not read.
	/// </summary>
	public List<string> GetListConfig(string key)
	{
		int counter = 0;
		List<string> resultList = new List<string>();
		string newKey = key + counter.ToString("00");
		while(PlayerPrefs.HasKey(newKey))
		{ 
			resultList.Add(PlayerPrefs.GetString(newKey));
			counter ++;
			newKey = key + counter.ToString("00");
		}
		
		return resultList;
	}
	
	/// <summary>
	/// Probes indices from 00 upward and writes to the first free one, returning the full key used.
	/// With 00 and 01 taken it writes key+"02", and with 00 and 02 taken it fills the gap at 01.
	/// From index 100 the format gives three digits, e.g. key+"100".
	/// </summary>
	public string AddListConfig(string key, string value)
	{
		int counter = 0; 
		string newKey;
		do
		{
			newKey = key + counter.ToString("00");
			counter++;
		} while(PlayerPrefs.HasKey(newKey));
		PlayerPrefs.SetString(newKey, value);
		return newKey;
	}
	
	/// <summary>
	/// Deletes indices 00 to MAX_LIST_COUNT - 1. Deleting a missing PlayerPrefs key does nothing,
	/// so any list shorter than that is fully cleared.
	/// </summary>
	public void ResetListConfig(string key)
	{
		for(int i = 0; i < MAX_LIST_COUNT; i++)
		{
			string newKey = key + i.ToString("00");
			PlayerPrefs.DeleteKey(newKey);
		}
	}
}
