/*
 * Runs the game's online player-versus-player matchmaking on a Photon load-balancing client, plus
 * optional extra "bot" clients kept in pnManagerList, and pumps them all every frame from Update.
 * Connection and room events from every client arrive in HandleNetworkEvent, which creates rooms,
 * joins random rooms and retries on failure by stepping through a room priority. Custom events
 * then run a two-step handshake between the two players in a room: client-ready, then start-setup,
 * which moves both sides toward the game. The state this leaves behind (clientReady, hostInLobby
 * and the two start states) is read by the Lobby screen. UpdatePvpPoint refills a PVP ticket
 * balance from a timestamp stored in PlayerPrefs and keeps the room's AllowJoins flag in line with
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

public class NetworkEventManager : MonoBehaviour
{
    /// <summary>
    /// Replaced with the Facebook user id once the Graph "me" request in SendFBRequestME succeeds;
    /// it is sent as HostPlayerID when a room is created.
    /// </summary>
    private string playerID = "000000";
    /// <summary>
    /// Fallback names, used when there is no valid Facebook session or when playerName is still
    /// null at room creation.
    /// </summary>
    private string[] DEFAULT_PLAYER_NAME = { "Player" };
    public bool DisableMsg;

    /// <summary>
    /// Assigned from outside through the Lobby property; every handler that touches it checks for
    /// null first.
    /// </summary>
    private Lobby lobby = null;
    /// <summary>
    /// Set true once either side of the ready handshake succeeds, and cleared when a PVP alert is
    /// rejected.
    /// </summary>
    private bool clientReady = false;
    /// <summary>
    /// This side's progress toward starting the game, set to WaitingStartGame when a start-setup
    /// request arrives.
    /// </summary>
    private StartGameState startGameState = StartGameState.Normal;
    /// <summary>
    /// The other player's progress, set to WaitingStartGame when its start-setup response reports
    /// success.
    /// </summary>
    private StartGameState clientStartState = StartGameState.Normal;

    /// <summary>
    /// Set from the InLobby flag in the other player's client-ready response.
    /// </summary>
    private bool hostInLobby = false;

    /// <summary>
    /// Appended to roomName as a three-digit suffix, so each create-room retry asks for a new room
    /// name.
    /// </summary>
    private int retryCount = 0;
    /// <summary>
    /// Priority of the room currently being created or searched for; RandomJoinFailed steps it down
    /// toward BASE_PRIORITY.
    /// </summary>
    private int roomPriority = 0;
    /// <summary>
    /// Status text shown by the debug GUI, written by the event handler and rebuilt in OnGUI2.
    /// </summary>
    private string statusMsg = string.Empty;
    /// <summary>
    /// Base name for rooms this device creates, set to the device's unique identifier in Start.
    /// </summary>
    private string roomName = null;
    /// <summary>
    /// Highest acceptable main-client round-trip time in milliseconds; PassAcceptanceTest allows
    /// values equal to it.
    /// </summary>
    public int MAX_DEPLY = 600;
    /// <summary>
    /// Extra clients filled by CreateBot; Start replaces whatever list the inspector assigned.
    /// </summary>
    public List<PhotonNetworkManager> pnManagerList;
    /// <summary>
    /// Show ticket of the last "ready for challenge" popup, -1 until one is shown; used to hide
    /// that popup when another player connects.
    /// </summary>
    private int lastPrompPvpAlertIndex = -1;
    /// <summary>
    /// Remaining-time figure in seconds, computed in UpdatePvpPoint and returned by
    /// GetNextPvpRemainTime.
    /// </summary>
    private int nextPvpPointTime = 0;
    public const int BASE_PRIORITY = 0;

    public StartGameState StartGameState
    {
        get { return this.startGameState; }
        set { this.startGameState = value; }
    }

    public StartGameState ClientStartState
    {
        get { return this.clientStartState; }
        set { this.clientStartState = value; }
    }

    public string PlayerID
    {
        get { return this.playerID; }
        set { this.playerID = value; }
    }

    public string PlayerName
    {
        get { return this.playerName; }
        set { this.playerName = value; }
    }

    public string PlayerPic
    {
        get { return this.playerPic; }
        set { this.playerPic = value; }
    }

    public bool HostInLobby
    {
        get { return this.hostInLobby; }
        set { this.hostInLobby = value; }
    }

    public bool ClientReady
    {
        get { return this.clientReady; }
        set { this.clientReady = value; }
    }

    public string RoomName
    {
        get { return this.roomName; }
        set { this.roomName = value; }
    }

    public Lobby Lobby
    {
        get { return this.lobby; }
        set { this.lobby = value; }
    }

    /// <summary>
    /// Always measures the main client, never a bot.
    /// </summary>
    public int RoundTripTime
    {
        get { return Manager.PhotonNetworkManager.loadBalancingPeer.RoundTripTime; }
    }

    private string playerName = null;
    private string playerPic = null;

    /// <summary>
    /// Localized disconnect notice for other code to read through PendingMessage; nothing in this
    /// class clears it.
    /// </summary>
    private string pendingMessage = null;
    public string PendingMessage
    {
        get { return pendingMessage; }
        set { pendingMessage = value; }
    }

    // Use this for initialization
    public void Start()
    {
        // The device identifier keeps room names from colliding between devices, and retryCount
        // varies them on one device.
        roomName = SystemInfo.deviceUniqueIdentifier;

        if (!Manager.FacebookWrapper.IsSessionValid()) {
            // With the single "Player" entry, Random.Range(0, 0) returns 0, so the name is
            // "Player".
            playerName = DEFAULT_PLAYER_NAME[UnityEngine.Random.Range(0, DEFAULT_PLAYER_NAME.Length - 1)];
            Manager.UserProfileManager.ReloadPVPProfile();
        }

        // Unity calls OnEnable before Start, so on the first enable this component has not yet
        // asked the main client to connect.
        Manager.PhotonNetworkManager.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", playerName);
        Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;

        InitFacebook();

        // The list must exist before the first Update, which services every entry.
        this.pnManagerList = new List<PhotonNetworkManager>();
    }

    public void CreateBot(int count)
    {
        // The old bots are dropped without leaving their rooms, so they stop being serviced in
        // Update.
        this.pnManagerList.Clear();
        pnManagerList = new List<PhotonNetworkManager>();
        for (int i = 0; i < count; i++)
        {
            PhotonNetworkManager pn = new PhotonNetworkManager();
			// Each bot gets playerName plus a two-digit index, for example suffixes "00" and "01"
			// for two bots.
			pn.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", playerName + i.ToString("00"));
            pn.EventHandler += HandleNetworkEvent;
            // CopyHandler is given the main client, and the bot also reports to HandleNetworkEvent
            // like the main client.
            pn.CopyHandler(Manager.PhotonNetworkManager);
            pnManagerList.Add(pn);
        }
    }

    public bool IsBot(PhotonNetworkManager pnManager)
    {
        // Any manager other than the main client counts as a bot.
        return !(pnManager == Manager.PhotonNetworkManager);
    }

    public PhotonNetworkManager FindConnectedBot(string gameServerAddress)
    {
        // Returns the first bot that is in the Joined state on the given game server, or null;
        // bots with no address are skipped.
        foreach (PhotonNetworkManager p in pnManagerList)
        {
            if (p.GameServerAddress != null)
                if (p.State == ClientState.Joined && p.GameServerAddress.Equals(gameServerAddress))
                {
                    return p;
                }
        }
        return null;
    }

    public void ClearBot()
    {
        Debug.Log("clear bot");
        // Each bot is told to leave its room before the list is emptied, after which Update no
        // longer services them.
        for (int i = 0; i < pnManagerList.Count; i++)
        {
            pnManagerList[i].LeaveRoom();
        }
        pnManagerList.Clear();
    }

    public void OnEnable()
    {
        // Re-subscribing here and on every level load keeps the custom-event handlers attached
        // after scene changes.
        RefreshHandler();
        // If the main client is already in the lobby and its latency passes, a room is created
        // right away instead of waiting for the next JoinedLobby event.
        if (Manager.PhotonNetworkManager.State == ClientState.JoinedLobby && PassAcceptanceTest())
        {
            CreateRoom();

        }

    }

    /// <summary>
    /// A level's LevelManager clears every custom handler as it goes, so each new level subscribes
    /// them again.
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
        RefreshHandler();
    }

    public void RefreshHandler()
    {
        // Each handler is removed before being added, so repeated calls leave one subscription of
        // each rather than stacking duplicates.
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestClientReady;
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleResponseClientReady;
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestPVPAlert;

        Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestClientReady;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseClientReady;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestPVPAlert;

        Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestStartSetup;
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleResponseStartSetup;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestStartSetup;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseStartSetup;
    }

    public void Update()
    {
        // The main client is pumped everywhere except inside a PlayGame scene in PVE mode.
        // Tickets and bots are updated every frame regardless.
        if (Manager.UserProfileManager.GetSelectedProfile().GameMode != GamePlayMode.PVE ||
            Manager.SceneManager == null ||
            Manager.SceneManager.CurrentScene != Scene.PlayGame)
        {
            Manager.PhotonNetworkManager.Service();
            CheckValidRoomState();
        }
        UpdatePvpPoint();

        for (int i = 0; i < pnManagerList.Count; i++)
        {
            pnManagerList[i].Service();
        }



    }

    //-----------------------------
    //	Custom Function
    //-----------------------------

    public void CreateRoom()
    {
        // Always targets the main client at priority 0.
        CreateRoom(Manager.PhotonNetworkManager, 0);
    }

    public void CreateRoom(PhotonNetworkManager pnManager, int priority)
    {
        // These keys are listed as visible in the lobby, so JoinRandomRoom on other clients can
        // filter on AllowJoins and Priority.
        string[] exposedPropsList = { "HostPlayer", "ClientPlayer", "AllowJoins", "HostPlayerID", "ClientPlayerID", "Priority" };
        UserProfile currentProfile = Manager.UserProfileManager.GetSelectedProfile();

        Hashtable hashCustomProps = new Hashtable();
        // AllowJoins is true only with enough PVP points and outside FakePVP mode; UpdatePvpPoint
        // and PressPVPAlertPopup update it later.
        hashCustomProps.Add("AllowJoins", Manager.UserProfileManager.EnoughPvpPoint() && !(currentProfile.GameMode == GamePlayMode.FakePVP));
        hashCustomProps.Add("SelectedHero", Manager.UserProfileManager.GetSelectedProfile().HeroKey);
        // Stored so CreateRoomFailed can retry with the same priority.
        this.roomPriority = priority;
        hashCustomProps.Add("Priority", priority);

        if(playerName == null)
            playerName = DEFAULT_PLAYER_NAME[UnityEngine.Random.Range(0, DEFAULT_PLAYER_NAME.Length - 1)];

        hashCustomProps.Add("HostPlayer", PlayerName);
        hashCustomProps.Add("HostPlayerID", PlayerID);

        // Room names look like the device id plus a suffix such as "002" after two failures; the
        // room is visible, open and holds 2 players.
        pnManager.CreateRoom(roomName + retryCount.ToString("000"), true, true, 2, hashCustomProps, exposedPropsList);
    }

    public void JoinRandomRoom()
    {
        JoinRandomRoom(Manager.PhotonNetworkManager, 0);
    }

    /// <summary>
    /// Finds only rooms whose AllowJoins equals this client's own value and whose Priority matches
    /// exactly, so a player without enough points is matched with rooms that also have AllowJoins
    /// false.
    /// </summary>
    public void JoinRandomRoom(PhotonNetworkManager pnManager, int priority)
    {
        Debug.Log("Try JoinRandomRoom");
        Hashtable expectedCustomRoomProperties = new Hashtable();
        expectedCustomRoomProperties.Add("AllowJoins", Manager.UserProfileManager.EnoughPvpPoint() && !(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP));
        this.roomPriority = priority;
        expectedCustomRoomProperties.Add("Priority", priority);
        // A failure comes back as RandomJoinFailed, where the priority is lowered and the join
        // retried.
        pnManager.JoinRandomRoom(expectedCustomRoomProperties, 2);
    }

    /// <summary>
    /// Adds handlers without removing them first, so each call adds another subscription; the PVP
    /// alert handler is not added here.
    /// </summary>
    public void AddCustomHandler()
    {
        Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestClientReady;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseClientReady;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestStartSetup;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseStartSetup;
    }

    public void CheckValidRoomState()
    {
        // Latency is not enforced in the game or lobby scenes, so a match in progress is not
        // dropped for lag.
        if (Manager.SceneManager.CurrentScene == Scene.PlayGame || Manager.SceneManager.CurrentScene == Scene.Lobby)
            return;

        // With MAX_DEPLY at 600, a round trip of 650 ms leaves the room, while 600 ms keeps it.
        if (Manager.PhotonNetworkManager.State == ClientState.Joined && !PassAcceptanceTest())
        {
            Manager.PhotonNetworkManager.LeaveRoom();
        }
    }

    public bool PassAcceptanceTest()
    {
        // Compares the main client's round-trip time only.
        return this.RoundTripTime <= MAX_DEPLY;
    }

    public bool IsConnectedToInternet()
    {
        bool bConnectedToInternet = false;
        // Only Wi-Fi or carrier data counts as connected; any other reachability value returns
        // false.
        if (UnityEngine.iPhoneSettings.internetReachability == iPhoneNetworkReachability.ReachableViaWiFiNetwork || UnityEngine.iPhoneSettings.internetReachability == iPhoneNetworkReachability.ReachableViaCarrierDataNetwork)
        {
            bConnectedToInternet = true;
        }

        return bConnectedToInternet;
    }

    public void PressPVPAlertPopup(PopupResponse response)
    {
        switch (response)
        {
            case PopupResponse.Confirm:
                // Two players are present, so the match goes ahead in the lobby scene.
                if (Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2)
                {
                    Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
                }
                else
                {
                    // Otherwise the player faces a locally made opponent in FakePVP mode.
                    Manager.UserProfileManager.EnemyProfile = new PVPProfile(true, true);
                    Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.FakePVP;
                    Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
                    // Closing AllowJoins keeps a real player from joining the room while a fake
                    // match runs.
                    if (Manager.PhotonNetworkManager.CurrentRoom != null && Manager.PhotonNetworkManager.State == ClientState.Joined && Manager.PhotonNetworkManager.CurrentRoom.CustomProperties["AllowJoins"] != null)
                    {
                        bool allowJoin = (bool)Manager.PhotonNetworkManager.CurrentRoom.CustomProperties["AllowJoins"];
                        if (allowJoin)
                        {
                            Hashtable hashProp = new Hashtable();
                            hashProp.Add("AllowJoins", false);
                            Manager.PhotonNetworkManager.CurrentRoom.SetCustomProperties(hashProp);
                        }
                    }
                }
                break;
            case PopupResponse.Cancel:
                // Declining tells the other player, through SendRequestPVPAlert, that the
                // challenge was rejected.
                SendRequestPVPAlert();
                break;
            case PopupResponse.Close:
                break;
        }
    }

    public void AutoLoginChange()
    {
        // The main client follows the auto-login setting: it connects when the setting is on and
        // disconnects when it is off.
        if (Manager.UserProfileManager.PVPAutoLogin)
            Manager.PhotonNetworkManager.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", playerName);
        else
            Manager.PhotonNetworkManager.Disconnect();
    }

    public void SendRequestPVPAlert()
    {
        // cancel confirmation try client not ready again
        ClientReady = false;
        Hashtable hashResponse = new Hashtable();
        hashResponse.Add(ParamKeyLobby.RejectPVPAlert, true);
        // The game server address lets the receiving side find, through FindConnectedBot, a bot
        // that is joined on the same server.
        hashResponse.Add(ParamKeyBasic.GameServerIP, Manager.PhotonNetworkManager.GameServerAddress);
        Manager.RequestManager.SendRequestPVPAlert(hashResponse);
    }

    public void SendResponseStartSetup()
    {
        Hashtable hash = new Hashtable();
        // Tells the other side, handled in HandleResponseStartSetup, that this side finished its
        // setup.
        hash.Add(ParamKeyLobby.ReturnBool, true);
        Manager.ResponseManager.SendResponseStartSetup(hash);
    }

    //-----------------------------
    //	Handler
    //-----------------------------

    public void HandleNetworkEvent(PhotonNetworkManager sender, PhotonNetworkEvent e, object data)
    {
        // Events from every client are ignored during gameplay.
        if (Manager.SceneManager.CurrentScene == Scene.PlayGame)
            return;

        // Only events from the main client are logged.
        if (!IsBot(sender))
            Debug.Log("/// " + name + " : " + IsBot(sender) + " : " + e + " " + Manager.PhotonNetworkManager.State);

        switch (e)
        {
            case PhotonNetworkEvent.Disconnected:
                statusMsg = string.Empty;
                // With auto-login on, a lost connection reconnects at once.
                if (Manager.UserProfileManager.PVPAutoLogin)
                {
                    if (IsBot(sender))
                    {
                        // A bot reconnects only while it is still in pnManagerList, so bots
                        // removed by ClearBot or CreateBot stay offline; the reconnect uses
                        // playerName without the bot's index suffix.
                        for (int i = 0; i < pnManagerList.Count; i++)
                        {
                            if (sender == pnManagerList[i])
                            {
                                sender.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", playerName);
                                break;
                            }
                        }
                    }
                    else
                    {
                        Manager.PhotonNetworkManager.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", playerName);
                    }
                }

                // A disconnect during PVP selection leaves a message for the UI.
                if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP && Manager.SceneManager.CurrentScene == Scene.SelectionMenu)
                {
                    Debug.Log("You disconnect in scene " + Manager.SceneManager.CurrentScene + " " + lobby);
                    pendingMessage = Localization.instance.Get("txt_PlayerDisconnectLobby");
                }
                break;
            case PhotonNetworkEvent.PlayerConnected:
                // Any popup being shown is taken down using the last alert ticket before a new one
                // may appear.
                if (Manager.PopupManager.IsShowing)
                {
                    Manager.PopupManager.HidePopup(lastPrompPvpAlertIndex);
                }
                // sender may be a bot, so the player count is read from the room of whichever
                // client raised the event.
                if (sender.CurrentRoom.Players.Count == 2 && Manager.SceneManager.CurrentScene != Scene.Lobby)
                {
                    // Show Popup
                    Debug.Log("----- Player Room is ready");
                    Localization loc = Localization.instance;
                    Hashtable hashDef = new Hashtable();
                    hashDef.Add("Title", " ");
                    hashDef.Add("Message", loc.Get("txt_ReadyForChallenge"));
                    hashDef.Add("OKButtonLabel", loc.Get("txt_Yes"));
                    hashDef.Add("CancelButtonLabel", loc.Get("txt_No"));
                    string popupId = ((int)PopupType.Massage).ToString();
                    Definition popupDef = new Definition(popupId);
                    popupDef.AttributeMap = hashDef;
                    // The ticket is kept so the next PlayerConnected event can hide this popup.
                    lastPrompPvpAlertIndex = Manager.PopupManager.ShowPopup(PressPVPAlertPopup, popupDef).showTicket;
                }
                break;
            case PhotonNetworkEvent.JoinedRoom:
                Debug.Log("=== Room joined");
                // Only the side that did not create the room starts the ready handshake, sending
                // its PVP profile so the other side can set it as the enemy.
                if (!sender.IsHost())
                {
                    Hashtable hash = new Hashtable();
                    hash.Add(ParamKeyLobby.ReturnBool, false);
                    hash.Add(ParamKeyLobby.StartGameState, false);
                    hash.Add(ParamKeyLobby.PVPProfile, Manager.UserProfileManager.PvpProfile);
                    // The request goes through Manager.RequestManager, whichever client joined the
                    // room.
                    Manager.RequestManager.SendRequestClientReady(hash);
                    Debug.Log("--- Room joined");
                   
                }
                break;
            case PhotonNetworkEvent.CreatedRoom:
                Debug.Log("Room Created");
                // After a room is created, a later RandomJoinFailed starts stepping down from the
                // base priority.
                this.roomPriority = BASE_PRIORITY;
                break;
            case PhotonNetworkEvent.CreateRoomFailed:
                // Raising retryCount changes the room name suffix, so the retry asks for a new
                // name at the same priority.
                retryCount++;
                statusMsg = "create room fail, creating a new room, name : room" + retryCount.ToString("000");
                CreateRoom(sender, this.roomPriority);
                break;
            case PhotonNetworkEvent.RandomJoinFailed:
                statusMsg = "Random join fail  , no game room find";
                retryCount++;
                // Priority search steps down: a failed join at priority 1 retries at 0.
                if (this.roomPriority - 1 >= BASE_PRIORITY)
                {
                    this.roomPriority = this.roomPriority - 1;
                    JoinRandomRoom(sender, this.roomPriority);
                }
                else if (IsBot(sender))
                {
                    // A bot keeps retrying at the base priority until a room turns up.
                    JoinRandomRoom(sender, BASE_PRIORITY);
                }
                else
                {
                    // The main client stops searching and creates its own room at priority 1.
                    CreateRoom(sender, 1);
                }
                break;
            case PhotonNetworkEvent.JoinedLobby:
                // The parameterless CreateRoom always targets the main client, whichever client
                // raised the event.
                if (Manager.SceneManager.CurrentScene != Scene.Lobby && PassAcceptanceTest())
                {
                    CreateRoom(); // if Accecptance Test fail don't create that room 	
                }
                // Bots start searching at priority 1 so they look for main-client rooms rather
                // than creating their own.
                if (IsBot(sender))
                {
                    JoinRandomRoom(sender, 1);
                }
                break;
            case PhotonNetworkEvent.JoinRoomFailed:
                // A failed direct join disconnects the main client, whichever client raised the
                // event; with auto-login on, the Disconnected case reconnects it.
                Manager.PhotonNetworkManager.Disconnect();
                statusMsg = " join fail ";
                break;
            case PhotonNetworkEvent.PlayerDisconnected:
                // Clearing both start states stops a start that was half set up when the opponent
                // left during selection.
                if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP && Manager.SceneManager.CurrentScene == Scene.SelectionMenu)
                {
                    Manager.NetworkEventManager.StartGameState = global::StartGameState.Normal;
                    Manager.NetworkEventManager.ClientStartState = global::StartGameState.Normal;
                    Debug.Log("Opponent disconnect in scene " + Manager.SceneManager.CurrentScene + " " + lobby);
                    pendingMessage = Localization.instance.Get("txt_OpponentDisconnectLobby");
                }
                break;
            default:
                break;
        }
    }

    public void HandleRequestPVPAlert(byte eventCode, Hashtable evData)
    {
        // The shared custom-event stream is filtered by request code, so other events are ignored.
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SendRejectPVP, evData))
            return;
        Hashtable response = evData;
        // The received table is reused as the reply, and a missing reject flag is answered with a
        // false result.
        if (!evData.Contains((int)ParamKeyLobby.RejectPVPAlert))
        {
            Debug.Log("Require RejectPVPAlert not found");
            response.Add(ParamKeyLobby.ReturnBool, false);
            Manager.ResponseManager.SendResponseClientReady(response);
        }
        else
        {

            Debug.Log("HandleRequestPVPAlert ");
            // Outside a random match, the rejection turns this side's room into a FakePVP match:
            // popup, lobby, bots and ready flag are cleared, and the main client leaves the room.
            if (this.lobby != null && !this.lobby.JoinRandomMatch)
            {
                Manager.PopupManager.HideLastPopup();
                Manager.UserProfileManager.EnemyProfile = new PVPProfile(true, true);
                Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.FakePVP;
                this.lobby.ShowLobby(false);
                ClearBot();
                this.ClientReady = false;
                Manager.PhotonNetworkManager.LeaveRoom();
            }
            else if (evData.Contains((int)ParamKeyBasic.GameServerIP))
            {
                // In a random match, only a bot joined on the rejecting player's server leaves its
                // room.
                string gameServerAddress = (string)evData[(int)ParamKeyBasic.GameServerIP];
                Debug.Log(gameServerAddress);
                PhotonNetworkManager pn = FindConnectedBot(gameServerAddress);
                if (pn != null)
                {
                    pn.LeaveRoom();
                }
            }
            else
            {
                Debug.Log("Old version");
            }

        }
    }

    public void HandleRequestClientReady(byte eventCode, Hashtable evData)
    {
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SendReady, evData))
            return;

        // The reply is a fresh table: the received one already holds the request's event code.
        Hashtable response = new Hashtable();
        // A request without both the ready flag and the sender's profile gets a false reply.
        if (!evData.Contains((int)ParamKeyLobby.ReturnBool) || !evData.Contains((int)ParamKeyLobby.PVPProfile))
        {
            Debug.Log("Require ParamKeyLobby not found");
            response.Add(ParamKeyLobby.ReturnBool, false);
            Manager.ResponseManager.SendResponseClientReady(response);
        }
        else
        {

            Debug.Log("HandleRequestClientReady");
            // The sender's profile becomes the enemy, and the reply carries this side's own
            // profile.
            clientReady = true;
            Manager.UserProfileManager.EnemyProfile = (PVPProfile)evData[(int)ParamKeyLobby.PVPProfile];
            response[ParamKeyLobby.ReturnBool] = true;
            // Tells the requester whether this side is already on the lobby screen; the requester
            // stores it as hostInLobby.
            response[ParamKeyLobby.InLobby] = Manager.SceneManager.CurrentScene.ToString() == Scene.Lobby.ToString();
            response[ParamKeyLobby.PVPProfile] = Manager.UserProfileManager.PvpProfile;
            if (lobby != null && Manager.SceneManager.CurrentScene.ToString() == Scene.Lobby.ToString())
            {
                lobby.ShowLobby(false);
            }
            Manager.ResponseManager.SendResponseClientReady(response);
        }
    }

    public void HandleResponseClientReady(byte eventCode, Hashtable evData)
    {
        // Reacts only to client-ready responses; a false result or missing keys leaves all state
        // unchanged.
        if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.ClientReady, evData))
            return;
        if (!evData.Contains((int)ParamKeyLobby.ReturnBool) || !evData.Contains((int)ParamKeyLobby.InLobby) || !evData.Contains((int)ParamKeyLobby.PVPProfile))
        {
            Debug.Log("Require ParamKeyLobby not found");
        }
        else if ((bool)evData[(int)ParamKeyLobby.ReturnBool])
        {
            clientReady = true;
            // The reply's InLobby flag tells this side whether the other player is already on the
            // lobby screen.
            hostInLobby = (bool)evData[(int)ParamKeyLobby.InLobby];
            Debug.Log("HandleResponseClientReady " + hostInLobby);
            Manager.UserProfileManager.EnemyProfile = ((PVPProfile)evData[(int)ParamKeyLobby.PVPProfile]);
            // Only when both players are on the lobby screen are the popup and lobby panel hidden.
            if (lobby != null && Manager.SceneManager.CurrentScene.ToString() == Scene.Lobby.ToString() && hostInLobby)
            {
                Manager.PopupManager.HideLastPopup();
                lobby.ShowLobby(false);
            }
        }
    }

    public void HandleRequestStartSetup(byte eventCode, Hashtable evData)
    {
        // The received table is reused for the reply.
        Hashtable response = evData;
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SendStartSetup, evData))
            return;


        // A request without the flag is answered with a false result.
        if (!evData.ContainsKey((int)ParamKeyLobby.ReturnBool))
        {
            Debug.Log("ParamKeyLobby.ReturnBool not found");
            response.Add(ParamKeyLobby.ReturnBool, false);
            Manager.ResponseManager.SendResponseStartSetup(response);
        }
        else
        {
            response[ParamKeyLobby.ReturnBool] = true;
            // This side now waits for the start; back in the lobby it answers that its setup is done.
            startGameState = StartGameState.WaitingStartGame;
            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.SelectionMenu);
        }
    }

    /// <summary>
    /// Filters by response code, then records that the other player is waiting to start and
    /// notifies the lobby.
    /// </summary>
    public void HandleResponseStartSetup(byte eventCode, Hashtable evData)
    {
        if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.StartSetup, evData))
            return;

        if (!evData.ContainsKey((int)ParamKeyLobby.ReturnBool))
        {
            Debug.Log("ParamKeyLobby.ReturnBool not found");
        }
        else
        {
            if ((bool)evData[(int)ParamKeyLobby.ReturnBool])
            {
                // A false result changes nothing.
                clientStartState = StartGameState.WaitingStartGame;
                if (lobby != null)
                {
                    lobby.ReceiveClientFinishSetup();
                }
            }
        }
    }

    /// <summary>
    /// Time of the last ticket refill, saved as text in PlayerPrefs so it survives restarts.
    /// </summary>
    private DateTime LastGetPVPDateTIME
    {
        get
        {
            // The first read stores the current time, so a fresh install starts counting from now.
            if (!PlayerPrefs.HasKey("LastPvpPointTime"))
            {
                Debug.Log(DateTime.Now.ToString());
                PlayerPrefs.SetString("LastPvpPointTime", DateTime.Now.ToString());
            }
            // Written with DateTime.ToString and read back with Convert.ToDateTime, which both use
            // the current culture.
            return Convert.ToDateTime(PlayerPrefs.GetString("LastPvpPointTime"));
        }
        set { PlayerPrefs.SetString("LastPvpPointTime", value.ToString()); }
    }

    /// <summary>
    /// 1 PVP ticket per 30s
    /// </summary>
    private void UpdatePvpPoint()
    {
        // Refills only while the balance is under 90. The check comes before adding, so 85 points
        // with 300 s elapsed becomes 95.
        float currentPoint = Manager.UserProfileManager.PvpPoint;
        if (currentPoint < 90)
        {
            DateTime nowDateTime = DateTime.Now;
            TimeSpan remainTimeSpan = nowDateTime - LastGetPVPDateTIME;
            float prevPoint = currentPoint;
            // Whole 30-second periods only: 75 s elapsed adds 2 points.
            currentPoint = currentPoint + (float)Math.Truncate(remainTimeSpan.TotalSeconds / 30);
            // With 10 points and 75 s elapsed, currentPoint is 12 and the result is (int)(900 - 75
            // - 12 * 30) = 465.
            this.nextPvpPointTime = (int)(900 - remainTimeSpan.TotalSeconds - (currentPoint % 30) * 30);
            // After a refill the timestamp moves to now, so the extra 15 s in the 75 s example
            // does not count toward the next point.
            if (currentPoint > prevPoint)
                LastGetPVPDateTIME = nowDateTime;
            else
            {
                // If no full period has passed, the balance and timestamp stay as they were and
                // time keeps building up.
                currentPoint = prevPoint;
            }
            Manager.UserProfileManager.PvpPoint = currentPoint;
            // While joined, the room's AllowJoins is kept equal to the same condition CreateRoom
            // uses, so random joins keep finding or skipping it correctly as points change.
            if (Manager.PhotonNetworkManager.CurrentRoom != null && Manager.PhotonNetworkManager.State == ClientState.Joined && Manager.PhotonNetworkManager.CurrentRoom.CustomProperties["AllowJoins"] != null)
            {
                bool allowJoin = (bool)Manager.PhotonNetworkManager.CurrentRoom.CustomProperties["AllowJoins"];
                if (allowJoin != Manager.UserProfileManager.EnoughPvpPoint() || Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
                {
                  
                    Hashtable hashProp = new Hashtable();
                    hashProp.Add("AllowJoins", Manager.UserProfileManager.EnoughPvpPoint() && !(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP));
                    Manager.PhotonNetworkManager.CurrentRoom.SetCustomProperties(hashProp);
                }
            }
        }
        else
        {
            // At 90 or more, the timestamp follows the clock, so time spent at that level earns
            // nothing later.
            DateTime nowDateTime = DateTime.Now;
            LastGetPVPDateTIME = nowDateTime;
        }
    }

    /// <summary>
    /// The value last computed by UpdatePvpPoint, stale while the balance is 90 or more.
    /// </summary>
    public int GetNextPvpRemainTime()
    {
        return this.nextPvpPointTime;
    }


    //--------------------------
    //	Facebook Callback
    //--------------------------

    public void InitFacebook()
    {
        // Without a valid session nothing is requested, and Start's default name stays.
        if (Manager.FacebookWrapper.IsSessionValid())
        {
            SendFBRequestME();
        }
    }

    private void SendFBRequestME()
    {
        // The callback ignores errors and empty results; on success it replaces the id and name,
        // and the name is also copied into the PVP profile.
        Facebook.instance.graphRequest("me", HTTPVerb.GET, (error, obj) => {
            if (error != null) return;
            if (obj == null) return;

            var dict = (Hashtable)obj;
            PlayerID = (string)dict["id"];
            PlayerName = (string)dict["name"];

            Manager.UserProfileManager.PvpProfile.PlayerName = playerName;
            // The picture address is built from the Facebook id on the Graph API host.
            PlayerPic = "https://graph.facebook.com/" + PlayerID + "/picture";

            // The profile is reloaded after the Facebook name is written into it; Start reloads it
            // only when there is no session.
            Manager.UserProfileManager.ReloadPVPProfile();
            Debug.Log(name + " FB me : " + PlayerID + ":" + Manager.UserProfileManager.PvpProfile.PlayerName);
        });
    }

    #region Debug

    /// <summary>
    /// Debug overlay: the main client's id, name, round-trip time and latency limit at the top,
    /// then one column 100 pixels wide for each bot.
    /// </summary>
    public void OnGUI2()
    {
        Vector2 center = new Vector2(Screen.width / 2, 40);
        GUI.Label(new Rect(center.x - 140, center.y - 40, 100, 50), "PlayerID: " + Manager.PhotonNetworkManager.PlayerId);
        GUI.Label(new Rect(center.x - 140 + 100, center.y - 40, 100, 50), Manager.PhotonNetworkManager.PlayerName);
        GUI.Label(new Rect(center.x - 140, center.y - 20, 140, 50),
                         "RoundTripTime: " + RoundTripTime);
        GUI.Label(new Rect(center.x, center.y - 20, 140, 50), "delay check " + MAX_DEPLY + "\n" + Manager.PhotonNetworkManager.GameServerAddress);

        for (int i = 0; i < pnManagerList.Count; i++)
        {
            GUI.Label(new Rect(0 + i * 100, 220, 100, 50), i + " ID: " + pnManagerList[i].PlayerId);
            GUI.Label(new Rect(0 + i * 100, 240, 140, 50), pnManagerList[i].PlayerName);
            GUI.Label(new Rect(0 + i * 100, 260, 100, 50), "[" + pnManagerList[i].loadBalancingPeer.RoundTripTime + "]");
            GUI.Label(new Rect(0 + i * 100, 280, 100, 50), pnManagerList[i].State.ToString());
            // Each bot's button starts a random join at priority 1, like the JoinedLobby path.
            if (GUI.Button(new Rect(i * 100, 320, 100, 40), "random join"))
            {
                JoinRandomRoom(pnManagerList[i], 1);
            }


            // For a joined bot, lists the room, server and players, marking the room's master
            // client with [M].
            if (pnManagerList[i].State == ClientState.Joined)
            {
                string log = string.Empty;
                log = pnManagerList[i].CurrentRoom.Name;
                log += "\n" + pnManagerList[i].GameServerAddress;
                log += "\nNo of player :" + pnManagerList[i].CurrentRoom.Players.Count;

                foreach (KeyValuePair<int, Player> player in pnManagerList[i].CurrentRoom.Players)
                {
                    log += "\n" + player.Key + ") " + player.Value.Name;
                    if (pnManagerList[i].CurrentRoom.MasterClientId == player.Key)
                    {
                        log += "[M]";
                    }
                }
                GUI.Label(new Rect(0 + i * 100, 340, 100, 220), log.ToString());
            }
            // Every column shows the same hostInLobby flag, which belongs to this component and
            // not to that bot.
            GUI.Label(new Rect(0 + i * 100, 360, 100, 220), Manager.NetworkEventManager.HostInLobby.ToString());

        }


        // The status text is drawn before it is rebuilt below, so it shows the value from the
        // previous call.
        if (Manager.SceneManager.CurrentScene != Scene.Lobby &&
            Manager.SceneManager.CurrentScene != Scene.PlayGame)
        {
            GUI.Label(new Rect(Screen.width / 2 + 10, 40, 200, 120), statusMsg);
        }
        // Only the Disconnected and Joined states overwrite the status text; in other states the
        // messages set by HandleNetworkEvent stay.
        switch (Manager.PhotonNetworkManager.State)
        {
            case ClientState.Disconnected:
                statusMsg = string.Empty;
                break;
            case ClientState.Joined:
                statusMsg = Manager.PhotonNetworkManager.CurrentRoom.Name;
                statusMsg += "\n" + Manager.PhotonNetworkManager.GameServerAddress;
                statusMsg += "\nNo of player :" + Manager.PhotonNetworkManager.CurrentRoom.Players.Count;

                foreach (KeyValuePair<int, Player> player in Manager.PhotonNetworkManager.CurrentRoom.Players)
                {
                    statusMsg += "\n" + player.Key + ") " + player.Value.Name;
                    if (Manager.PhotonNetworkManager.CurrentRoom.MasterClientId == player.Key)
                    {
                        statusMsg += "[M]";
                    }
                }

                break;
        }
    }
    #endregion
}
