namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>
    /// This enum identifies LoadBalancing Client callbacks.
    /// </summary>
    public enum PhotonNetworkEvent
    {
        /// <summary>The callback Connected() is called as soon as the client is connected to a server/room (after create, join room).</summary>
        Connected,
        /// <summary>The callback LeftRoom() is called after we left a room and returned to the master server.</summary>
        LeftRoom,
        /// <summary>The callback MasterClientSwitched(PhotonPlayer) is called when the Master Client of a room became inactive and a new Master Client was appointed.</summary>
        MasterClientSwitched,
        /// <summary>The callback CreateRoomFailed() is called after we tried to create a room and it failed.</summary>
        CreateRoomFailed,
        /// <summary>The callback JoinRoomFailed() is called after we tried to join a specific room and it failed.</summary>
        JoinRoomFailed,
        /// <summary>The callback CreatedRoom() is called after we created a room.</summary>
        CreatedRoom,
        /// <summary>The callback JoinedLobby() is called after we called client.JoinLobby().</summary>
        JoinedLobby,
        /// <summary>The callback LeftLobby() is called when the local user/client left a lobby.</summary>
		LeftLobby,
        /// <summary>The callback Disconnected() is called after the client disconnected from the server or failed to establish a connection.</summary>
        Disconnected,
        /// <summary>The callback ConnectionFail(DisconnectCause) used to be called when a Unity PUN client AND on WebGL FailedToConnect since the changes in PhotonLibs 1.79.</summary>
        ConnectionFail,
        /// <summary>The callback FailedToConnect(StatusCode) is called when a Photon Client failed to connect the initial transport.</summary>
        FailedToConnect,
        /// <summary>The callback RoomList(roomlist) is called when joined to the Lobby of a server and automatically receiving a room list.</summary>
        RoomList,
        /// <summary>The callback RoomListUpdate(roomlist) is called when joined to the Lobby of a server and a room list, a change to which your game have subscribed.</summary>
        RoomListUpdate,
        /// <summary>The callback JoinedRoom() is called when the client successfully left the currenct room and joined another room.</summary>
        JoinedRoom,
        /// <summary>The callback PlayerConnected(player) is called when a user other than your local client got connected to the same room. Important: This is not called for the local user.</summary>
        PlayerConnected,
        /// <summary>The callback PlayerDisconnected(player) is called when a user other than your local client disconnects from the same room. Important: This is not called for the local user.</summary>
        PlayerDisconnected,
        /// <summary>The callback RandomJoinFailed() is called after we tried to join a random room and it failed.</summary>
        RandomJoinFailed,
        /// <summary>MonoBehaviour.ConnectedToMaster() is called after we connected to the Master server. This might be directly after the Connect() call or after Connecting to the GameServer and using OpAuthenticate on it.</summary>
        ConnectedToMaster,
        /// <summary>The callback AppStats() is called when, after connecting you used client.LoadBalancingClient.State == ClientState.Joining. Note: You need to set this flag before connecting (don't enable it later) to make sure you get the stats.</summary>
        AppStats
    }
}
