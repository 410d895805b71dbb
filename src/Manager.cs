/*
 * Service locator for the game's managers and configuration components, all cached in static
 * fields and taken from one persistent Manager object. Each property fetches or adds its component
 * on first access, calling LoadManager to find the object named Manager or instantiate its prefab,
 * and then caches the reference. The network manager is the exception: a plain object created on
 * demand. Awake registers the instance, fills the configuration caches eagerly and, in the init
 * scene, seeds default profiles on first launch and loads the next scene.
 */
using UnityEngine;
using System;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// Maintains a list of references to all Managers.
/// Implements the singleton pattern. Should be attached to a GameObject in the game. 
/// Maintains a reference to the GUIManager singleton reference.
/// Makes sure that only one Manager instance exists in the game and persists throughout all game scenes/stages.
/// Specific game configuration should not be stored in this class (level, character, equipment etc)
/// </summary>
public class Manager : MonoBehaviour
{
    public enum Store { ITunes, Google, Amazon, Olleh }
    private static string version_google = "v1.0.0 (G)";
    private static string version_amazon = "v1.0.0 (A)";
    private static string version_itunes = "v1.0.0 (I)";
    private static string version_olleh = "v1.0.0 (O)";
    /// <summary>
    /// Compared with Store enum names by Version, so it must match one of those names exactly.
    /// </summary>
    public static string CurrentStore = "Olleh";
    /// <summary>
    /// Chooses the version label for CurrentStore by comparing with enum names in order; any string
    /// that matches none of the first three falls through to the last label.
    /// </summary>
    public static string Version
    {
        get
        {
            if (CurrentStore == Enum.GetName(typeof(Store), Store.ITunes))
            {
                return version_itunes;
            }
            else if (CurrentStore == Enum.GetName(typeof(Store), Store.Google))
            {
                return version_google;
            }
            else if (CurrentStore == Enum.GetName(typeof(Store), Store.Olleh))
            {
                return version_olleh;
            }
            else
            {
                return version_amazon;
            }
        } 
    }

    public const string FB_APP_ID = "YOUR_FACEBOOK_APP_ID";

    /// <summary>
    /// Set by Awake or LoadManager; every component getter reads from this object's GameObject.
    /// </summary>
    private static Manager instance;

    private static AudioManager audioManager;
    private static SceneManager sceneManager;
    private static PanelManager panelManager;
    private static PopupManager popupManager;
    private static M2Wrapper m2Wrapper;
    private static UserProfileManager userProfileMgr;
    private static DailyRewardManager dailyRewardManager;
    private static AchievementManager achManager;
    private static AchievementConfiguration achConfig;
    private static VersionControl versionControl;
    private static GameConfiguration gameConfig;
    private static LevelConfiguration levelConfig;
    private static EnvUnitConfiguration envUnitConfig;
    private static ArmyUnitConfiguration armyUnitConfig;
    private static SpecialAttackConfiguration spConfig;
    private static ItemConfiguration itemConfig;    
    private static DungeonConfiguration dungeonConfig;
    private static PackageConfiguration packageConfig;
    private static GiftConfiguration giftConfig;
    private static TutorialConfiguration tutorialConfig;
    private static UpgradeManager upgradeManager;
    private static PhotonNetworkManager photonNetworkManager;
    private static NetworkEventManager networkEventManager;
    private static RequestManager requestManager;
    private static ResponseManager responseManager;
    private static FacebookWrapper facebookWrapper;

    public static AudioManager Audio
    {
        // Added rather than looked up, so the first access creates the component on the Manager
        // object; SceneManager and UpgradeManager work the same way.
        get { if (audioManager == null) { LoadManager(); audioManager = instance.gameObject.AddComponent<AudioManager>(); } return audioManager; }
    }

    public static SceneManager SceneManager
    {
        get { if (sceneManager == null) { LoadManager(); sceneManager = instance.gameObject.AddComponent<SceneManager>(); } return sceneManager; }
    }

    public static PanelManager PanelManager
    {
        // PanelManager, PopupManager and M2Wrapper are searched on the Manager object itself; the
        // getters below also search its children.
        get { if (panelManager == null) { LoadManager(); panelManager = instance.gameObject.GetComponent<PanelManager>(); } return panelManager; }
    }

