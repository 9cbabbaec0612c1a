/*
 * Translates the player library's media state into the application's own MediaStatus, as an
 * extension method on any Declarations.MediaState value, matching members by name.
 */
namespace Zensatec.Player.VlcPlayer
{
    /// <summary>
    /// Extensions for enum representing media states
    /// </summary>
    public static class MediaStateExtensions
    {
        /// <summary>
        /// Convert Media state to our MediaState
        /// 转换播放状态
        /// </summary>
        /// <param name="state">VLC Media State</param>
        /// <returns>MediaState</returns>
        public static MediaStatus ToMediaStatus(this Declarations.MediaState state)
        {
            // Each of the eight listed states maps to the MediaStatus member with the same name,
            // so no two library states merge into one status.
            switch (state)
            {
                case Declarations.MediaState.NothingSpecial:
                    return MediaStatus.NothingSpecial;
                case Declarations.MediaState.Opening:
                    return MediaStatus.Opening;
                case Declarations.MediaState.Buffering:
                    return MediaStatus.Buffering;
                case Declarations.MediaState.Playing:
                    return MediaStatus.Playing;
                case Declarations.MediaState.Paused:
                    return MediaStatus.Paused;
                case Declarations.MediaState.Ended:
                    return MediaStatus.Ended;
                case Declarations.MediaState.Error:
                    return MediaStatus.Error;
                case Declarations.MediaState.Stopped:
                    return MediaStatus.Stopped;
                // Any other value, such as an integer cast to the enum, falls back to
                // NothingSpecial instead of throwing, so an unknown state reads the same as no
                // state.
                default:
                    return MediaStatus.NothingSpecial;
            }
        }
    }
}
