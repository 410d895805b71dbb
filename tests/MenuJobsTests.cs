// Tests of the menus' jobs as a player meets them: the title screen, the options, the popups, the scene
// flow buttons, the pause menu, the opening and ending, the profile reset and the in-game HUD bits.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Layout;

/// <summary>
/// All helpers share the static Host, Manager and PlayerPrefs, so each test opens with Begin,
/// directly or through StartOnTitle, before it lays anything out. The one test that changes
/// MunerisHost.Cargo resets it again at its end.
/// </summary>
public class MenuJobsTests
{
	// A popup prefab: the controller on a panel, with its screen plane and its button routers.
	private static T Popup<T>() where T : PopupController
	{
		// The panel sits at the root and takes the type's name, so a MessagePopup controller lives
		// on a GameObject named "MessagePopup". LayOutManager appends that same name to
		// POPUP_RESOURCE_PATH when it registers the prefab.
		T popup = Add<UIPanel>(null, typeof(T).Name).gameObject.AddComponent<T>();
		Set(popup, "screenPlane", Add<UISprite>(popup.gameObject, "ScreenPlane"));
		// The three routers all point back at this controller. The tests reach them by these child
		// names: OK, Cancel and Close.
		Add<PopupConfirm>(popup.gameObject, "OK").popController = popup;
		Add<PopupCancel>(popup.gameObject, "Cancel").popController = popup;
		Add<PopupClose>(popup.gameObject, "Close").popController = popup;
		return popup;
	}

	// A fresh engine, game server and Muneris service, laying out from here.
	private static void Begin()
	{
		Layout.Start();
		MunerisHost.Reset();
		// The layout opened here is closed by Host.EndLayout in LayOutManager, or directly by a
		// test. Nothing may be laid out before Begin.
		Host.BeginLayout();
	}

	// The Manager prefab's instance, with the popup root under it holding these popup prefabs, so the popups
	// serve every scene.
	private static void LayOutManager(params PopupController[] popups)
	{
		// Each popup is registered under the resource path plus its GameObject name, which is the
		// path the PopupManager is given to load it from.
		foreach (PopupController popup in popups)
			Host.RegisterPrefab(PopupManager.POPUP_RESOURCE_PATH + popup.name, popup.gameObject);
		GameObject manager = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Core/Manager"));
		manager.name = "Manager";
		// The popup root is a child of the Manager instance, and its preload list holds the very
		// prefabs registered above.
		Add<PopupRoot>(manager, PopupManager.POPUP_ROOT_NAME).preloadPopupList = popups;
		// The layout is ended before the profiles are restored, because the restore goes through
		// Manager.UserProfileManager on the Manager just built.
		Host.EndLayout();
		// As on a first start.
		foreach (string hero in new string[] { "Hero1", "Hero2", "Hero3" })
			Manager.UserProfileManager.RestoreDefaultProfile(hero);
	}

	// The message popup prefab, with its message label and its cancel and close buttons.
	private static MessagePopup MessageBox()
	{
		MessagePopup message = Popup<MessagePopup>();
		Set(message, "message", Add<UILabel>(message.gameObject, "Message"));
		// Cancel and Close already exist from Popup<T>. Each gets a Sprite child and a
		// UIImageButton, stored under the lower-cased name plus "Button", e.g. "Cancel" becomes
		// "cancelButton".
		foreach (string name in new string[] { "Cancel", "Close" })
		{
			GameObject button = message.transform.Find(name).gameObject;
			Add<UISprite>(button, "Sprite");
			Set(message, name.ToLower() + "Button", button.AddComponent<UIImageButton>());
		}
		Set(message, "cancelButtonLabel", Add<UILabel>(message.gameObject, "CancelLabel"));
		return message;
	}

