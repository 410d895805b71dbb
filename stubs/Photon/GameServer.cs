// Stand-in for the Photon Cloud servers: an in-process master server with its lobby, and the game
// servers holding the rooms. Every address reaches it; each room gets a game-server address of its own.
// Operations act at once; answers and events wait in the receiving peer's inbox for its Service().
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public static class GameServer
    {
        // Operation, event and return codes (the game's OperationCode and EventCode classes name the same numbers).
        private const byte OpAuthenticate = 230, OpJoinLobby = 229, OpCreateGame = 227, OpJoinGame = 226, OpJoinRandomGame = 225;
        private const byte EvGameList = 230, EvGameListUpdate = 229, EvJoin = 255, EvLeave = 254;
        private const short ErrInvalidAuthentication = 32767, ErrGameIdAlreadyExists = 32766, ErrGameFull = 32765,
            ErrGameClosed = 32764, ErrNoRandomMatchFound = 32760, ErrGameDoesNotExist = 32758;

        // Keys of room properties (the game's GameProperties, plus the master client) and of actor properties.
        internal const byte KeyMaxPlayers = 255, KeyIsVisible = 254, KeyIsOpen = 253, KeyPlayerCount = 252, KeyRemoved = 251,
            KeyPropsListedInLobby = 250, KeyMasterClientId = 248;
        internal const byte KeyPlayerName = 255;

        internal class ServerRoom
        {
            public string Name;
            public string Address;
            public bool Created;
            public bool IsVisible = true;
            public bool IsOpen = true;
            public byte MaxPlayers;
            public Hashtable Properties = new Hashtable();
            public string[] PropsListedInLobby = new string[0];
            public int MasterClientId;
            public int LastActorNr;
            public List<PhotonPeer> Actors = new List<PhotonPeer>();
            /// <summary>Peers the master has sent here that have not joined on the game server yet.</summary>
            public List<PhotonPeer> Expected = new List<PhotonPeer>();
        }

        private static List<PhotonPeer> peers = new List<PhotonPeer>();
        private static List<ServerRoom> rooms = new List<ServerRoom>();
        private static HashSet<string> gameServerAddresses = new HashSet<string>();
        private static int gameServerCount;

        static GameServer()
        {
            // Photon peers measure their round trip, but in this stub every peer reports this one
            // value, 50 until it is set.
            RoundTripTime = 50;
        }

        /// <summary>The round trip, in milliseconds, that every peer reports.</summary>
        public static int RoundTripTime { get; set; }

        /// <summary>Forgets every connection, room and address (connected peers get no callback).</summary>
        public static void Reset()
        {
            foreach (PhotonPeer peer in peers)
            {
                peer.Drop();
            }
            peers.Clear();
            rooms.Clear();
            gameServerAddresses.Clear();
            gameServerCount = 0;
            RoundTripTime = 50;
        }

        internal static void Connect(PhotonPeer peer)
        {
            if (peer.reserved != null && peer.reserved.Address != peer.ServerAddress)
            {
                Unreserve(peer);
            }
            peers.Add(peer);
        }

        internal static void Disconnect(PhotonPeer peer)
        {
            // Leaving the master after its answer with an address is the hop to the game server: the place stays kept.
            if (IsGameServer(peer) || !peer.hopReady)
            {
                Unreserve(peer);
            }
            peers.Remove(peer);
            peer.inLobby = false;
            Leave(peer);
        }

        /// <summary>A Disconnect while not connected ends a hop that had not reached its game server.</summary>
        internal static void Abandon(PhotonPeer peer)
        {
            Unreserve(peer);
        }

        internal static bool Authenticate(PhotonPeer peer, string appId)
        {
            // Any non-empty application id passes here, while Photon Cloud also refuses an id it
            // does not know, with this same code.
            Send(peer, Response(OpAuthenticate, string.IsNullOrEmpty(appId) ? ErrInvalidAuthentication : (short)0));
            return true;
        }

        internal static bool JoinLobby(PhotonPeer peer)
        {
            peer.inLobby = true;
            Send(peer, Response(OpJoinLobby, 0));
            Hashtable games = new Hashtable();
            foreach (ServerRoom room in rooms)
            {
                if (room.Created && room.IsVisible)
                {
                    games[room.Name] = Listing(room);
                }
            }
            EventData list = new EventData();
            list.Code = EvGameList;
            list[ParameterCode.GameList] = games;
            Send(peer, list);
            return true;
        }

        internal static bool CreateRoom(PhotonPeer peer, string name, bool isVisible, bool isOpen, byte maxPlayers, Hashtable properties, string[] propsListedInLobby, Hashtable actorProperties)
        {
            ServerRoom room = Find(name);
            if (!IsGameServer(peer))
            {
                if (room != null)
                {
                    Send(peer, Response(OpCreateGame, ErrGameIdAlreadyExists));
                    return true;
                }
                // A null name stays the room's name in this stub, whereas Photon's master server
                // makes up a unique name when none is given.
                room = new ServerRoom();
                room.Name = name;
                room.Address = "gs" + (++gameServerCount) + ".photon.local:5056";
                gameServerAddresses.Add(room.Address);
                rooms.Add(room);
                SendAddress(peer, OpCreateGame, room);
                return true;
            }
            if (room != null && room.Created)
            {
                Send(peer, Response(OpCreateGame, ErrGameIdAlreadyExists));
                return true;
            }
            if (room == null)
            {
                room = new ServerRoom();
                room.Name = name;
                room.Address = peer.ServerAddress;
                rooms.Add(room);
            }
            room.Created = true;
            room.IsVisible = isVisible;
            room.IsOpen = isOpen;
            room.MaxPlayers = maxPlayers;
            room.Properties = properties == null ? new Hashtable() : (Hashtable)Wire.Copy(properties);
            room.PropsListedInLobby = propsListedInLobby == null ? new string[0] : (string[])propsListedInLobby.Clone();
            Enter(peer, room, actorProperties, OpCreateGame);
            return true;
        }

        internal static bool JoinRoom(PhotonPeer peer, string name, Hashtable actorProperties)
        {
            ServerRoom room = Find(name);
            short returnCode = CheckJoin(room, peer);
            if (returnCode != 0)
            {
                Send(peer, Response(OpJoinGame, returnCode));
            }
            else if (IsGameServer(peer))
            {
                Enter(peer, room, actorProperties, OpJoinGame);
            }
            else
            {
                SendAddress(peer, OpJoinGame, room);
            }
            return true;
        }

        /// <summary>The first open room with that size whose properties equal every expected one.</summary>
        internal static bool JoinRandomRoom(PhotonPeer peer, Hashtable expectedProperties, byte maxPlayers, Hashtable actorProperties)
        {
            Hashtable filter = expectedProperties == null ? new Hashtable() : (Hashtable)Wire.Copy(expectedProperties);
            foreach (ServerRoom room in rooms)
            {
                if (CheckJoin(room, peer) != 0 || !room.IsVisible || (maxPlayers != 0 && room.MaxPlayers != maxPlayers))
                {
                    continue;
                }
                bool match = true;
                foreach (DictionaryEntry entry in filter)
                {
                    match = match && object.Equals(room.Properties[entry.Key], entry.Value);
                }
                if (match)
                {
                    SendAddress(peer, OpJoinRandomGame, room);
                    return true;
                }
            }
            Send(peer, Response(OpJoinRandomGame, ErrNoRandomMatchFound));
            return true;
        }

        /// <summary>Each other actor gets its own copy; a peer in no room sends nothing.</summary>
        internal static bool RaiseEvent(PhotonPeer peer, byte eventCode, Hashtable data)
        {
            ServerRoom room = peer.room;
            if (room == null)
            {
                return false;
            }
            object image = Wire.Copy(data);
            bool first = true;
            foreach (PhotonPeer other in room.Actors)
            {
                if (other == peer)
                {
                    continue;
                }
                EventData ev = new EventData();
                ev.Code = eventCode;
                ev[ParameterCode.Data] = first ? image : Wire.Copy(image);
                first = false;
                Send(other, ev);
            }
            return true;
        }

        internal static void SetRoomProperties(string name, Hashtable properties)
        {
            ServerRoom room = Find(name);
            if (room == null || !room.Created || properties == null)
            {
                return;
            }
            foreach (DictionaryEntry entry in (Hashtable)Wire.Copy(properties))
            {
                if (entry.Value == null)
                {
                    room.Properties.Remove(entry.Key);
                }
                else
                {
                    room.Properties[entry.Key] = entry.Value;
                }
            }
            UpdateLobby(room, false);
        }

        private static void Enter(PhotonPeer peer, ServerRoom room, Hashtable actorProperties, byte operationCode)
        {
            peer.room = room;
            peer.actorNr = ++room.LastActorNr;
            peer.actorProperties = actorProperties == null ? new Hashtable() : (Hashtable)Wire.Copy(actorProperties);
            if (room.Actors.Count == 0)
            {
                room.MasterClientId = peer.actorNr;
            }
            room.Actors.Add(peer);
            Unreserve(peer);

            Hashtable game = new Hashtable();
            game[KeyMaxPlayers] = room.MaxPlayers;
            game[KeyIsVisible] = room.IsVisible;
            game[KeyIsOpen] = room.IsOpen;
            game[KeyPropsListedInLobby] = room.PropsListedInLobby.Clone();
            game[KeyMasterClientId] = room.MasterClientId;
            foreach (DictionaryEntry entry in (Hashtable)Wire.Copy(room.Properties))
            {
                game[entry.Key] = entry.Value;
            }
            Hashtable actors = new Hashtable();
            foreach (PhotonPeer actor in room.Actors)
            {
                actors[actor.actorNr] = Wire.Copy(actor.actorProperties);
            }
            OperationResponse response = Response(operationCode, 0);
            response[ParameterCode.ActorNr] = peer.actorNr;
            response[ParameterCode.GameProperties] = game;
            response[ParameterCode.PlayerProperties] = actors;
            Send(peer, response);

            foreach (PhotonPeer other in room.Actors)
            {
                if (other != peer)
                {
                    EventData join = new EventData();
                    join.Code = EvJoin;
                    join[ParameterCode.ActorNr] = peer.actorNr;
                    join[ParameterCode.PlayerProperties] = Wire.Copy(peer.actorProperties);
                    Send(other, join);
                }
            }
            UpdateLobby(room, false);
        }

        private static void Leave(PhotonPeer peer)
        {
            ServerRoom room = peer.room;
            if (room == null)
            {
                return;
            }
            peer.room = null;
            room.Actors.Remove(peer);
            foreach (PhotonPeer other in room.Actors)
            {
                EventData leave = new EventData();
                leave.Code = EvLeave;
                leave[ParameterCode.ActorNr] = peer.actorNr;
                Send(other, leave);
            }
            if (room.Actors.Count == 0)
            {
                rooms.Remove(room);
                foreach (PhotonPeer expected in room.Expected)
                {
                    expected.reserved = null;
                }
            }
            UpdateLobby(room, room.Actors.Count == 0);
        }

        private static short CheckJoin(ServerRoom room, PhotonPeer peer)
        {
            if (room == null || !room.Created)
            {
                return ErrGameDoesNotExist;
            }
            if (!room.IsOpen)
            {
                return ErrGameClosed;
            }
            int taken = room.Actors.Count + room.Expected.Count - (room.Expected.Contains(peer) ? 1 : 0);
            return room.MaxPlayers != 0 && taken >= room.MaxPlayers ? ErrGameFull : (short)0;
        }

        /// <summary>The master's answer with the room's game-server address; the room keeps a place for the peer.</summary>
        private static void SendAddress(PhotonPeer peer, byte operationCode, ServerRoom room)
        {
            Unreserve(peer);
            room.Expected.Add(peer);
            peer.reserved = room;
            peer.hopReady = false;
            OperationResponse response = Response(operationCode, 0);
            response[ParameterCode.Address] = room.Address;
            response[ParameterCode.RoomName] = room.Name;
            peer.Enqueue(delegate
            {
                peer.hopReady = true;
                peer.Listener.OnOperationResponse(response);
            });
        }

        private static void Unreserve(PhotonPeer peer)
        {
            ServerRoom room = peer.reserved;
            if (room == null)
            {
                return;
            }
            peer.reserved = null;
            room.Expected.Remove(peer);
            if (!room.Created && room.Expected.Count == 0)
            {
                rooms.Remove(room);
            }
        }

        private static void UpdateLobby(ServerRoom room, bool removed)
        {
            if (!room.IsVisible)
            {
                return;
            }
            foreach (PhotonPeer peer in peers)
            {
                if (!peer.inLobby)
                {
                    continue;
                }
                Hashtable entry = new Hashtable();
                if (removed)
                {
                    entry[KeyRemoved] = true;
                }
                else
                {
                    entry = Listing(room);
                }
                Hashtable games = new Hashtable();
                games[room.Name] = entry;
                EventData update = new EventData();
                update.Code = EvGameListUpdate;
                update[ParameterCode.GameList] = games;
                Send(peer, update);
            }
        }

        private static Hashtable Listing(ServerRoom room)
        {
            Hashtable listing = new Hashtable();
            listing[KeyMaxPlayers] = room.MaxPlayers;
            listing[KeyIsVisible] = room.IsVisible;
            listing[KeyIsOpen] = room.IsOpen;
            listing[KeyPlayerCount] = (byte)room.Actors.Count;
            foreach (string key in room.PropsListedInLobby)
            {
                if (room.Properties.ContainsKey(key))
                {
                    listing[key] = Wire.Copy(room.Properties[key]);
                }
            }
            return listing;
        }

        private static ServerRoom Find(string name)
        {
            foreach (ServerRoom room in rooms)
            {
                if (room.Name == name)
                {
                    return room;
                }
            }
            return null;
        }

        private static bool IsGameServer(PhotonPeer peer)
        {
            return gameServerAddresses.Contains(peer.ServerAddress);
        }

        private static OperationResponse Response(byte operationCode, short returnCode)
        {
            OperationResponse response = new OperationResponse();
            response.OperationCode = operationCode;
            response.ReturnCode = returnCode;
            return response;
        }

        private static void Send(PhotonPeer peer, OperationResponse response)
        {
            peer.Enqueue(delegate { peer.Listener.OnOperationResponse(response); });
        }

        private static void Send(PhotonPeer peer, EventData ev)
        {
            peer.Enqueue(delegate { peer.Listener.OnEvent(ev); });
        }
    }
}
