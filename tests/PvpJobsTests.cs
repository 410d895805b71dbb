// Tests of the versus jobs: the player's game (its Manager, scenes and popups laid out as the engine's assets
// hold them) meets a rival, a second client of the game's PhotonNetworkManager that the test drives as the
// other player's game would, sending the game's own messages.
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using static Layout;

public class PvpJobsTests
{
	private PhotonNetworkManager rival;
	private PVPProfile rivalProfile;
	private readonly List<Hashtable> received = new List<Hashtable>();
	private object joiner;

	// The start with the popups the versus screens show (message and lobby popups, under the Manager's
	// PopupRoot), the Lobby scene, and the rival connecting to the cloud.
	private void StartGame()
	{
		Layout.Start();
		FacebookHost.Reset();
		Host.RegisterScene("InitScene", delegate
		{
			GameObject manager = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Core/Manager"));
			manager.name = "Manager";
			Add<PopupRoot>(manager, PopupManager.POPUP_ROOT_NAME).preloadPopupList = new PopupController[]
			{
				Popup<MessagePopup>(new string[] { "screenPlane" }, new string[] { "title", "message" }),
				Popup<LobbyPopup>(new string[] { "screenPlane", "popupIcon", "messageIcon" }, new string[] { "title", "message", "countDownMessage" }),
			};
		});
		Host.RegisterScene("Lobby", LayOutLobby);
		// The level's part the versus jobs reach: the timer, and the GameCore's level manager with its unit manager.
		Host.RegisterScene("CoreGame", delegate
		{
			new GameObject("Timer").AddComponent<GameTimer>();
			GameObject units = new GameObject("Units");
			units.SetActive(false);
			Add<LevelManager>(null, "GameCore").unitManager = units.AddComponent<UnitManager>();
		});
		Application.LoadLevel("InitScene");
		rival = new PhotonNetworkManager();
		rival.EventHandler += (pn, e, data) => { if (e == PhotonNetworkEvent.Disconnected) pn.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", "Rival"); };
		rival.CustomEventHandler += (code, data) => received.Add(data);
		rival.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", "Rival");
		Run(2f);
		rivalProfile = new PVPProfile(true, true);
		rivalProfile.PlayerName = "Rival";
	}

	// A popup prefab: its panel, screen plane, labels, body tween and buttons.
	private static PopupController Popup<T>(string[] sprites, string[] labels) where T : PopupController
	{
		GameObject popup = new GameObject(typeof(T).Name);
		popup.AddComponent<UIPanel>();
		T controller = popup.AddComponent<T>();
		foreach (string sprite in sprites)
			Set(controller, sprite, Add<UISprite>(popup, sprite));
		foreach (string label in labels)
			Set(controller, label, Add<UILabel>(popup, label));
		TweenScaleWithBounce bounce = Add<TweenScaleWithBounce>(popup, "Body");
		bounce.enabled = false;
		Set(controller, "animationObject", bounce);
		Add<PopupConfirm>(bounce.gameObject, "OKButton").popController = controller;
		Add<PopupCancel>(bounce.gameObject, "CancelButton").popController = controller;
		foreach (string button in new string[] { "OKButton", "CancelButton" })
			bounce.transform.Find(button).gameObject.AddComponent<BoxCollider>();
		Host.RegisterPrefab(PopupManager.POPUP_RESOURCE_PATH + typeof(T).Name, popup);
		return controller;
	}

	// The Lobby scene: the lobby with its buttons, panel and friend list, the ready page with both cards, and
	// the scene's sound control.
	private static void LayOutLobby()
	{
		SoundControl sound = Add<SoundControl>(null, "SoundControl");
		Set(sound, "CommonSFXList", new AudioClip[0]);
		Set(sound, "SFXList", new AudioClip[0]);
		FriendList friends = Add<FriendList>(null, "FriendList");	// started before the lobby that hides it
		Lobby lobby = Add<Lobby>(null, "Lobby");
		GameObject root = lobby.gameObject;
		Set(friends, "table", Add<UITable>(friends.gameObject, "Table"));
		FriendListItem item = Add<FriendListItem>(null, "FriendListItem");
		Set(item, "playerName", Add<UILabel>(item.gameObject, "Name"));
		Set(item, "profilePicture", Add<UITexture>(item.gameObject, "Picture"));
		Set(item, "button", Button<JoinButton>(item.gameObject, "JoinButton"));
		Host.RegisterPrefab("Prefabs/Lobby/FriendListItem", item.gameObject);
		Set(friends, "friendListItemObject", item.gameObject);
		Set(lobby, "friendList", friends);
		Set(lobby, "challengeButton", Button<ChallengeButton>(root, "ChallengeButton"));
		Set(lobby, "randomMatchButton", Button<RandomMatchButton>(root, "RandomMatchButton"));
		Set(lobby, "startButton", Button<StartButton>(root, "StartButton"));
		LobbyUpgradeButton upgrade = Button<LobbyUpgradeButton>(root, "UpgradeButton");
		Set(upgrade, "lobby", lobby);
		Set(lobby, "lobbyUpgradeButton", upgrade);
		LobbyBackButton back = Add<LobbyBackButton>(root, "BackButton");
		back.gameObject.AddComponent<BoxCollider>();
		Set(back, "lobby", lobby);
		Set(lobby, "backButton", back);
		Set(lobby, "panel", new UIPanel[] { Add<UIPanel>(root, "Panel") });
		Set(lobby, "stateMsg", Add<UILabel>(root, "StateMsg"));
		Set(lobby, "stateMsgObject", lobby.transform.Find("StateMsg"));

		ReadyPage ready = Add<ReadyPage>(root, "ReadyPage");
		Set(ready, "lobby", lobby);
		Set(ready, "backButton", back);
		foreach (string list in new string[] { "playerCharList", "enemyCharList" })
			Set(ready, list, new tk2dSprite[] { Sprite(ready, list), Sprite(ready, list), Sprite(ready, list) });
		Set(ready, "vsThunderSprite", Sprite(ready, "Thunder"));
		Set(ready, "vsSprite", Sprite(ready, "Vs"));
		Set(ready, "fireBG", Add<tk2dStaticSpriteBatcher>(ready.gameObject, "Fire"));
		Set(ready, "fireSprite", new tk2dAnimatedSprite[0]);
		Set(ready, "waitingBG", Add<UISprite>(ready.gameObject, "WaitingBG"));
		Set(ready, "waitingText", Add<UILabel>(ready.gameObject, "WaitingText"));
		Set(ready, "countDownMessage", Add<UILabel>(ready.gameObject, "CountDown"));
		Set(ready, "playerInfo", Card(ready, "PlayerInfo", true));
		Set(ready, "enemyInfo", Card(ready, "EnemyInfo", false));
		Set(lobby, "readyPage", ready);
	}

	private static T Button<T>(GameObject parent, string name) where T : Component
	{
		T button = Add<T>(parent, name);
		button.gameObject.AddComponent<BoxCollider>();
		Set(button, "backgoundImage", Add<UISprite>(button.gameObject, "Background"));
		Set(button, "labelText", Add<UILabel>(button.gameObject, "Label"));
		return button;
	}

	private static tk2dSprite Sprite(ReadyPage ready, string name)
	{
		tk2dSprite sprite = Add<tk2dSprite>(ready.gameObject, name);
		sprite.gameObject.AddComponent<MeshRenderer>();
		return sprite;
	}

	// A player's card: name, four army, four skill and four item icons.
	private static PVPInfo Card(ReadyPage ready, string name, bool isPlayer)
	{
		PVPInfo card = Add<PVPInfo>(ready.gameObject, name);
		Set(card, "isPlayer", isPlayer);
		Set(card, "playerName", Add<UILabel>(card.gameObject, "Name"));
		foreach (string list in new string[] { "armyList", "skillList", "itemList" })
		{
			UISprite[] icons = new UISprite[4];
			for (int i = 0; i < icons.Length; i++)
				icons[i] = Add<UISprite>(card.gameObject, list + i);
			Set(card, list, icons);
		}
		return card;
	}

	// A tap, as NGUI sends it to the touched object.
	private static void Tap(Component button)
	{
		Assert.True(button.gameObject.active && button.collider.enabled, button.name + " can be touched");
		Layout.Tap(button);
	}

	// Frames of the player's game; the rival's game services its client each frame too.
	private void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += 0.02f)
		{
			rival.Service();
			Host.Step(0.02f);
		}
	}

	// The rival's game sends a message, as its RequestManager and ResponseManager build it.
	private void Send(object code, params object[] keysAndValues)
	{
		Hashtable data = new Hashtable { { ParamKeyBasic.EventCode, code } };
		for (int i = 0; i < keysAndValues.Length; i += 2)
			data.Add(keysAndValues[i], keysAndValues[i + 1]);
		rival.RaiseEvent((byte)EventCode.CustomEvent, data);
	}

	// The last message the rival got with that code (a request code as int, a response code as byte).
	private Hashtable Got(object code)
	{
		return received.FindLast(data => Equals(data[(int)ParamKeyBasic.EventCode], code));
	}

	// The name on the ready page's opponent card.
	private static string EnemyName()
	{
		return Find<PVPInfo>("EnemyInfo").transform.Find("Name").GetComponent<UILabel>().text;
	}

	private Room PlayersRoom()
	{
		foreach (Room room in rival.Rooms.Values)
			if ((string)room.CustomProperties["HostPlayer"] == "Player")
				return room;
		return null;
	}

	[Fact]
	public void TheGameFindsItsRegionJoinsTheLobbyAndHostsAnOpenRoom()
	{
		StartGame();

		Assert.Equal(ClientState.Joined, Manager.PhotonNetworkManager.State);
		Room room = PlayersRoom();
		Assert.NotNull(room);
		Assert.Equal(true, room.CustomProperties["AllowJoins"]);
		Assert.Equal(0, room.CustomProperties["Priority"]);
		Assert.Empty(Host.Exceptions);
	}

	// The rival joins the player's room as the game's JoinButton does and readies itself; the player takes the
	// challenge and both meet on the lobby's ready page.
	private void MeetInTheLobby()
	{
		StartGame();
		Manager.PhotonNetworkManager.EventHandler += (pn, e, data) => { if (e == PhotonNetworkEvent.PlayerConnected) joiner = data; };
		rival.JoinRoom(PlayersRoom().Name);
		Run(1f);
		Send(CustomRequest.SendReady, ParamKeyLobby.ReturnBool, false, ParamKeyLobby.StartGameState, false, ParamKeyLobby.PVPProfile, rivalProfile);
		Run(1.5f);
		Assert.Equal(Localization.instance.Get("txt_ReadyForChallenge"), Find<UILabel>("message").text);
		Tap(Find<PopupConfirm>("OKButton"));
		Run(4f);
		Send(CustomResponse.PVPProfile, ParamKeyLobby.ReturnBool, true, ParamKeyLobby.PVPProfile, rivalProfile);
		Run(1f);
	}

	[Fact]
	public void ARivalJoiningThePlayersRoomIsOfferedAndBothMeetOnTheReadyPage()
	{
		MeetInTheLobby();

		Hashtable ready = Got((byte)CustomResponse.ClientReady);
		Assert.Equal(true, ready[(int)ParamKeyLobby.ReturnBool]);
		Assert.Equal("Player", ((PVPProfile)ready[(int)ParamKeyLobby.PVPProfile]).PlayerName);
		Assert.NotNull(Got((int)CustomRequest.PVPProfile));
		Assert.Equal(rival.PlayerId, joiner);
		Assert.Equal("Lobby", Application.loadedLevelName);
		Assert.Equal("Rival", EnemyName());
		Assert.True(Find<StartButton>("StartButton").Visible);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheHostsStartSendsBothToSetupAndThenStartsTheVersusGame()
	{
		MeetInTheLobby();
		Tap(Find<StartButton>("StartButton"));
		Run(4f);
		Assert.NotNull(Got((int)CustomRequest.SendStartSetup));
		Assert.Equal("SelectMenu", Application.loadedLevelName);

		// Both finish their setup and come back; the rival's lobby tells the host.
		Manager.SceneManager.OnClickContinue();
		Run(4f);
		Send(CustomResponse.StartSetup, ParamKeyLobby.ReturnBool, true);
		Run(1f);
		Tap(Find<StartButton>("StartButton"));
		Run(1f);
		Assert.NotNull(Got((int)CustomRequest.SendStartGame));
		Send(CustomResponse.StartGame, ParamKeyLobby.ReturnBool, true);
		Run(7f);

		Assert.Equal("CoreGame", Application.loadedLevelName);
		Assert.Equal(60, Manager.UserProfileManager.PvpPoint);
		// The level tells the rival it is ready, and starts once the rival's level answers.
		Assert.NotNull(Got((int)CustomRequest.StartGameReady));
		Send(CustomResponse.StartGameReady);
		Run(1f);
		Assert.False(Find<LevelManager>("GameCore").PendingStartGame);

		// The level left for the lobby, the rival's leaving reaches no level manager.
		Manager.SceneManager.LoadScene(Scene.Lobby);
		Run(2f);
		rival.LeaveRoom();
		Run(2f);
		Assert.Empty(Host.Exceptions);
	}

	// The menu's battle button takes the player to the lobby.
	private void EnterLobby()
	{
		LobbyButton battle = Add<LobbyButton>(null, "BattleButton");
		battle.glow = Add<UISprite>(battle.gameObject, "Glow");
		battle.gameObject.AddComponent<BoxCollider>();
		Tap(battle);
		Run(4f);
	}

	// The rival hosts a challenge room as the game's ChallengeButton does; the player, who has had a first match,
	// enters the lobby from the battle button and seeks a random match.
	private void MatchAtRandom()
	{
		StartGame();
		RivalHosts(1);
		Manager.UserProfileManager.FirstRandomMatch = false;
		EnterLobby();
		Tap(Find<RandomMatchButton>("RandomMatchButton"));
		Run(2f);
		TakeTheChallenge();
	}

	// The rival's game hosts a room at that priority as NetworkEventManager.CreateRoom does.
	private void RivalHosts(int priority)
	{
		Hashtable props = new Hashtable { { "AllowJoins", true }, { "SelectedHero", "Hero2" }, { "Priority", priority }, { "HostPlayer", "Rival" }, { "HostPlayerID", "200" } };
		rival.CreateRoom("Rival000", true, true, 2, props, new string[] { "HostPlayer", "ClientPlayer", "AllowJoins", "HostPlayerID", "ClientPlayerID", "Priority" });
	}

	// The player, signed in with the rival as a friend, enters the lobby and joins the room the rival hosts.
	private void JoinTheFriendsRoom()
	{
		StartGame();
		FacebookHost.SetUser("100", "Hana", new Dictionary<string, string> { { "200", "Rival" } });
		Manager.FacebookWrapper.Login();
		RivalHosts(0);
		EnterLobby();
		Run(2f);
		Tap(Find<JoinButton>("JoinButton"));
		Run(1f);
	}

	// A player joined the rival's room: the rival's game takes the challenge and, in its lobby, sends its profile.
	private void TakeTheChallenge()
	{
		Assert.Equal(2, rival.CurrentRoom.Players.Count);
		Send(CustomRequest.PVPProfile, ParamKeyLobby.ReturnBool, false, ParamKeyLobby.PVPProfile, rivalProfile, ParamKeyBasic.GameServerIP, rival.GameServerAddress);
		Run(2f);
	}

	[Fact]
	public void ARandomMatchFindsAnOpenChallengeAndItsClientBecomesThePlayersConnection()
	{
		MatchAtRandom();

		Hashtable answer = Got((byte)CustomResponse.PVPProfile);
		Assert.Equal(true, answer[(int)ParamKeyLobby.ReturnBool]);
		Assert.Equal("Player", ((PVPProfile)answer[(int)ParamKeyLobby.PVPProfile]).PlayerName);
		Assert.Equal(rival.GameServerAddress, Manager.PhotonNetworkManager.GameServerAddress);
		Assert.Empty(Manager.NetworkEventManager.pnManagerList);
		Assert.Equal("Rival", EnemyName());
		Assert.Equal(0, Manager.PopupManager.NumOfPopupOnTop());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheJoinerFollowsTheHostIntoSetupReportsItAndStartsWithIt()
	{
		MatchAtRandom();
		Send(CustomRequest.SendStartSetup, ParamKeyLobby.ReturnBool, false);
		Run(4f);
		Assert.Equal("SelectMenu", Application.loadedLevelName);

		Manager.SceneManager.OnClickContinue();
		Run(4f);
		Assert.Equal(true, Got((byte)CustomResponse.StartSetup)[(int)ParamKeyLobby.ReturnBool]);
		Send(CustomRequest.SendStartGame, ParamKeyLobby.ReturnBool, false);
		Run(4f);

		Assert.Equal(true, Got((byte)CustomResponse.StartGame)[(int)ParamKeyLobby.ReturnBool]);
		Assert.Equal("CoreGame", Application.loadedLevelName);
		Assert.Equal(60, Manager.UserProfileManager.PvpPoint);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AFirstRandomMatchEndsAgainstAComputerRivalThatTheGameStartsWith()
	{
		StartGame();
		EnterLobby();
		Tap(Find<RandomMatchButton>("RandomMatchButton"));
		Run(12f);
		Assert.Equal(GamePlayMode.FakePVP, Manager.UserProfileManager.GetSelectedProfile().GameMode);
		Assert.Equal("Player", EnemyName());

		Tap(Find<StartButton>("StartButton"));
		Run(4f);
		Assert.Equal("SelectMenu", Application.loadedLevelName);
		Manager.SceneManager.OnClickContinue();
		Run(4f);
		Tap(Find<StartButton>("StartButton"));
		Run(4f);

		Assert.Equal("CoreGame", Application.loadedLevelName);
		Assert.Equal(60, Manager.UserProfileManager.PvpPoint);
		Assert.Empty(Host.Exceptions);
	}

	// The client's battle as far as the item slots reach: their state, which a pause leaves and the game enters
	// again, the item manager, the rival's hero and the sounds; the host's item use is played on the client once.
	[Fact]
	public void AnItemTheHostUsesIsPlayedOnceOnTheClientAfterTheSlotsCameBackFromAPause()
	{
		MatchAtRandom();
		Host.RegisterScene("CoreGame", delegate
		{
			SoundControl sound = Add<SoundControl>(null, "SoundControl");
			Set(sound, "CommonSFXList", new AudioClip[0]);
			Set(sound, "SFXList", new AudioClip[0]);
			GameObject core = new GameObject("GameCore");
			UnitManager units = core.AddComponent<UnitManager>();
			units.enabled = false;
			GameObject hero = new GameObject("EnemyHero");
			hero.AddComponent<exSprite>();
			hero.AddComponent<BoxCollider>();
			units.SummonedEnemyHero = hero.AddComponent<Hero>();
			core.AddComponent<ItemManager>();
			PlayMakerFSM fsm = core.AddComponent<PlayMakerFSM>();
			fsm.Fsm.AddState("Play", new ItemSetup(), new ItemControl { itemMgrObject = new FsmOwnerDefault { GameObject = core } });
			fsm.Fsm.AddState("Pause");
			fsm.Fsm.AddTransition("Play", "PAUSE", "Pause");
			fsm.Fsm.AddTransition("Pause", "RESUME", "Play");
			GameObject slots = new GameObject("ItemControl");
			for (int i = 0; i < 4; i++)
			{
				UIFilledButton filled = Add<UIFilledButton>(slots, "Slot" + i);
				filled.target = Add<UISprite>(filled.gameObject, "Icon");
				filled.fillTarget = Add<UIFilledSprite>(filled.gameObject, "Fill");
				Add<UILabel>(filled.gameObject, "Qty");
				filled.gameObject.AddComponent<SlotItemButton>().buttonIndex = i;
			}
		});
		Manager.SceneManager.LoadScene(Scene.PlayGame);
		Run(1f);
		Find<PlayMakerFSM>("GameCore").SendEvent("PAUSE");
		Run(0.5f);
		Find<PlayMakerFSM>("GameCore").SendEvent("RESUME");
		Run(0.5f);

		Send(CustomRequest.UseItem, ParamKeyBasic.Sender, (int)EventSender.Host, ParamKeyUseItem.ItemKey, "CI07_MPPotion");
		Run(0.5f);
		Assert.Single(GameObject.Find("ActivitedItem").GetComponents<MPPotion>());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void WhenTheRivalLeavesTheReadyPageThePlayerIsToldAndBackInTheOpenLobby()
	{
		MeetInTheLobby();
		rival.LeaveRoom();
		Run(3f);

		Assert.Equal(Localization.instance.Get("txt_OpponentDisconnectLobby"), Find<UILabel>("message").text);
		Assert.True(Find<RandomMatchButton>("RandomMatchButton").Visible);
		Assert.False(Manager.NetworkEventManager.ClientReady);
		Assert.Equal(ClientState.JoinedLobby, Manager.PhotonNetworkManager.State);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BackLeavesTheRivalsRoomForTheOpenLobbyAndThenTheLobbyForAFreshRoom()
	{
		MeetInTheLobby();
		Tap(Find<LobbyBackButton>("BackButton"));
		Run(2f);
		Assert.Single(rival.CurrentRoom.Players);
		Assert.True(Find<RandomMatchButton>("RandomMatchButton").Visible);
		Assert.Equal(0, Manager.PopupManager.NumOfPopupOnTop());

		Tap(Find<LobbyBackButton>("BackButton"));
		Run(4f);
		rival.LeaveRoom();
		Run(2f);
		Assert.Equal("MapSelection", Application.loadedLevelName);
		// The rival still held the first room, so the new one is hosted under the next name.
		Assert.EndsWith("001", PlayersRoom().Name);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void OnTheMapTheAlertFlashesWhenARivalJoinsAndATapTakesThePlayerToTheLobby()
	{
		StartGame();
		Host.RegisterScene("MapSelection", delegate
		{
			PVPAlert alert = Add<PVPAlert>(null, "PVPAlert");
			alert.gameObject.AddComponent<BoxCollider>().enabled = false;
			Set(alert, "pvpAlertSprite", Add<UISprite>(alert.gameObject, "Alert"));
			Set(alert, "arrow", Add<UISprite>(alert.gameObject, "Arrow"));
		});
		Manager.SceneManager.LoadScene(Scene.MapSelection);
		Run(1f);
		rival.JoinRoom(PlayersRoom().Name);
		Run(0.5f);
		UISprite sprite = Find<UISprite>("Alert");
		float alpha = sprite.color.a;
		Run(0.3f);
		Assert.NotEqual(alpha, sprite.color.a);
		rival.LeaveRoom();
		Run(1f);
		rival.JoinRoom(PlayersRoom().Name);
		Run(0.5f);
		Assert.Single(GameObject.Find("PVPAlert").GetComponents<iTween>());

		Tap(Find<PVPAlert>("PVPAlert"));
		Run(4f);
		Assert.Equal("Lobby", Application.loadedLevelName);
		Assert.NotNull(Got((int)CustomRequest.PVPProfile));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AChallengeHostsARoomForRandomMatchesAndSendsTheProfileWhenARivalJoins()
	{
		Challenge();
		rival.JoinRandomRoom(new Hashtable { { "AllowJoins", true }, { "Priority", 1 } }, 2);
		Run(1f);
		Send(CustomRequest.SendReady, ParamKeyLobby.ReturnBool, false, ParamKeyLobby.StartGameState, false, ParamKeyLobby.PVPProfile, rivalProfile);
		Run(1f);

		Hashtable request = Got((int)CustomRequest.PVPProfile);
		Assert.Equal(rival.GameServerAddress, request[(int)ParamKeyBasic.GameServerIP]);
		Assert.Equal("Hana", ((PVPProfile)request[(int)ParamKeyLobby.PVPProfile]).PlayerName);
		Send(CustomResponse.PVPProfile, ParamKeyLobby.ReturnBool, true, ParamKeyLobby.PVPProfile, rivalProfile);
		Run(1f);
		Assert.Equal("Rival", EnemyName());
		Assert.True(Find<StartButton>("StartButton").Visible);
		Assert.Equal(0, Manager.PopupManager.NumOfPopupOnTop());
		Assert.Empty(Host.Exceptions);
	}

	// The signed-in player enters the lobby and takes the challenge button.
	private void Challenge()
	{
		StartGame();
		FacebookHost.SetUser("100", "Hana", null);
		Manager.FacebookWrapper.Login();
		EnterLobby();
		Tap(Find<ChallengeButton>("ChallengeButton"));
		Run(2f);
	}

	[Fact]
	public void CancelOnTheChallengesWaitingPopupLeavesItsRoomSoALaterRivalGetsNoProfile()
	{
		Challenge();
		Tap(Find<PopupCancel>("CancelButton"));
		Run(3f);
		rival.JoinRandomRoom(new Hashtable { { "AllowJoins", true }, { "Priority", 1 } }, 2);
		Run(2f);

		Assert.Null(Got((int)CustomRequest.PVPProfile));
		Assert.True(Find<ChallengeButton>("ChallengeButton").Visible);
		Assert.Empty(Host.Exceptions);
	}

	// A lobby popup laid out without its close animation still reports the end of its countdown.
	[Fact]
	public void AChallengesCountdownWithoutACloseAnimationStillStartsTheComputerMatch()
	{
		StartGame();
		Set(Find<PopupRoot>(PopupManager.POPUP_ROOT_NAME).preloadPopupList[1], "animationObject", null);
		FacebookHost.SetUser("100", "Hana", null);
		Manager.FacebookWrapper.Login();
		EnterLobby();
		Tap(Find<ChallengeButton>("ChallengeButton"));
		Run(60f);

		Assert.Equal(GamePlayMode.FakePVP, Manager.UserProfileManager.GetSelectedProfile().GameMode);
		Assert.True(Find<StartButton>("StartButton").Visible);
		Assert.Empty(Host.Exceptions);
	}

	// The rival, whose room the player joined from the friend list, declines on its map: the player's lobby shows the
	// computer rival with no countdown that would replace it later.
	[Fact]
	public void WhenTheJoinedHostDeclinesTheComputerRivalIsShownWithoutACountdown()
	{
		JoinTheFriendsRoom();
		Send(CustomRequest.SendRejectPVP, ParamKeyLobby.RejectPVPAlert, true, ParamKeyBasic.GameServerIP, rival.GameServerAddress);
		Run(1f);
		Assert.Equal(GamePlayMode.FakePVP, Manager.UserProfileManager.GetSelectedProfile().GameMode);
		PVPProfile computer = Manager.UserProfileManager.EnemyProfile;

		Assert.False(Find<UILabel>("CountDown").enabled);
		Run(61f);
		Assert.Same(computer, Manager.UserProfileManager.EnemyProfile);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TicketsRefillOneEveryThirtySecondsAndTheRoomTakesNoJoinsBelowAMatchsWorth()
	{
		StartGame();
		Manager.UserProfileManager.PvpPoint = 0;
		PlayerPrefs.SetString("LastPvpPointTime", System.DateTime.Now.AddSeconds(-95).ToString());
		Run(1f);

		Assert.Equal(3, Manager.UserProfileManager.PvpPoint);
		Assert.Equal(false, PlayersRoom().CustomProperties["AllowJoins"]);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AfterALevelThePlayersRoomStillAnswersARivalsReady()
	{
		StartGame();
		// A level of the campaign, then back to the menus.
		Manager.SceneManager.LoadScene(Scene.PlayGame);
		Run(1f);
		Manager.SceneManager.LoadScene(Scene.MapSelection);
		Run(1f);

		rival.JoinRoom(PlayersRoom().Name);
		Run(1f);
		Send(CustomRequest.SendReady, ParamKeyLobby.ReturnBool, false, ParamKeyLobby.StartGameState, false, ParamKeyLobby.PVPProfile, rivalProfile);
		Run(1f);
		Assert.Equal(true, Got((byte)CustomResponse.ClientReady)[(int)ParamKeyLobby.ReturnBool]);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AFriendsRoomIsListedAndJoiningItBringsBothToTheReadyPage()
	{
		JoinTheFriendsRoom();
		Assert.Equal("Hana", ((PVPProfile)Got((int)CustomRequest.SendReady)[(int)ParamKeyLobby.PVPProfile]).PlayerName);
		TakeTheChallenge();

		Assert.Equal(true, Got((byte)CustomResponse.PVPProfile)[(int)ParamKeyLobby.ReturnBool]);
		Assert.Equal("Rival", EnemyName());
		Assert.Equal(0, Manager.PopupManager.NumOfPopupOnTop());
		Assert.Empty(Host.Exceptions);
	}
}
