using System;

namespace Zensatec.Configuration
{
    /// <summary>
    /// Saved to VideoSettings.xml. With no kernel flag set, the player falls back to EVR.
    /// </summary>
    [Serializable]
    public class VideoSettings : ConfigurationBase
    {
        public bool UseVlcKernel;
        public bool EnableVlcKernel2;
        public bool UseWmpKernel;
        public bool UseVmr9Kernel;
        public bool UseEvrKernel;
        public bool EnableVlcGlobalConfig;
        public bool EnableSafeMode;
        public bool EnableAnime4K;
        public bool EnableBFRC;
        public bool EnableDmitriRender;
        public bool EnableSVP;
        public bool EnableGraphicOptimize;
        public bool EnableSubtitleAutoDetection;
        /// <summary>
        /// 0 to 4, as offered by the settings page.
        /// </summary>
        public int SubtitleAutoDetectLevel;
        public string PreferredSubtitleName;
        /// <summary>
        /// A LoopMode value stored as its number.
        /// </summary>
        public int LoopMode;
        public int Volume;
    }
}
