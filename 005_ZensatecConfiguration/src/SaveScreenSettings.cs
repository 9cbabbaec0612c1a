using System;

namespace Zensatec.Configuration
{
    /// <summary>
    /// Saved to SaveScreenSettings.xml. A relative DirectoryPath is taken under the working
    /// directory; Format is the file extension.
    /// </summary>
    [Serializable]
    public class SaveScreenSettings : ConfigurationBase
    {
        public string DirectoryPath = ZensatecApp.ApplicationDataDirectory;
        public string Format = "png";
        public bool SaveToClipboard;
        public bool ShowShareWindow;
        public bool PreferNative;
    }
}
