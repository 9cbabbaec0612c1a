using System;

namespace Zensatec.Configuration
{
    /// <summary>
    /// Saved to WebHostSettings.xml. The port starts at 80, like ConnectionSettings.WebHostPort
    /// that it is migrated from.
    /// </summary>
    [Serializable]
    public class WebHostSettings : ConfigurationBase
    {
        public bool AutoStart;
        public int Port = 80;
        public bool EnableDebugTool;
        public string DebugToolPassword;
        public bool MigrationFinished;
        public string ApiToken;
        public bool EnableWebAuthentication;
        public WebHostUser[] WebUsers;
        public string WebSiteName;
        public string AboutLink;
        public bool ShowHomepageVideoList;
        public string DlnaToken;
        public DlnaDeviceHistory[] DlnaDevices;
    }

    /// <summary>
    /// A user who may sign in to the web host.
    /// </summary>
    [Serializable]
    public class WebHostUser
    {
        public Guid Id;
        public string Username;
        public string Password;
    }

    /// <summary>
    /// A DLNA device a video was last sent to.
    /// </summary>
    [Serializable]
    public class DlnaDeviceHistory
    {
        public string Url;
        public string FriendlyName;
        public string Ip;
        public DateTime LastConnect;
    }
}
