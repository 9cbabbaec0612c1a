/*
 * Holds player start-up settings as plain read-write properties, each backed by its own private
 * field, with no validation or change notification. A new instance starts with every flag false,
 * every number zero and every string null, so callers must set each value they rely on. Values are
 * stored exactly as assigned, and their ranges and meaning are left to whatever code reads them.
 */
namespace Zensatec.Player
{
    public class PlayerInitParameter
    {
        /// <summary>
        /// Stored as given and null when unset; no check is made that the file exists.
        /// </summary>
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
        /// Any int is accepted, including negatives, and the setter does not tie it to
        /// EnableSubtitleAutoDetection.
        /// </summary>
        private int _subtitleAutoDetectLevel;
        public int SubtitleAutoDetectLevel
        {
            get { return _subtitleAutoDetectLevel; }
            set { _subtitleAutoDetectLevel = value; }
        }

        /// <summary>
        /// Width and height are kept separately, so one can be set while the other stays at zero.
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

        /// <summary>
        /// Kept apart from EnableSVP; setting this value does not switch that flag on.
        /// </summary>
        private int _svpFilter;
        public int SVPFilter
        {
            get { return _svpFilter; }
            set { _svpFilter = value; }
        }

        /// <summary>
        /// ExternalPlayer and ExternalPlayerExePath are two separate strings, and nothing here
        /// keeps them consistent with each other.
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

        /// <summary>
        /// EnableSafeMode and LiteMode are separate flags, and the setters enforce no interaction
        /// between them.
        /// </summary>
        private bool _enableSafeMode;
        public bool EnableSafeMode
        {
            get { return _enableSafeMode; }
            set { _enableSafeMode = value; }
        }

        private bool _liteMode;
        public bool LiteMode
        {
            get { return _liteMode; }
            set { _liteMode = value; }
        }

        /// <summary>
        /// FileCaching and CachingTime are distinct ints; neither has to be positive, and
        /// UseCustomCaching does not gate either value here.
        /// </summary>
        private int _fileCaching;
        public int FileCaching
        {
            get { return _fileCaching; }
            set { _fileCaching = value; }
        }

        /// <summary>
        /// The default dimensions stay zero until assigned, and this class applies no fallback
        /// size.
        /// </summary>
        private int _defaultWidth;
        public int DefaultWidth
        {
            get { return _defaultWidth; }
            set { _defaultWidth = value; }
        }

        private int _defaultHeight;
        public int DefaultHeight
        {
            get { return _defaultHeight; }
            set { _defaultHeight = value; }
        }

        private bool _useCustomMediaOptions;
        public bool UseCustomMediaOptions
        {
            get { return _useCustomMediaOptions; }
            set { _useCustomMediaOptions = value; }
        }

        /// <summary>
        /// Null or empty strings are accepted, and the value is not parsed as a URL here.
        /// </summary>
        private string _proxyUrl;
        public string ProxyUrl
        {
            get { return _proxyUrl; }
            set { _proxyUrl = value; }
        }

        private bool _useCustomCaching;
        public bool UseCustomCaching
        {
            get { return _useCustomCaching; }
            set { _useCustomCaching = value; }
        }

        private int _cachingTime;
        public int CachingTime
        {
            get { return _cachingTime; }
            set { _cachingTime = value; }
        }

        /// <summary>
        /// The three preferred-filter flags are independent, so any combination can be set,
        /// including all or none.
        /// </summary>
        private bool _useFirstPreferredFilter;
        public bool UseFirstPreferredFilter
        {
            get { return _useFirstPreferredFilter; }
            set { _useFirstPreferredFilter = value; }
        }

        private bool _useSecondPreferredFilter;
        public bool UseSecondPreferredFilter
        {
            get { return _useSecondPreferredFilter; }
            set { _useSecondPreferredFilter = value; }
        }

        private bool _useThirdPreferredFilter;
        public bool UseThirdPreferredFilter
        {
            get { return _useThirdPreferredFilter; }
            set { _useThirdPreferredFilter = value; }
        }
    }
}
