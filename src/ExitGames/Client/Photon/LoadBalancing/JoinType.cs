namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>
    /// Used internally in the LoadBalancing.Client to encapsulate the different methods of joining into a room.
    /// </summary>
    public enum JoinType
    {
        /// <summary>Create a room with the specified name.</summary>
        CreateRoom,
        /// <summary>Attempt to join the named room.</summary>
        JoinRoom,
        /// <summary>Join a random room that matches the specified TypedLobby.SQL_LOBBY or TypedLobby.CUSTOM_SQL_LOBBY query strings.</summary>
        JoinRandomRoom
    }
}
