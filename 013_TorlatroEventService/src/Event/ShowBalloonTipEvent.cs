/*
 * Event object for a balloon notification whose title, message and integer icon type are all set
 * by the constructor, reported under "ShowBalloonTip".
 */
namespace Torlatro.EventService.Event
{
    /// <summary>
    /// 气泡通知
    /// </summary>
    public class ShowBalloonTipEvent : EventBase
    {
        public ShowBalloonTipEvent(string title, string message, int iconType)
        {
            Title = title;
            Message = message;
            IconType = iconType;
        }

        public string Title { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// The class puts no range check on this value.
        /// </summary>
        public int IconType { get; set; }

        public override string Identify
        {
            get
            {
                return "ShowBalloonTip";
            }
        }
    }
}
