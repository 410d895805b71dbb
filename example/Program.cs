// The host's part for the start: the Manager prefab and the scenes the start passes through, laid out as the
// engine's assets hold them, and the program that starts the game in its first scene on the engine stand-in.
using UnityEngine;

public static class Program
{
	private const string ManagerPath = "Prefabs/Core/Manager";

	/// <summary>
	/// Registers the Manager prefab, InitScene (an instance of that prefab) and the Loading scene.
	/// </summary>
	public static void LayOutStart()
	{
		Host.BeginLayout();
		Host.RegisterPrefab(ManagerPath, ManagerPrefab());
		Host.EndLayout();
		Host.RegisterScene("InitScene", delegate
		{
			Object.Instantiate(Resources.Load(ManagerPath)).name = "Manager";
		});
		Host.RegisterScene("Loading", delegate
		{
			new GameObject("LoadingScene").AddComponent<LoadingScene>();
		});
	}

	/// <summary>
	/// Manager with the managers on it and the configurations and services under it, and the screen
	/// plane prefab PanelManager clones for its fades.
	/// </summary>
	private static GameObject ManagerPrefab()
	{
		GameObject plane = new GameObject("ScreenPlane");
		GameObject sprite = new GameObject("Sprite");
		sprite.transform.parent = plane.transform;
		sprite.AddComponent<UISprite>();
		sprite.AddComponent<TweenAlpha>().enabled = false;
		Host.RegisterPrefab("Prefabs/Core/ScreenPlane", plane);	// an asset: the path is only the host's name for it

		GameObject manager = new GameObject("Manager");
		manager.AddComponent<Manager>();
		manager.AddComponent<PanelManager>().screenPlane = plane;
		manager.AddComponent<PopupManager>();
		manager.AddComponent<M2Wrapper>().munerisInstance = manager.AddComponent<Muneris>();
		Child<UserProfileManager>(manager);
		Child<DailyRewardManager>(manager);
		Child<AchievementManager>(manager);
		Child<AchievementConfiguration>(manager).achDefinitionXmlName = Data("Achievement");
		Child<VersionControl>(manager);
		Child<GameConfiguration>(manager).gameDefinitionXmlName = Data("Game");
		Child<LevelConfiguration>(manager).levelDefinitionXmlName = Data("Level");
		Child<EnvUnitConfiguration>(manager).envUnitDefinitionXmlName = Data("EnvUnit");
		Child<ArmyUnitConfiguration>(manager).unitDefinitionXmlName = Data("ArmyUnit");
		Child<SpecialAttackConfiguration>(manager).spDefinitionXmlName = Data("SpecialAttack");
		Child<ItemConfiguration>(manager).itemDefinitionXmlName = Data("Item");
		Child<DungeonConfiguration>(manager).dungeonDefinitionXmlName = Data("Dungeon");
		Child<PackageConfiguration>(manager).packageDefinitionXmlName = Data("Package");
		Child<GiftConfiguration>(manager).giftDefinitionXmlName = Data("Gift");
		Child<TutorialConfiguration>(manager).tutorialDefinitionXmlName = Data("Tutorial");
		Child<NetworkEventManager>(manager);
		Child<RequestManager>(manager);
		Child<ResponseManager>(manager);
		Child<FacebookWrapper>(manager);
		return manager;
	}

	private static T Child<T>(GameObject parent) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	private static TextAsset Data(string name)
	{
		return Resources.Load("Data/" + name) as TextAsset;
	}

	/// <summary>
	/// Starts in InitScene, runs until the first scene after it is reached and a little longer, and
	/// names that scene. The saved data is kept in player.prefs in the current directory.
	/// </summary>
	public static int Main()
	{
		Host.PrefsFile = "player.prefs";
		LayOutStart();
		Application.LoadLevel("InitScene");
		for (int frame = 0; frame < 1000 && (Application.loadedLevelName == "InitScene" || Application.loadedLevelName == "Loading"); frame++)
		{
			Host.Step(0.02f);
		}
		Host.Run(2f);
		Debug.Log("Scene: " + Application.loadedLevelName);
		return Host.Exceptions.Count == 0 ? 0 : 1;
	}
}