    public static PopupManager PopupManager
    {
        get { if (popupManager == null) { LoadManager(); popupManager = instance.gameObject.GetComponent<PopupManager>(); } return popupManager; }
    }

    public static M2Wrapper M2Wrapper
    {
        get { if (m2Wrapper == null) { LoadManager(); m2Wrapper = instance.gameObject.GetComponent<M2Wrapper>(); } return m2Wrapper; }
    }

    public static UserProfileManager UserProfileManager
    {
        // While no component is found, the null check makes every access repeat the lookup.
        get { if (userProfileMgr == null) { LoadManager(); userProfileMgr = instance.gameObject.GetComponentInChildren<UserProfileManager>(); } return userProfileMgr; }
    }

    public static DailyRewardManager DailyRewardManager
    {
        get { if (dailyRewardManager == null) { LoadManager(); dailyRewardManager = instance.gameObject.GetComponentInChildren<DailyRewardManager>(); } return dailyRewardManager; }
    }

    public static AchievementManager AchManager
    {
        get { if (achManager == null) { LoadManager(); achManager = instance.gameObject.GetComponentInChildren<AchievementManager>(); } return achManager; }
    }

    public static AchievementConfiguration AchConfig
    {
        get { if (achConfig == null) { LoadManager(); achConfig = instance.gameObject.GetComponentInChildren<AchievementConfiguration>(); } return achConfig; }
    }

    public static VersionControl VersionControl
    {
        get { if (versionControl == null) { LoadManager(); versionControl = instance.gameObject.GetComponentInChildren<VersionControl>(); } return versionControl; }
    }

    public static GameConfiguration GameConfig
    {
        get { if (gameConfig == null) { LoadManager(); gameConfig = instance.gameObject.GetComponentInChildren<GameConfiguration>(); } return gameConfig; }
    }

    public static LevelConfiguration LevelConfig
    {
        get { if (levelConfig == null) { LoadManager(); levelConfig = instance.gameObject.GetComponentInChildren<LevelConfiguration>(); } return levelConfig; }
    }

    public static EnvUnitConfiguration EnvUnitConfig
    {
        get { if (envUnitConfig == null) { LoadManager(); envUnitConfig = instance.gameObject.GetComponentInChildren<EnvUnitConfiguration>(); } return envUnitConfig; }
    }

    public static ArmyUnitConfiguration ArmyUnitConfig
    {
        get { if (armyUnitConfig == null) { LoadManager(); armyUnitConfig = instance.gameObject.GetComponentInChildren<ArmyUnitConfiguration>(); } return armyUnitConfig; }
    }
    public static SpecialAttackConfiguration SpConfig
    {
        get { if (spConfig == null) { LoadManager(); spConfig = instance.gameObject.GetComponentInChildren<SpecialAttackConfiguration>(); } return spConfig; }
    }

    public static ItemConfiguration ItemConfig
    {
        get { if (itemConfig == null) { LoadManager(); itemConfig = instance.gameObject.GetComponentInChildren<ItemConfiguration>(); } return itemConfig; }
    }

    public static DungeonConfiguration DungeonConfig
    {
        get { if (dungeonConfig == null) { LoadManager(); dungeonConfig = instance.gameObject.GetComponentInChildren<DungeonConfiguration>(); } return dungeonConfig; }
    }

    public static PackageConfiguration PackageConfig
    {
        get { if (packageConfig == null) { LoadManager(); packageConfig = instance.gameObject.GetComponentInChildren<PackageConfiguration>(); } return packageConfig; }
    }

    public static GiftConfiguration GiftConfig
    {
        get { if (giftConfig == null) { LoadManager(); giftConfig = instance.gameObject.GetComponentInChildren<GiftConfiguration>(); } return giftConfig; }
    }

    public static TutorialConfiguration TutorialConfig
    {
        get { if (tutorialConfig == null) { LoadManager(); tutorialConfig = instance.gameObject.GetComponentInChildren<TutorialConfiguration>(); } return tutorialConfig; }
    }

    public static UpgradeManager UpgradeManager
    {
        get { if (upgradeManager == null) { LoadManager(); upgradeManager = instance.gameObject.AddComponent<UpgradeManager>(); } return upgradeManager; }
    }

