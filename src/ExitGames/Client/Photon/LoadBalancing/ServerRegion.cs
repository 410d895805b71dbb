namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>Available server (cluster) locations for Photon Cloud.</summary>
    public enum ServerRegion
    {
        /// <summary>US, East Coast (Virginia)</summary>
        US,

        /// <summary>Europe (Netherlands)</summary>
        EU,

        /// <summary>Asia (Singapore)</summary>
        ASIA,
    }
}