	// The options popup prefab: the auto-login switch, the two volume sliders, the version and language labels.
	private static OptionPopup OptionBox()
	{
		OptionPopup option = Popup<OptionPopup>();
		GameObject go = option.gameObject;
		Set(option, "tutorialButton", Add<UIEnhancedImageButton>(go, "Tutorial"));
		Set(option, "tutorialManager", Resources.Load("Prefabs/TutorialManager"));
		// The AutoLogin object carries both the event dispatcher and the image button kept as
		// autoLoginThumb, so a tap on "AutoLogin" toggles the setting.
		Set(option, "autoLoginThumb", Add<UIButtonEventDispatcher>(go, "AutoLogin").gameObject.AddComponent<UIImageButton>());
		foreach (string name in new string[] { "sfx", "bgm" })
		{
			// For "sfx" the slider is stored as sfxSlider and reports to OnSFXChange on the popup;
			// for "bgm" it becomes bgmSlider and reports to OnBGMChange. Its Thumb child is what a
			// test taps to let the slider go.
			UISlider slider = Add<UISlider>(go, name);
			slider.thumb = Add<UISprite>(slider.gameObject, "Thumb").transform;
			slider.eventReceiver = go;
			slider.functionName = name == "sfx" ? "OnSFXChange" : "OnBGMChange";
			Set(option, name + "Slider", slider);
		}
		Set(option, "versionLabel", Add<UILabel>(go, "Version"));
		Set(option, "languageBtnLabel", Add<UILabel>(go, "Language"));
		return option;
	}

	private static PopupController Shown(PopupType type)
	{
		return Manager.PopupManager.GetPopupByType(type);
	}

	private static string Text(PopupType type, string label)
	{
		// Transform.Find looks only at the popup's own children by name, so the label must be a
		// direct child such as "Version" or "Message".
		return Shown(type).transform.Find(label).GetComponent<UILabel>().text;
	}

	private static string Text(string label)
	{
		// GameObject.Find searches the whole scene, so the label's name must be unique there.
		return GameObject.Find(label).GetComponent<UILabel>().text;
	}

	private static SoundControl Sounds()
	{
		// Two common effect clips and a music clip give the SoundControl something to play at
		// start.
		SoundControl sounds = Add<SoundControl>(null, "SoundControl");
		Set(sounds, "CommonSFXList", new AudioClip[] { new AudioClip(), new AudioClip() });
		sounds.BgmSound = new AudioClip();
		return sounds;
	}

	private static List<string> Scenes(float seconds)
	{
		List<string> scenes = new List<string> { Application.loadedLevelName };
		// The clock advances in 0.02 s steps, so 3 seconds is about 150 steps. A name is added
		// only when the level changes, so MainMenu, Loading, UserProfile gives three entries
		// however long each scene lasts.
		for (float t = 0; t < seconds; t += 0.02f)
		{
			Host.Step(0.02f);
			if (scenes[scenes.Count - 1] != Application.loadedLevelName)
				scenes.Add(Application.loadedLevelName);
		}
		return scenes;
	}

	// ---------------------------------------------------------------- title screen

	private static TitleEventListener title;

	// The MainMenu scene: the title's listener with its seven buttons, their labels and the logo sprites.
	private static void LayOutTitle()
	{
		title = Add<TitleEventListener>(null, "Title");
		Set(title, "soundControl", Sounds());
		// Each button gets a disabled TweenPosition. The intro test checks that AnimationEnd has
		// enabled startBt's tween.
		foreach (string name in new string[] { "startBt", "optionBt", "moregameBt", "likeBt", "supportBt", "privacyBt", "advBt" })
		{
			GameObject button = Add<UIButtonEventDispatcher>(title.gameObject, name).gameObject;
			button.AddComponent<TweenPosition>().enabled = false;
			Set(title, name, button);
		}
		foreach (string name in new string[] { "startBtLabel", "optionBtLabel", "moregameBtLabel" })
			Set(title, name, Add<UILabel>(title.gameObject, name));
		// The logo is a tk2dSprite, so the options test can compare its sprite id with the English
		// logo's after the language changes.
		Set(title, "titleSprite", Add<tk2dSprite>(title.gameObject, "Logo"));
		Set(title, "subTitleSprite", Add<tk2dSprite>(title.gameObject, "SubTitle"));
	}

