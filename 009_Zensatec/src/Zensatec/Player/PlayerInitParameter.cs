namespace Zensatec.Player
{
    /// <summary>
    /// Plain settings holder with no validation: every property accepts any value, and unset ones
    /// stay at their defaults of null, false or zero.
    /// </summary>
    public class PlayerInitParameter
    {
        private string _additionalFile;
        public string AdditionalFile
        {
            get { return _additionalFile; }
            set { _additionalFile = value; }
        }

        private bool _enableHardwareAcceleration;
        public bool EnableHardwareAcceleration
        {
            get { return _enableHardwareAcceleration; }
            set { _enableHardwareAcceleration = value; }
        }

        private bool _enableSubtitleAutoDetection;
        public bool EnableSubtitleAutoDetection
        {
            get { return _enableSubtitleAutoDetection; }
            set { _enableSubtitleAutoDetection = value; }
        }

        /// <summary>
        /// No range is enforced here; any int, including a negative one, is stored as given.
        /// </summary>
        private int _subtitleAutoDetectLevel;
        public int SubtitleAutoDetectLevel
        {
            get { return _subtitleAutoDetectLevel; }
            set { _subtitleAutoDetectLevel = value; }
        }

        /// <summary>
        /// Width and height are set independently; zero is kept as is, since nothing here supplies
        /// a fallback size.
        /// </summary>
        private int _maxSurfaceWidth;
        public int MaxSurfaceWidth
        {
            get { return _maxSurfaceWidth; }
            set { _maxSurfaceWidth = value; }
        }

        private int _maxSurfaceHeight;
        public int MaxSurfaceHeight
        {
            get { return _maxSurfaceHeight; }
            set { _maxSurfaceHeight = value; }
        }

        private bool _loadVlcGlobalConfig;
        public bool LoadVlcGlobalConfig
        {
            get { return _loadVlcGlobalConfig; }
            set { _loadVlcGlobalConfig = value; }
        }

        private bool _enableBFRC;
        public bool EnableBFRC
        {
            get { return _enableBFRC; }
            set { _enableBFRC = value; }
        }

        private bool _enableDmitriRender;
        public bool EnableDmitriRender
        {
            get { return _enableDmitriRender; }
            set { _enableDmitriRender = value; }
        }

        private bool _enableSVP;
        public bool EnableSVP
        {
            get { return _enableSVP; }
            set { _enableSVP = value; }
        }

        private int _svpFilter;
        public int SVPFilter
        {
            get { return _svpFilter; }
            set { _svpFilter = value; }
        }

        /// <summary>
        /// Both external player fields default to null, and nothing here checks that they are set
        /// together or that the path exists.
        /// </summary>
        private string _externalPlayer;
        public string ExternalPlayer
        {
            get { return _externalPlayer; }
            set { _externalPlayer = value; }
        }

        private string _externalPlayerExePath;
        public string ExternalPlayerExePath
        {
            get { return _externalPlayerExePath; }
            set { _externalPlayerExePath = value; }
        }
    }
}
