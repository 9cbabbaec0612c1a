using System;
using System.Diagnostics.CodeAnalysis;
using FFMpegCore;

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

        /// <summary>
        /// Reads the duration and the number of video streams with ffprobe.
        /// </summary>
        public MediaInformation(string filePath)
        {
            IMediaAnalysis analysis = FFProbe.Analyse(filePath);
            Duration = analysis.Duration;
            VideoCount = analysis.VideoStreams.Count;
        }
    }
}
