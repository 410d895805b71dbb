// Tests of the jobs of the profile, upgrade, shop and social screens through the game's own code, on the
// objects a scene or prefab would hold.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon.LoadBalancing;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using static Layout;

public class ProfileJobsTests
{
	// Gives each named serialized field of target a child named after it: the object itself for a GameObject
	// field, else a new component of the field's type.
	private static void Fill(Component target, params string[] fields)
	{
		foreach (string field in fields)
		{
			FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			GameObject go = new GameObject(field);
			go.transform.parent = target.transform;
			f.SetValue(target, f.FieldType == typeof(GameObject) ? (object)go : go.AddComponent(f.FieldType));
		}
	}

	// A new object with a T, under parent (an object, a component's object or none).
	private static T Add<T>(Object parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = (parent is Component ? ((Component)parent).gameObject : (GameObject)parent).transform;
		return go.AddComponent<T>();
	}

	private static string Text(string key)
	{
		return Localization.instance.Get(key);
	}

	// The text of the label at path under c.
	private static string Label(Component c, string path)
	{
		return c.transform.Find(path).GetComponent<UILabel>().text;
	}

	// A first start's data and what play saves after it, then the scene with the Manager prefab scenes hold.
	private static void Open(string scene, System.Action layout, System.Action play = null)
	{
		Layout.Start();
		MunerisHost.Reset();
		FacebookHost.Reset();
		Olleh.packages.Clear();
		Application.LoadLevel("InitScene");
		if (play != null)
			play();
		// The start's Manager goes before it starts anything; the scene's own starts the services.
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
		Fill(popup, "screenPlane", "animationObject");
		Transform body = go.transform.Find("animationObject");
		body.GetComponent<TweenScaleWithBounce>().enabled = false;
		Add<PopupConfirm>(body, "OK").popController = popup;
		return popup;
	}

	// The message popup prefab with its message label.
	private static MessagePopup Message()
	{
		MessagePopup message = Popup<MessagePopup>();
		Fill(message, "message");
		return message;
	}

	// The scene's PopupRoot preloading the popup prefabs.
	private static void Popups(params PopupController[] popups)
	{
		foreach (PopupController popup in popups)
			Host.RegisterPrefab(PopupManager.POPUP_RESOURCE_PATH + popup.name, popup.gameObject);
		Add<PopupRoot>(null, PopupManager.POPUP_ROOT_NAME).preloadPopupList = popups;
	}

	private static T Shown<T>() where T : PopupController
	{
		return GameObject.Find(PopupManager.POPUP_ROOT_NAME).GetComponentInChildren<T>();
	}

	// An upgrade row prefab.
	private static T Row<T>() where T : UpgradeButton
	{
		GameObject go = new GameObject(typeof(T).Name);
		T row = go.AddComponent<T>();
		Fill(row, "buyUnitSprite", "buyAmountLabel", "lockIcon", "upgradeIcon", "upgradeTitle", "upgradeButton", row is UpgradeItemButton ? "qtyText" : "atkText");
		Fill(row.upgradeButton, "target");
		Add<UILabel>(row.upgradeButton, "Label");
		if (row is UpgradeHeroButton)
			Fill(row, "healthText");
		Host.RegisterPrefab(typeof(T).Name, go);
		return row;
	}

	private static UpgradePopup UpgradePopup()
	{
		UpgradePopup popup = Popup<UpgradePopup>();
		Fill(popup, "levelPanel", "attackPanel", "healthPanel", "upgradeIcon", "unitIcon", "atkIcon", "warningIcon");
		UILabel[] labels = new UILabel[10];
		for (int i = 0; i < labels.Length; i++)
			labels[i] = Add<UILabel>(popup, "Info" + i);
		Set(popup, "infoLabels", labels);
		return popup;
	}

