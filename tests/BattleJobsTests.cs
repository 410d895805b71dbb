// Tests of the battle's jobs on stage 1-1 of a new player (Hero1), laid out as the battle scene, its unit and
// item prefabs and the popups hold them, and driven through the battle's own managers and components.
using System.Collections.Generic;
using System.Reflection;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using static Layout;

public class BattleJobsTests
{
	private GameObject gameCore;
	private UnitManager units;

	// A prefab with its sprite, body box and kinematic body on its layer, and its FSM: its start state, and
	// GO_TO_HELL from any state.
	private static GameObject Prefab(string path, int layer, params FsmStateAction[] goToHell)
	{
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		go.layer = layer;
		go.AddComponent<exSprite>();
		go.AddComponent<BoxCollider>();
		go.AddComponent<Rigidbody>().isKinematic = true;
		PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
		fsm.Fsm.AddState("Idle");
		fsm.Fsm.AddState("Dead", goToHell);
		fsm.Fsm.AddGlobalTransition("GO_TO_HELL", "Dead");
		Host.RegisterPrefab(path, go);
		return go;
	}

	// Each widget that the component's serialized fields name, as a child of its object (six of an array).
	private static T Widgets<T>(T component) where T : Component
	{
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			System.Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (!typeof(Component).IsAssignableFrom(type) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
				continue;
			System.Array widgets = System.Array.CreateInstance(type, f.FieldType.IsArray ? 6 : 1);
			for (int i = 0; i < widgets.Length; i++)
			{
				GameObject child = Child(component.gameObject, f.Name + i);
				widgets.SetValue(type == typeof(Transform) ? child.transform : child.AddComponent(type), i);
			}
			f.SetValue(component, f.FieldType.IsArray ? widgets : widgets.GetValue(0));
		}
		return component;
	}

	// The revive popup prefab: its widgets, its buttons' sprites, the show tween waiting disabled, and an OK button.
	private static RevivePopup Popup()
	{
		GameObject go = new GameObject("RevivePopup");
		go.AddComponent<UIPanel>();
		RevivePopup popup = Widgets(go.AddComponent<RevivePopup>());
		foreach (UIImageButton button in go.GetComponentsInChildren<UIImageButton>())
			button.target = button.gameObject.AddComponent<UISprite>();
		go.GetComponentInChildren<TweenScaleWithBounce>().enabled = false;
		Add<PopupConfirm>(go, "OK").popController = popup;
		Host.RegisterPrefab(PopupManager.POPUP_RESOURCE_PATH + go.name, go);
		return popup;
	}