	private static void StartOnTitle()
	{
		Begin();
		LayOutManager(MessageBox(), OptionBox());
		// LayOutTitle runs as the MainMenu scene loads, so the title field is set by the time Run
		// returns.
		Host.RegisterScene("MainMenu", LayOutTitle);
		Application.LoadLevel("MainMenu");
		Host.Run(1f);
	}

	[Fact]
	public void TheTitlesIntroBringsInTheButtonsAndTheMusicAndStartGoesOnceThroughLoadingToTheProfile()
	{
		StartOnTitle();
		// The intro clip lasts 1 s, so after the Run(1f) below its audio object is gone.
		Set(title, "introSFX", new AudioClip { name = "Intro", length = 1f });
		title.SendMessage("PlaySFX");
		// A single step is enough to start the clip playing.
		Host.Step(0.02f);
		Assert.True(GameObject.Find("Audio: Intro").GetComponent<AudioSource>().isPlaying);
		Host.Run(1f);
		Assert.Null(GameObject.Find("Audio: Intro"));
		title.SendMessage("AnimationEnd");
		Assert.True(GameObject.Find("startBt").GetComponent<TweenPosition>().enabled);
		AudioSource music = GameObject.Find("Background Music").GetComponent<AudioSource>();
		// The music loops at 0.25, the first-start volume that the options test also reads.
		Assert.Equal(new object[] { true, true, 0.25f }, new object[] { music.isPlaying, music.loop, music.volume });

		Tap("startBt");
		// The second tap must not start another change; if it did, Loading and UserProfile would
		// appear twice in the list.
		Tap("startBt");
		Assert.Equal(new string[] { "MainMenu", "Loading", "UserProfile" }, Scenes(3f));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheOptionsChosenOnTheTitleAreAppliedAndSavedOnClose()
	{
		StartOnTitle();
		Tap("optionBt");
		Host.Run(1f);
		PopupController option = Shown(PopupType.Option);
		Assert.Equal(Manager.Version, Text(PopupType.Option, "Version"));
		// A first start's volumes: full sound effects, a quarter of the music.
		UISlider effects = option.transform.Find("sfx").GetComponent<UISlider>();
		UISlider music = option.transform.Find("bgm").GetComponent<UISlider>();
		Assert.Equal(new float[] { 1f, 0.25f }, new float[] { effects.sliderValue, music.sliderValue });

		// Half the sound effects, a tenth of the music (heard once the thumb is let go), auto login off and
		// the next language after Korean: English.
		effects.sliderValue = 0.5f;
		music.sliderValue = 0.1f;
		// Tapping the thumb lets the slider go, and only then is the 0.1 volume applied to the
		// music.
		Tap(music.thumb);
		Assert.Equal(0.1f, GameObject.Find("Background Music").GetComponent<AudioSource>().volume);
		// Auto login starts on, so this tap turns it off, as the later assertion shows.
		Tap(option.transform.Find("AutoLogin"));
		option.SendMessage("LangRightPressed");
		Assert.Equal("English", Text(PopupType.Option, "Language"));

		// Closing applies and saves everything at once: both volumes go to PlayerPrefs, and the
		// auto login and language go to the profile.
		Tap(option.transform.Find("Close"));
		Host.Run(1f);
		UserProfileManager profiles = Manager.UserProfileManager;
		Assert.Equal(0, Manager.PopupManager.NumOfPopupOnTop());
		Assert.Equal(new float[] { 0.5f, 0.1f }, new float[] { PlayerPrefs.GetFloat(UserProfileManager.KEY_SFX_VOLUME), PlayerPrefs.GetFloat(UserProfileManager.KEY_BGM_VOLUME) });
		Assert.False(profiles.PVPAutoLogin);
		Assert.Equal(GameLanguage.English, profiles.CurrentLanguage);
		Assert.Equal("English", Localization.instance.currentLanguage);
		tk2dSprite logo = GameObject.Find("Logo").GetComponent<tk2dSprite>();
		Assert.Equal(logo.GetSpriteIdByName("logo_DNF_EN"), logo.spriteId);

		// Past the tutorial, its replay leaves the options for the battle with no popup showing there.
		Manager.UserProfileManager.isPassedTutorial = true;
		Tap("optionBt");
		Host.Run(1f);
		Shown(PopupType.Option).SendMessage("TutorialPressed");
		// With the tutorial passed, TutorialPressed goes through Loading into CoreGame and leaves
		// no popup on top.
		Assert.Equal(new string[] { "MainMenu", "Loading", "CoreGame" }, Scenes(3f));
		Assert.Equal(0, Manager.PopupManager.NumOfPopupOnTop());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AMandatoryUpdateCannotBeDismissedAndItsOKOpensTheStoreAndRewardsOnce()
	{
		StartOnTitle();
		// The coin total is read before the update offer, so the reward can be measured against
		// it.
		int coins = Manager.UserProfileManager.GetSelectedProfile().Coins;
		// A forced update to 1.1 with a message and a 100-coin reward.
		MunerisHost.Cargo = "{\"forceUpdate\": {\"version\": \"1.1\", \"value\": true, \"msg\": \"Update!\", \"reward\": {\"coin\": 100}}}";
		Host.Run(0.5f);
		// Escape must neither dismiss the update prompt nor replace it; its message is still
		// showing afterwards.
		Host.PressKey(KeyCode.Escape);
		Host.Run(0.5f);
		Assert.Equal("Update!", Text(PopupType.Massage, "Message"));

		// The coin total stays at coins + 100 after every OK, so the reward is granted only once,
		// and the prompt comes back each time with one popup on top.
		for (int i = 0; i < 3; i++)
		{
			// The third prompt is for an update without a reward: it grants nothing.
			if (i == 2)
				MunerisHost.Cargo = "{\"forceUpdate\": {\"version\": \"1.2\", \"value\": true, \"msg\": \"Update!\"}}";
			Tap(Shown(PopupType.Massage).transform.Find("OK"));
			Host.Run(0.5f);
			Assert.Equal(coins + 100, Manager.UserProfileManager.GetSelectedProfile().Coins);
			Assert.Equal(1, Manager.PopupManager.NumOfPopupOnTop());
		}
		// Each OK opens the store page, so the third tap's page is the third opened URL.
		Assert.Equal("http://market.olleh.com/appDetail?ptype=C&pid=OLLEH_APP_ID", Host.OpenedUrls[2]);
		// Reset so the forced update does not carry over into the next test.
		MunerisHost.Reset();
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void EscapeOnTheTitleAsksToQuitCancelKeepsPlayingAndOKQuits()
	{
		StartOnTitle();
		// With no popup showing, Escape opens the quit question.
		Host.PressKey(KeyCode.Escape);
		Host.Run(1f);
		Assert.Equal(Localization.instance.Get("txt_QuitMessage"), Text(PopupType.Massage, "Message"));

		// Cancel closes it; asked again, OK quits.
		Tap(Shown(PopupType.Massage).transform.Find("Cancel"));
		Host.Run(1f);
		Assert.Equal(0, Manager.PopupManager.NumOfPopupOnTop());
		Assert.False(Host.HasQuit);
		Host.PressKey(KeyCode.Escape);
		Host.Run(1f);
		// OK quits at once: no Run comes between the tap and the HasQuit check.
		Tap(Shown(PopupType.Massage).transform.Find("OK"));
		Assert.True(Host.HasQuit);
		Assert.Empty(Host.Exceptions);
	}

	// ---------------------------------------------------------------- scene flow

	// After Begin: the Manager with these popups, in the given scene once its fade-out has ended, that hero
	// chosen.
	private static void StartIn(Scene scene, string hero, params PopupController[] popups)
	{
		LayOutManager(popups);
		// The hero is chosen after LayOutManager has ended the layout, and before the scene loads,
		// so the scene sees that hero.
		Manager.UserProfileManager.SetSelectedHero(hero);
		Manager.SceneManager.LoadScene(scene);
		Host.Run(1.5f);
	}

	[Fact]
	public void ContinueLeadsFromTheProfileThroughTheOpeningOrTheMenusToTheBattle()
	{
		Begin();
		StartIn(Scene.UserProfile, "Hero1");
		List<string> reached = new List<string>();
		for (int i = 0; i < 5; i++)
		{
			// Starting from UserProfile, the five Continues reach OP_slayer, then, once the
			// opening is marked watched and the profile reloaded, MapSelection, UpgradeMenu,
			// SelectMenu and CoreGame.
			Manager.SceneManager.OnClickContinue();
			Host.Run(3f);
			reached.Add(Application.loadedLevelName);
			if (i == 0)
			{
				// Once the opening was watched, the profile leads to the map.
				Manager.UserProfileManager.isWatchedOpening = true;
				Manager.SceneManager.LoadScene(Scene.UserProfile);
				Host.Run(1.5f);
			}
		}
		Assert.Equal(new string[] { "OP_slayer", "MapSelection", "UpgradeMenu", "SelectMenu", "CoreGame" }, reached);
		Assert.Equal(GamePlayMode.PVE, Manager.UserProfileManager.GetSelectedProfile().GameMode);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void EscapeInTheOpeningsSkipWindowLeadsAPlayerPastTheTutorialToTheProfile()
	{
		Begin();
		// The opening scene gets only a SoundControl; the opening object itself is added after the
		// scene has loaded.
		Host.RegisterScene("OP_slayer", delegate { Sounds(); });
		StartIn(Scene.OP_Slayer, "Hero1");
		// The opening, once its scene's sounds have started.
		Host.BeginLayout();
		// The Animation is added first so the OpeningEventListener on the same object has one to
		// work with.
		Add<Animation>(null, "Opening").gameObject.AddComponent<OpeningEventListener>().tutorialManager = new GameObject("TutorialManager");
		Host.EndLayout();
		// With the tutorial passed, the skip goes to UserProfile instead of the tutorial.
		Manager.UserProfileManager.isPassedTutorial = true;
		// Escape skips only once EnableSkip has opened the skip window.
		GameObject.Find("Opening").SendMessage("EnableSkip");
		Host.PressKey(KeyCode.Escape);
		Assert.Equal(new string[] { "OP_slayer", "Loading", "UserProfile" }, Scenes(3f));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheEndingThanksTheChosenHeroAndItsContinueButtonGoesToTheMap()
	{
		Begin();
		string[] heroes = { "Slayer", "Gunner", "Mage" };
		Host.RegisterScene("Ending", delegate
		{
			EndingPanel panel = Add<EndingPanel>(null, "EndingPanel");
			Set(panel, "endingMessage", Add<UILabel>(panel.gameObject, "Message"));
			// heroSprite keeps the order of heroes, so Hero2 maps to index 1, Gunner, the only
			// renderer left enabled.
			Set(panel, "heroSprite", System.Array.ConvertAll(heroes, delegate (string hero) { return Add<MeshRenderer>(null, hero).gameObject; }));
			Add<ContinueButton>(null, "Continue");
		});
		StartIn(Scene.Ending, "Hero2");

		Localization text = Localization.instance;
		// The end message is filled in with the chosen hero's name, here Hero02's.
		Assert.Equal(string.Format(text.Get("txt_EndMessage"), text.Get("txt_Hero02Name")), Text("Message"));
		Assert.Equal(new bool[] { false, true, false }, System.Array.ConvertAll(heroes, delegate (string hero) { return GameObject.Find(hero).renderer.enabled; }));
		Tap("Continue");
		Host.Run(3f);
		Assert.Equal("MapSelection", Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheBackButtonStepsBackAndLeavesTheUpgradeMenuByTheGameMode()
	{
		Begin();
		// Both scenes get a Back button, so each tap in the loop below finds one.
		foreach (string level in new string[] { "UpgradeMenu", "MapSelection" })
			Host.RegisterScene(level, delegate { Add<BackButton>(null, "Back"); });
		StartIn(Scene.UpgradeMenu, "Hero1");
		List<string> reached = new List<string>();
		for (int i = 0; i < 3; i++)
		{
			// The first two taps go from UpgradeMenu to MapSelection and then to UserProfile.
			// After switching to PVP and reloading UpgradeMenu, Back leads to Lobby instead.
			if (i == 2)
			{
				Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVP;
				Manager.SceneManager.LoadScene(Scene.UpgradeMenu);
				Host.Run(1.5f);
			}
			Tap("Back");
			Host.Run(3f);
			reached.Add(Application.loadedLevelName);
		}
		Assert.Equal(new string[] { "MapSelection", "UserProfile", "Lobby" }, reached);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheProfileResetAsksAndThenRestoresTheHerosDefaultProfile()
	{
		Begin();
		Host.RegisterScene("UserProfile", delegate { Add<ResetButton>(null, "Reset"); });
		StartIn(Scene.UserProfile, "Hero2", MessageBox());
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		// Saving 500 coins first gives the reset something to clear.
		profile.Coins = 500;
		profile.SaveUserProfile();

		// The question appears at once, with no Run needed before its text is read.
		Tap("Reset");
		Assert.Equal(Localization.instance.Get("txt_RestoreProfileMsg"), Text(PopupType.Massage, "Message"));
		Tap(Shown(PopupType.Massage).transform.Find("OK"));
		Assert.Equal(0, Manager.UserProfileManager.GetSelectedProfile().Coins);
		// Profiles are saved per hero under the hero name plus "_" plus the key, here as the
		// string "0".
		Assert.Equal("0", PlayerPrefs.GetString("Hero2_" + UserProfileManager.KEY_COIN_TOTAL));
		Assert.Empty(Host.Exceptions);
	}

	// ---------------------------------------------------------------- battle HUD

	// The battle scene's pause button, stage info and wave bar 400 wide, the clock and the GameCore's level
	// manager (its own Start and Update, the battle's, kept off), with the scene's music playing.
	private static void LayOutBattle()
	{
		Add<GameTimer>(null, "Timer");
		// The LevelManager stays disabled so the battle logic does not run, while the HUD can
		// still use it.
		Add<LevelManager>(null, "GameCore").enabled = false;
		Set(Add<PauseButton>(null, "Pause"), "pauseImage", Add<UISprite>(null, "PauseImage"));
		// With automaticalPlayBGM on, the music starts with the scene.
		Set(Sounds(), "automaticalPlayBGM", true);
		InfoPanel info = Add<InfoPanel>(null, "Info");
		foreach (string label in new string[] { "stageLabel", "stageNum" })
			Set(info, label, Add<UILabel>(info.gameObject, label));
		// An empty array means the info panel has no enemy labels to fill.
		Set(info, "enemyLabels", new GameObject[0]);
		Set(info, "objectInfo", new GameObject("ObjectInfo"));
		ProgressBar bar = Add<ProgressBar>(null, "ProgressBar");
		Set(bar, "waveBar", Add<UIFilledSprite>(bar.gameObject, "Bar"));
		// The bar is 400 wide, which scales the wave point: a quarter filled puts it at 400 × 0.25
		// = 100.
		bar.transform.Find("Bar").localScale = new Vector3(400, 1, 1);
		Set(bar, "wavePoint", Add<UISprite>(bar.gameObject, "Point"));
	}

	private static PausePopup PauseBox()
	{
		PausePopup pause = Popup<PausePopup>();
		foreach (string label in new string[] { "title", "continueButtonLabel", "restartButtonLabel", "exitButtonLabel" })
			Set(pause, label, Add<UILabel>(pause.gameObject, label));
		return pause;
	}

	[Fact]
	public void PauseStopsTheBattleAndItsMusicResumeGoesOnAndTheFirstExitLeavesForTheMap()
	{
		Begin();
		Host.RegisterScene("CoreGame", LayOutBattle);
		// The battle is reached from SelectionMenu through Continue, as a player would.
		StartIn(Scene.SelectionMenu, "Hero1", MessageBox(), PauseBox());
		Manager.SceneManager.OnClickContinue();
		Host.Run(3f);
		AudioSource music = GameObject.Find("Background Music").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);

		Tap("Pause");
		Host.Run(0.5f);
		Assert.Equal(Localization.instance.Get("txt_CPause"), Text(PopupType.Pause, "title"));
		// Pausing sets the time scale to 0 and stops the music; ResumeGame restores both.
		Assert.Equal(0f, Time.timeScale);
		Assert.False(music.isPlaying);
		Shown(PopupType.Pause).SendMessage("ResumeGame");
		Host.Run(0.5f);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(music.isPlaying);

		// Sent to the background, the game pauses the same way.
		Host.Pause(true);
		Host.Run(0.5f);
		Assert.Equal(0f, Time.timeScale);
		Shown(PopupType.Pause).SendMessage("ResumeGame");
		Host.Run(0.5f);

		// Escape pauses too; the first exit asks nothing and marks the tutorial passed.
		Host.PressKey(KeyCode.Escape);
		Host.Run(0.5f);
		// The first exit goes straight through Loading to MapSelection with no question, marks the
		// tutorial passed and sets the time scale back to 1.
		Shown(PopupType.Pause).SendMessage("ExitPressed");
		Assert.Equal(new string[] { "CoreGame", "Loading", "MapSelection" }, Scenes(3f));
		Assert.True(Manager.UserProfileManager.isPassedTutorial);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheBattleShowsItsStageAndTheWaveBarFillsAsEnemiesFall()
	{
		Begin();
		Host.RegisterScene("CoreGame", LayOutBattle);
		// Scene.PlayGame loads the CoreGame level registered above.
		StartIn(Scene.PlayGame, "Hero1");
		Assert.Equal(Localization.instance.Get("txt_Stage") + " 1", Text("stageLabel") + " " + Text("stageNum"));

		// The first stage sends two waves of two goblins.
		GameObject goblin = new GameObject("Goblin");
		goblin.SetActive(false);
		// Only an enemy unit's death counts toward the wave bar.
		goblin.AddComponent<Character>().UnitType = UnitType.EnemyUnit;
		// One death out of the stage's four enemies (two waves of two) gives a fill of 1/4 = 0.25
		// and moves the point to 0.25 × 400 = 100.
		GameObject.Find("ProgressBar").GetComponent<ProgressBar>().UnitDead(goblin.GetComponent<Character>());
		Assert.Equal(0.25f, GameObject.Find("Bar").GetComponent<UIFilledSprite>().fillAmount);
		Assert.Equal(100f, GameObject.Find("Point").transform.localPosition.x);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ACoolDownButtonAndItsGroupRefillOverTheDurationAndIgnorePressesMeanwhile()
	{
		Begin();
		List<UIFilledButton> group = new List<UIFilledButton>();
		for (int i = 0; i < 2; i++)
		{
			group.Add(Add<UIFilledButton>(null, "Slot" + i));
			Add<UISprite>(group[i].gameObject, "Icon");
			Add<UIFilledSprite>(group[i].gameObject, "Fill");
			group[i].normalSprite = "slot";
			group[i].disabledSprite = "slot_off";
			// Each slot takes 2 s to refill, shown by the Fill sprite, and uses slot_off as its
			// sprite while disabled.
			group[i].FillDuration = 2f;
		}
		// No Manager is laid out, since these buttons need no popups.
		Host.EndLayout();
		// The group is set after the layout, and it includes the tapped slot itself.
		group[0].CoolDownGroup = group;

		// The tap starts the cooldown on both slots. After 1 s of the 2 s both are half filled,
		// and the tap on slot 1 meanwhile is ignored; if it were not, slot 1 would restart from
		// empty.
		Tap(group[0]);
		Host.Run(1f);
		Tap(group[1]);
		foreach (UIFilledButton button in group)
			Assert.Equal(new object[] { true, "slot_off", 0.5 }, new object[] { button.filling, button.target.spriteName, System.Math.Round(button.fillTarget.fillAmount, 2) });
		// By 2.1 s in total the cooldown is over: the fill is back to 0 and the normal sprite
		// returns.
		Host.Run(1.1f);
		foreach (UIFilledButton button in group)
			Assert.Equal(new object[] { false, "slot", 0f }, new object[] { button.filling, button.target.spriteName, button.fillTarget.fillAmount });
	}
}
