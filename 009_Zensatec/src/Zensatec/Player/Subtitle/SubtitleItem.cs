using System;

namespace Zensatec.Player.Subtitle
{
    /// <summary>
    /// One subtitle cue: the text shown from StartTime to EndTime.
    /// </summary>
    public class SubtitleItem
    {
        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public string Text { get; set; }
    }
}
