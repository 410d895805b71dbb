// Tests of the game's PlayMaker actions doing their jobs in the FSM graphs of unit prefabs, GameCore and TutorialCore.
using System.Collections.Generic;
using System.Globalization;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using static Layout;

public class FsmJobsTests
{

	private static FsmEvent E(string name)
	{
		return new FsmEvent(name);
	}

	private static FsmOwnerDefault Owner(string name)
	{
		return new FsmOwnerDefault { GameObject = GameObject.Find(name) };
	}

	// A clip of 5 frames that loops, or that plays once in the given time and holds its last frame.
	private static exSpriteAnimClip Clip(string name, float once = 0)
	{
		return new exSpriteAnimClip(name, 5, once > 0 ? once / 5 : 0.2f, once > 0 ? WrapMode.ClampForever : WrapMode.Loop);
	}

	// A unit as its prefab holds it: sprite, clips, a kinematic body on its side's layer and its FSM.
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

	private static Fsm Graph(Component unit)
	{
		return unit.GetComponent<PlayMakerFSM>().Fsm;
	}

	// Transitions written "From EVENT To".
	private static void Links(Fsm fsm, params string[] links)
	{
		foreach (string link in links)
		{
			string[] parts = link.Split(' ');
			fsm.AddTransition(parts[0], parts[1], parts[2]);
		}
	}

	// An attack whose reach is a trigger box in front of the unit, on its side's sight layer.
	private static T Attack<T>(Character unit, float reach, float power, float interval) where T : Action
	{
		GameObject sight = Child(unit.gameObject, "Sight");
		sight.layer = unit.gameObject.layer - 1;
		sight.transform.localPosition = new Vector3(reach / 2, 0, 0);
		BoxCollider box = sight.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(reach, 1, 1);
		T attack = unit.gameObject.AddComponent<T>();
		Set(attack, "AttackCollider", sight.AddComponent<PhysicsEventDispatcher>());
		attack.Power = power;
		attack.interval = interval;
		attack.numberOfCombo = 3;
		attack.hitEffects = attack.effectPrefabs = new GameObject[0];
		attack.sfxClips = new AudioClip[0];
		return attack;
	}

	// The Manager prefab and PopupRoot with the result popup, and a new Hero1 profile. No side's sight (layers 8, 12)
	// sees its own bodies (9, 13).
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

	private static void UnitPrefab<T>(string path) where T : Character
	{
		Host.RegisterPrefab(path, Unit<T>(path, UnitOwner.Player, 0, Clip("Idle")).gameObject);
	}

