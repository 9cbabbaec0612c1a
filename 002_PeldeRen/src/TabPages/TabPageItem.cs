using Torlatro.EventService;

namespace TabPages
{
    /// <summary>
    /// An applet to show in the player's side panel: its title and its content.
    /// </summary>
    internal class TabPageItem : EventBase
    {
        public const string IDENTITY = "TabPageItem";

        private readonly object content;

        public TabPageItem(string title, object content)
        {
            Title = title;
            this.content = content;
        }

        public string Title { get; }

        public object GetContent()
        {
            return content;
        }

        public override string Identify => IDENTITY;
    }
}