	/// <summary>
	/// The Manager prefab's instance with the popup root under it, a new player's profile, then the unit, item and
	/// effect prefabs of stage 1-1 and the battle scene: the clock, the wave bar, the unit parents, the stage, the
	/// sounds and GameCore with the battle's managers, whose FSM plays until "GameCore/GAME_END".
	/// </summary>
	private void LayOutStage(System.Action<UserProfile> profile, System.Action prefabs = null)
	{
		Layout.Start();
		// The project's layers: player sight 8, body 9 and shots 10; enemy shots 11, sight 12 and body 13.
		Host.IgnoreLayerCollision(8, 9);
		Host.IgnoreLayerCollision(9, 10);
		Host.IgnoreLayerCollision(11, 13);
		Host.IgnoreLayerCollision(12, 13);
		Host.BeginLayout();
		GameObject manager = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Core/Manager"));
		manager.name = "Manager";
		Add<PopupRoot>(manager, PopupManager.POPUP_ROOT_NAME).preloadPopupList = new PopupController[] { Popup() };
		Host.EndLayout();
		Manager.UserProfileManager.RestoreDefaultProfile("Hero1");
		profile(Manager.UserProfileManager.GetSelectedProfile());

		Host.BeginLayout();
		if (prefabs != null)
			prefabs();
		Prefab("Unit/Army/Creature/PortalA/PortalA", 9, new GoToHell()).AddComponent<Character>();
		Prefab("Unit/Enemy/PortalB/PortalB", 13, new GoToHell()).AddComponent<Character>();
		Fsm hero = Prefab("Unit/Army/Hero/Hero1/A/Hero", 9, new GoToHell()).AddComponent<Hero>().GetComponent<PlayMakerFSM>().Fsm;
		hero.AddState("Special Attack");
		hero.AddTransition("Idle", "START_SPECIAL_ATTACK", "Special Attack");
		hero.AddTransition("Special Attack", "SPECIAL_ATTACK_FINISHED", "Idle");
		Prefab("Unit/Enemy/Goblin/Goblin", 13, new GoToHell()).AddComponent<Character>();
		GameObject coin = Prefab("Item/coin1", 0);
		coin.AddComponent<Coins>();
		coin.collider.isTrigger = true;
		coin.GetComponent<PlayMakerFSM>().Fsm.AddState("Picked", new FadeOutItem());
		coin.GetComponent<PlayMakerFSM>().Fsm.AddGlobalTransition("Item/HERO_PICKED", "Picked");
		exSpriteAnimation barrier = new GameObject("Barrier").AddComponent<exSpriteAnimation>();
		barrier.animations.Add(new exSpriteAnimClip("start", 5, 0.1f, WrapMode.Default));
		Host.RegisterPrefab("Effect/Item/Barrier/Barrier", barrier.gameObject);

		GameTimer timer = new GameObject("Timer").AddComponent<GameTimer>();
		ProgressBar bar = new GameObject("ProgressBar").AddComponent<ProgressBar>();
		Set(bar, "waveBar", bar.gameObject.AddComponent<UIFilledSprite>());
		GameObject unitParent = new GameObject("Unit");
		Child(unitParent, "Player");
		Child(unitParent, "Enemy");
		new GameObject("StageBG").AddComponent<BoxCollider>().size = new Vector3(50, 10, 1);
		SoundControl sound = new GameObject("SoundControl").AddComponent<SoundControl>();
		List<AudioClip> clips = new List<AudioClip>();
		for (int i = 0; i < 10; i++)
			clips.Add((AudioClip)Resources.Load("Sound/SFX/" + i));
		Set(sound, "SFXList", clips.ToArray());

		gameCore = new GameObject("GameCore");
		gameCore.AddComponent<MPGenerator>();
		gameCore.AddComponent<LevelManager>();
		gameCore.AddComponent<EnvManager>();
		gameCore.AddComponent<DropItemsManager>();
		gameCore.AddComponent<ItemManager>();
		gameCore.AddComponent<ReviveManager>();
		gameCore.AddComponent<WaveResolver>();
		units = gameCore.AddComponent<UnitManager>();
		PlayMakerFSM fsm = gameCore.AddComponent<PlayMakerFSM>();
		StartInGame startInGame = new StartInGame();
		startInGame.spawnTimerObject = new FsmOwnerDefault { GameObject = timer.gameObject };
		fsm.Fsm.AddState("Play", startInGame);
		fsm.Fsm.AddState("End");
		fsm.Fsm.AddTransition("Play", "GameCore/GAME_END", "End");
		Host.EndLayout();
		Host.Step(0.02f);
	}

	private List<Character> Enemies()
	{
		List<Character> enemies = new List<Character>(units.UnitCounter.EnemySpawnList.Values);
		enemies.Remove(units.EnemyPortal);
		return enemies;
	}

	private string Ended()
	{
		return gameCore.GetComponent<PlayMakerFSM>().ActiveStateName + " " + gameCore.GetComponent<LevelManager>().PlayerWinLose;
	}

	[Fact]
	public void TheStageSendsItsWavesAndKillingThemAllWinsIt()
	{
		LayOutStage(delegate { });

		// The stage's layers, the home portal, the hero and the enemy portal are there.
		Assert.NotNull(GameObject.Find("StageBG/dungeon01_fore(Clone)"));
		Assert.Equal(new string[] { "PortalA", "Hero_Hero1" }, units.UnitCounter.PlayerSpawnList.Keys);
		Assert.Equal("PortalB", units.EnemyPortal.name);

		// Wave 1 comes after 3 s, one goblin a second; wave 2 six seconds after it.
		Host.Run(5f);
		Assert.Equal(new string[] { "Wave01_01_E_Goblin", "Wave01_02_E_Goblin" }, Enemies().ConvertAll(e => e.name));
		Host.Run(7f);
		Assert.Equal(4, Enemies().Count);

		foreach (Character enemy in Enemies())
			enemy.DealDamage(1000);
		Host.Run(2.5f);
		Assert.Equal("Play Win", Ended());
		Host.Run(3f);
		Assert.Equal("End Win", Ended());
		Assert.True(units.EnemyPortal == null);
		Assert.Empty(Host.Exceptions);
	}

