// Stand-in for the Photon LoadBalancing client library (ExitGames.Client.Photon.LoadBalancing): the
// peer's operations, the client states, Room and Player, and the parameter codes the stand-in server
// uses. The game's own GameProperties, EventCode and OperationCode live in src/.
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum ClientState
    {
        Uninitialized,
        ConnectingToMasterserver,
        ConnectedToMaster,
        Authenticated,
        JoinedLobby,
        DisconnectingFromMasterserver,
        ConnectingToGameserver,
        ConnectedToGameserver,
        Joining,
        Joined,
        DisconnectingFromGameserver,
        Disconnecting,
        Disconnected,
    }

    /// <summary>Keys of the parameters in the stand-in server's answers and events.</summary>
    public static class ParameterCode
    {
        /// <summary>Game-server address in the master's create/join answers.</summary>
        public const byte Address = 230;
        public const byte RoomName = 255;
        /// <summary>An actor's number: in create/join answers on the game server, and in Join and Leave events.</summary>
        public const byte ActorNr = 254;
        public const byte GameProperties = 248;
        /// <summary>actorNr → properties in create/join answers; the joining actor's properties in a Join event.</summary>
        public const byte PlayerProperties = 249;
        /// <summary>The content of a RaiseEvent.</summary>
        public const byte Data = 245;
        /// <summary>Room name → lobby properties in GameList and GameListUpdate events.</summary>
        public const byte GameList = 222;
    }

    public class LoadBalancingPeer : PhotonPeer
    {
        public LoadBalancingPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType) : base(listener, protocolType)
        {
        }

        public virtual bool OpAuthenticate(string appId, string appVersion)
        {
            return IsConnected && GameServer.Authenticate(this, appId);
        }

        public virtual bool OpJoinLobby()
        {
            return IsConnected && GameServer.JoinLobby(this);
        }

        public virtual bool OpCreateRoom(string roomName, bool isVisible, bool isOpen, byte maxPlayers, Hashtable customGameProperties, string[] propsListedInLobby, Hashtable actorProperties)
        {
            return IsConnected && GameServer.CreateRoom(this, roomName, isVisible, isOpen, maxPlayers, customGameProperties, propsListedInLobby, actorProperties);
        }

        public virtual bool OpJoinRoom(string roomName, Hashtable actorProperties)
        {
            return IsConnected && GameServer.JoinRoom(this, roomName, actorProperties);
        }

        public virtual bool OpJoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, Hashtable actorProperties)
        {
            return IsConnected && GameServer.JoinRandomRoom(this, expectedCustomRoomProperties, expectedMaxPlayers, actorProperties);
        }

        /// <summary>Sends a copy of the content to every other actor of the room; outside a room it is dropped.</summary>
        public virtual bool OpRaiseEvent(byte eventCode, Hashtable evData, bool sendReliable, byte channelId)
        {
            return IsConnected && GameServer.RaiseEvent(this, eventCode, evData);
        }
    }

    /// <summary>A room as the client sees it: from the lobby list, or the one it is in.</summary>
    public class Room
    {
        public bool removedFromList;

        public Room() : this(null)
        {
        }

        public Room(string roomName)
        {
            Name = roomName;
            IsVisible = true;
            IsOpen = true;
            CustomProperties = new Hashtable();
            PropsListedInLobby = new string[0];
            Players = new Dictionary<int, Player>();
        }

        public Room(string roomName, Hashtable roomProperties) : this(roomName)
        {
            CacheProperties(roomProperties);
        }

        public Room(string roomName, Hashtable customProperties, bool isVisible, bool isOpen, byte maxPlayers, string[] propsListedInLobby) : this(roomName)
        {
            if (customProperties != null)
            {
                CustomProperties = new Hashtable(customProperties);
            }
            IsVisible = isVisible;
            IsOpen = isOpen;
            MaxPlayers = maxPlayers;
            if (propsListedInLobby != null)
            {
                PropsListedInLobby = propsListedInLobby;
            }
        }

        public string Name { get; set; }
        public bool IsVisible { get; private set; }
        public bool IsOpen { get; private set; }
        public byte MaxPlayers { get; private set; }
        /// <summary>The player count the lobby list gave.</summary>
        public byte PlayerCount { get; private set; }
        public int MasterClientId { get; private set; }
        public Hashtable CustomProperties { get; private set; }
        public string[] PropsListedInLobby { get; private set; }
        public Dictionary<int, Player> Players { get; private set; }

        /// <summary>Takes the server's room properties: byte keys are the room's settings, string keys its custom properties.</summary>
        public void CacheProperties(Hashtable properties)
        {
            if (properties == null)
            {
                return;
            }
            foreach (DictionaryEntry entry in properties)
            {
                if (entry.Key is string)
                {
                    if (entry.Value == null)
                    {
                        CustomProperties.Remove(entry.Key);
                    }
                    else
                    {
                        CustomProperties[entry.Key] = entry.Value;
                    }
                    continue;
                }
                if (!(entry.Key is byte))
                {
                    continue;
                }
                switch ((byte)entry.Key)
                {
                    case GameServer.KeyMaxPlayers: MaxPlayers = (byte)entry.Value; break;
                    case GameServer.KeyIsVisible: IsVisible = (bool)entry.Value; break;
                    case GameServer.KeyIsOpen: IsOpen = (bool)entry.Value; break;
                    case GameServer.KeyPlayerCount: PlayerCount = (byte)entry.Value; break;
                    case GameServer.KeyRemoved: removedFromList = (bool)entry.Value; break;
                    case GameServer.KeyPropsListedInLobby: PropsListedInLobby = (string[])entry.Value; break;
                    case GameServer.KeyMasterClientId: MasterClientId = (int)entry.Value; break;
                }
            }
        }

        public Player GetPlayer(int actorNr)
        {
            Player player;
            return Players.TryGetValue(actorNr, out player) ? player : null;
        }

        public void AddPlayer(int actorNr, Player player)
        {
            Players[actorNr] = player;
        }

        public void RemovePlayer(int actorNr)
        {
            Players.Remove(actorNr);
        }

        /// <summary>Merges the properties here and on the server's room of this name (null removes a key).</summary>
        public void SetCustomProperties(Hashtable propertiesToSet)
        {
            CacheProperties(propertiesToSet);
            GameServer.SetRoomProperties(Name, propertiesToSet);
        }
    }

    public class Player
    {
        public Player(string name)
        {
            Name = name;
            CustomProperties = new Hashtable();
        }

        public string Name { get; private set; }
        public Hashtable CustomProperties { get; private set; }

        /// <summary>The name comes from key (byte)255; string keys are custom properties.</summary>
        public void CacheProperties(Hashtable properties)
        {
            if (properties == null)
            {
                return;
            }
            foreach (DictionaryEntry entry in properties)
            {
                if (entry.Key is byte && (byte)entry.Key == GameServer.KeyPlayerName)
                {
                    Name = (string)entry.Value;
                }
                else if (entry.Key is string)
                {
                    CustomProperties[entry.Key] = entry.Value;
                }
            }
        }
    }
}
