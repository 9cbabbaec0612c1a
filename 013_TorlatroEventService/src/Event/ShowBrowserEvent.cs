/*
 * Event object requesting a browser for a URL, with an optional title, a window-mode flag and two
 * string-to-bool callbacks, identified by the static "ShowBrowser" value.
 */
using System;

namespace Torlatro.EventService.Event
{
    /// <summary>
    /// 显示网页浏览器
    /// </summary>
    public class ShowBrowserEvent : EventBase
    {
        public ShowBrowserEvent(string url)
        {
            this.Url = url;
        }
        
        public override string Identify => Identity;
        
        public string Url { get; set; }
        
        public Func<string, bool> LoadCompletedCallback { get; set; }
        
        public Func<string, bool> NavigationCallback { get; set; }

        public string Title { get; set; }

        public bool NormalWindow { get; set; }

        /// <summary>
        /// Static readonly rather than const, so Identify reads it at run time.
        /// </summary>
        public static readonly string Identity = "ShowBrowser";
    }
}