	// The battle scene: "GameCore" with the managers and its FSM, the clock, the sounds, the stage from x -2.5 to
	// 40.5, the units' parents and the unit prefabs it spawns.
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
		foreach (System.Type manager in new System.Type[] { typeof(MPGenerator), typeof(LevelManager), typeof(UnitManager),
			typeof(EnvManager), typeof(DropItemsManager), typeof(ItemManager), typeof(WaveResolver), typeof(ReviveManager) })
			core.AddComponent(manager);
		return core.AddComponent<PlayMakerFSM>();
	}

	// A fake rival as the lobby's random match sets it up, and its heroes' prefabs.
	private static void FakeRival()
	{
		Manager.UserProfileManager.EnemyProfile = new PVPProfile(true, true);
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.FakePVP;
		foreach (string hero in new string[] { "Hero1", "Hero2", "Hero3" })
			UnitPrefab<Hero>("Unit/Army/Hero/" + hero + "/Fake/A/Hero");
	}

	// GameCore's FSM: the stage load, the play, the match's end to the result, and its OK to "GameEnd".
	private static void MatchGraph(PlayMakerFSM core)
	{
		core.Fsm.AddState("Load", new LoadStage { sendEvent = E("READY") });
		core.Fsm.AddState("Play");
		core.Fsm.AddState("Result", new EndGameResult { spawnTimerObject = Owner("Timer"), sendEvent = E("NEXT") });
		core.Fsm.AddState("GameEnd", new LoadStage());
		core.Fsm.AddGlobalTransition("GameCore/GAME_END", "Result");
		Links(core.Fsm, "Load READY Play", "Result NEXT GameEnd");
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

	// The battle scene with four item slots and three skill buttons, laid out against their slot order.
	private static PlayMakerFSM Hud()
	{
		GameObject items = new GameObject("ItemControl");
		GameObject skills = new GameObject("SkillControl");
		for (int i = 3; i >= 0; i--)
		{
			Button(items, "Item" + i).AddComponent<SlotItemButton>().buttonIndex = i;
			if (i < 3)
				Button(skills, "Skill" + i).AddComponent<SkillButton>().buttonIndex = i;
		}
		return BattleScene();
	}

	// The GameCore FSM that waits for the stage, then sets up the HUD and runs the item slots.
	private static PlayMakerFSM HudGraph()
	{
		PlayMakerFSM core = Hud();
		core.Fsm.AddState("Load", new LoadStage { sendEvent = E("READY") });
		core.Fsm.AddState("Play", new ItemSetup(), new SkillSetup(), new ItemControl());
		core.Fsm.AddTransition("Load", "READY", "Play");
		return core;
	}

	// The clip's event lands the blow; the combo starts over once nothing is in reach.
	[Fact]
	public void AUnitInReachStrikesOnItsClipThenCoolsDownBeforeTheNextBlow()
	{
		Battle();
		Host.BeginLayout();
		Character goblin = Unit<Character>("Goblin", UnitOwner.Player, 0,
			Clip("Attack00", 0.5f).AddEvent(0.3f, "DoMeleeDamage"),
			Clip("Attack01", 0.5f).AddEvent(0.3f, "DoMeleeDamage"));
		MeleeAttack melee = Attack<MeleeAttack>(goblin, 1, 10, 1);
		Character orc = Unit<Character>("Orc", UnitOwner.Enemy, 0.8f);
		Fsm fsm = Graph(goblin);
		fsm.AddState("Check", new CheckTarget { meleeAttackEvent = E("MELEE"), cooldownEvent = E("COOL") });
		fsm.AddState("Melee", new PlayMeleeAttackAnimation { animName = "Attack", finishEvent = E("DONE") });
		fsm.AddState("Cool", new CoolDownMeleeAttack(), new CheckTarget { meleeAttackEvent = E("MELEE"), noTargetsEvent = E("NONE") });
		fsm.AddState("Walk", new ResetMeleeCombo());
		Links(fsm, "Check MELEE Melee", "Check COOL Cool", "Melee DONE Cool", "Cool MELEE Melee", "Cool NONE Walk");
		Host.EndLayout();

		Host.Run(0.6f);
		Assert.Equal(40, orc.Hp, 1);
		Assert.Equal("Cool", goblin.Fsm.ActiveStateName);
		Host.Run(1.5f);
		Assert.Equal(30, orc.Hp, 1);
		Assert.Equal("Attack01", goblin.SpriteAnimation.GetCurrentAnimation().name);
		Assert.Equal(2, melee.currentCombo);

		orc.transform.position = new Vector3(5, 0, 0);
		Host.Run(1.5f);
		Assert.Equal("Walk", goblin.Fsm.ActiveStateName);
		Assert.Equal(0, melee.currentCombo);
		Assert.Empty(Host.Exceptions);
	}

	// Killed mid-swing, a fighter whose attack state stops its combo clip on exit lands no blow from that clip.
	[Fact]
	public void AFighterKilledMidSwingLandsNoBlow()
	{
		Battle();
		Host.BeginLayout();
		Character goblin = Unit<Character>("Goblin", UnitOwner.Player, 0, Clip("Attack00", 0.5f).AddEvent(0.3f, "DoMeleeDamage"));
		Attack<MeleeAttack>(goblin, 2, 10, 1);
		Character archer = Unit<Character>("Archer", UnitOwner.Player, 0, Clip("Shoot00", 0.5f).AddEvent(0.3f, "DoRangedDamage"));
		Attack<RangedAttack>(archer, 2, 10, 1);
		Character orc = Unit<Character>("Orc", UnitOwner.Enemy, 0.8f);
		Graph(goblin).AddState("Melee", new PlayMeleeAttackAnimation { animName = "Attack", stopOnExit = true });
		Graph(archer).AddState("Shoot", new PlayRangedAttackAnimation { animName = "Shoot", stopOnExit = true });
		foreach (Character unit in new Character[] { goblin, archer })
		{
			Graph(unit).AddState("Dead", new GoToHell());
			Graph(unit).AddGlobalTransition(global::Unit.DEATH_EVENT_NAME, "Dead");
		}
		Host.EndLayout();

		Host.Run(0.1f);
		goblin.DealDamage(1000);
		archer.DealDamage(1000);
		Host.Run(0.4f);
		Assert.Equal(50, orc.Hp);
		Assert.Empty(Host.Exceptions);
	}

	// A healer's cast heals the first wounded ally in its reach that is alive, not one dying there. A player's healing
	// reach is on the enemy's sight layer, so that it sees its own side's bodies.
	[Fact]
	public void AHealersCastPassesOverADyingAllyToHealAWoundedOne()
	{
		Battle();
		Host.BeginLayout();
		Character dying = Unit<Character>("Dying", UnitOwner.Player, 0.5f, Clip("Die", 1));
		Character knight = Unit<Character>("Knight", UnitOwner.Player, 1);
		Character healer = Unit<Character>("Healer", UnitOwner.Player, 0, Clip("Cast", 0.5f).AddEvent(0.3f, "Heal"));
		Attack<HealingSpell>(healer, 2, 10, 1).transform.Find("Sight").gameObject.layer = 12;
		Graph(healer).AddState("Cast", new PlaySpriteAnimation { animName = "Cast" });
		Graph(dying).AddState("Stand");
		Graph(dying).AddState("Dead", new PlaySpriteAnimation { animName = "Die" });
		Graph(dying).AddGlobalTransition(global::Unit.DEATH_EVENT_NAME, "Dead");
		Host.EndLayout();

		Host.Run(0.1f);
		dying.DealDamage(1000);
		Host.Run(0.4f);
		Assert.Equal(60, knight.Hp);
		Assert.Empty(Host.Exceptions);
	}

	// A building shows damage below half its HP, then the half-broken look, and its whole look again once healed.
	[Fact]
	public void ABuildingShowsItsDamageBelowHalfItsHpAndRecoversWhenHealed()
	{
		Battle();
		Host.BeginLayout();
		Character portal = Unit<Character>("Portal", UnitOwner.Enemy, 0, Clip("Idle"),
			Clip("Damage", 0.5f), Clip("Half"));
		exSpriteAnimation look = portal.GetComponent<exSpriteAnimation>();
		look.defaultAnimation = look.animations[0];
		Graph(portal).AddState("Stand", new UpdateAppearance());
		Host.EndLayout();
		Host.Step(0.02f);

		portal.DealDamage(10);
		Host.Step(0.02f);
		Assert.Equal("Damage", look.GetCurrentAnimation().name);
		Host.Run(0.6f);
		Assert.Equal("Half", look.GetCurrentAnimation().name);
		portal.HealDamage(20);
		Host.Step(0.02f);
		Assert.Equal("Idle", look.GetCurrentAnimation().name);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AWonStageShowsItsAwardSavesItAndOkLeavesForTheMap()
	{
		Battle();
		int coins = Manager.UserProfileManager.GetSelectedProfile().Coins;
		Host.BeginLayout();
		PlayMakerFSM core = BattleScene();
		MatchGraph(core);
		Host.EndLayout();
		Host.Step(0.02f);

		core.GetComponent<LevelManager>().ProcessGameEnd(PlayerWinLose.Win);
		Host.Run(5);
		Assert.Equal("txt_Victory", Find<UILabel>("Title").text);
		Assert.Equal("50", Find<UILabel>("Coins0").text);
		UserProfile saved = new UserProfile(Manager.UserProfileManager, "Hero1");
		Assert.Equal(coins + 50, saved.Coins);
		Assert.Equal(2, saved.CurrentStage);

		Tap("OKButton");
		Host.Run(4);
		Assert.Equal("MapSelection", Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
	}

	// A replayed stage on a device whose numbers use a decimal comma: the award is scaled by the replay factor 0.5.
	[Fact]
	public void AReplayedStageWonOnADecimalCommaDeviceAwardsItsReplayShare()
	{
		CultureInfo device = CultureInfo.CurrentCulture;
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
		try
		{
			Battle();
			UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
			profile.LevelProgress[1] = 2;
			int coins = profile.Coins;
			Host.BeginLayout();
			PlayMakerFSM core = BattleScene();
			MatchGraph(core);
			Host.EndLayout();
			Host.Step(0.02f);

			core.GetComponent<LevelManager>().ProcessGameEnd(PlayerWinLose.Win);
			Host.Run(5);
			Assert.Equal("25", Find<UILabel>("Coins0").text);
			Assert.Equal(coins + 25, new UserProfile(Manager.UserProfileManager, "Hero1").Coins);
			Assert.Empty(Host.Exceptions);
		}
		finally
		{
			CultureInfo.CurrentCulture = device;
		}
	}

	// FakePVP: the match starts after the rival's countdown, with the fake rival's own FSM off; a loss pays 50 coins;
	// the way out keeps the first four PVP item slots and those still held.
	[Fact]
	public void AFakeRivalsMatchStartsAfterItsCountdownPaysItsGemsOnceAndGoesBackToTheLobby()
	{
		Battle();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		int coins = profile.Coins, gems = profile.Gems;
		string[] slots = { "CI07_MPPotion", "CI06_SuperArmorPotion", "CI02_SpeedPotion", "CI04_SummonCoolDown", "CI23_SkillSpeedUp", "CI24_FreezeSkill" };
		profile.SlotItemKey[1] = new List<string>(slots);
		profile.InGameItemQty["CI24_FreezeSkill"] = 1;
		Host.BeginLayout();
		FakeRival();
		PlayMakerFSM core = BattleScene();
		MatchGraph(core);
		Host.EndLayout();
		Host.Run(2.5f);
		Assert.Equal("Load", core.ActiveStateName);
		Host.Run(1);
		Assert.Equal("Play", core.ActiveStateName);
		Assert.False(core.GetComponent<UnitManager>().SummonedEnemyHero.Fsm.enabled);

		core.GetComponent<LevelManager>().ProcessGameEnd(PlayerWinLose.Lose);
		Host.Run(2);
		Assert.Equal("txt_YouLose", Find<UILabel>("Title").text);
		Assert.Equal(coins + 50, profile.Coins);
		Assert.Equal(gems + 3, profile.Gems);
		Assert.False(Manager.UserProfileManager.FirstRandomMatch);

		Tap("OKButton");
		Host.Run(4);
		Assert.Equal("Lobby", Application.loadedLevelName);
		Assert.Equal(GamePlayMode.PVP, profile.GameMode);
		Assert.Equal(new string[] { slots[0], slots[1], slots[2], slots[3], slots[5] }, profile.SlotItemKey[1]);
		Assert.Empty(Host.Exceptions);
	}

	// The rival's speed potion, as the host uses it when the rival's request arrives, speeds up the rival's side only.
	[Fact]
	public void TheRivalsSpeedPotionSpeedsUpTheRivalsSideAndNotThePlayers()
	{
		Battle();
		Manager.UserProfileManager.GetSelectedProfile().InGameItemQty["CI02_SpeedPotion"] = 1;
		Host.BeginLayout();
		FakeRival();
		PlayMakerFSM core = BattleScene();
		MatchGraph(core);
		Host.EndLayout();
		Host.Run(3.5f);
		UnitManager units = core.GetComponent<UnitManager>();
		float speed = units.SummonedHero.MoveSpeed, rivalSpeed = units.SummonedEnemyHero.MoveSpeed;

		Assert.True(core.GetComponent<ItemManager>().UseSlotItem("CI02_SpeedPotion", Utils.Hash(ItemArgsKey.EventSender, EventSender.Client)));
		Host.Run(1);
		Assert.Equal(speed, units.SummonedHero.MoveSpeed);
		Assert.Equal(rivalSpeed * 1.5f, units.SummonedEnemyHero.MoveSpeed);
		Assert.Empty(Host.Exceptions);
	}

	// The PVE item slots and the hero's skills come from the profile in slot order, the rest locked; a tapped item is
	// used and counted down, every slot then cools for 3 s, and the last one dims its slot.
	[Fact]
	public void TheHudComesFromTheProfileAndATappedItemIsUsedCountedDownAndCoolsTheSlots()
	{
		Battle();
		Manager.UserProfileManager.GetSelectedProfile().InGameItemQty["CI07_MPPotion"] = 2;
		Manager.UserProfileManager.GetSelectedProfile().InGameItemQty["CI06_SuperArmorPotion"] = 3;
		Host.BeginLayout();
		HudGraph();
		Host.EndLayout();
		SlotItemButton[] items = GameObject.Find("ItemControl").GetComponentsInChildren<SlotItemButton>();
		SkillButton[] skills = GameObject.Find("SkillControl").GetComponentsInChildren<SkillButton>();
		Host.Run(0.1f);
		Assert.Equal(new string[] { null, "CI17_RevivePotion", "CI06_SuperArmorPotion", "CI07_MPPotion" },
			System.Array.ConvertAll(items, b => b.ItemKey));
		Assert.Equal("3", Find<UILabel>("Item1/Label").text);
		Assert.Equal("icon_superarmorpotion", Find<UISprite>("Item1/Icon").spriteName);
		Assert.False(items[0].gameObject.active);
		Assert.Equal("icon_sp01_off", Find<UISprite>("Skill0/Icon").spriteName);
		Assert.False(skills[0].gameObject.active || skills[1].gameObject.active);

		Tap("Item0");
		Assert.Equal(5, MPGenerator.PlayerMP);
		Assert.Equal("1", Find<UILabel>("Item0/Label").text);
		Host.Run(2.5f);
		Tap("Item0");
		Assert.Equal(5, MPGenerator.PlayerMP);
		Assert.True(Find<UIFilledButton>("Item1").filling);
		Host.Run(0.6f);
		Tap("Item0");
		Assert.Equal(10, MPGenerator.PlayerMP);
		Assert.Equal(0, Manager.UserProfileManager.GetSelectedProfile().InGameItemQty["CI07_MPPotion"]);
		Assert.Equal("icon_mppotion_off", Find<UISprite>("Item0/Icon").spriteName);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheHeroWalksFacingTheHeldDirectionAndStandsOnRelease()
	{
		Battle();
		Host.BeginLayout();
		BattleScene();
		Hero hero = Unit<Hero>("Walker", UnitOwner.Player, 10);
		Fsm fsm = Graph(hero);
		fsm.AddState("Idle", new CheckNeedMove { yesOrNo = true, sendEvent = E("MOVE") });
		fsm.AddState("Walk", new MoveCharacter(), new RefreshCharacterDirection(),
			new CheckNeedMove { yesOrNo = false, sendEvent = E("STOP") });
		Links(fsm, "Idle MOVE Walk", "Walk STOP Idle");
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

	// A hidden unit takes the invisible branch and waits a random 1 to 2 s; a shown renderer takes the visible one.
	[Fact]
	public void AHiddenUnitWaitsItsRandomDelayAndAShownOneGoesOn()
	{
		Battle();
		Host.BeginLayout();
		Character orc = Unit<Character>("Orc", UnitOwner.Enemy, 0);
		orc.gameObject.AddComponent<MeshRenderer>();
		Fsm fsm = Graph(orc);
		fsm.AddState("Unit", new CheckUnitVisibility { visibleEvent = E("SEEN"), invisibleEvent = E("HIDDEN") });
		fsm.AddState("Wait", new CountdownAction { minTime = 1, maxTime = 2, sendEvent = E("AGAIN") });
		fsm.AddState("Sprite", new CheckVisibility { visibleEvent = E("SEEN"), invisibleEvent = E("HIDDEN") });
		fsm.AddState("Seen");
		Links(fsm, "Unit HIDDEN Wait", "Wait AGAIN Sprite", "Sprite SEEN Seen");
		Host.EndLayout();
		orc.IsVisible = false;
		Host.Run(0.9f);
		Assert.Equal("Wait", orc.Fsm.ActiveStateName);
		Host.Run(1.2f);
		Assert.Equal("Seen", orc.Fsm.ActiveStateName);
		Assert.Empty(Host.Exceptions);
	}

	// Knocked back by the hit's distance, inside the stage, until the knockdown clip ends.
	[Fact]
	public void AHeavyHitKnocksAUnitBackInsideTheStage()
	{
		Battle();
		Host.BeginLayout();
		BattleScene();
		Character orc = Unit<Character>("Orc", UnitOwner.Enemy, 10, Clip("Knockdown", 0.6f));
		Character goblin = Unit<Character>("Goblin", UnitOwner.Player, -4.5f, Clip("Knockdown", 0.6f));
		foreach (Character unit in new Character[] { orc, goblin })
		{
			Graph(unit).AddState("Stand");
			Graph(unit).AddState("Knockback", new Knockback(), new PlaySpriteAnimation { animName = "Knockdown", finishEvent = E("DONE") });
			Graph(unit).AddGlobalTransition("START_KNOCKDOWN", "Knockback");
			Graph(unit).AddTransition("Knockback", "DONE", "Stand");
		}
		Host.EndLayout();
		Host.Step(0.02f);

		orc.DealDamage(10, 0, 2);
		goblin.DealDamage(10, 0, 2);
		Host.Run(0.7f);
		Assert.Equal("Stand", orc.Fsm.ActiveStateName);
		Assert.Equal(12, orc.transform.position.x, 1);
		Assert.Equal(-5.5f, goblin.transform.position.x, 3);
		Assert.Empty(Host.Exceptions);
	}

	// Units march toward the other side inside the stage; a killed one reports its death, fades and is gone after 2 s;
	// at the end those still standing stop and idle, while a dying one keeps its death clip.
	[Fact]
	public void UnitsMarchAKilledOneFadesAwayAndAtTheEndTheOthersStopAndIdle()
	{
		Battle();
		Host.BeginLayout();
		PlayMakerFSM core = BattleScene();
		Character goblin = Unit<Character>("Goblin", UnitOwner.Player, 40.3f, Clip("Idle"), Clip("Walk"));
		Character orc = Unit<Character>("Orc", UnitOwner.Enemy, 10, Clip("Idle"), Clip("Walk"), Clip("Die", 1));
		foreach (Character unit in new Character[] { orc, goblin })
		{
			Graph(unit).AddState("Walk", new MoveCharacter(), new PlaySpriteAnimation { animName = "Walk" });
			Graph(unit).AddState("Dead", new PlaySpriteAnimation { animName = "Die" }, new GoToHell());
			Graph(unit).AddState("Over", new SetMoveDirection(), new Defeat());
			Graph(unit).AddGlobalTransition(global::Unit.DEATH_EVENT_NAME, "Dead");
			Graph(unit).AddGlobalTransition("GAME_OVER", "Over");
		}
		Host.EndLayout();
		Host.Run(0.5f);
		Assert.Equal(40.5f, goblin.transform.position.x);
		Assert.Equal(10 - 25 * 2 * 0.006f, orc.transform.position.x, 3);
		int deaths = 0;
		orc.unitDeadEvent += delegate { deaths++; };

		orc.DealDamage(100);
		Assert.Equal(1, deaths);
		Host.Step(0.02f);
		core.GetComponent<UnitManager>().GameFinish();
		Host.Run(0.5f);
		Assert.Equal(Character.Direction.None, goblin.MoveDirection);
		Assert.Equal("Idle", goblin.SpriteAnimation.GetCurrentAnimation().name);
		Assert.Equal("Die", orc.SpriteAnimation.GetCurrentAnimation().name);
		Host.Run(1);
		Assert.True(orc.Sprite.color.a < 1);
		Host.Run(0.6f);
		Assert.True(orc == null);
		Assert.Empty(Host.Exceptions);
	}

	// A fighter's prefab: it walks its MoveDirection (a hero's is the move pad's, others march) and strikes what comes
	// in its reach.
	private static T Fighter<T>(string path, UnitOwner owner) where T : Character
	{
		T unit = Unit<T>(path, owner, 0, Clip("Idle"), Clip("Die", 0.5f));
		for (int i = 0; i < 3; i++)
			unit.GetComponent<exSpriteAnimation>().animations.Add(Clip("Attack0" + i, 0.4f).AddEvent(0.2f, "DoMeleeDamage"));
		Attack<MeleeAttack>(unit, 1.5f, 10, 0.5f);
		Fsm fsm = Graph(unit);
		fsm.AddState("Idle", new MoveCharacter(), new CheckTarget { meleeAttackEvent = E("MELEE"), cooldownEvent = E("COOL") });
		fsm.AddState("Melee", new PlayMeleeAttackAnimation { animName = "Attack", finishEvent = E("DONE") });
		fsm.AddState("Cool", new CoolDownMeleeAttack(), new CheckTarget { meleeAttackEvent = E("MELEE"), noTargetsEvent = E("NONE") });
		fsm.AddState("Dead", new PlaySpriteAnimation { animName = "Die" }, new GoToHell());
		fsm.AddGlobalTransition(global::Unit.DEATH_EVENT_NAME, "Dead");
		Links(fsm, "Idle MELEE Melee", "Idle COOL Cool", "Melee DONE Cool", "Cool MELEE Melee", "Cool NONE Idle");
		Host.RegisterPrefab(path, unit.gameObject);
		return unit;
	}

	// An item's prefab: its sprite and count, a trigger box, and its FSM, which fades it out once the hero picks it.
	private static void ItemPrefab<T>(string path) where T : Item
	{
		GameObject go = new GameObject(path);
		go.AddComponent<exSprite>();
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.AddComponent<Rigidbody>().isKinematic = true;
		Child(go, "Count").AddComponent<exSpriteFont>();
		Fsm fsm = go.AddComponent<PlayMakerFSM>().Fsm;
		fsm.AddState("Idle");
		fsm.AddState("Picked", new FadeOutItem());
		fsm.AddGlobalTransition("Item/HERO_PICKED", "Picked");
		go.AddComponent<T>();
		Host.RegisterPrefab(path, go);
	}

	// The tutorial manager's prefab: its panel, camera, arrow and pointer, and its dialog popup.
	private static TutorialManager TutorialPrefab()
	{
		TutorialManager tutorial = Add<TutorialManager>(null, "TutorialManager");
		Set(tutorial, "tutorialPanel", Add<UIPanel>(tutorial.gameObject, "Panel"));
		Set(tutorial, "tutorialObjects", new GameObject[0]);
		Set(tutorial, "arrow", Add<UISprite>(tutorial.gameObject, "Arrow"));
		Set(tutorial, "pointer", Add<UISprite>(tutorial.gameObject, "Pointer"));
		Add<Camera>(tutorial.gameObject, "Camera");
		DialogPopup dialog = Add<UIPanel>(tutorial.gameObject, "DialogPopup").gameObject.AddComponent<DialogPopup>();
		foreach (string sprite in new string[] { "screenPlane", "tutorSprite" })
			Set(dialog, sprite, Add<UISprite>(dialog.gameObject, sprite));
		Set(dialog, "message", Add<UILabel>(dialog.gameObject, "Message"));
		UIImageButton next = Add<UIImageButton>(dialog.gameObject, "Next");
		next.target = next.gameObject.AddComponent<UISprite>();
		Set(dialog, "nextButton", next);
		Set(dialog, "nextButtonLabel", Add<UILabel>(next.gameObject, "Label"));
		Set(dialog, "dialogBox", Add<TweenPosition>(dialog.gameObject, "Box"));
		tutorial.dialogPopup = dialog;
		Host.RegisterPrefab("Prefabs/TutorialManager", tutorial.gameObject);
		return tutorial;
	}

	// The battle scene as the tutorial plays it: the HUD, the move pad, the MP button, and "TutorialCore" whose graph
	// runs the setup and the stage wait, then each section's dialog before its step, and the end.
	private static void TutorialScene()
	{
		Hud();
		Fighter<Hero>("Unit/Army/Hero/Hero1/A/Hero", UnitOwner.Player);
		Fighter<Character>("Unit/Enemy/Goblin/Goblin", UnitOwner.Enemy);
		Fighter<Character>("Unit/Enemy/Hilgave/Hilgave", UnitOwner.Enemy);
		Fighter<Character>("Unit/Army/Creature/Trump/Trump", UnitOwner.Player);
		Character portal = Unit<Character>("PortalB", UnitOwner.Enemy, 0);
		portal.GetComponent<BoxCollider>().size = new Vector3(1, 6, 4);
		Graph(portal).AddState("Stand");
		Graph(portal).AddState("Dead", new GoToHell());
		Graph(portal).AddGlobalTransition(global::Unit.DEATH_EVENT_NAME, "Dead");
		Host.RegisterPrefab("Unit/Enemy/PortalB/PortalB", portal.gameObject);
		ItemPrefab<Coins>("Item/Coins");
		ItemPrefab<MPPotion>("Item/CI07");
		exSpriteAnimation skill = Add<exSpriteAnimation>(null, "SP01");
		skill.animations.Add(skill.defaultAnimation = Clip("SP01", 0.5f));
		Host.RegisterPrefab("Unit/Army/Hero/Hero1/A/SP01", skill.gameObject.AddComponent<SpecialAttack>().gameObject);
		Button(new GameObject("SummonControl"), "Summon0").AddComponent<SummonButton>().label = Find<UILabel>("Summon0/Label");
		AutoHeroSummonButton auto = Button(new GameObject("AutoHero"), "Auto0").AddComponent<AutoHeroSummonButton>();
		auto.readyImage = Child(auto.gameObject, "Ready").AddComponent<UISprite>();
		GameObject pads = new GameObject("Pads");
		Button(pads, "Left").AddComponent<HeroControlButton>();
		Button(pads, "Right").AddComponent<HeroControlButton>().isLeftButton = false;
		MPButton mp = Button(pads, "MP").AddComponent<MPButton>();
		mp.mpBar = Find<UIFilledSprite>("MP/Fill");
		mp.info = Find<UILabel>("MP/Label");
		mp.readyImage = Find<UISprite>("MP/Icon");
		mp.blueBar = new UISprite[] { mp.readyImage, mp.readyImage };
		Set(Add<PauseButton>(pads, "Pause"), "pauseImage", Add<UISprite>(pads, "PauseImage"));
		InGameSwitchButton swap = Add<InGameSwitchButton>(pads, "Switch");
		Set(swap, "skillsTween", Add<TweenPosition>(swap.gameObject, "Skills"));
		Set(swap, "summonTween", Add<TweenPosition>(swap.gameObject, "Summons"));
		Set(Add<ItemPanel>(pads, "ItemPanel"), "panelTweenPosition", Add<TweenPosition>(pads, "ItemPanelTween"));
		Add<CameraMove>(null, "MainCamera");
		TutorialObjectCollector collector = Add<TutorialObjectCollector>(null, "TutorialCore");
		Fsm fsm = Graph(collector.gameObject.AddComponent<PlayMakerFSM>());
		fsm.AddState("Setup", new TutorialSetup(), new LoadTutorialStage { gameCoreObject = Owner("GameCore"), sendEvent = E("READY") });
		string last = "Setup READY";
		TutorialManager.TutorialChecking[] steps = (TutorialManager.TutorialChecking[])System.Enum.GetValues(typeof(TutorialManager.TutorialChecking));
		for (int section = 1; section < steps.Length; section++)
		{
			fsm.AddState("Dialog" + section, new TutorialDialog { tutorialSection = section, sendEvent = E("CLOSED") });
			fsm.AddState("Step" + section, new TutorialCheckingControl { tutorialChecking = steps[section], sendEvent = E("PASSED") },
				new HeroControl { unitMgrObject = Owner("GameCore") }, new SummonControl { unitMgrObject = Owner("GameCore") });
			Links(fsm, last + " Dialog" + section, "Dialog" + section + " CLOSED Step" + section);
			last = "Step" + section + " PASSED";
		}
		fsm.AddState("End", new EndTutorial());
		Links(fsm, last + " End");
	}

	// A first play of the tutorial, from the opening's end: each section's dialog, then its step passed by the
	// player's own input, and at the end the map.
	[Fact]
	public void AFirstPlayGoesThroughEachTutorialStepByThePlayersInputAndThenToTheMap()
	{
		Battle();
		Host.BeginLayout();
		TutorialManager prefab = TutorialPrefab();
		Host.EndLayout();
		Host.RegisterScene("OP_slayer", delegate { Add<SoundControl>(null, "SoundControl"); });
		Host.RegisterScene("CoreGame", TutorialScene);
		Manager.SceneManager.LoadScene(Scene.OP_Slayer);
		Host.Run(1.5f);
		// The opening, once its scene's sounds have started.
		Host.BeginLayout();
		Add<Animation>(null, "Opening").gameObject.AddComponent<OpeningEventListener>().tutorialManager = prefab.gameObject;
		Host.EndLayout();
		GameObject.Find("Opening").SendMessage("AnimationEnd");
		Host.Run(4);
		Assert.Empty(Host.Exceptions);
		Assert.Equal("CoreGame", Application.loadedLevelName);
		PlayMakerFSM tutorial = Find<PlayMakerFSM>("TutorialCore");
		UnitManager units = Find<UnitManager>("GameCore");
		DropItemsManager drops = Find<DropItemsManager>("GameCore");
		Localization text = Localization.instance;
		// Each section's dialog, once the step before it is passed (within 40 s): its text (the first greets the hero
		// by name), then Next closes it and its step begins.
		System.Action<int> dialog = delegate (int section)
		{
			for (float t = 0; t < 40 && tutorial.ActiveStateName != "Dialog" + section; t += 0.1f)
				Host.Run(0.1f);
			Host.Run(0.2f);
			Assert.Equal("Dialog" + section, tutorial.ActiveStateName);
			PopupController popup = Manager.PopupManager.GetPopupByType(PopupType.Tutorial);
			string message = text.Get("txt_Tutorial" + section.ToString("00"));
			Assert.Equal(section == 1 ? string.Format(message, text.Get("txt_Hero01Name")) : message, popup.transform.Find("Message").GetComponent<UILabel>().text);
			popup.SendMessage("NextPressed");
			Host.Run(0.1f);
		};
		// The right pad held until the step is passed.
		System.Action walk = delegate
		{
			string step = tutorial.ActiveStateName;
			GameObject.Find("Right").SendMessage("OnPress", true);
			for (float t = 0; t < 40 && tutorial.ActiveStateName == step; t += 0.1f)
				Host.Run(0.1f);
			GameObject.Find("Right").SendMessage("OnPress", false);
		};
		dialog(1);
		TutorialManager manager = tutorial.GetComponent<TutorialObjectCollector>().tutorialManager;
		Assert.True(manager.transform.Find("Pointer").GetComponent<UISprite>().enabled);
		walk();
		dialog(2);
		Assert.Equal("T2_T01_Goblin", manager.enemy.name);
		dialog(3);
		walk();
		dialog(4);
		Assert.Equal("T4_T02_Hilgave", manager.enemy.name);
		dialog(5);
		Assert.True(units.SummonedHero.Hp < units.SummonedHero.MaxHp);
		Tap("Skill0");
		dialog(6);
		// The hero fells the rival where it stands and takes its coins.
		dialog(7);
		Assert.Equal("T6_T01_Goblin", manager.enemy.name);
		Assert.Equal(1, drops.CollectedCoins);
		Tap("Summon0");
		dialog(8);
		Assert.Equal("Trump", manager.ally.SummonKey);
		// The ally fells the goblin, which drops an MP potion.
		dialog(9);
		walk();
		dialog(10);
		Assert.Equal(new string[] { "CI07_MPPotion" }, drops.PickedList.ToArray());
		Tap("Item0");
		dialog(11);
		Tap("MP");
		dialog(12);
		Assert.Equal(1, Find<MPGenerator>("GameCore").CurrentMPLevel);
		Assert.True(manager.transform.Find("Arrow").GetComponent<UISprite>().enabled);
		walk();
		Assert.True(manager == null);
		Host.Run(6);
		Assert.True(Manager.UserProfileManager.isPassedTutorial);
		Assert.Equal("MapSelection", Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
	}
}
