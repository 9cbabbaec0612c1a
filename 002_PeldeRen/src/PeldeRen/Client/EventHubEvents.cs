using Torlatro.EventService.Event;

namespace PeldeRen.Client
{
    /// <summary>
    /// Keys of the main window's events that have no event class of their own.
    /// </summary>
    public static class EventHubEvents
    {
        public const string TakeScreenshot = ScreenshotEvent.IDENTITY;
        public const string CommentFileToLoad = "CommentFileToLoad";
        public const string PopupMessage = TabPages.EventNames.AppEvent.Player.ShowProgessHint;
        public const string UserNameChanged = "UserNameChanged";
    }
}
