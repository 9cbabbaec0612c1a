namespace Torlatro.EventService.Event
{
    public class ScreenshotEvent : EventBase
    {
        /// <summary>
        /// Returned by Identify, so this string is how listeners recognise a screenshot request.
        /// </summary>
        public const string IDENTITY = "Screenshot";
        public override string Identify => IDENTITY;

        /// <summary>
        /// Screenshot capture options, all false unless the sender sets them.
        /// </summary>
        public bool IsInFullScreen { get; set; }

        /// <summary>
        /// Try to use the native screenshot command to take the screenshot (if has one).
        /// </summary>
        public bool TryUseNativeScreenshot { get; set; }

        /// <summary>
        /// If true, the preview window will be shown.
        /// </summary>
        public bool ForceShowPreviewWindow { get; set; }
    }
}
