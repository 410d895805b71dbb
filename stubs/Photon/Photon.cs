// Stand-in for the Photon client library (ExitGames.Client.Photon): the peer, its listener and the
// status/response/event types. No socket opens: every address reaches the in-process GameServer, and
// every callback is delivered only inside the peer's Service().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ExitGames.Client.Photon.LoadBalancing;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol
    {
        Udp,
    }

    /// <summary>Higher values log more; callers compare with >=.</summary>
    public enum DebugLevel
    {
        ERROR = 1,
        WARNING = 2,
        ALL = 5,
    }

    public enum StatusCode
    {
        Connect,
        Disconnect,
        Exception,
        ExceptionOnConnect,
        ExceptionOnReceive,
        TimeoutDisconnect,
        DisconnectByServer,
        DisconnectByServerLogic,
        DisconnectByServerUserLimit,
        EncryptionEstablished,
        EncryptionFailedToEstablish,
    }

    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
        void OnEvent(EventData eventData);
    }

    /// <summary>The server's answer to one operation; a missing parameter reads null.</summary>
    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public object this[byte parameterCode]
        {
            get { object value; return Parameters.TryGetValue(parameterCode, out value) ? value : null; }
            set { Parameters[parameterCode] = value; }
        }

        public string ToStringFull()
        {
            return "OperationResponse " + OperationCode + ": ReturnCode " + ReturnCode + " " + Wire.Format(Parameters);
        }
    }

    /// <summary>An event sent by the server; a missing parameter reads null.</summary>
    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public object this[byte parameterCode]
        {
            get { object value; return Parameters.TryGetValue(parameterCode, out value) ? value : null; }
            set { Parameters[parameterCode] = value; }
        }

        public string ToStringFull()
        {
            return "Event " + Code + ": " + Wire.Format(Parameters);
        }
    }

    public delegate byte[] SerializeMethod(object customObject);
    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    /// <summary>
    /// The connection to one server address. Connect, Disconnect and the operations act on the server
    /// at once; their callbacks wait in this peer's inbox until its next Service().
    /// </summary>
    public class PhotonPeer
    {
        private enum PeerState { Disconnected, Connecting, Connected, Disconnecting }

        private PeerState state = PeerState.Disconnected;
        private List<Action> inbox = new List<Action>();
        private int epoch;

        // Server-side bookkeeping of this connection (see GameServer).
        internal bool inLobby;
        internal GameServer.ServerRoom room;
        internal int actorNr;
        internal Hashtable actorProperties;
        internal GameServer.ServerRoom reserved;
        internal bool hopReady;

        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
        {
            // protocolType is ignored here, while the Photon peer picks its transport by it.
            Listener = listener;
            // DebugOut is only stored: this stub never calls Listener.DebugReturn, which the
            // Photon peer uses for its log messages at the chosen level.
            DebugOut = DebugLevel.ERROR;
        }

        public IPhotonPeerListener Listener { get; private set; }
        public string ServerAddress { get; private set; }
        public DebugLevel DebugOut { get; set; }
        /// <summary>
        /// Nothing reads DisconnectTimeout here, so no TimeoutDisconnect is ever raised, unlike the
        /// Photon peer, which drops a connection whose server stays silent that long.
        /// </summary>
        public int DisconnectTimeout { get; set; }
        public int RoundTripTime { get { return GameServer.RoundTripTime; } }

        internal bool IsConnected { get { return state == PeerState.Connected; } }

        /// <summary>Registers a type that event data and properties may carry; false if the type or code is taken.</summary>
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            return Wire.Register(customType, code, serializeMethod, constructor);
        }

        public virtual bool Connect(string serverAddress, string applicationName)
        {
            if (state != PeerState.Disconnected || serverAddress == null)
            {
                return false;
            }
            // applicationName is ignored and any non-null address connects, whereas the Photon
            // peer can fail with ExceptionOnConnect or a timeout when no server answers.
            ServerAddress = serverAddress;
            state = PeerState.Connecting;
            GameServer.Connect(this);
            Enqueue(delegate
            {
                state = PeerState.Connected;
                Listener.OnStatusChanged(StatusCode.Connect);
            });
            return true;
        }

        /// <summary>Callbacks not yet delivered are dropped; the Disconnect status follows in Service().</summary>
        public virtual void Disconnect()
        {
            if (state == PeerState.Disconnected || state == PeerState.Disconnecting)
            {
                GameServer.Abandon(this);
                return;
            }
            GameServer.Disconnect(this);
            state = PeerState.Disconnecting;
            epoch++;
            inbox.Clear();
            Enqueue(delegate
            {
                state = PeerState.Disconnected;
                Listener.OnStatusChanged(StatusCode.Disconnect);
            });
        }

        public virtual bool EstablishEncryption()
        {
            if (!IsConnected)
            {
                return false;
            }
            // Encryption is reported as established at once, with no key exchange; the Photon peer
            // exchanges keys with the server first and can report EncryptionFailedToEstablish.
            Enqueue(delegate { Listener.OnStatusChanged(StatusCode.EncryptionEstablished); });
            return true;
        }

        /// <summary>Delivers what had arrived before this call, in order. What the callbacks cause comes next time.</summary>
        public virtual void Service()
        {
            if (inbox.Count == 0)
            {
                return;
            }
            List<Action> batch = inbox;
            inbox = new List<Action>();
            int batchEpoch = epoch;
            foreach (Action deliver in batch)
            {
                if (batchEpoch != epoch)
                {
                    break;
                }
                deliver();
            }
        }

        internal void Enqueue(Action deliver)
        {
            inbox.Add(deliver);
        }

        /// <summary>Forgets the connection without a callback (GameServer.Reset).</summary>
        internal void Drop()
        {
            state = PeerState.Disconnected;
            epoch++;
            inbox.Clear();
            inLobby = false;
            room = null;
            reserved = null;
        }
    }

    /// <summary>
    /// What crosses the wire: primitives, strings, Hashtables, arrays and registered custom types.
    /// Copy gives the receiver's own image of a value; an enum travels as its underlying number.
    /// </summary>
    internal static class Wire
    {
        private class CustomType
        {
            public byte Code;
            public SerializeMethod Serialize;
            public DeserializeMethod Deserialize;
        }

        private static Dictionary<Type, CustomType> customTypes = new Dictionary<Type, CustomType>();

        public static bool Register(Type type, byte code, SerializeMethod serialize, DeserializeMethod deserialize)
        {
            if (customTypes.ContainsKey(type))
            {
                return false;
            }
            foreach (CustomType known in customTypes.Values)
            {
                if (known.Code == code)
                {
                    return false;
                }
            }
            CustomType entry = new CustomType();
            entry.Code = code;
            entry.Serialize = serialize;
            entry.Deserialize = deserialize;
            customTypes.Add(type, entry);
            return true;
        }

        public static object Copy(object value)
        {
            if (value == null || value is string || value is bool || value is byte || value is short
                || value is int || value is long || value is float || value is double)
            {
                return value;
            }
            Type type = value.GetType();
            if (type.IsEnum)
            {
                return Convert.ChangeType(value, Enum.GetUnderlyingType(type));
            }
            Hashtable table = value as Hashtable;
            if (table != null)
            {
                Hashtable copy = new Hashtable();
                foreach (DictionaryEntry entry in table)
                {
                    object key = Copy(entry.Key);
                    if (copy.ContainsKey(key))
                    {
                        throw new ArgumentException("Two keys of the Hashtable travel as the same key " + key + " (" + key.GetType().Name + ")");
                    }
                    copy.Add(key, Copy(entry.Value));
                }
                return copy;
            }
            Array array = value as Array;
            if (array != null)
            {
                Type elementType = type.GetElementType();
                Array copy = Array.CreateInstance(elementType.IsEnum ? Enum.GetUnderlyingType(elementType) : elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i)), i);
                }
                return copy;
            }
            CustomType custom;
            if (customTypes.TryGetValue(type, out custom))
            {
                return custom.Deserialize(custom.Serialize(value));
            }
            throw new ArgumentException("Photon cannot send a " + type.FullName + ": register it with PhotonPeer.RegisterType");
        }

        public static string Format(object value)
        {
            IDictionary map = value as IDictionary;
            if (map != null)
            {
                StringBuilder text = new StringBuilder("{");
                foreach (DictionaryEntry entry in map)
                {
                    text.Append(text.Length > 1 ? ", " : "").Append(Format(entry.Key)).Append('=').Append(Format(entry.Value));
                }
                return text.Append('}').ToString();
            }
            if (value is Array && !(value is string))
            {
                StringBuilder text = new StringBuilder("[");
                foreach (object item in (Array)value)
                {
                    text.Append(text.Length > 1 ? ", " : "").Append(Format(item));
                }
                return text.Append(']').ToString();
            }
            return value == null ? "null" : value.ToString();
        }
    }
}
