// Keys of the parameters in the Photon server's answers and events that PhotonNetworkManager reads.
// Declared in this namespace so that PhotonNetworkManager's ParamKeyLobby is this one (with GAMES);
// code in the global namespace still gets the game's own ParamKeyLobby.
namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum ParamKeyPlayer : byte
    {
        ACTOR = ParameterCode.ActorNr,
        ACTOR_WILL_PROPERTIES = ParameterCode.PlayerProperties,
    }

    public enum ParamKeyLobby : byte
    {
        GAMES = ParameterCode.GameList,
    }

    /// <summary>Cloud statistics of the AppStats event; apart from every other code the file reads.</summary>
    public enum ParamKeyAppStats : byte
    {
        NUM_OF_PEER = 221,
        NUM_OF_GAME = 220,
        NUM_OF_MASTER_PEER = 219,
    }
}
