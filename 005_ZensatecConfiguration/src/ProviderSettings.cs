using System;

namespace Zensatec.Configuration
{
    /// <summary>
    /// Saved to ProviderSettings.xml. A comment source with no entry is enabled and uses no proxy.
    /// </summary>
    [Serializable]
    public class ProviderSettings : ConfigurationBase
    {
        public ProviderSetting[] Providers;
    }

    /// <summary>
    /// Matched to a comment source by its display name.
    /// </summary>
    [Serializable]
    public class ProviderSetting
    {
        public string Name;
        public bool Disabled;
        public bool UseProxy;
    }
}
