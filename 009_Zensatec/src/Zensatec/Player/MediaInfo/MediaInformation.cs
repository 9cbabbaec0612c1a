using System;
using System.Diagnostics.CodeAnalysis;

namespace Zensatec.Player.MediaInfo
{
    public class MediaInformation
    {
        /// <summary>
        /// Zero when the duration could not be read.
        /// </summary>
        public TimeSpan Duration { get; set; }

        public int VideoCount { get; set; }

        public MediaInformation()
        {
            Duration = TimeSpan.Zero;
        }
    }
}
