// Tests of the jobs of the profile, upgrade, shop and social screens, each through the game's own code on
// the scene objects a scene or prefab would hold.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon.LoadBalancing;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

public class ProfileJobsTests
{
	// Sets a serialized field, public or private, as the engine's inspector does.
	private static void Set(object target, string field, object value)
	{
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
		}
		throw new System.MissingFieldException(field);
	}

	private static T Add<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	// A tap, as NGUI sends it to the touched object.
	private static void Tap(Component button)
	{
		button.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		button.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		button.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}

	private static string Text(string key)
	{
		return Localization.instance.Get(key);
	}

	/// <summary>
	/// A first start's saved data (the heroes' default profiles) and what play saves after it, then a scene: its objects
	/// and prefabs, with the Manager prefab that scenes hold, woken together.
	/// </summary>
	private static void Open(string scene, System.Action layout, System.Action play = null)
	{
		Layout.Start();
		Application.LoadLevel("InitScene");
		if (play != null)
			play();
		// That Manager goes before it starts anything, so the scene's own Manager starts the services.
		GameObject first = GameObject.Find("Manager");
		first.SetActiveRecursively(false);
		Object.Destroy(first);
		Host.Step(0.02f);
		Host.RegisterScene(scene, delegate
		{
			Object.Instantiate(Resources.Load("Prefabs/Core/Manager")).name = "Manager";
			SoundControl sound = Add<SoundControl>(null, "SoundControl");
			Set(sound, "CommonSFXList", new AudioClip[0]);
			Set(sound, "SFXList", new AudioClip[0]);
			layout();
		});
		Application.LoadLevel(scene);
	}

	// A popup prefab: its panel, screen plane and bouncing body with an OK button.
	private static T Popup<T>() where T : PopupController
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.AddComponent<UIPanel>();
		T popup = go.AddComponent<T>();
		Set(popup, "screenPlane", Add<UISprite>(go, "ScreenPlane"));
		TweenScaleWithBounce body = Add<TweenScaleWithBounce>(go, "Body");
		body.enabled = false;
		Set(popup, "animationObject", body);
		Add<PopupConfirm>(body.gameObject, "OK").popController = popup;
		return popup;
	}

	// The scene's PopupRoot preloading the popup prefabs.
	private static void Popups(params PopupController[] popups)
	{
		foreach (PopupController popup in popups)
		{
			Host.RegisterPrefab(PopupManager.POPUP_RESOURCE_PATH + popup.name, popup.gameObject);
		}
		Add<PopupRoot>(null, PopupManager.POPUP_ROOT_NAME).preloadPopupList = popups;
	}

	private static T Shown<T>() where T : PopupController
	{
		return GameObject.Find(PopupManager.POPUP_ROOT_NAME).GetComponentInChildren<T>();
	}

	// An upgrade row prefab.
	private static T Row<T>(string path) where T : UpgradeButton
	{
		GameObject go = new GameObject(typeof(T).Name);
		T row = go.AddComponent<T>();
		row.buyUnitSprite = Add<UISprite>(go, "Unit");
		row.buyAmountLabel = Add<UILabel>(go, "Price");
		row.lockIcon = Add<UISprite>(go, "Lock");
		row.upgradeIcon = Add<UISprite>(go, "Icon");
		row.upgradeTitle = Add<UILabel>(go, "Title");
		row.upgradeButton = Add<UIImageButton>(go, "Button");
		row.upgradeButton.target = Add<UISprite>(row.upgradeButton.gameObject, "Frame");
		Add<UILabel>(row.upgradeButton.gameObject, "Label");
		Set(row, "atkText", Add<UILabel>(go, "Attack"));
		if (row is UpgradeHeroButton)
			Set(row, "healthText", Add<UILabel>(go, "Health"));
		Host.RegisterPrefab(path, go);
		return row;
	}

	private static UpgradePopup UpgradePopup()
	{
		UpgradePopup popup = Popup<UpgradePopup>();
		foreach (string panel in new string[] { "levelPanel", "attackPanel", "healthPanel" })
			Set(popup, panel, Add<UIPanel>(popup.gameObject, panel));
		foreach (string icon in new string[] { "upgradeIcon", "unitIcon", "atkIcon", "warningIcon" })
			Set(popup, icon, Add<UISprite>(popup.gameObject, icon));
		UILabel[] labels = new UILabel[10];
		for (int i = 0; i < labels.Length; i++)
			labels[i] = Add<UILabel>(popup.gameObject, "Info" + i);
		Set(popup, "infoLabels", labels);
		return popup;
	}

	private static TransferPopup TransferPopup()
	{
		TransferPopup popup = Popup<TransferPopup>();
		Set(popup, "title", Add<UILabel>(popup.gameObject, "Title"));
		Set(popup, "closeButton", Add<UIImageButton>(popup.gameObject, "Close"));
		foreach (string effect in new string[] { "transferCoinEffect", "transferGemEffect" })
		{
			UILabel label = Add<UILabel>(popup.gameObject, effect);
			label.gameObject.AddComponent<TweenPosition>().enabled = false;
			label.gameObject.AddComponent<TweenColor>().enabled = false;
			Set(popup, effect, label);
		}
		Set(popup, "packageTable", Add<UITable>(popup.gameObject, "Table"));
		TransferPackage package = Add<TransferPackage>(null, "TransferPackage");
		Set(package, "gemsLabel", Add<UILabel>(package.gameObject, "Gems"));
		Set(package, "coinsLabel", Add<UILabel>(package.gameObject, "Coins"));
		Host.RegisterPrefab("TransferPackage", package.gameObject);
		Set(popup, "transferPackage", package);
		return popup;
	}

	// The upgrade screen's buy button with the shop popup and its package prefab, and the loading popup.
	private static void LayOutShop()
	{
		BuyButton buy = Add<BuyButton>(null, "BuyButton");
		Set(buy, "popup", PopupType.Shop);
		ShopPopup shop = Popup<ShopPopup>();
		Set(shop, "packageTable", Add<UITable>(shop.gameObject, "Table"));
		Set(shop, "freeGemsPanel", Add<UIPanel>(shop.gameObject, "FreeGems"));
		Set(shop, "freeGemsCollider", shop.transform.Find("FreeGems").gameObject.AddComponent<BoxCollider>());
		ShopPackage package = Add<ShopPackage>(null, "ShopPackage");
		Set(package, "icon", Add<UISprite>(package.gameObject, "Icon"));
		Set(package, "qtyLabel", Add<UILabel>(package.gameObject, "Qty"));
		Set(package, "priceLabel", Add<UILabel>(package.gameObject, "Price"));
		Set(package, "purchaseBtn", Add<ButtonTransponder>(package.gameObject, "Buy"));
		Host.RegisterPrefab("ShopPackage", package.gameObject);
		Set(shop, "shopPackage", package);
		MessagePopup loading = Popup<MessagePopup>();
		loading.name = "LoadingPopup";
		Set(loading, "popupType", PopupType.Loading);
		Set(loading, "animationObject", null);
		MessagePopup message = Popup<MessagePopup>();
		Set(message, "message", Add<UILabel>(message.gameObject, "Message"));
		Popups(shop, loading, message);
	}

	// Opens the shop and taps its first gem package (10 gems); the store answers a second later.
	private static ShopPopup BuyTenGems()
	{
		Tap(GameObject.Find("BuyButton").transform);
		Host.Run(1.1f);
		ShopPopup shop = Shown<ShopPopup>();
		Tap(shop.GetComponentInChildren<ButtonTransponder>());
		Assert.NotNull(Shown<MessagePopup>());
		Host.Run(1.5f);
		return shop;
	}

	[Fact]
	public void WinsAdvanceTheSavedProgressIntoTheNextDungeon()
	{
		Open("CoreGame", delegate { });
		UserProfileManager profiles = Manager.UserProfileManager;
		UserProfile profile = profiles.GetSelectedProfile();

		// Twenty wins, each saved as the end of a game saves it; then a unit raised and chosen for battle.
		for (int i = 0; i < 20; i++)
		{
			profile.Advance();
			profile.Coins += 10;
			profile.SaveUserProfile();
		}
		profile.AllArmyLevel["Trump"] = Manager.ArmyUnitConfig.GetSpecificLevel("Trump", 2);
		profile.SelectedArmy.Add("Trump");
		profile.SaveUserProfile();

		// A later start reads it all back: the second dungeon reached, its first stage current.
		UserProfile loaded = new UserProfile(profiles, "Hero1");
		Assert.Equal(2, loaded.CurrentDungeon);
		Assert.Equal(1, loaded.CurrentStage);
		Assert.Equal(2, loaded.GetLastDungeon());
		Assert.Equal(2, loaded.NewDungeon);
		Assert.Equal(200, loaded.Coins);
		Assert.False(loaded.IsReplay());
		Assert.Equal("2", loaded.AllArmyLevel["Trump"].LevelNum);
		Assert.Equal(new List<string> { "Trump" }, loaded.SelectedArmy);
		Assert.Equal(new List<string> { "Lock", "Lock", "Trump", "Lock", "Lock", "Lock" }, loaded.SelectedSummonArmy);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnUpdatesRewardReachesEveryHeroOnceAndStays()
	{
		Open("MainMenu", delegate { });
		UserProfileManager profiles = Manager.UserProfileManager;
		MunerisHost.Reset();
		MunerisHost.Cargo = "{\"forceUpdate\": {\"version\": \"v1.1.0 (O)\", \"value\": false, \"msg\": \"txt_Update\", "
			+ "\"reward\": {\"coin\": 100, \"gem\": 5, \"CI07_MPPotion\": 2}}}";
		Assert.Equal("v1.1.0 (O)", profiles.ForceUpdateData.Value.Version);
		Manager.UpgradeManager.Purchase(BuyUnit.Coins, -40);

		profiles.GetUpdateReward();
		profiles.GetUpdateReward();
		// A later credit keeps the reward: the selected hero's coins and the shared gems.
		Manager.UpgradeManager.Purchase(BuyUnit.Gems, -1);
		UserProfile hero1 = profiles.GetSelectedProfile();
		Assert.Equal(140, hero1.Coins);
		Assert.Equal(6, hero1.Gems);
		Assert.Equal(2, hero1.InGameItemQty["CI07_MPPotion"]);
		UserProfile hero3 = new UserProfile(profiles, "Hero3");
		Assert.Equal(100, hero3.Coins);
		Assert.Equal(2, hero3.InGameItemQty["CI07_MPPotion"]);
		Assert.Equal("140", profiles.GetKeyPairConfig("Hero1_CoinTotal"));
		Assert.Empty(Host.Exceptions);
	}

	private static MapPanel LayOutMap()
	{
		MapPanel map = Add<MapPanel>(null, "MapPanel");
		UIEnhancedImageButton point = Add<UIEnhancedImageButton>(null, "Point");
		point.target = Add<UISprite>(point.gameObject, "Sprite");
		point.lable = Add<UILabel>(point.gameObject, "Label");
		point.gameObject.AddComponent<BoxCollider>();
		Host.RegisterPrefab("Point", point.gameObject);
		map.pointPrefabs = point.gameObject;
		map.linePrefabs = Add<UISprite>(null, "Line").gameObject;
		Host.RegisterPrefab("Line", map.linePrefabs);
		map.pointGroup = new GameObject("Points");
		map.lineGroup = new GameObject("Lines");
		Set(map, "draggablePanel", Add<UIDraggablePanel>(null, "Draggable"));
		Set(map, "rewardButton", Add<UIButtonEventDispatcher>(null, "RewardButton"));
		PVPAlert alert = Add<PVPAlert>(null, "PVPAlert");
		Set(alert, "arrow", Add<UISprite>(alert.gameObject, "AlertArrow"));
		Set(map, "pvpAlert", alert);
		Set(map, "pvpArrow", Add<UISprite>(null, "Arrow"));
		MessagePopup message = Popup<MessagePopup>();
		Set(message, "message", Add<UILabel>(message.gameObject, "Message"));
		Popups(message);
		return map;
	}

	[Fact]
	public void TheMapDrawsTheReachedStagesAndTellsOfTheArenaOnce()
	{
		// Four wins: the fifth stage of the first dungeon is current.
		Open("MapSelection", delegate { LayOutMap(); }, delegate
		{
			UserProfile played = Manager.UserProfileManager.GetSelectedProfile();
			for (int i = 0; i < 4; i++)
				played.Advance();
			played.SaveUserProfile();
		});
		Host.Step(0.02f);

		List<string> points = new List<string>();
		foreach (UIEnhancedImageButton point in GameObject.Find("Points").GetComponentsInChildren<UIEnhancedImageButton>())
			if (point.lable.text != "")
				points.Add(point.lable.text + ":" + point.target.spriteName);
		Assert.Equal(new List<string> { "1:point_gray", "2:point_gray", "3:point_gray", "4:point_gray", "5:point_blue" }, points);
		Assert.Equal(4, GameObject.Find("Lines").GetComponentsInChildren<UISprite>().Length);
		Assert.True(GameObject.Find("RewardButton").active);

		// Once the new point has faded in, the arena is told of, once.
		Host.Run(2.5f);
		Assert.Equal(Text("txt_RemindPVP"), Shown<MessagePopup>().transform.Find("Message").GetComponent<UILabel>().text);
		Assert.True(GameObject.Find("Arrow").GetComponent<UISprite>().enabled);
		Assert.Equal("1", Manager.UserProfileManager.GetKeyPairConfig("Hero1_UnlockNotificationDungeon"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheFacebookButtonLogsInAndHidesOrStaysAfterAFailure()
	{
		LoginFacebookButton button = null;
		Open("Lobby", delegate
		{
			button = Add<LoginFacebookButton>(null, "LoginFacebookButton");
			Set(button, "facebookIcon", Add<UISprite>(button.gameObject, "Icon"));
			Set(button, "labelText", Add<UILabel>(button.gameObject, "Label"));
			Set(button, "fbMessageObject", new GameObject("FBMessage"));
		});
		FacebookHost.Reset();
		Host.Step(0.02f);
		Assert.Equal(Text("txt_LoginFacebook"), button.transform.Find("Label").GetComponent<UILabel>().text);

		// No one signed in on the device: the login fails and the button stays.
		Tap(button);
		Host.Step(0.02f);
		GameObject message = GameObject.Find("FBMessage");
		Assert.True(button.gameObject.active);
		Assert.True(message.active);
		Assert.False(Manager.FacebookWrapper.IsSessionValid());

		FacebookHost.SetUser("1001", "Kim", null);
		Tap(button);
		Host.Step(0.02f);
		Assert.True(Manager.FacebookWrapper.IsSessionValid());
		Assert.False(button.gameObject.active);
		Assert.False(message.active);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AFriendsOpenRoomIsListedWithItsJoinButton()
	{
		FriendList friends = null;
		Open("Lobby", delegate
		{
			friends = Add<FriendList>(null, "FriendList");
			Set(friends, "table", friends.gameObject.AddComponent<UITable>());
			FriendListItem item = Add<FriendListItem>(null, "FriendListItem");
			Set(item, "playerName", Add<UILabel>(item.gameObject, "Name"));
			Set(item, "profilePicture", Add<UITexture>(item.gameObject, "Picture"));
			JoinButton join = Add<JoinButton>(item.gameObject, "Join");
			Set(join, "backgoundImage", Add<UISprite>(join.gameObject, "Background"));
			Set(join, "labelText", Add<UILabel>(join.gameObject, "Label"));
			Set(item, "button", join);
			Host.RegisterPrefab("FriendListItem", item.gameObject);
			Set(friends, "friendListItemObject", item.gameObject);
		});
		FacebookHost.Reset();
		FacebookHost.SetUser("1001", "Kim", new Dictionary<string, string> { { "1002", "Lee" }, { "1003", "Park" } });
		Host.Step(0.02f);

		// The player's friends who use the game, as the lobby asks for them once logged in.
		Manager.FacebookWrapper.LoginWithRequestedPermissions(new string[] { "user_games_activity" });
		Host.Step(0.02f);
		FacebookManager.graphRequestCompletedEvent += friends.ParseFriendList;
		try
		{
			Manager.FacebookWrapper.GraphRequest("fql", "GET", new Dictionary<string, string>());
			Host.Step(0.02f);
		}
		finally
		{
			FacebookManager.graphRequestCompletedEvent -= friends.ParseFriendList;
		}

		// The lobby's room list: Lee waits in his open room, a stranger in another.
		Manager.PhotonNetworkManager.Rooms = new Dictionary<string, Room>
		{
			{ "room_001", new Room("room_001", new Hashtable { { "HostPlayer", "Lee" }, { "HostPlayerID", "1002" }, { "AllowJoins", true } }, true, true, 2, null) },
			{ "room_002", new Room("room_002", new Hashtable { { "HostPlayer", "Choi" }, { "HostPlayerID", "1009" }, { "AllowJoins", true } }, true, true, 2, null) },
		};
		friends.UpdateRoomList();
		FriendListItem[] items = friends.GetComponentsInChildren<FriendListItem>();
		Assert.Single(items);
		Assert.Equal("Lee", items[0].transform.Find("Name").GetComponent<UILabel>().text);
		Assert.Equal(Text("txt_Join"), items[0].transform.Find("Join/Label").GetComponent<UILabel>().text);
		Assert.True(items[0].transform.Find("Picture").GetComponent<UITexture>().enabled);
		Host.Step(0.02f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ASlotItemIsUsedOnTheHeroAndTheSlotsCoolDownTogether()
	{
		Open("CoreGame", delegate
		{
			// The battle's core with its item manager and an FSM state that sets the slots up and runs them.
			GameObject core = new GameObject("GameCore");
			core.AddComponent<UnitManager>().enabled = false;
			core.AddComponent<ItemManager>();
			ItemControl control = new ItemControl();
			control.itemMgrObject = new FsmOwnerDefault { GameObject = core };
			core.AddComponent<PlayMakerFSM>().Fsm.AddState("Play", new ItemSetup(), control);
			GameObject slots = new GameObject("ItemControl");
			for (int i = 0; i < 4; i++)
			{
				UIFilledButton filled = Add<UIFilledButton>(slots, "Slot" + i);
				filled.target = Add<UISprite>(filled.gameObject, "Icon");
				filled.fillTarget = Add<UIFilledSprite>(filled.gameObject, "Fill");
				Add<UILabel>(filled.gameObject, "Qty");
				filled.gameObject.AddComponent<SlotItemButton>().buttonIndex = i;
			}
			GameObject hero = new GameObject("Hero");
			hero.AddComponent<exSprite>();
			hero.AddComponent<BoxCollider>();
			hero.AddComponent<Hero>();
			exSpriteAnimation barrier = Add<exSpriteAnimation>(null, "Barrier");
			barrier.animations.Add(new exSpriteAnimClip("start", 5, 0.1f, WrapMode.Default));
			Host.RegisterPrefab("Effect/Item/Barrier/Barrier", barrier.gameObject);
		}, delegate
		{
			UserProfile played = Manager.UserProfileManager.GetSelectedProfile();
			played.InGameItemQty["CI06_SuperArmorPotion"] = 2;
			played.InGameItemQty["CI07_MPPotion"] = 1;
			played.SaveInGameQty();
		});
		GameObject.Find("GameCore").GetComponent<UnitManager>().SummonedHero = GameObject.Find("Hero").GetComponent<Hero>();
		Host.Step(0.02f);

		// PVE slots: shared then PVE items; the fourth slot has none and is locked.
		SlotItemButton[] buttons = GameObject.Find("ItemControl").GetComponentsInChildren<SlotItemButton>();
		Assert.Equal(3, buttons.Length);
		Assert.Equal("CI06_SuperArmorPotion", buttons[1].ItemKey);
		Assert.Equal("2", buttons[1].FilledButton.Label.text);
		Assert.Equal("0", buttons[2].FilledButton.Label.text);

		Tap(buttons[1]);
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		Assert.NotNull(GameObject.Find("Hero").GetComponent<InvincibleBuff>());
		Assert.Equal(1, profile.InGameItemQty["CI06_SuperArmorPotion"]);
		Assert.Equal("1", buttons[1].FilledButton.Label.text);
		Assert.True(buttons[0].FilledButton.filling);
		Assert.False(buttons[2].FilledButton.filling);

		// During the shared cooldown another use is refused; after it the last potion goes and the slot dims.
		Host.Run(1f);
		Tap(buttons[1]);
		Assert.Equal(1, profile.InGameItemQty["CI06_SuperArmorPotion"]);
		Host.Run(6f);
		Tap(buttons[1]);
		Assert.Equal(0, profile.InGameItemQty["CI06_SuperArmorPotion"]);
		Assert.Equal("0", buttons[1].FilledButton.Label.text);
		Assert.Equal(buttons[1].ButtonOffColor, buttons[1].FilledButton.target.color);
		Assert.Empty(Host.Exceptions);
	}

	private static UserProfilePanel LayOutHeroSelect()
	{
		UserProfilePanel panel = Add<UserProfilePanel>(null, "UserProfilePanel");
		panel.heroPanel = new UIPanel[3];
		panel.heroImages = new GameObject[3];
		panel.heroButton = new SelectHeroButton[3];
		panel.statusSpriteObject = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			panel.heroPanel[i] = Add<UIPanel>(panel.gameObject, "HeroPanel" + i);
			panel.heroImages[i] = new GameObject("HeroImage" + i);
			panel.heroButton[i] = Add<SelectHeroButton>(panel.gameObject, "HeroButton" + i);
			panel.heroButton[i].summonIndex = i;
			panel.heroButton[i].userProfilePanel = panel;
			panel.heroButton[i].GlowImage = Add<UISprite>(panel.heroButton[i].gameObject, "Glow");
			panel.statusSpriteObject[i] = new GameObject("Status" + i);
			for (int j = 0; j < 5; j++)
				Add<UISprite>(panel.statusSpriteObject[i], "Pip" + j);
		}
		panel.heroDesc = Add<UILabel>(panel.gameObject, "Description").gameObject;
		panel.heroInfo = Add<UILabel>(panel.gameObject, "Info");
		MessagePopup message = Popup<MessagePopup>();
		Set(message, "message", Add<UILabel>(message.gameObject, "Message"));
		Popups(message);
		return panel;
	}

	[Fact]
	public void TheHeroScreenGivesTheWelcomeGiftAndTheServicesGemsAndSwitchesHeroes()
	{
		UserProfilePanel panel = null;
		Open("UserProfile", delegate { panel = LayOutHeroSelect(); });
		MunerisHost.Reset();
		MunerisHost.AddMessage("gift", 20);
		// As the scene change to this screen does.
		Manager.M2Wrapper.LoadAdsWithScene(Scene.UserProfile);
		Host.Step(0.02f);

		Assert.Equal(Text("txt_Level") + "1 " + Text("txt_Hero01Name") + "\n" + Text("txt_Stage") + " 1 - 1", panel.heroInfo.text);
		Assert.True(panel.heroImages[0].active);
		Assert.False(panel.heroImages[1].active);
		Assert.Equal(Text("txt_StartGameGift"), Shown<MessagePopup>().transform.Find("Message").GetComponent<UILabel>().text);
		Host.Run(1.1f);
		Assert.Equal(50, Manager.UserProfileManager.GetSelectedProfile().Gems);
		Assert.True(Manager.UserProfileManager.ReceivedWelcomeGift);

		// Hero2: rangeStatus 4 lights four pips of the third row.
		Tap(panel.heroButton[1]);
		Assert.Equal("Hero2", Manager.UserProfileManager.GetSelectedHero());
		Assert.True(panel.heroImages[1].active);
		Assert.False(panel.heroImages[0].active);
		Assert.True(panel.heroButton[1].GlowImage.enabled);
		UISprite[] range = panel.statusSpriteObject[2].GetComponentsInChildren<UISprite>();
		Assert.Equal("hero_info_on", range[3].spriteName);
		Assert.Equal("hero_info_off", range[4].spriteName);
		Assert.Equal(Text("txt_Level") + "1 " + Text("txt_Hero02Name") + "\n" + Text("txt_Stage") + " 1 - 1", panel.heroInfo.text);
		Assert.Equal(50, Manager.UserProfileManager.GetSelectedProfile().Gems);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AGemPackageTheStoreLeavesUnpaidGivesNothingWhileAnOfferPaysGems()
	{
		Open("UpgradeMenu", LayOutShop);
		Olleh.packages.Clear();
		Olleh.packages["gem_pack_1"] = "DI0001";
		MunerisHost.Reset();
		Host.Step(0.02f);

		// The store answers unpaid: the loading popup goes and no gems come.
		ShopPopup shop = BuyTenGems();
		ShopPackage[] packages = shop.GetComponentsInChildren<ShopPackage>();
		Assert.Equal(new string[] { "10", "55", "120" }, System.Array.ConvertAll(packages, p => ((UILabel)typeof(ShopPackage).GetField("qtyLabel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p)).text));
		Assert.Null(Shown<MessagePopup>());
		Assert.Equal(0, Manager.UserProfileManager.GetSelectedProfile().Gems);
		Assert.False(((UIPanel)typeof(ShopPopup).GetField("freeGemsPanel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(shop)).enabled);

		// A completed offer: the shop shows the free gems, and the offer wall pays them out.
		MunerisHost.AddOffer("offer", 15);
		shop.ClosePressed();
		Host.Run(1.1f);
		Tap(GameObject.Find("BuyButton").transform);
		Host.Run(1.1f);
		shop = Shown<ShopPopup>();
		Assert.True(((UIPanel)typeof(ShopPopup).GetField("freeGemsPanel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(shop)).enabled);
		shop.SendMessage("FreeGemPressed");
		Assert.Equal(15, Manager.UserProfileManager.GetSelectedProfile().Gems);
		Assert.Equal("15", Manager.UserProfileManager.GetKeyPairConfig("GemTotal"));
		Assert.NotNull(Shown<MessagePopup>());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AGemPackagePaidInTheStoreCreditsItsGems()
	{
		Open("UpgradeMenu", LayOutShop);
		Olleh.packages.Clear();
		Olleh.packages["gem_pack_1"] = "DI0001";
		OllehHost.PurchasesSucceed = true;
		try
		{
			Host.Step(0.02f);
			BuyTenGems();
		}
		finally
		{
			OllehHost.PurchasesSucceed = false;
		}
		Assert.Equal(10, Manager.UserProfileManager.GetSelectedProfile().Gems);
		Assert.Equal("10", Manager.UserProfileManager.GetKeyPairConfig("GemTotal"));
		MessagePopup success = Shown<MessagePopup>();
		Assert.Equal(string.Format(Text("txt_IAPSuccessMsg"), 10), success.transform.Find("Message").GetComponent<UILabel>().text);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnUpgradeShortOfCoinsOpensTheTransferWhereGemsBuyCoins()
	{
		Open("UpgradeMenu", delegate
		{
			GameObject tab = Add<UIPanel>(null, "HeroTab").gameObject;
			UpgradeHero hero = Add<UpgradeHero>(tab, "Table");
			hero.gameObject.AddComponent<UITable>();
			hero.upgardeHeroItem = Row<UpgradeHeroButton>("HeroRow").gameObject;
			hero.upgradeSPItem = Row<UpgradeSPButton>("SkillRow").gameObject;
			Popups(UpgradePopup(), TransferPopup());
		});
		Manager.UpgradeManager.Purchase(BuyUnit.Gems, -10);
		Host.Step(0.02f);

		// Hero1 at level 1 with no coins: its row asks 100 coins, in red.
		UpgradeHeroButton row = GameObject.Find("HeroTab").GetComponentInChildren<UpgradeHeroButton>();
		Assert.Equal("100", row.buyAmountLabel.text);
		Assert.Equal(Color.red, row.buyAmountLabel.color);
		Assert.Equal("300", row.healthText.text);
		Tap(row);
		Host.Run(1.1f);
		UpgradePopup upgrade = Shown<UpgradePopup>();
		Assert.Equal("100", ((UILabel[])typeof(UpgradePopup).GetField("infoLabels", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(upgrade))[2].text);

		// Confirming charges nothing and opens the transfer popup instead.
		Tap(upgrade.GetComponentInChildren<PopupConfirm>());
		Host.Run(1.1f);
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		Assert.Equal(1, profile.HeroLevel);
		Assert.Equal(0, profile.Coins);
		Assert.True(upgrade == null);
		TransferPopup transfer = Shown<TransferPopup>();
		TransferPackage[] packages = transfer.GetComponentsInChildren<TransferPackage>();
		Assert.Equal(3, packages.Length);

		// The first package: 5 gems for 500 coins.
		Tap(packages[0]);
		Assert.Equal(5, profile.Gems);
		Assert.Equal(500, profile.Coins);
		Assert.Equal("500", Manager.UserProfileManager.GetKeyPairConfig("Hero1_CoinTotal"));
		Assert.Equal("+ 500", GameObject.Find("transferCoinEffect").GetComponent<UILabel>().text);
		Assert.Empty(Host.Exceptions);
	}
}
