namespace UpdateServices
{
    /// <summary>
    /// Names of the Settings1 keys that hold the update service addresses.
    /// </summary>
    internal static class ServerAddress
    {
        public const string P_CHECK_PRODUCT_UPDATE = "CheckProductUpdate";
        public const string P_CHECK_PRODUCT_UPDATE_BETA = "CheckProductUpdateBeta";
        public const string P_CHECK_PROVIDER_UPDATE = "CheckProviderUpdate";
        public const string P_GET_ANNOUNCEMENT = "GetAnnouncement";
    }
}
