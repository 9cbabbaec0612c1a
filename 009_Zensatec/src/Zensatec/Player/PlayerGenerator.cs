/*
 * Maps a PlayerKernel value to a newly built IPlayerKernel implementation drawn from several
 * kernel libraries, one class per case. Each call creates a fresh instance, so nothing is shared
 * between callers. The class is abstract and has only a static method, so it is used without an
 * instance.
 */
using VideoPlayback;
using TimerPlaybackKernel;
using Zensatec.Player.Kernel;
using VlcPlayerKernel;
using FixedDurationSources;
using MediaPlayback.Kernel;
using WpfMediaPlayer;

namespace Zensatec.Player
{
    public abstract class PlayerGenerator
    {
        public static IPlayerKernel GetPlayerKernel(PlayerKernel kernel)
        {
            switch (kernel)
            {
                case PlayerKernel.Vlc:
                    return new PlayerHost();
                case PlayerKernel.Vlc2:
                    return new VlcPlayerKernel2();
                case PlayerKernel.Wmp:
                    return new MediaPlayerKernel();
                case PlayerKernel.Transparent:
                    return new TimerPlayerKernel();
                case PlayerKernel.TransparentTrail:
                    return new FixedDurationInfo();
                case PlayerKernel.Vmr9:
                    return new VideoPlayerAdapter();
                case PlayerKernel.Evr:
                    return new WpfMediaPlayerKernel();
                case PlayerKernel.External:
                    return new ExternalPlayerKernel();
            }

            // Any value that matches no case, such as an out-of-range integer cast to the enum,
            // falls back to the same kernel as Vlc.
            return new PlayerHost();
        }
    }
}
