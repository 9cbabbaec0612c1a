/*
 * Holds the general window, look and play-list options as plain public fields, which XmlSerializer
 * writes as elements named after each field. There is no ValidateValues override, so none of these
 * values is range-checked when read.
 */
using System;
using System.Xml.Serialization;

namespace Zensatec.Configuration
{
    [Serializable]
    public class AppearanceSettings : ConfigurationBase
    {
        public byte ColorR = 27;
        public byte ColorG = 161;
        public byte ColorB = 226;
        public string BackgroundImageFile = "";
        public double PreviewBarHeight = 1.5;
        public int ThemeMode;

        public bool ClearPlayListWhenOpenNew = true;

        public bool SaveRecentPlay = true;

        public string FontFamily;
        public int FontSize;
        public bool BackgroundImageBlur;
        

        public bool IsRememberWindowSize;
        public bool IsWindowMaximized;
        public int WindowTop;
        public int WindowLeft;
        public int WindowWidth;
        public int WindowHeight;

        public bool EnableAutoDownloadPagePreview = true;
        /// <summary>
        /// Defaults to Ask, the enum's first member with value 0.
        /// </summary>
        public ApplicationExitMode ExitMode;
        public bool StartAsMinized;
    }

    public enum ApplicationExitMode
    {
        Ask,
        Exit,
        Minimize
    }
}
