namespace PeldeRen.Client.WebHost
{
    /// <summary>EventHub keys the web API publishes to the player.</summary>
    internal static class Events
    {
        public const string SetPlayerPosition = "SetPlayerPosition";
    }

    internal static class ZensatecPlayerEvent
    {
        public const string SetVolume = "SetVolume";
    }
}
