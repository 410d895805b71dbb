// Tests of the jobs of the profile, upgrade, shop and social screens, each through the game's own code on
// the scene objects a scene or prefab would hold.
using System.Collections.Generic;
using System.Reflection;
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
	private static void Open(System.Action layout, System.Action play = null)
	{
		Layout.Start();
		Application.LoadLevel("InitScene");
		Host.Step(0.02f);
		if (play != null)
			play();
		Object.Destroy(GameObject.Find("Manager"));
		Host.Step(0.02f);
		Host.BeginLayout();
		Object.Instantiate(Resources.Load("Prefabs/Core/Manager")).name = "Manager";
		SoundControl sound = Add<SoundControl>(null, "SoundControl");
		Set(sound, "CommonSFXList", new AudioClip[0]);
		Set(sound, "SFXList", new AudioClip[0]);
		layout();
		Host.EndLayout();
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
		Open(delegate { });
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
		Open(delegate { });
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
		Open(delegate { LayOutMap(); }, delegate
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
		Open(delegate { panel = LayOutHeroSelect(); });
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
		Open(LayOutShop);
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
		Open(LayOutShop);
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
		Open(delegate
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