	private static TransferPopup TransferPopup()
	{
		TransferPopup popup = Popup<TransferPopup>();
		Fill(popup, "title", "closeButton", "transferCoinEffect", "transferGemEffect", "packageTable");
		foreach (UILabel effect in popup.GetComponentsInChildren<UILabel>())
		{
			effect.gameObject.AddComponent<TweenPosition>().enabled = false;
			effect.gameObject.AddComponent<TweenColor>().enabled = false;
		}
		TransferPackage package = Add<TransferPackage>(null, "TransferPackage");
		Fill(package, "gemsLabel", "coinsLabel");
		Host.RegisterPrefab("TransferPackage", package.gameObject);
		Set(popup, "transferPackage", package);
		return popup;
	}

	// The shop popup prefab with its package prefab.
	private static ShopPopup ShopPopup()
	{
		ShopPopup shop = Popup<ShopPopup>();
		Fill(shop, "packageTable", "freeGemsPanel", "freeGemsCollider");
		ShopPackage package = Add<ShopPackage>(null, "ShopPackage");
		Fill(package, "icon", "qtyLabel", "priceLabel", "purchaseBtn");
		Host.RegisterPrefab("ShopPackage", package.gameObject);
		Set(shop, "shopPackage", package);
		return shop;
	}

	// The upgrade screen's buy button with the shop popup, and the loading popup.
	private static void LayOutShop()
	{
		BuyButton buy = Add<BuyButton>(null, "BuyButton");
		Set(buy, "popup", PopupType.Shop);
		ShopPopup shop = ShopPopup();
		MessagePopup loading = Popup<MessagePopup>();
		Set(loading, "popupType", PopupType.Loading);
		Set(loading, "animationObject", null);
		Popups(shop, loading, Message());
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

		// Twenty wins, each saved as a game's end saves it; then a unit raised and chosen for battle.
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
		Assert.Equal(2, loaded.NewDungeon);
		Assert.Equal(200, loaded.Coins);
		Assert.Equal("2", loaded.AllArmyLevel["Trump"].LevelNum);
		Assert.Equal(new List<string> { "Lock", "Lock", "Trump", "Lock", "Lock", "Lock" }, loaded.SelectedSummonArmy);

		// An earlier stage is a replay, and its win goes on to the next stage of that dungeon; past the last
		// stage of the last dungeon the game ends there.
		loaded.CurrentDungeon = 1;
		loaded.CurrentStage = 5;
		Assert.True(loaded.IsReplay());
		loaded.Advance();
		Assert.Equal(new int[] { 1, 6 }, new int[] { loaded.CurrentDungeon, loaded.CurrentStage });
		loaded.CurrentDungeon = 2;
		loaded.CurrentStage = 1;
		for (int i = 0; i < 20; i++)
			loaded.Advance();
		Assert.True(loaded.IsGameEnded);
		Assert.Equal(20, loaded.CurrentStage);
		Assert.Equal(20, loaded.LevelProgress[2]);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheCargosUpdateRewardReachesEveryHeroOnceAndStaysAndItsBannerIsOffered()
	{
		Open("MainMenu", delegate { });
		UserProfileManager profiles = Manager.UserProfileManager;
		MunerisHost.Cargo = "{\"forceUpdate\": {\"version\": \"v1.1.0 (O)\", \"value\": false, \"msg\": \"txt_Update\", "
			+ "\"reward\": {\"coin\": 100, \"gem\": 5, \"CI07_MPPotion\": 2}}, \"advBanner\": {\"b1\": {\"url\": \"http://a\", \"imgUrl\": \"http://a.png\"}}}";
		Manager.UpgradeManager.Purchase(BuyUnit.Coins, -40);

		profiles.GetUpdateReward();
		profiles.GetUpdateReward();
		// A later credit keeps the reward: the selected hero's coins and the shared gems.
		Manager.UpgradeManager.Purchase(BuyUnit.Gems, -1);
		UserProfile hero1 = profiles.GetSelectedProfile();
		Assert.Equal(140, hero1.Coins);
		Assert.Equal(6, hero1.Gems);
		Assert.Equal(2, hero1.InGameItemQty["CI07_MPPotion"]);
		Assert.Equal(100, new UserProfile(profiles, "Hero3").Coins);
		Assert.Equal("140", profiles.GetKeyPairConfig("Hero1_CoinTotal"));
		Manager.M2Wrapper.LoadAdvBanner();
		Assert.Equal("http://a.png", Manager.M2Wrapper.GetAdvBanner()[M2Wrapper.KEY_BANNER_IMG_URL]);
		MunerisHost.Reset();
		Assert.Empty(Host.Exceptions);
	}

	private static MapPanel LayOutMap()
	{
		MapPanel map = Add<MapPanel>(null, "MapPanel");
		UIEnhancedImageButton point = Add<UIEnhancedImageButton>(null, "Point");
		point.target = Add<UISprite>(point, "Sprite");
		point.lable = Add<UILabel>(point, "Label");
		point.gameObject.AddComponent<BoxCollider>();
		Host.RegisterPrefab("Point", point.gameObject);
		map.pointPrefabs = point.gameObject;
		map.linePrefabs = Add<UISprite>(null, "Line").gameObject;
		Host.RegisterPrefab("Line", map.linePrefabs);
		Fill(map, "pointGroup", "lineGroup", "draggablePanel", "rewardButton", "pvpAlert", "pvpArrow");
		Fill(map.transform.Find("pvpAlert").GetComponent<PVPAlert>(), "arrow");
		Add<UnlockWatcher>(null, "UnlockWatcher");
		MessagePopup message = Message();
		Set(message, "animationObject", null);
		Popups(message);
		return map;
	}

	[Fact]
	public void TheMapDrawsTheReachedStagesAndTellsOfTheUnlocksAndTheArenaOnce()
	{
		// Two wins: the third stage of the first dungeon is current.
		MapPanel map = null;
		Open("MapSelection", delegate { map = LayOutMap(); }, delegate
		{
			UserProfile played = Manager.UserProfileManager.GetSelectedProfile();
			played.Advance();
			played.Advance();
			played.SaveUserProfile();
		});
		Host.Step(0.02f);

		List<string> points = new List<string>();
		foreach (UIEnhancedImageButton point in map.pointGroup.GetComponentsInChildren<UIEnhancedImageButton>())
			if (point.lable.text != "")
				points.Add(point.lable.text + ":" + point.target.spriteName);
		Assert.Equal(new List<string> { "1:point_gray", "2:point_gray", "3:point_blue" }, points);
		Assert.Equal(2, map.lineGroup.GetComponentsInChildren<UISprite>().Length);
		Assert.True(GameObject.Find("rewardButton").active);

		// A second on, the unit that level 3 unlocks; once the new point has faded in, the arena, once.
		Host.Run(2.5f);
		List<string> messages = new List<string>();
		foreach (MessagePopup popup in GameObject.Find(PopupManager.POPUP_ROOT_NAME).GetComponentsInChildren<MessagePopup>())
			messages.Add(Label(popup, "message"));
		Assert.Equal(new List<string> { Text("txt_BelzDesc"), Text("txt_RemindPVP") }, messages);
		Assert.True(GameObject.Find("pvpArrow").GetComponent<UISprite>().enabled);
		Assert.Equal("3", Manager.UserProfileManager.GetKeyPairConfig("Hero1_UnlockNotificationLevel"));
		Assert.Equal("1", Manager.UserProfileManager.GetKeyPairConfig("Hero1_UnlockNotificationDungeon"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ConfirmingAPaidDungeonChargesItAndKeepsItUnlocked()
	{
		// The map's icon of the second dungeon (30 gems), its popup, and 40 gems.
		DungeonIcon icon = null;
		Open("MapSelection", delegate
		{
			DungeonPopup popup = Popup<DungeonPopup>();
			Set(popup, "animationObject", null);
			Fill(popup, "dungeonIcon", "unitIcon", "nameLabel", "descriptionLabel", "priceLabel", "messageLabel", "buyButton", "buyButtonLabel");
			Popups(popup);
			icon = Add<DungeonIcon>(null, "DungeonIcon");
			icon.gameObject.AddComponent<UIImageButton>();
			icon.gameObject.AddComponent<BoxCollider>();
			Fill(icon, "iconImage", "glowImage", "lockImage", "nameLabel");
		}, delegate { Manager.UpgradeManager.Purchase(BuyUnit.Gems, -40); });
		Host.Step(0.02f);
		icon.setupIcon(Manager.DungeonConfig.getDungeonSetting(2), 1);
		icon.ChangeIcon(true, false);
		Assert.True(icon.lockImage.enabled);

		Tap(icon);
		Tap(Shown<DungeonPopup>().GetComponentInChildren<PopupConfirm>());
		Host.Step(0.02f);
		Assert.Equal(10, Manager.UserProfileManager.GetSelectedProfile().Gems);
		Assert.False(icon.lockImage.enabled);
		Assert.True(new UserProfile(Manager.UserProfileManager, "Hero1").IsDungeonUnlocked(2));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheFacebookLoginFailsWithoutAUserThenListsTheFriendsOpenRooms()
	{
		LoginFacebookButton button = null;
		FriendList friends = null;
		Open("Lobby", delegate
		{
			button = Add<LoginFacebookButton>(null, "LoginFacebookButton");
			Fill(button, "facebookIcon", "labelText");
			Set(button, "fbMessageObject", new GameObject("FBMessage"));
			friends = Add<FriendList>(null, "FriendList");
			Fill(friends, "table");
			FriendListItem item = Add<FriendListItem>(null, "FriendListItem");
			Fill(item, "playerName", "profilePicture", "button");
			Fill(item.GetComponentInChildren<JoinButton>(), "backgoundImage", "labelText");
			Host.RegisterPrefab("FriendListItem", item.gameObject);
			Set(friends, "friendListItemObject", item.gameObject);
		});
		Host.Step(0.02f);

		// No one signed in on the device: the login fails and the button stays.
		Tap(button);
		Host.Step(0.02f);
		GameObject message = GameObject.Find("FBMessage");
		Assert.True(button.gameObject.active && message.active);
		Assert.False(Manager.FacebookWrapper.IsSessionValid());

		FacebookHost.SetUser("1001", "Kim", new Dictionary<string, string> { { "1002", "Lee" }, { "1003", "Park" } });
		Tap(button);
		Host.Step(0.02f);
		Assert.True(Manager.FacebookWrapper.IsSessionValid());
		Assert.False(button.gameObject.active || message.active);

		// The friends who play, as the lobby asks for them, and its room list: Lee's open room and a stranger's.
		FacebookManager.graphRequestCompletedEvent += friends.ParseFriendList;
		Manager.FacebookWrapper.GraphRequest("fql", "GET", new Dictionary<string, string>());
		Host.Step(0.02f);
		FacebookManager.graphRequestCompletedEvent -= friends.ParseFriendList;
		Manager.PhotonNetworkManager.Rooms = new Dictionary<string, Room>
		{
			{ "room_001", new Room("room_001", new Hashtable { { "HostPlayer", "Lee" }, { "HostPlayerID", "1002" }, { "AllowJoins", true } }, true, true, 2, null) },
			{ "room_002", new Room("room_002", new Hashtable { { "HostPlayer", "Choi" }, { "HostPlayerID", "1009" }, { "AllowJoins", true } }, true, true, 2, null) },
		};
		friends.UpdateRoomList();
		FriendListItem[] items = friends.GetComponentsInChildren<FriendListItem>();
		Assert.Single(items);
		Assert.Equal("Lee", Label(items[0], "playerName"));
		Assert.Equal(Text("txt_Join"), Label(items[0], "button/labelText"));
		Host.Step(0.02f);

		// Refreshed, Lee's row is reused: its picture keeps the row's own material, and the last picture goes.
		UITexture picture = items[0].transform.Find("profilePicture").GetComponent<UITexture>();
		Material material = picture.material;
		Texture last = material.mainTexture;
		friends.UpdateRoomList();
		Host.Step(0.02f);
		Assert.Same(material, picture.material);
		Assert.True(last == null && picture.material.mainTexture != null);
		FacebookHost.Reset();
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
				filled.target = Add<UISprite>(filled, "Icon");
				filled.fillTarget = Add<UIFilledSprite>(filled, "Fill");
				Add<UILabel>(filled, "Qty");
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

		Tap(buttons[1]);
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		Assert.NotNull(GameObject.Find("Hero").GetComponent<InvincibleBuff>());
		Assert.Equal(1, profile.InGameItemQty["CI06_SuperArmorPotion"]);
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
			panel.heroPanel[i] = Add<UIPanel>(panel, "HeroPanel" + i);
			panel.heroImages[i] = new GameObject("HeroImage" + i);
			panel.heroButton[i] = Add<SelectHeroButton>(panel, "HeroButton" + i);
			panel.heroButton[i].summonIndex = i;
			panel.heroButton[i].userProfilePanel = panel;
			panel.heroButton[i].GlowImage = Add<UISprite>(panel.heroButton[i], "Glow");
			panel.statusSpriteObject[i] = new GameObject("Status" + i);
			for (int j = 0; j < 5; j++)
				Add<UISprite>(panel.statusSpriteObject[i], "Pip" + j);
		}
		panel.heroDesc = Add<UILabel>(panel, "Description").gameObject;
		panel.heroInfo = Add<UILabel>(panel, "Info");
		Fill(Add<CoinInfo>(null, "CoinInfo"), "GemText", "CoinText");
		Popups(Message());
		return panel;
	}

	[Fact]
	public void TheHeroScreenGivesTheWelcomeGiftAndTheServicesGemsAndSwitchesHeroes()
	{
		UserProfilePanel panel = null;
		// Hero1 has earned 70 coins; Hero2 none.
		Open("UserProfile", delegate { panel = LayOutHeroSelect(); }, delegate { Manager.UpgradeManager.Purchase(BuyUnit.Coins, -70); });
		MunerisHost.AddMessage("gift", 20);
		// As the scene change to this screen does.
		Manager.M2Wrapper.LoadAdsWithScene(Scene.UserProfile);
		Host.Step(0.02f);

		Assert.Equal(Text("txt_Level") + "1 " + Text("txt_Hero01Name") + "\n" + Text("txt_Stage") + " 1 - 1", panel.heroInfo.text);
		Assert.True(panel.heroImages[0].active && !panel.heroImages[1].active);
		Assert.Equal(Text("txt_StartGameGift"), Label(Shown<MessagePopup>(), "message"));
		Host.Run(1.1f);
		Assert.Equal(50, Manager.UserProfileManager.GetSelectedProfile().Gems);
		Assert.True(Manager.UserProfileManager.ReceivedWelcomeGift);
		Assert.Equal("70", Label(GameObject.Find("CoinInfo").transform, "CoinText"));

		// Hero2: rangeStatus 4 lights four pips of the third row.
		Tap(panel.heroButton[1]);
		Assert.Equal("Hero2", Manager.UserProfileManager.GetSelectedHero());
		Assert.True(panel.heroImages[1].active && !panel.heroImages[0].active);
		UISprite[] range = panel.statusSpriteObject[2].GetComponentsInChildren<UISprite>();
		Assert.Equal("hero_info_on hero_info_off", range[3].spriteName + " " + range[4].spriteName);
		Assert.Equal(Text("txt_Level") + "1 " + Text("txt_Hero02Name") + "\n" + Text("txt_Stage") + " 1 - 1", panel.heroInfo.text);
		Host.Step(0.02f);
		Assert.Equal("0", Label(GameObject.Find("CoinInfo").transform, "CoinText"));
		Assert.Equal("50", Label(GameObject.Find("CoinInfo").transform, "GemText"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AGemPackageTheStoreLeavesUnpaidGivesNothingWhileAnOfferPaysGems()
	{
		Open("UpgradeMenu", LayOutShop);
		Olleh.packages["gem_pack_1"] = "DI0001";
		MunerisHost.AddOffer("offer", 15);
		Host.Step(0.02f);

		// The store answers unpaid: the loading popup goes and no gems come.
		ShopPopup shop = BuyTenGems();
		ShopPackage[] packages = shop.GetComponentsInChildren<ShopPackage>();
		Assert.Equal(new string[] { "10", "55", "120" }, System.Array.ConvertAll(packages, p => Label(p, "qtyLabel")));
		Assert.Null(Shown<MessagePopup>());
		Assert.Equal(0, Manager.UserProfileManager.GetSelectedProfile().Gems);

		// A completed offer: the shop shows the free gems, and the offer wall pays them out.
		Assert.True(shop.transform.Find("freeGemsPanel").GetComponent<UIPanel>().enabled);
		shop.SendMessage("FreeGemPressed");
		Assert.Equal("15", Manager.UserProfileManager.GetKeyPairConfig("GemTotal"));
		Assert.NotNull(Shown<MessagePopup>());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AGemPackagePaidInTheStoreCreditsItsGems()
	{
		Open("UpgradeMenu", LayOutShop);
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
		Assert.Equal("10", Manager.UserProfileManager.GetKeyPairConfig("GemTotal"));
		Assert.Equal(string.Format(Text("txt_IAPSuccessMsg"), 10), Label(Shown<MessagePopup>(), "message"));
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
			hero.upgardeHeroItem = Row<UpgradeHeroButton>().gameObject;
			hero.upgradeSPItem = Row<UpgradeSPButton>().gameObject;
			UpgradeItem items = Add<UpgradeItem>(Add<UIPanel>(null, "ItemTab"), "Table");
			items.gameObject.AddComponent<UITable>();
			items.upgradeItem = Row<UpgradeItemButton>().gameObject;
			Popups(UpgradePopup(), TransferPopup(), ShopPopup());
		}, delegate
		{
			// Stage level 5, where Hero1's Gunner comes free, and 10 gems.
			UserProfile played = Manager.UserProfileManager.GetSelectedProfile();
			for (int i = 0; i < 4; i++)
				played.Advance();
			played.SaveUserProfile();
			Manager.UpgradeManager.Purchase(BuyUnit.Gems, -10);
		});
		Host.Step(0.02f);

		// Gunner is unlocked at the tab's opening; Mage, due at level 15, shows locked.
		UpgradeHeroButton[] rows = GameObject.Find("HeroTab").GetComponentsInChildren<UpgradeHeroButton>();
		Assert.Equal("1", Manager.UserProfileManager.GetKeyPairConfig("Hero1_Gunner"));
		Assert.Equal(new bool[] { false, false, true }, System.Array.ConvertAll(rows, r => r.lockIcon.enabled));

		// Hero1 at level 1 with no coins: its row asks 100 coins, in red.
		UpgradeHeroButton row = rows[0];
		Assert.Equal("100", row.buyAmountLabel.text);
		Assert.Equal(Color.red, row.buyAmountLabel.color);
		Tap(row);
		Host.Run(1.1f);
		UpgradePopup upgrade = Shown<UpgradePopup>();
		Assert.Equal("100", Label(upgrade, "Info2"));

		// Confirming charges nothing and opens the transfer popup instead.
		Tap(upgrade.GetComponentInChildren<PopupConfirm>());
		Host.Run(1.1f);
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		Assert.Equal(1, profile.HeroLevel);
		Assert.Equal(0, profile.Coins);
		TransferPopup transfer = Shown<TransferPopup>();
		TransferPackage[] packages = transfer.GetComponentsInChildren<TransferPackage>();

		// The first package: 5 gems for 500 coins.
		Tap(packages[0]);
		Assert.Equal(5, profile.Gems);
		Assert.Equal("500", Manager.UserProfileManager.GetKeyPairConfig("Hero1_CoinTotal"));
		Assert.Equal("+ 500", Label(transfer, "transferCoinEffect"));

		// With the last 5 gems traded too, the revive potion (5 gems) sends the player to the shop for gems.
		Tap(packages[0]);
		Tap(transfer.GetComponentInChildren<PopupConfirm>());
		Host.Run(1.1f);
		Tap(System.Array.Find(GameObject.Find("ItemTab").GetComponentsInChildren<UpgradeItemButton>(), r => r.upgradeIcon.spriteName == "icon_revivepotion"));
		Host.Run(1.1f);
		Tap(Shown<UpgradePopup>().GetComponentInChildren<PopupConfirm>());
		Host.Run(1.1f);
		Assert.Equal(new bool[] { true, false }, new bool[] { Shown<ShopPopup>() != null, Shown<TransferPopup>() != null });
		Assert.Empty(Host.Exceptions);
	}
}
