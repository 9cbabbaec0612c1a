using System;

namespace Zensatec.Configuration
{
    /// <summary>
    /// Saved to ShortcutKeySettings.xml. The jumps are in milliseconds.
    /// </summary>
    [Serializable]
    public class ShortcutKeySettings : ConfigurationBase
    {
        public int ForwardMilliseconds = 5000;
        public int LargeForwardMilliseconds = 30000;
        public int RewindMilliseconds = 5000;
        public int LargeRewindMilliseconds = 30000;
        public bool EnableBossKey;
    }
}
