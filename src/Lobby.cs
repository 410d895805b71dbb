/*
 * Runs the PVP lobby screen. On entry it decides whether to show the lobby controls or the ready
 * page. It reacts to Photon client states and room events, and trades custom request and response
 * events with the opponent to swap profiles and start the match. The challenge and random-match
 * buttons set pendingCreateRoom or joinRandomMatch, and those flags decide how later state changes
 * and room-list updates are handled. Once both peers hold each other's profile, the host's start
 * button drives setup and game start, and each side subtracts 30 PVP points before loading the
 * game scene. Facebook login and Graph requests fill in the player identity and the friend list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// Scene component wired to its UI through serialized fields; Start hands itself to
/// friendList.Lobby and Manager.NetworkEventManager.Lobby so those objects can call back into it.
/// </summary>
public class Lobby : MonoBehaviour
{
    int retryCount = 0;

    [SerializeField]
    FriendList friendList;

    [SerializeField]
    ReadyPage readyPage;

    [SerializeField]
    LobbyBackButton backButton;

    [SerializeField]
    StartButton startButton;

    [SerializeField]
    ChallengeButton challengeButton;

    [SerializeField]
    RandomMatchButton randomMatchButton;

    [SerializeField]
    LobbyUpgradeButton lobbyUpgradeButton;

    [SerializeField]
    LoginFacebookButton facebookLoginButton;

    /// <summary>
    /// Panels switched on and off together by ShowLobby; they are enabled exactly while the lobby
    /// view rather than the ready page is showing.
    /// </summary>
    [SerializeField]
    UIPanel[] panel;

    /// <summary>
    /// Holds stateMsg; ShowLobby, RefreshFriendList and the Facebook callbacks toggle it, and with
    /// no valid Facebook session it is kept hidden.
    /// </summary>
    [SerializeField]
    Transform stateMsgObject;

    [SerializeField]
    UILabel stateMsg;

    /// <summary>
    /// Shown in Start only while the profile's FirstRandomMatch flag is true.
    /// </summary>
    [SerializeField]
    GameObject randomMatchPrompt;

    /// <summary>
    /// ShowLobby keeps this in step with the screen: true for the lobby controls, false for the
    /// ready page; several handlers branch on it.
    /// </summary>
    public bool showLobby = false;

    Localization loc;

    /// <summary>
    /// Set by the FailedToConnect case and never cleared in this class, so that case shows its
    /// connection popup at most once per lobby instance.
    /// </summary>
    bool showNetworkWarning = false;

    /// <summary>
    /// Set by the challenge button; while true, lobby-level states skip the friend-list refresh and
    /// each RoomListUpdate calls CreateRoom again; cleared once a room holds two players.
    /// </summary>
    bool pendingCreateRoom = false;

    /// <summary>
    /// Set by the random-match button; while true, lobby-level states skip their refresh and
    /// FailedToConnect is ignored; cleared once a room holds two players.
    /// </summary>
    bool joinRandomMatch = false;

    /// <summary>
    /// Non-empty while a join is under way; a PlayerDisconnected event then reports the lost
    /// opponent even from the lobby view. Cleared on a full room, opponent loss or failed
    /// connection.
    /// </summary>
    string joiningRoomName = string.Empty;

    public FriendList FriendList { get { return friendList; } set { friendList = value; } }
    public ReadyPage ReadyPage { get { return readyPage; } set { readyPage = value; } }
    public StartButton StartButton { get { return startButton; } }

    public bool PendingCreateRoom { get { return pendingCreateRoom; } set { pendingCreateRoom = value; } }

    public bool JoinRandomMatch { get { return joinRandomMatch; } set { joinRandomMatch = value; } }

    public string JoiningRoomName { get { return joiningRoomName; } set { joiningRoomName = value; } }

    public void OnGUI2()
    {
        Vector2 guiPostion = new Vector2(Screen.width - 100, Screen.height / 2);
        if (GUI.Button(new Rect(guiPostion.x, 40, 100, 40), "send login success"))
        {
            FacebookLoginSuccess();
        }

        if (GUI.Button(new Rect(guiPostion.x, guiPostion.y + 40, 100, 40), "+10 energy"))
        {
            Manager.UserProfileManager.PvpPoint += 10;

        }

        if (GUI.Button(new Rect(guiPostion.x, guiPostion.y + 80, 100, 40), "-10 energy"))
        {
            Manager.UserProfileManager.PvpPoint -= 10;
        }

        GUI.color = Color.black;
        GUI.Label(new Rect(10, 10, 120, 20), ((ServerRegion)Manager.PhotonNetworkManager.perferServerRegion).ToString());
    }

    // Use this for initialization
    public void Start()
    {
        Manager.M2Wrapper.CompleteAction("1stEntersPVP");
        loc = Localization.instance;

        //Default GameMode is PVP
        if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE)
        {
            Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVP;
        }

        friendList.Lobby = this;


        // The challenge and random-match buttons are optional here, but ShowLobby later sets their
        // Visible without a null check.
        if (challengeButton != null)
        {
            challengeButton.SetupButton(this);
        }

        if (randomMatchButton != null)
        {
            randomMatchButton.SetupButton(this);
        }

        if (randomMatchPrompt != null)
        {
            if (Manager.UserProfileManager.FirstRandomMatch)
            {
                randomMatchPrompt.SetActiveRecursively(true);
            }
            else
            {
                randomMatchPrompt.SetActiveRecursively(false);
            }
        }

        InitFacebook();

        Manager.NetworkEventManager.Lobby = this;

        // Because || short-circuits, CurrentRoom is read only when the state is Joined. Example:
        // PVP, Joined, two players and enough points makes the whole condition false, so the else
        // branch keeps the match. FakePVP always takes the else branch.
        if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP &&
            (Manager.PhotonNetworkManager.State != ClientState.Joined ||      //First Time Enter Lobby
            Manager.PhotonNetworkManager.CurrentRoom.Players.Count != 2 ||                      //Exit room before host start the game
            !Manager.UserProfileManager.EnoughPvpPoint()))
        {
            // Any half-made or stale room is left before the lobby controls are shown.
            Manager.PhotonNetworkManager.LeaveRoom();
            ShowLobby(true);
        }
        else
        {
            // ReturnBool goes out as false; the peer's HandleRequestPVPProfile answers true only
            // if this game server address matches its own or one of its bots.
            Hashtable ht = new Hashtable();
            ht.Add(ParamKeyLobby.ReturnBool, false);
            ht.Add(ParamKeyLobby.PVPProfile, Manager.UserProfileManager.PvpProfile);
            ht.Add(ParamKeyBasic.GameServerIP, Manager.PhotonNetworkManager.GameServerAddress);
            Manager.RequestManager.SendRequestPVPProfile(ht);
            // Has an effect only for a non-host PVP player returning in WaitingStartGame, telling
            // the host that setup is done.
            SendResponseStartSetup();
            ShowLobby(false);
        }


        // A message queued before this scene loaded is shown once and then cleared so it does not
        // appear again.
        if (Manager.NetworkEventManager.PendingMessage != null)
        {
            ShowNetworkErrorPoup(loc.Get("txt_Alert"), Manager.NetworkEventManager.PendingMessage);
            Manager.NetworkEventManager.PendingMessage = null;
        }

        //Call behind because It will set Network State OnEnable 
        UnityEngine.Debug.Log(name + " Network state: " + Manager.PhotonNetworkManager.State);
        // Only these three states open a fresh master connection; any other state, Joined
        // included, keeps the current one.
        if (Manager.PhotonNetworkManager.State == ClientState.Disconnected ||
            Manager.PhotonNetworkManager.State == ClientState.DisconnectingFromGameserver ||
            Manager.PhotonNetworkManager.State == ClientState.Uninitialized)
        {
            Manager.PhotonNetworkManager.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", Manager.NetworkEventManager.PlayerName);
        }

        Debug.Log("end init lobby");
    }

    #region Facebook
    public void InitFacebook()
    {
        // With a valid session, the "me" and friend-list requests go out and a loading message
        // shows until RefreshFriendList replaces it; without one, the status line stays hidden.
        if (Manager.FacebookWrapper.IsSessionValid())
        {
            SendFBRequestME();
            SendFBRequestFriendList();
            stateMsg.text = loc.Get("txt_Loading");
            stateMsgObject.gameObject.SetActiveRecursively(true);
        }
        else
        {
            stateMsgObject.gameObject.SetActiveRecursively(false);
        }
    }

    //NetworkManager Listener
    public void OnEnable()
    {
        // Every handler added here is removed in OnDisable. The four custom handlers share one
        // event, and each returns early unless its own request or response code matches.
        Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestStartGame;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseStartGame;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestPVPProfile;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleResponsePVPProfile;

        //Friend Listener
        FacebookManager.sessionOpenedEvent += FacebookLoginSuccess;
        FacebookManager.loginFailedEvent += FacebookLoginFailed;
        FacebookManager.graphRequestCompletedEvent += FacebookReceivedCustomRequest;
        FacebookManager.graphRequestFailedEvent += FacebookCustomRequestFailed;
    }


    public void OnDisable()
    {
        Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestPVPProfile;
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleResponsePVPProfile;
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestStartGame;
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleResponseStartGame;

        FacebookManager.sessionOpenedEvent -= FacebookLoginSuccess;
        FacebookManager.loginFailedEvent -= FacebookLoginFailed;
        FacebookManager.graphRequestCompletedEvent -= FacebookReceivedCustomRequest;
        FacebookManager.graphRequestFailedEvent -= FacebookCustomRequestFailed;
    }

    void RefreshFriendList()
    {
        Debug.Log("refresh friend list");
        // The room list is refreshed only in the lobby view; on the ready page the friend list
        // stays as it is.
        if (showLobby)
        {
            friendList.UpdateRoomList();
        }

        if (Manager.FacebookWrapper.IsSessionValid())
        {
            // Example: a valid session with 0 listed players shows the "no friend online" text,
            // while 1 or more hides the status line.
            if (friendList.PlayerList.Count == 0)
            {
                stateMsgObject.gameObject.SetActiveRecursively(true);
                stateMsg.text = loc.Get("txt_NoFriendOnline");
            }
            else
            {
                stateMsgObject.gameObject.SetActiveRecursively(false);
            }
        }
        else
        {
            stateMsgObject.gameObject.SetActiveRecursively(false);
        }
    }
    #endregion

    /// <summary>
    /// show = true brings up the lobby controls and hides the ready page; false does the reverse
    /// and hides the friend list. It also sets the start-game state and start button, as traced
    /// below.
    /// </summary>
    public void ShowLobby(bool show)
    {
        showLobby = show;

        challengeButton.Visible = show;
        randomMatchButton.Visible = show;
        lobbyUpgradeButton.Visible = show;
        for (int i = 0; i < panel.Length; i++)
        {
            panel[i].enabled = show;
        }

        // Without a Facebook session the status line is left as it was, rather than following the
        // lobby view.
        if (Manager.FacebookWrapper.IsSessionValid())
        {
            stateMsgObject.gameObject.SetActiveRecursively(show);
        }

        readyPage.Show(!show);
        // FakePVP shows the start button here, but when show is true the block below hides it
        // again, so in FakePVP it stays visible only on the ready page.
        if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
        {
            if (Manager.NetworkEventManager.StartGameState == StartGameState.Normal)
            {
                Manager.NetworkEventManager.StartGameState = StartGameState.WaitingSetup;
            }
            //show after enemy init profile
            startButton.Visible = true;
        }
        else if (Manager.PhotonNetworkManager.CurrentRoom != null)
        {
            if (Manager.NetworkEventManager.StartGameState == StartGameState.Normal)
            {
                Manager.NetworkEventManager.StartGameState = StartGameState.WaitingSetup;
            }

            // Example: the host with show = false sees the start button and moves from Normal to
            // WaitingSetup; a guest, or anyone in the lobby view, does not see it.
            if (Manager.PhotonNetworkManager.IsHost() && !show)
            {
                startButton.Visible = true;
            }
            else
            {
                startButton.Visible = false;
            }

        }

        // This runs after the block above, so in the lobby view both start states end as Normal
        // whatever was set just before.
        if (showLobby)
        {
            Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
            Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;
            startButton.Visible = false;
            Manager.NetworkEventManager.HostInLobby = false;
        }
        else
        {
            friendList.HideFriendList();
        }

        startButton.SetupButton(this);
        // The back button receives true exactly when the ready page is showing.
        backButton.SetupButton(!show);

    }

    public void ExitLobby()
    {
        Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
    }

    /// <summary>
    /// Two switches run in turn: the first reacts to the main manager's current client state, the
    /// second to the event itself. pnManager may be a bot manager created for random matching, and
    /// events are ignored outside the Lobby scene.
    /// </summary>
    public void HandleNetworkEvent(PhotonNetworkManager pnManager, PhotonNetworkEvent e, object data)
    {
        if (Manager.SceneManager.CurrentScene != Scene.Lobby)
        {
            return;
        }

        if (!Manager.NetworkEventManager.IsBot(pnManager))
        {
            Debug.Log("**** " + name + " " + Manager.NetworkEventManager.IsBot(pnManager) + " : " + e + " " + Manager.PhotonNetworkManager.State);
        }

        // This switches on Manager.PhotonNetworkManager's state, not on the state of the pnManager
        // that raised the event.
        switch (Manager.PhotonNetworkManager.State)
        {
            case ExitGames.Client.Photon.LoadBalancing.ClientState.ConnectingToGameserver:
            case ExitGames.Client.Photon.LoadBalancing.ClientState.Disconnecting:
                friendList.HideFriendList();
                break;

            case ExitGames.Client.Photon.LoadBalancing.ClientState.ConnectingToMasterserver:
            case ExitGames.Client.Photon.LoadBalancing.ClientState.ConnectedToMaster:
            case ExitGames.Client.Photon.LoadBalancing.ClientState.JoinedLobby:
                // When idle at the lobby level, the lobby buttons come back (in the lobby view)
                // and friends refresh; the start button is hidden unless the mode is FakePVP.
                if (!pendingCreateRoom && !joinRandomMatch)
                {
                    if (showLobby)
                    {
                        challengeButton.Visible = true;
                        randomMatchButton.Visible = true;
                        lobbyUpgradeButton.Visible = true;
                    }
                    RefreshFriendList();

                    //init
                    if (Manager.UserProfileManager.GetSelectedProfile().GameMode != GamePlayMode.FakePVP)
                    {
                        startButton.Visible = false;
                    }
                }

                break;

            case ExitGames.Client.Photon.LoadBalancing.ClientState.Joined:
                // Two players means matching is done, so all matching flags are cleared; a room
                // with one player keeps them while waiting.
                if (Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2)
                {
                    pendingCreateRoom = false;
                    joinRandomMatch = false;
                    joiningRoomName = string.Empty;
                }
                friendList.HideFriendList();

                break;

            default:
                break;
        }

        switch (e)
        {
            case PhotonNetworkEvent.RoomListUpdate:
                if (!pendingCreateRoom && !joinRandomMatch)
                {
                    RefreshFriendList();
                }
                else if (pendingCreateRoom)
                {
                    retryCount++;
                    Manager.NetworkEventManager.CreateRoom(Manager.PhotonNetworkManager, 1);
                }

                break;

            case PhotonNetworkEvent.JoinedLobby:
                break;

            case PhotonNetworkEvent.Disconnected:

                if (Manager.UserProfileManager.GetSelectedProfile().GameMode != GamePlayMode.FakePVP)
                {
                    // A disconnect matters only on the ready page: the top popup is closed, the
                    // alert is shown and the lobby view returns.
                    if (!showLobby)
                    {
                        Manager.PopupManager.HideLastPopup();
                        ShowNetworkErrorPoup(loc.Get("txt_Alert"), loc.Get("txt_PlayerDisconnectLobby"));
                        ShowLobby(true);
                    }
                }

                break;

            case PhotonNetworkEvent.PlayerDisconnected:

                // The main connection losing its opponent in real PVP always clears ClientReady
                // and leaves the room; the alert and return to the lobby happen only on the ready
                // page or during a join.
                if (!Manager.NetworkEventManager.IsBot(pnManager) && Manager.UserProfileManager.GetSelectedProfile().GameMode != GamePlayMode.FakePVP)
                {
                    if (!showLobby || joiningRoomName != string.Empty)
                    {
                        ShowNetworkErrorPoup(loc.Get("txt_Alert"), loc.Get("txt_OpponentDisconnectLobby"));
                        ShowLobby(true);
                        joiningRoomName = string.Empty;
                    }

                    Manager.NetworkEventManager.ClientReady = false;
                    Manager.PhotonNetworkManager.LeaveRoom();
                }
                else
                {
                    // For a bot, or in FakePVP, only the manager that raised the event leaves its
                    // room.
                    pnManager.LeaveRoom();
                }

                break;

            case PhotonNetworkEvent.FailedToConnect:
                // During random matching the failure is ignored here, so the random search goes on
                // without a popup.
                if (!JoinRandomMatch)
                {
                    if (!showNetworkWarning)
                    {
                        ShowNetworkConnectionErrorPoup(loc.Get("txt_NetworkErrorMsg"));
                        showNetworkWarning = true;
                    }
                    ShowLobby(true);
                    joiningRoomName = string.Empty;
                }

                break;

            default: break;
        }
    }

    /// <summary>
    /// Answers a peer's profile request. Missing keys get ReturnBool false. In the Lobby scene, a
    /// match against this side's game server, or against a bot connected to it, stores the enemy
    /// profile, marks both ready and replies true with this side's profile. Otherwise the reply
    /// goes out empty.
    /// </summary>
    public void HandleRequestPVPProfile(byte eventCode, Hashtable evData)
    {
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.PVPProfile, evData))
            return;

        // The response is a fresh table: the received one already holds the request's event code.
        Hashtable ht = new Hashtable();
        if (!evData.Contains((int)ParamKeyLobby.ReturnBool)
            || !evData.Contains((int)ParamKeyBasic.GameServerIP)
            || !evData.Contains((int)ParamKeyLobby.PVPProfile))
        {
            Debug.Log("Require ParamKeyLobby not found");
            ht.Add(ParamKeyLobby.ReturnBool, false);
            Manager.ResponseManager.SendResponsePVPProfile(ht);
            return;
        }

        string gameServerIP = (string)evData[(int)ParamKeyBasic.GameServerIP];
        Debug.Log("HandleRequestPVPProfile, ishost: " + Manager.PhotonNetworkManager.IsHost());

        bool GameServerMatch = false;

        //Check current game_server
        if (Manager.SceneManager.CurrentScene == Scene.Lobby)
        {
            if (!evData.Contains((int)ParamKeyBasic.GameServerIP))
            {
                Debug.Log("Old version");
                return;
            }
            else
            {
                // A bot on the requester's server becomes the main manager. Handlers are copied to
                // it first, and it is dropped from the bot list before ClearBot runs, so it is no
                // longer among the bots ClearBot handles.
                PhotonNetworkManager bot = Manager.NetworkEventManager.FindConnectedBot(gameServerIP);
                if (bot != null)
                {
                    Debug.Log(bot.PlayerName);
                    bot.CopyHandler(Manager.PhotonNetworkManager);
                    Manager.PhotonNetworkManager = bot;
                    Manager.NetworkEventManager.pnManagerList.Remove(bot);
                    Manager.NetworkEventManager.ClearBot();
                    GameServerMatch = true;
                }

                // After a bot swap this compares against the bot's own address, which the lookup
                // above already matched.
                if (gameServerIP == Manager.PhotonNetworkManager.GameServerAddress)
                {
                    GameServerMatch = true;
                }

                if (GameServerMatch)
                {
                    Manager.UserProfileManager.EnemyProfile = (PVPProfile)evData[(int)ParamKeyLobby.PVPProfile];
                    readyPage.EnemyInfo.RefreshInfo();
                    Manager.NetworkEventManager.HostInLobby = true;
                    Manager.NetworkEventManager.ClientReady = true;

                    // ReturnBool is set only when the servers match; without it the requester
                    // changes nothing.
                    ht[ParamKeyLobby.ReturnBool] = true;
                    ht[ParamKeyLobby.PVPProfile] = Manager.UserProfileManager.PvpProfile;
                    Manager.PopupManager.HideLastPopup();
                    // Switches this side to the ready page; as in ShowLobby, the host then sees
                    // the start button.
                    ShowLobby(false);
                }
            }
        }

        Manager.ResponseManager.SendResponsePVPProfile(ht);
    }

    /// <summary>
    /// Requester side of the profile exchange. A reply without both keys is dropped, as is one with
    /// ReturnBool false. On true, both sides store the enemy profile, play the ready sound, set
    /// ClientReady and switch to the ready page.
    /// </summary>
    public void HandleResponsePVPProfile(byte eventCode, Hashtable evData)
    {
        if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.PVPProfile, evData))
            return;

        if (!evData.Contains((int)ParamKeyLobby.ReturnBool)
            || !evData.Contains((int)ParamKeyLobby.PVPProfile))
        {
            Debug.Log("Require ParamKeyLobby not found");
            return;
        }

        if ((bool)evData[(int)ParamKeyLobby.ReturnBool])
        {
            // Only the host gets the start button and the HostInLobby flag; ShowLobby(false) below
            // sets the button the same way again.
            if (Manager.PhotonNetworkManager.IsHost())
            {
                Manager.NetworkEventManager.HostInLobby = true;
                startButton.Visible = true;
            }
            else
            {
                startButton.Visible = false;
            }

            Manager.UserProfileManager.EnemyProfile = (PVPProfile)evData[(int)ParamKeyLobby.PVPProfile];
            Manager.Audio.SoundControl.PlaySFX((int)SoundControl.LobbySFX.Ready);
            Manager.NetworkEventManager.ClientReady = true;
            ShowLobby(false);

            readyPage.EnemyInfo.RefreshInfo();
        }
    }

    /// <summary>
    /// Receives the host's start request. A request without ReturnBool is answered with false;
    /// otherwise this side replies true and then makes the same state reset, point cost and scene
    /// load that the host makes on receiving that reply.
    /// </summary>
    public void HandleRequestStartGame(byte eventCode, Hashtable evData)
    {
        // Built before the code check, so a request for another code returns without any reply.
        Hashtable ht = new Hashtable();

        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SendStartGame, evData))
        {
            return;
        }

        if (!evData.ContainsKey((int)ParamKeyLobby.ReturnBool))
        {
            Debug.Log("ParamKeyLobby.ReturnBool not found");
            ht.Add(ParamKeyLobby.ReturnBool, false);
            Manager.ResponseManager.SendResponseStartGame(ht);
            return;
        }
        Debug.Log("tagtag");
        ht[ParamKeyLobby.ReturnBool] = true;
        // Example: 100 PVP points become 70 on this side; the host takes its own 30 in
        // HandleResponseStartGame.
        Manager.UserProfileManager.PvpPoint -= 30f;
        Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
        Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;
        Manager.ResponseManager.SendResponseStartGame(ht);
        Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
    }

    /// <summary>
    /// Host side: on a true reply, the start states are reset, 30 points are taken, ClientReady is
    /// cleared and the game scene loads; false or a missing key changes nothing.
    /// </summary>
    public void HandleResponseStartGame(byte eventCode, Hashtable evData)
    {
        if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.StartGame, evData))
            return;

        if (!evData.ContainsKey((int)ParamKeyLobby.ReturnBool))
        {
            Debug.Log("ParamKeyLobby.ReturnBool not found");
            return;
        }

        if ((bool)evData[(int)ParamKeyLobby.ReturnBool])
        {
            //Add Log for start game
            Debug.Log("tagtag");
            Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
            Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;
            //资源消耗
            Manager.UserProfileManager.PvpPoint -= 30f;
            Manager.NetworkEventManager.ClientReady = false;
            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
        }
    }

    /// <summary>
    /// Sends the setup-finished response only for a non-host PVP player whose start state is
    /// WaitingStartGame, which the selection-menu round trip leaves behind.
    /// </summary>
    void SendResponseStartSetup()
    {
        Debug.Log(Manager.UserProfileManager.GetSelectedProfile().GameMode + ":" + Manager.NetworkEventManager.StartGameState);
        if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP
            && !Manager.PhotonNetworkManager.IsHost()
            && Manager.NetworkEventManager.StartGameState == StartGameState.WaitingStartGame)
        {
            Manager.NetworkEventManager.SendResponseStartSetup();
        }
    }

    /// <summary>
    /// Switches to the ready page; the lobby view is not brought back here.
    /// </summary>
    public void ReceiveClientFinishSetup()
    {
        ShowLobby(false);
    }


    #region Network State Check
    /// <summary>
    /// Both checks always run, so both popups can appear. Example: no connection and a failed test
    /// give two popups and false; only a failed test gives one popup and false.
    /// </summary>
    public bool CheckValidConnectionState()
    {
        bool isReacable = Manager.NetworkEventManager.IsConnectedToInternet();
        bool isPassTest = Manager.NetworkEventManager.PassAcceptanceTest();
        bool result = true;

        if (!isReacable)
        {
            ShowNetworkConnectionErrorPoup(loc.Get("txt_NetworkErrorMsg"));
            result = false;
        }

        if (!isPassTest)
        {
            ShowNetworkConnectionErrorPoup(loc.Get("txt_NetworkSlowMsg"));
            result = false;
        }

        return result;
    }
    #endregion

    #region Error Handle
    /// <summary>
    /// Message popup with an OK button only and no response handler, so closing it has no effect on
    /// the lobby.
    /// </summary>
    public void ShowNetworkErrorPoup(string title, string message)
    {
        UnityEngine.Debug.Log("------ ShowNetworkErrorPoup");

        Hashtable attributeMap = new Hashtable();
        attributeMap.Add("Title", title);
        attributeMap.Add("PopupIcon", "UI_popup_icon_warning");
        attributeMap.Add("Message", message);
        attributeMap.Add("OKButtonLabel", Localization.instance.Get("txt_Back"));
        attributeMap.Add("CloseButtonVisible", "false");
        attributeMap.Add("CancelButtonVisible", "false");

        string popupID = ((int)PopupType.Massage).ToString();
        Definition def = new Definition(popupID) { AttributeMap = attributeMap };
        Manager.PopupManager.ShowPopup(null, def);
    }

    /// <summary>
    /// Unlike ShowNetworkErrorPoup, this popup is given a handler, and confirming it leaves the
    /// lobby.
    /// </summary>
    public void ShowNetworkConnectionErrorPoup(string message)
    {
        Hashtable attributeMap = new Hashtable();
        attributeMap.Add("PopupIcon", "UI_popup_icon_warning");
        attributeMap.Add("Title", loc.Get("txt_ConnectionError"));
        attributeMap.Add("Message", message);
        attributeMap.Add("OKButtonLabel", loc.Get("txt_OK"));
        attributeMap.Add("CancelButtonVisible", "false");

        string popupID = ((int)PopupType.Massage).ToString();
        Definition def = new Definition(popupID) { AttributeMap = attributeMap };
        Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(PressNetworkConnectionErrorPoup), def);

    }

    void PressNetworkConnectionErrorPoup(PopupResponse response)
    {
        // Only Confirm acts; any other response leaves the player in the lobby.
        switch (response)
        {
            case PopupResponse.Confirm:
                ExitLobby();
                break;
        }
    }

    /// <summary>
    /// Names both the selected hero and an item, looked up by internal key, in the
    /// not-enough-energy message; both definitions must exist, because their "name" attributes are
    /// read directly.
    /// </summary>
    public void ShowPvpPointNotEnoughErrorPoup()
    {
        Definition def = Manager.ItemConfig.GetDefinitionByInternalKey("CI20_EPPotion");

        Hashtable attributeMap = new Hashtable();
        attributeMap.Add("Title", loc.Get("txt_Warning"));
        attributeMap.Add("PopupIcon", "UI_popup_icon_warning");
        Definition armyDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(Manager.UserProfileManager.GetSelectedProfile().HeroKey);
        attributeMap.Add("Message", string.Format(loc.Get("txt_EnergyNotEnough"), loc.Get((string)armyDef.AttributeMap["name"]), loc.Get((string)def.AttributeMap["name"])));
        attributeMap.Add("OKButtonLabel", loc.Get("txt_Back"));
        attributeMap.Add("CloseButtonVisible", "false");
        attributeMap.Add("CancelButtonVisible", "false");

        string popupID = ((int)PopupType.Massage).ToString();
        Definition alertDef = new Definition(popupID) { AttributeMap = attributeMap };
        Manager.PopupManager.ShowPopup(null, alertDef);
    }
    #endregion

    /// <summary>
    /// The popup shows, and the connection is dropped at once; confirming the popup reconnects to
    /// master.
    /// </summary>
    public void ShowJoinRoomErrorPoup()
    {
        Hashtable attributeMap = new Hashtable();
        attributeMap.Add("Title", " ");
        attributeMap.Add("Message", loc.Get("txt_JoinFailMsg"));
        attributeMap.Add("OKButtonLabel", loc.Get("txt_Back"));
        attributeMap.Add("CloseButtonVisible", "false");
        attributeMap.Add("CancelButtonVisible", "false");

        string popupID = ((int)PopupType.Massage).ToString();
        Definition def = new Definition(popupID) { AttributeMap = attributeMap };
        Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(PressJoinRoomFailPopup), def);
        Manager.PhotonNetworkManager.Disconnect();
    }

    void PressJoinRoomFailPopup(PopupResponse response)
    {
        switch (response)
        {
            case PopupResponse.Confirm:
                // Uses the same connect arguments as Start, so confirming rejoins the master
                // server under the current player name.
                Manager.PhotonNetworkManager.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", Manager.NetworkEventManager.PlayerName);
                break;

            case PopupResponse.Cancel:
                break;

            case PopupResponse.Close:
                break;

        }
    }

    #region FB

    /// <summary>
    /// The result comes back through graphRequestCompletedEvent, which OnEnable routes to
    /// FacebookReceivedCustomRequest to fill the friend list.
    /// </summary>
    void SendFBRequestFriendList()
    {
        Debug.Log("SendFBRequestFriendList");
        var dict = new Dictionary<string, string>();
        dict["q"] = "select uid, name, is_app_user, pic_square from user where uid in (select uid2 from friend where uid1=me()) and is_app_user=1";
        Manager.FacebookWrapper.GraphRequest("fql", HTTPVerb.GET.ToString(), dict);

    }

    void SendFBRequestME()
    {
        // An error or a null result is ignored quietly, leaving the current player ID and name as
        // they are.
        Facebook.instance.graphRequest("me", HTTPVerb.GET, (error, obj) =>
        {
            if (error != null)
            {
                return;
            }

            if (obj == null)
            {
                return;
            }

            Hashtable jo = (Hashtable)obj;
            Manager.NetworkEventManager.PlayerID = (string)jo["id"];
            Manager.NetworkEventManager.PlayerName = (string)jo["name"];
            Manager.UserProfileManager.PvpProfile.PlayerName = Manager.NetworkEventManager.PlayerName;
            // The picture URL is built from the Graph ID just received.
            Manager.NetworkEventManager.PlayerPic = "https://graph.facebook.com/" + Manager.NetworkEventManager.PlayerID + "/picture";
            // The profile reload follows the player-name update above, so it runs after the new
            // name is in place.
            Manager.UserProfileManager.ReloadPVPProfile();
            Debug.Log("FB me : " + Manager.NetworkEventManager.PlayerID + ":" + Manager.UserProfileManager.PvpProfile.PlayerName);
        });
    }


    /// <summary>
    /// Runs on a new Facebook session. Like InitFacebook, it asks for "me" and the friend list and
    /// shows loading text, but it refreshes the list at once, posts a feed entry and logs the
    /// login.
    /// </summary>
    void FacebookLoginSuccess()
    {
        Debug.Log(name + " FacebookLoginSuccess call back " + name);
        SendFBRequestME();
        SendFBRequestFriendList();
        stateMsg.text = loc.Get("txt_Loading");
        stateMsgObject.gameObject.SetActiveRecursively(true);
        RefreshFriendList();
        //Share Facgebook FB
        Manager.FacebookWrapper.PostFeed();
        Muneris.LogEvent("[PVP] Facebook Login");
        Manager.M2Wrapper.CompleteAction("FBLogin");
    }

    void FacebookLoginFailed(string error)
    {
        Debug.Log(name + " Facebook login failed: " + error);
    }

    void FacebookReceivedCustomRequest(object obj)
    {
        Debug.Log(name + " facebookReceivedCustomRequest");
        // The list is parsed before the refresh, so the empty-list check in RefreshFriendList sees
        // the new players.
        friendList.ParseFriendList(obj);
        RefreshFriendList();

        //For FriendList Button
        if (showLobby)
        {
            Manager.PhotonNetworkManager.Disconnect();
        }
    }

    void FacebookCustomRequestFailed(string error)
    {
        Debug.Log(name + "facebookCustomRequestFailed failed: " + error);
    }
    #endregion

    #region Button Callback
    public void PressChallengeButton()
    {
        Debug.Log("PressChallengeButton " + Manager.PhotonNetworkManager.State);
        // A room is created at once only in JoinedLobby; in any other state the pendingCreateRoom
        // flag set below makes the next RoomListUpdate create it.
        if (Manager.PhotonNetworkManager.State == ClientState.JoinedLobby)
        {
            retryCount++;
            Manager.NetworkEventManager.CreateRoom(Manager.PhotonNetworkManager, 1);
        }
        friendList.HideFriendList();
        pendingCreateRoom = true;

        Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);

        Muneris.LogEvent("[PVP] Create Room");

    }

    public void PressRandomMatchButton()
    {
        Debug.Log("PressRandomMatchButton " + Manager.PhotonNetworkManager.State);

        // Bots are created at once only in JoinedLobby; joinRandomMatch is set in every case, and
        // a two-player room clears it.
        if (Manager.PhotonNetworkManager.State == ClientState.JoinedLobby)
        {
            Debug.Log("Join immediately " + Manager.PhotonNetworkManager.State);
            Manager.NetworkEventManager.CreateBot(10);
        }

        friendList.HideFriendList();
        stateMsgObject.gameObject.SetActiveRecursively(false);

        joinRandomMatch = true;

        Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);

        Muneris.LogEvent("[PVP] Seek for Randam Match");
    }

    /// <summary>
    /// Only plays the button sound and logs the event; joining itself is not done here.
    /// </summary>
    public void PressJoinButton()
    {
        Debug.Log("PressJoinButton " + Manager.PhotonNetworkManager.State);

        Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);

        Muneris.LogEvent("[PVP] Join Game");
    }

    /// <summary>
    /// Two presses start a game. In FakePVP, the first press sets WaitingStartGame and opens the
    /// selection menu; back in the lobby, the second press disables the button, resets states,
    /// takes 30 points and loads the game. In PVP, nothing happens until ClientReady.
    /// </summary>
    public void PressStartButton()
    {
        if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
        {
            if (Manager.NetworkEventManager.ClientStartState == StartGameState.WaitingStartGame)
            {
                startButton.collider.enabled = false;
                Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
                Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;

                Manager.UserProfileManager.PvpPoint -= 30f;
                Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
            }
            else
            {
                // The computer opponent has no setup of its own, so back from this one the game starts.
                Manager.NetworkEventManager.ClientStartState = StartGameState.WaitingStartGame;
                Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.SelectionMenu);
            }
        }
        else if (Manager.NetworkEventManager.ClientReady)
        {
            // After setup, the host sends the start request and disables the button, then waits
            // for HandleResponseStartGame to load the game.
            if (Manager.NetworkEventManager.ClientStartState == StartGameState.WaitingStartGame)
            {
                Hashtable ht = new Hashtable();
                ht.Add(ParamKeyLobby.ReturnBool, false);
                Manager.RequestManager.SendRequestStartGame(ht);
                startButton.collider.enabled = false;
            }
            else
            {
                Hashtable ht = new Hashtable();
                ht.Add(ParamKeyLobby.ReturnBool, false);
                // The first PVP press asks the peer to start setup, and this side opens the
                // selection menu too.
                Manager.RequestManager.SendRequestStartSetup(ht);

                Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.SelectionMenu);
            }
        }
    }

    /// <summary>
    /// Returns to the lobby view in PVP mode with both start states reset to Normal.
    /// </summary>
    public void PressLeaveRoomButton()
    {
        ShowLobby(true);
        Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVP;
        Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
        Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;
    }

    #endregion

}
