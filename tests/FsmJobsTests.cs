// Tests of the game's PlayMaker actions doing their jobs on the FSM graphs a unit prefab or the battle scene holds.
using System.Reflection;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

public class FsmJobsTests
{
	// Sets a serialized field, as the engine's inspector does.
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
		throw new System.ArgumentException(field);
	}

	private static exSpriteAnimClip Clip(string name, float length, WrapMode mode)
	{
		return new exSpriteAnimClip(name, 5, length / 5, mode);
	}

	// A unit as its prefab holds it: sprite, clips, a kinematic body collider, its FSM and the character.
	private static T Unit<T>(string name, UnitOwner owner, float x, params exSpriteAnimClip[] clips) where T : Character
	{
		GameObject go = new GameObject(name);
		go.layer = owner == UnitOwner.Player ? 9 : 13;
		go.transform.position = new Vector3(x, 0, 0);
		go.AddComponent<exSprite>();
		go.AddComponent<exSpriteAnimation>().animations.AddRange(clips);
		go.AddComponent<BoxCollider>();
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<PlayMakerFSM>();
		T unit = go.AddComponent<T>();
		Set(unit, "unitOwner", owner);
		return unit;
	}

	// An attack whose reach is a trigger box in front of the unit.
	private static T Attack<T>(Character unit, float reach, float power, float interval) where T : Action
	{
		GameObject sight = new GameObject("Sight");
		sight.transform.parent = unit.transform;
		sight.layer = unit.gameObject.layer - 1;
		sight.transform.localPosition = new Vector3(reach / 2, 0, 0);
		BoxCollider box = sight.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(reach, 1, 1);
		T attack = unit.gameObject.AddComponent<T>();
		Set(attack, "AttackCollider", sight.AddComponent<PhysicsEventDispatcher>());
		attack.Power = power;
		attack.interval = interval;
		attack.numberOfCombo = 2;
		attack.hitEffects = new GameObject[0];
		attack.effectPrefabs = new GameObject[0];
		attack.sfxClips = new AudioClip[0];
		return attack;
	}

	// A scene with the Manager prefab and PopupRoot preloading the result popup; a new Hero1 profile; the
	// project's physics lets no side's sight see its own bodies.
	private static void Battle()
	{
		Layout.Start();
		Host.IgnoreLayerCollision(8, 9);
		Host.IgnoreLayerCollision(12, 13);
		Host.BeginLayout();
		GameObject popup = new GameObject("ResultPopup");
		popup.AddComponent<UIPanel>();
		ResultPopup result = popup.AddComponent<ResultPopup>();
		Set(result, "screenPlane", Child(popup, "ScreenPlane").AddComponent<UISprite>());
		Set(result, "resultTitleLabel", Child(popup, "Title").AddComponent<UILabel>());
		UILabel[] coins = new UILabel[6];
		for (int i = 0; i < coins.Length; i++)
			coins[i] = Child(popup, "Coins" + i).AddComponent<UILabel>();
		Set(result, "coinLabels", coins);
		TweenScaleWithBounce bounce = Child(popup, "Body").AddComponent<TweenScaleWithBounce>();
		bounce.enabled = false;
		Set(result, "animationObject", bounce);
		Child(bounce.gameObject, "OKButton").AddComponent<PopupConfirm>().popController = result;
		Host.RegisterPrefab(PopupManager.POPUP_RESOURCE_PATH + "ResultPopup", popup);
		new GameObject(PopupManager.POPUP_ROOT_NAME).AddComponent<PopupRoot>().preloadPopupList = new PopupController[] { result };
		Object.Instantiate(Resources.Load("Prefabs/Core/Manager")).name = "Manager";
		Host.EndLayout();
		Manager.UserProfileManager.RestoreDefaultProfile("Hero1");
	}

	// A tap, as NGUI sends it to the touched object.
	private static void Tap(GameObject button)
	{
		button.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		button.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		button.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}

	private static Fsm Graph(Component unit)
	{
		return unit.GetComponent<PlayMakerFSM>().Fsm;
	}

	private static FsmEvent E(string name)
	{
		return new FsmEvent(name);
	}

	// A melee unit: in reach it plays its combo clip, whose event lands the blow, then cools down until it may strike again.
	[Fact]
	public void AUnitInReachStrikesOnItsClipThenCoolsDownBeforeTheNextBlow()
	{
		Battle();
		Host.BeginLayout();
		Character goblin = Unit<Character>("Goblin", UnitOwner.Player, 0,
			Clip("Attack00", 0.5f, WrapMode.ClampForever).AddEvent(0.3f, "DoMeleeDamage"),
			Clip("Attack01", 0.5f, WrapMode.ClampForever).AddEvent(0.3f, "DoMeleeDamage"));
		MeleeAttack melee = Attack<MeleeAttack>(goblin, 1, 10, 1);
		Character orc = Unit<Character>("Orc", UnitOwner.Enemy, 0.8f);
		Fsm fsm = Graph(goblin);
		fsm.AddState("Check", new CheckTarget { meleeAttackEvent = E("MELEE"), cooldownEvent = E("COOL") });
		fsm.AddState("Melee", new PlayMeleeAttackAnimation { animName = "Attack", finishEvent = E("DONE") });
		fsm.AddState("Cool", new CoolDownMeleeAttack(), new CheckTarget { meleeAttackEvent = E("MELEE") });
		fsm.AddTransition("Check", "MELEE", "Melee");
		fsm.AddTransition("Check", "COOL", "Cool");
		fsm.AddTransition("Melee", "DONE", "Cool");
		fsm.AddTransition("Cool", "MELEE", "Melee");
		Host.EndLayout();

		Host.Run(0.6f);
		Assert.Equal(40, orc.Hp, 1);
		Assert.Equal("Cool", goblin.Fsm.ActiveStateName);
		Assert.Equal(1, melee.currentCombo);
		Host.Run(1.5f);
		Assert.Equal(30, orc.Hp, 1);
		Assert.Equal("Attack01", goblin.SpriteAnimation.GetCurrentAnimation().name);
		Assert.Empty(Host.Exceptions);
	}

	private static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// A unit prefab registered under its Resources path.
	private static void UnitPrefab<T>(string path) where T : Character
	{
		Host.RegisterPrefab(path, Unit<T>(path, UnitOwner.Player, 0, Clip("Idle", 1, WrapMode.Loop)).gameObject);
	}

	// The battle scene: "GameCore" with the managers and its FSM, the clock, the stage, the units' parents and
	// the prefabs of the hero and the portals.
	private static PlayMakerFSM BattleScene()
	{
		UnitPrefab<Hero>("Unit/Army/Hero/Hero1/A/Hero");
		UnitPrefab<Character>("Unit/Army/Creature/PortalA/PortalA");
		UnitPrefab<Character>("Unit/Enemy/PortalB/PortalB");
		UnitPrefab<Character>("Unit/Army/Creature/Tower/Tower");
		new GameObject("Timer").AddComponent<GameTimer>();
		SoundControl sound = new GameObject("SoundControl").AddComponent<SoundControl>();
		Set(sound, "CommonSFXList", new AudioClip[0]);
		Set(sound, "SFXList", new AudioClip[0]);
		BoxCollider stage = new GameObject("StageBG").AddComponent<BoxCollider>();
		stage.size = new Vector3(43, 10, 1);
		stage.center = new Vector3(19, 0, 0);
		new GameObject("StageBGPVP");
		GameObject units = new GameObject("Unit");
		Child(units, "Player");
		Child(units, "Enemy");
		Set(new GameObject("ProgressBar").AddComponent<ProgressBar>(), "waveBar", new GameObject("Bar").AddComponent<UIFilledSprite>());
		GameObject core = new GameObject("GameCore");
		core.AddComponent<MPGenerator>();
		core.AddComponent<LevelManager>();
		core.AddComponent<UnitManager>();
		core.AddComponent<EnvManager>();
		core.AddComponent<DropItemsManager>();
		core.AddComponent<ItemManager>();
		core.AddComponent<WaveResolver>();
		core.AddComponent<ReviveManager>();
		return core.AddComponent<PlayMakerFSM>();
	}

	private static FsmOwnerDefault Owner(string name)
	{
		return new FsmOwnerDefault { GameObject = GameObject.Find(name) };
	}

	// A fake rival as the lobby's random match sets it, and its heroes' prefabs.
	private static void FakeRival()
	{
		Manager.UserProfileManager.EnemyProfile = new PVPProfile(true, true);
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.FakePVP;
		foreach (string hero in new string[] { "Hero1", "Hero2", "Hero3" })
			UnitPrefab<Hero>("Unit/Army/Hero/" + hero + "/Fake/A/Hero");
	}

	// FakePVP: the stage waits for the rival's countdown before the GameCore FSM starts the match, and the fake
	// rival's own FSM stays off.
	[Fact]
	public void TheMatchStartsOnceTheStageIsReadyAndTheFakeRivalsCountdownHasRun()
	{
		Battle();
		Host.BeginLayout();
		FakeRival();
		PlayMakerFSM core = BattleScene();
		core.Fsm.AddState("Load", new LoadStage { sendEvent = E("READY") });
		core.Fsm.AddState("Play", new StartInGame { spawnTimerObject = Owner("Timer") });
		core.Fsm.AddTransition("Load", "READY", "Play");
		Host.EndLayout();

		Host.Run(2.5f);
		Assert.Equal("Load", core.ActiveStateName);
		Host.Run(1);
		Assert.Equal("Play", core.ActiveStateName);
		Assert.False(core.GetComponent<UnitManager>().SummonedEnemyHero.Fsm.enabled);
		Assert.Empty(Host.Exceptions);
	}

	// The GameCore FSM's end: a won stage shows its award, saves it with the next stage, and OK leaves for the map.
	[Fact]
	public void AWonStageShowsItsAwardSavesItAndOkLeavesForTheMap()
	{
		Battle();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		int coins = profile.Coins;
		Host.BeginLayout();
		PlayMakerFSM core = BattleScene();
		core.Fsm.AddState("Play");
		core.Fsm.AddState("Result", new EndGameResult { spawnTimerObject = Owner("Timer"), sendEvent = E("NEXT") });
		core.Fsm.AddState("GameEnd", new LoadStage());
		core.Fsm.AddGlobalTransition("GameCore/GAME_END", "Result");
		core.Fsm.AddTransition("Result", "NEXT", "GameEnd");
		Host.EndLayout();
		Host.Step(0.02f);

		core.GetComponent<LevelManager>().ProcessGameEnd(PlayerWinLose.Win);
		Host.Run(5);
		Assert.Equal("txt_Victory", GameObject.Find("Title").GetComponent<UILabel>().text);
		Assert.Equal("50", GameObject.Find("Coins0").GetComponent<UILabel>().text);
		UserProfile saved = new UserProfile(Manager.UserProfileManager, "Hero1");
		Assert.Equal(coins + 50, saved.Coins);
		Assert.Equal(2, saved.CurrentStage);

		Tap(GameObject.Find("OKButton"));
		Host.Run(4);
		Assert.Equal("MapSelection", Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
	}

	// FakePVP: a lost first match still pays its coins and, once, 3 gems; the end keeps the first four PVP item slots
	// and those still held, and goes back to the lobby in PVP.
	[Fact]
	public void AFakeRivalsFirstMatchPaysItsGemsOnceAndTheEndGoesBackToTheLobby()
	{
		Battle();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		int coins = profile.Coins, gems = profile.Gems;
		profile.SlotItemKey[1] = new System.Collections.Generic.List<string> { "CI07_MPPotion", "CI06_SuperArmorPotion",
			"CI02_SpeedPotion", "CI04_SummonCoolDown", "CI23_SkillSpeedUp", "CI24_FreezeSkill" };
		profile.InGameItemQty["CI23_SkillSpeedUp"] = 1;
		Host.BeginLayout();
		FakeRival();
		PlayMakerFSM core = BattleScene();
		core.Fsm.AddState("Play");
		core.Fsm.AddState("Result", new EndGameResult { spawnTimerObject = Owner("Timer"), sendEvent = E("NEXT") });
		core.Fsm.AddState("GameEnd", new LoadStage());
		core.Fsm.AddGlobalTransition("GameCore/GAME_END", "Result");
		core.Fsm.AddTransition("Result", "NEXT", "GameEnd");
		Host.EndLayout();
		Host.Step(0.02f);

		core.GetComponent<LevelManager>().ProcessGameEnd(PlayerWinLose.Lose);
		Host.Run(2);
		Assert.Equal("txt_YouLose", GameObject.Find("Title").GetComponent<UILabel>().text);
		Assert.Equal(coins + 50, profile.Coins);
		Assert.Equal(gems + 3, profile.Gems);
		Assert.False(Manager.UserProfileManager.FirstRandomMatch);

		Tap(GameObject.Find("OKButton"));
		Host.Run(4);
		Assert.Equal("Lobby", Application.loadedLevelName);
		Assert.Equal(GamePlayMode.PVP, Manager.UserProfileManager.GetSelectedProfile().GameMode);
		Assert.Equal(new string[] { "CI07_MPPotion", "CI06_SuperArmorPotion", "CI02_SpeedPotion", "CI04_SummonCoolDown", "CI23_SkillSpeedUp" },
			profile.SlotItemKey[1]);
		Assert.Empty(Host.Exceptions);
	}

	// A HUD button: an NGUI filled button with its icon, cooldown fill and label.
	private static GameObject Button(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<BoxCollider>();
		Child(go, "Icon").AddComponent<UISprite>();
		Child(go, "Fill").AddComponent<UIFilledSprite>();
		Child(go, "Label").AddComponent<UILabel>();
		go.AddComponent<UIFilledButton>();
		return go;
	}

	// The battle scene's HUD: four item slots under "ItemControl" and three skill buttons under "SkillControl", and
	// the GameCore FSM that waits for the stage, then sets them up and runs the item slots.
	private static PlayMakerFSM Hud()
	{
		GameObject items = new GameObject("ItemControl");
		for (int i = 3; i >= 0; i--)
			Button(items, "Item" + i).AddComponent<SlotItemButton>().buttonIndex = i;
		GameObject skills = new GameObject("SkillControl");
		for (int i = 2; i >= 0; i--)
			Button(skills, "Skill" + i).AddComponent<SkillButton>().buttonIndex = i;
		PlayMakerFSM core = BattleScene();
		core.Fsm.AddState("Load", new LoadStage { sendEvent = E("READY") });
		core.Fsm.AddState("Play", new ItemSetup(), new SkillSetup(), new ItemControl());
		core.Fsm.AddTransition("Load", "READY", "Play");
		return core;
	}

	private static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	// The HUD: the PVE item slots and the hero's skills come from the profile; slots beyond them are locked.
	[Fact]
	public void TheHudFillsTheItemSlotsAndSkillsFromTheProfileAndLocksTheRest()
	{
		Battle();
		Manager.UserProfileManager.GetSelectedProfile().InGameItemQty["CI06_SuperArmorPotion"] = 2;
		Host.BeginLayout();
		PlayMakerFSM core = Hud();
		Host.EndLayout();
		SlotItemButton[] items = GameObject.Find("ItemControl").GetComponentsInChildren<SlotItemButton>();
		SkillButton[] skills = GameObject.Find("SkillControl").GetComponentsInChildren<SkillButton>();
		Host.Run(0.1f);

		Assert.Equal("Play", core.ActiveStateName);
		string[] keys = { "CI07_MPPotion", "CI06_SuperArmorPotion", "CI17_RevivePotion" };
		string[] labels = { "0", "2", "0" };
		for (int i = 0; i < 3; i++)
		{
			SlotItemButton item = items[3 - i];
			Assert.Equal(keys[i], item.ItemKey);
			Assert.Equal(labels[i], item.FilledButton.Label.text);
		}
		Assert.Equal("icon_mppotion_off", Find<UISprite>("Item0/Icon").spriteName);
		Assert.Equal("icon_superarmorpotion", Find<UISprite>("Item1/Icon").spriteName);
		Assert.False(items[0].gameObject.active);
		Assert.Equal("icon_sp01_off", Find<UISprite>("Skill0/Icon").spriteName);
		Assert.Equal(0, Find<SkillButton>("Skill0").spIndex);
		Assert.False(skills[0].gameObject.active);
		Assert.False(skills[1].gameObject.active);
		Assert.Empty(Host.Exceptions);
	}

	// Tapping an item slot uses the item, counts it down and cools every slot for 3 s; the last one dims its slot.
	[Fact]
	public void TappingAnItemUsesItCountsItDownAndCoolsTheSlots()
	{
		Battle();
		Manager.UserProfileManager.GetSelectedProfile().InGameItemQty["CI07_MPPotion"] = 2;
		Manager.UserProfileManager.GetSelectedProfile().InGameItemQty["CI06_SuperArmorPotion"] = 1;
		Host.BeginLayout();
		Hud();
		Host.EndLayout();
		Host.Run(0.1f);
		SlotItemButton potion = Find<SlotItemButton>("Item0");

		Tap(potion.gameObject);
		Assert.Equal(5, MPGenerator.PlayerMP);
		Assert.Equal("1", potion.FilledButton.Label.text);
		Host.Run(2.5f);
		Tap(potion.gameObject);
		Assert.Equal(5, MPGenerator.PlayerMP);
		Assert.True(Find<UIFilledButton>("Item1").filling);

		Host.Run(0.6f);
		Tap(potion.gameObject);
		Assert.Equal(10, MPGenerator.PlayerMP);
		Assert.Equal("0", potion.FilledButton.Label.text);
		Assert.Equal(0, Manager.UserProfileManager.GetSelectedProfile().InGameItemQty["CI07_MPPotion"]);
		Assert.Equal("icon_mppotion_off", Find<UISprite>("Item0/Icon").spriteName);
		Assert.Empty(Host.Exceptions);
	}

	// Units march along their lane toward the other side, each kept inside the stage.
	[Fact]
	public void UnitsMarchTowardTheOtherSideAndStayOnTheStage()
	{
		Battle();
		Host.BeginLayout();
		BattleScene();
		Character goblin = Unit<Character>("Goblin", UnitOwner.Player, 40);
		Character orc = Unit<Character>("Orc", UnitOwner.Enemy, 10);
		Graph(goblin).AddState("Walk", new MoveCharacter());
		Graph(orc).AddState("Walk", new MoveCharacter());
		Host.EndLayout();

		Host.Run(1);
		Assert.Equal(40.5f, goblin.transform.position.x, 3);
		Assert.Equal(10 - 50 * 2 * 0.006f, orc.transform.position.x, 3);
		Assert.Empty(Host.Exceptions);
	}

	// The hero walks while the player holds a direction, facing it, and stands facing front again when released.
	[Fact]
	public void TheHeroWalksFacingTheHeldDirectionAndStandsOnRelease()
	{
		Battle();
		Host.BeginLayout();
		BattleScene();
		Hero hero = Unit<Hero>("Walker", UnitOwner.Player, 10);
		Fsm fsm = Graph(hero);
		fsm.AddState("Idle", new CheckNeedMove { yesOrNo = true, sendEvent = E("MOVE") });
		fsm.AddState("Walk", new MoveCharacter(), new RefreshCharacterDirection { resetOnExit = true },
			new CheckNeedMove { yesOrNo = false, sendEvent = E("STOP") });
		fsm.AddTransition("Idle", "MOVE", "Walk");
		fsm.AddTransition("Walk", "STOP", "Idle");
		Host.EndLayout();
		Host.Run(0.5f);
		Assert.Equal(10, hero.transform.position.x);

		// What the move pad's HeroControl sets while the left button is held.
		hero.MoveDirection = Character.Direction.Left;
		Host.Run(1);
		Assert.Equal(-1, hero.Sprite.scale.x);
		Assert.Equal(10 - 50 * 2 * 0.006f, hero.transform.position.x, 1);
		hero.MoveDirection = Character.Direction.None;
		Host.Run(0.1f);
		Assert.Equal("Idle", hero.Fsm.ActiveStateName);
		Assert.Equal(1, hero.Sprite.scale.x);
		Assert.Empty(Host.Exceptions);
	}

	// A heavy hit knocks a unit back by the hit's distance, inside the stage, until its knockdown clip ends.
	[Fact]
	public void AHeavyHitKnocksAUnitBackInsideTheStage()
	{
		Battle();
		Host.BeginLayout();
		BattleScene();
		Character orc = Unit<Character>("Orc", UnitOwner.Enemy, 10, Clip("Knockdown", 0.6f, WrapMode.ClampForever));
		Character goblin = Unit<Character>("Goblin", UnitOwner.Player, -4.5f, Clip("Knockdown", 0.6f, WrapMode.ClampForever));
		foreach (Character unit in new Character[] { orc, goblin })
		{
			Fsm fsm = Graph(unit);
			fsm.AddState("Stand");
			fsm.AddState("Knockback", new Knockback(), new PlaySpriteAnimation { animName = "Knockdown", finishEvent = E("DONE") });
			fsm.AddGlobalTransition("START_KNOCKDOWN", "Knockback");
			fsm.AddTransition("Knockback", "DONE", "Stand");
		}
		Host.EndLayout();
		Host.Step(0.02f);

		orc.DealDamage(10, 0, 2);
		goblin.DealDamage(10, 0, 2);
		Host.Run(0.5f);
		Assert.Equal("Knockback", orc.Fsm.ActiveStateName);
		Host.Run(0.2f);
		Assert.Equal("Stand", orc.Fsm.ActiveStateName);
		Assert.Equal(12, orc.transform.position.x, 1);
		Assert.Equal(-5.5f, goblin.transform.position.x, 3);
		Assert.Empty(Host.Exceptions);
	}

	// A killed unit reports its death at once, greys and fades out, and is gone after two seconds.
	[Fact]
	public void AKilledUnitReportsItsDeathFadesAndIsRemoved()
	{
		Battle();
		Host.BeginLayout();
		BattleScene();
		Character orc = Unit<Character>("Orc", UnitOwner.Enemy, 10);
		Graph(orc).AddState("Stand");
		Graph(orc).AddState("Dead", new GoToHell());
		Graph(orc).AddGlobalTransition(global::Unit.DEATH_EVENT_NAME, "Dead");
		Host.EndLayout();
		Host.Step(0.02f);
		int deaths = 0;
		orc.unitDeadEvent += delegate { deaths++; };

		orc.DealDamage(100);
		Assert.Equal(1, deaths);
		Host.Run(1.5f);
		Assert.True(orc.Sprite.color.a < 1);
		Host.Run(0.6f);
		Assert.True(orc == null);
		Assert.Empty(Host.Exceptions);
	}

	// At the match's end every unit still standing stops and idles; a dying one keeps its death clip.
	[Fact]
	public void AtTheEndUnitsStillStandingStopAndIdle()
	{
		Battle();
		Host.BeginLayout();
		PlayMakerFSM core = BattleScene();
		Character goblin = Unit<Character>("Goblin", UnitOwner.Player, 5, Clip("Idle", 1, WrapMode.Loop), Clip("Walk", 1, WrapMode.Loop));
		Character orc = Unit<Character>("Orc", UnitOwner.Enemy, 10, Clip("Walk", 1, WrapMode.Loop), Clip("Die", 1, WrapMode.ClampForever));
		foreach (Character unit in new Character[] { orc, goblin })
		{
			Fsm fsm = Graph(unit);
			fsm.AddState("Walk", new MoveCharacter(), new PlaySpriteAnimation { animName = "Walk" });
			fsm.AddState("Dead", new PlaySpriteAnimation { animName = "Die" });
			fsm.AddState("Over", new SetMoveDirection(), new Defeat());
			fsm.AddGlobalTransition(global::Unit.DEATH_EVENT_NAME, "Dead");
			fsm.AddGlobalTransition("GAME_OVER", "Over");
		}
		Host.EndLayout();
		Host.Run(0.5f);
		orc.DealDamage(100);
		Host.Step(0.02f);
		float x = goblin.transform.position.x;

		core.GetComponent<UnitManager>().GameFinish();
		Host.Run(0.5f);
		Assert.Equal(Character.Direction.None, goblin.MoveDirection);
		Assert.Equal("Idle", goblin.SpriteAnimation.GetCurrentAnimation().name);
		Assert.Equal(x, goblin.transform.position.x);
		Assert.Equal("Die", orc.SpriteAnimation.GetCurrentAnimation().name);
		Assert.Empty(Host.Exceptions);
	}

	// The tutorial FSM on "TutorialCore": it locks the HUD and resets MP, waits for the stage, asks the hero to walk
	// right with the left pad off, and at its end marks the tutorial passed and goes back to the main menu it came
	// from (the scene manager's last scene here).
	[Fact]
	public void TheTutorialLocksTheHudWaitsForTheStageWatchesTheWalkAndEnds()
	{
		Battle();
		Host.BeginLayout();
		PlayMakerFSM core = Hud();
		GameObject summons = new GameObject("SummonControl");
		SummonButton summon = Button(summons, "Summon0").AddComponent<SummonButton>();
		AutoHeroSummonButton auto = Button(new GameObject("AutoHero"), "Auto0").AddComponent<AutoHeroSummonButton>();
		auto.readyImage = Child(auto.gameObject, "Ready").AddComponent<UISprite>();
		GameObject tutorial = new GameObject("TutorialCore");
		TutorialObjectCollector collector = tutorial.AddComponent<TutorialObjectCollector>();
		collector.tutorialManager = new GameObject("TutorialManager").AddComponent<TutorialManager>();
		collector.gameCoreObject = core.gameObject;
		collector.unitManager = core.GetComponent<UnitManager>();
		collector.mpGenerator = core.GetComponent<MPGenerator>();
		collector.moveLeft = Button(summons, "Left").AddComponent<HeroControlButton>();
		collector.moveRight = Button(summons, "Right").AddComponent<HeroControlButton>();
		collector.mpButton = Button(summons, "MP").AddComponent<MPButton>();
		collector.mpButton.mpBar = Find<UIFilledSprite>("MP/Fill");
		collector.mpButton.info = Find<UILabel>("MP/Label");
		collector.mpButton.readyImage = Find<UISprite>("MP/Icon");
		collector.mpButton.blueBar = new UISprite[] { collector.mpButton.readyImage };
		PlayMakerFSM fsm = tutorial.AddComponent<PlayMakerFSM>();
		fsm.Fsm.AddState("Setup", new TutorialSetup(), new LoadTutorialStage { gameCoreObject = Owner("GameCore"), sendEvent = E("READY") });
		fsm.Fsm.AddState("Walk", new TutorialCheckingControl { tutorialChecking = TutorialManager.TutorialChecking.HERO_MOVE, sendEvent = E("DONE") });
		fsm.Fsm.AddState("End", new EndTutorial());
		fsm.Fsm.AddTransition("Setup", "READY", "Walk");
		fsm.Fsm.AddTransition("Walk", "DONE", "End");
		Host.EndLayout();
		Host.Run(0.1f);

		Assert.False(summon.gameObject.active);
		Assert.False(auto.gameObject.active);
		Assert.Equal(-1, summon.summonIndex);
		Assert.Equal(30, collector.mpGenerator.RequireMP);
		Assert.Equal("Walk", fsm.ActiveStateName);
		Assert.False(collector.moveLeft.collider.enabled);
		Assert.Equal(1000, collector.unitManager.SummonedHero.Defense);

		collector.unitManager.SummonedHero.transform.position = new Vector3(6.1f, 0, 0);
		Host.Run(0.1f);
		Assert.True(Manager.UserProfileManager.isPassedTutorial);
		Assert.True(PlayerPrefs.HasKey("FinishedTutorial"));
		Assert.True(collector.tutorialManager == null);
		Host.Run(4);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Scratch()
	{
		Battle();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		System.Console.WriteLine("EXC " + string.Join(",", profile.SlotItemKey[0]) + " | " + string.Join(",", profile.SelectedSP));
	}
}
