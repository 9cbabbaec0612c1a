/*
 * String keys grouped in nested static classes, so callers write paths such as
 * EventNames.AppEvent.Player.ShowControl. Each value is matched as a string: renaming a constant
 * leaves its key as it is, while editing a value changes the key itself.
 */
namespace TabPages
{
    /// <summary>
    /// Keys of the player's events and the titles of its applets.
    /// </summary>
    internal static class EventNames
    {
        internal static class AppEvent
        {
            internal static class Player
            {
                public const string ShowControl = "Player.ShowControl";
                /// <summary>
                /// Unlike its neighbour, this value has no "Player." prefix, so the key it matches
                /// is "MessagePushEvent" exactly.
                /// </summary>
                public const string ShowProgessHint = "MessagePushEvent";
            }

            internal static class Applet
            {
                /// <summary>
                /// Every applet value here shares the "Applet." prefix followed by the constant's
                /// own name.
                /// </summary>
                public const string CommentAppearance = "Applet.CommentAppearance";
                public const string CommentFilter = "Applet.CommentFilter";
                public const string RelatedList = "Applet.RelatedList";
                public const string AudioTrackTemporary = "Applet.AudioTrackTemporary";
                public const string AudioDelayTemporary = "Applet.AudioDelayTemporary";
                public const string CommentTemporary = "Applet.CommentTemporary";
                public const string DanmakuTemporary = "Applet.DanmakuTemporary";
                public const string PlaybackRateTemporary = "Applet.PlaybackRateTemporary";
                public const string AspectRatioTemporary = "Applet.AspectRatioTemporary";
                public const string CommentList = "Applet.CommentList";
                public const string EditRelatedList = "Applet.EditRelatedList";
            }
        }
    }
}
