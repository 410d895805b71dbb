/*
 * Drives a Photon load-balancing client through its connection life cycle: measuring master-server
 * regions, connecting, authenticating, joining the lobby, and moving to a game server to join or
 * create a room. Every network callback arrives through the IPhotonPeerListener methods while
 * Service runs, and each one is routed by the current State. The `server` field records which kind
 * of server the live connection belongs to, and `lastJoinType` records which request to repeat. A
 * room request is sent to the master first; a successful reply stores the game-server address and
 * deliberately disconnects, and the Disconnect callback then connects to the game server. After
 * the client authenticates there, the same join or create request is sent again. Lobby room lists,
 * room players and cloud statistics are cached in public members, and outcomes are reported
 * through `EventHandler`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon.LoadBalancing
{
using Hashtable = System.Collections.Hashtable;

/// <summary>
/// Byte keys for room properties. The create-room reply reads `PropsListedInLobby` from the game
/// property table with one of these keys.
/// </summary>
public class GameProperties
{
    public const Byte MaxPlayers	 = 255;             // max. number of players
    public const Byte IsVisible      = 254;                // is this room visible in the lobby
    public const Byte IsOpen         = 253;                // is the room initially open for incoming players
    public const Byte PlayerCount	 = 252;             // current number of players
    public const Byte Removed = 251;
    public const Byte PropsListedInLobby = 250;  
    public const Byte CleanupCacheOnLeave = 249;
}

public class EventCode 
{
    public const Byte GameList = 230;
    public const Byte GameListUpdate = 229;
    public const Byte QueueState = 228;
    public const Byte Match = 227;
    public const Byte AppStats = 226;
    public const Byte AzureNodeInfo = 210;
    /// <summary>
    /// This shares the value 253 with PropertiesChanged, so only one of the two can be a case label
    /// in a switch. OnEvent uses PropertiesChanged.
    /// </summary>
    [Obsolete("Use PropertiesChanged now.")]
    public const Byte SetProperties = 253;          // PropertiesChanged
    public const Byte Join		= 255;             // raised when player join game
    public const Byte Leave		= 254;                // raised when player leave game
    public const Byte PropertiesChanged  = 253;        // properties broadcasted in a room
}


/// <summary>
/// OnOperationResponse only handles codes 225 to 230. Replies to Leave, RaiseEvent, SetProperties
/// and GetProperties fall to its default branch and are ignored.
/// </summary>
public class OperationCode                  //! Values for all operation.
{
    public const Byte Authenticate = 230;
    public const Byte JoinLobby = 229;
    public const Byte LeaveLobby = 228;
    public const Byte CreateGame = 227;
    public const Byte JoinGame = 226;
    public const Byte JoinRandomGame = 225;
	public const Byte Leave		= 254;
    public const Byte RaiseEvent		= 253;
    public const Byte SetProperties		= 252;
    public const Byte GetProperties		= 251;
    
}

public class PhotonNetworkManager : IPhotonPeerListener
{
    /// <summary>
    /// Raised for connection, lobby, room and player outcomes. The data argument depends on the
    /// event: a room name, a player number, a ClientState, a StatusCode, or null.
    /// </summary>
    public delegate void PhotonEventHandler(PhotonNetworkManager pnManager, PhotonNetworkEvent e, object data);
    /// <summary>
    /// Receives every event code that OnEvent does not handle, together with the event's Data
    /// parameter if that parameter is a Hashtable, otherwise null.
    /// </summary>
    public delegate void PhotonCustomEventHandler(byte eventCode, Hashtable data);
    private enum ServerConnection { MasterServer, GameServer };

    /// <summary>
    /// Each array index is a region index. PingTest walks the array in order, and
    /// `perferServerRegion` selects the winning entry from it.
    /// </summary>
    public string[] MASTER_ADDRESS = new string[] { "app-us.exitgamescloud.com:5055", "app-eu.exitgamescloud.com:5055", "app-asia.exitgamescloud.com:5055" };

    public const string APP_ID = "YOUR_PHOTON_APP_ID"; 

    /// <summary>
    /// Replaced by every join or create call before the request is sent. The master's reply may
    /// rename it, and later replies fill its properties and players.
    /// </summary>
    public Room CurrentRoom;

    public event PhotonEventHandler EventHandler;
    public event PhotonCustomEventHandler CustomEventHandler;

    /// <summary>
    /// Set only when a Connect status arrives. Defaults to MasterServer. Operation replies branch
    /// on it, so the same operation code is handled differently on the master and on the game
    /// server.
    /// </summary>
    private ServerConnection server;
    /// <summary>
    /// Remembered across the switch to the game server, so that the Authenticate reply there knows
    /// whether to send the join or the create request again.
    /// </summary>
    private JoinType lastJoinType;
    /// <summary>
    /// Reset to 0 on every successful connect. Only the master-reconnect path stops at 30 retries;
    /// the game-server and lobby reconnect paths count without a limit.
    /// </summary>
    private int retryCount;

    /// <summary>
    /// Index into MASTER_ADDRESS of the fastest region measured so far. It stays 0 if no ping
    /// connection ever succeeds.
    /// </summary>
    public int perferServerRegion = 0;

    public string AppVersion { get; set; }
    public string AppId { get; set; }

    public string MasterServerAddress { get; protected internal set; }
    public string GameServerAddress { get; protected internal set; }

    public ClientState State { get; protected internal set; }

    public bool AutoJoinLobby { get; set; }

    public Dictionary<string, Room> Rooms { get; set; }
    public int PlayerId { get; private set; }
    public string PlayerName { get; private set; }

    public LoadBalancingPeer loadBalancingPeer { get; set; }

    public int PeerCount { get; set; } // photon cloud stats
    public int GameCount { get; set; } // photon cloud stats
    public int MasterPeerCount { get; set; } // photon cloud stats

    /// <summary>
    /// -1 means no region has been tried yet, so the first PingTest call moves to index 0.
    /// </summary>
    private int pingTestIndex = -1;
    /// <summary>
    /// -1 means no round trip has been recorded yet. The first successful ping therefore always
    /// becomes the best.
    /// </summary>
    private int bestRoundTripTime = -1;
    /// <summary>
    /// While this is false, ConnectToMaster runs the region ping test instead of a real connection.
    /// It becomes true after the last region has been tried.
    /// </summary>
    private bool completePingTestOnStart = false;

    public PhotonNetworkManager() : this(ConnectionProtocol.Udp)
    {
    }

    public PhotonNetworkManager(ConnectionProtocol protocolType)
    {
        // The peer reports its callbacks back to this object, so the callback methods below drive
        // the state machine.
        this.loadBalancingPeer = new LoadBalancingPeer(this, protocolType);
        this.Initialize();
    }

    public PhotonNetworkManager(IPhotonPeerListener listener, ConnectionProtocol protocolType)
    {
       
        // The peer reports to the supplied listener instead of this object. The callback methods
        // here only run if that listener passes its calls on.
        this.loadBalancingPeer = new LoadBalancingPeer(listener, protocolType);
        this.Initialize();
    }

    /// <summary>
    /// Shared setup for both constructors. It must run after the peer exists, because it sets a
    /// timeout on that peer.
    /// </summary>
    private void Initialize()
    {
        this.Rooms = new Dictionary<string, Room>();
        // A default address, overwritten by PingTest or by the Connect overloads before any real
        // connection is made.
        this.MasterServerAddress = "app.exitgamescloud.com:5055";
        this.AutoJoinLobby = true;
        this.loadBalancingPeer.DisconnectTimeout = 5000;
        CustomTypes.Register();
    }

    /// <summary>
    /// Returns true when disconnected or when there is no room, so a client playing alone counts as
    /// host. Otherwise it compares the room's master client id with the actor number this client
    /// was given on joining.
    /// </summary>
    public bool IsHost()
    {
		if (State == ClientState.Disconnected || CurrentRoom == null)
        {
            return true;
        }
        return (CurrentRoom.MasterClientId == PlayerId);
    }
    
	/// <summary>
	/// Returns false while the ping test is still running, even though a ping connection may have
	/// started. Only the call made after the test completes returns the result of the real connect.
	/// </summary>
	public bool ConnectToMaster(string appId, string appVersion, string playerName)
    {
        this.AppId = appId;
        this.AppVersion = appVersion;
        this.PlayerName = playerName;
        if (!completePingTestOnStart)
        {
            // Starts or advances the region measurement. PingTest calls back into this method once
            // every region has been tried.
            PingTest();
        }
        else
        {
            Debug.Log("ConnectToMaster : MasterServerAddress " + MasterServerAddress + " , AppId " + AppId);
            if (this.loadBalancingPeer.Connect(this.MasterServerAddress, this.AppId))
            {
                this.State = ClientState.ConnectingToMasterserver;
                return true;
            }

        } 
        return false;
    }

    /// <summary>
    /// Begins the connect sequence. The Connect status triggers encryption, encryption triggers
    /// authentication, and the Authenticate reply may join the lobby.
    /// </summary>
    public virtual bool Connect() 
    {
        if (this.loadBalancingPeer.Connect(this.MasterServerAddress, this.AppId))
        {
            this.State = ClientState.ConnectingToMasterserver;
            return true;
        }
        return false;
    }

    public bool Connect(string serverAddress, string applicationName)
    {
        this.MasterServerAddress = serverAddress;
        this.AppId = applicationName;
        return this.Connect();
    }

    /// <summary>
    /// Sets the same two fields as the two-argument overload and then connects in the same way.
    /// </summary>
    public bool Connect(string serverAddress, string applicationName, byte node)
    {
        this.MasterServerAddress = serverAddress;
        this.AppId = applicationName;
        return this.Connect();
    }

    /// <summary>
    /// Marks the state as Disconnecting before the peer disconnects. The Disconnect callback then
    /// falls into its final branch, which reports Disconnected to handlers.
    /// </summary>
    public void Disconnect()
    {
        this.State = ClientState.Disconnecting;
        this.loadBalancingPeer.Disconnect();
    }

    /// <summary>
    /// The room name is not known yet. The master's reply fills it in, and the game server is then
    /// asked to join that named room.
    /// </summary>
    public bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        State = ClientState.Joining;
        lastJoinType = JoinType.JoinRandomRoom;

        this.CurrentRoom = new Room();
        Hashtable actorProps = new Hashtable();
        // The player name is stored under byte key 255, which is the key CacheActorProperties
        // reads names from.
        actorProps[(byte)255] = PlayerName;
        return this.loadBalancingPeer.OpJoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, actorProps);
    }

    public bool JoinRoom(string roomName)
    {
        State = ClientState.Joining;
        lastJoinType = JoinType.JoinRoom;

        // Starts from an empty room holding only the name. Cached properties and players from any
        // earlier room are dropped.
        this.CurrentRoom = new Room(roomName);
        Hashtable actorProps = new Hashtable();
        // The string key "254" carries an id taken from Manager.NetworkEventManager, alongside the
        // name stored under byte key 255.
        actorProps[((byte)254).ToString()] = Manager.NetworkEventManager.PlayerID;
        actorProps[(byte)255] = PlayerName;
        return this.loadBalancingPeer.OpJoinRoom(roomName, actorProps);
    }

    public bool CreateRoom(string roomName, bool isVisible, bool isOpen, byte maxPlayers, Hashtable customGameProperties, string[] propsListedInLobby)
    {
        State = ClientState.Joining;
        lastJoinType = JoinType.CreateRoom;

        // Stores every creation argument in the room, because the same request is rebuilt from
        // these fields when it is sent again to the game server.
        this.CurrentRoom = new Room(roomName, customGameProperties, isVisible, isOpen, maxPlayers, propsListedInLobby);
        Hashtable actorProps = new Hashtable();
        actorProps[((byte)254).ToString()] = Manager.NetworkEventManager.PlayerID;
        actorProps[(byte)255] = PlayerName;
        return this.loadBalancingPeer.OpCreateRoom(roomName, isVisible, isOpen, maxPlayers, customGameProperties, propsListedInLobby, actorProps);
    }

    /// <summary>
    /// Returns false if no room was ever entered. Otherwise the state tells the Disconnect callback
    /// to report a game-server disconnect instead of reconnecting.
    /// </summary>
    public bool LeaveRoom()
    {
        if (CurrentRoom == null)
        {
            return false;
        }
        State = ClientState.DisconnectingFromGameserver;
        this.loadBalancingPeer.Disconnect();
        return true;
    }

    /// <summary>
    /// The state chosen here decides what the Disconnect callback does. On the master it connects
    /// on to the game server; on the game server it only reports Disconnected.
    /// </summary>
    private void DisconnectToReconnect()
    {
        State = (server == ServerConnection.MasterServer) ? ClientState.DisconnectingFromMasterserver : ClientState.DisconnectingFromGameserver;
        this.loadBalancingPeer.Disconnect();
    }

    /// <summary>
    /// Uses the address taken from the master's last successful room reply. The Connect status then
    /// marks the game server as the active server.
    /// </summary>
    private bool ConnectToGameServer()
    {
		Debug.Log("Connecting to GameServer : " + GameServerAddress);
        if (this.loadBalancingPeer.Connect(this.GameServerAddress, this.AppId))
        {
            this.State = ClientState.ConnectingToGameserver;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Must be called regularly. Callbacks to this manager run during this call, so every state
    /// change here happens on the calling thread.
    /// </summary>
    public void Service()
    {
        this.loadBalancingPeer.Service();
    }

    /// <summary>
    /// Refuses to send any table that lacks the ParamKeyBasic.EventCode key, and only logs the
    /// refusal. The event code itself travels separately as the first argument.
    /// </summary>
    public void RaiseEvent(byte eventCode, Hashtable evData)
    {
        if (evData.Contains(ParamKeyBasic.EventCode) == false)
        {
            UnityEngine.Debug.Log("Require Key missing, sent Event abort");
            return;
        }

        this.loadBalancingPeer.OpRaiseEvent(eventCode, evData, true, 0);
    }
    /// <summary>
    /// Replaces both handler lists on this manager with the delegates registered on the other
    /// manager, keeping their order. If the other manager has none, the handler here is cleared.
    /// </summary>
    public void CopyHandler(PhotonNetworkManager pnManager)
    {
        EventHandler = null;
        if (pnManager.EventHandler != null)
        {
            foreach (PhotonEventHandler func in pnManager.EventHandler.GetInvocationList())
            {
                EventHandler += func;
            }
        }
        CustomEventHandler = null;
        if (pnManager.CustomEventHandler != null)
        {
            foreach (PhotonCustomEventHandler func in pnManager.CustomEventHandler.GetInvocationList())
            {
                CustomEventHandler += func;
            }
        }
    }

    /// <summary>
    /// Clears only the custom-event subscribers. Subscribers to EventHandler stay attached.
    /// </summary>
    public void ResetCustomEventHandler()
    {
        UnityEngine.Debug.Log(Application.loadedLevelName + " --reset");
        CustomEventHandler = null;
    }

    /// <summary>
    /// Room names must be at least eight characters long, with three digits at positions 5 to 7;
    /// any other name makes Substring or int.Parse throw. For example, rooms "room_003" and
    /// "room_007" give a maximum of 7, so the result is "room_008". With no rooms the result is
    /// "room_001".
    /// </summary>
    public string GetNextAvailableRoomName()
    {
        Dictionary<string, Room> rooms = Rooms;
        int maxNum = 0;

        foreach (string roomName in rooms.Keys)
        {
            // Characters at index 5 to 7, for example "007" from "room_007".
            string numStr = roomName.Substring(5, 3);
            int num = int.Parse(numStr);
            maxNum = Mathf.Max(num, maxNum);
        }

        // The "000" format pads to three digits. Past 999 the number gets a fourth digit, and that
        // is not reread by the three-character Substring.
        return "room_" + (maxNum + 1).ToString("000");
    }
  
    /// <summary>
    /// Each call tries the next region. With three addresses, calls one to three connect to index
    /// 0, 1 and 2, and the fourth call ends the test. The Connect callback records each round trip
    /// and drops the connection.
    /// </summary>
    public void PingTest()
    {
        if (this.pingTestIndex + 1 < MASTER_ADDRESS.Length)
        {
            this.pingTestIndex++;
            this.MasterServerAddress = MASTER_ADDRESS[this.pingTestIndex];
            Debug.Log("PingTest ConnectToMaster : MasterServerAddress " + MasterServerAddress + " , AppId " + AppId);
            if (this.loadBalancingPeer.Connect(this.MasterServerAddress, this.AppId))
            {
                this.State = ClientState.ConnectingToMasterserver;
            }
        }
        else
        {
            Debug.Log("**** End ping test -- PerferRegoin = " + (ServerRegion)perferServerRegion + " round Trip " + bestRoundTripTime);
            completePingTestOnStart = true; 
            // Connects for real to the region with the lowest recorded round trip, or to index 0
            // if none was recorded.
            MasterServerAddress = MASTER_ADDRESS[this.perferServerRegion];
            // Because the flag is now set, ConnectToMaster makes the real connection instead of
            // calling back into PingTest.
            ConnectToMaster(this.AppId, this.AppVersion, this.PlayerName);
        }
    
    }


    private void CacheGameProperties(Hashtable gameProperties)
    {
        // Either value may be missing, for example when a reply carries no game properties.
        // Nothing is cached in that case.
        if (CurrentRoom != null && gameProperties != null)
        {
            CurrentRoom.CacheProperties(gameProperties);
        }
    }

    /// <summary>
    /// With target numbers, each target's sub-table is merged into a player already in the room,
    /// and unknown players are skipped. Without targets, every key is an actor number: known
    /// players are updated, and unknown ones are created from the name stored under byte key 255
    /// and added to the room.
    /// </summary>
    private void CacheActorProperties(Hashtable actorProperties, params int[] targetActorNrs)
    {
        if (actorProperties != null && actorProperties.Count > 0)
        {
            if (targetActorNrs.Length > 0)
            {
                foreach (int nr in targetActorNrs)
                {
                    Player player = CurrentRoom.GetPlayer(nr);
                    if (player != null)
                    {
                        player.CacheProperties(actorProperties[nr] as Hashtable);
                    }
                }
            }
            else
            {
                foreach (int nr in actorProperties.Keys)
                {
                    Hashtable player = (Hashtable)actorProperties[nr];
                    string name = (string)player[(byte)255];
                    Player actor = CurrentRoom.GetPlayer(nr);
                    if (actor == null)
                    {
                        actor = CreatePlayer(name, player);
                        CurrentRoom.AddPlayer(nr, actor);
                    }
                    else
                    {
                        actor.CacheProperties(player);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Virtual so that a subclass can return its own Player type. The Join event also uses this
    /// method, passing an empty name.
    /// </summary>
    protected internal virtual Player CreatePlayer(string actorName, Hashtable actorProperties)
    {
        var player = new Player(actorName);
        player.CacheProperties(actorProperties);
        return player;
    }

    /// <summary>
    /// Writes each message to both the console and the Unity log. The level is not used for
    /// filtering here.
    /// </summary>
    public virtual void DebugReturn(DebugLevel level, string message)
    {
        Console.Out.WriteLine(message);
        Debug.Log(message);
    }

    public virtual void OnOperationResponse(OperationResponse operationResponse)
    {
        Hashtable gameProperties, actorProperties;

        switch (operationResponse.OperationCode)
        {
            case OperationCode.Authenticate:
                // Any non-zero result aborts the session. The resulting Disconnect callback
                // reports Disconnected to handlers.
                if (operationResponse.ReturnCode != 0)
                {
                    this.State = ClientState.Disconnecting;
                    this.Disconnect();
                }
                else
                {
                    // The same reply means different things on the two servers. On the master it
                    // leads into the lobby; on the game server it sends the saved room request
                    // again.
                    if (State == ClientState.ConnectedToMaster)
                    {
                        State = ClientState.Authenticated;
                        if (this.AutoJoinLobby)
                        {
                            this.loadBalancingPeer.OpJoinLobby();
                        }
                    }
                    else if (State == ClientState.ConnectedToGameserver)
                    {
                        State = ClientState.Joining;
                        if (lastJoinType == JoinType.JoinRoom || lastJoinType == JoinType.JoinRandomRoom)
                        {
                            // A random join is also sent again as a named join, because the
                            // master's reply has already put the chosen room's name into
                            // CurrentRoom.
                            JoinRoom(this.CurrentRoom.Name);
                        }
                        else if (lastJoinType == JoinType.CreateRoom)
                        {
                            CreateRoom(this.CurrentRoom.Name, this.CurrentRoom.IsVisible, this.CurrentRoom.IsOpen, this.CurrentRoom.MaxPlayers, this.CurrentRoom.CustomProperties, this.CurrentRoom.PropsListedInLobby);
                        }
                    }
                }
                break;
            case OperationCode.JoinLobby:
                State = ClientState.JoinedLobby;
                // The lobby's room list starts empty. The GameList event that follows fills it.
                Rooms = new Dictionary<string, Room>();
                if (EventHandler != null)
                {
                    EventHandler(this, PhotonNetworkEvent.JoinedLobby, null);
                }
                break;
            case OperationCode.JoinRandomGame:
                // Only the master handles random joins, so this reply is ignored on a game server.
                if (server == ServerConnection.MasterServer)
                {
                    switch (operationResponse.ReturnCode)
                    {
                        case 0:
                            this.GameServerAddress = (string)operationResponse[ParameterCode.Address];
                            string gameID = operationResponse[ParameterCode.RoomName] as string;
                            if (!String.IsNullOrEmpty(gameID))
                            {
                                this.CurrentRoom.Name = gameID;
                            }
                            // The state becomes DisconnectingFromMasterserver, so the Disconnect
                            // callback connects to the address just stored.
                            this.DisconnectToReconnect();
                            break;
                        // The client logs this code as no random match found and stays in its
                        // current state. Unlike the default branch, it does not set JoinedLobby.
                        case 32760:
                            this.loadBalancingPeer.Listener.DebugReturn(DebugLevel.ERROR, "No Random Match Found.");
                            if (EventHandler != null)
                            {
                                EventHandler(this, PhotonNetworkEvent.RandomJoinFailed, CurrentRoom.Name);
                            }
                            break;
                        default:
                            if (loadBalancingPeer.DebugOut >= DebugLevel.ERROR)
                            {
                                loadBalancingPeer.Listener.DebugReturn(DebugLevel.ERROR, String.Format("Getting into game failed, client stays on masterserver: {0}.", operationResponse.ToStringFull()));
                            }
                            State = ClientState.JoinedLobby;
                            if (EventHandler != null)
                            {
                                EventHandler(this, PhotonNetworkEvent.RandomJoinFailed, CurrentRoom.Name);
                            }
                            break;
                    }
                }
                break;
            case OperationCode.CreateGame:
                if (server == ServerConnection.GameServer)
                {
                    if (operationResponse.ReturnCode == 0)
                    {
                        this.State = ClientState.Joined;
                        // The client's actor number in the room. IsHost compares it with the
                        // room's master client id.
                        this.PlayerId = (int)operationResponse[(byte)ParamKeyPlayer.ACTOR];
                        gameProperties = (Hashtable)operationResponse[ParameterCode.GameProperties];
                        actorProperties = (Hashtable)operationResponse[ParameterCode.PlayerProperties];
                        string[] propsListedInLobby = gameProperties[(byte)GameProperties.PropsListedInLobby] as string[];
                        this.CacheGameProperties(gameProperties);
                        this.CacheActorProperties(actorProperties);
                        if (EventHandler != null)
                        {
                            EventHandler(this, PhotonNetworkEvent.CreatedRoom, CurrentRoom.Name);
                        }
                    }
                    else
                    {
                        Debug.Log("Error Code: " + operationResponse.ReturnCode);
                        this.loadBalancingPeer.Listener.DebugReturn(DebugLevel.ERROR, "Create failed on GameServer. Changing back to MasterServer.");
                        // Leaving the game server here only reports Disconnected through the
                        // Disconnect callback; there is no automatic return to the master in that
                        // path.
                        DisconnectToReconnect();
                        if (EventHandler != null)
                        {
                            EventHandler(this, PhotonNetworkEvent.CreateRoomFailed, null);
                        }
                    }
                }
                else
                {
                    switch (operationResponse.ReturnCode)
                    {
                        case 0:
                            this.GameServerAddress = (string)operationResponse[ParameterCode.Address];
                            string gameID = operationResponse[ParameterCode.RoomName] as string;
                            if (!String.IsNullOrEmpty(gameID))
                            {
                                this.CurrentRoom.Name = gameID;
                            }
                            this.DisconnectToReconnect();
                            break;
                        // Logged as a room name that already exists. The client stays on the
                        // master in the lobby state.
                        case 32766:
                            this.loadBalancingPeer.Listener.DebugReturn(DebugLevel.ERROR, "Game Id Already Exists.");
                            State = ClientState.JoinedLobby;
                            if (EventHandler != null)
                            {
                                EventHandler(this, PhotonNetworkEvent.CreateRoomFailed, null);
                            }
                            break;
                        default:
                            Debug.LogWarning(loadBalancingPeer.DebugOut + " Error Code: " + operationResponse.ReturnCode + ":" + operationResponse.ToStringFull());
                            if (loadBalancingPeer.DebugOut >= DebugLevel.ERROR)
                            {
                                loadBalancingPeer.Listener.DebugReturn(DebugLevel.ERROR, String.Format("Getting into game failed, client stays on masterserver: {0}.", operationResponse.ToStringFull()));
                            }
                            State = ClientState.JoinedLobby;
                            if (EventHandler != null)
                            {
                                EventHandler(this, PhotonNetworkEvent.CreateRoomFailed, null);
                            }
                            break;
                    }
                }
                break;
            case OperationCode.JoinGame:
                if (server == ServerConnection.GameServer)
                {
                    switch (operationResponse.ReturnCode)
                    {
                        case 0:
                            Debug.Log("Game Server Game Joined");
                            State = ClientState.Joined;
                            PlayerId = (int)operationResponse[(byte)ParamKeyPlayer.ACTOR];
                            gameProperties = (Hashtable)operationResponse[ParameterCode.GameProperties];
                            actorProperties = (Hashtable)operationResponse[ParameterCode.PlayerProperties];

                            this.CacheGameProperties(gameProperties);
                            this.CacheActorProperties(actorProperties);
                            if (EventHandler != null)
                            {
                                EventHandler(this, PhotonNetworkEvent.JoinedRoom, CurrentRoom.Name);
                            }
                            break;
                        // Logged as a room that does not exist on the game server. The client
                        // leaves the game server and handlers receive JoinRoomFailed with the room
                        // name.
                        case 32758:
                            Debug.Log("Game Server Game Does Not Exist");
                            DisconnectToReconnect();
                            if (EventHandler != null)
                            {
                                EventHandler(this, PhotonNetworkEvent.JoinRoomFailed, CurrentRoom.Name);
                            }
                            break;
                        default:
                            Debug.Log("Error Code: " + operationResponse.ReturnCode);
                            this.loadBalancingPeer.Listener.DebugReturn(DebugLevel.ERROR, "Create failed on GameServer. Changing back to MasterServer.");
                            DisconnectToReconnect();
                            if (EventHandler != null)
                            {
                                // Unlike the previous case, this failure passes null instead of
                                // the room name.
                                EventHandler(this, PhotonNetworkEvent.JoinRoomFailed, null);
                            }
                            break;
                    }
                }
                else
                {
                    switch (operationResponse.ReturnCode)
                    {
                        case 0:
                            this.GameServerAddress = (string)operationResponse[ParameterCode.Address];
                            string gameID = operationResponse[ParameterCode.RoomName] as string;
                            if (!String.IsNullOrEmpty(gameID))
                            {
                                this.CurrentRoom.Name = gameID;
                            }
                            this.DisconnectToReconnect();
                            break;
                        default:
                            if (loadBalancingPeer.DebugOut >= DebugLevel.ERROR)
                            {
                                loadBalancingPeer.Listener.DebugReturn(DebugLevel.ERROR, String.Format("Getting into game failed, client stays on masterserver: {0}.", operationResponse.ToStringFull()));
                            }
                            State = ClientState.JoinedLobby;
                            if (EventHandler != null)
                            {
                                EventHandler(this, PhotonNetworkEvent.JoinRoomFailed, CurrentRoom.Name);
                            }
                            break;
                    }
                }
                break;
            default:
                break;
        }
    }

    public virtual void OnStatusChanged(StatusCode statusCode)
    {
        Debug.Log("Status Code: " + statusCode);

        switch (statusCode)
        {
            case StatusCode.Connect:
                // Both checks use the state at the time of the callback, so at most one of them
                // matches. Encryption starts below in either case.
                if (this.State == ClientState.ConnectingToGameserver)
                {
                    if (this.loadBalancingPeer.DebugOut >= DebugLevel.ALL)
                    {
                        this.loadBalancingPeer.Listener.DebugReturn(DebugLevel.ALL, "Connected to gameserver.");
                    }
                    State = ClientState.ConnectedToGameserver;
                    server = ServerConnection.GameServer;
                }
                if (this.State == ClientState.ConnectingToMasterserver)
                {
                    if (this.loadBalancingPeer.DebugOut >= DebugLevel.ALL)
                    {
                        this.loadBalancingPeer.Listener.DebugReturn(DebugLevel.ALL, "Connected to masterserver.");
                    }
                    // While the ping test is still running, a master connection only measures the
                    // region. Encryption and authentication are skipped because the method returns
                    // early.
                    if (!completePingTestOnStart)
                    {
                        Debug.Log("**** Ping test ++ record " + MasterServerAddress + " " + loadBalancingPeer.RoundTripTime);
                        // A strictly lower round trip is needed to win, so on a tie the earlier
                        // region is kept.
                        if (bestRoundTripTime == -1 || loadBalancingPeer.RoundTripTime < bestRoundTripTime)
                        {
                            bestRoundTripTime = loadBalancingPeer.RoundTripTime;
                            perferServerRegion = pingTestIndex;

                        }
                        State = ClientState.Disconnected;
                        // The ping connection only measures the round trip: it is dropped, and the
                        // Disconnected event's reconnect tries the next region.
                        this.loadBalancingPeer.Disconnect();
                        return;
                    }
                    else
                    {
                        State = ClientState.ConnectedToMaster;
                        server = ServerConnection.MasterServer;
                    }
                }
                retryCount = 0;
                // Encryption comes first; its result, success or failure, leads to authentication.
                this.loadBalancingPeer.EstablishEncryption();
                break;
            case StatusCode.Disconnect:
                {
                    Debug.Log("OnStatusChanged to disconnect: " + State + " " + retryCount);
                    // The branches are chosen by the state set before disconnecting.
                    // DisconnectToReconnect, LeaveRoom, Disconnect and TimeoutDisconnect each lead
                    // to a different branch.
                    if (State == ClientState.DisconnectingFromMasterserver)
                    {
                        this.ConnectToGameServer();
                    }
                    else if (State == ClientState.DisconnectingFromGameserver)
                    {
                        if (EventHandler != null)
                        {
                            EventHandler(this, PhotonNetworkEvent.Disconnected, ClientState.DisconnectingFromGameserver);
                        }
                    }
                    else if (State == ClientState.ConnectingToGameserver)
                    {
                        UnityEngine.Debug.Log("reconnect game server ... " + retryCount);

                        // A failed create is not retried on the game server. The whole sequence
                        // restarts from the master instead.
                        if (lastJoinType == JoinType.CreateRoom)
                        {
                            retryCount = 0;
                            ConnectToMaster(this.AppId, this.AppVersion, PlayerName);
                        }
                        else
                        {
                            retryCount++;
                            ConnectToGameServer();
                        }


                    }
                    else if (State == ClientState.ConnectingToMasterserver)
                    {
                        retryCount++;
                        UnityEngine.Debug.Log("reconnect master server ... " + retryCount);
                        // At most 30 retries in a row. During the ping test, each retry goes
                        // through ConnectToMaster into PingTest, which moves on to the next
                        // region.
                        if (retryCount < 30)
                        {
                            ConnectToMaster(this.AppId, this.AppVersion, PlayerName);
                        }
                        else
                        {
                            State = ClientState.Disconnected;
                            UnityEngine.Debug.Log("Retry over 30 time. set Disconnect");
                        }
                        
                    }
                    else if (State == ClientState.JoinedLobby)
                    {
                        // Reached after a drop while in the lobby, for example a timeout. The
                        // client reconnects to the master without a retry limit.
                        retryCount++;
                        UnityEngine.Debug.Log("reconnect master server ... " + retryCount);
                        ConnectToMaster(this.AppId, this.AppVersion, PlayerName);
                    }
                    else
                    {
                        // Covers a Disconnected state set by the ping test, and a Disconnecting
                        // state set by Disconnect().
                        State = ClientState.Disconnected;
                        if (EventHandler != null)
                        {
                            EventHandler(this, PhotonNetworkEvent.Disconnected, ClientState.Disconnected);
                        }
                    }
                }
                break;
            case StatusCode.EncryptionFailedToEstablish:
                this.loadBalancingPeer.Listener.DebugReturn(DebugLevel.ERROR, "Encryption wasn't established: " + statusCode + ". Going to authenticate anyways.");
                // Authentication is attempted even without encryption.
                goto case StatusCode.EncryptionEstablished;
            case StatusCode.EncryptionEstablished:
                if (!this.loadBalancingPeer.OpAuthenticate(this.AppId, this.AppVersion))
                {
                    this.loadBalancingPeer.Listener.DebugReturn(DebugLevel.ERROR, "Error Authenticating! Did not work.");
                }
                break;
            case StatusCode.Exception:
                switch (this.State)
                {
                    case ClientState.ConnectingToMasterserver:
                    case ClientState.ConnectingToGameserver:
                        this.loadBalancingPeer.Listener.DebugReturn(DebugLevel.WARNING, "Exception while connecting to: " + loadBalancingPeer.ServerAddress + ". Check if the server is available.");
                        // A null address also leads to the localhost warnings.
                        if (this.loadBalancingPeer.ServerAddress == null || this.loadBalancingPeer.ServerAddress.StartsWith("127.0.0.1"))
                        {
                            this.loadBalancingPeer.Listener.DebugReturn(DebugLevel.WARNING, "The server address is 127.0.0.1 (localhost): Make sure the server is running on this machine. Android and iOS emulators have their own localhost.");
                            if (this.State == ClientState.ConnectingToGameserver)
                            {
                                this.loadBalancingPeer.Listener.DebugReturn(DebugLevel.WARNING, "This might be a misconfiguration in the game server config. You need to edit it to a (public) address.");
                            }
                        }
                        State = ClientState.Disconnected;
                        if (EventHandler != null)
                        {
                            EventHandler(this, PhotonNetworkEvent.FailedToConnect, statusCode);
                        }
                        break;
                    default:
                        State = ClientState.Disconnected;
                        if (EventHandler != null)
                        {
                            EventHandler(this, PhotonNetworkEvent.ConnectionFail, statusCode);
                        }
                        break;
                }
                // Sets Disconnecting, so the later Disconnect callback reports Disconnected a
                // second time, after FailedToConnect or ConnectionFail.
                this.Disconnect();
                break;
            case StatusCode.ExceptionOnConnect:
                State = ClientState.Disconnected;
                if (EventHandler != null)
                {
                    EventHandler(this, PhotonNetworkEvent.FailedToConnect, statusCode);
                }
                break;
            case StatusCode.TimeoutDisconnect:
                // The state is left unchanged here, so the Disconnect callback that follows
                // reconnects according to the state the client was in, for example JoinedLobby.
                loadBalancingPeer.Disconnect();
                break;
            case StatusCode.DisconnectByServerLogic:
                UnityEngine.Debug.LogWarning(this.PlayerName + " disconnected by serverlogic");
                // Only adds a warning log, then shares the handling of the other server-side
                // drops.
                goto case StatusCode.ExceptionOnReceive;
            case StatusCode.DisconnectByServer:
            case StatusCode.ExceptionOnReceive:
            case StatusCode.DisconnectByServerUserLimit:
                Debug.Log("Disconnected: " + State);
                // Failures while in the lobby or while connecting are reported as FailedToConnect;
                // any other state is reported as ConnectionFail.
                switch (State)
                {
                    case ClientState.JoinedLobby:
                    case ClientState.ConnectingToGameserver:
                    case ClientState.ConnectingToMasterserver:
                        loadBalancingPeer.Listener.DebugReturn(DebugLevel.WARNING, statusCode + " while connecting to: " + loadBalancingPeer.ServerAddress + ". Check if the server is available");
                        State = ClientState.Disconnected;
                        if (EventHandler != null)
                        {
                            EventHandler(this, PhotonNetworkEvent.FailedToConnect, statusCode);
                        }
                        break;
                    default:
                        State = ClientState.Disconnected;
                        if (EventHandler != null)
                        {
                            EventHandler(this, PhotonNetworkEvent.ConnectionFail, statusCode);
                        }
                        break;
                }
                this.Disconnect();
                break;  
			default:
				break;
        }
    }

    public virtual void OnEvent(EventData photonEvent)
    {
		switch (photonEvent.Code)
        {
            case EventCode.GameList:
                Debug.Log("Event Code: EventCode.GameList **** " + photonEvent.ToStringFull());
                // A full list replaces the cache, then the update code below merges its entries.
                this.Rooms = new Dictionary<string, Room>();
                goto case EventCode.GameListUpdate;   
            case EventCode.GameListUpdate:
                Debug.Log("Event Code: EventCode.GameListUpdate **** " + photonEvent.ToStringFull());
                // Keys are room names and values are their property tables. A room marked as
                // removed is dropped from the cache; any other room replaces or adds the cached
                // entry.
                Hashtable games = (Hashtable)photonEvent[(byte)ParamKeyLobby.GAMES];
                foreach (string gameName in games.Keys)
                {
                    Room room = new Room(gameName, (Hashtable)games[gameName]);

                    if (room.removedFromList)
                    {
                        this.Rooms.Remove(gameName);
                    }
                    else
                    {
                        if (Rooms.ContainsKey(gameName))  //updating an existing game
                        {
                            Rooms[gameName] = room;
                        }
                        else
                        {
                            Rooms.Add(gameName, room);
                        }
                    }
                }
                if (EventHandler != null)
                {
                    EventHandler(this, PhotonNetworkEvent.RoomListUpdate, null);
                }
	            break;
            case EventCode.Join:
                Debug.Log("Event Code: EventCode.Join **** " + photonEvent.ToStringFull());
	            int playerId =  (int)photonEvent[(byte)ParamKeyPlayer.ACTOR];
                var isSelf = this.PlayerId == playerId;
                Hashtable join_actorProperties = (Hashtable)photonEvent[(byte)ParamKeyPlayer.ACTOR_WILL_PROPERTIES];

                if (CurrentRoom != null)
                {
                    Player player = CurrentRoom.GetPlayer(playerId);
                    if ( player == null)
                    {
                        // Players that joined before this client are added by CacheActorProperties
                        // with their names. A player added here by the Join event gets an empty
                        // name.
                        var actor = CreatePlayer(string.Empty, join_actorProperties);
                        CurrentRoom.AddPlayer(playerId, actor);
                    }
                }
                if (EventHandler != null)
                {
                    EventHandler(this, PhotonNetworkEvent.PlayerConnected, playerId);
                }
                break;
            case EventCode.Leave:
                Debug.Log("Event Code: EventCode.Leave **** " + photonEvent.ToStringFull());
                int peerId = (int)photonEvent[(byte)ParamKeyPlayer.ACTOR];

                CurrentRoom.RemovePlayer(peerId);
                if (EventHandler != null)
                {
                    EventHandler(this, PhotonNetworkEvent.PlayerDisconnected, peerId);
                }
                break;
            // Overwrites the three counters, then notifies handlers so they can read them.
            case EventCode.AppStats:
                PeerCount = (int)photonEvent[(byte)ParamKeyAppStats.NUM_OF_PEER];
                GameCount = (int)photonEvent[(byte)ParamKeyAppStats.NUM_OF_GAME];
                MasterPeerCount = (int)photonEvent[(byte)ParamKeyAppStats.NUM_OF_MASTER_PEER];
                if (EventHandler != null)
                {
                    EventHandler(this, PhotonNetworkEvent.AppStats, null);
                }
                break;
            case EventCode.AzureNodeInfo:
                Debug.Log("OnEvent: EventCode.AzureNodeInfo");
                break;
            case EventCode.Match:
                Debug.Log("OnEvent: EventCode.Match");
                break;
            case EventCode.PropertiesChanged:
                Debug.Log("OnEvent: EventCode.PropertiesChanged");
                break;
            case EventCode.QueueState:
                Debug.Log("OnEvent: EventCode.QueueState");
                   break;
            default:
                // Event codes not listed above, such as those sent through RaiseEvent, reach here.
                if (this.CustomEventHandler != null)
                {
                    this.CustomEventHandler(photonEvent.Code, photonEvent[ParameterCode.Data] as Hashtable);
                }
                break;
        }
    }
}
}