	// The wave bar fills with the kills and its marker steps on; a summoner's enemy spreads the width left over the
	// enemies left, so the last kill brings both to the end.
	[Fact]
	public void TheWaveBarFillsWithTheKillsAndReachesItsEndWithASummonedEnemy()
	{
		LayOutStage(delegate { });
		ProgressBar bar = Find<ProgressBar>("ProgressBar");
		Transform marker = Add<UISprite>(bar.gameObject, "WavePoint").transform;
		Set(bar, "wavePoint", marker.GetComponent<UISprite>());
		Host.BeginLayout();
		GameObject summoner = Child(GameObject.Find("Unit/Enemy"), "Summoner");
		summoner.AddComponent<exSprite>();
		Set(summoner.AddComponent<Unit>(), "unitOwner", UnitOwner.Enemy);
		SummoningSpell spell = summoner.AddComponent<SummoningSpell>();
		Set(spell, "markerTracker", summoner.AddComponent<PhysicsEventDispatcher>());
		Set(spell, "summonKeys", new List<string> { "E_Goblin" });
		Host.EndLayout();

		// Two of stage 1-1's four goblins fall, then a fifth is summoned; with wave 2's two it takes the last half in
		// three steps.
		Host.Run(5f);
		foreach (Character enemy in Enemies())
			enemy.DealDamage(1000);
		spell.StartCoroutine("Summon");
		Host.Run(8f);
		Assert.Equal(3, Enemies().Count);
		foreach (Character enemy in Enemies())
			enemy.DealDamage(1000);
		Host.Step(0.02f);
		Assert.Equal(1f, bar.GetComponent<UIFilledSprite>().fillAmount, 3);
		Assert.Equal(1f, marker.localPosition.x, 3);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AFallenHeroIsRevivedWithAPotionOrGemsAndWithoutThemTheStageIsLost()
	{
		LayOutStage(delegate(UserProfile p) { p.InGameItemQty["CI17_RevivePotion"] = 1; p.Gems = 6; });
		Hero hero = units.SummonedHero;
		hero.DealDamage(1000);

		// The revive offer pauses the game.
		Host.Run(1.5f);
		RevivePopup popup = GameObject.Find("PopupRoot").GetComponentInChildren<RevivePopup>();
		Assert.Equal(Localization.instance.Get("txt_ReviveMsg") + 1, popup.transform.Find("message0").GetComponent<UILabel>().text);
		Assert.Equal(0, Time.timeScale);
		Tap(popup.GetComponentInChildren<PopupConfirm>());
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(hero.MaxHp, hero.Hp);
		Assert.Equal("0", Manager.UserProfileManager.GetKeyPairConfig("Hero1_CI17_RevivePotion_ItemQty"));

		// The hero and the home portal are invincible for the super armor potion's 5 s.
		units.HomePortal.DealDamage(1000);
		hero.DealDamage(1000);
		Assert.Equal(units.HomePortal.MaxHp, units.HomePortal.Hp);
		Host.Run(5.5f);
		Assert.Equal(0, hero.Defense);

		// Without a potion, one is bought for 5 gems.
		hero.DealDamage(1000);
		Host.Run(1.5f);
		popup = GameObject.Find("PopupRoot").GetComponentInChildren<RevivePopup>();
		Tap(popup.GetComponentInChildren<PopupConfirm>());
		Assert.Equal(hero.MaxHp, hero.Hp);
		Assert.Equal(1, Manager.UserProfileManager.GetSelectedProfile().Gems);
		Host.Run(5.5f);

		// No potion and too few gems to buy one: the hero falls and the stage is lost.
		hero.DealDamage(1000);
		Host.Run(2.5f);
		Assert.Equal("Play Lose", Ended());
		Host.Run(1.5f);
		Assert.Equal("End Lose", Ended());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AKilledEnemyDropsItsCoinsAndThoseTheHeroTouchesAreSaved()
	{
		LayOutStage(delegate { });
		// Stage data where a goblin always drops its 5 coins.
		Definition basic = (Definition)Manager.ArmyUnitConfig.GetDefinitionByInternalKey("E_Goblin").ChildObjectMap["BasicItem"];
		((Definition)basic.ChildObjectMap["Coins"]).AttributeMap["prob"] = "1";
		Host.Run(4f);
		Character goblin = Enemies()[0];
		goblin.DealDamage(1000);
		Host.Run(1f);
		Assert.Equal(5, GameObject.FindObjectsOfType(typeof(Coins)).Length);

		// The hero walks over them where they fell.
		for (float x = 41; x > 37; x -= 0.1f)
		{
			units.SummonedHero.transform.position = new Vector3(x, 0.1f, goblin.transform.position.z);
			Host.Step(0.02f);
		}
		DropItemsManager drops = gameCore.GetComponent<DropItemsManager>();
		Assert.Equal(5, drops.CollectedCoins);
		int coins = Manager.UserProfileManager.GetSelectedProfile().Coins;
		drops.SavePickedCoins();
		Assert.Equal(coins + 5, Manager.UserProfileManager.GetSelectedProfile().Coins);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnItemTakenIntoTheStageWorksFromItsStartAndASlotItemWhileItCan()
	{
		LayOutStage(delegate(UserProfile p)
		{
			p.ActivatedItem.Add("CI01_LuckyPotion");
			p.BeforeGameItemQty["CI01_LuckyPotion"] = 1;
			p.ActivatedItem.Add("CI03_SkillPower");
			p.BeforeGameItemQty["CI03_SkillPower"] = 1;
			p.InGameItemQty["CI07_MPPotion"] = 2;
		});
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();

		// The lucky potion is used up and gives the drops a bonus round from the start.
		Assert.Equal(1, gameCore.GetComponent<DropItemsManager>().BonusRound);
		Assert.Equal("0", Manager.UserProfileManager.GetKeyPairConfig("Hero1_CI01_LuckyPotion_ItemQty"));
		Assert.Empty(profile.ActivatedItem);

		// An MP potion gives 5 MP, but not once the MP is full.
		ItemManager items = gameCore.GetComponent<ItemManager>();
		Host.Run(2f);
		float mp = MPGenerator.PlayerMP;
		Assert.True(items.UseSlotItem("CI07_MPPotion"));
		Assert.Equal(mp + 5, MPGenerator.PlayerMP);
		Host.Run(5f);
		Assert.False(items.UseSlotItem("CI07_MPPotion"));
		Assert.Equal(1, profile.InGameItemQty["CI07_MPPotion"]);

		// The skill power potion raised the hero's skill damage by 10 % for this stage, and the next one starts from
		// the skill's own damage.
		ObjectLevelDefinition skill = (ObjectLevelDefinition)units.SummonedHero.SpDef[0].LevelArray[0];
		Assert.Equal(33, float.Parse(skill.GetAttributeValue("damage")), 3);
		Manager.SceneManager.LoadScene(Scene.MapSelection);
		Host.Step(0.02f);
		Assert.Equal("30", skill.GetAttributeValue("damage"));
		Assert.Empty(Host.Exceptions);
	}

	// A ranged attack whose sight is a trigger box reaching 4 ahead, played by a looping clip that shoots each second.
	private static RangedAttack Ranged(GameObject unit, string clip, string shot)
	{
		BoxCollider sight = Add<BoxCollider>(unit, "Sight");
		sight.gameObject.layer = 8;
		sight.isTrigger = true;
		sight.center = new Vector3(2, 0, 0);
		sight.size = new Vector3(4, 1, 1);
		RangedAttack ranged = unit.AddComponent<RangedAttack>();
		Set(ranged, "AttackCollider", sight.gameObject.AddComponent<PhysicsEventDispatcher>());
		ranged.hitEffects = new GameObject[0];
		ranged.startPositions = new Vector2[] { new Vector2(0.5f, 0) };
		exSpriteAnimation animation = unit.GetComponent<exSpriteAnimation>() ?? unit.AddComponent<exSpriteAnimation>();
		animation.defaultAnimation = new exSpriteAnimClip(clip, 10, 0.1f, WrapMode.Loop).AddEvent(0.5f, shot);
		return ranged;
	}

	[Fact]
	public void ASummonedGunnerShootsAnEnemyInItsSightAndIsTheOnlyGunnerOut()
	{
		LayOutStage(delegate { }, delegate
		{
			Ranged(Prefab("Unit/Army/Warrior/Gunner/A/Warrior", 9), "Attack00", "DoRangedDamage").gameObject.AddComponent<Character>();
		});

		// A gunner takes more than its 8 MP.
		Host.Run(7.5f);
		Assert.False(units.AbleSummonUnit("Gunner"));
		Host.Run(1f);
		Assert.True(units.AbleSummonUnit("Gunner"));
		Character gunner = units.UnitSpawn("Gunner").GetComponent<Character>();
		Assert.Equal(0.5f, MPGenerator.PlayerMP, 1);
		Host.Run(9f);
		Assert.False(units.AbleSummonUnit("Gunner"));

		// In sight of the goblins, a shot takes 16 HP (32 on a critical) from the nearest.
		Character goblin = Enemies()[0];
		gunner.transform.position = goblin.transform.position - new Vector3(2, 0, 0);
		Host.Run(1f);
		Assert.Contains(goblin.MaxHp - goblin.Hp, new float[] { 16, 32 });
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheHerosSpecialAttackShootsThroughTheEnemiesWhileNothingHurtsTheHero()
	{
		LayOutStage(delegate { }, delegate
		{
			GameObject bullet = new GameObject("Bullet");
			bullet.AddComponent<Rigidbody>();
			bullet.AddComponent<BoxCollider>().isTrigger = true;
			Bullet piercing = bullet.AddComponent<Bullet>();
			piercing.singleTarget = false;
			piercing.distance = 10;
			piercing.speed = 20;
			Host.RegisterPrefab("Bullet", bullet);
			GameObject sp = new GameObject("SP01");
			sp.AddComponent<SpecialAttack>();
			Ranged(sp, "SP01", "FireShot").bulletPrefabs = new GameObject[] { bullet };
			Host.RegisterPrefab("Unit/Army/Hero/Hero1/A/SP01", sp);
		});

		Host.Run(5f);
		Hero hero = units.SummonedHero;
		hero.transform.position = new Vector3(37, 0.1f, 0.1f);
		hero.DoHeroSPAttack(0, 1);
		hero.DealDamage(1000);
		Assert.Equal("Special Attack", hero.Fsm.ActiveStateName);
		Host.Run(1.5f);

		// The skill's level 1 damage on both goblins; then the hero may act and be hurt again.
		Assert.Equal(new float[] { 30, 30 }, Enemies().ConvertAll(e => e.MaxHp - e.Hp));
		Assert.Equal("Idle", hero.Fsm.ActiveStateName);
		Assert.Equal(hero.MaxHp, hero.Hp);
		Assert.Null(GameObject.Find("SP01(Clone)"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheHudFollowsTheHerosLifeAndTheMPAndATapOnTheMPBarRaisesItsLevel()
	{
		LayOutStage(delegate { });
		Host.BeginLayout();
		HeroLife life = Widgets(new GameObject("HeroLife").AddComponent<HeroLife>());
		life.transform.Find("lifeEffect0").gameObject.AddComponent<TweenScale>();
		// The enemy's bar, which outside PVP has no hero to follow.
		HeroLife enemyLife = Widgets(new GameObject("EnemyLife").AddComponent<HeroLife>());
		enemyLife.transform.Find("lifeEffect0").gameObject.AddComponent<TweenScale>();
		Set(enemyLife, "IsPlayer", false);
		MPButton mp = Widgets(new GameObject("MPButton").AddComponent<MPButton>());
		foreach (UISprite level in mp.blueBar)
			level.enabled = false;
		Host.EndLayout();

		// At 6 MP the bar is ready to buy level 2 for 5 MP.
		Host.Run(6f);
		Assert.Equal("6", mp.info.text);
		Assert.True(mp.readyImage.enabled);
		Tap(mp);
		Assert.Equal(2, gameCore.GetComponent<MPGenerator>().CurrentMPLevel);
		Assert.True(mp.blueBar[1].enabled);
		Host.Step(0.02f);
		Assert.Equal("1", mp.info.text);
		Assert.False(mp.readyImage.enabled);

		// The life bar follows the hero and warns at 30 % or less.
		UIFilledSprite bar = life.transform.Find("lifeSprite0").GetComponent<UIFilledSprite>();
		units.SummonedHero.DealDamage(240);
		Host.Step(0.02f);
		Assert.Equal(0.2f, bar.fillAmount, 2);
		Assert.True(life.transform.Find("lifeAlertSprite0").GetComponent<UISprite>().enabled);
		Assert.Empty(Host.Exceptions);
	}
}