    public static PhotonNetworkManager PhotonNetworkManager
    {
        // Not a component: created with new and replaceable through the setter, so it works
        // without any Manager object.
        get { if (photonNetworkManager == null) { photonNetworkManager = new PhotonNetworkManager(); } return photonNetworkManager; }
        set { photonNetworkManager = value; }
    }

    public static NetworkEventManager NetworkEventManager
    {
        get { if (networkEventManager == null) { LoadManager(); networkEventManager = instance.gameObject.GetComponentInChildren<NetworkEventManager>(); } return networkEventManager; }
    }

    public static RequestManager RequestManager
    {
        get { if (requestManager == null) { LoadManager(); requestManager = instance.gameObject.GetComponentInChildren<RequestManager>(); } return requestManager; }
    }

    public static ResponseManager ResponseManager
    {
        get { if (responseManager == null) { LoadManager(); responseManager = instance.gameObject.GetComponentInChildren<ResponseManager>(); } return responseManager; }
    }

    public static FacebookWrapper FacebookWrapper
    {
        get { 
            if (facebookWrapper == null) { 
                LoadManager(); 
                facebookWrapper = instance.gameObject.GetComponentInChildren<FacebookWrapper>();
                // Init runs only on the access that first finds and caches the wrapper.
                facebookWrapper.Init(FB_APP_ID);
            }
            return facebookWrapper; }
    }


    /// <summary>
    /// Does nothing once instance is set; otherwise finds the scene object named Manager, or
    /// instantiates the prefab from Resources when none exists.
    /// </summary>
    public static void LoadManager()
    {
        if (instance == null)
        {
            GameObject managerObj = GameObject.Find("Manager");

            if (managerObj == null)
            {
                managerObj = (GameObject)Instantiate(Resources.Load("Prefabs/Core/Manager", typeof(GameObject)));
                instance = managerObj.GetComponent<Manager>();
            }
            else
            {
                instance = managerObj.GetComponent<Manager>();
            }

        }        
    }

    /// <summary>
    /// Registers this object as the instance, so later getters in the same scene do not need
    /// LoadManager to find or create it.
    /// </summary>
    private void Awake()
    {
        instance = this;

        gameConfig = instance.gameObject.GetComponentInChildren<GameConfiguration>();
        levelConfig = instance.gameObject.GetComponentInChildren<LevelConfiguration>();
        envUnitConfig = instance.gameObject.GetComponentInChildren<EnvUnitConfiguration>();
        armyUnitConfig = instance.gameObject.GetComponentInChildren<ArmyUnitConfiguration>();
        spConfig = instance.gameObject.GetComponentInChildren<SpecialAttackConfiguration>();
        itemConfig = instance.gameObject.GetComponentInChildren<ItemConfiguration>();
        dungeonConfig = instance.gameObject.GetComponentInChildren<DungeonConfiguration>();

        // Start-up work runs only in InitScene.
        if (Application.loadedLevelName.Equals("InitScene"))
        {
            Application.runInBackground = true;
            // A missing SelectedHero key is taken as a first launch, so the three hero profiles
            // and the game config are restored to defaults.
            if (!PlayerPrefs.HasKey("SelectedHero"))
            {
                UserProfileManager.RestoreDefaultProfile("Hero1");
                UserProfileManager.RestoreDefaultProfile("Hero2");
                UserProfileManager.RestoreDefaultProfile("Hero3");
                UserProfileManager.RestoreGameConfig();
            }
            Debug.Log(System.DateTime.Now.ToString("MM/dd/yyyy"));
            Debug.Log(Localization.instance.currentLanguage);
            Muneris.LogEvent("Start Game 1");
            Muneris.LogEventParams("Start Game 2", "Date", System.DateTime.Now.ToString("MM/dd/yyyy"));
            // Goes to the main menu only after policy agreement; otherwise to the privacy policy
            // scene.
            if (UserProfileManager.ArgeePolicy)
            {
                SceneManager.LoadScene(Scene.MainMenu);
            }
            else
            {
                SceneManager.LoadScene(Scene.PrivacyPolicy);
            }
        }
        // Keeps the Manager through scene loads, so the cached static references keep pointing at
        // live components.
        DontDestroyOnLoad(this);
    }
}
