/*
 * Supplies a timer player kernel whose reported video duration is always the constant 900000.
 */
namespace FixedDurationSources
{
    internal class FixedDurationInfo : TimerPlaybackKernel.TimerPlayerKernel
    {
        public override long VideoDuration
        {
            get
            {
                return 900000L;
            }
        }
    }
}
