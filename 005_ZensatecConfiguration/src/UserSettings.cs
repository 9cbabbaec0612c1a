using System;

namespace Zensatec.Configuration
{
    /// <summary>
    /// Saved to UserSettings.xml. AnonymousId stays empty until it is first needed.
    /// </summary>
    [Serializable]
    public class UserSettings : ConfigurationBase
    {
        public string DefaultUserName;
        public string JwtToken;
        public string DefaultSearchProvider;
        public bool EnableTelemetry;
        public Guid AnonymousId;
        public DateTime? LastTelemetryConnect;
    }
}
