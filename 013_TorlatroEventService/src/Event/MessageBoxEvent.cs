/*
 * Carries a message box request through the event hub: the text, the caption, the button set and
 * two style flags, with MessageBoxResult left for a handler to fill in.
 */
using System.Windows;

namespace Torlatro.EventService.Event
{
    /// <summary>
    /// Message Box
    /// </summary>
    public class MessageBoxEvent : EventBase
    {
        /// <summary>
        /// Title defaults to empty and the buttons to OK, so passing only a message asks for a
        /// single-button notice.
        /// </summary>
        public MessageBoxEvent(string message, string title = "", MessageBoxButton messageBoxButton = MessageBoxButton.OK)
        {
            this.Message = message;
            this.Title = title;
            this.MessageBoxButton = messageBoxButton;
        }

        public string Message { get; set; }

        public string Title { get; set; }

        public MessageBoxButton MessageBoxButton { get; set; }

        /// <summary>
        /// The constructor does not set this, so it holds the enum's default value until something
        /// assigns it.
        /// </summary>
        public MessageBoxResult MessageBoxResult { get; set; }

        /// <summary>
        /// 使用增强版样式
        /// </summary>
        public bool UseAdvancedVersion { get; set; }

        /// <summary>
        /// 使用等宽字体
        /// </summary>
        public bool UseMonospacedFont { get; set; }

        public override string Identify
        {
            get
            {
                return "MessageBox";
            }
        }
    }
}
