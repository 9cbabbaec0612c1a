using System;

namespace Zensatec.Configuration
{
    /// <summary>
    /// Saved to LibrarySettings.xml. Ignored extensions carry their leading dot.
    /// </summary>
    [Serializable]
    public class LibrarySettings : ConfigurationBase
    {
        public string[] LibraryFolders = new string[0];
        public string[] IgnoredFiles = new string[0];
        public string[] IgnoredExtensions = new string[0];
        public bool AutoAddToLibrary;
        public bool EnableRefreshTimer;
        public int RefreshTimerPeriodMinutes = 60;
        public int DisplayType;
    }
}
